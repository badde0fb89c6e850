using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;

[System.Serializable]
public class TabInfo
{
    public string Title;
    public string Icon;
    public string Text;
    public bool Select;
}

[System.Serializable]
public class MinigameQuestion_AML // this represents a single question (or page) in the minigame
{
    public string QuestionId;
    public string Name;
    public string Occupation;
    public string AsksFor;
    public string Character;
    public string CorrectResult;
    public string Explanation;

    public TabInfo[] Tabs = new TabInfo[0]; // standard array initialisation because Unity won't serialise a default array correctly
}
// Hold all the questions along with the other details from the course data
[System.Serializable]
public class Minigame_AML_Data : Minigame_data_base {
    public uint topicID;
    public MinigameQuestion_AML[] questions = new MinigameQuestion_AML[0]; // standard array initialisation because Unity won't serialise a default array correctly

    public override uint NumberOfQuestions {
        get {
            return (uint)questions.Length;
        }
    }

    /// <summary>
    /// Returns the question picked by questionIndexes[questionIndex], so the order can be shuffled
    /// apart from the array; null when no questions are loaded.
    /// </summary>
    public MinigameQuestion_AML GetQuestion() {
        if (questions.Length > 0) {
            return questions[questionIndexes[questionIndex]];
        } else {
            return null;
        }
    }

    //load JSON from resources
    public Minigame_AML_Data LoadJSONEx(ref int nLoadStage) {
        // The resource is found by the name of the course's minigame JSON asset; if nothing loads
        // under that name, textAsset is null and ToString throws.
        UnityEngine.TextAsset textAsset = (TextAsset)Resources.Load(GeneralData.Instance.courseDataLoader.courseData.minigameJson.name, typeof(TextAsset));
        string json = textAsset.ToString();
        if (string.IsNullOrEmpty(json))
            return null;

        // DecodeJSON fills this object in place, which is why the method returns this rather than
        // a new instance.
        DecodeJSON(json);

        return this;
    }
}
