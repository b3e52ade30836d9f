/*
 * Pause dialog shown during a daily-challenge game. Close and resume both just call OnBackPressed,
 * settings pushes the settings dialog, and calendar or home first ask for confirmation through
 * ShowExitDialog. Clicks are ignored whenever CanClick returns false.
 */
using UnityEngine;
public class DayliChangePause : Dialog
{
    public DayliChangePause()
    {
    }

    public override void OnClick( GameObject go )
    {
        if ( !CanClick() )
        {
            return;
        }
        switch ( go.name )
        {
            case "close":
                OnBackPressed();
                break;
            case "resume":
                OnBackPressed();
                break;
            case "calendar":
                ShowExitDialog( LayerDef.LAYER_DAILLY_CHALLENGE );
                break;
            case "settings":
                // Show settings dialog.
                PushLayer( LayerDef.DIALOG_SETTINGS );
                break;

            case "home":
                ShowExitDialog( LayerDef.LAYER_HOME );
                break;

            default:

                break;
        }
    }
    private void ShowExitDialog( string layer )
    {
        GeneralDialog dialog = (GeneralDialog)GeneralDialog.ShowGeneralDialog( "QuitDailyChallengeDialog", m_GameMain );

        dialog.listener = ( clickedDialog, go ) =>
        {
            switch ( go.name )
            {
                // The negative button is the one that leaves the game: it dismisses the dialog,
                // pushes the chosen layer and logs a daily-enter stat only when the target is the
                // calendar. The positive button just dismisses the dialog and play continues.
                case "button_negative":
                    clickedDialog.Dissmiss();
                    PushLayer( layer );
                    if ( layer == LayerDef.LAYER_DAILLY_CHALLENGE )
                    {
                        AppUtils.Upload101( StatCode.WORD_DAILY_ENTER, string.Empty, string.Empty, 2 ,true);
                    }
                    break;
                case "button_positive":
                    clickedDialog.Dissmiss();
                    break;
            }
        };
    }
}
