/*
 * Tracks the current quiz topic, round and question, reading topic data from
 * GameDataJSON_Data.data.quiz, and maps on-screen answer slots to a question's correct and wrong
 * answers through shared index tables. The topic index and remembered topic live in savedData, and
 * the order of question groups per topic and round comes from savedData.shuffledQuestionsData. The
 * alternative shown from each group is drawn at random. Round index 2 draws no questions from
 * topic data; it replays a list built at runtime with AddRound3Question. Most state is static,
 * while one persistent instance supplies the instance methods and the coroutine host. Answer slot
 * order only varies after ShuffleIndexMashup has shuffled the tables that GetAnswerText and
 * isCorrectAnswer read.
 */
using UnityEngine;
using Newtonsoft.Json;

using System.Collections;
using System.Collections.Generic;     //-- Allows me to use Lists.

using System;
using Random = UnityEngine.Random;
using static GeneralData;

public class QuizQuestionsData : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake; static code such as ReshuffleIndexSoSomeAnswersAtBottom and
    /// GetLeaderboardsForTopics reaches instance members through it.
    /// </summary>
    public static QuizQuestionsData Instance { get; private set; }
    /// <summary>
    /// Matched exactly against the lower-cased answer text, so text with extra punctuation or
    /// spacing such as "All of the above." does not match.
    /// </summary>
    private List<string> alloftheabovePhrases = new List<string> { "all of the above", "none of the above", "all of these" };

    private void Awake()
    {
        // Any later copy destroys its own game object and returns before touching Instance, so the
        // first copy stays registered.
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// These wrap savedData so topic position is kept there; rememberedTopic uses -1 for "none", as
    /// SaveData checks.
    /// </summary>
    static int rememberedTopic { get { return savedData.rememberedTopic; } set { savedData.rememberedTopic = value; } }
    static int topicIndex { get { return savedData.topicIndex; } set { savedData.topicIndex = value; } }

    /// <summary>
    /// Zero-based: 0 and 1 index topic.round, and 2 selects the runtime-built list; it starts at
    /// -1, which the question getters treat as 0.
    /// </summary>
    static int nRound = -1;
    /// <summary>
    /// Which alternative inside the current question group is shown; drawn at random by
    /// SetupQuestionGroupIndex, or stepped one by one in AllQuestionsPlusAlternatives mode.
    /// </summary>
    static int indexIntoQuizQuestionGroup = 0;
    public static bool bIsLoading = false;

    /// <summary>
    /// Returns false before any lookup when nothing is loaded, so IDs can be tested before data
    /// arrives.
    /// </summary>
    public static bool isTopicValid(uint topicID)
    {
        if (AreQuestionsLoaded() == false)
        {
            return false;
        }
        return GameDataJSON_Data.data.quiz.IsTopicValid(topicID);
    }

    public static bool AreQuestionsLoaded()
    {
        if (GameDataJSON_Data.data.quiz == null)
        {
            return false;
        }
        if (GameDataJSON_Data.data.quiz.topic.Count == 0)
        {
            return false;
        }
        return true;
    }

    public static int GetCurrentRound()
    {
        return nRound;
    }

    /// <summary>
    /// Each call reorders required questions for the current topic and draws a new alternative, so
    /// calling it again with the same round still resets the pick.
    /// </summary>
    public static void SetRound(int round)
    {
        nRound = round;
        SetupQuestionsFromTopic();
    }

    /// <summary>
    /// Cap of 3 in either sales build and 5 otherwise; GetQuestionsPerRound applies it only when
    /// the debug question mode is Off.
    /// </summary>
    static int maxQuestionsPerRound
    {
        get
        {
            return GeneralData.SalesVersion || GeneralData.SalesVersion_Login ? 3 : 5;
        }
    }
    public static int GetTopicCount()
    {
        if (GameDataJSON_Data.data.quiz != null)
        {
            return GameDataJSON_Data.data.quiz.topic.Count;
        }
        return 0;
    }

    public void SetupCurrentQuestion()
    {
        SetupQuestionGroupIndex();
    }

    /// <summary>
    /// With 4 topics, index 3 wraps to 0. SetupTopic then sets the index to the first uncompleted
    /// topic, so the stepped value only survives when every topic is completed.
    /// </summary>
    public static void AdvanceTopic()
    {
        topicIndex++;

        if (topicIndex >= GetTopicCount())
        {
            topicIndex = 0;
        }

        SetupTopic();
    }

    /// <summary>
    /// The index is chosen first so that RecalculateNextTopicID and SetRound(0) both work on the
    /// new topic.
    /// </summary>
    public static void SetupTopic()
    {
        CalculateNextTopicIndex();

        ComplianceGame.RecalculateNextTopicID();
        SetRound(0);
    }

    /// <summary>
    /// True at the last index and beyond; with no topics the limit is -1, so even index 0 counts as
    /// last.
    /// </summary>
    public bool IsLastTopic()
    {
        if (topicIndex >= GetTopicCount() - 1)
        {
            return true;
        }
        return false;
    }

    public static int GetTopicIndex()
    {
        return topicIndex;
    }

    /// <summary>
    /// Out-of-range values are ignored and the topic stays as it was.
    /// </summary>
    public static void SetTopicIndex(int nIndex)
    {
        if (nIndex >= 0 && nIndex < GetTopicCount())
        {
            topicIndex = nIndex;
        }
    }

    /// <summary>
    /// The first topic with a matching ID wins; if none matches, topicIndex is left unchanged and a
    /// failed assertion is logged.
    /// </summary>
    public static void SetTopicByID(uint topicID)
    {
        for (int a = 0; a < GetTopicCount(); a++)
        {
            if (GameDataJSON_Data.data.quiz.topic[a].topicID == topicID)
            {
                topicIndex = a;
                return;
            }
        }
        Debug.Assert(false);
    }

    //-- Save the current topic index
    public static void SaveData()
    {
        if (rememberedTopic != -1)
        {
            playerPrefsLoadSave.SetInt("topicIndex", rememberedTopic);
        }
        else
        {
            playerPrefsLoadSave.SetInt("topicIndex", topicIndex);
        }
    }

    public static void Delete_SaveData()
    {
        playerPrefsLoadSave.DeleteKey("topicIndex");
    }

    public static void LoadData()
    {
    }

    //-------------------------------------------------------------
    public static void CalculateNextTopicIndex()
    {
        for (int a = 0; a < GetTopicCount(); a++)
        {
            if (IsCompleted(GameDataJSON_Data.data.quiz.topic[a].topicID) == false)
            {
                topicIndex = a;
                break;
            }
        }
    }
    //-------------------------------------------------------------
    public static int GetNextTopicIndex()
    {
        for (int a = 0; a < GetTopicCount(); a++)
        {
            if (IsCompleted(GameDataJSON_Data.data.quiz.topic[a].topicID) == false)
            {
                return a;
            }
        }
        return -1;
    }
    //-------------------------------------------------------------
    public static UInt32 GetNextTopicID()
    {
        int index = GetNextTopicIndex();
        if (index != -1)
        {
            return GameDataJSON_Data.data.quiz.topic[index].topicID;
        }
        return UInt32.MaxValue;
    }

    /// <summary>
    /// Round 2 reads the runtime list counter; the other rounds read the saved position for this
    /// topic and round, so progress lives in savedData.
    /// </summary>
    public static int GetQuestionGroupIndex()
    {
        if (nRound == 2)
        {
            return nRound3CurrentQuestion;
        }

        return savedData.shuffledQuestionsData.GetCurrentQuestionIndex(topicIndex, nRound);
    }

    /// <summary>
    /// No bounds check: this throws if topicIndex is out of range or no topics are loaded.
    /// </summary>
    public static QD_Topic GetCurrentTopic()
    {
        return GameDataJSON_Data.data.quiz.topic[topicIndex];
    }

    public static QD_Topic GetTopicFromTopicID(UInt32 topicID)
    {
        for (int a = 0; a < GetTopicCount(); a++)
        {
            if (GameDataJSON_Data.data.quiz.topic[a].topicID == topicID)
            {
                return GameDataJSON_Data.data.quiz.topic[a];
            }
        }
        return null;
    }

    public static int GetTopicIndexFromTopicID(UInt32 topicID)
    {
        for (int a = 0; a < GetTopicCount(); a++)
        {
            if (GameDataJSON_Data.data.quiz.topic[a].topicID == topicID)
            {
                return a;
            }
        }
        return -1;
    }

    //-------------------------------------------------------------
    //-- Get the Heading for the current topic
    public static string GetCurrentTopicHeading()
    {
        return GameDataJSON_Data.data.quiz.topic[topicIndex].heading;
    }

    /// <summary>
    /// An index past the end returns placeholder text holding the topic count instead of throwing;
    /// a negative index still throws.
    /// </summary>
    public static string GetCurrentTopicHeading(int nIndex)
    {
        if (nIndex >= GetTopicCount())
        {
            return "<Data Error 7 (" + GetTopicCount() + ")>";
        }
        return GameDataJSON_Data.data.quiz.topic[nIndex].heading;
    }

    /// <summary>
    /// An out-of-range index returns 0 instead of throwing.
    /// </summary>
    public static UInt32 GetCurrentTopicID()
    {
        if (topicIndex >= GameDataJSON_Data.data.quiz.topic.Count)
        {
            return 0;
        }
        return GameDataJSON_Data.data.quiz.topic[topicIndex].topicID;
    }

    public static UInt32 GetTopicID(int nIndex)
    {
        return GameDataJSON_Data.data.quiz.topic[nIndex].topicID;
    }

    //-------------------------------------------------------------
    static public int GetQuestionsPerRound(int roundNumber)
    {
        int count = GetCurrentTopicQuestionCountForRound(roundNumber);
        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.Off)
        {
            if (count > maxQuestionsPerRound)
            {
                count = maxQuestionsPerRound;
            }
        }
        return count;
    }

    static public int GetQuestionsPerRound()
    {
        return GetQuestionsPerRound(GetCurrentRound());
    }

    //-------------------------------------------------------------
    public int GetCurrentTopicQuestionCount()
    {
        return GetCurrentTopicQuestionCountForRound(GetCurrentRound());
    }

    /// <summary>
    /// Round 2 counts the runtime list whatever the mode. The all-alternatives count needs
    /// allowDebug, but the OneQuestion check does not test allowDebug, so that mode gives 1 either
    /// way.
    /// </summary>
    public static int GetCurrentTopicQuestionCountForRound(int roundNumber, bool allowDebug = true)
    {
        if (roundNumber == 2)
        {
            return GetNumberofRound3Questions();
        }
        Round r = QuizQuestionsData.GetCurrentTopic().round[roundNumber];

        if (allowDebug && GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
        {
            return r.CountQuestionsIncludingAlts();
        }
        else if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.OneQuestion)
        {
            return 1;
        }
        return r.questionGroup.Count;
    }

    private static int CountTopicQuestionsIncludingAlts()
    {
        int nCount = 0;
        Round r = QuizQuestionsData.GetCurrentTopic().round[GetCurrentRound()];

        foreach (QuestionGroup qg in r.questionGroup)
        {
            nCount += qg.question.Count;
        }

        return nCount;
    }

    //-------------------------------------------------------------
    public int GetCurrentQuestionIDAndIndex(out int index)
    {
        int round = GetCurrentRound();

        if (round == 2)     //-- Oops shuffled thing doesnt work.
        {
            index = -1;
            return -1;
        }

        if (round < 0)
        {
            round = 0;
        }
        QD_Topic qt = GetCurrentTopic();
        Round r = qt.round[round];
        int nIndex = GetQuestionGroupIndex();
        QuestionGroup qg = r.questionGroup[nIndex];

        index = QuizQuestionsData.indexIntoQuizQuestionGroup;
        return (int)qg.questionID;
    }

    /// <summary>
    /// Returns null for round 2, since that round has no group in topic data.
    /// </summary>
    public QuestionGroup GetCurrentQuestionGroup()
    {
        int round = QuizQuestionsData.GetCurrentRound();

        if (round == 2)     //-- Oops shuffled thing doesnt work.
        {
            return null;
        }

        if (round < 0)
        {
            round = 0;
        }
        QD_Topic qt = QuizQuestionsData.GetCurrentTopic();
        Round r = qt.round[round];
        int nIndex = QuizQuestionsData.GetQuestionGroupIndex();
        QuestionGroup qg = r.questionGroup[nIndex];
        // Logs an out-of-range alternative index with the count, then resets it to 0 so the group
        // can still be used.
        if (QuizQuestionsData.indexIntoQuizQuestionGroup >= qg.question.Count)
        {
            Debug.LogError("indexIntoQuizQuestionGroup=" + QuizQuestionsData.indexIntoQuizQuestionGroup + " qg.question.Count = " + qg.question.Count);
            QuizQuestionsData.indexIntoQuizQuestionGroup = 0;
        }
        return qg;
    }

    /// <summary>
    /// An out-of-range alternative index is reset to 0 here without logging, unlike
    /// GetCurrentQuestionGroup.
    /// </summary>
    public QD_Question GetCurrentQuestion()
    {
        int round = QuizQuestionsData.GetCurrentRound();
        int nIndex = QuizQuestionsData.GetQuestionGroupIndex();

        if (round == 2)     //-- Oops shuffled thing doesnt work.
        {
            return GetCurrentRound3Question();
        }

        if (round < 0)
        {
            round = 0;
        }
        QD_Topic topic = QuizQuestionsData.GetCurrentTopic();
        Round r = topic.round[round];
        QuestionGroup qg = r.questionGroup[nIndex];
        if (QuizQuestionsData.indexIntoQuizQuestionGroup >= qg.question.Count)
        {
            QuizQuestionsData.indexIntoQuizQuestionGroup = 0;
        }
        return qg.question[QuizQuestionsData.indexIntoQuizQuestionGroup];
    }

    public uint GetQuestionUniqueID()
    {
        return GetCurrentQuestion().uniqueID;
    }

    /// <summary>
    /// Always the first alternative of the first group in round index 1; GetCurrentRound3Question
    /// uses it to fill an empty round 3 list.
    /// </summary>
    public QD_Question DEBUG_GetRound2Question()
    {
        QD_Topic qt = QuizQuestionsData.GetCurrentTopic();
        Round r = qt.round[1];   // Round 2.
        QuestionGroup qg = r.questionGroup[0];   //-- Get the first question from round 2
        return qg.question[0];
    }

    public string GetDontKnowText()
    {
        return GetCurrentQuestion().correct.explain;
    }

    public string GetCorrectAnswerText()
    {
        return GetCurrentQuestion().correct.answer;
    }

    public static int GetIndexIntoQuizQuestionGroup()
    {
        if (QuizQuestionsData.GetCurrentRound() == 2)
        {
            return nRound3CurrentQuestion;
        }
        return indexIntoQuizQuestionGroup;
    }

    /// <summary>
    /// In all-alternatives mode it steps through a group's alternatives before moving on; with 3
    /// alternatives it shows 0, 1 and 2, then the group advances and the index returns to 0. In
    /// other modes the group advances and SetupQuestionGroupIndex draws a new random alternative.
    /// </summary>
    public void AdvanceToNextQuestion()
    {
        if (QuizQuestionsData.GetCurrentRound() == 2)
        {
            AdvanceRound3QuestionCounter();
            return;
        }
        QuestionGroup qg = GetCurrentQuestionGroup();
        if (qg != null && GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)    //-- Step through all the question/answer set
        {
            indexIntoQuizQuestionGroup++;
            if (indexIntoQuizQuestionGroup >= qg.question.Count)
            {
                indexIntoQuizQuestionGroup = 0;
                savedData.shuffledQuestionsData.IncrementCurrentQuestionIndex(topicIndex, nRound);
            }
        }
        else
        {
            savedData.shuffledQuestionsData.IncrementCurrentQuestionIndex(topicIndex, nRound);
        }
        SetupQuestionGroupIndex();
    }


    //------------------------------------------------
    // Input is an array of Indexes 0..3 in any order Index 0 is the correct question, Indexes 1..3 are wrong questions
    //
    public static void ShuffleIndexMashup()
    {                                                                                       //-- Cant be used for alts
        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)
        {
            return;
        }
        indexMashup[0] = ShuffleArray2(indexMashup[0]);
        indexMashup[1] = ShuffleArray2(indexMashup[1]);
        indexMashup[2] = ShuffleArray2(indexMashup[2]);
    }
    /// <summary>
    /// One table each for questions with 1, 2 or 3 wrong answers. Each entry names what that slot
    /// shows: 0 is the correct answer and 1 to 3 are wrong[0] to wrong[2]. For example, {2,0,1}
    /// shows wrong[1], correct, wrong[0]. The tables are shared by all questions until the next
    /// shuffle.
    /// </summary>
    static int[][] indexMashup = new int[][]{
        new int[]{ 0,1 },
        new int[]{ 0,1,2 },
        new int[]{ 0,1,2,3 }
    };

    /// <summary>
    /// Round 2 always uses alternative 0. Otherwise the pick is uniform over the group's
    /// alternatives; for a group of 3, Random.Range(0, 3) gives 0, 1 or 2.
    /// </summary>
    static void SetupQuestionGroupIndex()
    {
        int round = GetCurrentRound();

        if (round == 2)
        {
            QuizQuestionsData.indexIntoQuizQuestionGroup = 0;
            return;
        }

        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)    //-- Step through all the question/answer set
        {
            return;
        }

        int nIndex = GetQuestionGroupIndex();
        QD_Topic topic = GetCurrentTopic();
        Round r = topic.round[round];

        int nRandomRange = r.questionGroup[nIndex].question.Count;

        if (GeneralData.debugInfo.debugQuestionMode == DebugQuestionMode.AllQuestionsPlusAlternatives)    //-- Step through all the question/answer set
        {
            return;
        }

        indexIntoQuizQuestionGroup = UnityEngine.Random.Range(0, nRandomRange);
    }

    /// <summary>
    /// One wrong answer selects table 0 (two slots) and three select table 2; only 1 to 3 wrong
    /// answers have a table.
    /// </summary>
    private int getIndexIndex(QD_Question question)
    {
        int numberOfWrongAnswers = question.wrong.Count;        //-- Used to be for rounds 1 and 2 = 2 wrong

        return numberOfWrongAnswers - 1;
    }

    public int GetNumberOfAnswers(QD_Question question)
    {
        return question.wrong.Count + 1;
    }

    public string DEBUG_GetIndexMashupString(QD_Question question)      //-- This is used for debug display only, easier to work with the index values
    {
        int indexIndex = getIndexIndex(question);
        string str = "Index Mashup :";
        for (int a = 0; a < indexMashup[indexIndex].Length; a++)
        {
            str += indexMashup[indexIndex][a] + " ";
        }
        return str;
    }

    /// <summary>
    /// Swaps rather than shifts: the chosen slot trades places with the last one, so moving index 1
    /// of {0,3,1,2} gives {0,2,1,3}.
    /// </summary>
    public void MoveAnswerByIndexToBottom(int index, QD_Question question)
    {
        int indexIndex = getIndexIndex(question);
        int lastIndexOfMashup = indexMashup[indexIndex].Length - 1;

        int tmp = indexMashup[indexIndex][lastIndexOfMashup];
        indexMashup[indexIndex][lastIndexOfMashup] = indexMashup[indexIndex][index];
        indexMashup[indexIndex][index] = tmp;
    }

    /// <summary>
    /// Only the first matching answer is moved. It works through the current table, so a later
    /// ShuffleIndexMashup call would undo it.
    /// </summary>
    public void ReshuffleIndexSoSomeAnswersAtBottom(QD_Question question)
    {
        int numCount = Instance.GetNumberOfAnswers(question);
        if (numCount > 2)       //-- Dont bother with 'all of the above' for T/F questions
        {
            for (int a = 0; a < numCount; a++)
            {
                string answerString = Instance.GetAnswerText(a, question).ToLower();
                if (alloftheabovePhrases.Contains(answerString))
                {
                    Instance.MoveAnswerByIndexToBottom(a, question);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A slot past the table's end logs a warning and returns an empty string.
    /// </summary>
    public string GetAnswerText(int index, QD_Question question)
    {
        int indexIndex = getIndexIndex(question);
        if (index >= indexMashup[indexIndex].Length)
        {
            Debug.LogWarning("Oops off the end indexIndex=" + indexIndex + " index=" + index + " indexMashup[indexIndex].Length = " + indexMashup[indexIndex].Length);
            return String.Empty;
        }
        switch (indexMashup[indexIndex][index])
        {
            case 0: return question.correct.answer;
            case 1: return question.wrong[0].answer;
            case 2: return question.wrong[1].answer;
            case 3: return question.wrong[2].answer;
        }
        return "Error";
    }

    /// <summary>
    /// Slot value 0 is the correct answer, which has no entry in wrong, so it returns "Error"; the
    /// correct answer's explanation is read from correct.explain, as GetDontKnowText does.
    /// </summary>
    public string GetAnswerExplanation(int index, QD_Question question)
    {
        int indexIndex = getIndexIndex(question);
        switch (indexMashup[indexIndex][index])
        {
            case 0: return "Error";
            case 1: return question.wrong[0].explain;
            case 2: return question.wrong[1].explain;
            case 3: return question.wrong[2].explain;
        }
        return "Error";
    }

    public string GetAnswerExplanation(int index)
    {
        return GetAnswerExplanation(index, GetCurrentQuestion());
    }

    /// <summary>
    /// The debug flag makes every slot count as correct.
    /// </summary>
    public bool isCorrectAnswer(int answerNumber, QD_Question question)
    {
        if (GeneralData.debugInfo.bAlwaysCorrect == true)
        {
            return true;
        }
        int indexIndex = getIndexIndex(question);
        if (indexMashup[indexIndex][answerNumber] == 0)
        {
            return true;
        }
        return false;
    }

    public bool isCorrectAnswer(int answerNumber)
    {
        return isCorrectAnswer(answerNumber, GetCurrentQuestion());
    }

    /// <summary>
    /// Returns the slot holding value 0; -1 only if the table no longer contains 0.
    /// </summary>
    public int GetIndexOfCorrectAnswer(QD_Question question)
    {
        int indexIndex = getIndexIndex(question);
        for (int a = 0; a < indexMashup[indexIndex].Length; a++)
        {
            if (indexMashup[indexIndex][a] == 0)
            {
                return a;
            }
        }
        return -1;
    }

    public int GetIndexOfCorrectAnswer()
    {
        return GetIndexOfCorrectAnswer(GetCurrentQuestion());
    }

    //-------------------------------------------------------------
    //-- Serialize to JSON string
    public static string Serialize(QD_Topics value)
    {
        return UnityEngine.JsonUtility.ToJson(value, true);
    }

    //-- Code to shuffle an array
    static int[] ShuffleArray(int[] array)
    {
        for (int r = array.Length; r > 0; r--)
        {
            int select = Random.Range(0, r);
            int swap = array[select];
            array[select] = array[r - 1];
            array[r - 1] = swap;
        }
        return array;
    }

    /// <summary>
    /// Fisher–Yates shuffle from the front: each position r takes a uniform pick from r to the end
    /// (the upper bound is exclusive), so every order is equally likely. The array is shuffled in
    /// place and returned.
    /// </summary>
    public static int[] ShuffleArray2(int[] array)
    {
        for (int r = 0; r < array.Length; r++)
        {
            int select = Random.Range(r, array.Length);
            int swap = array[r];
            array[r] = array[select];
            array[select] = swap;
        }
        return array;
    }

    /// <summary>
    /// With no quiz loaded it logs a warning and leaves the question state untouched.
    /// </summary>
    static void SetupQuestionsFromTopic()
    {
        if (GameDataJSON_Data.data.quiz == null)
        {
            Debug.LogWarning("Oops - qc == null");
            return;
        }

        savedData.shuffledQuestionsData.MoveRequiredQuestionsToTop(GameDataJSON_Data.data, topicIndex);
        SetupQuestionGroupIndex();
    }

    #region Round3
    /// <summary>
    /// Filled during play through AddCurrentQuestionToRound3; duplicates are kept, and
    /// WipeRound3List clears it.
    /// </summary>
    static List<QD_Question> Round3Questions = new List<QD_Question>();

    static int nRound3CurrentQuestion = 0;

    public void WipeRound3List()
    {
        Round3Questions.Clear();
        nRound3CurrentQuestion = 0;
    }

    public void AddCurrentQuestionToRound3()
    {
        AddRound3Question(GetCurrentQuestion());
    }

    public void AddRound3Question(QD_Question question)
    {
        Round3Questions.Add(question);
    }

    public static int GetNumberofRound3Questions()
    {
        return Round3Questions.Count;
    }

    public void ResetRound3QuestionCounter()
    {
        nRound3CurrentQuestion = 0;
    }

    /// <summary>
    /// An empty list gets the fallback question first, so index 0 is valid.
    /// </summary>
    public QD_Question GetCurrentRound3Question()
    {
        if (Round3Questions.Count == 0)
        {
            AddRound3Question(DEBUG_GetRound2Question());
        }
        return Round3Questions[nRound3CurrentQuestion];
    }

    /// <summary>
    /// Wraps to 0 after the last question, so the round 3 questions repeat in a cycle.
    /// </summary>
    public void AdvanceRound3QuestionCounter()
    {
        nRound3CurrentQuestion++;
        if (nRound3CurrentQuestion >= GetNumberofRound3Questions())
        {
            nRound3CurrentQuestion = 0;
        }
    }
    #endregion

    //******************************************************************
    static public int GetMaxScoreForAllRounds(bool bNinjaMode)
    {
        return QuizQuestionsData.maxQuestionsPerRound * ScoreSystem.scoreValues.round[0].correct + QuizQuestionsData.maxQuestionsPerRound * ScoreSystem.scoreValues.round[1].correct;
    }

    //******************************************************************
    static public void GetLeaderboardsForTopics()
    {
        Instance.StartCoroutine(GetLeaderboardsForTopics_CoRoutine());
    }
    // Get global leaderboards for every topic
    static public IEnumerator GetLeaderboardsForTopics_CoRoutine()
    {
        if (GameDataJSON_Data.data.quiz != null)
        {
            if (GameDataJSON_Data.data.quiz.topic != null)
            {
                foreach (QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
                {
                    Leaderboards.GetLeaderboardFromServer(topic.topicID);
                    yield return new WaitForSeconds(1);
                }
            }
        }
    }
}
