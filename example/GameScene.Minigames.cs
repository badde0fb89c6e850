/*
 * Builds the minigame area: an intro panel, one minigame panel holding either the conversation
 * game (DAPR) or the Equality feed, and the review panel. SceneOptions.Minigame decides which
 * game: only "MinigameEquality" picks the feed, and any other value, null included, builds DAPR.
 * Each builder creates child objects, adds the game's components and fills their fields. Both
 * games use the PlaceholderPanel on the minigame panel as their parentPanel. Summary and
 * PostButton are shared helpers, and BuildReview runs whichever game is built.
 */
using UnityEngine;
using UnityEngine.UI;

// The minigame panels: the intro (tagged "panel", GeneralData.panelMinigame), the course's
// minigame (DAPR conversations or the Equality feed, after --minigame) and the review tabs.
public static partial class GameScene
{
	static partial void BuildMinigames(Scene s, SceneOptions o)
	{
		GameObject intro = Panel(s, "MinigameIntro");
		intro.tag = "panel";
		MinigameIntro introPanel = intro.AddComponent<MinigameIntro>();
		Label(intro, "Title", "Minigame: " + s.Loader.courseData.minigameName);
		Btn(intro, "Play", "[Continue]", introPanel.PanelButtonPressed);
		// The topic screens are not in the commit: the main panel opens the minigame directly, as
		// the topic being played (its score goes to that topic).
		UnityEngine.Events.UnityAction open = Go(s.Panel("Main"), intro);
		Btn(s.Panel("Main"), "Minigame", s.Loader.courseData.minigameName, () =>
		{
			// GameDataJSON_Data.data is read at click time, so the minigame data must be loaded by
			// then; the minigame's score then counts for that topic.
			ComplianceGame.SetTopicByID(GameDataJSON_Data.data.minigame.topicID);
			open();
		});

		GameObject panel = Panel(s, "Minigame");
		// The intro's Continue goes through nextObject to the minigame panel built next.
		introPanel.nextObject = panel;
		PlaceholderPanel parent = panel.AddComponent<PlaceholderPanel>();
		// This is the same test BuildManagers uses to name the minigame "Social feed", so the name
		// and the built game agree.
		if (o.Minigame == "MinigameEquality")
			BuildEquality(s, panel, parent);
		else
			BuildDapr(s, panel, parent);
		// The review panel is built for either game.
		BuildReview(s);
	}

