/*
 * Drives the question editor screen. Two buttons swap between the round panes and record the
 * chosen round in a static field, and most handlers report through the shared reviewpopup. Server
 * fetches and sends run through GeneralData, with callbacks here that turn the request state and
 * HTTP status into a popup message, and Update re-checks the server version once a minute. Local
 * saving, JSON export and CSV or tab-delimited import all read or replace the quiz held in
 * GameDataJSON_Data.data. Import builds topics, question groups and questions from rows keyed by
 * the file's header line.
 */
using BestHTTP;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;

using System.IO;

using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;



/*=======================
   START  OF FILE
=========================*/

/// <summary>
/// Class for the question editor menu.
/// Controls round pane switching, button presses, and question data loading, saving and sending.
/// </summary>
public class infobox : MonoBehaviour
{
    public GameObject round1;
    public GameObject round2;
    public Text versionInfo;
    public reviewpopup popupDialog;
    /// <summary>
    /// Shared by every instance: 0 after OnClickRound1 and 1 after OnClickRound2, matching the
    /// index into a topic's round array.
    /// </summary>
    static public int round = 0;


    /// <summary>
    /// Time in seconds after which Update refreshes the version text and asks the server for its
    /// version. It starts at 0, so the first check runs on the first frame where Time.time is above
    /// 0.
    /// </summary>
    float nextcheckTime;
    

    /// <summary>
    /// Awake 
    /// </summary>
    void Awake()
    {
        // Worked example for a 1366-wide screen: width becomes 1092 (1366 × 0.8 truncated) and
        // height 819 (1092 × 3/4). Rounding down to multiples of 16 then gives 1088 × 816.
        Resolution currentResolution = Screen.currentResolution;
        Screen.fullScreen = false;

        int height = currentResolution.height;
        int width = currentResolution.width;

        width = (int)(width * 0.8f);

        // Height comes from the reduced width at a 4:3 ratio, not from the screen's own height.
        height = (int)(width * (3.0f / 4.0f));
        
        width = (width / 16) * 16;
        height = (height / 16) * 16;

        // check for latest version of questions
        if (GameDataJSON_Data.data.id < 0)
        {
            // When the loaded data's id is negative, the full question set is fetched and handled
            // by the same callback the Get Data button uses.
            GeneralData.GetServerQuestionsData(OnGetLatestQuestions_Finished);
        }
    }

