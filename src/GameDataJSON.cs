using System;
using System.Linq;

/// <summary>
/// One course as the server sends it: the quiz, the minigame and the version information.
/// </summary>
[Serializable]
public class GameDataJSON
{
	public int version;
	// Below 0 when the data did not come from the server.
	public int id = -1;
	public string date = string.Empty;
	public string min_app_version = string.Empty;
	public QD_Topics quiz = new QD_Topics();
	public Minigame_DAPR_Data minigame = new Minigame_DAPR_Data();

	/// <summary>
	/// Sets the minigame's question order: the saved one while it still holds each question once,
	/// otherwise a new shuffled one from the start.
	/// </summary>
	public void CreateMinigameQuestionsList()
	{
		// A course just decoded holds only the minigame's topicID; its questions are needed before
		// the score entries are checked against the minigame.
		if (minigame.PlayerNotAllowedToPlayMinigame() && GeneralData.Instance.courseDataLoader.courseData.minigameJson)
		{
			minigame.DecodeJSON(GeneralData.Instance.courseDataLoader.courseData.minigameJson.text);
		}
		int count = (int)minigame.NumberOfQuestions;
		int[] saved = GeneralData.savedData.MG_questionIndexes;

		if (saved != null && saved.Length == count && GeneralData.savedData.MG_questionIndex < count
			&& saved.OrderBy(i => i).SequenceEqual(Enumerable.Range(0, count)))
		{
			minigame.questionIndexes = saved;
			minigame.questionIndex = GeneralData.savedData.MG_questionIndex;
		}
		else
		{
			minigame.questionIndexes = QuizQuestionsData.ShuffleArray2(Enumerable.Range(0, count).ToArray());
			minigame.questionIndex = 0;
		}
		minigame.Save();
	}
}