	static void BuildDapr(Scene s, GameObject panel, PlaceholderPanel parent)
	{
		GameObject game = Obj("DAPR", panel);
		Minigame_DAPR d = s.Dapr = game.AddComponent<Minigame_DAPR>();
		d.parentPanel = parent;
		d.introLines = new[]
		{
			"People will come to you with questions.",
			"Pick the answer that keeps the company and its customers safe.",
			"Answer quickly: the faster you are, the more points you get."
		};

		GameObject world = d.sceneObject = Obj("World", game);
		// One visitor object is shared: every scene's VisitorSpot points at it rather than owning
		// a copy.
		GameObject visitor = Obj("Visitor", world);
		d.scenes = new Minigame_DAPR_Scene[2];
		for (int i = 0; i < d.scenes.Length; i++)
		{
			GameObject sc = Obj("Scene" + (i + 1), world);
			d.scenes[i] = sc.AddComponent<Minigame_DAPR_Scene>();
			Minigame_DAPR_SceneObject spot = Obj("VisitorSpot", sc).AddComponent<Minigame_DAPR_SceneObject>();
			spot.thisGameObject = visitor;
			// Spots are 200 units apart along world x: Scene1's at 0, Scene2's at 200.
			spot.transform.position = new Vector3(200.0f * i, 0.0f, 0.0f);
		}
		d.thisCamera = Obj("Camera", game).AddComponent<Camera>();

		GameObject bubble = Obj("SpeechBubble", game);
		// The speech bubble is a plain object made with new, not a component, and is stored as the
		// only element of speechBubble.
		Minigame_DAPR.MinigameDAPRSpeechBubble speech = new Minigame_DAPR.MinigameDAPRSpeechBubble();
		speech.bubble = bubble.AddComponent<EMOpenCloseMotion>();
		speech.speechText = Tmp(bubble, "Text", string.Empty);
		speech.bubble.Close(true);
		d.speechBubble = new[] { speech };

		d.answers = new EMOpenCloseMotion[3];
		for (int i = 0; i < d.answers.Length; i++)
		{
			// Copies the loop index so each lambda captures its own value: AnswerSlot1 calls
			// AnswerButton(0) and AnswerSlot3 calls AnswerButton(2). A C# for variable is shared,
			// so capturing i would give all three buttons 3.
			int answer = i;
			GameObject slot = Obj("AnswerSlot" + (i + 1), game);
			d.answers[i] = slot.AddComponent<EMOpenCloseMotion>();
			// The label is null, so Btn adds no Text child; the TextMeshPro text added next is the
			// answer's caption.
			Button b = Btn(slot, "Answer" + (i + 1), null, () => d.AnswerButton(answer));
			b.gameObject.AddComponent<ColourPingPongImage>();
			Tmp(b.gameObject, "Text", string.Empty);
			d.answers[i].Close(true);
		}

		GameObject countdown = d.countDownBar = Obj("Countdown", game);
		d.countDown = countdown.AddComponent<CountdownBar>();
		d.countDown.bar = countdown.AddComponent<Image>();
		d.countDown.timeText = Tmp(countdown, "Time", string.Empty);

		GameObject tutorial = Obj("Tutorial", game);
		d.tutorialPanel = tutorial.AddComponent<EMOpenCloseMotion>();
		GameObject box = Obj("Box", tutorial);
		d.tutorialPanelBox = box.AddComponent<EMOpenCloseMotion>();
		d.tutorialPanelText = Tmp(box, "Text", string.Empty);
		Btn(box, "Next", "[Next]", d.NextTutorialLine);

		GameObject wrong = Obj("Wrong", game);
		d.wrongPanel = wrong.AddComponent<EMOpenCloseMotion>();
		d.wrongPanelText = Tmp(wrong, "Text", string.Empty);
		// Shown again with SetActive after it was closed: UIAnimReset reopens its motion.
		wrong.AddComponent<UIAnimReset>();
		// Continue hides the wrong panel with SetActive and then asks the game for its next
		// question.
		Btn(wrong, "Continue", "[Continue]", () =>
		{
			wrong.SetActive(false);
			d.NextQuestion();
		});
		GameObject right = Obj("Right", game);
		d.rightPanel = right.AddComponent<EMOpenCloseMotion>();
		d.rightPanelText = Tmp(right, "Text", "Well done!");

		d.correctParent = Obj("CorrectParent", game);
		// Built inactive under the game as the template for the "Correct!" object, with EndAfter
		// and its text already attached.
		d.correctPrefab = Obj("Correct", game, false);
		d.correctPrefab.AddComponent<EndAfter>();
		Tmp(d.correctPrefab, "Text", "Correct!");

		d.summary = Summary(game, d.SummaryDone);

		GameObject overlay = Obj("Overlay", game);
		d.sceneOverlay = overlay.AddComponent<EMOpenCloseMotion>();
		// OverlayEnd sits on the game object and gets both the minigame and its overlay motion.
		OverlayEnd end = game.AddComponent<OverlayEnd>();
		end.minigame = d;
		end.motion = d.sceneOverlay;
	}

	/// <summary>
	/// Makes the summary used by both games: a title, empty correct and score texts for the game to
	/// fill, and a Done button calling the handler passed in.
	/// </summary>
	static MinigameSummary Summary(GameObject game, UnityEngine.Events.UnityAction done)
	{
		GameObject go = Obj("Summary", game);
		Label(go, "Title", "[Summary]");
		MinigameSummary summary = go.AddComponent<MinigameSummary>();
		summary.correctText = Tmp(go, "Correct", string.Empty);
		summary.scoreText = Tmp(go, "Score", string.Empty);
		Btn(go, "Done", "[Done]", done);
		return summary;
	}

