using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel listing internal errors found by the self test, one line each.
/// </summary>
public class internalError : MonoBehaviour
{
    public Text text;

    public void AddText(string message)
    {
        text.text += message + "\n";
    }
}