    /// <summary>
    /// Acts only on a Finished request with status 201. When DecodePinCodeResponse returns false,
    /// the server version check is started. Other statuses and all failed states do nothing beyond
    /// the log line.
    /// </summary>
    private void OnPinVerifyRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        // A request that failed has no response, so its text is only read when there is one.
        Debug.Log("OnPinVerifyRequestFinished Finished " + (response != null ? response.DataAsText : request.State.ToString()));

        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                {
                    Debug.Log("Request Finished Successfully!\n" + response.DataAsText);
                    if (response.StatusCode == 201)
                    {
                        if (!GeneralData.DecodePinCodeResponse(response.DataAsText))
                        {
                            GeneralData.CheckForVersionOfServerQuestions();
                        }
                    }
                }
                break;
            case HTTPRequestStates.Error:
            case HTTPRequestStates.Aborted:
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                {
                    break;
                }
        }
    }


    void OnEnable()
    {
        SetupVersionInfo();
    }

    /// <summary>
    /// Check for latest questions on a regular basis
    /// </summary>
    void Update()
    {
        if (Time.time > nextcheckTime)
        {
            SetupVersionInfo();
            GeneralData.CheckForVersionOfServerQuestions();
            // Rescheduling from the current time keeps checks at least 60 seconds apart, even if a
            // frame runs late.
            nextcheckTime = Time.time + 60.0f;
        }
    }

    public void OnClickRound1()
    {
        // Deactivating the other pane first leaves only round1 active of the two.
        round2.SetActive(false);
        round1.SetActive(true);
        round = 0;

    }


    public void OnClickRound2()
    {
        round1.SetActive(false);
        round2.SetActive(true);
        round = 1;
    }


    public void SetupVersionInfo()
    {
        // Returns without changes when no Text is assigned or no data is loaded, so OnEnable and
        // Update can call it before either is ready.
        if (!versionInfo)
        {
            return;
        }

        if (GameDataJSON_Data.data == null)
        {
            return;
        }

        versionInfo.text = "Local is V:" + GameDataJSON_Data.data.version + "(" + GameDataJSON_Data.data.date + ") Server is " + GeneralData.GetServerDataVersionString();
    }



    public void GetServerData()
    {
        // The no-button message stays up until OnGetLatestQuestions_Finished replaces it, and
        // every path there ends in an OK message.
        popupDialog.SetNoButton("Getting Data From Server");
        GeneralData.GetServerQuestionsData(OnGetLatestQuestions_Finished);
    }

    /// <summary>
    /// For 200 and 304 the body is decoded into the local questions. For 204 the local data is kept
    /// as it is. Any other status, and any request state other than Finished, replaces the
    /// "Getting Data From Server" message with a failure that has an OK button.
    /// </summary>
    public void OnGetLatestQuestions_Finished(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                {
                    Debug.Log("Request Finished Successfully!\n" + response.StatusCode);
                    if (response.StatusCode == 204) // No Content
                    {
                        popupDialog.SetOK("Data is up to date");
                        SetupVersionInfo();
                    }
                    else if (response.StatusCode == 200 || response.StatusCode == 304)
                    {
                        // A 200 or 304 with no body text is reported as a failure, and the local
                        // data is not touched.
                        if (response.DataAsText != null)
                        {
                            UnityEngine.Debug.LogError("DecodeServerJsonToQuestions from infobox:OnGetLatestQuestions_Finished");
                            if (GeneralData.DecodeServerJsonToQuestions(response.DataAsText))
                            {
                                // The version line is refreshed before the popup, so it already
                                // shows the newly decoded local version.
                                SetupVersionInfo();
                                popupDialog.SetOK("Questions retrieved from Server correctly");
                            }
                            else
                            {
                                popupDialog.SetOK("Decoding error - data may be trashed :(");
                            }
                        }
                        else
                        {
                            popupDialog.SetOK("Failed to get data from the server");
                        }
                    }
                    else
                    {
                        popupDialog.SetOK("Failed to get data from the server (Code : " + response.StatusCode + ")");
                    }

                    break;
                }
            default:
                popupDialog.SetOK("Failed to get data from the server (" + request.State + ")");
                break;
        }
    }

    public void SaveClickedOK()
    {
        // CreateMinigameQuestionsList runs on the data before Save writes it, so whatever it
        // derives is stored with the save.
        GameDataJSON_Data.data.CreateMinigameQuestionsList();
        GameDataJSON_Data.Save();
        popupDialog.SetOK("Data Saved Locally");
    }

    public void OnClickSaveLocal()
    {
        // Nothing is written unless OK is pressed, which calls SaveClickedOK.
        popupDialog.SetOkCancel("Saved Data Locally On this PC", SaveClickedOK);
    }

    public void sendClickedOK()
    {
        popupDialog.SetNoButton("Sending data to Server");

        GeneralData.SendServerQuestionsData(OnSendLatestQuestions_Finished);
    }

    /// <summary>
    /// Each known failure status gets its own message. Any other status shows the code and
    /// response.Message. Request states other than Finished are logged and replace the no-button
    /// "Sending data to Server" popup with a failure that has an OK button.
    /// </summary>
    public void OnSendLatestQuestions_Finished(HTTPRequest request, HTTPResponse response)
    {
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                {
                    Debug.Log("Request Finished Successfully!\n" + response.StatusCode);
                    if (response.StatusCode == 204) // No Content
                    {
                        popupDialog.SetOK("Data is up to date");
                        // The same 204 handling as the fetch path: only the message and the
                        // version line change.
                        SetupVersionInfo();
                    }
                    else if (response.StatusCode == 200)
                    {
                        if (response.DataAsText != null)
                        {
                            // Only a 200 with body text is decoded, and the result of
                            // DecodeSendServerJsonResponse picks the message.
                            if (GeneralData.DecodeSendServerJsonResponse(response.DataAsText))
                            {
                                popupDialog.SetOK("Completed OK");
                            }
                            else
                            {
                                popupDialog.SetOK("Decoding error - data may be trashed :(");
                            }
                        }
                        else
                        {
                            popupDialog.SetOK("Failed to get data from the server");
                        }
                    }
                    else if (response.StatusCode == 403) // No Access
                    {
                        popupDialog.SetOK("Hmmm - looks like you are not allowed to edit questions.  Please contact your compliance officer or help@quizsupport.example");
                    }
                    else if (response.StatusCode == 406) // Not Acceptable
                    {
                        popupDialog.SetOK("Eek! Internal code error - .  Please contact help@quizsupport.example");
                    }
                    else if (response.StatusCode == 422) // Unprocessable
                    {
                        popupDialog.SetOK("Oops! The server is having a bad day today :( Please try again shortly.  If this continues, please contact help@quizsupport.example");
                    }
                    else
                    {
                        // Codes not listed above fall through to here and show the response's own
                        // Message text.
                        popupDialog.SetOK("Oh No!  I got an error code " + response.StatusCode + " but I don't know why - maybe this explains something - " + response.Message);
                    }

                    break;
                }
            default:
                Debug.LogError("OnSendLatestQuestions_Finished " + request.State.ToString());
                popupDialog.SetOK("Failed to send data to the server (" + request.State + ")");
                break;
        }
    }


    public void OnClickSendToServer()
    {
        popupDialog.SetOkCancel("Send Question data back to the server?", sendClickedOK);
    }

    public void OnClickExportJSON()
    {
        // Writes to Output/<CourseMnemonic>/questions.json.txt relative to the working directory.
        // The folder is created first, and an existing file is overwritten.
        string jsonstring = QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz);

        string folderNameCompany = GeneralData.CourseMnemonic;

        string pathname = "Output/" + folderNameCompany;
        string filename = pathname + "/questions.json.txt";

        System.IO.Directory.CreateDirectory(pathname);

        File.WriteAllText(filename, jsonstring);
        popupDialog.SetOK("JSON Data Exported to " + filename);
    }


    public void OpenCSVOk2()
    {
        // Reads a comma-separated file from the same course folder the JSON export writes to.
        ImportQuestions("questions.csv", ",");
    }

    public void OpenTXTOk2()
    {
        // Reads a tab-separated file from the same course folder.
        ImportQuestions("questions.txt", "\t");
    }

    /// <summary>
    /// Reads the file from the export folder into rows keyed by its header line (cells missing at
    /// a row's end read as empty) and replaces the quiz with them.
    /// </summary>
    void ImportQuestions(string name, string delimiter)
    {
        string filename = "Output/" + GeneralData.CourseMnemonic + "/" + name;
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

        using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(filename, System.Text.Encoding.UTF8))
        {
            parser.SetDelimiters(delimiter);
            // The first line supplies the column names; each later line becomes one row.
            string[] header = parser.ReadFields();
            while (!parser.EndOfData)
            {
                string[] fields = parser.ReadFields();
                Dictionary<string, object> row = new Dictionary<string, object>();
                for (int i = 0; i < header.Length; i++)
                {
                    // Cells past the header's length are dropped. For example, a 6-cell line under
                    // a 5-name header keeps only the first 5 cells.
                    row[header[i]] = i < fields.Length ? fields[i] : string.Empty;
                }
                rows.Add(row);
            }
        }

        // Every row is built before the quiz is touched, so a file that fails to open or parse
        // leaves the quiz as it was.
        ProcessCSVFile(rows);
        popupDialog.SetOK("Questions imported from " + filename);
    }

    /// <summary>
    /// Matches headings case-insensitively, so "Safety" and "SAFETY" share one topic. When no topic
    /// matches, a new one with two empty rounds is appended and takes the current ID; the ref
    /// counter is advanced for the next new topic.
    /// </summary>
    static QD_Topic FindTopic(string topic, ref uint uniqueTopicID)
    {
        string smalltopic = topic.ToLower();
        foreach (QD_Topic t in GameDataJSON_Data.data.quiz.topic)
        {
            string lheading = t.heading.ToLower();
            if (smalltopic.CompareTo(lheading) == 0)
            {
                return t;
            }
        }

        QD_Topic newTopic = new QD_Topic();
        newTopic.topicID = uniqueTopicID++;
        newTopic.round1PassPercent = 0;
        newTopic.round2PassPercent = 60;
        newTopic.heading = topic;
        newTopic.round = new Round[2];
        newTopic.round[0] = new Round();
        newTopic.round[1] = new Round();
        GameDataJSON_Data.data.quiz.topic.Add(newTopic);
        return GameDataJSON_Data.data.quiz.topic[GameDataJSON_Data.data.quiz.topic.Count - 1];
    }

    /// <summary>
    /// Returns the round's group with this question ID, or appends an empty one. Rows sharing a
    /// NUMBER therefore collect into one group.
    /// </summary>
    static QuestionGroup GetQuestionGroup(Round round, uint nQuestionID)
    {
        foreach(QuestionGroup q in round.questionGroup)
        {
            if ( q.questionID == nQuestionID)
            {
                return q;
            }
        }

        QuestionGroup newGroup = new QuestionGroup();
        newGroup.questionID = nQuestionID;
        round.questionGroup.Add(newGroup);
        return round.questionGroup[round.questionGroup.Count - 1];
    }

    static void ProcessCSVFile(List<Dictionary<string, object>> csvFile)
    {
        // Generated IDs count up from fixed bases on each import: group IDs from 1000000, question
        // unique IDs from 2000000 and new topics from 11. For example, two rows with no usable
        // NUMBER get groups 1000000 and 1000001.
        uint nCurrentUniqueQuestionIDNo = 1000000;
        uint nCurrentUniqueAnswerIDNo = 2000000;
        uint nCurrentUniqueTopicIDNo = 11;

        // The existing quiz is dropped before any row is read, so the import is a full
        // replacement, even when there are no data rows.
        GameDataJSON_Data.data.quiz = new QD_Topics();

        for (int i = 0; i < csvFile.Count; i++)
        {
            // Indexed directly, so a TOPIC column is required or a KeyNotFoundException is thrown.
            string topicHeading = (string)csvFile[i]["TOPIC"];
            QD_Topic topic = FindTopic(topicHeading, ref nCurrentUniqueTopicIDNo);

            int roundPos = 1;

            // rounds 1 and 2
            string key = GetEntryAsString(csvFile, i, "INCORRECT 2");
            key = key.Trim();
            // A blank INCORRECT 2 cell sends the row to round 1 (index 0) with one wrong answer.
            // Any other value puts it in round 2 with three. That includes the "Error :(" text
            // GetEntryAsString returns when the column is missing.
            if (key == string.Empty)
            {
                roundPos = 0;
            }

            // With rows from ImportQuestions, all rows share the header's keys, so this skips
            // every row when there is no NUMBER column and no row otherwise.
            if (csvFile[i].ContainsKey("NUMBER") == false)
            {
                // no question !
                continue;
            }
            // check admin number that links questions - this id is unique
            uint nQuestionID;
            if (csvFile[i].ContainsKey("NUMBER"))
            {
                string numberText = csvFile[i]["NUMBER"].ToString();
                int parsedQuestionID;
                // A blank or non-integer NUMBER gets a fresh generated ID, so each such row starts
                // its own group rather than sharing one.
                if (int.TryParse(numberText, out parsedQuestionID))
                {
                    nQuestionID = (uint)parsedQuestionID;
                }
                else
                {
                    // so generate a unique id if none is provided in the CSV file
                    nQuestionID = nCurrentUniqueQuestionIDNo++;
                }
            }
            else
            {
                // so generate a unique id if none is provided in the CSV file
                nQuestionID = nCurrentUniqueQuestionIDNo++;
            }
            // The group is looked up within the chosen round, so the same NUMBER in round 1 and
            // round 2 gives two separate groups.
            QuestionGroup questionGroup = GetQuestionGroup(topic.round[roundPos], nQuestionID);

            // now create the question with answers
            QD_Question question = new QD_Question();

            if (csvFile[i].ContainsKey("UNIQUE ID"))
            {
                string uniqueIDText = csvFile[i]["UNIQUE ID"].ToString();
                int parsedUniqueID;
                if (int.TryParse(uniqueIDText, out parsedUniqueID))
                {
                    question.uniqueID = (uint)parsedUniqueID;
                }
                else
                {
                    // so generate a unique id if none is provided in the CSV file
                    question.uniqueID = nCurrentUniqueAnswerIDNo++;
                }
            }
            else
            {
                // so generate a unique id if none is provided in the CSV file
                question.uniqueID = nCurrentUniqueAnswerIDNo++;
            }

            // QUESTION and PASS EXPLANATION are indexed directly and must exist as columns.
            // CORRECT ANSWER goes through GetEntryAsString and falls back to its error text.
            question.question = (string)csvFile[i]["QUESTION"];
            question.correct = new Answer_Explain();
            question.correct.answer = GetEntryAsString(csvFile, i, "CORRECT ANSWER");
            question.correct.explain = (string)csvFile[i]["PASS EXPLANATION"];

            // different number of wrong answers for round 1 and 2 ( 1 or 3 )
            if (roundPos == 0)
            {
                Answer_Explain wrong = new Answer_Explain();
                wrong.answer = GetEntryAsString(csvFile, i, "INCORRECT 1");
                wrong.explain = GetEntryAsString(csvFile, i, "EXPLANATION 1");
                question.wrong.Add(wrong);
            }
            else
            {
                // Round 2 rows read INCORRECT 1 to 3 through the fallback, but EXPLANATION 1 to 3
                // are indexed directly, so those columns must exist.
                for (int j = 1; j <= 3; j++)
                {
                    Answer_Explain wrong = new Answer_Explain();
                    wrong.answer = GetEntryAsString(csvFile, i, "INCORRECT " + j.ToString());
                    wrong.explain = (string)csvFile[i]["EXPLANATION " + j.ToString()];
                    question.wrong.Add(wrong);
                }
            }
            questionGroup.question.Add(question);
        }
    }

    /// <summary>
    /// Returns the cell as text. When the row index is past the end or the column is absent, it
    /// logs and returns the literal "Error :(", so callers get that text as an answer instead of an
    /// exception.
    /// </summary>
    static string GetEntryAsString(List<Dictionary<string, object>> csvFile, int row, string entry)
    {
        if (row >= csvFile.Count) { Debug.LogError("Error - csvFile.Count " + csvFile.Count + " row:" + row); }
        else if (csvFile[row].ContainsKey(entry) == false) { Debug.LogError("Error - csvFile[row].Count " + csvFile[row].Count + " row:" + row + " entry:" + entry); }
        else
        {
            return csvFile[row][entry].ToString();
        }
        return "Error :(";
    }

    public void OpenCSVOk1()
    {
        // Second confirmation: only its OK reaches OpenCSVOk2 and the import.
        popupDialog.SetOkCancel("Last chance - you loose everything. Ok to procees?", OpenCSVOk2);
    }

    public void OnClickOpenCSV()
    {
        // First of two confirmations before a CSV import replaces the quiz.
        popupDialog.SetOkCancel("Read From CSV and overwrite current data?", OpenCSVOk1);
    }

    public void OpenTXTOk1()
    {
        // Second confirmation: only its OK reaches OpenTXTOk2 and the tab-delimited import.
        popupDialog.SetOkCancel("Last chance - you loose everything. Ok to procees?", OpenTXTOk2);
    }

    public void OnClickOpenUTF8()
    {
        // First of two confirmations before a tab-delimited import replaces the quiz.
        popupDialog.SetOkCancel("Read From UTF8 Text tab delimited file and overwrite current data?", OpenTXTOk1);
    }
}

/*=======================
   END  OF FILE
=========================*/
