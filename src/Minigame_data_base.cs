using UnityEngine;

/// <summary>
/// Common part of the minigame data: the questions are asked in the order held in questionIndexes,
/// questionIndex being the position in it. The course's minigame keeps that order in
/// GeneralData.savedData.
/// </summary>
[System.Serializable]
public abstract class Minigame_data_base
{
    public int[] questionIndexes = new int[0];
    public int questionIndex;

    public abstract uint NumberOfQuestions { get; }

    /// <summary>
    /// The question nForwards places after the current one, wrapping past the end of the order.
    /// </summary>
    public int GetQuestionIndex(int nForwards)
    {
        return questionIndexes[(questionIndex + nForwards) % questionIndexes.Length];
    }

    /// <summary>
    /// Fills this object from the JSON; the questions are then asked in the order they came.
    /// </summary>
    public void DecodeJSON(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);

        questionIndexes = new int[NumberOfQuestions];
        for (int i = 0; i < questionIndexes.Length; i++)
            questionIndexes[i] = i;
        questionIndex = 0;
    }

    public bool PlayerNotAllowedToPlayMinigame()
    {
        return NumberOfQuestions == 0;
    }

    public void AdvanceToNextQuestion()
    {
        questionIndex = (questionIndex + 1) % questionIndexes.Length;
        Save();
    }

    public void Save()
    {
        GeneralData.savedData.MG_questionIndexes = questionIndexes;
        GeneralData.savedData.MG_questionIndex = questionIndex;
    }

    public void Delete_Save()
    {
        GeneralData.savedData.MG_questionIndexes = null;
        GeneralData.savedData.MG_questionIndex = 0;
    }
}
