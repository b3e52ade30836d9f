/*
 * Handles the pause dialog's buttons: close and resume both pop this dialog, chapter and home pop
 * back to named layers, and settings pushes the settings layer on top.
 */
using UnityEngine;

public class PauseMain : Dialog
{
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
            case "resume":
                PopLayer();
                break;
            case "chapter":
                PopToLayer("TopLevels");
                break;
            case "settings":
                PushLayer("Settings");
                break;
            case "home":
                PopToLayer("Home");
                break;
        }
    }
}
