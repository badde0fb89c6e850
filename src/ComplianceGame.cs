/*
 * Tracks which compliance topic the player is on, as static state shared across scenes, and
 * decides whether each step is a quiz topic or the minigame. Awake keeps a single persistent
 * instance and finds or adds the QuizQuestionsData it drives. RecalculateNextTopicID picks the
 * next topic ID, GetPanelFromCurrentTopicID activates it and returns the quiz or minigame panel,
 * and AdvanceTopic moves on, ending at the minigame ID. Remember and Restore let a finished topic
 * be replayed and the previous topic resumed afterwards.
 */
using UnityEngine;

public class ComplianceGame : MonoBehaviour
{
	public static ComplianceGame Instance { get; private set; }
	public static QuizQuestionsData qqd { get; private set; }

	// other variables
	private static uint topicID;
	/// <summary>
	/// uint.MaxValue means nothing is remembered; ReplayingTopic tests for it and RestoreTopic
	/// resets to it.
	/// </summary>
	private static uint rememberedTopic = uint.MaxValue;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	void Awake()
	{
		// Only one Quiz instance at any time
		if (Instance != null)
		{
			// The object already registered stays; returning here stops the duplicate from
			// replacing Instance and qqd.
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad (gameObject); 

		// locate the script that deals with the quiz questions data, or create one
		qqd = FindObjectOfType(typeof(QuizQuestionsData)) as QuizQuestionsData;
		// If the scene has no QuizQuestionsData, one is added to this persistent object so it
		// survives scene loads too.
		if (qqd == null)
		{
			qqd = this.GetOrAddComponent<QuizQuestionsData>();
		}
	}

	public static void RecalculateNextTopicID()
	{
		topicID = QuizQuestionsData.GetNextTopicID ();

		// uint.MaxValue means no quiz topic is next, so the minigame's ID is used if game data is
		// loaded; otherwise topicID stays uint.MaxValue.
		if (topicID == uint.MaxValue) {
			if (GameDataJSON_Data.data != null && GameDataJSON_Data.data.minigame != null) {
				topicID = GameDataJSON_Data.data.minigame.topicID;
			}
		}
	}

	public static void RememberTopicID(uint uTopicID)
	{
		rememberedTopic = uTopicID;
	}

	public static void RememberCurrentTopicID()
	{
		rememberedTopic = topicID;
	}

	public static uint GetRememberedTopicID()
	{
		return rememberedTopic;
	}

	public static bool ReplayingTopic()
	{
		if (rememberedTopic != uint.MaxValue) return true;
		else return false;
	}

	public static void SetTopicByID(uint topicID)
	{
		ComplianceGame.topicID = topicID;
	}

	public static GameObject GetPanelFromCurrentTopicID(GameObject quizPanel, GameObject minigamePanel)
	{
		// Quiz topics take precedence, and the match is also made the quiz data's active topic. An
		// ID that is neither a quiz topic nor the minigame is logged and still shows the minigame.
		if (QuizQuestionsData.GetTopicFromTopicID (topicID) != null) {
			QuizQuestionsData.SetTopicByID (topicID);
			return quizPanel;
		} else if (topicID == GameDataJSON_Data.data.minigame.topicID) {
			return minigamePanel;
		} else {
			Debug.LogError("unable to find topicID " + topicID + " in the game data so triggering minigame");
			return minigamePanel;
		}
	}

	public static void RestoreTopic()
	{
		// restore the current topic
		if (rememberedTopic != uint.MaxValue && QuizQuestionsData.GetTopicFromTopicID (topicID) != null) { // only replay if it's a true topic and not a minigame
			// Reapplies the topic only when a replay was remembered and topicID names a quiz
			// topic; rememberedTopic is cleared either way, so ReplayingTopic is false afterwards.
			QuizQuestionsData.SetTopicByID (topicID);
		}
		rememberedTopic = uint.MaxValue;
	}

	public static void AdvanceTopic()
	{
		// which topic are we on now
		int iCurrentTopic = QuizQuestionsData.GetTopicIndexFromTopicID(topicID);

		// An ID with no quiz index restarts at index 0.
		if (iCurrentTopic == -1) { // may be the minigame or garbage so return the first topic
			QuizQuestionsData.SetTopicIndex (0);
			QuizQuestionsData.SetupTopic();
		} else if (GeneralData.debugInfo.bOneTopicOnly || (GeneralData.SalesVersion && !GeneralData.SalesVersionAllTopics) || GeneralData.SalesVersion_Login) {
			topicID = GameDataJSON_Data.data.minigame.topicID;
		} else if (iCurrentTopic >= QuizQuestionsData.GetTopicCount()) {
			topicID = GameDataJSON_Data.data.minigame.topicID;
		} else {
			// For example, index 2 becomes index 3, which SetupTopic then prepares.
			QuizQuestionsData.SetTopicIndex (iCurrentTopic + 1);
			QuizQuestionsData.SetupTopic();
		}
	}

	public static bool IsLastTopic()
	{
		// which topic are we on now
		int iCurrentTopic = QuizQuestionsData.GetTopicIndexFromTopicID(topicID);

		// With five topics this is true at index 4; an unknown ID gives -1, which matches only
		// when there are no topics.
		return (iCurrentTopic == QuizQuestionsData.GetTopicCount () - 1);
	}

	public static uint GetCurrentTopicID()
	{
		return topicID;
	}

	public static int GetNumberOfTopics()
	{
		int iCount = GameDataJSON_Data.GetNumberOfTopics ();

		if (GeneralData.doWePlayTheMinigame()) {
			// The minigame counts as one more topic, so four quiz topics plus the minigame give 5.
			iCount++;
		}

		return iCount;
	}

	public static bool isTopicValid(uint topicID)
	{
		if (QuizQuestionsData.isTopicValid (topicID)) {
			return true;
		} else if (GeneralData.doWePlayTheMinigame() && topicID == GameDataJSON_Data.data.minigame.topicID) {
			return true;
		}
		return false;
	}

	public static bool isMinigameTopic(uint topicID)
	{
		return topicID == GameDataJSON_Data.data.minigame.topicID;
	}


	public static bool HasPlayerPassedAllTopics()
	{
		// Debug always-pass wins; sales builds need one passed topic; otherwise the passed count
		// must reach GetNumberOfTopics, minigame included.
		if (GeneralData.debugInfo.bAlwaysPass) return true;
		else if (GeneralData.SalesVersion || GeneralData.SalesVersion_Login) {
			if (GeneralData.ScoreEntry_CountTopicsPassed () > 0) return true;
			else			return false;
		}
		else if (GeneralData.ScoreEntry_CountTopicsPassed () >= GetNumberOfTopics()) return true;
		else return false;
	}
}
