// The quiz screen is not in this project; only its answer record is used (GeneralData.singleTopicStats).
public class QuizQuestionsGame
{
	public class AnswerResult
	{
	}
}
