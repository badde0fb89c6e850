/*
 * Tests of the course media download. Each test starts the app against the local course server
 * with Start, then runs the download panel with Download. It then checks the files saved under
 * persistentDataPath, the progress-bar samples and the log lines that Fetches counts. A test
 * changes the server's course JSON, media root, delays, failures or missing files before a later
 * Start, so the app sees the change on its next load. The constructor and Dispose reset the static
 * reachability, request timeout and forced-reload flag, so one test's settings do not carry into
 * the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CourseServer;
using UnityEngine;
using Xunit;

public class MediaDownloadTests : TestBase
{
	public MediaDownloadTests()
	{
		// Reachability and the request timeout are static and some tests change them, so they are
		// set here and set again in Dispose.
		StartServer();
		EngineHost.InternetReachable = true;
		BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromSeconds(60);
	}

	public override void Dispose()
	{
		EngineHost.InternetReachable = true;
		BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromSeconds(60);
		GeneralData.bForceVideoLoad = false;
		base.Dispose();
	}

	static string Saved(string name)
	{
		// The tests expect each downloaded file directly under persistentDataPath, named by the
		// last segment of its URL.
		return Path.Combine(Application.persistentDataPath, name);
	}

	// A start of the app: the scene, the course from the server, the saved download state (loading stage 7).
	void Start()
	{
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Server = url, FirstPanel = "SignIn" });
		// If no course is saved yet, Load returns false, and the test waits, with a limit of 100,
		// for the question data to finish loading from the server.
		Assert.True(GameDataJSON_Data.Load() || EngineHost.RunUntil(() => !QuizQuestionsData.bIsLoading, 100));
		scene.Videos.LoadVideoData();
		// Clearing the log here makes Fetches count only what the next Download requests, not what
		// start-up logged.
		log.Clear();
	}

	// Opens the download panel and starts the download, as a screen would; the callback closes the panel.
	(bool ok, bool noNetwork) Download(List<float> bar = null)
	{
		(bool, bool)? result = null;
		GameObject panel = scene.Panel("VideoDownload");
		panel.SetActive(true);
		// result stays null until the callback runs, and that is what ends the wait below.
		scene.VideoDownload.StartDownload((ok, noNetwork) =>
		{
			result = (ok, noNetwork);
			panel.SetActive(false);
		});
		Assert.True(EngineHost.RunUntil(() =>
		{
			// One bar sample per step; callers drop NaN samples before checking the order.
			bar?.Add(scene.VideoDownload.progressBar.fillAmount);
			return result != null;
		}, 300));
		return result.Value;
	}

	int Fetches(string what)
	{
		// Counts log lines by prefix; for example, a restart with nothing changed gives 0 for both
		// the video and the subtitle prefixes.
		return log.Count(l => l.StartsWith(what));
	}

	[Fact]
	public void StartDownload_FetchesEachTopicsVideoAndSubtitles()
	{
		Start();
		List<float> bar = new List<float>();
		Assert.Equal((true, false), Download(bar));

		foreach (QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
		{
			// Only each topic's first asset is checked; a URL ending in /media/anti_bribery.mp4 is
			// expected as the saved file anti_bribery.mp4.
			foreach (string name in new[] { topic.mediaAssets[0].video_url, topic.mediaAssets[0].subtitles_url }.Select(Path.GetFileName))
			{
				Assert.Equal(Media.Get(server, name), File.ReadAllBytes(Saved(name)));
			}
		}
		// Each video (1.0 to 1.4 MB) comes in 512 KB fragments; the bar rises to 1.
		Assert.True(Fetches("VideoPartDownloaded - state is Processing") >= 3);
		float[] shown = bar.Where(f => !float.IsNaN(f)).ToArray();
		// Comparing the samples with a sorted copy of themselves asserts that the bar never moves
		// back.
		Assert.Equal(shown.OrderBy(f => f), shown);
		Assert.Equal(1.0f, shown.Last());
		var saved = playerPrefsLoadSave.Load<TopicVideoManagerMP4.TopicAnimations>("TopicAnimationsData_bin", true);
		// No saved entry needing data means the next start has nothing left to fetch.
		Assert.All(saved.topicAnimations, t => Assert.False(t.NeedToDownloadData()));
	}

	[Fact]
	public void Restart_FetchesOnlyAChangedUrlOrSize()
	{
		Start();
		Download();
		Start();
		Assert.Equal((true, false), Download());
		// A second start with nothing changed on the server makes no video or subtitle request.
		Assert.Equal(0, Fetches("Downloading video from") + Fetches("Download subtitles at"));

		// The server now names another video for topic 1 and serves topic 2's video at another size.
		string media = Directory.CreateDirectory(Saved("server")).FullName;
		// 700000 zero bytes give anti_bribery.mp4 a size different from the saved copy, while its
		// URL stays the same.
		byte[] resized = new byte[700000];
		File.WriteAllBytes(Path.Combine(media, "anti_bribery.mp4"), resized);
		lock (server.Lock)
		{
			// Pointing MediaRoot at the test folder makes the server serve the resized file.
			server.MediaRoot = media;
			server.Course["quiz"]["topic"][0]["mediaAssets"][0]["video_download_url"] = url + "/media/data_protection_v2.mp4";
		}
		Start();
		Assert.Equal((true, false), Download());
		// Two fetches: the renamed video of topic 1 and the resized video of topic 2. The old
		// data_protection.mp4 is removed.
		Assert.Equal(2, Fetches("Downloading video from"));
		Assert.False(File.Exists(Saved("data_protection.mp4")));
		Assert.Equal(Media.Get(server, "data_protection_v2.mp4"), File.ReadAllBytes(Saved("data_protection_v2.mp4")));
		Assert.Equal(resized, File.ReadAllBytes(Saved("anti_bribery.mp4")));
	}

	[Fact]
	public void ForcedReload_ReplacesTheFiles()
	{
		Start();
		Download();
		// With the flag set, the second Download fetches again even though the saved state needs
		// nothing.
		GeneralData.bForceVideoLoad = true;
		Assert.Equal((true, false), Download());
		Assert.Equal(Media.Get(server, "anti_bribery.mp4"), File.ReadAllBytes(Saved("anti_bribery.mp4")));
	}

	// The first topic has no asset; the second has its video twice: it is fetched once and the bar rises to 1.
	[Fact]
	public void TopicsWithNoOrARepeatedAsset()
	{
		lock (server.Lock)
		{
			server.Course["quiz"]["topic"][0]["mediaAssets"] = new JsonArray();
			JsonArray assets = server.Course["quiz"]["topic"][1]["mediaAssets"].AsArray();
			// A JsonNode can have only one parent, so the asset is deep-cloned before it is added
			// a second time.
			assets.Add(assets[0].DeepClone());
		}
		Start();
		List<float> bar = new List<float>();
		Assert.Equal((true, false), Download(bar));
		Assert.Equal(Media.Get(server, "anti_bribery.mp4"), File.ReadAllBytes(Saved("anti_bribery.mp4")));
		Assert.Equal(1.0f, bar.Last());
	}

	// The topic's first video is still coming when its second ends, and then times out.
	[Fact]
	public void TopicWithAVideoStillComing_IsNotDone()
	{
		lock (server.Lock)
		{
			JsonArray assets = server.Course["quiz"]["topic"][0]["mediaAssets"].AsArray();
			JsonNode late = assets[0].DeepClone();
			late["video_download_url"] = url + "/media/late.mp4";
			// Inserting at index 0 makes the slow video the topic's first asset.
			assets.Insert(0, late);
		}
		// A delay of 3 against a 2-second timeout lets the other video finish first, and then this
		// request times out.
		server.Delays["/media/late.mp4"] = 3;
		BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromSeconds(2);
		Start();
		Assert.Equal((false, false), Download());
	}

	[Fact]
	public void Subtitle404_CountsAsNone()
	{
		server.MissingMedia.Add("speaking_up.srt");
		Start();
		Assert.Equal((true, false), Download());
		// A 404 for subtitles still counts as success, and no file is written.
		Assert.False(File.Exists(Saved("speaking_up.srt")));
		Start();
		Assert.Equal((true, false), Download());
		// On restart, the missing subtitles are not requested again.
		Assert.Equal(0, Fetches("Download subtitles at"));

		// The server names other subtitles for the topic: they are fetched.
		lock (server.Lock)
		{
			server.Course["quiz"]["topic"][2]["mediaAssets"][0]["subtitles_url"] = url + "/media/speaking_up_v2.srt";
		}
		Start();
		Assert.Equal((true, false), Download());
		// A new subtitle URL is requested exactly once.
		Assert.Equal(1, Fetches("Download subtitles at"));
	}

	[Fact]
	public void VideoThatFails_ReportsFailure()
	{
		server.Delays["/media/anti_bribery.mp4"] = 5;
		BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromSeconds(1);
		Start();
		Assert.Equal((false, false), Download());
		// GetLastError keeps the text of the failure that ended the download.
		Assert.Contains("timed out", scene.Videos.GetLastError());
	}

	// An error status for a subtitle (other than 404) or a video: a failure, and no file saved.
	[Theory]
	[InlineData("speaking_up.srt", 500)]
	[InlineData("anti_bribery.mp4", 404)]
	public void ErrorStatus_ReportsFailure(string file, int status)
	{
		// Failures maps a request path to the status that the server answers with.
		server.Failures["/media/" + file] = status;
		Start();
		Assert.Equal((false, false), Download());
		Assert.False(File.Exists(Saved(file)));
	}

	[Fact]
	public void NoNetwork_SuccessOnlyWhenNothingIsLeft()
	{
		Start();
		EngineHost.InternetReachable = false;
		// With no network and files still to fetch, the result is (false, true).
		Assert.Equal((false, true), Download());
		EngineHost.InternetReachable = true;
		Start();
		Download();
		Start();
		EngineHost.InternetReachable = false;
		// After a full download, going offline still reports success, with noNetwork set.
		Assert.Equal((true, true), Download());
	}

	[Fact]
	public void LoadTexture_FetchesOnceThenUsesTheCache()
	{
		Start();
		string logo = url + "/media/course_logo.png";
		bool? ok = null;
		TextureFromWeb web = new TextureFromWeb();
		web.LoadTexture(logo, (b, tex) => ok = b);
		Assert.True(EngineHost.RunUntil(() => ok != null, 100));
		Assert.True(web.IsTextureLoaded());
		Assert.Equal(4, web.texture.width);
		// The glob *_course_logo.png with Single asserts that exactly one cached copy was written,
		// under a prefixed name.
		Assert.Equal(Media.Get(server, "course_logo.png"), File.ReadAllBytes(Directory.GetFiles(Application.persistentDataPath, "*_course_logo.png").Single()));

		// The server has it no more: the second load is from the device.
		server.MissingMedia.Add("course_logo.png");
		TextureFromWeb cached = new TextureFromWeb();
		cached.LoadTexture(logo, (b, tex) => ok = b && tex.height == 4);
		Assert.True(ok);
		Assert.True(cached.IsTextureLoaded());
		// This log line shows that the second load came from the device copy, not from the server.
		Assert.Contains("loaded from speedy local cache.", log);
	}

	[Fact]
	public void LoadTexture_ReportsAFailedDownload()
	{
		server.MissingMedia.Add("course_logo.png");
		bool? ok = null;
		new TextureFromWeb().LoadTexture(url + "/media/course_logo.png", (b, tex) => ok = b);
		Assert.True(EngineHost.RunUntil(() => ok != null, 100));
		Assert.False(ok);
	}

	[Fact]
	public void LoadTexture_SameNameAtAnotherUrl_IsFetched()
	{
		int loads = 0;
		new TextureFromWeb().LoadTexture(url + "/media/a/logo.png", (b, tex) => loads++);
		Assert.True(EngineHost.RunUntil(() => loads == 1, 100));
		new TextureFromWeb().LoadTexture(url + "/media/b/logo.png", (b, tex) => loads++);
		Assert.True(EngineHost.RunUntil(() => loads == 2, 100));
		// The same file name at a different URL must not be served from the cache.
		Assert.DoesNotContain("loaded from speedy local cache.", log);
	}

	[Fact]
	public void TestScript_ParsesTheDownloadedSubRip()
	{
		Start();
		Download();
		string srt = Saved("speaking_up.srt");
		GameObject go = new GameObject("test");
		// The test component reads the SubRip file at pathToSrtFile during the frame below; it
		// must log output and no exception.
		go.AddComponent<test>().pathToSrtFile = srt;
		EngineHost.Frame(0.1f);
		Assert.Contains(log, l => l.StartsWith("Output "));
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
	}
}
