using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses its Image's colour between the base colour and a darker one, reduce deep (0 = steady).
/// </summary>
public class ColourPingPongImage : MonoBehaviour
{
    public float speed = 2.0f;

    Image image;
    Color baseColour;
    float reduce;

    void Awake()
    {
        image = GetComponent<Image>();
        baseColour = image.color;
    }

    public void ChangeReduce(float reduce)
    {
        this.reduce = reduce;
        image.color = baseColour;
    }

    public void ResampleColour()
    {
        baseColour = image.color;
    }

    void Update()
    {
        if (reduce == 0.0f)
            return;

        // t goes 0 to 1 and back, speed times a second.
        float t = (Time.time * speed) % 2.0f;
        if (t > 1.0f)
            t = 2.0f - t;

        float k = 1.0f - reduce * t;
        image.color = new Color(baseColour.r * k, baseColour.g * k, baseColour.b * k, baseColour.a);
    }
}
