/*
 * Keeps the game's global state in static fields behind a singleton that survives scene loads:
 * saved progress (savedData), device-only login details (localOnlySavedData) and server
 * registration data. Per-topic results are ScoreEntry objects held in two lists.
 * ScoreEntry_SetStats writes a finished round into the last-played entry, and
 * ScoreEntry_UpdateToLastIfBetter copies that entry over the best one when it scores higher, or
 * scores the same in less time. Server calls are BestHTTP requests built on URL_HEADER; their
 * callbacks record status codes in static error fields and set the flags in the sentScores retry
 * table. Awake loads device data, and WriteAndSavePlayerPrefs writes everything back to
 * PlayerPrefs on pause, on quit and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using BestHTTP;
using UnityEngine.UI;
using static ComplianceGame;
using UV;


public class GeneralData : MonoBehaviour
{
    [NonSerialized]
    public static bool justSigningIn = false;
	public static bool signedIn = false;
	public GameObject Debug_startPanel;

	public static Sprite AvatarSprite_global = null;

	public CourseDataLoader courseDataLoader;

	/// <summary>
	/// Player key taken from the login and PIN replies. It is appended to most URLs, sent as a form
	/// field, and stored in PlayerPrefs under "public_id" by WriteServerResponseData.
	/// </summary>
	public static string public_id = null;

	[Serializable]
	public class GeneralData_NotSavedData
	{
		public string UserEnteredPin;
		// Login Data
		public bool LoggedIn;
		public string UserName = string.Empty;
		public string UserEmailAddress = string.Empty;

		public bool keepLoggedIn = true;
		/// <summary>
		/// LoadPersistentGameData compares this with the course data's internal version, and a
		/// mismatch clears all PlayerPrefs. When nothing is stored, LoadLocalOnlyData fills it from
		/// the old "versionNumber" key or from the current version.
		/// </summary>
		public int versionNumber = -1;
	}

	[Serializable]
	public class GeneralData_SavedData
	{
		public bool showSubtitles = false;
		public bool passFailPanelActive = false;
		public int topicIndex = 0;
		public int topicID = 0;

		//Game Mode

		public GameMode gameMode = GameMode.Normal;

		// Playtime

		public float PlayTime_lastPlaytime = 0;

		// Minigame questions

		public int[] MG_questionIndexes;
		/// <summary>
		/// Being a property rather than a field, it is not written by JsonUtility, so the session
		/// JSON does not carry it.
		/// </summary>
		public int MG_questionIndex { get; set; }

		/// <summary>
		/// Also stored on its own under "shuffledQuestionsData". ProcessPlayerProgress treats null
		/// here as having no local progress and takes the server copy outright.
		/// </summary>
		public ShuffledQuestions shuffledQuestionsData = null;

		// game state

		public string dateTimeSaved = string.Empty;

		public GameStateMode gameStateMode = GameStateMode.FirstTime;
		public int rememberedTopic = -1;

		/// <summary>
		/// Holds the name of AvatarSprite_global's sprite, written just before saving and mapped
		/// back to a sprite by Load_SavedData and RecalculateEverythingFromScoreValues.
		/// </summary>
		public string avatarSprite = string.Empty;

		// Round info
		public List<ScoreEntry> scoresList = new List<ScoreEntry>();
		/// <summary>
		/// Most recent attempt per topic, while scoresList holds the best one.
		/// SetupScoreDataFromTopics adds the same topic IDs to both lists.
		/// </summary>
		public List<ScoreEntry> lastPlayedScoresList = new List<ScoreEntry>();
	}

	[Serializable]
	public class DebugInfo
	{
		public DebugQuestionMode debugQuestionMode = DebugQuestionMode.NoDebug;

		public bool bOneTopicOnly = false;
		public bool bAlwaysDoMinigameTutorial = false;
		public bool bSkipLogin = false;
		public bool bAlwaysPass = false;
		public bool bSimulateIncorrectPin = false;
		public bool bOfflineSimulateHS = false;
		public bool bAddDummyHighscore = false;
		public bool unlockAllLevels = false;
		public bool bAlwaysCorrect = false;

	};

	/// <summary>
	/// Reply to SendServerQuestionsData. DecodeSendServerJsonResponse copies its version into the
	/// loaded question data.
	/// </summary>
	public class SendServerDataResponse
	{
		public string status;
		public int version;
	}

	public enum GameStateMode
	{
		Continue,
		WelcomeBack,
		FirstTime,
		Passed
	}

	[Serializable]
	public class ScoreEntry
	{
		public uint topicID;
		public string topic;
		public int numStars;
		public bool bRound3Played;
		public bool bTopicCompleted;
		public bool bTopicPassed;
		public int[] roundScores;
		public float[] roundTimes;
		public int[] correctAnswers;
		public int[] wrongAnswers;
		public int[] timeOutAnswers;
		public int[] dontKnowAnswers;
		public int[] percentage;
		public float[] percentageRatio;
		public float[] adjustedPercentage;

		/// <summary>
		/// The arrays must exist before ResetValues runs, since it writes into them.
		/// GetScoreEntryFromTopicID returns an entry built with the default ID 0 when the list
		/// itself is null.
		/// </summary>
		public ScoreEntry(uint topicID = 0)
		{
			roundScores = new int[3];
			roundTimes = new float[3];
			correctAnswers = new int[3];
			wrongAnswers = new int[3];
			timeOutAnswers = new int[3];
			dontKnowAnswers = new int[3];
			percentage = new int[2];
			percentageRatio = new float[2];
			adjustedPercentage = new float[2];
			this.topicID = topicID;
			topic = string.Empty;
			ResetValues();
		}

		/// <summary>
		/// A numStars value of -1 means the topic has not been graded. GetTotalScore then adds no
		/// star bonus, because its star loop runs only while the index is below numStars. Only
		/// correctAnswers gets the -1 played marker, and the getters that read the other counters
		/// test that marker first.
		/// </summary>
		public void ResetValues()
		{
			numStars = -1;
			bRound3Played = false;
			bTopicCompleted = false;
			bTopicPassed = false;
			for (int i = 0; i < 3; i++)
			{
				roundScores[i] = 0;
				// -1 marks a round that has not been played
				correctAnswers[i] = -1;
				roundTimes[i] = 0;
				wrongAnswers[i] = 0;
			}
			for (int i = 0; i < 2; i++)
			{
				percentage[i] = 0;
				percentageRatio[i] = 0;
				adjustedPercentage[i] = 0;
			}
		}

		public void GetCalculatedAdjustedPercentages(out float[] adjustedPercentage)
		{
			adjustedPercentage = this.adjustedPercentage;
		}

		public void GetRoundScores(out int[] roundScores)
		{
			roundScores = this.roundScores;
		}

		public void GetRoundCorrectAnswers(out int[] correctAnswers)
		{
			correctAnswers = this.correctAnswers;
		}

		/// <summary>
		/// Asked equals failed plus correct for each round. For example, 7 correct, 2 wrong, 1
		/// timed out and 0 don't-know gives 10 asked.
		/// </summary>
		public void GetRoundAskedQuestions(out int[] askedQuestions)
		{
			askedQuestions = new int[3];
			for (int round = 0; round < 3; round++)
			{
				askedQuestions[round] = GetFailedAnswersForRound(round) + correctAnswers[round];
			}
		}

		/// <summary>
		/// Adds the score of each played round, then one star bonus per star from
		/// ScoreSystem.scoreValues.starValues. With round scores 40 and 30, round three unplayed
		/// and 2 stars, the total is 70 + starValues[0] + starValues[1].
		/// </summary>
		public int GetTotalScore()
		{
			int total = 0;
			for (int round = 0; round < roundScores.Length; round++)
			{
				if (round < correctAnswers.Length && correctAnswers[round] != -1)
				{
					total += roundScores[round];
				}
			}
			for (int star = 0; star < numStars; star++)
			{
				total += ScoreSystem.scoreValues.starValues[star];
			}
			return total;
		}

		/// <summary>
		/// Only played rounds count. The loop bound comes from roundScores, and all three round
		/// arrays have length 3.
		/// </summary>
		public float GetTotalTime()
		{
			float total = 0;
			for (int round = 0; round < roundScores.Length; round++)
			{
				if (correctAnswers[round] != -1)
				{
					total += roundTimes[round];
				}
			}
			return total;
		}

		public bool HasStartedRound()
		{
			return correctAnswers[0] != -1 || correctAnswers[1] != -1 || correctAnswers[2] != -1;
		}

		/// <summary>
		/// The minigame records only slot 0. Rounds two and three are given 0 correct answers
		/// instead of -1, which makes them count as played. With their failure counters at zero,
		/// HasCompletedTopic returns true and NeededToPlayRound3 returns false, so
		/// RecalculateMinigameScores goes on to grade the result.
		/// </summary>
		public void ForceRoundData_Minigame(int roundScore, int correctAnswers, int wrongAnswers, int timeOutAnswers, float roundTime)
		{
			int round = 0;
			this.correctAnswers[0] = 0;
			this.correctAnswers[1] = 0;
			this.correctAnswers[2] = 0;

			if (round < roundScores.Length) roundScores[round] = roundScore;
			if (round < roundScores.Length) this.correctAnswers[round] = correctAnswers;
			if (round < this.wrongAnswers.Length) this.wrongAnswers[round] = wrongAnswers;
			if (round < this.timeOutAnswers.Length) this.timeOutAnswers[round] = timeOutAnswers;
			if (round < dontKnowAnswers.Length) dontKnowAnswers[round] = 0;
			if (round < roundTimes.Length) roundTimes[round] = roundTime;

			bTopicCompleted = HasCompletedTopic();
			bRound3Played = NeededToPlayRound3();
			RecalculateMinigameScores();
		}

		/// <summary>
		/// Grades slot 0 using failed = wrong + timed out; don't-know answers are not counted. No
		/// failures gives 3 stars, correct at least equal to failed gives 2, and correct/failed of
		/// at least 0.25 gives 1; any star is a pass. For example, 3 correct and 10 failed gives
		/// 0.3, so 1 star and a pass, while 2 correct and 10 failed gives 0.2 and 0 stars. An
		/// unfinished topic returns early and keeps its earlier grade.
		/// </summary>
		public void RecalculateMinigameScores()
		{
			if (!bTopicCompleted) return;

			bTopicPassed = false;
			numStars = 0;

			int failed = wrongAnswers[0] + timeOutAnswers[0];
			int correct = correctAnswers[0];

			if (failed == 0)
			{
				numStars = 3;
			}
			else if (correct >= failed)
			{
				numStars = 2;
			}
			else if ((float)correct / (float)failed >= 0.25f)
			{
				numStars = 1;
			}
			else
			{
				numStars = 0;
			}

			if (numStars > 0)
			{
				bTopicPassed = true;
			}
		}

		/// <summary>
		/// QG_Round's integer value selects the slot, so rounds map to 0 to 2, and the bounds
		/// checks ignore anything higher. The grade is then recomputed from the topic's two pass
		/// percentages.
		/// </summary>
		public void ForceRoundData(QD_Topic topic, QG_Round round, int roundScore, int correctAnswers, int wrongAnswers, int timeOutAnswers, int dontKnowAnswers, float roundTime)
		{
			int index = (int)round;
			if (index < roundScores.Length) roundScores[index] = roundScore;
			if (index < roundScores.Length) this.correctAnswers[index] = correctAnswers;
			if (index < this.wrongAnswers.Length) this.wrongAnswers[index] = wrongAnswers;
			if (index < this.timeOutAnswers.Length) this.timeOutAnswers[index] = timeOutAnswers;
			if (index < this.dontKnowAnswers.Length) this.dontKnowAnswers[index] = dontKnowAnswers;
			if (index < roundTimes.Length) roundTimes[index] = roundTime;

			CalculateData(topic.round1PassPercent, topic.round2PassPercent);
		}

		public void RecalculateRoundData(QD_Topic topic)
		{
			if (topic != null)
			{
				CalculateData(topic.round1PassPercent, topic.round2PassPercent);
			}
			else
			{
				Debug.LogError("RecalculateRoundData topic passed as null");
			}
		}

		/// <summary>
		/// Stars and the pass flag are cleared first, so an unfinished topic reports 0 stars and
		/// not passed. Completion and the round-three flag are also recomputed here from the
		/// current counters.
		/// </summary>
		public void CalculateData(int round1PassPercent, int round2PassPercent)
		{
			bTopicCompleted = HasCompletedTopic();
			bRound3Played = NeededToPlayRound3();
			numStars = 0;
			bTopicPassed = false;

			if (!bTopicCompleted) return;

			int failedRound1 = GetFailedAnswersForRound(0);
			int failedRound2 = GetFailedAnswersForRound(1);
			int correctRound1 = correctAnswers[0];
			int correctRound2 = correctAnswers[1];
			int askedRound1 = correctRound1 + failedRound1;
			int askedRound2 = correctRound2 + failedRound2;

			// Round three's correct answers move from failed to correct in round two. For example,
			// round two with 6 correct and 4 failed, followed by 3 correct in round three, becomes
			// 9 of 10, or 90%.
			if (bRound3Played)
			{
				// Round three replays the questions missed in round two
				int correctRound3 = correctAnswers[2];
				failedRound2 -= correctRound3;
				correctRound2 += correctRound3;
				Debug.Assert(correctRound2 + failedRound2 == askedRound2);
			}

			// Integer division truncates, so 7 correct out of 9 asked gives 77. A round with
			// nothing asked scores 0 instead of dividing by zero.
			percentage[0] = askedRound1 == 0 ? 0 : correctRound1 * 100 / askedRound1;
			percentage[1] = askedRound2 == 0 ? 0 : correctRound2 * 100 / askedRound2;

			// Each percentage is weighted by its round's share of the two pass marks. Marks of 60
			// and 80 give ratios 60/140 ≈ 0.43 and 80/140 ≈ 0.57, so 77% and 90% become about 33.0
			// and 51.4.
			float passPercentTotal = round1PassPercent + round2PassPercent;
			percentageRatio[0] = round1PassPercent / passPercentTotal;
			percentageRatio[1] = round2PassPercent / passPercentTotal;
			adjustedPercentage[0] = percentage[0] * percentageRatio[0];
			adjustedPercentage[1] = percentage[1] * percentageRatio[1];

			// No failures in either round, after round three's credit, gives 3 stars. Meeting both
			// pass marks gives 2 stars and a pass. Reaching half of each mark gives 1 star but no
			// pass, and the halves are integer, so 75 becomes 37. With marks 60 and 80, results of
			// 77% and 90% earn 2 stars, while 35% and 45% clear 30 and 40 and earn 1.
			if (failedRound1 == 0 && failedRound2 == 0)
			{
				numStars = 3;
				bTopicPassed = true;
			}
			else if (percentage[0] >= round1PassPercent && percentage[1] >= round2PassPercent)
			{
				bTopicPassed = true;
				numStars = 2;
			}
			else if (percentage[0] >= round1PassPercent / 2 && percentage[1] >= round2PassPercent / 2)
			{
				numStars = 1;
				bTopicPassed = false;
			}
			else
			{
				numStars = 0;
				bTopicPassed = false;
			}
		}

		/// <summary>
		/// Returns -1 for an unplayed round, otherwise wrong plus timed-out plus don't-know
		/// answers.
		/// </summary>
		public int GetFailedAnswersForRound(int nRound)
		{
			if (correctAnswers[nRound] == -1)
			{
				return -1;
			}
			return wrongAnswers[nRound] + timeOutAnswers[nRound] + dontKnowAnswers[nRound];
		}

		/// <summary>
		/// Unlike GetFailedAnswersForRound, this leaves don't-know answers out.
		/// </summary>
		public void GetWrongAndTimeoutAnswersForRounds(out int[] result)
		{
			result = new int[3];
			for (int round = 0; round < 3; round++)
			{
				if (correctAnswers[round] == -1)
				{
					result[round] = -1;
				}
				else
				{
					result[round] = wrongAnswers[round] + timeOutAnswers[round];
				}
			}
		}

		public int GetDontKnowAnswers(int nRound)
		{
			if (correctAnswers[nRound] == -1)
			{
				return -1;
			}
			return dontKnowAnswers[nRound];
		}

		/// <summary>
		/// Returns 0 rather than -1 for an unplayed round, so the result can be added straight into
		/// a score. For example, 2 wrong at -5 each and 1 timeout at -10 gives -20.
		/// </summary>
		public int GetWrongAndTimeoutAnswersForRounds_Scores(int nRound, int scoreForWrong, int scoreForTimeout)
		{
			if (correctAnswers[nRound] == -1)
			{
				return 0;
			}
			return wrongAnswers[nRound] * scoreForWrong + timeOutAnswers[nRound] * scoreForTimeout;
		}

		/// <summary>
		/// Rounds one and two must both be played. Round three is required only when round two had
		/// a failure, so a clean round two completes the topic without it.
		/// </summary>
		public bool HasCompletedTopic()
		{
			if (correctAnswers[0] == -1) return false;
			if (correctAnswers[1] == -1) return false;
			if (GetFailedAnswersForRound(1) == 0) return true;
			if (correctAnswers[2] == -1) return false;
			return true;
		}

		/// <summary>
		/// True when rounds one and two are played and round two had at least one failure.
		/// CalculateData uses this to decide whether to fold round three into round two.
		/// </summary>
		public bool NeededToPlayRound3()
		{
			if (correctAnswers[0] == -1) return false;
			if (correctAnswers[1] == -1) return false;
			if (GetFailedAnswersForRound(1) == 0) return false;
			return true;
		}
	}

	/// <summary>
	/// These objects are replaced whole by Load_SavedData, ProcessPlayerProgress,
	/// ResetPlayerProgress and LoadLocalOnlyData, so a reference held elsewhere stops tracking them
	/// after a replace. The static properties further down re-read savedData on each access.
	/// </summary>
	public static GeneralData_SavedData savedData = new GeneralData_SavedData();
	public static GeneralData_NotSavedData localOnlySavedData = new GeneralData_NotSavedData();
	public static ServerRegistrationData serverRegistrationData = new ServerRegistrationData();

	[Header("Use this gameObject as where to send the app when you are signed out")]
	public GameObject signInPanel;

	public GameObject panelMinigame;

	[Header("Use this gameObject as the main screen in the app play loop.")]
	public GameObject panelContinueWelcome;

	[Header("The header")]
	public GameObject header;


	[Header("Position of score on header")]
	public GameObject headerScore;

	public static string dummyDebugPin = "67933";
	private static string key_DebugSettings = "DebugSettings";

	// Plays the correct/incorrect/neutral sounds
	[Header("Plays the correct/incorrect/neutral sounds")]
	public ButtonAudio buttonAudio;

	//Server Trackers

	public static string URL_HEADER = "https://api.course-server.example";

	/// <summary>
	/// Each endpoint is rebuilt from URL_HEADER on every read, so changing URL_HEADER at run time
	/// moves all of them.
	/// </summary>
	public static string firstTimeLogon_url { get { return URL_HEADER + "/player_registrations"; } }
	public static string TopicScore_URL { get { return URL_HEADER + "/topic_scores"; } }
	public static string HighScore_URL { get { return URL_HEADER + "/scores"; } }
	public static string avatarURL { get { return URL_HEADER + "/avatars"; } }
	public static string oneSignalURL { get { return URL_HEADER + "/player/onesignal_registration"; } }
	public static string statsURL { get { return URL_HEADER + "/stats"; } }
	public static string questionsURL { get { return URL_HEADER + "/questions"; } }
	public static string minigame_stats_URL { get { return URL_HEADER + "/minigame_stats"; } }
	public static string PassFail_URL { get { return URL_HEADER + "/player_registration_results"; } }

	public static string playerProgressURL { get { return URL_HEADER + "/session"; } }
	public static string videoViewingStatsURL { get { return URL_HEADER + "/video_stats"; } }
	public static string timezoneURL { get { return URL_HEADER + "/timezone"; } }

	public static string resetSettingsURL { get { return URL_HEADER + "/device_reset"; } }
	public static string ackResetSettingsURL { get { return URL_HEADER + "/clearReset"; } }
	public static string PostURL { get { return firstTimeLogon_url; } }
	/// <summary>
	/// Built from public_id, so before a player key exists this ends in a bare slash.
	/// </summary>
	public static string PutURL { get { return firstTimeLogon_url + "/" + public_id; } }

	public static int debugTopicIndex = 0;
	/// <summary>
	/// When SalesVersion or devVersion_NoInternet is set, DontAccessInternet is true and the
	/// network paths report success without sending. SalesVersion also makes Awake clear
	/// PlayerPrefs.
	/// </summary>
	public static bool SalesVersion = false;
	public static bool devVersion_NoInternet = false;
	public static bool SalesVersionAllTopics = false;
	public static bool SalesVersion_Login = false;

	public static bool ShowDebugButton = false;
	public static bool DEBUG_onlyCorrectAnswers = false;
	public static bool bResetProgress = false;

	public static bool skippedLoginError = false;

	public static bool bVideoSoakTest = false;
	public static bool bGameSoakTest = false;
	public static int numberOfTopicsForSoak = 1;
	public static bool bForceVideoLoad = false;

	public static DebugInfo debugInfo = new DebugInfo();


	[Header("Screen to go to if we need to update version")]

	public GameObject updateVersion;

	public bool unityDeserialize = true;

	/// <summary>
	/// These hold the next time a fetch is allowed, in realtimeSinceStartup seconds, rather than
	/// the time of the last fetch. GetScoreData moves them 300 s and 600 s ahead.
	/// </summary>
	private static float LastTimeScoreRetrieved = 0;
	private static float LastTimeScoreRetrieved_Error = 0;
	private static float TimeToNextRetrieveOfServerScore = 300;
	private static float TimeToNextRetrieveOfServerScoreError = 600;

	/// <summary>
	/// While this is set, GetScoreData waits on the longer error timer.
	/// </summary>
	public static bool GetServerData_Error = false;
	public static int GetServerData_ErrorCode = 0;
	public static string GetServerData_ErrorMessage = string.Empty;

	public static bool ShowVideoSubtitles()
	{
		return savedData.showSubtitles;
	}

	public static bool isDesktop()
	{
		// The build checks decide first, and the platform checks run only when none of them
		// returns. An unrecognised platform is logged and treated as desktop.
		// GetPlayerDetailsForThisDevice keeps the player logged in on anything that is not
		// desktop.
		if (IsWebGLBuild()) return false;
		if (IsMobileBuild()) return false;
		if (IsEditorBuild()) return true;




				if (Application.platform == RuntimePlatform.Android) return false;
				if (Application.platform == RuntimePlatform.IPhonePlayer) return false;
				if (Application.platform == RuntimePlatform.tvOS) return false;
				if (Application.platform == RuntimePlatform.WSAPlayerARM) return false;

				if (Application.platform == RuntimePlatform.OSXPlayer) return true;
				if (Application.platform == RuntimePlatform.WindowsPlayer) return true;

				Debug.LogError("Unknown build " + Application.platform.ToString());
				return true;

	}

	public static bool DontAccessInternet()
	{
		// A build setting, not a connectivity test: the offline builds skip the server.
		// CantAccessInternet below is the run-time reachability check.
		if (SalesVersion || devVersion_NoInternet)
		{
			return true;
		}
		return false;
	}

	public static bool CantAccessInternet()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return true;
		}
		return false;
	}

	public static bool HaveLANInternetAccess()
	{
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			return true;
		}
		return false;
	}

	public static void ReportFail(HTTPRequest request, HTTPResponse response)
	{
		// For a finished request, the body is read as FailData JSON and its error field is logged
		// with the request Tag; otherwise the response message is logged. Any other state logs the
		// request's exception, or only its state. Each part catches its own exceptions, so a null
		// Tag or response ends in a catch block that logs the URL instead of throwing to the
		// caller.
		switch (request.State)
		{
			// The request finished without any problem.
			case HTTPRequestStates.Finished:
				FailData f = new FailData();
				try
                {
					if (response.DataAsText != null) JsonUtility.FromJsonOverwrite(response.DataAsText, f);
					if (f.error != string.Empty)
					{
						Debug.LogError(f.error + "\n\rObject " + request.Tag.ToString() + " (Status code: " + f.status + " - " + response.StatusCode + ")");
					}
					else
					{
						Debug.LogError(response.Message + "\n\r(Status code:" + response.StatusCode + ")");
					}

				}
				catch (Exception e)
				{
					Debug.LogError("Url:" + request.CurrentUri + " Message:" + response.Message + " (Status code:" + response.StatusCode + ") "+e.Message);
					if (response != null)
					{
						Debug.LogError("Response Text " + response.DataAsText);
					}
					else
					{
						Debug.LogError("Response is null");
					}
					return;
				}

				return;
		}

		try
		{
			if (request.Exception != null)
			{
				Debug.LogError("Url:" + request.CurrentUri + " Msg: " + request.Exception.Message + " (State:" + request.State.ToString() + ")");
			}

			else
			{
				Debug.LogError("Url:" + request.CurrentUri + " (State:" + request.State.ToString() + ")");
            }
		}
		catch (System.Exception e)
		{
			Debug.LogError("Url:" + request.CurrentUri + " exception in error"+e.Message);
        }
	}


	/// <summary>
	/// Fixed answers for this build target. isDesktop, Load_SavedData and ProcessPlayerProgress
	/// branch on them.
	/// </summary>
	public static bool IsWebGLBuild()
	{
		return false;
	}
	public static bool IsMobileBuild()
	{
		return true;
	}
	public static bool IsEditorBuild()
	{
		return false;
	}


	#region SELF_TEST
	[Header("Panel used to display internal error issues")]
	public internalError internalErrorPanel;

	public void AddInternalErrorMessage(string message)
	{
		
		// The internal error panel is shown on the first message, and each message is appended to
		// it.
		if (!internalErrorPanel.gameObject.activeSelf)
		{
			internalErrorPanel.gameObject.SetActive(true);
		}
		internalErrorPanel.AddText(message);
	}

	public void Test(bool passed, string errormessage)
	{
		if (!passed)
		{
			AddInternalErrorMessage(errormessage);
		}
	}

	public void PerformSelfTest()
	{
		// Runs from Start, which comes after every Awake, and checks the scene wiring. Each
		// problem is listed on the internal error panel instead of failing later. The sign-in
		// panel must also be the canvas manager's first panel.
		Test(signInPanel != null, "GeneralData.signInPanel is null - will cause issues if server says we are signed out");
		Test(quitDialog != null, "quitDialog ==null, will cause issues on android and pc if we try to quit");
		Test(logoutDialog != null, "logoutDialog ==null, will cause issues on WebGL and pc if we try to logout");
		Test(courseDataLoader != null, "courseDataLoader==null, will cause issues running this");
		Test(courseDataLoader == null || this.courseDataLoader.tag != "EditorOnly", "courseDataLoader tag is editor only - won't work on device");

		Test(CanvasManager.Instance.firstPanel != null, "CanvasManager.Instance.firstPanel==null, wont run");
		Test(CanvasManager.Instance.panelHeaderBar != null, "CanvasManager.Instance.panelHeaderBar ==null, score will not work");
		Test(CanvasManager.Instance.gameOver != null, "CanvasManager.Instance.gameOver  ==null, end of game will fail");

		Test(CanvasManager.Instance.firstPanel == signInPanel, "First panel and signing panel are different - they should be the same.");
	}
	#endregion

	#region TOPIC_INDEX_AND_ROUND_INFO

	/// <summary>
	/// A static view onto savedData.gameStateMode, so the mode is saved with progress and follows
	/// savedData whenever it is replaced.
	/// </summary>
	static GameStateMode gameStateMode
	{
		get { return savedData.gameStateMode; }
		set { savedData.gameStateMode = value; }
	}

	/// <summary>
	/// Not saved: only SetGameStateModeTo_Continue sets these, and they start empty again in a new
	/// session.
	/// </summary>
	static string nameofTopicCompleted = null;
	static int indexOfTopicCompleted = 0;

	public static string GetLastCompletedTopic()
	{
		return nameofTopicCompleted;
	}

	public static int GetLastCompletedTopicIndex()
	{
		return indexOfTopicCompleted;
	}


	public static void SetGameStateModeTo_Passed()
	{
		gameStateMode = GameStateMode.Passed;
	}

	public static void SetGameStateModeTo_Continue(string topicCompletedName, int indexOfTopic)
	{
		nameofTopicCompleted = topicCompletedName;
		indexOfTopicCompleted = indexOfTopic;
		gameStateMode = GameStateMode.Continue;

	}

	public static void SetGameStateModeTo_FirstTime()
	{
		gameStateMode = GameStateMode.FirstTime;
	}

	public static void SetGameStateModeTo_WelcomeBack()
	{
		gameStateMode = GameStateMode.WelcomeBack;
	}

	public static GameStateMode GetGameStateMode()
	{
		return gameStateMode;
	}
	public static bool IsNinjaMode()
	{
		if (gameMode == GameMode.Ninja)
		{
			return true;
		}


		return false;
	}

	/// <summary>
	/// Clears the results in both lists and goes back to topic 0, or to debugTopicIndex when the
	/// debug button is on. It then pushes the recomputed total, which is 0 after the reset because
	/// no round is marked played and numStars is -1.
	/// </summary>
	public static void SetupDataForFailure()
	{
		gameStateMode = GameStateMode.FirstTime;
		ScoreEntry_ResetValues();
		QuizQuestionsData.SetTopicIndex(0);
		if (ShowDebugButton && debugTopicIndex != -1)
		{
			QuizQuestionsData.SetTopicIndex(debugTopicIndex);
		}
		int totalScore = ScoreEntry_CalculateRealTotalScore();
		ScoreSystem.ForceScoreAfterLoad(totalScore);
	}

	#endregion



	public static void GetScoreDataNow()
	{
		// Needs a login unless the build is offline. It fetches the overall leaderboard (ID 0) and
		// the per-topic leaderboards.
		if (LoggedIn || DontAccessInternet())
		{
			Leaderboards.GetLeaderboardFromServer(0);
			QuizQuestionsData.GetLeaderboardsForTopics();
		}
	}

	public static void GetLeaderboardDataNow()
	{
		if (LoggedIn || DontAccessInternet())
		{
			Leaderboards.GetLeaderboardFromServer(0);
		}
	}
	public static void GetLeaderboardData()
	{
		GetLeaderboardDataNow();
	}

	public static void GetScoreData()
	{
		// A throttle: it fetches only when the clock has passed the stored next time. A fetch at
		// 100 s sets the next allowed time to 400 s, or to 700 s if GetServerData_Error is set
		// when the next call checks.
		float fTimeNow = Time.realtimeSinceStartup;
		float lastTime = LastTimeScoreRetrieved;
		if (GetServerData_Error)
		{
			lastTime = LastTimeScoreRetrieved_Error;
		}
		if (fTimeNow > lastTime)
		{
			LastTimeScoreRetrieved = fTimeNow + TimeToNextRetrieveOfServerScore;
			LastTimeScoreRetrieved_Error = fTimeNow + TimeToNextRetrieveOfServerScoreError;
			GetScoreDataNow();
		}

	}
	public static void ScoreUpdated(uint topicID)
	{
		// BroadcastMessage reaches ScoreUpdateFromServer only on this object and its children, and
		// DontRequireReceiver keeps a missing handler from being reported.
		GeneralData.Instance.BroadcastMessage("ScoreUpdateFromServer", topicID, SendMessageOptions.DontRequireReceiver);

	}

	#region PASS_FAIL_CONFIRMATION
	public static int PassFailData_lastError_StatusCode = 200;
	public static string PassFailData_lastErrorMessage;
	public static bool PassFailData_bSentOK = true;
	enum PassFailQueryResult
	{
		NotInitialized,
		Error,
		Passed,
		Failed
	};

	/// <summary>
	/// Last known pass state. It becomes Passed when this device sends a pass or the server query
	/// reports course_complete, Failed when the query reports otherwise, and Error when the query
	/// JSON cannot be read.
	/// </summary>
	static PassFailQueryResult serverResult = PassFailQueryResult.NotInitialized;

	public static bool NeedToDoPassFailPanel()
	{
		// True only when every topic is passed locally but the server query said the course is not
		// complete.
		if (ComplianceGame.HasPlayerPassedAllTopics() && serverResult == PassFailQueryResult.Failed)
		{
			return true;
		}
		return false;
	}
   
	public static void PassFailData_SendResult()
	{
		if (DontAccessInternet())
		{
			PassFailData_bSentOK = true;
			return;
		}

		// Both error trackers are reset to 200 before sending, so an earlier error does not show
		// while this request is out. The sent flag stays false until processPassFailResponse sees
		// 200 or 304.
		PassFailData_bSentOK = false;

		UpdateHandler_SentError(200, string.Empty);
		PassFail_SentError(200, string.Empty);
		string urlString = PassFail_URL;
		try
		{
			HTTPRequest request = new HTTPRequest(new Uri(urlString), HTTPMethods.Post, processPassFailResponse);
			if (request != null)
			{
				if (serverRegistrationData != null && public_id != null)
				{
					request.AddField("public_id", public_id);
				}

				request.AddField("score", ScoreEntry_CalculateRealTotalScore().ToString());
				request.AddField("app_duration", ((int)PlayTime_GetTime()).ToString());
				request.AddField("passed", ComplianceGame.HasPlayerPassedAllTopics().ToString());
				// serverResult becomes Passed as soon as a pass is sent, without waiting for the
				// reply.
				if (ComplianceGame.HasPlayerPassedAllTopics())
				{
					serverResult = PassFailQueryResult.Passed;
				}
				request.AddField("ninja", IsNinjaMode().ToString());
				request.Send();
			}
		}
		catch (Exception e)
		{
			// A bad URI or a send failure is recorded as status 300, which IsStatusAnError counts
			// as an error.
			PassFail_SentError(300, e.Message);
		}

	}

	public static void PassFail_SentError(int StatusCode, string errorMessage)
	{
		PassFailData_lastError_StatusCode = StatusCode;
		PassFailData_lastErrorMessage = errorMessage;
	}

	static void processPassFailResponse(HTTPRequest request, HTTPResponse response)
	{
		// The code and message are recorded for every outcome, with -1 and "Unknown error" when
		// there is no response. Only a finished 200 or 304 sets the sent flag. For network failure
		// states the message goes into the UpdateHandler trackers, and only when a response
		// exists.
		try
		{
			SendToServer_ErrorMessage = request.Exception != null ? request.Exception.Message : string.Empty;
			if (response != null)
			{
				SendToServer_ErrorCode = response.StatusCode;
				PassFail_SentError(response.StatusCode, response.Message);

			}
			else
			{
				SendToServer_ErrorCode = -1;
				PassFail_SentError(SendToServer_ErrorCode, "Unknown error");
			}



			switch (request.State)
			{
				// The request finished without any problem.
				case HTTPRequestStates.Finished:

					if ((response != null) && ((response.StatusCode == 200) || (response.StatusCode == 304)))
						{

							PassFailData_bSentOK = true;
							PassFail_SentError(response.StatusCode, response.Message);
							return;
						}
					
					PassFailData_bSentOK = false;
					Debug.LogError("Request Error!\n" + response.DataAsText + "\n Response Code: " + response.StatusCode+" Message:"+response.Message);
					PassFail_SentError(response.StatusCode, response.Message);
					break;
				case HTTPRequestStates.Error:
				case HTTPRequestStates.Aborted:
				case HTTPRequestStates.ConnectionTimedOut:
				case HTTPRequestStates.TimedOut:
					PassFailData_bSentOK = false;
					if (response != null)
					{
						UpdateHandler_SentError(response.StatusCode, request.Exception.Message);
					}

					break;
			}

		}
		catch (Exception e)
		{
			Debug.LogError("processPassFailResponse "+e.Message);
			PassFailData_bSentOK = false;
		}
	}

	public static void PassFail_Reset()
	{
		PassFailData_bSentOK = false;
	}


	public static bool PassFail_SentOK()
	{
		if (DontAccessInternet())
		{
			return true;
		}
		return PassFailData_bSentOK;
	}
	public static bool PassFail_IsError()
	{
		return IsStatusAnError(PassFailData_lastError_StatusCode);
	}

	/// <summary>
	/// Any 2xx and 304 count as success. Everything else is an error, including -1 for no response
	/// and 300 for a send exception. Offline builds report no error.
	/// </summary>
	public static bool IsStatusAnError(int statusCode)
	{
		if (DontAccessInternet())
		{
			return false;
		}
		if ((statusCode >= 200) && (statusCode <= 299))
		{
			return false;
		}
		if (statusCode == 304)
		{
			return false;
		}


		return true;
	}


	public class PassFailQuery
	{
		public bool course_complete;

		public PassFailQuery()
		{

		}
	}

	public static bool PassFail_DecodeQueryPayload(string jsonString)
	{
		// Returns true whatever happens; the outcome is in serverResult. Newtonsoft leaves a
		// missing course_complete at false, which counts as Failed.
		try
        {
			PassFailQuery query = Newtonsoft.Json.JsonConvert.DeserializeObject<PassFailQuery>(jsonString);
			if (query.course_complete) { 
				serverResult = PassFailQueryResult.Passed;
			}
			else
			{
				serverResult = PassFailQueryResult.Failed;
			}
           
        }
		catch (System.Exception e)
        {
			Debug.LogError("PassFail_DecodeQueryPayload "+ e.Message);
			serverResult = PassFailQueryResult.Error;
		}

		return true;
	}
	#endregion
	#region server_register_request

	public static void RequestServerProgressData(OnRequestFinishedDelegate callback)
	{
		// GETs session/public_id with the cache disabled so a fresh copy is read; the reply goes
		// to the caller's callback.
		UV.Url url = playerProgressURL + "/" + public_id;

		Debug.Log(url);

		if (serverRegistrationData == null)
		{
			Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
			return;
		}
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);

		if (request != null)
		{
			request.DisableCache = true;
			request.Send();
		}
	}

	public static void ResetPlayerProgress()
	{
		savedData = new GeneralData_SavedData();
	}

	/// <summary>
	/// Chooses between the server copy of progress and the local one. With no local shuffled
	/// questions, the server copy is taken at once. Otherwise a server copy without a timestamp is
	/// ignored, a local copy without one is replaced, and when both are stamped the later one wins,
	/// with a tie keeping the local copy.
	/// </summary>
	public static void ProcessPlayerProgress(string dataAsText)
    {
		GeneralData_SavedData newSavedData = new GeneralData_SavedData();

		JsonUtility.FromJsonOverwrite(dataAsText, newSavedData);

		if (newSavedData != null)
        {
			if (savedData.shuffledQuestionsData == null)
            {
				savedData = newSavedData;
			}
			else
			{
				if (newSavedData.dateTimeSaved == string.Empty)
				{
					Debug.LogError("Server returned old time format data");
					return;
				}
				if (savedData.dateTimeSaved == string.Empty)
                {
					if (IsWebGLBuild())
					{
						Debug.Log("Using Server saved data for WebGL build");
					}
					else
					{
						Debug.LogWarning("savedData.dateTimeSaved == empty.  First time on device but played before?");
					}
					
					savedData = newSavedData;
				}
				else
				{
					try
                    {
						// Both stamps come from DateTime.Now.ToString("O"), so RoundtripKind
						// parses them back with their offsets. A parse failure lands in the catch
						// and keeps local data.
						DateTime newDataDate = DateTime.ParseExact(newSavedData.dateTimeSaved,
											"O", System.Globalization.CultureInfo.InvariantCulture,
											System.Globalization.DateTimeStyles.RoundtripKind);
						DateTime oldDataDate = DateTime.ParseExact(savedData.dateTimeSaved,
											"O", System.Globalization.CultureInfo.InvariantCulture,
											System.Globalization.DateTimeStyles.RoundtripKind);

						int timeComparison = DateTime.Compare(newDataDate, oldDataDate);

						if (timeComparison > 0)
						{
							Debug.LogError("Using server saveData as server time is "+newSavedData.dateTimeSaved +" and local is "+savedData.dateTimeSaved);
							savedData = newSavedData;
						}
						else
						{
							Debug.LogError("Using local saveData as server time is " + newSavedData.dateTimeSaved + " and local is " + savedData.dateTimeSaved);
						}
					}
					catch (System.Exception e)
                    {
						Debug.LogError("ProcessPlayerProgress Exception :"+e.Message);
					}
				}
			}
		}
	}

	public static void RecalculateEverythingFromScoreValues()
	{
		// The total is pushed from the entries as loaded, before the topic list is synced and the
		// entries regraded. The next topic is then chosen from the regraded data.
		int score = ScoreEntry_GetTotalScores();

		ScoreSystem.ForceScoreAfterLoad(score);

		SetupScoreDataFromTopics();
		ScoreEntry_RecalculateAllValues();
		QuizQuestionsData.CalculateNextTopicIndex();
		ComplianceGame.RecalculateNextTopicID();

		AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite);
    }

    #endregion

	#region Data_Send_Receive
	public static string PlayerProgressToString()
    {

		// The avatar name and current time are stamped before serializing, so this upload beats
		// older copies in ProcessPlayerProgress.
		savedData.avatarSprite = AvatarSprite_global != null ? AvatarSprite_global.name : string.Empty;
		savedData.dateTimeSaved = System.DateTime.Now.ToString("O");
		return JsonUtility.ToJson(savedData);
	}

	public static void SendServerProgressData(OnRequestFinishedDelegate callback)
	{
		// PUTs the whole of savedData as the "session" form field to session/public_id.
		UV.Url playerProgressURL_withArgs = playerProgressURL + "/" + public_id;

        if (serverRegistrationData == null)
        {
            Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
            return;
        }
		HTTPRequest request = new HTTPRequest(new Uri(playerProgressURL_withArgs), HTTPMethods.Put, callback);
		if (request != null)
		{
			request.AddField("session", PlayerProgressToString());
			request.Send();
		}
	}

	
	#endregion Data_Send_Receive

	#region GAME_PLAYTIME
	/// <summary>
	/// Kept in savedData, so play time adds up across sessions. Update adds each frame's deltaTime,
	/// and PassFailData_SendResult sends the total truncated to whole seconds.
	/// </summary>
	static float PlayTime_playtime
	{
		get { return savedData.PlayTime_lastPlaytime; }
		set { savedData.PlayTime_lastPlaytime = value; }
	}

	public static float PlayTime_GetTime() { return PlayTime_playtime;}
	#endregion

	#region SERVER_QUESTIONS_VERSIONING

	[Serializable]
	public class serverVersionInfo
	{
		public int version;
		public string date = string.Empty;
	}

	/// <summary>
	/// Replaced by OnGotQuestionsVersion. Until a reply arrives, the version is 0 and the date is
	/// empty.
	/// </summary>
	static serverVersionInfo ServerQuestionDataVersion = new serverVersionInfo();



	public static void CheckForVersionOfServerQuestions()
	{
		// The request is asynchronous; IsServerQuestionDataNewer reads its result later.
		if (DontAccessInternet()) return;
		if (CantAccessInternet())
		{
			// Leave early if data cannot be accessed
			Debug.LogWarning("CheckForVersionOfServerQuestions - no internet");
			return;
		}

		UV.Url url = questionsURL + "/version/" + public_id;
		

		
		Debug.Log(url);

		HTTPRequest request = new HTTPRequest(new Uri(url),
											BestHTTP.HTTPMethods.Get, OnGotQuestionsVersion);
		// Send the request
		request.Send();
}

	static void OnGotQuestionsVersion(HTTPRequest originalRequest, HTTPResponse response)
	{
		// Only a finished 200 or 304 with a body updates the version, and any other finished code
		// is logged. States other than Finished leave the switch and are logged below it.
		switch (originalRequest.State)
		{
			// The request finished without any problem.
			case HTTPRequestStates.Finished:

				if (response == null)
				{
					Debug.LogError("response == null");
					return;
				}

				if (response.StatusCode == 200 || response.StatusCode == 304)
				{
					if (response.DataAsText != null)
					{
						Debug.Log(response.DataAsText);
						try
						{
							ServerQuestionDataVersion = new serverVersionInfo();
							JsonUtility.FromJsonOverwrite(response.DataAsText, ServerQuestionDataVersion);
							return;
						}
						catch (Exception e)
						{
							Debug.LogError("OnGotQuestionsVersion error " + e.Message);
						}
					}
				}
				else
				{
					Debug.LogWarning("OnGotQuestionsVersion state Code " + response.StatusCode);
				}
				return;
		}
		if (originalRequest != null)
		{
			if (originalRequest.Exception != null)
			{
				Debug.LogError("originalRequest.State="+originalRequest.State+ "Msg :" + originalRequest.Exception.Message);
			}
			else
			{
				Debug.LogError("originalRequest.State=" + originalRequest.State+ " Msg: is null");
			}
		}
		else
		{
			Debug.LogError("originalRequest==null");
		}
	}

	public static bool IsServerQuestionDataNewer()
	{
		// Strictly newer: equal versions give false. Loaded version 4 against server version 5
		// gives true.
		if (GameDataJSON_Data.data == null) return false;
		if (ServerQuestionDataVersion == null) return false;
		if (DontAccessInternet()) return false;

		if (GameDataJSON_Data.data.version < ServerQuestionDataVersion.version)
			return true;
		return false;
	}

	#endregion

	#region SERVER_QUESTION_SENDING

	static void DebugDumpTextFile(string filename, string data)
	{
	}

	public static bool DecodeServerJsonToQuestions(string serverData)
	{
		// The loaded questions are replaced first. When CheckLatestVersion finds the app too old,
		// it shows the update screen and this returns false before the shuffle and scores are
		// rebuilt. Otherwise a new shuffled order is built, the minigame list made, score entries
		// added for new topics, and all entries regraded.
		GameDataJSON_Data.data = new GameDataJSON();

		JsonUtility.FromJsonOverwrite(serverData, GameDataJSON_Data.data);

		if (Instance.CheckLatestVersion()) return false;
		savedData.shuffledQuestionsData = new ShuffledQuestions(GameDataJSON_Data.data);
		GameDataJSON_Data.data.CreateMinigameQuestionsList();
		SetupScoreDataFromTopics();
		ScoreEntry_RecalculateAllValues();
		return true;
	}

	public static bool GetServerQuestionsData(OnRequestFinishedDelegate callback)
	{
		UV.Url url = questionsURL + "/" + public_id;

		if (serverRegistrationData == null)
		{
			Debug.LogError("Oops - GeneralData.srd is null, GetServerQuestionsData skipped");
			return false;
		}


		
		// GameDataJSON_Data.data must already exist here, since its version is sent as a query
		// field.
		url.AddField("version", GameDataJSON_Data.data.version.ToString());
		url.AddField("public_id", public_id);

		
		Debug.Log(url);
		

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, callback);
		if (request != null)
		{
			request.DisableCache = true;

			request.Send();
		}
		return true;
	}

	public static void SendServerQuestionsData(OnRequestFinishedDelegate callback)
	{
		// PUTs the serialized quiz to questions/id/public_id with active set to "false" and the
		// local time as description. DecodeSendServerJsonResponse reads the reply.
		string url = questionsURL + "/" + GameDataJSON_Data.data.id + "/" + public_id;
		Debug.Log(url);

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, callback);
		if (request != null)
		{
			string quizData = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);
			request.AddField("question[id]", GameDataJSON_Data.data.id.ToString());
			request.AddField("question[quiz]", quizData);
			request.AddField("question[active]", "false");
			request.AddField("question[description]", System.DateTime.Now.ToString());
			request.Send();
		}
	}

	public static void DumpQuestionsData()
	{
		string quizdata = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);
		Debug.Log(quizdata);
	}

	public static bool DecodeSendServerJsonResponse(string serverData)
	{
		SendServerDataResponse fromServer = new SendServerDataResponse();

		// fromServer starts with version 0, so a reply without a version field sets the loaded
		// version to 0.
		JsonUtility.FromJsonOverwrite(serverData, fromServer);

		GameDataJSON_Data.data.version = fromServer.version;


	return true;
	}

	public static string GetServerDataVersionString()
	{
		return "V: " + ServerQuestionDataVersion.version + " (" + ServerQuestionDataVersion.date + ")";
	}

	#endregion

	#region SCORE_DATA

	/// <summary>
	/// These forward to savedData, so they always refer to the current savedData's lists.
	/// </summary>
	static List<ScoreEntry> scoresList { get { return savedData.scoresList; } set { savedData.scoresList = value; } }
	static List<ScoreEntry> lastPlayedScoresList { get { return savedData.lastPlayedScoresList; } set { savedData.lastPlayedScoresList = value; } }

	/// <summary>
	/// A round trip through Newtonsoft JSON gives a copy that shares no arrays with the source.
	/// This lets the best entry stay unchanged when the last-played entry is written later.
	/// </summary>
	public static T DeepCopy<T>(T obj)
	{
		string json = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
		return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
	}

	static ScoreEntry FindFirstNotCompleted()
	{
		foreach (ScoreEntry s in scoresList)
		{
			if (!s.HasCompletedTopic())
			{
				return s;
			}
		}
		return null;
	}

	public static bool IsCompleted(uint topicID)
	{
		// With both sales flags set, every topic counts as completed. An ID not in scoresList is
		// logged and counts as not completed.
		if (SalesVersion)
		{
			if (SalesVersionAllTopics)
			{
				return true;
			}
		}
		foreach (ScoreEntry s in scoresList)
		{
			if (s.topicID == topicID)
			{
				return (s.HasCompletedTopic());
			}
		}
		Debug.LogError("topic not found - ID:" + topicID);
		return false;
	}

	public static void AddNewScoreIfDoesNotExist(List<ScoreEntry> list, uint topicID, String topic)
	{
		// Matched by topic ID. An existing entry keeps its results and only takes the new heading.
		// The whole list is then validated, which can remove or reorder entries.
		ScoreEntry t = list.Find(s => s.topicID == topicID);
		if (t == null)
		{
			ScoreEntry newScore = new ScoreEntry();
			newScore.topic = topic;
			newScore.topicID = topicID;
			list.Add(newScore);
		}
		else
		{
			t.topic = topic;
		}
		ValidateScoreList(list);
	}

	public static void ValidateScoreList(List<ScoreEntry> list)
	{
		// Drops entries whose ID isTopicValid rejects, and moves minigame entries to the end of
		// the list. The index does not advance after a removal, because Remove shifts the next
		// entry into the same slot.
		int index = 0;
		while (index < list.Count)
		{
			ScoreEntry entry = list[index];
			if (!isTopicValid(entry.topicID))
			{
				list.Remove(entry);
			}
			else
			{
				if (isMinigameTopic(entry.topicID))
				{
					list.Remove(entry);
					list.Insert(list.Count, entry);
				}
				index++;
			}

		}
	}

	public static void SetupScoreDataFromTopics()
	{
		// Nothing happens before the questions load. After that, each topic, and the minigame when
		// it is playable, gets an entry in both lists so that lookups by ID find it.
		if (!QuizQuestionsData.AreQuestionsLoaded()) return;

		for (int i = 0; i < QuizQuestionsData.GetTopicCount(); i++)
		{
			String topic = QuizQuestionsData.GetCurrentTopicHeading(i);
			uint ID = QuizQuestionsData.GetTopicID(i);
			AddNewScoreIfDoesNotExist(scoresList,ID,topic);
			AddNewScoreIfDoesNotExist(lastPlayedScoresList, ID, topic);
		}
		if (doWePlayTheMinigame())
		{
			uint topicID = GameDataJSON_Data.data.minigame.topicID;
			string topic = Instance.courseDataLoader.courseData.minigameName;
			AddNewScoreIfDoesNotExist(scoresList, topicID, topic);
			AddNewScoreIfDoesNotExist(lastPlayedScoresList, topicID, topic);
		}

	}

	public static bool doWePlayTheMinigame()
	{
		// Ninja mode has no minigame, nor does a course whose data has none or bars the player
		// from it.
		if (IsNinjaMode()) return false;
		if (GameDataJSON_Data.data == null) return false;
		if (GameDataJSON_Data.data.minigame == null) return false;
		if (GameDataJSON_Data.data.minigame.PlayerNotAllowedToPlayMinigame()) return false;
		return true;
	}

	public static void ScoreEntry_ResetValues()
	{
		for (int i = 0; i < scoresList.Count; i++)
		{
			scoresList[i].ResetValues();
		}
		for (int i = 0; i < lastPlayedScoresList.Count; i++)
		{
			lastPlayedScoresList[i].ResetValues();
		}
	}

	public static int GetScoreDataEntryLength()
	{
		return scoresList.Count;
	}

	/// <summary>
	/// The index is a position in scoresList, which can differ from the quiz topic index because
	/// ValidateScoreList moves minigame entries to the end.
	/// </summary>
	public static string GetScoreEntryTopic(int index)
	{
		if (index < scoresList.Count)
		{
			return scoresList[index].topic;
		}
		return "Internal Error";
	}

	public static uint ScoreEntry_GetScoreEntryTopicID(int nTopicIndex)
	{
		if (nTopicIndex < scoresList.Count)
		{
			return scoresList[nTopicIndex].topicID;
		}
		return 0;
	}

	/// <summary>
	/// Returns -1 when out of range. ScoreEntry_GetTotalScores stays inside the list, so it never
	/// adds that -1.
	/// </summary>
	public static int ScoreEntry_GetTotalScore(int nTopicIndex)
	{
		if (nTopicIndex < scoresList.Count)
		{
			return scoresList[nTopicIndex].GetTotalScore();
		}
		return -1;
	}

	public static int ScoreEntry_GetTotalScoreByTopicID(uint topicID)
	{
		// An unknown ID gives a new blank entry whose total is 0.
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			return e.GetTotalScore();
		}
		return 0;
	}

	public static int ScoreEntry_GetTotalScores()
	{
		int nTotal = 0;
		for (int i = 0; i < GetScoreDataEntryLength(); i++)
		{
			nTotal += ScoreEntry_GetTotalScore(i);
		}

		return nTotal;
	}

	public static float ScoreEntry_GetTotalTime(int nTopicIndex)
	{
		if (nTopicIndex < scoresList.Count)
		{
			return scoresList[nTopicIndex].GetTotalTime();
		}
		return -1;
	}

	public static float ScoreEntry_GetTotalTimes()
	{
		float nTotal = 0;
		for (int i = 0; i < GetScoreDataEntryLength(); i++)
		{
			nTotal += ScoreEntry_GetTotalTime(i);
		}

		return nTotal;
	}
	public static float ScoreEntry_GetTime(int nTopicIndex)
	{
		if (nTopicIndex < scoresList.Count)
		{
			return scoresList[nTopicIndex].GetTotalTime();
		}
		return -1;
	}

	public static float ScoreEntry_GetTotalTimeByTopicID(uint topicID)
	{
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			return e.GetTotalTime();
		}
		return 0;
	}

	public static int ScoreEntry_GetTotalTimeByTopicIDinMilliseconds(uint topicID)
	{
		// The cast truncates: 83.4567 s becomes 83456 ms.
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			return (int)(e.GetTotalTime()*1000);
		}
		return 0;
	}

	/// <summary>
	/// Does not return null: an unknown ID gets a new blank entry that is not added to the list, so
	/// writing to it changes nothing stored.
	/// </summary>
	static ScoreEntry GetScoreEntryFromTopicID(uint topicID)
	{

		if (scoresList == null)
		{
			return new ScoreEntry();
		}

		for (int i = 0; i < scoresList.Count; i++)
		{
			if (scoresList[i].topicID == topicID)
			{
				return scoresList[i];
			}

		}

		return new ScoreEntry(topicID);
	}

	/// <summary>
	/// Stores a deep copy, so later rounds written into the last-played entry leave the best one
	/// alone. An ID not in scoresList is ignored.
	/// </summary>
	static void SetScoreEntryForTopicID(uint topicID, ScoreEntry newEntry)
	{
		for (int i = 0; i < scoresList.Count; i++)
		{
			if (scoresList[i].topicID == topicID)
			{
				scoresList[i] = DeepCopy<ScoreEntry>(newEntry);
				return;
			}

		}
	}

	/// <summary>
	/// An unknown ID gets a blank entry that is not stored, so stats written to it through
	/// ScoreEntry_SetStats are dropped.
	/// </summary>
	static ScoreEntry GetLatestScoreEntryFromTopicID(uint topicID)
	{

		if (lastPlayedScoresList == null)
		{
			return new ScoreEntry(topicID);
		}

		for (int i = 0; i < lastPlayedScoresList.Count; i++)
		{
			if (lastPlayedScoresList[i].topicID == topicID)
			{
				return lastPlayedScoresList[i];
			}
		}

		return new ScoreEntry(topicID);
	}

	public static int GetLatestScore_Stars(uint topicID)
	{
		// A topic that has never been graded reports -1 stars, the value set by ResetValues.
		ScoreEntry e = GetLatestScoreEntryFromTopicID(topicID);
		if (e != null)
			return e.numStars;
		return 0;
	}



	public static int GetScoreEntryStars(int index)
	{
		if (index < scoresList.Count)
		{
			return scoresList[index].numStars;
		}
		return 0;
	}

	public static bool ScoreEntry_IsPassed(int index)
	{
		if (index < scoresList.Count)
		{
			return scoresList[index].bTopicPassed;
		}
		return false;
	}

	public static bool ScoreEntry_IsPassed_BytopicID(uint topicID)
	{
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			return e.bTopicPassed;
		}
		return false;
	}

	public static int GetScoreEntryStars_BytopicID(uint topicID)
	{
		try
		{
			ScoreEntry e = GetScoreEntryFromTopicID(topicID);
			if (e != null)
			{
				return e.numStars;
			}
			return 0;
		}
		catch(Exception e)
		{
			Debug.LogError("GetScoreEntryStars_BytopicID - "+e.Message);
        }
		return 0;
	}

	public static string GetExtraTopicDataJSON(uint topicID)
    {
		// Pretty-printed JSON of the best entry; an unknown ID gives a blank entry's JSON.
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);

		return JsonUtility.ToJson(e, true);
    }

	public static bool ScoreEntry_HasStarted(int index)
	{
		if (index < scoresList.Count)
		{
			if (scoresList[index].HasStartedRound())
			{
				return true;
			}
		}
		return false;
	}

	public static int ScoreEntry_CountTopicsPassed()
	{
		int count = 0;
		for (int i = 0; i < scoresList.Count; i++)
		{
			if (ScoreEntry_IsPassed(i))
			{
				count++;
			}
		}
		return count;
	}

	public static int ScoreEntry_CountTopicsCompleted()
	{
		int count = 0;
		for (int i = 0; i < scoresList.Count; i++)
		{
			if (scoresList[i].HasCompletedTopic())
			{
				count++;
			}
		}
		return count;
	}

	public static int ScoreEntry_CountTopics()
	{
		return scoresList.Count;
	}


	public static bool ScoreEntry_HaveAllPlayedPassed()
	{
		// Topics that are not completed are ignored, so when no topic is completed this returns
		// true.
		for (int i = 0; i < scoresList.Count; i++)
		{
			if (scoresList[i].HasCompletedTopic())
			{
				if (!ScoreEntry_IsPassed(i)) return false;
			}
		}
		return true;
	}

	public static void ScoreEntry_RecalculateAllValues()
	{
		// Regrades each best entry: quiz topics through CalculateData with their pass marks, and
		// the minigame by its star rule. When no topic comes back, RecalculateRoundData logs and
		// leaves the entry as it was.
		foreach (ScoreEntry s in scoresList)
		{
			uint topicID = s.topicID;
			if (!isMinigameTopic(topicID))
			{
				QD_Topic topic = QuizQuestionsData.GetTopicFromTopicID(s.topicID);
				s.RecalculateRoundData(topic);
			}
			else
			{

				s.RecalculateMinigameScores();

			}

		}
	}

	public static void ScoreEntry_SetStats_Minigame(uint topicID,int roundScore, int correctAnswers, int wrongAnswers,int timeOutAnswers,float roundTime)
	{
		try
		{
			// Writes into the last-played entry only; the best list changes later in
			// ScoreEntry_UpdateToLastIfBetter.
			ScoreEntry e = GetLatestScoreEntryFromTopicID(topicID);
			if (e != null)
			{

				e.ForceRoundData_Minigame(roundScore, correctAnswers,  wrongAnswers, timeOutAnswers, roundTime);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("ScoreEntry_SetStats_Minigame " + e.Message);
		}
	}

	public static void ScoreEntry_SetStats(QD_Topic topic, QG_Round round, int correctAnswers, int wrongAnswers,int dontKnowAnswers, int timeOutAnswers, int roundScore, float roundTime)
	{
		try
		{
			// The argument order differs between this method and ForceRoundData, and the call
			// reorders them. Only the last-played entry changes here.
			ScoreEntry e = GetLatestScoreEntryFromTopicID(topic.topicID);
			if (e != null)
			{

				e.ForceRoundData(topic, round, roundScore, correctAnswers, wrongAnswers, timeOutAnswers, dontKnowAnswers, roundTime);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("ScoreEntry_SetStats " + e.Message);
		}
	}

	public static void ScoreEntry_WipeLatestRound3Scores(QD_Topic topic)
	{
		try
		{
			ScoreEntry e = GetLatestScoreEntryFromTopicID(topic.topicID);
			if (e == null)
			{
				Debug.LogError("Ls == null");
			}
			// Writing -1 correct answers marks round three as unplayed again before regrading. The
			// topic then counts as complete only if round two had no failures.
			e.ForceRoundData(topic, QG_Round.Three, 0, -1, 0, 0, 0, 0);// Round Three wasn't played, so mark it as not having been played
		}
		catch (Exception e)
		{
			Debug.LogError("Error in ScoreEntry_WipeLatestRound3Scores - " + e.Message);
		}
	}

	public static void ScoreEntry_UpdateToLastIfBetter(uint topicID)
	{
		try
		{
			ScoreEntry last = GetLatestScoreEntryFromTopicID(topicID);
			ScoreEntry best = GetScoreEntryFromTopicID(topicID);

			// Copies the last attempt into best when best is empty (score and time both 0), when
			// the last attempt scores higher, or when it ties with a shorter time. For example,
			// with a best of 120 in 95 s, a last attempt of 120 in 80 s replaces it, while 110 in
			// 60 s does not.
			int currentScore = last.GetTotalScore();
			float currentTime = last.GetTotalTime();

			int bestScore = best.GetTotalScore();
			float bestTime = best.GetTotalTime();

			if ((bestScore == 0) && (bestTime == 0))
			{
				SetScoreEntryForTopicID(topicID, last);
				return;
			}
			if (currentScore > bestScore)
			{
				SetScoreEntryForTopicID(topicID, last);
				return;
			}
			if ((currentScore == bestScore) && (currentTime < bestTime))
			{
				SetScoreEntryForTopicID(topicID, last);
				return;
			}
		}
		catch (Exception e)
		{
			Debug.Log("ScoreEntry_UpdateToLastIfBetter - " + e.Message);
		}
	}

	//Function to fomrat a time in seconds into a formatted string
	public static String FormatSeconds(float elapsed)
	{
		// Works in whole hundredths of a second: 3725.5 s gives 372550, which splits into 1 h, 2
		// min, 5 s and 50 hundredths and prints 01:02:05.50. Under an hour the format is mm:ss.hh.
		int hundredths = (int)(elapsed * 100);
		int hours = hundredths / (100 * 60 * 60);
		int minutes = (hundredths / (100 * 60)) % 60;
		int seconds = (hundredths % (100 * 60)) / 100;
		hundredths %= 100;

		if (hours > 0)
		{
			return String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
								  hours, minutes, seconds, hundredths);

		}

		return String.Format("{0:00}:{1:00}.{2:00}",  minutes, seconds, hundredths);
	}

	public static int ScoreEntry_CalculateRealTotalScore()
	{
		int score = 0;
		for (int i = 0; i < scoresList.Count; i++)
		{
			score += scoresList[i].GetTotalScore();
		}
		return score;
	}

	public static void ScoreEntry_GetCalculatedAdjustedPercentages(uint topicID, out float[] adjustedPercentage)
	{
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			e.GetCalculatedAdjustedPercentages(out adjustedPercentage);
		}
		else
		{
			adjustedPercentage = new float[2];
		}
	}

	public static float ScoreEntry_GetCalculatedAdjustedPercentages(uint topicID)
	{
		float[] adjustedPercentage;
		ScoreEntry e = GetScoreEntryFromTopicID(topicID);
		if (e != null)
		{
			e.GetCalculatedAdjustedPercentages(out adjustedPercentage);
			// The two weighted percentages add up to a 0 to 100 overall mark. With marks 60 and
			// 80, results of 77% and 90% give about 33.0 + 51.4 = 84.4.
			return adjustedPercentage[0] + adjustedPercentage[1];
		}
		return 0;
	}

	public static void ScoreEntry_GetRoundScores(int index, out int[] roundScores)
	{
		if (index < scoresList.Count)
		{
			scoresList[index].GetRoundScores(out roundScores);
		}
		else
		{
			roundScores = new int[3];
		}
	}

	public static void ScoreEntry_GetLastRoundScores(int index, out int[] roundScores)
	{
		if (index < lastPlayedScoresList.Count)
		{
			lastPlayedScoresList[index].GetRoundScores(out roundScores);
		}
		else
		{
			roundScores = new int[3];
		}
	}

	public static int ScoreEntry_GetLastRoundScores(int index)
	{
		if (index < lastPlayedScoresList.Count)
		{
			int[] roundScores;
			lastPlayedScoresList[index].GetRoundScores(out roundScores);
			// Sums all three stored round scores of the last-played entry, whether or not each
			// round was played.
			return roundScores[0] + roundScores[1] + roundScores[2];
		}
		else
		{
			return 0;
		}
	}

	public static void ScoreEntry_GetRoundCorrectAnswers(int topicIndex, out int[] correctAnswers)
	{
		if (topicIndex < scoresList.Count)
		{
			scoresList[topicIndex].GetRoundCorrectAnswers(out correctAnswers);
		}
		else
		{
			correctAnswers = new int[3];
		}
	}

	public static void ScoreEntry_GetRoundAskedQuestions(int topicIndex, out int[] askedQuestions)
	{
		if (topicIndex < scoresList.Count)
		{
			scoresList[topicIndex].GetRoundAskedQuestions(out askedQuestions);
		}
		else
		{
			askedQuestions = new int[3];
		}
	}

	public static void ScoreEntry_GetWrongAndTimeoutAnswersForRound(int topicIndex, out int[] wrongAndTimeout)
	{

		if (topicIndex < scoresList.Count)
		{
			scoresList[topicIndex].GetWrongAndTimeoutAnswersForRounds(out wrongAndTimeout);
		}
		else
		{
			wrongAndTimeout = new int[3];
		}
	}

	public static int ScoreEntry_GetWrongAndTimeoutScore(int topicIndex, int nRound, int scoreForWrong,int scoreForTimeout)
	{
		if (topicIndex < scoresList.Count)
		{
			return scoresList[topicIndex].GetWrongAndTimeoutAnswersForRounds_Scores(nRound, scoreForWrong, scoreForTimeout);
		}

		return -1;
	}

	public static int ScoreEntry_GetDontKnowAnswers(int topicIndex, int nRound)
	{
		if (topicIndex < scoresList.Count)
		{
			return scoresList[topicIndex].GetDontKnowAnswers(nRound);
		}

		return -1;
	}

	/// <summary>
	/// Per-round answer lists for the topic being played, indexed by QG_Round. They are held in
	/// memory only and not saved.
	/// </summary>
	static List<List<QuizQuestionsGame.AnswerResult>> singleTopicStats = new List<List<QuizQuestionsGame.AnswerResult>>();

	public static void ScoreEntry_SetTopicAnswersInfo(List<QuizQuestionsGame.AnswerResult> answersArray, QG_Round round)
	{
		// On first use the list is filled with one null per QG_Round member, so a round that has
		// not been set yet comes back as null from ScoreEntry_GetTopicAnswersInfo.
		int totalRounds = Enum.GetNames(typeof(QG_Round)).Length;
		if (singleTopicStats.Count < totalRounds)
		{
			singleTopicStats = new List<List<QuizQuestionsGame.AnswerResult>>();
			for (int i = 0; i < totalRounds; i++)
			{
				singleTopicStats.Add(null);
			}
		}
		singleTopicStats[(int)round] = answersArray;
	}

	public static List<QuizQuestionsGame.AnswerResult> ScoreEntry_GetTopicAnswersInfo(QG_Round round)
	{
		// Before any round has been set, an empty list comes back instead of null.
		if ((int)round >= singleTopicStats.Count)
		{
			return new List<QuizQuestionsGame.AnswerResult>(5);
		}
		else
			return singleTopicStats[(int)round];
	}

	#endregion

	#region SERVER_DATA_PROCESSING

	public static bool SendToServer_Error = false;
	public static int SendToServer_ErrorCode = 0;
	public static string SendToServer_ErrorMessage = string.Empty;

	public static void SendToServer_Leaderboard(uint topicID, int score, int uTime, bool passed, bool ninja, int numStars, string extraJSONData)
	{
		// Offline builds and an unreachable network mark the entry as tried at once without
		// sending.
		if (SalesVersion || SalesVersion_Login || devVersion_NoInternet)
		{
			UpdateHandler_GotResult(topicID);
			return;
		}
		if (CantAccessInternet())
		{
			// Leave early if data cannot be accessed
			UpdateHandler_GotResult(topicID);
			return;
		}

		// Topic 0 goes to the overall high-score endpoint with totals only. Other IDs go to the
		// topic-score endpoint with topic_id, star count and topic stats. Nothing is sent without
		// public_id.
		var topic_url = topicID == 0 ? HighScore_URL : TopicScore_URL;

		HTTPRequest request = new HTTPRequest(new Uri(topic_url), HTTPMethods.Put, processServerData);
		if ((request != null) && (serverRegistrationData != null) && (public_id != null))
		{
			// The Tag carries the topic ID, so processServerData can find the sentScores entry
			// again.
			request.Tag = topicID;
			request.SetHeader("Content-Type", "application/json; charset=UTF-8");
			request.AddField("public_id", public_id);
			if (topicID != 0)
			{
				request.AddField("topic_id", topicID.ToString());
			}
			
			request.AddField("score", score.ToString());
			request.AddField("app_duration", uTime.ToString());
			request.AddField("passed", passed.ToString());
			request.AddField("ninja", ninja.ToString());
			if (topicID != 0)
			{
				request.AddField("star_count", numStars.ToString());
				request.AddField("topic_stats", extraJSONData);
			}
			request.Send();

		}
	}

	static void ErrorMessage(string error)
	{
		Debug.LogError(error);

	}

	static void processServerData(HTTPRequest request, HTTPResponse response)
	{
		// Every reply first marks its sentScores entry as tried and records the code and message.
		// Only a finished 200 or 201 marks it sent. The codes 401, 403 and 450 are logged as
		// signed out.
		SendToServer_ErrorMessage = request.Exception != null ? request.Exception.Message : string.Empty;
		if (response != null)
		{
			SendToServer_ErrorCode = response.StatusCode;
		}
		else
		{
			SendToServer_ErrorCode = -1;
		}
		if (request.Tag != null)
		{
			UpdateHandler_GotResult((uint)request.Tag);
		}
		
		if (response != null)
		{
			UpdateHandler_SentError(response.StatusCode, response.Message);
		}

		switch (request.State)
		{
			// The request finished without any problem.
			case HTTPRequestStates.Finished:
				Debug.Log("Request Finished Successfully!\n" + response.DataAsText + "\n Response Code: " + response.StatusCode);

				SendToServer_Error = true;
				if ((response.StatusCode == 200) || (response.StatusCode == 201))
				{
					SendToServer_Error = false;
					if (request.Tag != null)
					{
						UpdateHandler_SentOK((uint)request.Tag);
					}
				}
				else
				{
					SendToServer_Error = true;
					if ((response.StatusCode == 401) || (response.StatusCode == 403) || (response.StatusCode == 450))
					{
						ErrorMessage("You appear not to be logged in.  You will be asked to log in again. (Code : " + response.StatusCode + ")");

					}
					else
					{
						ErrorMessage("An error occured. " + response.Message + " (Code : " + response.StatusCode + ")");
					}

				}
				UpdateHandler_SentError(response.StatusCode, response.Message);
				break;
			case HTTPRequestStates.Error:
			case HTTPRequestStates.Aborted:
			case HTTPRequestStates.ConnectionTimedOut:
			case HTTPRequestStates.TimedOut:

				SendToServer_Error = true;
				string exception = string.Empty;
				if ((request != null) && (request.Exception != null))
				{
					if (request.Exception.Message != null)
						exception = exception + "Error Message:<" + request.Exception.Message + ">";
					if (request.Exception.StackTrace != null)
						exception = exception + "Stack Track:<" + request.Exception.StackTrace + ">";
				}
				Debug.LogError("processServerData Request Finished with Error! " + exception + " State:" + request.State.ToString() + " URI:" + request.Uri);
				UpdateHandler_SentError(SendToServer_ErrorCode, SendToServer_ErrorMessage);
				break;
		}

	}
	#endregion

	#region SERVER_REGISTER_REQUEST

	public static void SendLoginRequest(OnRequestFinishedDelegate callback)
	{
		// First registration step: posts the email, course mnemonic and device details. The
		// caller's callback handles the reply.
		HTTPRequest request = new HTTPRequest(new Uri(firstTimeLogon_url), HTTPMethods.Post, callback);
		request.AddField("email", localOnlySavedData.UserEmailAddress);
		request.AddField("course_mnemonic", CourseMnemonic);
		request.AddField("model", SystemInfo.deviceModel);
		request.AddField("type", SystemInfo.deviceType.ToString());
		request.AddField("operating_system", SystemInfo.operatingSystem);
		request.AddField("uid", UniqueID);
		request.AddField("processor_count", SystemInfo.processorCount.ToString());
		request.AddField("processor_frequency", SystemInfo.processorFrequency.ToString());
		request.AddField("processor_name", SystemInfo.processorType);
		request.AddField("systemMemorySize", SystemInfo.systemMemorySize.ToString());
		request.AddField("app_version", Application.version);

		request.Send();
	}

	private class FirstTimeLoginData_CantStart
	{
		public string status;
		public string error = "Error 0xBADC0DE1 occured";
		public double course_starts_in = -1;
	}

	public static bool DecodeLoginRequest(string responseString)
	{
		FirstTimeLoginData data = new FirstTimeLoginData();
		try
        {
			// Stores the licence expiry, licence code and player key. A missing part throws into
			// the catch, which returns false, possibly after the fields before it were already
			// set.
			data = Newtonsoft.Json.JsonConvert.DeserializeObject<FirstTimeLoginData>(responseString);

			serverRegistrationData.licenseExpiryDate = ConvertStringToDateTime(data.licence_expiry);
			serverRegistrationData.licence_code = data.player_registration.licence_code;
			serverRegistrationData.rapid_response_code = string.Empty;
			public_id = data.player_registration.public_id;
			return true;
		}
		catch (System.Exception e)
        {
			Debug.LogError("DecodeLoginRequest " + e.Message);
			return false;
        }
		
	}

	static FirstTimeLoginData_CantStart cantStartCourseData = null;
	static System.DateTime courseStartDate;

	public static System.TimeSpan timeSpanToCourseStart()
	{

		// Before any can't-start reply is decoded, courseStartDate is the default DateTime, so the
		// span is hugely negative.
		return courseStartDate - System.DateTime.Now;
		
	}

	public static double TimeUntilCanStartCourse()
	{
		if (cantStartCourseData!= null)
		{
			return cantStartCourseData.course_starts_in;
		}
		return -1;
	}
	public static bool DecodeLoginRequest_CantStart(string responseString)
    {
		FirstTimeLoginData_CantStart data = new FirstTimeLoginData_CantStart();
		try
		{
			// course_starts_in is read as minutes, so 90 puts the start an hour and a half from
			// now. On failure a default object with -1 is kept, and TimeUntilCanStartCourse then
			// returns -1.
			data = Newtonsoft.Json.JsonConvert.DeserializeObject<FirstTimeLoginData_CantStart>(responseString);

			cantStartCourseData = data;
			courseStartDate = System.DateTime.Now + System.TimeSpan.FromMinutes(cantStartCourseData.course_starts_in);
			return true;
		}
		catch (System.Exception e)
		{
			Debug.LogError("DecodeLoginRequest_CantStart " + e.Message);
			cantStartCourseData = new FirstTimeLoginData_CantStart();
			return false;
		}
	}

	public static void SendPinCode(OnRequestFinishedDelegate callback)
	{

		// Second registration step: PUTs the entered PIN to player_registrations/public_id.
		string url = firstTimeLogon_url + "/" + public_id;

		Debug.Log(url);

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, callback);
		request.AddField("confirmation_code_response", localOnlySavedData.UserEnteredPin);
		request.AddField("public_id", public_id);
		request.Send();
	}

	public static bool DecodePinCodeResponse(string responseText)
	{

		FirstTimeLoginData data = new FirstTimeLoginData();


		// Completes the login: it stores the player key, codes, name and target completion date,
		// then writes registration and local data to PlayerPrefs at once through
		// WriteServerResponseData.
		data = JsonUtility.FromJson<FirstTimeLoginData>(responseText);
		LoggedIn = true;
		serverRegistrationData.licence_code = data.player_registration.licence_code;
		public_id = data.player_registration.public_id;
		serverRegistrationData.rapid_response_code = data.player_registration.rapid_response_code;



		localOnlySavedData.UserName = data.player_name;

		Debug.Log("public_id=" + public_id);
		Debug.Log("UserEmailAddress=" + localOnlySavedData.UserEmailAddress);

		serverRegistrationData.completionDate = ConvertStringToDateTime(data.player_registration.target_completed_at);

		
		WriteServerResponseData();
		return true;
	}

	#endregion

	#region LEADERBOARDS_AND_MINIGAME

	public static void UpdateLeaderboardsAndScore()
	{
		try
		{
			// Saves first and then promotes the last attempt to best. The score and time sent to
			// the leaderboard and the send queue come from the best entry, so a worse attempt
			// reports the existing best.
			WriteAndSavePlayerPrefs("UpdateLeaderboardsAndScore");
			uint topicID = ComplianceGame.GetCurrentTopicID();

			ScoreEntry_UpdateToLastIfBetter(topicID);
			Leaderboards.GetLeaderboardFromTopicID(topicID);
			int score = ScoreEntry_GetTotalScoreByTopicID(topicID);
			float time = ScoreEntry_GetTotalTimeByTopicID(topicID);
			Leaderboards.AddMyScore(topicID, score, time);
			ServerDataSender.Add_Leaderboard(topicID, score, time);
		}
       catch (Exception e)
        {
			Debug.LogError("UpdateLeaderboardsAndScore - " + e.Message);
        }
	}

	public static void SendToServer_MinigameStats(Minigame_AML.MINIGAMESERVERSTATS questionStats, OnRequestFinishedDelegate callback)
	{
		// Queued with ServerDataSender as pretty-printed JSON; the callback argument is not used
		// here.
		string jsonData = JsonUtility.ToJson(questionStats, true);

		ServerDataSender.AddMinigameStats(jsonData);
	}

	#endregion

	#region SEND_TO_SERVER_RESULTS

	[Serializable]
	public class sendData
	{
		public uint uTopicID;
		public bool bSent;
		public bool bRetried;
		public int nScore;
		public int nTime;
		public bool bPassed;
		public bool bNinja;
		public int starCount;
		public string extraJSONData;


		public sendData(uint uTopicID, int nScore, int nTime, bool bPassed, bool bNinja, int starCount,string extraJSONData = null)
		{
			this.uTopicID = uTopicID;
			this.nScore = nScore;
			this.nTime = nTime;
			this.bPassed = bPassed;
			this.bNinja = bNinja;
			this.starCount = starCount;
			this.extraJSONData = extraJSONData;
		}

		public bool IsSentOk()
		{
			return bSent;

		}
	}

	/// <summary>
	/// Keyed by topic ID, so a new result for a topic replaces its pending one. Saved under
	/// "sentScores".
	/// </summary>
	static Dictionary<uint, sendData> sentScores = new Dictionary<uint, sendData>();

	public static void UpdateHandler_WipeRetriedFlag()
	{
		List<sendData> list = new List<sendData>(sentScores.Values);
		foreach (sendData data in list)
		{
			data.bRetried = false;
		}
	}

	public static bool UpdateHandler_HaveAllRetried()
	{
		// True when every entry is sent or has been tried since the last wipe; an empty table
		// gives true.
		List<sendData> list = new List<sendData>(sentScores.Values);
		foreach (sendData data in list)
		{
			if (data.bSent) continue;
			if (data.bRetried) continue;
			return false;
		}
		return true;
	}

	public static void UpdateHandler_GotResult(uint uTopicID)
	{

		// Marks the entry as tried, whatever the outcome; only UpdateHandler_SentOK marks it sent.
		sentScores[uTopicID].bRetried = true;
	}

	public static void UpdateHandler_SendActualData(sendData data)
	{
		// The entry is stored before sending so the callback can find it, with both flags cleared
		// so it counts as pending until a reply comes.
		sentScores[data.uTopicID] = data;
		sentScores[data.uTopicID].bSent = false;
		sentScores[data.uTopicID].bRetried = false;
		SendToServer_Leaderboard(sentScores[data.uTopicID].uTopicID, sentScores[data.uTopicID].nScore, sentScores[data.uTopicID].nTime, sentScores[data.uTopicID].bPassed, sentScores[data.uTopicID].bNinja, sentScores[data.uTopicID].starCount, sentScores[data.uTopicID].extraJSONData);
	}

	public static void UpdateHandler_SentOK(uint uTopicID)
	{
		sentScores[uTopicID].bSent = true;
		sentScores[uTopicID].bRetried = true;
	}

	public static int lastErrorCode = 200;

	public static void UpdateHandler_SentError(int errorCode, string errorMessage)
	{
		lastErrorCode = errorCode;
		lastErrorMessage = errorMessage;
	}

	public static string lastErrorMessage;

	public static void UpdateHandler_Save()
	{
		playerPrefsLoadSave.Save<Dictionary<uint, sendData>>("sentScores", sentScores);

	}

	public static void Delete_UpdateHandler_Save()
	{
		playerPrefsLoadSave.DeleteKey("sentScores");
	}
	public static void UpdateHandler_Load()
	{

		sentScores = playerPrefsLoadSave.Load<Dictionary<uint, sendData>>("sentScores");
		if (sentScores == null)
		{
			sentScores = new Dictionary<uint, sendData>();
		}

	}

	public static bool UpdateHandler_IsThereUnsentData()
	{
		if (DontAccessInternet()) return false;
		foreach (KeyValuePair<uint, sendData> entry in sentScores)
		{
			if (entry.Value.IsSentOk()) continue;
			return true;
		}
		return false;
	}

	public static void UpdateHandler_SendUnsentData()
	{
		// Resets the error tracker, then collects the unsent entries before sending them.
		// UpdateHandler_SendActualData writes into sentScores, and changing the dictionary during
		// its own foreach would throw.
		UpdateHandler_SentError(200, string.Empty);
		List<sendData> actualData = new List<sendData>();
		foreach (KeyValuePair<uint, sendData> entry in sentScores)
		{
			if (entry.Value.IsSentOk()) continue;
			actualData.Add(entry.Value);
		}

		foreach (sendData data in actualData)
		{
			UpdateHandler_SendActualData(data);
		}

	}

	public static bool UpdateHandler_IsError()
	{
		return IsStatusAnError(lastErrorCode);
	}


	#endregion

	#region DEVICE_DEBUG_DATA

	public static string UniqueID
	{
		get
		{

			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	static int versionNumber
	{
		get
		{
			// Needs Instance and its course data loader; LoadPersistentGameData reads this from
			// Awake after Instance is set.
			return Instance.courseDataLoader.courseData.internalVersionNumber;
		}
	}

	public static string CourseMnemonic
	{
		get
		{
			return Instance.courseDataLoader.courseData.CourseMnemonic;
		}
	}

	public static string DemoVideoMnemonic //Because our Demo Videos are called AML, not AMLL
	{
		get
		{
			if (CourseMnemonic == "amll") return "aml";
			return CourseMnemonic;
		}
	}


	#region SINGLETON_ACCESSORS

	public static GameMode gameMode
	{
		get { return savedData.gameMode; }
		set { savedData.gameMode = value; }
	}

	public static GeneralData Instance { get; private set; }

	#endregion
	#endregion

	// Start is called before the first frame update
	void Start()
    {
		// Runs after every Awake, so the self test sees the finished scene wiring.
		PerformSelfTest();
    }

    // Update is called once per frame
    void Update()
    {
		// Play time grows every frame, even while the game is paused in a menu. Escape toggles the
		// quit dialog.
		PlayTime_playtime += Time.deltaTime;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (quitDialog)
			{
				quitDialog.SetActive(!quitDialog.gameObject.activeSelf);
			}
		}
	}




	void Awake()
	{
		// A second copy destroys itself at once, so the static data is loaded only by the first
		// instance.
		if (Instance != null)
		{
			// old instance - remove it!
			DestroyImmediate(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);


		if (SalesVersion == true)
			PlayerPrefs.DeleteAll();

		// Loads the player details and debug settings. savedData is not loaded here, so the total
		// pushed next comes from whatever savedData currently holds.
		LoadPersistentGameData();

		int totalScore = ScoreEntry_CalculateRealTotalScore();
		ScoreSystem.ForceScoreAfterLoad(totalScore);


		// Seeds Unity's random generator from the clock, truncated to int, so each launch gets a
		// different sequence.
		UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

		// FindObjectsOfTypeAll also returns inactive objects, so a hidden minigame intro tagged
		// "panel" is still found.
		MinigameIntro[] myItems = Resources.FindObjectsOfTypeAll<MinigameIntro>();
		foreach (MinigameIntro item in myItems)
		{
			if (item.gameObject.tag == "panel")
			{
				panelMinigame = item.gameObject;
				break;
			}
		}
	}

	#region UI

	private static void Delete_Save_SavedData()
	{
		playerPrefsLoadSave.DeleteKey("GeneralData_SavedData");
	}
	private static void WriteDebuggingPersistentGameData()
	{
		playerPrefsLoadSave.Save<DebugInfo>(key_DebugSettings, debugInfo);
	}


	private static void Delete_DebuggingPersistentGameData()
	{
		playerPrefsLoadSave.DeleteKey(key_DebugSettings);
	}

	private static void GetDebuggingPersistentGameData()
	{
		// Debug settings are read only when the debug button is enabled; otherwise, or when
		// nothing is stored, defaults are used.
		if (ShowDebugButton)
		{
			debugInfo = playerPrefsLoadSave.Load<DebugInfo>(key_DebugSettings);
		}
		if (debugInfo == null)
		{
			debugInfo = new DebugInfo();
		}
	}


	public static void Save_SavedData()
	{
		// Stamped exactly like PlayerProgressToString, so local and uploaded copies compare by the
		// same clock in ProcessPlayerProgress.
		savedData.avatarSprite = AvatarSprite_global != null ? AvatarSprite_global.name : string.Empty;
		savedData.dateTimeSaved = DateTime.Now.ToString("O");
		playerPrefsLoadSave.Save<GeneralData_SavedData>("GeneralData_SavedData", savedData);
	}

	public static void Load_SavedData()
	{


		// WebGL starts from a blank object. Its empty dateTimeSaved then lets
		// ProcessPlayerProgress take the server copy. The send queue is loaded in both cases.
		if (IsWebGLBuild())
		{
			savedData = new GeneralData_SavedData();
		}
		else
		{
			savedData = playerPrefsLoadSave.Load<GeneralData_SavedData>("GeneralData_SavedData");
			if (savedData == null)
			{
				savedData = new GeneralData_SavedData();
			}
			AvatarSprite_global = AvatarNameMapping.Instance.FindSpriteFromName(GeneralData.savedData.avatarSprite);
		}

		ServerDataSender.Load();

	}

	public static void Delete_SavePersistentGameData()
	{
		// Removes progress, queues, question data, leaderboards, minigame and debug keys. The
		// public_id, ServerRegistrationData and localOnlySavedData keys stay, so the player
		// remains registered.
		Delete_Save_SavedData();

		ServerDataSender.Delete_Save();

		playerPrefsLoadSave.DeleteKey("shuffledQuestionsData");


		QuizQuestionsData.Delete_SaveData();

		Leaderboards.Delete_Save();
		if ((GameDataJSON_Data.data != null) && (GameDataJSON_Data.data.minigame != null))
        {
			GameDataJSON_Data.data.minigame.Delete_Save();
		}
		Delete_DebuggingPersistentGameData();
		Delete_UpdateHandler_Save();
	}

	static void SavePersistentGameData()
	{
		// Debug settings are written first. Offline builds stop there, so their progress is never
		// written to PlayerPrefs.
		WriteDebuggingPersistentGameData();
		if (GeneralData.DontAccessInternet())
		{
			return;
		}
		GeneralData.Save_SavedData();
		ServerDataSender.Save();
		playerPrefsLoadSave.Save<ShuffledQuestions>("shuffledQuestionsData", savedData.shuffledQuestionsData);
		QuizQuestionsData.SaveData();

		WriteServerResponseData();
		// Failures while saving the leaderboards, minigame data and send queue are logged, so
		// an error here does not stop the save that follows.
		try
		{
			Leaderboards.Save();
			if ((GameDataJSON_Data.data != null) && (GameDataJSON_Data.data.minigame != null))
			{
				GameDataJSON_Data.data.minigame.Save();
			}
			UpdateHandler_Save();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public static void LoadShuffledQuestionData()
	{
		savedData.shuffledQuestionsData = playerPrefsLoadSave.Load<ShuffledQuestions>("shuffledQuestionsData");
	}

	public static void ValidateShuffledQuestionData()
	{
		try
		{
			// Rebuilds the shuffled order when none is loaded or it no longer matches the current
			// question data.
			if ((savedData.shuffledQuestionsData == null) || (!savedData.shuffledQuestionsData.ValidateDataStructure(GameDataJSON_Data.data)))
			{
				savedData.shuffledQuestionsData = new ShuffledQuestions(GameDataJSON_Data.data);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
        }
	}
	static void LoadPersistentGameData()
	{
		GetPlayerDetailsForThisDevice();

		// When the stored version differs from the course data's version, all PlayerPrefs are
		// cleared and the details read again, which then come back blank or defaulted.
		if (versionNumber != localOnlySavedData.versionNumber)
		{
			PlayerPrefs.DeleteAll();
			GetPlayerDetailsForThisDevice();
		}

		GetDebuggingPersistentGameData();
	}

	private static void WriteServerResponseData()
	{
		// Writes the player key, registration data and local login data together, so they stay
		// consistent with each other.
		PlayerPrefs.SetString("public_id", public_id);
		playerPrefsLoadSave.Save<ServerRegistrationData>("ServerRegistrationData", serverRegistrationData);
		SaveLocalOnlyData();
	}

	public static void ReadServerResponseData()
	{
		serverRegistrationData = playerPrefsLoadSave.Load<ServerRegistrationData>("ServerRegistrationData");
		if (serverRegistrationData == null)
		{
			serverRegistrationData = new ServerRegistrationData();
		}
	}
	public static void SaveLocalOnlyData()
	{
		playerPrefsLoadSave.Save<GeneralData_NotSavedData>("localOnlySavedData", localOnlySavedData);

	}

	public static void LoadLocalOnlyData()
	{
		localOnlySavedData.versionNumber = versionNumber;
		// When nothing is stored under "localOnlySavedData", each field is rebuilt from older
		// separate PlayerPrefs keys.
		localOnlySavedData = playerPrefsLoadSave.Load<GeneralData_NotSavedData>("localOnlySavedData");
		if (localOnlySavedData == null)
		{
			localOnlySavedData = new GeneralData_NotSavedData();
			// Get old data
			localOnlySavedData.UserEnteredPin = PlayerPrefsX.GetString("UserEnteredPin", null);
			localOnlySavedData.keepLoggedIn = PlayerPrefsX.GetBool("KeepLoggedIn");
			localOnlySavedData.UserName = PlayerPrefs.GetString("UserName", string.Empty);
			localOnlySavedData.UserEmailAddress = PlayerPrefs.GetString("UserEmailAddress", string.Empty);
			localOnlySavedData.LoggedIn = PlayerPrefsX.GetBool("LoggedIn");
			localOnlySavedData.versionNumber = PlayerPrefs.GetInt("versionNumber", versionNumber);

		}
	}



	public static void GetPlayerDetailsForThisDevice()
	{
		// PlayerPrefs returns an empty string for a missing key, which the check below treats as
		// logged out.
		public_id = PlayerPrefs.GetString("public_id");
		LoadLocalOnlyData();

		// Anything that is not desktop keeps the player logged in.
		if (!isDesktop())
		{
			localOnlySavedData.keepLoggedIn = true;
		}

		if (localOnlySavedData.keepLoggedIn == false)
		{
			LoggedIn = false;
		}
		if (public_id == string.Empty)
		{
			LoggedIn = false;
		}
	}



	public static bool LoggedIn { get { return localOnlySavedData.LoggedIn; } set { localOnlySavedData.LoggedIn = value; } }

	#endregion

	#region QUIT




	public void QuitQuit()
	{
		// Saves everything before quitting.
		WriteAndSavePlayerPrefs("QuitQuit");
		Quit();
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void QuitContinue()
	{
		quitDialog.SetActive(!quitDialog.gameObject.activeSelf);
	}

	//Debug

	public bool CheckLatestVersion()
	{

		// Offline builds skip the check. Otherwise the major and then the minor parts are
		// compared, and true (with the update screen shown) means the app is older than required.
		// For example, required 2.3 against app 2.1 gives true, and 3.0 against 2.9 gives true.
		// When the two strings have different part counts, such as 2.3 and 2.3.1, nothing is
		// compared and the result is false. Patch numbers are never compared.
		if (!SalesVersion && !devVersion_NoInternet)
		{
			char[] delimiters = new char[] { '.' };
			string[] requiredVersion = GameDataJSON_Data.data.min_app_version.Split(delimiters);
			string[] appVersion = Instance.courseDataLoader.min_app_version.Split(delimiters);

			if (requiredVersion.Length == appVersion.Length)
			{
				int requiredMajor = int.Parse(requiredVersion[0]);
				int appMajor = int.Parse(appVersion[0]);
				if (requiredMajor > appMajor)
				{
					Instance.updateVersion.SetActive(true);
					return true;
				}
				else if (requiredMajor == appMajor)
				{
					int requiredMinor = int.Parse(requiredVersion[1]);
					int appMinor = int.Parse(appVersion[1]);
					if (requiredMinor > appMinor)
					{
						Instance.updateVersion.SetActive(true);
						return true;
					}
				}
			}
		}
		return false;
	}

	public void GetLatestVersion()
	{
		// Opens the app's store page for courseDataLoader.appPage, then quits.
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + courseDataLoader.appPage);
		Quit();
	}

	#endregion

	#region TIMEZONE

	public static DateTime ConvertStringToDateTime(string date)
	{
		if (date != null)
		{
			// Only the date before 'T' is kept and parsed as yyyy-MM-dd. A null or unparseable
			// string gives 180 days from now.
			string[] dateString = date.Split('T');
			DateTime resultDateTime;
			if (System.DateTime.TryParseExact(dateString[0], "yyyy-MM-dd",CultureInfo.CurrentCulture, DateTimeStyles.None, out resultDateTime))
			{
				return resultDateTime;
			}
		}
		return System.DateTime.Now + System.TimeSpan.FromDays(180);
	}
	#endregion

	#region SAVE_DATA_ON_QUIT
	public static void WriteAndSavePlayerPrefs(string from)
	{
		// Saving progress and flushing PlayerPrefs are separate steps that each catch their own
		// exceptions.
		Debug.Log("SavePersistentGameData " + from);
		// Each step is wrapped separately, so PlayerPrefs.Save still runs if building the data
		// throws; a failure is logged.
		try
		{
			SavePersistentGameData();
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}

		try
		{
			PlayerPrefs.Save();
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Saves when the app goes to the background, not when it returns.
		if (pauseStatus == true)
		{
			WriteAndSavePlayerPrefs("OnApplicationPause");
		}
	}

	void OnDestroy()
	{
		// Saves before any wipe. When bResetProgress is set, PlayerPrefs and every file and folder
		// under persistentDataPath are deleted. Each deletion has its own try, so one failure does
		// not stop the rest.
		WriteAndSavePlayerPrefs("OnDestroy");
		TopicVideoManagerMP4.Instance.SaveVideoData();

		if (bResetProgress==true)
        {
			PlayerPrefs.DeleteAll();
			List<string> filePaths = new List<string>();
			filePaths.AddRange(System.IO.Directory.GetFiles(Application.persistentDataPath));
			foreach (string file in filePaths)
			{
				try
				{
					System.IO.File.Delete(file);
				}
				catch(System.Exception e)
                {
					Debug.LogError("Exception deleting file " + file + " - " + e.Message);
                }
			}
			string[] directories = System.IO.Directory.GetDirectories(Application.persistentDataPath);
			foreach (string dir in directories)
			{
				try
				{
					System.IO.Directory.Delete(dir, true);
				}
				catch (System.Exception e)
				{
					Debug.LogError("Exception deleting directory " + dir + " - " + e.Message);
				}
			}
		}
	}
	#endregion
	#region CANVAS
	public GameObject quitDialog;
	public GameObject logoutDialog;


	public void Logout_OnClick()
	{
		// Opens the logout dialog only when it exists and is closed.
		if ((logoutDialog) && (!logoutDialog.activeSelf))
		{
			logoutDialog.SetActive(true);
		}
	}

	#endregion

	public static void WebGL_FixFont(ref Text uiTextItem, ref bool firstTime)
	{
		// The font's cached glyph info is cleared only on the first call for each item, tracked by
		// the caller's firstTime flag. Every call then asks the font to render the current text's
		// characters.
		if (firstTime)
		{
			firstTime = false;
			uiTextItem.font.characterInfo = null;
		}
		// Fix for blank WebGL string
		uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);

	}
	public static void WebGL_FixFont_InOnEnable(ref Text uiTextItem)
	{
		// Clears the cached glyph info on every call, then requests the text's characters.
		uiTextItem.font.characterInfo = null;
		// Fix for blank WebGL string
		uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);

	}
	public static void WebGL_FixFont2(ref Text uiTextItem)
	{
		// Fix for blank WebGL string
		uiTextItem.font.RequestCharactersInTexture(uiTextItem.text, uiTextItem.fontSize, uiTextItem.fontStyle);

	}
}
