/*
 * Runs the settings dialog. It toggles sound and music through static flags that stop or restart
 * the shared audio sources and are saved to GameData. It also opens the shop, the store rating,
 * and an about-us dialog whose buttons go to OnAboutUsDialogClick and can open a support dialog.
 * OnShow syncs the switch visuals with the static flags.
 */
using UnityEngine;

public class SettingsMain : Dialog
{
    public SimpleSwitch soundSwitch;

    public SimpleSwitch musicSwitch;

    /// <summary>
    /// Static, so the setting outlives this dialog instance and is read again in OnShow.
    /// </summary>
    public static bool closeSound;

    public static bool closeMusic;
    
    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            case "close":
                PopLayer();
                break;
            case "shop":
                PushLayer("Shop");

                AppUtils.Upload101WithEntrance("word_shop_enter", string.Empty, "2");
                break;
            case "SoundSwitch":
                // Turning sound off stops only the sound currently playing; turning it back on
                // starts nothing.
                closeSound = !closeSound;
                if (closeSound)
                {
                    GameMain.m_SoundAudioSource.Stop();
                }
                soundSwitch.Switch(closeSound);
                GameData dataSound = GameData.GetInstance();
                // Persists the new value of closeSound under this key.
                dataSound.SetBool("sound_open", closeSound);
                break;
            case "MusicSwitch":
                closeMusic = !closeMusic;
                if (closeMusic)
                {
                    GameMain.m_BgmAudioSource.Stop();
                }
                else
                {
                    // Turning music back on restarts the background track by name.
                    GameMain.PlayBgm("game_bgm");
                }
                musicSwitch.Switch(closeMusic);
                GameData dataMusic = GameData.GetInstance();
                dataMusic.SetBool("music_open", closeMusic);
                break;
            case "rate":
                // Sends the same host message as the about-us dialog's "rate" button.
                AppUtils.SendHostMessage(MsgCode.MSG_TURN_TO_GP_VIA_UNITY, 0, 0);
                break;
            case "arrow_key":
                ShowAboutUsDialog(m_GameMain);
                break;
        }
    }

    public const string FOLLOW_US_ON_FACEBOOK = "https://social.example/puzzle-team/";

    public const string AD_CHOICE = "https://m.facebook.com/ads/ad_choices";

    public const string PRIVACY_POLICY = "https://docs.example/privacy.html";

    public override void OnShow()
    {
        soundSwitch.Switch(closeSound);
        musicSwitch.Switch(closeMusic);
    }

    void OnAboutUsDialogClick(Dialog dialog, GameObject go)
    {
        switch(go.name)
        {
            case "follow":
                Application.OpenURL(FOLLOW_US_ON_FACEBOOK);
                break;
            case "rate":
                AppUtils.SendHostMessage(MsgCode.MSG_TURN_TO_GP_VIA_UNITY, 0, 0);
                break;
            case "ad_choice":
                Application.OpenURL(AD_CHOICE);
                break;
            case "privacy":
                Application.OpenURL(PRIVACY_POLICY);
                break;
            case "close":
                dialog.Dissmiss();
                break;
            case "support":
                ShowSupportDialog(m_GameMain);
                break;
        }
    }

    public Dialog ShowAboutUsDialog(GameMain gameMain)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/AboutUs/AboutUsDialog", false);
        // The version text is written into the loaded prefab before it is added as a layer.
        SceneUtil.SetText(SceneUtil.FindChild(prefab, "version"), "V" + AppUtils.GetVersionName());
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }

        // Clicks inside the about-us dialog go to OnAboutUsDialogClick, which receives the dialog
        // so "close" can dismiss it.
        dialog.listener = OnAboutUsDialogClick;
        dialog.m_GameMain = gameMain;

        return dialog;
    }

    public Dialog ShowSupportDialog(GameMain gameMain)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/Support/SupportDialog", false);
        // Returns null if the added layer is not a Dialog.
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;

        return dialog;
    }
}
