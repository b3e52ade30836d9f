/*
 * Loads assets from Resources, with an optional static cache keyed by path, and adds typed helpers
 * on top. Sprites fall back to a default sprite, and audio clips fall back to null. JSON sheets
 * and animations are parsed with SimpleJSON. LoadResource reports a missing asset as
 * FileNotFoundException, which the sprite and audio helpers catch and log.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ResourceManager:object
{
    public const string RES_DIR = "Assets/Resources/";

    public const string DEFAULT_SPRITE = "UIRes/default";

    private static readonly string[] FILE_EXT = new string[] {".png", ".jpg"};

    /// <summary>
    /// Cache shared by all loads; nothing in this class removes entries, so cached assets stay
    /// referenced.
    /// </summary>
    private static Dictionary<string, UnityEngine.Object> sLoadedResources = new Dictionary<string, UnityEngine.Object>();

    public const int TYPE_SPRITE = 1;
    private const int TYPE_GAMEOBJECT = 2;
    private const int TYPE_TEXT = 3;
    private const int TYPE_AUDIOCLIP = 4;

    /// <summary>
    /// Checks the file system directly, so path must include the file extension, unlike the
    /// extension-less Resources paths the load methods take.
    /// </summary>
    public static bool IsResourceExist(string path)
    {
        return File.Exists(RES_DIR + path);
    }

    public static UnityEngine.Object LoadResource(string path, bool caching, int? resType = 0)
    {
        int type = resType ?? 0;
        UnityEngine.Object ret = null;
        // The cache is keyed by path only, so a hit returns the cached object whatever type was
        // requested.
        sLoadedResources.TryGetValue(path, out ret);
        if (ret == null)
        {
            switch (type)
            {
                case TYPE_SPRITE:
                    ret = Resources.Load<Sprite>(path);
                    break;
                case TYPE_AUDIOCLIP:
                    ret = Resources.Load(path) as AudioClip;
                    break;
                default:
                    ret = Resources.Load(path);
                    break;
            }
            // Also reached when an asset exists but is not of the requested type, because the
            // typed loads yield null then.
            if (ret == null)
            {
                throw new FileNotFoundException(path);
            }

            if (caching)
            {
                sLoadedResources.Add(path, ret);
            }
        }

        return ret;
    }

    public static GameObject LoadPrefab(string path, bool caching = false)
    {
        return LoadResource(path, caching) as GameObject;
    }

    public static Sprite LoadSprite(string path, bool caching)
    {
        try
        {
            return LoadResource(path, caching, TYPE_SPRITE) as Sprite;
        }
        catch (FileNotFoundException e)
        {
            Debug.LogWarning(e);
            // Tells a wrong-typed asset from a missing one before falling back; the default sprite
            // is cached, and if it is missing too the exception propagates.
            if (Resources.Load(path) != null)
            {
                Debug.LogWarning("Not a sprite: " + path);
            }
        }
        return LoadResource(DEFAULT_SPRITE, true, TYPE_SPRITE) as Sprite;
    }

    public static JSONArray LoadSheet(string name)
    {
        name = "Excel2Json/" + name;
        TextAsset asset = LoadResource(name, false, 0) as TextAsset;
        JSONNode node = JSON.Parse(asset.text);
        return node["excel"].AsArray;
    }

    public static JSONNode LoadAnim(string name)
    {
        name = "Animation/" + name;
        TextAsset asset = LoadResource(name, true, 0) as TextAsset;
        return JSON.Parse(asset.text);
    }

	public static AudioClip LoadAudioClip(string name, bool caching = true)
	{
		string path = "Music/" + name;
        try
        {
            return LoadResource(path, caching, TYPE_AUDIOCLIP) as AudioClip;
        }
        catch (FileNotFoundException e)
        {
            Debug.LogWarning(e);
            if (Resources.Load(path) != null)
            {
                Debug.LogWarning("Not a AudioClip: " + path);
            }
        }
        // No default clip: the caller gets null and plays nothing.
        return null;
    }

    /// <summary>
    /// Only .png and .jpg are stripped, ignoring case: "Icon.PNG" becomes "Icon", while "data.json"
    /// is returned unchanged.
    /// </summary>
    public static string RemoveFileExtension(string name)
    {
        if (name.IndexOf('.') >= 0)
        {
            foreach (string ext in FILE_EXT)
            {
                if (name.ToLower().EndsWith(ext))
                {
                    return name.Substring(0, name.Length - ext.Length);
                }
            }
        }
        return name;
    }

    public static string[] GetFiles(string path)
    {
        // Slashes become underscores to name the sheet, so "UI/Icons" loads "Excel2Json/UI_Icons",
        // whose excel array must hold strings.
        path = path.Replace('/', '_');
        JSONArray sheet = LoadSheet(path);
        string[] files = new string[sheet.Count];
        for (int i = 0; i < files.Length; ++i)
        {
            files[i] = (string)sheet[i];
        }
        return files;
    }
}
