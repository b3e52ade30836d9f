/*
 * Static helpers that read guide-completion flags from GameData and open guide dialogs from
 * prefabs under UIRes/PlayerGuide.
 */
using UnityEngine;

public class PlayerGuide
{
    public const int GUIDE_NEW_PLAYER_LEVEL = 1;
    public const int GUIDE_PROPS_LEVEL = 3;
    public const int GUIDE_SPECIAL_WORD_LEVEL = 10;
    public const int GUIDE_RATE = 12;

    public static bool HasNewPlayerGuideShown()
    {
        GameData data = GameData.GetInstance();

        // The new-player guide also counts as shown once any level id above 0 is unlocked, even if
        // its flag was never set.
        return data.GetBool("guide_new_player") || data.GetInt("unlocked_level_id") > 0;
    }

    public static bool HasExtraWordsGuideShown()
    {
        GameData data = GameData.GetInstance();

        return data.GetBool("guide_extra_words");
    }

    public static bool HasSpecialWordGuideShown()
    {
        GameData data = GameData.GetInstance();

        return data.GetBool("guide_special_word");
    }

    public static bool HasPropsGuideShown()
    {
        GameData data = GameData.GetInstance();

        return data.GetBool("guide_props");
    }

    public static Dialog ShowGuideDialog(string prefabName, GameMain gameMain)
    {
        GameObject prefab = ResourceManager.LoadPrefab("UIRes/PlayerGuide/" + prefabName, false);
        // Returns null when the added layer is not a Dialog; otherwise the dialog is given the
        // GameMain it belongs to.
        Dialog dialog = gameMain.AddLayer(prefab) as Dialog;
        if (dialog == null)
        {
            return null;
        }
        dialog.m_GameMain = gameMain;

        return dialog;
    }
}
