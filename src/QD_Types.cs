/*
 * Serializable data model for quiz content: a QD_Topics holds branding and topics, each topic
 * holds rounds and media assets, each round holds question groups, and each group holds
 * alternative questions with one correct and several wrong answer-and-explanation pairs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Answer_Explain
{
	/// <summary>
	/// These defaults show when the loaded data leaves a field unset.
	/// </summary>
	public string answer = "Data Error";
	public string explain = "Data Error Explanation";
}

[System.Serializable]
public class QD_Question
{
	public uint uniqueID;
	public bool problemQuestion; // this will highlight the question in yellow in the quiz editor so it can be spotted easily, like stop watermarks or what not
	public string question;
	public Answer_Explain correct;
	public List<Answer_Explain> wrong = new List<Answer_Explain>();
}
[System.Serializable]
public class QuestionGroup
{
	public uint questionID;
	public bool requiredQuestion = false;
	/// <summary>
	/// Every entry counts as an alternative, as CountQuestionsIncludingAlts sums the whole list.
	/// </summary>
	public List<QD_Question> question = new List<QD_Question>();
}

[System.Serializable]
public class Round
{
	public List<QuestionGroup> questionGroup = new List<QuestionGroup>();

	public int CountRequiredQuestions()
	{
		// Counts flagged groups, not the questions inside them.
		int i = 0;
		foreach (QuestionGroup group in questionGroup) {
			if(group.requiredQuestion) i++;
		}
		return i;
	}

	public int CountQuestionsIncludingAlts()
	{
		int i = 0;
		foreach (QuestionGroup group in questionGroup) {
			i += group.question.Count;
		}
		return i;
	}

}


[System.Serializable]
public class QD_Topic
{
	/// <summary>
	/// Defaults to uint.MaxValue, the value ComplianceGame uses for no topic.
	/// </summary>
	public uint topicID = uint.MaxValue;
	public int round2PassPercent = 60;
	public int round1PassPercent;
	public string heading;
	public QD_MediaAsset[] mediaAssets = new QD_MediaAsset[0];
	public Round[] round = new Round[0];
}

[System.Serializable]
public class QD_MediaAsset
{
	public string video_download_url;
	public string video_download_HQ_url;
	public string video_stream_url;
	public string subtitles_url;
	
	public int video_download_url_length;
	public int video_download_HQ_length;
	
	bool useHQ()
	{
		return false;
	}
	
	public string video_url
	{
		get {
			// The HQ URL is chosen only when useHQ is true and it is non-empty; otherwise the
			// standard URL.
			if(useHQ () && video_download_HQ_url != null && video_download_HQ_url != string.Empty) {
				return video_download_HQ_url;
			}
			return video_download_url;
		}
	}
	public int video_url_length
	{
		get {
			// Unlike video_url, this does not check that the HQ URL exists.
			if(useHQ()) {
				return video_download_HQ_length;
			}
			return video_download_url_length;
		}
	}
	
}

[System.Serializable]
public class QD_Topics
{
	public Branding branding = new Branding();
	public List<QD_Topic> topic = new List<QD_Topic>();

	// topics
	public int NumberOfTopics()
	{
		return topic.Count;
	}

	public bool IsTopicValid(uint topicID)
	{
		// Linear search by ID; the first match returns true.
		foreach(QD_Topic qTopic in topic) {
			if(qTopic.topicID == topicID) {
				return true;
			}
		}
		return false;
	}
	
	public int CountQuestionsIncludingAlts(Round r)
	{
		int i=0;
		// Same sum as Round.CountQuestionsIncludingAlts: groups holding 3, 1 and 2 questions give
		// 6.
		for(int z = 0; z < r.questionGroup.Count; ++z) {
			i += r.questionGroup[z].question.Count;
		}
		
		return i;
	}

	public void DebugReport(string filename)
	{
		
	}
}
