using UnityEngine;

/// <summary>
/// The course's branding screen after game over; its button (PanelButtonPressed) forwards the
/// player to the panel set with SetNextPanel.
/// </summary>
public class Branding_GameOver : PlaceholderPanel
{
    public void SetNextPanel(GameObject next)
    {
        nextObject = next;
    }
}
