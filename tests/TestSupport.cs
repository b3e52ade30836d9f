using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The game keeps its state in statics and in one PlayerPrefs file: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared set-up: a freshly started game process, and a small level sheet.
/// </summary>
public static class TestSupport
{
    private static readonly string sDir = Directory.CreateTempSubdirectory("game-tests-").FullName;
    private static int sCount;

    static TestSupport()
    {
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            try
            {
                Directory.Delete(sDir, true);
            }
            catch (IOException)
            {
            }
        };
    }

    /// <summary>
    /// A new process on a new, empty save, reading the real Assets/Resources, with no native side.
    /// </summary>
    public static void Fresh()
    {
        EngineHost.PlayerPrefsFile = Path.Combine(sDir, "prefs" + ++sCount + ".json");
        EngineHost.ResourcesRoot = null;
        EngineHost.AndroidBridge = null;
        EngineHost.OpenURLHandler = null;
        Restart();
    }

    /// <summary>
    /// A new process on the same save: empty scene, the save read again from its file and every
    /// static of the Game assembly back at its initial value.
    /// </summary>
    public static void Restart()
    {
        EngineHost.Reset();
        EngineHost.ReloadPlayerPrefs();
        foreach (Type type in typeof(GameData).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
            // TypeInitializer.Invoke does nothing once the type is initialised, so the static
            // constructor is called from a small dynamic method instead.
            if (type.TypeInitializer != null)
            {
                DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, type.Module, true);
                ILGenerator il = init.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                init.Invoke(null, null);
            }
        }
    }

    /// <summary>
    /// A fresh first start with the new-player guide paged through and closed: level id 0 on Crossword.
    /// </summary>
    public static void StartPlaying()
    {
        Fresh();
        GameScene.Build();
        Run("click next_page_1", "click next_page_2", "click got_it");
    }

    /// <summary>
    /// Player commands, one after the other; returns all they printed.
    /// </summary>
    public static string Run(params string[] lines)
    {
        string output = string.Empty;
        foreach (string line in lines)
        {
            output += Commands.Run(line);
        }
        return output;
    }

    /// <summary>
    /// From a crossword screen to level id through the golden finger, Pause, home and play.
    /// </summary>
    public static string PlayLevel(int id)
    {
        return Run("host Game HandleAppMessage 4104|" + id + "|0|set_level", "click pause", "click home", "click play");
    }

    public static string Top()
    {
        List<LayerMain> stack = Commands.LayerStack();
        return stack[stack.Count - 1].name;
    }

    public static string TextOf(string spec)
    {
        return Commands.Find(spec).GetComponent<UnityEngine.UI.Text>().text;
    }

    public static bool Shown(string spec)
    {
        return Commands.Find(spec) != null;
    }

    /// <summary>
    /// Points Resources at a sheet with one row per item of layout, a top-level letter and a chapter
    /// digit ("A1 A1 A2 B1": levels count up inside a chapter; coin = row index; every level is the
    /// map "cat|#c#|#t#") and runs LevelManager.LoadLevels.
    /// </summary>
    public static void LoadLevels(string layout)
    {
        string root = Path.Combine(sDir, "res" + ++sCount);
        Directory.CreateDirectory(Path.Combine(root, "Excel2Json"));
        string levelJson = JsonSerializer.Serialize("{\"letters\":\"act\",\"map\":\"cat|#c#|#t#\"}");
        List<string> rows = new List<string>();
        string last = null;
        int level = 0;
        foreach (string row in layout.Split(' '))
        {
            level = row == last ? level + 1 : 1;
            last = row;
            rows.Add("{\"Name\":\"" + row[0] + "\",\"Landmark\":\"m" + row[0] + "\",\"Chapter\":" + row[1] + ",\"Level\":" + level
                + ",\"coin\":" + rows.Count + ",\"H\":" + levelJson + ",\"I\":3,\"RewardTicket\":0,\"UnlockTicket\":0}");
        }
        File.WriteAllText(Path.Combine(root, "Excel2Json", "levels_Sheet1.json"), "{\"excel\":[" + string.Join(",\n", rows) + "]}");
        EngineHost.ResourcesRoot = root;
        LevelManager.LoadLevels();
    }

    /// <summary>
    /// The saved top_levels node of a top level, or of its middle level, or of a level in that.
    /// </summary>
    public static SimpleJSON.JSONObject SaveNode(int top, int middle = -1, int level = -1)
    {
        GameData gd = GameData.GetInstance();
        SimpleJSON.JSONObject node = gd.GetSubJsonInArray(null, "top_levels", top);
        if (middle >= 0)
        {
            node = gd.GetSubJsonInArray(node, "middle_levels", middle);
        }
        return level >= 0 ? gd.GetSubJsonInArray(node, "levels", level) : node;
    }
}
