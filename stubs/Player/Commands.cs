// Stand-in for the player's touch screen and back key: the console commands and what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Least and most game time a command lets pass while animations and native replies settle.</summary>
    public const float SETTLE_MIN = 1f;
    public const float SETTLE_MAX = 5f;

    private const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;
    private static readonly FieldInfo sLayerStack = typeof(LayerManager).GetField("mLayerStack", PRIVATE);
    private static readonly FieldInfo sLayerAnimating = typeof(LayerManager).GetField("mLayerAnimating", PRIVATE);
    private static readonly FieldInfo sAnimations = typeof(UIAnimationManager).GetField("mAnimations", PRIVATE);

    private static bool sQuit;

    /// <summary>Each text seen on the screen during the current command, with the last words it showed.</summary>
    private static readonly Dictionary<Text, string> sSeenTexts = new Dictionary<Text, string>();

    /// <summary>True after `quit` or Application.Quit.</summary>
    public static bool Finished
    {
        get { return sQuit || EngineHost.QuitRequested; }
    }

    /// <summary>Runs one command line; returns everything printed meanwhile (native traffic included).</summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
        List<Text> before = ShownTexts();
        sSeenTexts.Clear();
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "":
                break;
            case "show":
                NativeSide.Print(Show());
                break;
            case "click":
                Click(rest);
                break;
            case "drag":
                Drag(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                break;
            case "type":
                Type(rest);
                break;
            case "key":
                if (rest != "escape")
                {
                    NativeSide.Print("unknown key: " + rest);
                    break;
                }
                EngineHost.KeyUp(KeyCode.Escape);
                Settle();
                NativeSide.Print(Stack());
                break;
            case "wait":
                EngineHost.Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                NativeSide.Print(Stack());
                break;
            case "host":
                Host(rest);
                break;
            case "quit":
                sQuit = true;
                break;
            default:
                NativeSide.Print("unknown command: " + words[0] + " (show, click, drag, type, key escape, wait, host, quit)");
                break;
        }
        // What flashed by: texts that appeared and hid again while the command ran.
        List<Text> after = ShownTexts();
        foreach (KeyValuePair<Text, string> seen in sSeenTexts)
        {
            if (!before.Contains(seen.Key) && !after.Contains(seen.Key))
            {
                NativeSide.Print("shown: " + seen.Key.name + " " + Quoted(seen.Value));
            }
        }
        return NativeSide.TakeLog();
    }

    /// <summary>
    /// Runs frames until SETTLE_MIN has passed with no UI animation running, no coin flying and no
    /// native reply due, or SETTLE_MAX in all.
    /// </summary>
    public static void Settle()
    {
        float time = 0;
        float quiet = 0;
        while (quiet < SETTLE_MIN && time < SETTLE_MAX)
        {
            EngineHost.Frame();
            time += EngineHost.FrameTime;
            quiet = NativeSide.Pending > 0 || Animating() ? 0 : quiet + EngineHost.FrameTime;
        }
    }

    private static bool Animating()
    {
        if (GameScene.Main != null && (bool)sLayerAnimating.GetValue(GameScene.Main))
        {
            return true;
        }
        if (GameObject.Find("/AwingCoin(Clone)") != null)
        {
            return true;
        }
        GameObject main = GameObject.Find("/Main");
        UIAnimationManager manager = main == null ? null : main.GetComponent<UIAnimationManager>();
        return manager != null && ((IList)sAnimations.GetValue(manager)).Count > 0;
    }

    public static List<LayerMain> LayerStack()
    {
        return (List<LayerMain>)sLayerStack.GetValue(GameScene.Main);
    }

    public static string Stack()
    {
        List<string> names = new List<string>();
        foreach (LayerMain layer in LayerStack())
        {
            names.Add(layer.name);
        }
        return "stack: " + string.Join(" > ", names);
    }

    /// <summary>The active layers under /Canvas/Layers, top one first.</summary>
    public static List<Transform> ShownLayers()
    {
        List<Transform> layers = new List<Transform>();
        for (int i = GameScene.Layers.childCount - 1; i >= 0; i--)
        {
            Transform layer = GameScene.Layers.GetChild(i);
            if (layer.gameObject.activeSelf)
            {
                layers.Add(layer);
            }
        }
        return layers;
    }

    /// <summary>Called every frame (see ScreenWatch): notes the texts the screen shows.</summary>
    public static void NoteShownTexts()
    {
        foreach (Text text in ShownTexts())
        {
            sSeenTexts[text] = text.text;
        }
    }

    /// <summary>The active Texts with words in them, in the shown layers.</summary>
    private static List<Text> ShownTexts()
    {
        List<Text> texts = new List<Text>();
        foreach (Transform layer in ShownLayers())
        {
            AddShownTexts(layer, texts);
        }
        return texts;
    }

    private static void AddShownTexts(Transform tr, List<Text> texts)
    {
        Text text = tr.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            texts.Add(text);
        }
        for (int i = 0; i < tr.childCount; i++)
        {
            if (tr.GetChild(i).gameObject.activeSelf)
            {
                AddShownTexts(tr.GetChild(i), texts);
            }
        }
    }

    /// <summary>The layer stack and every active object of the shown layers, in the order click counts NAME#N.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder(Stack()).Append('\n');
        foreach (Transform layer in ShownLayers())
        {
            Describe(layer, 0, sb);
        }
        return sb.ToString().TrimEnd('\n');
    }

    private static void Describe(Transform tr, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(tr.name);
        MatrixLetter letter = tr.GetComponent<MatrixLetter>();
        LetterCell cell = tr.GetComponent<LetterCell>();
        if (letter != null || cell != null)
        {
            sb.Append(" (").Append(letter != null ? letter.row : cell.row).Append(',').Append(letter != null ? letter.col : cell.col).Append(')');
        }
        Text text = tr.GetComponent<Text>();
        if (text != null)
        {
            sb.Append(' ').Append(Quoted(text.text ?? string.Empty));
        }
        InputField input = tr.GetComponent<InputField>();
        if (input != null)
        {
            sb.Append(" input \"").Append(input.text).Append('"');
        }
        Image image = tr.GetComponent<Image>();
        if (image != null && image.overrideSprite != null)
        {
            sb.Append(" <").Append(image.overrideSprite.name).Append('>');
        }
        SpriteRenderer spriteRenderer = tr.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null && spriteRenderer.sprite != null)
        {
            sb.Append(" <").Append(spriteRenderer.sprite.name).Append('>');
        }
        if (tr.GetComponent<Button>() != null)
        {
            sb.Append(" [button]");
        }
        sb.Append('\n');
        for (int i = 0; i < tr.childCount; i++)
        {
            if (tr.GetChild(i).gameObject.activeSelf)
            {
                Describe(tr.GetChild(i), depth + 1, sb);
            }
        }
    }

    private static string Quoted(string text)
    {
        return "\"" + text.Replace("\n", "\\n") + "\"";
    }

    /// <summary>
    /// An active object of the shown layers by NAME, NAME#N (the N-th match, from 1, in `show` order)
    /// or a path a/b (the end of its path); null when there is none.
    /// </summary>
    public static GameObject Find(string spec)
    {
        int n = 1;
        int hash = spec.LastIndexOf('#');
        if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out n))
        {
            spec = spec.Substring(0, hash);
        }
        string[] path = spec.Split('/');
        foreach (Transform layer in ShownLayers())
        {
            GameObject found = Find(layer, path, ref n);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static GameObject Find(Transform tr, string[] path, ref int n)
    {
        Transform t = tr;
        int i = path.Length - 1;
        while (i >= 0 && t != null && t.name == path[i])
        {
            t = t.parent;
            i--;
        }
        if (i < 0 && --n == 0)
        {
            return tr.gameObject;
        }
        for (int c = 0; c < tr.childCount; c++)
        {
            Transform child = tr.GetChild(c);
            GameObject found = child.gameObject.activeSelf ? Find(child, path, ref n) : null;
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static GameObject FindOrSay(string spec)
    {
        GameObject go = Find(spec);
        if (go == null)
        {
            NativeSide.Print("not found: " + spec);
        }
        return go;
    }

    /// <summary>A tap: the object's Button.onClick, then frames until the screen settles.</summary>
    public static void Click(string spec)
    {
        GameObject go = FindOrSay(spec);
        if (go == null)
        {
            return;
        }
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            NativeSide.Print("not a button: " + spec);
            return;
        }
        // Invoking onClick directly skips what a real tap goes through: the EventSystem raycast
        // and Button's own press handling, which does nothing while the button is inactive or not
        // interactable. So here a disabled button still runs its listeners.
        button.onClick.Invoke();
        Settle();
        NativeSide.Print(Stack());
    }

    /// <summary>Press on the first object, move over each, release on the last, through its drag handler.</summary>
    public static void Drag(string[] specs)
    {
        List<Vector2> points = new List<Vector2>();
        foreach (string spec in specs)
        {
            GameObject go = FindOrSay(spec);
            if (go == null)
            {
                return;
            }
            RectTransform rt = (RectTransform)go.transform;
            points.Add(rt.TransformPoint(rt.rect.center));
        }
        Transform tr = points.Count > 0 ? Find(specs[0]).transform : null;
        while (tr != null && tr.GetComponent<IDragHandler>() == null)
        {
            tr = tr.parent;
        }
        if (tr == null)
        {
            NativeSide.Print("no drag handler");
            return;
        }
        // Unlike Unity's input module, no raycast picks the target and there is no drag threshold.
        // The handlers are called directly, and no pointer-down, pointer-up or drop event is sent
        // around the drag.
        PointerEventData data = new PointerEventData();
        data.position = data.pressPosition = points[0];
        IBeginDragHandler begin = tr.GetComponent<IBeginDragHandler>();
        if (begin != null)
        {
            begin.OnBeginDrag(data);
        }
        for (int i = 1; i < points.Count; i++)
        {
            EngineHost.Frame();
            data.delta = points[i] - data.position;
            data.position = points[i];
            tr.GetComponent<IDragHandler>().OnDrag(data);
        }
        IEndDragHandler end = tr.GetComponent<IEndDragHandler>();
        if (end != null)
        {
            end.OnEndDrag(data);
        }
        Settle();
        NativeSide.Print(Stack());
    }

    /// <summary>"NAME TEXT": sets that InputField's text.</summary>
    public static void Type(string args)
    {
        string[] parts = args.Split(new[] { ' ' }, 2);
        string spec = parts[0];
        string text = parts.Length > 1 ? parts[1] : string.Empty;
        GameObject go = FindOrSay(spec);
        InputField input = go == null ? null : go.GetComponent<InputField>();
        if (input != null)
        {
            // Setting text through the property sends onValueChanged. No onEndEdit follows here,
            // as it would when typing on the device ends.
            input.text = text;
        }
        else if (go != null)
        {
            NativeSide.Print("not an input field: " + spec);
        }
    }

    /// <summary>What the native side does with UnitySendMessage: "OBJECT METHOD ARGUMENT".</summary>
    public static void Host(string args)
    {
        string[] parts = args.Split(new[] { ' ' }, 3);
        if (parts.Length < 2 || !EngineHost.SendMessage(parts[0], parts[1], parts.Length > 2 ? parts[2] : string.Empty))
        {
            NativeSide.Print("no receiver: " + args);
            return;
        }
        Settle();
        NativeSide.Print(Stack());
    }
}
