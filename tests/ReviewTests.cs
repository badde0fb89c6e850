/*
 * Each test builds an offline scene on the Review panel with a chosen minigame, drives it by
 * clicks and frames, and checks component fields. The tab tests follow the accept and reject
 * flags, icons and button colours. The tutorial test samples the shown text every frame. The
 * loading test swaps the course's minigameJson before each load. Only the stats test starts the
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The review tabs and their tutorial, the minigame data files and the minigame stats.
public class ReviewTests : TestBase
{
	static Scene Open(string minigame = "MinigameDAPR")
	{
		return GameScene.Build(new SceneOptions { Offline = true, FirstPanel = "Review", Minigame = minigame });
	}

	static Color ButtonColour(GameObject button)
	{
		return button.GetComponent<Image>().color;
	}

	[Fact]
	public void Tab_AcceptAndRejectTurnEachOtherOff()
	{
		Scene s = Open();
		Minigame_AML_TabHandler tab = s.Find<Minigame_AML_TabHandler>("Tab1");

		Assert.True(s.Click("Accept1"));
		// Accept sets its flag and icon and turns the accept button positive, leaving the reject
		// button neutral.
		Assert.True(tab.accept && !tab.reject && tab.acceptIcon.activeSelf && !tab.rejectIcon.activeSelf);
		Assert.Equal(tab.colorPositive, ButtonColour(tab.buttonGood));
		Assert.Equal(tab.colorNeutral, ButtonColour(tab.buttonNo));
		Assert.True(tab.DisplayScore(50));

		// Reject clears accept and hides the points display.
		s.Click("Reject1");
		Assert.True(tab.reject && !tab.accept && tab.rejectIcon.activeSelf && !tab.acceptIcon.activeSelf);
		Assert.Equal(tab.colorNegative, ButtonColour(tab.buttonNo));
		Assert.Equal(tab.colorNeutral, ButtonColour(tab.buttonGood));
		Assert.False(tab.points.activeSelf);

		// Clicking Reject again on a rejected tab clears both choices.
		s.Click("Reject1");
		Assert.False(tab.accept || tab.reject || tab.rejectIcon.activeSelf || tab.acceptIcon.activeSelf);
		Assert.Equal(tab.colorNeutral, ButtonColour(tab.buttonNo));
	}

	[Fact]
	public void DisplayScore_ShowsThePointsOnceAChoiceIsMade()
	{
		int points = 100;
		Scene s = Open();
		Minigame_AML_TabHandler tab = s.Find<Minigame_AML_TabHandler>("Tab2");
		Assert.False(tab.DisplayScore(points));
		Assert.False(tab.points.activeSelf);

		s.Click("Reject2");
		Assert.True(tab.DisplayScore(points));
		// activeInHierarchy shows that the points are actually visible, not just enabled on their
		// own object.
		Assert.True(tab.points.activeInHierarchy);
		TextMeshProUGUI text = tab.points.GetComponentInChildren<TextMeshProUGUI>();
		Assert.Equal("+100", text.text);
		Assert.Equal(ScoreSystem.ScoreToColour(points), text.color);
		Assert.Equal(ScoreSystem.ScoreToOutlineColour(points), tab.points.GetComponentInChildren<Outline>().effectColor);
	}

	[Fact]
	public void Tutorial_ElementsPlayTheirStepsInTurnThenTheTutorialEnds()
	{
		Scene s = Open();
		Minigame_AML.MinigameTutorial tutorial = s.Aml.minigameTutorial;
		Tutorial first = tutorial.elements[0].GetComponent<Tutorial>();
		Minigame_AML_TabHandler tab = first.decision.GetComponentInParent<Minigame_AML_TabHandler>();
		TextMeshProUGUI title = first.question.GetComponent<TextMeshProUGUI>();
		Color titleColour = title.color;
		List<string> seen = new List<string>();
		bool titleFlashed = false, tabFlashed = false;

		// Each frame, with a limit of 15, the shown texts are joined. A new, non-empty joined text
		// is added to seen, and the wait ends when the tutorial root hides itself.
		Assert.True(EngineHost.RunUntil(() =>
		{
			string shown = string.Join("|", tutorial.root.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
			if (shown.Length > 0 && (seen.Count == 0 || seen[seen.Count - 1] != shown))
				seen.Add(shown);
			// titleFlashed records whether the title ever turned red. tabFlashed records whether
			// the first element's fourth text appeared before its tab was accepted.
			titleFlashed |= title.color == Color.red;
			tabFlashed |= shown == first.texts[3].text && !tab.accept;
			return !tutorial.root.activeSelf;
		}, 15.0f));

		// The texts seen, in order, must be every element's texts in turn, with none skipped or
		// repeated.
		Assert.Equal(tutorial.elements.SelectMany(e => e.GetComponent<Tutorial>().texts.Select(t => t.text)), seen);
		Assert.True(titleFlashed && tabFlashed);
		// When the tutorial ends, the title colour is restored, the first element's tab is
		// accepted and Tab2 is rejected.
		Assert.Equal(titleColour, title.color);
		Assert.True(tab.accept && tab.acceptIcon.activeSelf);
		Assert.True(s.Find<Minigame_AML_TabHandler>("Tab2").reject);
	}

	// The course's minigame JSON: a bundled one, or the test's own written beside the bundled ones.
	static T Load<T>(Scene s, string resource, Func<T, T> load)
	{
		s.Loader.courseData.minigameJson = Resources.Load<TextAsset>(resource);
		// The type needs a parameterless constructor; load receives the fresh instance and returns
		// the loaded result.
		return load(Activator.CreateInstance<T>());
	}

	[Fact]
	public async Task LoadJSONEx_FillsTheQuestionsFromTheCoursesMinigameJson()
	{
		Scene s = Open();
		int stage = 0;
		Minigame_DAPR_Data dapr = Load<Minigame_DAPR_Data>(s, "MinigameDAPR", d => d.LoadJSONEx(ref stage));
		Assert.True(dapr.NumberOfQuestions > 0 && dapr.GetQuestion().part[0].correct.answer.Length > 0);
		// FCAC data loaded from the DAPR JSON must give the same question count and first
		// question.
		Minigame_FCAC_Data fcac = Load<Minigame_FCAC_Data>(s, "MinigameDAPR", d => d.LoadJSONEx(ref stage));
		Assert.Equal(dapr.NumberOfQuestions, fcac.NumberOfQuestions);
		Assert.Equal(dapr.GetQuestion().part[0].question, fcac.GetQuestion().part[0].question);
		Minigame_Equality_Data eq = Load<Minigame_Equality_Data>(s, "MinigameEquality", d => d.LoadJSON());
		Assert.True(eq.NumberOfQuestions > 0 && eq.GetQuestion().messageText.Length > 0);
		// A course whose minigame JSON is not there: nothing to load, and LoadJSON returns null
		// rather than trying for ever.
		s.Loader.courseData.minigameJson = new TextAsset(string.Empty) { name = "NoSuchMinigame" };
		Assert.Null(new Minigame_Equality_Data().LoadJSONEx(ref stage));
		Task<Minigame_Equality_Data> load = Task.Run(() => new Minigame_Equality_Data().LoadJSON());
		// The 5000 ms delay bounds the wait: if LoadJSON kept retrying, WhenAny would return the
		// delay task and the assert would fail.
		Assert.True(await Task.WhenAny(load, Task.Delay(5000)) == load);
		Assert.Null(await load);

		// The file is written beside the bundled resources so that Resources.Load finds it by
		// name; the finally block deletes it so later tests never see it.
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "MinigameAMLTest.json");
		File.WriteAllText(file, "{\"topicID\":7,\"questions\":[{\"QuestionId\":\"q1\",\"Name\":\"A. Client\",\"CorrectResult\":\"reject\","
			+ "\"Tabs\":[{\"Title\":\"Source of funds\",\"Text\":\"Cash\",\"Select\":false}]}]}");
		try
		{
			Minigame_AML_Data aml = Load<Minigame_AML_Data>(s, "MinigameAMLTest", d => d.LoadJSONEx(ref stage));
			Assert.Equal(7u, aml.topicID);
			Assert.Equal("Source of funds", aml.GetQuestion().Tabs[0].Title);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void MinigameStats_ReachTheServer()
	{
		StartServer();
		GameScene.Build(new SceneOptions { Server = url, FirstPanel = "Review" });
		GeneralData.SendToServer_MinigameStats(new Minigame_AML.MINIGAMESERVERSTATS { topicID = 9, QuestionId = "q1", answer = "reject", correct = true, time = 3.5f }, null);
		// Sending is asynchronous, so the test waits, reading the server's list under server.Lock.
		Assert.True(EngineHost.RunUntil(() => { lock (server.Lock) return server.MinigameStats.Count == 1; }, 200.0f));
		string sent = server.MinigameStats[0]["minigame_stats"];
		// The sent stats are checked as JSON text with a space after each colon.
		Assert.Contains("\"QuestionId\": \"q1\"", sent);
		Assert.Contains("\"correct\": true", sent);
	}
}