	static void BuildEquality(Scene s, GameObject panel, PlaceholderPanel parent)
	{
		GameObject game = Obj("Equality", panel);
		Minigame_Equality e = s.Equality = game.AddComponent<Minigame_Equality>();
		e.parentPanel = parent;
		e.countdownTime = 15.0f;
		e.minimumPointsPerQuestion = 100;
		// Feed first, then messages: the array order is the tab order the game sees.
		e.socialTabs = new[] { Obj("TabFeed", game), Obj("TabMessages", game) };
		// The posts' faces and pictures by name (no art is shipped, so none is found).
		game.AddComponent<SpriteNameMapping>();

		GameObject countdown = Obj("Countdown", game);
		e.countDown = countdown.AddComponent<CountdownBar>();
		e.countDown.bar = countdown.AddComponent<Image>();
		e.countDown.timeText = Tmp(countdown, "Time", string.Empty);

		GameObject view = Obj("ScrollView", game);
		e.scrollRect = view.AddComponent<ScrollRect>();
		// Content is nested as ScrollView/Viewport/Content. Its VerticalLayoutGroup stacks the
		// posts, and DIEQ_vLayout is the same transform the ScrollRect scrolls.
		GameObject content = Obj("Content", Obj("Viewport", view));
		content.AddComponent<VerticalLayoutGroup>();
		e.scrollRect.content = (RectTransform)content.transform;
		e.DIEQ_vLayout = content.transform;

		// The post template: the feed makes one copy per question under the content.
		GameObject post = e.dummyPanel = Obj("Post", game, false);
		post.AddComponent<CanvasGroup>();
		Minigame_MediaPanel media = post.AddComponent<Minigame_MediaPanel>();
		Animation slide = post.AddComponent<Animation>();
		// Adds two empty 0.5-second clips under the names the slide-out plays by, so those names
		// exist on the Animation. The clips have no curves, so they move nothing.
		foreach (string clip in new[] { "SlideOutPanelLeftShrink", "SlideOutPanelRightShrink" })
		{
			AnimationClip c = new AnimationClip();
			c.name = clip;
			c.length = 0.5f;
			slide.AddClip(c, clip);
		}
		// Both slide-out fields point at the same Animation, which holds both clips.
		media.animation_slideOut = slide;
		media.animation_slideOutLeft = slide;
		media.personsFace = Obj("Face", post).AddComponent<Image>();
		media.personsName = Label(post, "Name", string.Empty);
		media.timeSincePost = Label(post, "Time", string.Empty);
		media.bodyText = Label(post, "Body", string.Empty);
		GameObject image = Obj("BodyImage", post);
		media.bodyImage = image.AddComponent<Image>();
		image.AddComponent<LayoutElement>().minWidth = 500.0f;
		// Each remove list holds one object: the body text's object in one and the image object in
		// the other.
		media.bodyTextRemoves = new System.Collections.Generic.List<GameObject> { media.bodyText.gameObject };
		media.bodyImageRemoves = new System.Collections.Generic.List<GameObject> { image };
		// One button per post kind. The kind tells the shared PostButton component which action
		// the button is.
		PostButton(post, media, "Accept", "[Accept]", global::PostButton.Kind.Accept);
		PostButton(post, media, "Ignore", "[Ignore]", global::PostButton.Kind.Ignore);
		PostButton(post, media, "Report", "[Report]", global::PostButton.Kind.Report);

		GameObject tutorial = Obj("Tutorial", game);
		e.tutorial = tutorial.AddComponent<EMOpenCloseMotion>();
		Tmp(tutorial, "Text", "Accept the posts that belong in a work feed and ignore the others. Report a post to skip it.");
		Btn(tutorial, "Done", "[Done]", e.TutorialDone);

		GameObject explanation = Obj("Explanation", game);
		e.explanation = explanation.AddComponent<EMOpenCloseMotion>();
		// The explanation starts closed. Its Close button calls HandleWrongAnswer, so leaving the
		// explanation goes on as after a wrong answer.
		e.explanation.Close(true);
		e.explanationText = Tmp(explanation, "Text", string.Empty);
		Btn(explanation, "Close", "[Continue]", e.HandleWrongAnswer);

		e.summary = Summary(game, e.SummaryDone);
		// Unlike DAPR's summary, this one starts inactive.
		e.summary.gameObject.SetActive(false);
	}

