using UnityEngine;

/// <summary>
/// Holds the canvas's main panels for the self test.
/// </summary>
public class CanvasManager : MonoBehaviour
{
    public static CanvasManager Instance;

    public GameObject firstPanel;
    public GameObject panelHeaderBar;
    public GameObject gameOver;

    void Awake()
    {
        Instance = this;
    }
}
