using UnityEngine;

/// <summary>
/// A panel whose button moves the player on to nextObject; one panel is active at a time.
/// </summary>
public class PlaceholderPanel : MonoBehaviour
{
    public GameObject nextObject;

    EMOpenCloseMotion motion;

    protected void Awake()
    {
        motion = GetComponent<EMOpenCloseMotion>();
    }

    protected void OnEnable()
    {
        // A panel closed through its motion is reopened when shown again.
        if (motion)
            motion.Open(false);
    }

    public virtual void PanelButtonPressed()
    {
        if (motion)
            motion.Close(false);
        gameObject.SetActive(false);

        nextObject.SetActive(true);
    }
}
