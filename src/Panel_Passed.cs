using UnityEngine;

public class Panel_Passed : PlaceholderPanel
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Marks the game as passed before the base class moves on, so the next screen sees that state.
    /// </summary>
    public override void PanelButtonPressed()
    {
        GeneralData.SetGameStateModeTo_Passed();

        base.PanelButtonPressed();
    }
}
