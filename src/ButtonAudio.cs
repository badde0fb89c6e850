using UnityEngine;

/// <summary>
/// Plays the sound of a correct, wrong or neutral answer.
/// </summary>
public class ButtonAudio : MonoBehaviour
{
    public AudioSource correct;
    public AudioSource wrong;
    public AudioSource neutral;

    public void Correct()
    {
        correct.Play();
    }

    public void Wrong()
    {
        wrong.Play();
    }

    public void Neutral()
    {
        neutral.Play();
    }
}
