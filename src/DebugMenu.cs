using UnityEngine;

/// <summary>
/// The debug menu holding Panel2; it keeps the settings Panel2 applies on exit.
/// </summary>
public class DebugMenu : MonoBehaviour
{
    public void UpdateSettings()
    {
        // The debug settings are written with the rest of the saved data.
        GeneralData.WriteAndSavePlayerPrefs("DebugMenu");
    }
}
