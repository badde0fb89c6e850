using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mirrors the DAPR conversation data, one part per prompt with its correct and wrong answers.
/// </summary>
[System.Serializable]
public class MinigameQuestionFCACConversation
{
    public uint uniqueID;
    public string question;
    public Answer_Explain correct;
    public List<Answer_Explain> wrong = new List<Answer_Explain>();
}

//---------------------------------------------------------------------------
[System.Serializable]
public class MinigameQuestionFCAC
{
    public List<MinigameQuestionFCACConversation> part = new List<MinigameQuestionFCACConversation>();
}

//---------------------------------------------------------------------------
//--FCAC---------------------------------------------------------------------
//---------------------------------------------------------------------------

[System.Serializable]
public class Minigame_FCAC_Data : Minigame_data_base
{
    public uint topicID;
    public MinigameQuestionFCAC[] questions = new MinigameQuestionFCAC[0];
    public override uint NumberOfQuestions => (uint)questions.Length;

    /// <summary>
    /// If questions is empty this returns null instead of indexing.
    /// </summary>
    public MinigameQuestionFCAC GetQuestion()
    {
        if (questions.Length != 0)
            return questions[questionIndexes[questionIndex]];

        return null;
    }

    /// <summary>
    /// Returns null when the asset text is empty. If the resource is missing, textAsset is null and
    /// ToString throws.
    /// </summary>
    public Minigame_FCAC_Data LoadJSONEx(ref int nLoadStage)
    {
        TextAsset textAsset;

        textAsset = (TextAsset)Resources.Load(GeneralData.Instance.courseDataLoader.courseData.minigameJson.name, typeof(TextAsset));

        string json = textAsset.ToString();

        if (string.IsNullOrEmpty(json) == true)
        {
            return null;
        }

        DecodeJSON(json);

        return this;
    }
}
