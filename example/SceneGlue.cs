using UnityEngine;
using UnityEngine.UI;

// Small scene scripts doing what the real scene's animation events, prefab buttons and screens do.

/// <summary>
/// Shows the score entries and the next topic (the real main screen is not in the commit).
/// </summary>
public class TopicList : MonoBehaviour
{
	public Text text;

	void Update()
	{
		if (GameDataJSON_Data.data == null)
			return;
		string s = string.Empty;
		for (int i = 0; i < GeneralData.GetScoreDataEntryLength(); i++)
		{
			uint id = GeneralData.ScoreEntry_GetScoreEntryTopicID(i);
			s += GeneralData.GetScoreEntryTopic(i) + " (topic " + id + "): stars " + GeneralData.GetScoreEntryStars(i)
				+ ", score " + GeneralData.ScoreEntry_GetTotalScore(i) + (GeneralData.ScoreEntry_IsPassed(i) ? ", passed" : string.Empty) + "\n";
		}
		uint next = ComplianceGame.GetCurrentTopicID();
		QD_Topic topic = QuizQuestionsData.GetTopicFromTopicID(next);
		s += "Next topic: " + (topic != null ? topic.heading : "minigame") + " (" + next + ")";
		text.text = s;
	}
}

/// <summary>
/// The DAPR scene overlay's animation event: once the overlay has closed over the scene, the next
/// question is set up.
/// </summary>
public class OverlayEnd : MonoBehaviour
{
	public Minigame_DAPR minigame;
	public EMOpenCloseMotion motion;
	EMBaseMotion.MotionState last;

	void Awake()
	{
		last = motion.motionState;
	}

	void Update()
	{
		EMBaseMotion.MotionState now = motion.motionState;
		if (now != last && now == EMBaseMotion.MotionState.Open)
			minigame.GotoNextQuestion();
		last = now;
	}
}

/// <summary>
/// Ends an effect (the DAPR correct animation) by removing its object after its length.
/// </summary>
public class EndAfter : MonoBehaviour
{
	public float seconds = 1.5f;
	float timer;

	void OnEnable()
	{
		timer = 0.0f;
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer >= seconds)
			Destroy(gameObject);
	}
}

/// <summary>
/// A post's accept, ignore or report button: calls the feed's handler with its own post, also in
/// the copies made from the template.
/// </summary>
public class PostButton : MonoBehaviour
{
	public enum Kind { Accept, Ignore, Report }
	public Kind kind;
	public Minigame_MediaPanel post;

	void Awake()
	{
		Button b = GetComponent<Button>();
		b.onClick = new Button.ButtonClickedEvent();
		b.onClick.AddListener(Press);
	}

	void Press()
	{
		Minigame_Equality feed = GetComponentInParent<Minigame_Equality>();
		if (kind == Kind.Accept)
			feed.Equality_AcceptButton(post);
		else if (kind == Kind.Ignore)
			feed.Equality_IgnoreButton(post);
		else
			feed.Equality_ReportButton(post);
	}
}

/// <summary>
/// The sending panel of game over: it goes away once the results are taken by the server.
/// </summary>
public class SendingPanel : MonoBehaviour
{
	void Update()
	{
		if (!GeneralData.UpdateHandler_IsThereUnsentData() && GeneralData.PassFail_SentOK())
			gameObject.SetActive(false);
	}
}

/// <summary>
/// The editor's pane of a round: each topic with its question groups in that round.
/// </summary>
public class RoundPane : MonoBehaviour
{
	public int round;
	public Text text;

	void Update()
	{
		if (GameDataJSON_Data.data == null)
			return;
		string s = string.Empty;
		foreach (QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
		{
			if (round >= topic.round.Length)
				continue;
			Round r = topic.round[round];
			s += topic.heading + ": " + r.questionGroup.Count + " groups, " + r.CountQuestionsIncludingAlts() + " questions";
			if (r.questionGroup.Count > 0 && r.questionGroup[0].question.Count > 0)
				s += " (" + r.questionGroup[0].question[0].question + ")";
			s += "\n";
		}
		text.text = s;
	}
}
