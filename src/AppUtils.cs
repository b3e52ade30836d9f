using UnityEngine;

/// <summary>
/// The bridge to the native side (com.unity3d.player.NativeBridge): host messages, analytics
/// events and a few queries.
/// </summary>
public class AppUtils
{
    private static readonly AndroidJavaClass sBridge = new AndroidJavaClass("com.unity3d.player.NativeBridge");

    /// <summary>
    /// Sends "what|arg1|arg2", the text Message.Obtain(string) reads.
    /// </summary>
    public static void SendHostMessage(int what, int arg1, int arg2)
    {
        sBridge.CallStatic("sendHostMessage", what + "|" + arg1 + "|" + arg2);
    }

    /// <summary>
    /// Sends "what|arg1|arg2|extra".
    /// </summary>
    public static void SendHostMessage(int what, int arg1, int arg2, string extra)
    {
        sBridge.CallStatic("sendHostMessage", what + "|" + arg1 + "|" + arg2 + "|" + extra);
    }

    /// <summary>
    /// Uploads an analytics event; tab is the event's "a" value (e.g. a level number).
    /// </summary>
    public static void Upload101(string code, string title, string entrance, int tab, bool flag = true)
    {
        Upload101(code, title, entrance, tab.ToString(), flag);
    }

    public static void Upload101(string code, string title, string entrance, string tab, bool flag)
    {
        sBridge.CallStatic("upload101", code, title, entrance, tab, flag);
    }

    public static void Upload101WithEntrance(string code, string title, string entrance)
    {
        Upload101(code, title, entrance, string.Empty, true);
    }

    public static void Upload101WithTab(string code, string title, int tab)
    {
        Upload101(code, title, string.Empty, tab);
    }

    public static bool HasMarket()
    {
        return sBridge.CallStatic<bool>("hasMarket");
    }

    public static bool HasNetwork()
    {
        return sBridge.CallStatic<bool>("hasNetwork");
    }

    public static void ReadyToHideSplashScreen(float seconds)
    {
        sBridge.CallStatic("readyToHideSplashScreen", seconds);
    }

    public static void HideSplashScreen()
    {
        sBridge.CallStatic("hideSplashScreen");
    }

    public static bool IsGoldernFingerEnabled()
    {
        return sBridge.CallStatic<bool>("isGoldernFingerEnabled");
    }

    public static string GetVersionName()
    {
        return sBridge.CallStatic<string>("getVersionName");
    }
}
