/*
 * Dialog listing the bonus words found so far. OnShow hides every slot under m_Words, and a
 * MSG_SET_EXTRA_WORDS message fills the slots in order with the upper-cased words from its
 * List<string>.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtraWordsMain : Dialog
{
    public Transform m_Words;

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            // Only the close button is handled; it pops this dialog's layer.
            case "close":
                m_GameMain.PopLayer();
                break;
        }
    }

    /// <summary>
    /// 小游戏界面显示动作的响应事件
    /// </summary>
    public override void OnShow()
    {
        for (int i = 0; i < m_Words.childCount; ++i) {
            Transform child = m_Words.GetChild(i);
            child.gameObject.SetActive(false);
        }
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
            case MsgCode.MSG_SET_EXTRA_WORDS:
                List<string> words = msg.obj as List<string>;
                // Loops over the larger of the two counts. Slots with a matching word are shown
                // and filled, the remaining slots are hidden, and words beyond the last slot are
                // dropped.
                for (int i = 0; i < words.Count || i < m_Words.childCount; ++i) {
                    if (i < words.Count && i < m_Words.childCount) {
                        Transform wordText = m_Words.GetChild(i);
                        wordText.gameObject.SetActive(true);
                        SceneUtil.SetText(wordText.gameObject, words[i].ToUpper());
                    } else if (i < m_Words.childCount) {
                        Transform wordText = m_Words.GetChild(i);
                        wordText.gameObject.SetActive(false);
                    }
                }
                break;
            default:
                return false;
        }

        return true;
    }
}
