using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Xml.Schema;

[System.Serializable]
public class Minigame_Equality_Question
{
    public uint uniqueID;
    public int OffensiveLevel;
    public string Name;
    public string Avatar;
    public string messageText;
    public string messageImage;
    public int CorrectResult;
    public string Explanation;
    public int SocialMediaType;
}


[System.Serializable]
public class Minigame_Equality_Data : Minigame_data_base
{
    public uint topicID;
    string json;
    int nLoadStage;
    public List<Minigame_Equality_Question> questions = new List<Minigame_Equality_Question>();
    /// <summary>
    /// NumberOfQuestions follows the list count, so an empty list gives 0.
    /// </summary>
    public override uint NumberOfQuestions => (uint)questions.Count;

    public Minigame_Equality_Question GetQuestion(int nForwards=0)
    {
        return questions[GetQuestionIndex(nForwards)];
    }

    public Minigame_Equality_Data LoadJSONEx(ref int nLoadStage)
    {
        TextAsset textAsset;

        textAsset = (TextAsset)Resources.Load(GeneralData.Instance.courseDataLoader.courseData.minigameJson.name, typeof(TextAsset));

        // Returns null for a missing or empty asset, which LoadJSON hands on.
        if (textAsset == null)
        {
            return null;
        }

        json = textAsset.ToString();

        if (string.IsNullOrEmpty(json) == true)
        {
            return null;
        }

        DecodeJSON(json);

        json = string.Empty;

        return this;
    }

    /// <summary>
    /// Tries LoadJSONEx once, so a missing or empty asset gives null: trying again in the same
    /// call could not find it either.
    /// </summary>
    public Minigame_Equality_Data LoadJSON()
    {
        nLoadStage = 0;

        return LoadJSONEx(ref nLoadStage);
    }
}
