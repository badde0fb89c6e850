using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The shuffled order of question groups for each round of each topic, with the position reached
/// in it. Kept in the player's saved data.
/// </summary>
[Serializable]
public class ShuffledQuestions
{
	[Serializable]
	public class RoundOrder
	{
		public int[] order = new int[0];
		public int current;
	}

	[Serializable]
	public class TopicOrder
	{
		public uint topicID;
		public List<RoundOrder> round = new List<RoundOrder>();
	}

	public List<TopicOrder> topic = new List<TopicOrder>();

	public ShuffledQuestions()
	{
	}

	public ShuffledQuestions(GameDataJSON data)
	{
		foreach (QD_Topic qdTopic in data.quiz.topic)
		{
			TopicOrder topicOrder = new TopicOrder();
			topicOrder.topicID = qdTopic.topicID;
			foreach (Round r in qdTopic.round)
			{
				RoundOrder roundOrder = new RoundOrder();
				roundOrder.order = QuizQuestionsData.ShuffleArray2(Enumerable.Range(0, r.questionGroup.Count).ToArray());
				topicOrder.round.Add(roundOrder);
			}
			topic.Add(topicOrder);
		}
	}

	/// <summary>
	/// True while the order has the same topics, rounds and group counts as the data.
	/// </summary>
	public bool ValidateDataStructure(GameDataJSON data)
	{
		if (topic.Count != data.quiz.topic.Count) return false;
		for (int t = 0; t < topic.Count; t++)
		{
			QD_Topic qdTopic = data.quiz.topic[t];
			if (topic[t].topicID != qdTopic.topicID || topic[t].round.Count != qdTopic.round.Length) return false;
			for (int r = 0; r < qdTopic.round.Length; r++)
			{
				if (topic[t].round[r].order.Length != qdTopic.round[r].questionGroup.Count) return false;
			}
		}
		return true;
	}

	public int GetCurrentQuestionIndex(int topicIndex, int round)
	{
		RoundOrder roundOrder = topic[topicIndex].round[round];
		return roundOrder.order[roundOrder.current];
	}

	public void IncrementCurrentQuestionIndex(int topicIndex, int round)
	{
		RoundOrder roundOrder = topic[topicIndex].round[round];
		roundOrder.current = (roundOrder.current + 1) % roundOrder.order.Length;
	}

	/// <summary>
	/// Each round of the topic starts again at the top with the required groups, followed by the
	/// other groups from the position reached, so the groups not yet asked come next.
	/// </summary>
	public void MoveRequiredQuestionsToTop(GameDataJSON data, int topicIndex)
	{
		TopicOrder topicOrder = topic[topicIndex];
		for (int r = 0; r < topicOrder.round.Count; r++)
		{
			RoundOrder roundOrder = topicOrder.round[r];
			List<QuestionGroup> groups = data.quiz.topic[topicIndex].round[r].questionGroup;

			List<int> fromCurrent = new List<int>();
			for (int i = 0; i < roundOrder.order.Length; i++)
			{
				fromCurrent.Add(roundOrder.order[(roundOrder.current + i) % roundOrder.order.Length]);
			}

			roundOrder.order = fromCurrent.Where(g => groups[g].requiredQuestion)
				.Concat(fromCurrent.Where(g => !groups[g].requiredQuestion)).ToArray();
			roundOrder.current = 0;
		}
	}
}
