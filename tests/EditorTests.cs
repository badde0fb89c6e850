/*
 * Drives the question editor the way a user clicks it, against the in-process course server that
 * the constructor starts for each test before signing in. The constructor also moves the working
 * directory to the persistent data path, and Dispose moves it back. Most tests click buttons by
 * path and then wait for the popup text that ends the operation. Get, Send and SaveLocal replace
 * or store the shared GameDataJSON_Data.data. Export and both imports read or write files under
 * Output/cmp relative to that directory. Course and version fields on the server are changed under
 * server.Lock.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The question editor (infobox) against the course server and the export folder, as a user clicks it.
public class EditorTests : TestBase
{
	/// <summary>
	/// Column row written at the top of every import file in these tests; the text import uses the
	/// same row with its commas turned into tabs.
	/// </summary>
	const string Header = "TOPIC,NUMBER,UNIQUE ID,QUESTION,CORRECT ANSWER,PASS EXPLANATION,INCORRECT 1,EXPLANATION 1,INCORRECT 2,EXPLANATION 2,INCORRECT 3,EXPLANATION 3\n";
	/// <summary>
	/// Field initializers run before the constructor body, so this records the directory as it was
	/// before the move, and Dispose can restore it for later test classes.
	/// </summary>
	readonly string cwd = Directory.GetCurrentDirectory();

	public EditorTests()
	{
		StartServer();
		// Export and import use Output/<mnemonic>/ under the working folder.
		Directory.SetCurrentDirectory(Application.persistentDataPath);
		// Start builds the scene against url, so StartServer must come first; SignIn comes after
		// the scene exists.
		Start();
		SignIn();
	}

	public override void Dispose()
	{
		// Restored before the base cleanup, so that cleanup runs in the directory the test run
		// started in.
		Directory.SetCurrentDirectory(cwd);
		base.Dispose();
	}

	void Start()
	{
		// Start is also called a second time (see SaveLocally_IsLoadedAtTheNextStart) to act as a
		// fresh launch that reads what was saved.
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Server = url, FirstPanel = "Editor" });
		EngineHost.Frame(0.1f);
	}

	string Popup
	{
		// Null while the popup is inactive, so a closed popup can be told apart from one showing
		// empty text.
		get { return scene.EditorPopup.gameObject.activeSelf ? scene.EditorPopup.popupText.text : null; }
	}

	// Clicks the buttons in turn, then waits for the popup to say the text.
	void Click(string popup, params string[] buttons)
	{
		foreach (string b in buttons)
		{
			// The button path is the failure message, so a missing button names itself.
			Assert.True(scene.Click(b), b);
		}
		// On a timeout, the message is the popup text that was actually shown.
		Assert.True(EngineHost.RunUntil(() => Popup == popup, 30f), Popup);
	}

	[Fact]
	public void Rounds_SwitchPanes()
	{
		GameObject one = scene.Editor.round1;
		GameObject two = scene.Editor.round2;
		scene.Click("Round2");
		// infobox.round is zero-based: Round2 gives 1 and Round1 gives 0.
		Assert.True(two.activeSelf && !one.activeSelf && infobox.round == 1);
		scene.Click("Round1");
		Assert.True(one.activeSelf && !two.activeSelf && infobox.round == 0);
	}

	[Fact]
	public void VersionLine_ShowsLocalAndServer()
	{
		lock (server.Lock)
		{
			server.Version = 5;
			server.Date = "2026-12-01";
		}
		string line = "Local is V:" + GameDataJSON_Data.data.version + "(" + GameDataJSON_Data.data.date + ") Server is V: 5 (2026-12-01)";
		// Each minute the line is redrawn, then the server asked: the new version shows at the second redraw.
		Assert.True(EngineHost.RunUntil(() => scene.Editor.versionInfo.text == line, 130f, 0.5f), scene.Editor.versionInfo.text);
	}

	[Theory]
	[InlineData(false, "Data is up to date")]
	[InlineData(true, "Questions retrieved from Server correctly")]
	public void Get_TakesANewerServerCourse(bool newer, string popup)
	{
		// Kept so that object identity shows whether Get replaced the data or left the same
		// instance.
		GameDataJSON local = GameDataJSON_Data.data;
		lock (server.Lock)
		{
			server.Version += newer ? 1 : 0;
			// The heading changes in both cases, so the heading check also shows that the server
			// course is taken only when its version is higher.
			server.Course["quiz"]["topic"][0]["heading"] = "From the server";
		}
		Click(popup, "Get");
		Assert.Equal(newer, GameDataJSON_Data.data != local);
		Assert.Equal(newer, GameDataJSON_Data.data.quiz.topic[0].heading == "From the server");
		// This holds in both cases: when the version is unchanged, the local data already had the
		// server's version.
		Assert.Equal(server.Version, GameDataJSON_Data.data.version);
	}

	// A failed get or send replaces the waiting popup with a failure the user can close.
	[Theory]
	[InlineData(500, "Failed to get data from the server (Code : 500)", "Get")]
	[InlineData(0, "Failed to get data from the server (Error)", "Get")]
	[InlineData(0, "Failed to send data to the server (Error)", "Send", "ReviewPopup/OK")]
	public async System.Threading.Tasks.Task GetOrSend_Failing_SaysSo(int status, string popup, params string[] buttons)
	{
		// Zero stops the server, so the request gets no answer and the popup ends in "(Error)";
		// any other status makes the server answer /questions with that code.
		if (status == 0)
			await app.StopAsync();
		else
			server.Failures["/questions"] = status;
		// For Send, the review popup's OK is clicked after Send, before the request goes out.
		Click(popup, buttons);
		Assert.True(scene.Click("ReviewPopup/OK"));
	}

	[Fact]
	public void SaveLocally_IsLoadedAtTheNextStart()
	{
		GameDataJSON_Data.data.quiz.topic[0].heading = "Edited";
		Click("Data Saved Locally", "SaveLocal", "ReviewPopup/OK");
		// The heading survives this rebuild only if SaveLocal wrote it to the local save.
		Start();
		Assert.Equal("Edited", GameDataJSON_Data.data.quiz.topic[0].heading);
	}

	[Fact]
	public void Send_UploadsAndTakesTheServerVersion()
	{
		GameDataJSON_Data.data.quiz.topic[0].heading = "Edited";
		Click("Completed OK", "Send", "ReviewPopup/OK");
		// The server ends at version 4, and the local data takes that same number back from the
		// upload.
		Assert.Equal(4, server.Version);
		Assert.Equal(4, GameDataJSON_Data.data.version);
		Assert.Equal("Edited", (string)server.Course["quiz"]["topic"][0]["heading"]);
	}

	[Fact]
	public void Export_WritesTheQuizJson()
	{
		Click("JSON Data Exported to Output/cmp/questions.json.txt", "Export");
		// The file must match the serializer's output exactly, not just contain the quiz.
		Assert.Equal(QuizQuestionsData.Serialize(GameDataJSON_Data.data.quiz), File.ReadAllText("Output/cmp/questions.json.txt"));
	}

	// The CSV import is Import_Rows below.
	[Fact]
	public void ImportText_ReplacesTheQuizAfterBothConfirmations()
	{
		Directory.CreateDirectory("Output/cmp");
		// Replace turns every comma into a tab, in the header and in the one row: a question with
		// one wrong answer and empty second and third wrong answers.
		File.WriteAllText("Output/cmp/questions.txt", (Header + "Gifts,1,,Cash?,No,Never,Yes,No,,,,\n").Replace(",", "\t"));
		// The two OK clicks are the two confirmations.
		Click("Questions imported from Output/cmp/questions.txt", "OpenText", "ReviewPopup/OK", "ReviewPopup/OK");
		// Single shows that the import replaced the whole quiz, with none of the earlier topics
		// left.
		QD_Topic topic = Assert.Single(GameDataJSON_Data.data.quiz.topic);
		Assert.Equal("Cash?", topic.round[0].questionGroup[0].question[0].question);
	}

	[Theory]
	[InlineData("OpenCSV", 1)]
	[InlineData("OpenCSV", 2)]
	[InlineData("OpenText", 1)]
	[InlineData("OpenText", 2)]
	public void Import_CancelOnEitherKeepsTheData(string button, int cancelAt)
	{
		QD_Topics quiz = GameDataJSON_Data.data.quiz;
		scene.Click(button);
		if (cancelAt == 2)
		{
			// Cancel comes after one OK here, at the second confirmation.
			scene.Click("ReviewPopup/OK");
		}
		scene.Click("ReviewPopup/Cancel");
		Assert.Null(Popup);
		// Same instance: cancelling at either confirmation never replaces the quiz object.
		Assert.Same(quiz, GameDataJSON_Data.data.quiz);
	}

	[Fact]
	public void Import_Rows()
	{
		Directory.CreateDirectory("Output/cmp");
		File.WriteAllText("Output/cmp/questions.csv", Header
			+ "Gifts,1,,\"Cash, however small?\",No,Never,Yes,No,,,,\n"
			+ "gifts,1,77,A pen?,Yes,Small,No,It is,,,,\n"
			+ "Gifts,,,Who approves?,Compliance,Register,Team,No,Nobody,No,Client,No\n"
			+ "Data,,,Email?,Yes,Personal,No,It is,,,,\n");
		Click("Questions imported from Output/cmp/questions.csv", "OpenCSV", "ReviewPopup/OK", "ReviewPopup/OK");

		QD_Topic gifts = GameDataJSON_Data.data.quiz.topic[0];
		// Topic IDs 11 and 12 follow the order in which each topic first appears.
		Assert.Equal(new uint[] { 11, 12 }, GameDataJSON_Data.data.quiz.topic.ConvertAll(t => t.topicID));
		// Round 1: one group of the two rows numbered 1 (topics match in any case), one wrong answer each.
		QuestionGroup one = Assert.Single(gifts.round[0].questionGroup);
		Assert.Equal(1u, one.questionID);
		// The row without a unique ID gets 2000000; the row with 77 keeps it.
		Assert.Equal(new uint[] { 2000000, 77 }, one.question.ConvertAll(q => q.uniqueID));
		Assert.Equal("Cash, however small?", one.question[0].question);
		Assert.Equal("Yes", Assert.Single(one.question[0].wrong).answer);
		// Round 2: three wrong answers, generated group id.
		QuestionGroup two = Assert.Single(gifts.round[1].questionGroup);
		Assert.Equal(1000000u, two.questionID);
		Assert.Equal(new[] { "Team", "Nobody", "Client" }, two.question[0].wrong.ConvertAll(w => w.answer));
		// The counters go on across rows and topics.
		Assert.Equal(1000001u, GameDataJSON_Data.data.quiz.topic[1].round[0].questionGroup[0].questionID);
	}
}
