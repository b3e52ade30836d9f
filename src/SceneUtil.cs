/*
 * Static helpers for Unity UI scenes: they wire tagged GameObjects to click callbacks with an
 * optional press animation, find and edit components in transform trees, size canvases and switch
 * scenes. Scene switching keeps static state. GotoScene stores the target name, caller and
 * arguments, and shows a mask on a shared SceneSwitcher instance when sceneMaskColor has alpha.
 * HandleSceneEntered must then be called in the new scene to play the enter animation, hide the
 * mask and reset the color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneUtil
{
    const bool DBG_SCENE_SWITCH_TIME = false;

    public const string TAG_NGUI_BUTTON = "Button";
    public const string TAG_NGUI_BUTTON_ALIGNED = "ButtonAligned";
    public const string TAG_NGUI_BUTTON_NO_ANIM = "ButtonNoAnim";

    /// <summary>
    /// Opaque white, so by default a scene switch shows the mask; setting sceneMaskColor with alpha
    /// 0 before GotoScene skips it.
    /// </summary>
    static readonly Color sDefaultMaskColor = new Color(1, 1, 1, 1);
    static Color sSceneMaskColor = sDefaultMaskColor;

    public const string SCENE_SWITCHER = "SceneSwitcher";
    public static string sceneName { get; set; }
    public static string fromSceneName { get; set; }
    public static int sceneArg { get; set; }
    public static System.Object sceneData { get; set; }
    public static UnityEngine.Color sceneMaskColor
    {
        get { return sSceneMaskColor; }
        set { sSceneMaskColor = value; }
    }
    /// <summary>
    /// Set when GotoScene showed the exit mask, telling HandleSceneEntered whether to play the
    /// enter animation.
    /// </summary>
    static bool sSceneMaskOn;
    static float sSceneLoadTime;

    public static void RemoveEditorOnlyObjects(GameObject root)
    {


    }

    public static void RemoveChildren(Transform transform)
    {
        // Destroy is deferred to the end of the frame, so childCount does not change during the
        // loop and the children still exist until then.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static UnityEngine.UI.Button AttachNguiButton(GameObject go, OnClickDelegate OnClick)
    {
        return AttachNguiButton(go, OnClick, false);
    }

    public static UnityEngine.UI.Button AttachNguiButton(GameObject go, OnClickDelegate OnClick, bool removeOldListeners)
    {
		if (go == null) {
			return null;
		}

        // Untagged or otherwise tagged objects keep the empty name and click without animation,
        // like ButtonNoAnim.
        string animFile = string.Empty;
        switch(go.tag) {
            case TAG_NGUI_BUTTON:
            animFile = "button_click";
            break;
                case TAG_NGUI_BUTTON_ALIGNED:
                animFile = "button_aligned_click";
                break;
                case TAG_NGUI_BUTTON_NO_ANIM:
                    animFile = "";
                break;
            default:
            break;
        }

        // Reuses an existing Button so its settings survive. Without removeOldListeners each call
        // adds another listener, so attaching twice fires OnClick twice per click.
        UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
        if (button == null) {
            button = go.AddComponent<UnityEngine.UI.Button>();
        }

        if (removeOldListeners)
        {
            button.onClick.RemoveAllListeners();
        }

        button.onClick.AddListener(delegate ()
        {
            // The sound plays on every press, including presses dropped below because an animation
            // is running.
            GameMain.PlaySound("button_click");

            if (animFile.Length <= 0)
            {
                OnClick(go);
                return;
            }

            // Drops clicks while this button's click animation runs, so OnClick fires at most once
            // per animation.
            if (UIAnimationManager.IsAnimatingClick(go.transform))
            {
                return;
            }

            UIAnimation anim = UIAnimationManager.StartAnimation(animFile, go.transform);
            anim.isClickAnimation = true;

            // OnClick is deferred until the press animation finishes, so the handler runs after
            // the visual feedback.
            anim.endListener = delegate (UIAnimation endedAnim) {
                OnClick(go);
            };
        }
        );
        return button;
    }

    public static void AttachNguiButtonsByTag(OnClickDelegate OnClick)
    {
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON, OnClick);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_ALIGNED, OnClick);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_NO_ANIM, OnClick);
    }

    static void AttachNguiButtonsByTag(string tag, OnClickDelegate OnClick)
    {
        // Unity's global tag search returns only active objects, so buttons under inactive parents
        // are skipped.
        GameObject[] gos = GameObject.FindGameObjectsWithTag(tag);

        foreach (GameObject go in gos)
        {
            AttachNguiButton(go, OnClick);
        }
    }

    public static void AttachNguiButtonsByTag(OnClickDelegate OnClick, bool removeOldListeners)
    {
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON, OnClick, removeOldListeners);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_ALIGNED, OnClick, removeOldListeners);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_NO_ANIM, OnClick, removeOldListeners);
    }

    static void AttachNguiButtonsByTag(string tag, OnClickDelegate OnClick, bool removeOldListeners)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(tag);

        foreach (GameObject go in gos)
        {
            AttachNguiButton(go, OnClick, removeOldListeners);
        }
    }

    public static void AttachNguiButtonsInViewTree(Transform root, OnClickDelegate OnClick)
    {
        // Contains matches all three button tags, since each begins with "Button"; the walk covers
        // the whole subtree, including inactive children.
        if (root.tag.Contains(TAG_NGUI_BUTTON))
        {
            AttachNguiButton(root.gameObject, OnClick);
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            AttachNguiButtonsInViewTree(root.GetChild(i), OnClick);
        }
    }

    public static void AttachNguiButtonsInViewTree(Transform root, OnClickDelegate OnClick, bool removeOldListeners)
    {
        if (root.tag.Contains(TAG_NGUI_BUTTON))
        {
            AttachNguiButton(root.gameObject, OnClick, removeOldListeners);
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            AttachNguiButtonsInViewTree(root.GetChild(i), OnClick, removeOldListeners);
        }
    }

    public static GameObject AttachDialog(GameObject dialogPrefab, Transform canvas)
    {
        // With stretched anchors in the prefab, a zero sizeDelta makes the dialog fill the canvas;
        // position and scale are reset so values saved in the prefab do not carry over.
        GameObject dialog = UnityEngine.Object.Instantiate(dialogPrefab, canvas) as GameObject;
        RectTransform rect = dialog.GetComponent<RectTransform>();
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition3D = Vector3.zero;
        rect.localScale = Vector3.one;
        return dialog;
    }

    public static void SetImage(GameObject go, Sprite image)
    {
        go.GetComponent<Image>().overrideSprite = image;
    }

    public static void SetImageMaterial(GameObject go, Material material)
    {
        go.GetComponent<Image>().material = material;
    }

    public static void SetUIPosition(GameObject go, float x, float y)
    {
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
    }

    public static void SetText(GameObject go, String text)
    {
        go.GetComponent<Text>().text = text;
        // Lets an attached TextSizeAdapter refit the text after it changes; objects without one
        // just get the new text.
        TextSizeAdapter adapter = go.GetComponent<TextSizeAdapter>();
        if (adapter != null)
        {
            adapter.UpdateTextSize();
        }
    }

    public static void SetColor(GameObject go, Color color)
    {
        go.GetComponent<Text>().color = color;
    }

    public static void SetTitle(GameObject go, string title)
    {
        // Objects without a TextHolder are left unchanged.
        TextHolder tx = go.GetComponent<TextHolder>();
        if (tx != null)
        {
            tx.SetText(title);
        }
    }

    public static void SetTagData(GameObject go, int tagData)
    {
        // These tag helpers expect a TagData component on go; without one GetComponent returns
        // null and the access throws NullReferenceException.
        TagData td = go.GetComponent<TagData>();
        td.data = tagData;
    }

    public static void SetTagObject(GameObject go, object tagObj)
    {
        TagData td = go.GetComponent<TagData>();
        td.obj = tagObj;
    }

    public static int GetTagData(GameObject go)
    {
        return go.GetComponent<TagData>().data;
    }

    public static object GetTagObject(GameObject go)
    {
        return go.GetComponent<TagData>().obj;
    }

    public static Canvas FindRootCanvas(Transform transform)
    {
        Canvas canvas = null;
        // Starts at the parent, not the transform itself, and stops at the nearest ancestor with a
        // Canvas, which may be a nested canvas rather than the topmost one; a transform with no
        // parent returns null.
        for (Transform tr = transform; tr.parent != null && canvas == null; tr = tr.parent, canvas = tr.GetComponent<Canvas>())
        {
        }
        return canvas;
    }

    public static float CaculateCanvasScaleFactor(Vector2 designSize, Vector2 screenSize, float? matchWidthOrHeight = 0.5f)
    {
        // Blends scale in log space so width and height count evenly. A design of 1080x1920 on a
        // 540x1920 screen gives log2 ratios of -1 and 0, a midpoint of -0.5 and a factor of 2^-0.5
        // ≈ 0.707. A null weight counts as 0.5; 0 follows width only and 1 follows height only.
        float rate = matchWidthOrHeight ?? 0.5f;
        const int logBase = 2;
        float logWidth = Mathf.Log(screenSize.x / designSize.x, logBase);
        float logHeight = Mathf.Log(screenSize.y / designSize.y, logBase);
        float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, rate);
        return Mathf.Pow(logBase, logWeightedAverage);
    }

    public static void ResetTransformOnAttachToCanvas(GameObject go, bool fillParent)
    {
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        // A zero sizeDelta and position fill the parent only when the RectTransform's anchors
        // stretch.
        if (fillParent)
        {
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }
    }

    public static void DestroyChildren(GameObject go)
    {
        // DestroyImmediate removes each child at once, so the loop runs backward to keep the
        // remaining indices valid.
        for (int i = go.transform.childCount - 1; i >= 0; --i)
        {
            Transform child = go.transform.GetChild(i);
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        }
    }

    public static void DestroyChildrenByTag(GameObject go, string tag)
    {
        for (int i = go.transform.childCount - 1; i >= 0; --i)
        {
            Transform child = go.transform.GetChild(i);
            if (child.tag == tag)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
        }
    }

    public static void GotoScene(string sceneName)
    {
        GotoScene(sceneName, null, 0, null);
    }

    public static void GotoScene(string name, string fromName, int arg, object data)
    {
        // Stored in static properties so code in the next scene can read them after loading.
        sceneName = name;
        fromSceneName = fromName;
        sceneArg = arg;
        sceneData = data;
        sSceneMaskOn = false;
        if (sceneMaskColor.a > 0)
        {
            // Instantiate appends "(Clone)" to the name, so this finds a switcher left at the
            // hierarchy root by an earlier switch before creating one from the cached prefab.
            GameObject go = GameObject.Find("/" + SCENE_SWITCHER + "(Clone)");
            if (go == null)
            {
                GameObject prefab = ResourceManager.LoadPrefab(string.Format("UIRes/Common/{0}", SCENE_SWITCHER), true);
                go = UnityEngine.Object.Instantiate(prefab);
            }
            go.SetActive(true);
            // Expects the SceneSwitcher prefab to have a direct child named mask with an Image.
            go.transform.Find("mask").GetComponent<Image>().color = sceneMaskColor;
            sSceneMaskOn = true;
            UIAnimationManager.StartAnimation("scene_exit", go.transform);
        }
        sSceneLoadTime = Time.realtimeSinceStartup;
        // The load is asynchronous, so this returns before the new scene is active.
        SceneManager.LoadSceneAsync(sceneName);
    }

    public static void HandleSceneEntered()
    {
        // Without a mask from GotoScene there is nothing to reveal, but the color is still reset
        // so a color set for this switch does not leak into the next one.
        if (!sSceneMaskOn)
        {
            sceneMaskColor = sDefaultMaskColor;
            return;
        }

        sSceneMaskOn = false;
        // Recreated from the prefab if the earlier instance did not survive the scene load, so the
        // enter animation has a mask to play on.
        GameObject canvas = GameObject.Find("/" + SCENE_SWITCHER + "(Clone)");
        if (canvas == null)
        {
            GameObject prefab = ResourceManager.LoadPrefab(string.Format("UIRes/Common/{0}", SCENE_SWITCHER), true);
            canvas = UnityEngine.Object.Instantiate(prefab);
        }
        canvas.SetActive(true);
        canvas.transform.Find("mask").GetComponent<Image>().color = sceneMaskColor;
        // Reset after applying, so a custom mask color lasts for exactly one switch.
        sceneMaskColor = sDefaultMaskColor;
        UIAnimation anim = UIAnimationManager.StartAnimation("scene_enter", canvas.transform);
        anim.endListener = delegate (UIAnimation endedAnim) {
            canvas.SetActive(false);
            sSceneMaskOn = false;
        };
    }

    public static RectTransform FindChildRectTransform(Transform root, string name)
    {
        return FindChildTransform(root, name) as RectTransform;
    }

    /// <summary>
    /// Depth-first, checking root itself first and returning the first match in child order, or
    /// null when no name matches.
    /// </summary>
    public static Transform FindChildTransform(Transform root, string name)
    {
        if (root.name == name)
        {
            return root;
        }

        for (int i = 0; i < root.childCount; ++i)
        {
            Transform found = FindChildTransform(root.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public static GameObject FindChild(GameObject root, string name)
    {
        if (root.name == name)
        {
            return root;
        }

        for (int i = 0; i < root.transform.childCount; ++i)
        {
            GameObject found = FindChild(root.transform.GetChild(i).gameObject, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public static GameObject[] FindGameObjectsWithTag(GameObject root, string tag)
    {
        // A null root falls back to Unity's global search, which finds active objects only; with a
        // root, walking the transforms also collects inactive descendants.
        if (root == null)
        {
            return GameObject.FindGameObjectsWithTag(tag);
        }

        List<GameObject> gos = new List<GameObject>();
        FindGameObjectsWithTag(root.transform, tag, gos);
        return gos.ToArray();
    }

    private static void FindGameObjectsWithTag(Transform tr, string tag, List<GameObject> gos)
    {
        if (tr.tag == tag)
        {
            gos.Add(tr.gameObject);
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform child = tr.GetChild(i);
            FindGameObjectsWithTag(child, tag, gos);
        }
    }

    public static void SetLayerInViewTree(Transform transform, int layer)
    {
        // Applies to the root and every descendant, active or not.
        transform.gameObject.layer = layer;
        for (int i = 0; i < transform.childCount; ++i)
        {
            SetLayerInViewTree(transform.GetChild(i), layer);
        }
    }
}
