/*
 * Builds the level-selection screen for one chapter of a top-level group. A start message supplies
 * the config and chapter index, and Init rebuilds one tile per level from the config and the saved
 * JSON progress. The play buttons on unlocked tiles carry the level position and chapter config
 * back to PlayLevel. The chosen config and index are kept so OnShow can rebuild after a
 * source-data change, and a translucent show checks for pending redeemed coins.
 */
using SimpleJSON;
using UnityEngine;

public class MiddleLevelMain : LayerMain
{
    public Transform m_LevelsContainer;
    public GameObject m_LevelNormalPrefab;
    public GameObject m_LevelLockedPrefab;
    public GameObject m_LetterPrefab;
    /// <summary>
    /// Distance in canvas units from the centre of a tile's icon to each letter; longer words push
    /// it further out.
    /// </summary>
    public float m_LetterRadius;
    public Sprite m_PlayingButtonBg;

    public GameObject m_AwingCoin;        // 集币 prefab

    /// <summary>
    /// Remembered by Init, together with the chapter index below, so OnShow can repeat the build
    /// for the same chapter.
    /// </summary>
    private TopLevelConfig mCurrentTopLevelConfig;
    private int mCurrentMiddleLevelIndex;

    public override void OnClick(GameObject go)
    {
        // When CanClick returns false, the click is dropped and no button on this screen reacts.
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            case "play_button":
            case "play_button_rect":
                PlayLevel(go);
                break;
            case "back":
                OnBackPressed();
                break;
            case "settings":
                PushLayer("Settings");
                break;
            case "daily_challenge":
                PushLayer("DailyChallenge");
                AppUtils.Upload101("word_daily_enter", string.Empty, string.Empty, 3, true);
                break;
        }
    }

    public override void OnBackPressed()
    {
        // Back navigates by pushing the top-level list rather than popping this layer.
        PushLayer("TopLevels");
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_START_MIDDLE_LEVEL:
                // The message carries the top-level config in obj and the zero-based chapter index
                // in arg1.
                Init(msg.obj as TopLevelConfig, msg.arg1);
                break;
            case MsgCode.MSG_NOTIFY_SOURCE_DATA_CHANGED:
                // Only a flag is set here; the rebuild is deferred to the next OnShow.
                sourceDataChanged = true;
                break;
            default:
                return false;
        }

        return true;
    }

    private void Init(TopLevelConfig topLevelConfig, int index)
    {
        // Clears children tagged "DynamicAttach" from the container before the new tiles are
        // created.
        SceneUtil.DestroyChildrenByTag(m_LevelsContainer.gameObject, "DynamicAttach");

        mCurrentTopLevelConfig = topLevelConfig;
        mCurrentMiddleLevelIndex = index;

        GameData data = GameData.GetInstance();
        // Progress is read from saved JSON by position: the top level by topLevelConfig.index, the
        // chapter by index, then each level by j, so the saved arrays must line up with the config
        // lists.
        JSONObject topJson = data.GetSubJsonInArray(null, "top_levels", topLevelConfig.index);
        var json = data.GetSubJsonInArray(topJson, "middle_levels", index);

        SceneUtil.SetTitle(gameObject, topLevelConfig.name);
        // The chapter label is one-based: index 0 shows "Chapter 1".
        string chapter = "Chapter " + (index + 1);
        var chapterText = SceneUtil.FindChild(gameObject, "subtitle");
        SceneUtil.SetText(chapterText, chapter);

        Sprite landmarkImg = ResourceManager.LoadSprite("UIRes/Seal/seal_" + topLevelConfig.landmark, true);
        GameObject seal = SceneUtil.FindChild(gameObject, "seal");
        SceneUtil.SetImage(seal, landmarkImg);

        MiddleLevelConfig middleLevelConfig = topLevelConfig.middleLevels[index];
        int levelsCount = middleLevelConfig.levels.Count;
        for(int j = 0; j < levelsCount; j++)
        {
            LevelConfig levelConfig = middleLevelConfig.levels[j];
            JSONObject levelJson = data.GetSubJsonInArray(json, "levels", j);

            // A saved level_state of 0 means locked and any other value unlocks the tile; 1 marks
            // the level currently in progress.
            int state = levelJson["level_state"].AsInt;
            // The level whose config index is 0 is never shown locked: a saved 0 is changed to 1
            // in the JSON object as well as locally.
            if (levelConfig.index == 0 && state == 0)
            {
                state = levelJson["level_state"].AsInt = 1;
            }

            bool unlocked = state != 0;

            GameObject levelPrefab = unlocked ? m_LevelNormalPrefab : m_LevelLockedPrefab;

            GameObject levelGo = Instantiate(levelPrefab, m_LevelsContainer);
            SceneUtil.ResetTransformOnAttachToCanvas(levelGo, false);
            levelGo.name = "level " + (j + 1);
            SceneUtil.SetTitle(levelGo, "Level " + (j + 1));

            if (unlocked)
            {
                GameObject playBtn = SceneUtil.FindChild(levelGo, "play_button");
                // The play button and its background both carry j and the chapter config, so
                // PlayLevel can recover them whichever one is clicked.
                SceneUtil.SetTagData(playBtn, j);
                SceneUtil.SetTagObject(playBtn, middleLevelConfig);
                SceneUtil.AttachNguiButton(playBtn, OnClick);

                GameObject playBtnBg = SceneUtil.FindChild(levelGo, "play_button_rect");
                SceneUtil.SetTagData(playBtnBg, j);
                SceneUtil.SetTagObject(playBtnBg, middleLevelConfig);
                SceneUtil.AttachNguiButton(playBtnBg, OnClick);

                // 当前关卡正在进行
                if (state == 1)
                {
                    SceneUtil.SetImage(playBtn, m_PlayingButtonBg);
                }
            }

            // The letters are found by text search in the level's raw JSON. The value starts after
            // the "letters":" marker and ends at the next quote, so ..."letters":"cat"... gives
            // "cat".
            string earlierString = "\"letters\":\"";
            int start = levelConfig.json.IndexOf(earlierString) + earlierString.Length;
            int end = levelConfig.json.IndexOf("\"", start);
            string letterString = levelConfig.json.Substring(start, end - start);
            // The letters are reordered by LevelManager, then uppercased for display.
            letterString = LevelManager.RearrangeLetters(letterString).ToUpper();

            RectTransform lettersContainer = SceneUtil.FindChild(levelGo, "icon").transform as RectTransform;
            for (int i = 0; i < letterString.Length; i++)
            {
                GameObject letter = Instantiate(m_LetterPrefab, lettersContainer);
                SceneUtil.ResetTransformOnAttachToCanvas(letter, false);

                SceneUtil.SetText(letter, letterString.Substring(i, 1));

                // Letters are spread evenly clockwise around a circle, starting at the top. With 4
                // letters the angles are 0.5π, 0, −0.5π and −π, which is top, right, bottom and
                // left.
                float angle = (0.5f - 2f / letterString.Length * i) * Mathf.PI;
                float radius = m_LetterRadius;
                // Five-letter words get 3.3 more radius at 90% scale, and six or more get 6.6 more
                // at 80%, so larger rings still fit.
                if (letterString.Length == 5)
                {
                    radius += 3.3f;
                    letter.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                }
                else if (letterString.Length >= 6)
                {
                    radius += 6.6f;
                    letter.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                }
                float x = Mathf.Cos(angle) * radius;
                float y = Mathf.Sin(angle) * radius;
                (letter.transform as RectTransform).anchoredPosition = new Vector2(x, y);
            }
        }
    }

    public void PlayLevel(GameObject go)
    {
        // Tag data is the level position j within the chapter, and the tag object is the chapter
        // config; both are set in Init.
        int index = SceneUtil.GetTagData(go);
        MiddleLevelConfig middleLevelConfig = SceneUtil.GetTagObject(go) as MiddleLevelConfig;

        m_GameMain.PlayLevel(middleLevelConfig.parentIndex, middleLevelConfig.index, index, true, 2);
    }

    public override void OnShow()
    {
        if (sourceDataChanged)
        {
            // The flag is cleared before rebuilding, and no rebuild happens if no chapter has been
            // started yet.
            sourceDataChanged = false;
            if (mCurrentTopLevelConfig != null)
            {
                Init(mCurrentTopLevelConfig, mCurrentMiddleLevelIndex);
            }
        }

        var daily = SceneUtil.FindChild(gameObject, "daily_challenge");
        // The daily challenge entry is shown only once the unlocked level id reaches the KeyDef
        // threshold.
        daily.SetActive(GameData.GetInstance().GetInt("unlocked_level_id") >= KeyDef.GD_DAILY_CHALLENGE_MIN_LEVEL);
    }

    public void OnRedeem(string type, int value)
    {
        switch (type)
        {
            case SupportMain.REDEEM_TYPE_COIN:
                // Coins are added to saved data before the coin animation plays from the daily
                // challenge button.
                GameData.GetInstance().AddInt("coins", value);
                CoinUtil.PlayAwingCoinAnim(gameObject, SceneUtil.FindChild(gameObject, "daily_challenge"),
                    m_AwingCoin, 5, null, AwingCoinController.AWING_COIN_LAYER_MIDLEVELSMAIN);
                break;
        }
    }

    public override void OnTranslucentShow()
    {
        // Shows any coins granted through the support dialog and routes them back to OnRedeem.
        SupportMain.CheckRedeem(m_GameMain, OnRedeem);
    }
}
