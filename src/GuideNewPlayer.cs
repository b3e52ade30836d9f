/*
 * Shows a three-page new-player guide dialog. Awake finds the page objects, and each click
 * switches pages by the clicked button's name until the "got_it" button records completion and
 * closes the dialog.
 */
using UnityEngine;

public class GuideNewPlayer : Dialog
{
    GameObject mPage1;
    GameObject mPage2;
    GameObject mPage3;

    public override void Awake()
    {
        base.Awake();

        mPage1 = SceneUtil.FindChild(gameObject, "page1");
        mPage2 = SceneUtil.FindChild(gameObject, "page2");
        mPage3 = SceneUtil.FindChild(gameObject, "page3");
    }

    public override void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "got_it":
                GameData data = GameData.GetInstance();
                // Setting this flag makes PlayerGuide.HasNewPlayerGuideShown report true, so the
                // guide counts as seen from now on.
                data.SetBool("guide_new_player", true);
                Dissmiss();
                break;
            // Each paging case sets all three pages explicitly, so the result does not depend on
            // which page was visible before.
            case "next1":
            case "next_page_1":
                mPage1.SetActive(false);
                mPage2.SetActive(true);
                mPage3.SetActive(false);
                break;
            case "next2":
            case "next_page_2":
                mPage1.SetActive(false);
                mPage2.SetActive(false);
                mPage3.SetActive(true);
                break;
            case "prev_page_1":
                mPage1.SetActive(true);
                mPage2.SetActive(false);
                mPage3.SetActive(false);
                break;
            case "prev_page_2":
                mPage2.SetActive(true);
                mPage1.SetActive(false);
                mPage3.SetActive(false);
                break;
        }
    }
}
