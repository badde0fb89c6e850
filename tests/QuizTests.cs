/*
 * Tests of answer order, question order and topic advance. They use the Question, Topic and
 * LoadCourse helpers and the static saved data in GeneralData. The constructor adds a fresh
 * QuizQuestionsData component, and Shown reads answer texts through the static Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GeneralData;

public class QuizTests : TestBase
{
	readonly QuizQuestionsData quiz;

	public QuizTests()
	{
		quiz = new GameObject("quiz").AddComponent<QuizQuestionsData>();
	}

	static List<string> Shown(QD_Question q)
	{
		List<string> shown = new List<string>();
		// A question has one correct answer and q.wrong.Count wrong ones, so the slots run from 0
		// to wrong.Count inclusive; "a", "b", "c" gives slots 0, 1 and 2.
		for (int slot = 0; slot <= q.wrong.Count; slot++)
		{
			shown.Add(QuizQuestionsData.Instance.GetAnswerText(slot, q));
		}
		return shown;
	}

	[Fact]
	public void Answers_ShuffledSlotsShowEachAnswerOnceAndMarkTheCorrectOne()
	{
		QD_Question[] questions = { Question("yes", "no"), Question("a", "b", "c"), Question("w", "x", "y", "z") };
		for (int i = 0; i < 20; i++)
		{
			// Each of the 20 reshuffles must still show every answer exactly once, and
			// isCorrectAnswer must be true only at the slot that shows the correct answer.
			QuizQuestionsData.ShuffleIndexMashup();
			foreach (QD_Question q in questions)
			{
				List<string> shown = Shown(q);
				Assert.Equal(new[] { q.correct.answer }.Concat(q.wrong.Select(w => w.answer)).OrderBy(s => s), shown.OrderBy(s => s));
				for (int slot = 0; slot < shown.Count; slot++)
				{
					Assert.Equal(shown[slot] == q.correct.answer, quiz.isCorrectAnswer(slot, q));
				}
			}
		}
	}

	[Fact]
	public void Answers_AllOfTheAboveMovesLastExceptInTrueFalse()
	{
		QD_Question q = Question("Rule one", "Rule two", "All of the above", "Neither");
		QD_Question trueFalse = Question("All of the above", "Only one");
		for (int i = 0; i < 20; i++)
		{
			QuizQuestionsData.ShuffleIndexMashup();
			quiz.ReshuffleIndexSoSomeAnswersAtBottom(q);
			// With four answers, slot 3 is the last slot.
			Assert.Equal("All of the above", Shown(q)[3]);

			List<string> before = Shown(trueFalse);
			quiz.ReshuffleIndexSoSomeAnswersAtBottom(trueFalse);
			// A two-answer question comes out of the reshuffle unchanged.
			Assert.Equal(before, Shown(trueFalse));
		}
	}

	[Fact]
	public void ShuffledQuestions_RequiredGroupsFirstAndPositionsWrap()
	{
		QD_Topic topic = Topic(1, false, false, false, false, true, true);
		LoadCourse(topic);
		QuizQuestionsData.SetTopicIndex(0);
		for (int i = 0; i < 5; i++)
		{
			savedData.shuffledQuestionsData = new ShuffledQuestions(GameDataJSON_Data.data);
			QuizQuestionsData.SetRound(0);
			List<QuestionGroup> asked = new List<QuestionGroup>();
			for (int n = 0; n < 6; n++)
			{
				asked.Add(quiz.GetCurrentQuestionGroup());
				quiz.AdvanceToNextQuestion();
			}
			// Six different groups are asked, the first two are required, and the seventh position
			// wraps back to the first group.
			Assert.Equal(6, asked.Distinct().Count());
			Assert.True(asked[0].requiredQuestion && asked[1].requiredQuestion);
			Assert.Same(asked[0], quiz.GetCurrentQuestionGroup());
		}
	}

	static void Complete(uint topicID)
	{
		ScoreEntry e = savedData.scoresList.Find(s => s.topicID == topicID);
		// Five correct answers in each of the first two rounds is what these tests use to make
		// AdvanceTopic treat a topic as complete.
		e.correctAnswers[0] = 5;
		e.correctAnswers[1] = 5;
	}

	[Fact]
	public void AdvanceTopic_GivesTheMinigameOnceEveryQuizTopicIsCompleted()
	{
		LoadCourse(Topic(1, false), Topic(2, false));
		savedData.scoresList.Add(new ScoreEntry(1));
		savedData.scoresList.Add(new ScoreEntry(2));
		Complete(1);

		ComplianceGame.SetTopicByID(1);
		ComplianceGame.AdvanceTopic();
		Assert.Equal(2u, ComplianceGame.GetCurrentTopicID());

		Complete(2);
		ComplianceGame.AdvanceTopic();
		// Once both quiz topics are complete, advancing from topic 2 goes to topic ID 99.
		Assert.Equal(99u, ComplianceGame.GetCurrentTopicID());
	}
}
