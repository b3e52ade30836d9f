// Stand-in for the phone's native side (com.unity3d.player.NativeBridge): prints what the game sends and answers it.
using System;
using System.Text;
using UnityEngine;

public static class NativeSide
{
    public const int BANNER_HEIGHT = 150;

    /// <summary>Purchases come back paid only when a test sets this; the player never does.</summary>
    public static bool PurchasesPaid = false;

    /// <summary>Everything printed since the last TakeLog: the game's calls, the replies, the commands' output.</summary>
    public static readonly StringBuilder Log = new StringBuilder();

    /// <summary>Replies scheduled but not yet delivered.</summary>
    public static int Pending { get; private set; }

    private static UnityEngine.Object sOwner;

    /// <summary>Routes AndroidJavaClass and Application.OpenURL here. owner keeps the reply timers alive.</summary>
    public static void Hook(UnityEngine.Object owner)
    {
        sOwner = owner;
        Pending = 0;
        EngineHost.AndroidBridge = Call;
        EngineHost.OpenURLHandler = url => Print("OpenURL " + url);
        // The video SDK loads a rewarded video at start-up and says so.
        Reply(GameScene.AD_MANAGER, "HandleMessage", "4308|0|0");
    }

    public static void Print(string line)
    {
        Log.Append(line).Append('\n');
    }

    public static string TakeLog()
    {
        string text = Log.ToString();
        Log.Clear();
        return text;
    }

    /// <summary>The calls AppUtils makes on com.unity3d.player.NativeBridge, the only class the game uses.</summary>
    private static object Call(string className, string method, object[] args)
    {
        if (method == "sendHostMessage")
        {
            Print("native <- " + args[0]);
            OnHostMessage(Message.Obtain((string)args[0]));
            return null;
        }
        object result = null;
        switch (method)
        {
            case "hasMarket":
            case "hasNetwork":
                result = true;
                break;
            case "isGoldernFingerEnabled":
                result = false;
                break;
            case "getVersionName":
                result = "1.0";
                break;
        }
        Print("native <- " + method + "(" + string.Join(", ", args) + ")" + (result == null ? string.Empty : " = " + result));
        return result;
    }

    private static void OnHostMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_START_LOAD_BELVERIO_AD:
                Reply(GameScene.AD_MANAGER, "HandleMessage", "4305|" + msg.arg1 + "|0");
                break;
            case MsgCode.MSG_START_SHOW_BELVERIO_AD:
                if (msg.arg1 == AdManager.AD_GAME_BOTTOM_BANNER)
                {
                    Reply(GameScene.AD_MANAGER, "HandleMessage", "4306|" + msg.arg1 + "|" + BANNER_HEIGHT);
                }
                break;
            case MsgCode.MSG_CHECK_REWARDED_VIDEO_STATE:
                Reply(GameScene.AD_MANAGER, "HandleMessage", "4308|0|0");
                break;
            case MsgCode.MSG_START_SHOW_REWARDED_VIDEO:
                Reply(GameScene.AD_MANAGER, "HandleMessage", "4310|" + msg.arg1 + "|" + msg.arg2);
                break;
            case MsgCode.MSG_GP_START_PURCHASE:
                Reply(GameScene.BILLING_MANAGER, "HandleMessage", "4005|" + msg.arg1 + "|" + (PurchasesPaid ? 1 : 0) + "|" + msg.extra);
                break;
            case MsgCode.MSG_CHECK_REDEEM_CODE:
                Reply("SupportDialog", "OnRedeemCodeChecked", "4113|0|0|INVALID_CODE");
                break;
        }
    }

    /// <summary>UnitySendMessage on a later frame, as the native side answers from its own thread.</summary>
    private static void Reply(string objectName, string method, string text)
    {
        Pending++;
        EngineHost.Schedule(0f, () =>
        {
            Pending--;
            Print("native -> " + objectName + "." + method + " " + text);
            if (!EngineHost.SendMessage(objectName, method, text))
            {
                Print("  (no receiver)");
            }
        }, sOwner);
    }
}
