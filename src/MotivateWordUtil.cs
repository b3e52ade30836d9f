using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the encouragement word over a game screen for about a second.
/// </summary>
public static class MotivateWordUtil
{
    private const float SHOW_DURATION = 1f;
    private const string ANIMATION = "login_reward_word";

    /// <summary>
    /// Indexed by REWARD_WORD_TYPE_*: 0 last word, 1 longest word, 2 special word, 3 first word,
    /// 4 five in a row.
    /// </summary>
    private static readonly string[] WORDS = { "Excellent", "Amazing", "Awesome", "Great", "Unbelievable" };

    // Counts the shows, so a hide timer left from an earlier word does not hide a newer one.
    private static int sShowCount;

    /// <summary>
    /// type -1 means no condition matched and shows nothing. rewardWord's Text gets the word. The
    /// hide timer runs on the animation host "Main", which stays active while layerRoot is hidden
    /// (the complete screen hides it).
    /// </summary>
    public static void ShowMotivateWord(int type, GameObject layerRoot, GameObject rewardWordBg, GameObject rewardWord)
    {
        if (type < 0)
        {
            return;
        }
        rewardWord.GetComponent<Text>().text = WORDS[type];
        rewardWordBg.SetActive(true);
        rewardWord.SetActive(true);
        GameMain.PlaySound(ResourceDef.MUSIC_REWARD_WORD);
        UIAnimationManager.StartAnimation(ANIMATION, rewardWord.transform);
        GameObject.Find("/Main").GetComponent<UIAnimationManager>().StartCoroutine(Hide(++sShowCount, rewardWordBg, rewardWord));
    }

    private static IEnumerator Hide(int showCount, GameObject rewardWordBg, GameObject rewardWord)
    {
        yield return new WaitForSeconds(SHOW_DURATION);
        if (showCount == sShowCount)
        {
            rewardWordBg.SetActive(false);
            rewardWord.SetActive(false);
        }
    }
}
