/*
 * Builds one row per top level and, inside it, one chapter per middle level, reading each
 * chapter's unlock flag and progress from the nested "top_levels" JSON save. Only unlocked
 * chapters get a click handler. That handler is tagged with the chapter index and its top level
 * config, which OpenChapter passes on as arg1 and obj of the message. The map is built on the
 * first show, or on the next show after a change message.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The chapter map: every top level of LevelManager with its chapters, open or locked by the
/// "top_levels" save. An open chapter shows MiddleLevel with message 20001; 20004 marks the map
/// dirty and it is rebuilt on the next OnShow.
/// </summary>
public class TopLevelsMain : LayerMain
{
    public Transform m_TopLevelsContainer;
    public GameObject m_TopLevelPrefab;
    public GameObject m_ChapterNormalPrefab;
    public GameObject m_ChapterLockedPrefab;

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            case "chapter":
                OpenChapter(go);
                break;
            case "back":
                OnBackPressed();
                break;
            case "settings":
                PushLayer("Settings");
                break;
        }
    }

    public override void OnBackPressed()
    {
        PushLayer("Home");
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_NOTIFY_SOURCE_DATA_CHANGED:
                // Only marks the map dirty; OnShow rebuilds it.
                sourceDataChanged = true;
                break;
            default:
                return false;
        }

        return true;
    }

    public override void OnShow()
    {
        // A child count of zero covers the first show, when nothing has been built yet.
        if (sourceDataChanged || m_TopLevelsContainer.childCount == 0)
        {
            sourceDataChanged = false;
            Init();
        }
    }

    private void Init()
    {
        // Removes the tagged rows of an earlier build, so a rebuild does not add a second map
        // below the first.
        SceneUtil.DestroyChildrenByTag(m_TopLevelsContainer.gameObject, "DynamicAttach");

        GameData data = GameData.GetInstance();
        for (int i = 0; i < LevelManager.mTopLevelConfigs.Count; i++)
        {
            TopLevelConfig topLevelConfig = LevelManager.mTopLevelConfigs[i];
            // A null parent reads the saved root array, which is padded with empty objects up to
            // index i. A top level with no save yet therefore reads as an empty object. Padding
            // changes only the live node, and nothing here calls SaveJson, so the saved text is
            // not rewritten.
            JSONObject topJson = data.GetSubJsonInArray(null, "top_levels", i);

            GameObject topGo = Instantiate(m_TopLevelPrefab, m_TopLevelsContainer);
            SceneUtil.ResetTransformOnAttachToCanvas(topGo, false);
            topGo.name = topLevelConfig.name;
            SceneUtil.SetTitle(topGo, topLevelConfig.name);
            Transform chapters = SceneUtil.FindChild(topGo, "chapters").transform;

            for (int j = 0; j < topLevelConfig.middleLevels.Count; j++)
            {
                MiddleLevelConfig middleLevelConfig = topLevelConfig.middleLevels[j];
                // A chapter with no saved entry gets an empty object, so it reads as locked with
                // progress 0, unless it is the very first chapter.
                JSONObject middleJson = data.GetSubJsonInArray(topJson, "middle_levels", j);
                // The very first chapter is open from the start; the others open as the one
                // before is finished.
                bool unlocked = (i == 0 && j == 0) || middleJson["middle_level_unlocked"].AsBool;

                GameObject chapterGo = Instantiate(unlocked ? m_ChapterNormalPrefab : m_ChapterLockedPrefab, chapters);
                SceneUtil.ResetTransformOnAttachToCanvas(chapterGo, false);
                chapterGo.name = "Chapter " + (j + 1);
                SceneUtil.SetTitle(chapterGo, "Chapter " + (j + 1));
                // For example, a saved progress of 3 in a chapter of 10 levels shows "3/10".
                SceneUtil.SetText(SceneUtil.FindChild(chapterGo, "progress"),
                    middleJson["middle_level_progress"].AsInt + "/" + middleLevelConfig.levels.Count);

                // Locked chapters get no handler here, so clicking them does not reach
                // OpenChapter.
                if (unlocked)
                {
                    GameObject chapterBtn = SceneUtil.FindChild(chapterGo, "chapter");
                    // The index and the top level config ride on the button, because OpenChapter
                    // receives only the clicked GameObject.
                    SceneUtil.SetTagData(chapterBtn, j);
                    SceneUtil.SetTagObject(chapterBtn, topLevelConfig);
                    SceneUtil.AttachNguiButton(chapterBtn, OnClick);
                }
            }
        }
    }

    private void OpenChapter(GameObject go)
    {
        int index = SceneUtil.GetTagData(go);
        TopLevelConfig topLevelConfig = SceneUtil.GetTagObject(go) as TopLevelConfig;

        // The chapter index goes in arg1, arg2 is 0, and the top level config goes in obj.
        m_GameMain.PushLayer("MiddleLevel", Message.Obtain(MsgCode.MSG_START_MIDDLE_LEVEL, index, 0, topLevelConfig));
    }
}