	static void PostButton(GameObject post, Minigame_MediaPanel media, string name, string label, PostButton.Kind kind)
	{
		// Btn gets no click handler here, so the only behaviour comes from the PostButton
		// component with its post and kind.
		PostButton b = Btn(post, name, label, null).gameObject.AddComponent<PostButton>();
		b.post = media;
		b.kind = kind;
	}

	// The review tabs (Minigame_AML) with a tutorial of Tutorial elements walking through one tab.
	static void BuildReview(Scene s)
	{
		GameObject panel = Panel(s, "Review");
		Minigame_AML aml = s.Aml = panel.AddComponent<Minigame_AML>();
		Minigame_AML_TabHandler[] tabs = new Minigame_AML_TabHandler[2];
		// One title per tab, in the same order as the tabs array.
		string[] titles = { "Payment to a consultant", "Gift from a supplier" };
		for (int i = 0; i < tabs.Length; i++)
		{
			GameObject tab = Obj("Tab" + (i + 1), panel);
			tab.AddComponent<Image>();
			Minigame_AML_TabHandler h = tabs[i] = tab.AddComponent<Minigame_AML_TabHandler>();
			h.Title = Tmp(tab, "Title", titles[i]);
			h.Image = Obj("Picture", tab).AddComponent<Image>();
			h.Text = Tmp(tab, "Text", "Accept or reject this item.");
			h.acceptIcon = Tmp(tab, "AcceptIcon", "(accepted)").gameObject;
			h.acceptIcon.SetActive(false);
			h.rejectIcon = Tmp(tab, "RejectIcon", "(rejected)").gameObject;
			h.rejectIcon.SetActive(false);
			// The points text is hidden while DisplayScore finds it: the text and its Outline are on
			// the points object itself.
			h.points = Tmp(tab, "Points", string.Empty).gameObject;
			h.points.AddComponent<Outline>();
			h.points.SetActive(false);
			// The tab number in the name (Accept1, Reject2) keeps button names unique across tabs,
			// so they can be told apart by name.
			h.buttonGood = Btn(tab, "Accept" + (i + 1), "[Accept]", h.OnClickedToggleGood).gameObject;
			h.buttonGood.AddComponent<ColourPingPongImage>();
			h.buttonNo = Btn(tab, "Reject" + (i + 1), "Reject", h.OnClickedToggle).gameObject;
			h.buttonNo.AddComponent<ColourPingPongImage>();
			// Three fixed colours the tab handler picks from: grey for neutral, green for
			// positive, red for negative.
			h.colorNeutral = new Color(0.85f, 0.85f, 0.85f);
			h.colorPositive = new Color(0.2f, 0.75f, 0.2f);
			h.colorNegative = new Color(0.85f, 0.2f, 0.2f);
		}

		GameObject root = Obj("ReviewTutorial", panel);
		aml.minigameTutorial = new Minigame_AML.MinigameTutorial();
		aml.minigameTutorial.root = root;
		aml.minigameTutorial.elements = new GameObject[2];
		// The count 2 matches tabs.Length; step i points at tab i's title, text and button.
		for (int i = 0; i < 2; i++)
		{
			// Active at load: each element hides itself in Awake until the tutorial shows it.
			GameObject el = aml.minigameTutorial.elements[i] = Obj("Step" + (i + 1), root);
			Tutorial t = el.AddComponent<Tutorial>();
			// Step 1 is the accept example and its decision is tab 1's Accept button. Step 2's
			// decision is tab 2's Reject button, and the last text line follows the same split.
			t.good = i == 0;
			t.time = 1.0f;
			t.question = tabs[i].Title.gameObject;
			t.answer = tabs[i].Text.gameObject;
			t.decision = (i == 0 ? tabs[i].buttonGood : tabs[i].buttonNo);
			t.questionHighlight = Obj("QuestionHighlight", el);
			t.answerHighlight = Obj("AnswerHighlight", el);
			// Four empty overlay slots; none is filled here.
			t.overlays = new GameObject[4];
			string[] lines = { "Each tab is an item to review.", "Read what it is about.", "Then read the details.", i == 0 ? "Accept it if it is fine." : "Reject it if it is not." };
			foreach (string line in lines)
				t.texts.Add(Tmp(el, "Line", line));
		}
	}
}
