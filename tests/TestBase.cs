using System;
using System.IO;
using System.Collections.Generic;
using BestHTTP;
using CourseServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestBase : IDisposable
{
	protected readonly string dir;
	// Every Debug line logged during the test.
	protected readonly List<string> log = new List<string>();
	protected Scene scene;
	// The course server stand-in, when a test starts one.
	protected WebApplication app;
	protected string url;
	protected CourseState server;

	protected TestBase()
	{
		dir = Directory.CreateTempSubdirectory("gametest").FullName;
		EngineHost.Init(dir);
		EngineHost.Logged += log.Add;
		GeneralData.savedData = new GeneralData.GeneralData_SavedData();
		GeneralData.debugInfo = new GeneralData.DebugInfo();
		GeneralData.SalesVersion = false;
		GeneralData.SalesVersionAllTopics = false;
		GeneralData.SalesVersion_Login = false;
		GeneralData.devVersion_NoInternet = false;
		GameDataJSON_Data.data = null;
	}

	public virtual void Dispose()
	{
		EngineHost.Logged -= log.Add;
		app?.DisposeAsync().AsTask().Wait();
		Directory.Delete(dir, true);
	}

	protected void StartServer(int port = 0)
	{
		(app, url, server) = CourseServerHost.Start(port);
	}

	protected bool Active(string panel)
	{
		return scene.Panel(panel).activeInHierarchy;
	}

	// Sends the request and runs frames until its answer has been handled.
	protected static HTTPResponse Answer(Action<OnRequestFinishedDelegate> send)
	{
		HTTPResponse answer = null;
		bool done = false;
		send((request, response) => { answer = response; done = true; });
		Assert.True(EngineHost.RunUntil(() => done, 200f));
		return answer;
	}

	// Signs in with the game's own calls, as the sign-in screen would; the registration is saved.
	protected void SignIn()
	{
		GeneralData.localOnlySavedData.UserEmailAddress = "ann@example.com";
		Assert.True(GeneralData.DecodeLoginRequest(Answer(GeneralData.SendLoginRequest).DataAsText));
		GeneralData.localOnlySavedData.UserEnteredPin = server.ConfirmationCodeFor("ann@example.com");
		Assert.True(GeneralData.DecodePinCodeResponse(Answer(GeneralData.SendPinCode).DataAsText));
	}

	protected static QD_Question Question(string correct, params string[] wrong)
	{
		QD_Question q = new QD_Question { question = "Q", correct = new Answer_Explain { answer = correct } };
		foreach (string w in wrong)
		{
			q.wrong.Add(new Answer_Explain { answer = w });
		}
		return q;
	}

	// A topic whose rounds 0 and 1 hold one group per flag (true = required), one question each.
	protected static QD_Topic Topic(uint id, params bool[] required)
	{
		QD_Topic t = new QD_Topic { topicID = id, heading = "T" + id, round = new Round[] { new Round(), new Round() } };
		foreach (Round r in t.round)
		{
			for (int g = 0; g < required.Length; g++)
			{
				QuestionGroup qg = new QuestionGroup { questionID = (uint)g, requiredQuestion = required[g] };
				qg.question.Add(Question("right", "wrong 1", "wrong 2"));
				r.questionGroup.Add(qg);
			}
		}
		return t;
	}

	// Loads a course of these topics with a minigame of topic 99, and a fresh shuffled order.
	protected static void LoadCourse(params QD_Topic[] topics)
	{
		GameDataJSON data = new GameDataJSON();
		data.quiz = new QD_Topics { topic = new List<QD_Topic>(topics) };
		data.minigame = new Minigame_DAPR_Data { topicID = 99 };
		GameDataJSON_Data.data = data;
		GeneralData.savedData.shuffledQuestionsData = new ShuffledQuestions(data);
	}
}
