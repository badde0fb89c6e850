using UnityEngine;

/// <summary>
/// A panel that hands over to another when it closes; one panel is active at a time.
/// </summary>
public class SimplePanel : MonoBehaviour
{
    public GameObject nextPanel;

    EMOpenCloseMotion motion;

    protected void OnEnable()
    {
        // A panel closed through its motion is reopened when shown again.
        motion = GetComponent<EMOpenCloseMotion>();
        if (motion)
            motion.Open(false);
    }

    /// <summary>
    /// Closes this panel and opens next, or nextPanel when next is null.
    /// </summary>
    public void HandleCloseAnimations(GameObject next)
    {
        if (motion)
            motion.Close(false);
        gameObject.SetActive(false);

        if (next == null)
            next = nextPanel;
        next.SetActive(true);
    }
}
