/*
 * Holds the DAPR question set read from JSON. Each question is a list of conversation parts, and
 * each part has a prompt, one correct answer and a list of wrong answers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MinigameQuestionDAPRConversation
{
    public uint uniqueID;
    public string question;
    public Answer_Explain correct;
    public List<Answer_Explain> wrong = new List<Answer_Explain>();
}

//---------------------------------------------------------------------------
[System.Serializable]
public class MinigameQuestionDAPR
{
    public List<MinigameQuestionDAPRConversation> part = new List<MinigameQuestionDAPRConversation>();
}

//---------------------------------------------------------------------------
//--DAPR---------------------------------------------------------------------
//---------------------------------------------------------------------------

[System.Serializable]
public class Minigame_DAPR_Data : Minigame_data_base
{
    public uint topicID;
    public MinigameQuestionDAPR[] questions = new MinigameQuestionDAPR[0];
    public override uint NumberOfQuestions => (uint)questions.Length;

    /// <summary>
    /// Returns the question at position questionIndexes[questionIndex], both kept by the base
    /// class, or null when no questions were loaded.
    /// </summary>
    public MinigameQuestionDAPR GetQuestion()
    {
        if (questions.Length != 0)
            return questions[questionIndexes[questionIndex]];

        return null;
    }

    /// <summary>
    /// Loads the TextAsset named by the course data's minigame JSON. Empty text gives null;
    /// otherwise DecodeJSON fills this object and it is returned.
    /// </summary>
    public Minigame_DAPR_Data LoadJSONEx(ref int nLoadStage)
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
