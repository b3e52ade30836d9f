using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The save, kept in PlayerPrefs under the KeyDef names. Plain values are read and written straight
/// through; the per-index "array" values live as one JSON object text per key (index -> value);
/// JSON roots such as "top_levels" are parsed once and kept as live nodes until SaveJson.
/// </summary>
public class GameData
{
    private static GameData sInstance;

    // Holds each loaded JSON root under its key, so the nodes handed out stay the saved ones.
    private JSONObject mJsonRoots = new JSONObject();
    private HashSet<string> mLoadedJsonKeys = new HashSet<string>();

    public static GameData GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new GameData();
        }
        return sInstance;
    }

    private GameData()
    {
        // A new save starts with the initial coins and is already in the current data format.
        if (!GetBool(KeyDef.GD_INITED))
        {
            SetInt(KeyDef.GD_COINS, KeyDef.GD_INIT_COINS);
            SetInt(KeyDef.GD_VERSION, KeyDef.GD_CURRENT_VERSION);
            SetBool(KeyDef.GD_INITED, true);
        }
    }

    public int GetInt(string key, int def = 0)
    {
        return PlayerPrefs.GetInt(key, def);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public void AddInt(string key, int delta)
    {
        SetInt(key, GetInt(key) + delta);
    }

    public void MaxInt(string key, int value)
    {
        if (value > GetInt(key))
        {
            SetInt(key, value);
        }
    }

    public bool GetBool(string key, bool def = false)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : def;
    }

    public void SetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }

    public string GetString(string key, string def = "")
    {
        return PlayerPrefs.GetString(key, def);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    // PlayerPrefs has no long type, so the value is kept as text.
    public long GetLong(string key)
    {
        long value;
        return long.TryParse(GetString(key), out value) ? value : 0;
    }

    public void SetLong(string key, long value)
    {
        SetString(key, value.ToString());
    }

    public int GetIntInArray(string key, int index)
    {
        int value;
        return int.TryParse(GetStringInArray(key, index), out value) ? value : 0;
    }

    public void SetIntInArray(string key, int index, int value)
    {
        SetStringInArray(key, index, value.ToString());
    }

    public bool GetBoolInArray(string key, int index)
    {
        return GetIntInArray(key, index) != 0;
    }

    public void SetBoolInArray(string key, int index, bool value)
    {
        SetIntInArray(key, index, value ? 1 : 0);
    }

    /// <summary>
    /// A missing entry gives null.
    /// </summary>
    public string GetStringInArray(string key, int index)
    {
        return (string)LoadArray(key)[index.ToString()];
    }

    public void SetStringInArray(string key, int index, string value)
    {
        JSONNode array = LoadArray(key);
        array.Add(index.ToString(), value);
        SetString(key, array.ToString());
    }

    private JSONNode LoadArray(string key)
    {
        string text = GetString(key);
        return text.Length > 0 ? JSONNode.Parse(text) : new JSONObject();
    }

    /// <summary>
    /// Returns parent[key][index], creating the array and the object when missing. A null parent
    /// means the saved JSON root named key (an array). The node is live: changes to it are written
    /// by the next SaveJson.
    /// </summary>
    public JSONObject GetSubJsonInArray(JSONObject parent, string key, int index)
    {
        if (parent == null)
        {
            parent = mJsonRoots;
            if (mLoadedJsonKeys.Add(key) && GetString(key).Length > 0)
            {
                parent.Add(key, JSONNode.Parse(GetString(key)));
            }
        }
        JSONArray array = parent[key].AsArray;
        // An out-of-range index gives a lazy node; AsObject on it appends an empty object.
        while (array.Count <= index)
        {
            JSONObject appended = array[array.Count].AsObject;
        }
        return array[index].AsObject;
    }

    public void AddToJsonNode(JSONObject node, string key, int delta)
    {
        // Read and written through two lookups: a missing key's lazy node inserts itself on the
        // read and cannot be written again.
        int value = node[key].AsInt;
        node[key].AsInt = value + delta;
    }

    public void SaveJson(string key)
    {
        if (mLoadedJsonKeys.Contains(key))
        {
            SetString(key, mJsonRoots[key].ToString());
        }
    }
}
