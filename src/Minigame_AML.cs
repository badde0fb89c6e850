using System;
using UnityEngine;

/// <summary>
/// The review minigame's panel: it plays its tutorial when it starts.
/// </summary>
public class Minigame_AML : MonoBehaviour
{
    public MinigameTutorial minigameTutorial;

    /// <summary>
    /// Tutorial elements shown one at a time; each holds a Tutorial, which runs its steps, calls
    /// NextElement and hides itself. After the last one the tutorial root is hidden.
    /// </summary>
    [Serializable]
    public class MinigameTutorial
    {
        public GameObject root;
        public GameObject[] elements;

        int current = -1;

        public void NextElement()
        {
            current++;
            if (current < elements.Length)
                elements[current].SetActive(true);
            else
                root.SetActive(false);
        }
    }

    /// <summary>
    /// One answer of the minigame, sent as JSON to the server's minigame stats.
    /// </summary>
    [Serializable]
    public class MINIGAMESERVERSTATS
    {
        public uint topicID;
        public string QuestionId;
        public string answer;
        public bool correct;
        public float time;
    }

    void Start()
    {
        minigameTutorial.NextElement();
    }
}
