/*
 * Plays the social-feed minigame offline. The constructor opens the main panel, starts the
 * minigame through its intro and waits 0.3 s, leaving the tutorial up and the countdown stopped
 * until Tutorial/Done is clicked. Each answered post slides out and its object is destroyed. So
 * Posts()[0] is the next post to answer, and Unity's bool check on the captured post turns false.
 * A wrong answer opens an explanation panel that must be closed before play goes on. The summary,
 * the saved best score and the leaderboard are checked after the last post.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The social feed (Minigame_Equality) in the example's scene, with the bundled Equality JSON:
// posts 1, 3 and 5 are to accept, 2 and 4 to ignore.
public class EqualityTests : TestBase
{
	public EqualityTests()
	{
		scene = GameScene.Build(new SceneOptions { Offline = true, Minigame = "MinigameEquality" });
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 10.0f));
		Assert.True(scene.Click("Main/Minigame"));
		EngineHost.Frame(0.1f);
		Assert.True(scene.Click("MinigameIntro/Play"));
		EngineHost.RunFor(0.3f);
	}

	Minigame_MediaPanel[] Posts()
	{
		// true includes inactive children, so posts not yet shown are counted too.
		return scene.Equality.DIEQ_vLayout.GetComponentsInChildren<Minigame_MediaPanel>(true);
	}

	bool Explaining()
	{
		return scene.Equality.explanation.motionState == EMBaseMotion.MotionState.Open;
	}

	static bool Click(Minigame_MediaPanel post, string button)
	{
		// Single throws if the post has no button of that name, or more than one.
		return EngineHost.Click(post.GetComponentsInChildren<Button>().Single(b => b.name == button));
	}

	// Clicks a button of the first post still in the feed, then lets its slide-out end.
	string Answer(string button)
	{
		Minigame_MediaPanel post = Posts()[0];
		Assert.True(Click(post, button));
		// Read only while the panel is open; null stands for a right answer, with no explanation.
		string explanation = Explaining() ? scene.Equality.explanationText.text : null;
		if (explanation != null)
			Assert.True(scene.Click("Explanation/Close"));
		// One second lets the slide-out finish and the post be destroyed.
		EngineHost.RunFor(1.0f);
		Assert.False(post);
		return explanation;
	}

	int Score(int minus)
	{
		// The points for one right answer: the minimum plus the full bonus, minus the part of the
		// bonus the countdown has used up.
		return scene.Equality.minimumPointsPerQuestion + scene.Equality.countDown.maxBonus - minus;
	}

	[Fact]
	public void Feed_PlaysThroughToTheSummaryAndRecordsTheResult()
	{
		Minigame_MediaPanel[] posts = Posts();
		// Feed order is the JSON's post order.
		Assert.Equal(new[] { "Priya N.", "Tom B.", "Compliance Team", "Alex K.", "Sam L." }, posts.Select(p => p.personsName.text));
		Assert.StartsWith("Great team lunch", posts[0].bodyText.text);
		Assert.All(posts, p => Assert.Matches("ago$|:", p.timeSincePost.text));
		Assert.True(scene.Equality.countDown.IsStopped);

		Assert.True(scene.Click("Tutorial/Done"));
		Assert.False(scene.Equality.countDown.IsStopped);
		Assert.Null(Answer("Accept"));
		// Post 2 is one to ignore, so accepting it is wrong and opens an explanation.
		Assert.NotNull(Answer("Accept"));
		Assert.Null(Answer("Accept"));
		Assert.Null(Answer("Ignore"));
		Assert.False(scene.Equality.summary.gameObject.activeSelf);
		Assert.Null(Answer("Accept"));

		Assert.True(scene.Equality.summary.gameObject.activeInHierarchy);
		// Only post 2 was answered wrongly.
		Assert.Equal("4 / 5", scene.Equality.summary.correctText.text);
		Assert.True(scene.Click("Summary/Done"));
		EngineHost.Frame(0.1f);
		Assert.True(Active("GameOver"));
		Assert.False(Active("Minigame"));

		GeneralData.ScoreEntry best = GeneralData.savedData.scoresList.Single(e => e.topicID == 9);
		Assert.Equal(4, best.correctAnswers[0]);
		Assert.Equal(1, best.wrongAnswers[0]);
		Assert.Equal(2, best.numStars);
		// Each of the four right answers scores between Score(10) and Score(0).
		Assert.InRange(best.roundScores[0], 4 * Score(10), 4 * Score(0));
		// The clock stops at the fifth click, after four 1 s waits, so about 4 s.
		Assert.InRange(best.roundTimes[0], 3.5f, 4.5f);
		Assert.Equal(GeneralData.ScoreEntry_GetTotalScoreByTopicID(9), Leaderboards.GetLeaderboardFromTopicID(9).scores.Single().score);
	}

	// The post answered first (after 5.5 s of its 15 s, a bonus of 31) or reported (first or last);
	// the others are answered right, each 1 s after the one before (a bonus of 46).
	[Theory]
	[InlineData(0, "Accept", null, "5 / 5", 131 + 4 * 146)]
	[InlineData(0, "Ignore", "A friendly post", "4 / 5", 4 * 146)]
	[InlineData(1, "Accept", "Home addresses", "4 / 5", 4 * 146)]
	[InlineData(1, "Ignore", null, "5 / 5", 131 + 4 * 146)]
	[InlineData(0, "Report", null, "4 / 4", -1)]
	[InlineData(4, "Report", null, "4 / 4", -1)]
	public void Post_AcceptIgnoreAndReportOnRightAndWrongPosts(int index, string button, string explanation, string summary, int total)
	{
		// Captured before any answering, since later answers shift the feed's indexes.
		Minigame_MediaPanel post = Posts()[index];
		Assert.True(scene.Click("Tutorial/Done"));
		if (index == 4)
		{
			// Answers the first four posts right, so post index 4 (the last) is the first one
			// left.
			for (int i = 0; i < 4; i++)
				Answer(Posts()[0].GetCorrectResult() != 0 ? "Accept" : "Ignore");
		}
		// While this post is reported, a slide to the left would outlast the test.
		AnimationClip left = new AnimationClip { length = button == "Report" ? 100.0f : 0.5f };
		post.animation_slideOut.AddClip(left, "SlideOutPanelLeftShrink");
		// This post's 5.5 s of waiting sets its bonus at 31; each later post waits 1 s, for a
		// bonus of 46. 131 and 146 are a minimum of 100 plus those bonuses.
		EngineHost.RunFor(5.5f);
		Assert.True(Click(post, button));
		Assert.Equal(explanation != null, Explaining());
		if (explanation != null)
		{
			Assert.StartsWith(explanation, scene.Equality.explanationText.text);
			EngineHost.RunFor(1.0f);
			// The post stays in the feed while its explanation is open.
			Assert.True(post);
			Assert.True(scene.Click("Explanation/Close"));
		}
		EngineHost.RunFor(1.0f);
		Assert.False(post);
		left.length = 0.5f;
		Assert.False(Explaining());

		while (Posts().Length > 0)
			Answer(Posts()[0].GetCorrectResult() != 0 ? "Accept" : "Ignore");
		Assert.True(scene.Equality.summary.gameObject.activeInHierarchy);
		// A reported post drops out of the count, hence 4 / 4.
		Assert.Equal(summary, scene.Equality.summary.correctText.text);
		// -1 skips the score check for the Report cases.
		if (total >= 0)
			Assert.Equal(total, GeneralData.savedData.scoresList.Single(e => e.topicID == 9).roundScores[0]);
	}
}
