using UnityEngine;

/// <summary>
/// Scene access to the course's minigame questions (GameDataJSON_Data.data.minigame).
/// </summary>
public class MinigameQuestionsData : MonoBehaviour
{
    public static MinigameQuestionsData Instance { get; private set; }

    int nLoadStage;

    void Awake()
    {
        Instance = this;
    }

    public void CreateQuestionsList()
    {
        GameDataJSON_Data.data.CreateMinigameQuestionsList();
    }

    /// <summary>
    /// Loading stage 1, true when done. Waits for the quiz download first, since decoding it
    /// replaces the course data the minigame questions go into.
    /// </summary>
    public bool LoadMinigameQuestions_NextStage()
    {
        if (QuizQuestionsData.bIsLoading)
            return false;

        // A course without a minigame has nothing to load.
        if (!GeneralData.Instance.courseDataLoader.courseData.minigameJson)
            return true;

        return GameDataJSON_Data.data.minigame.LoadJSONEx(ref nLoadStage) != null;
    }

    public uint GetQuestionCount()
    {
        return GameDataJSON_Data.data.minigame.NumberOfQuestions;
    }

    public MinigameQuestionDAPR GetQuestion()
    {
        return GameDataJSON_Data.data.minigame.GetQuestion();
    }
}
