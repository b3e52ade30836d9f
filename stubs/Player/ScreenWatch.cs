// Stand-in for the player's eye on the phone's screen: each frame it notes the texts shown, for what flashes by.
using UnityEngine;

public class ScreenWatch : MonoBehaviour
{
    private void Update()
    {
        Commands.NoteShownTexts();
    }
}
