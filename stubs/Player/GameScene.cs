// Stand-in for the Unity player's scene loading: builds the Game scene's root objects and its 13 layers.
using UnityEngine;

public static class GameScene
{
    public const string AD_MANAGER = "AdManager";
    public const string BILLING_MANAGER = "BillingManager";

    public static readonly string[] LAYERS =
    {
        LayerDef.LAYER_HOME, LayerDef.LAYER_TOP_LEVELS, LayerDef.LAYER_MIDDLE_LEVEL, LayerDef.LAYER_CROSSWORD,
        LayerDef.LAYER_COMPLETE, LayerDef.LAYER_MATRIX_MODE, LayerDef.LAYER_DAILLY_CHALLENGE,
        LayerDef.LAYER_DAILY_CHALLENGE_COMPLETE, LayerDef.DIALOG_PAUSE, LayerDef.DIALOG_SHOP,
        LayerDef.DIALOG_SETTINGS, LayerDef.DIALOG_EXTRA_WORDS, LayerDef.DIALOG_DAILY_CHALLENGE_PAUSE,
    };

    public static GameMain Main { get; private set; }
    public static Transform Layers { get; private set; }

    /// <summary>
    /// Loads the scene as Unity would: everything wired while inactive, then activated (Awake), then
    /// frames until Start has run and the first screen has settled.
    /// </summary>
    public static GameMain Build()
    {
        EngineHost.Reset();

        GameObject cameraGo = new GameObject("Main Camera");
        cameraGo.tag = "MainCamera";
        Camera camera = cameraGo.AddComponent<Camera>();
        NativeSide.Hook(cameraGo);
        cameraGo.AddComponent<ScreenWatch>();

        GameObject canvasGo = new GameObject("Canvas");
        canvasGo.SetActive(false);
        RectTransform canvasRect = canvasGo.AddComponent<RectTransform>();
        canvasRect.sizeDelta = new Vector2(720, 1280);
        canvasRect.anchoredPosition = Vector2.zero;
        canvasGo.AddComponent<Canvas>().worldCamera = camera;

        GameObject layersGo = new GameObject("Layers");
        RectTransform layersRect = layersGo.AddComponent<RectTransform>();
        layersRect.SetParent(canvasRect);
        layersRect.anchorMin = Vector2.zero;
        layersRect.anchorMax = Vector2.one;
        layersRect.sizeDelta = Vector2.zero;
        layersRect.anchoredPosition = Vector2.zero;
        Layers = layersRect;

        GameObject gameGo = new GameObject("Game");
        gameGo.SetActive(false);
        Main = gameGo.AddComponent<GameMain>();
        gameGo.AddComponent<AudioSource>();
        gameGo.AddComponent<AudioSource>();

        GameObject adGo = new GameObject(AD_MANAGER);
        adGo.SetActive(false);
        AdManager adManager = adGo.AddComponent<AdManager>();
        adManager.m_GameMain = Main;

        GameObject billingGo = new GameObject(BILLING_MANAGER);
        billingGo.SetActive(false);
        billingGo.AddComponent<BillingManager>().m_GameMain = Main;

        Main.m_Container = layersRect;
        Main.m_AdManager = adManager;
        foreach (string name in LAYERS)
        {
            GameObject view = Resources.Load<GameObject>("Layers/" + name);
            if (view == null)
            {
                throw new System.IO.FileNotFoundException("no view Layers/" + name);
            }
            GameObject layer = Object.Instantiate(view, layersRect);
            layer.name = name;
            Main.m_Layers.Add(layer.GetComponent<LayerMain>());
        }

        // In a Unity scene load, the order of Awake across root objects is not defined. Here it is
        // fixed by these calls: Game first, then everything under the canvas with the instantiated
        // layers, then the ad and billing managers.
        gameGo.SetActive(true);
        canvasGo.SetActive(true);
        adGo.SetActive(true);
        billingGo.SetActive(true);

        Commands.Settle();
        return Main;
    }
}
