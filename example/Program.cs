/*
 * Parses options into SceneOptions, starts the engine on a player data folder and builds the
 * scene, then drives frames from a loop on this thread. A background thread reads standard input
 * lines into a concurrent queue. The loop takes at most one command per pass unless a wait is
 * pending, and Run carries out each one against the scene. When input ends and the queue is empty,
 * the loop asks the application to quit. It stops once EngineHost reports QuitRequested.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as Unity would: builds the scene, then runs frames in real time (about 30 a
/// second) on this thread while another thread reads typed commands and queues them here.
/// Debug output goes to the console (the engine stand-in writes each line there).
/// </summary>
public static class Program
{
	const string Usage = "options: --offline | --server http://127.0.0.1:PORT, --panel NAME, --debug-button, --data DIR, --minigame NAME\n"
		+ "commands: click BUTTON, type FIELD TEXT, toggle NAME on|off, key KEYCODE, wait SECONDS, show, pause, resume, notify TITLE, quit";

	/// <summary>
	/// Shared by the reader thread and the frame loop; ConcurrentQueue needs no lock.
	/// </summary>
	static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
	/// <summary>
	/// volatile, so the loop sees the reader's end-of-input flag.
	/// </summary>
	static volatile bool inputClosed;

	public static int Main(string[] args)
	{
		SceneOptions o = new SceneOptions();
		string data = "playerdata";
		for (int i = 0; i < args.Length; i++)
		{
			// next is null for the last argument, so a trailing "--server" sets Server to null.
			string next = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--offline": o.Offline = true; break;
				case "--server": o.Server = next; i++; break;
				case "--panel": o.FirstPanel = next; i++; break;
				case "--debug-button": o.DebugButton = true; break;
				case "--data": data = next; i++; break;
				case "--minigame": o.Minigame = next; i++; break;
				default:
					Console.WriteLine(Usage);
					// Any unknown argument prints the usage and stops: exit code 0 for --help, 1
					// otherwise.
					return args[i] == "--help" ? 0 : 1;
			}
		}

		EngineHost.Init(Path.GetFullPath(data));
		Scene scene;
		try
		{
			scene = GameScene.Build(o);
		}
		catch (ArgumentException e)
		{
			Console.WriteLine(e.Message);
			return 1;
		}

		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Enqueue(line.Trim());
			inputClosed = true;
		});
		// A background thread lets the process end while ReadLine still blocks.
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0.0;
		double waitUntil = 0.0;
		bool paused = false;
		while (!EngineHost.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			// While a wait is pending no command is taken, but frames keep running.
			if (now >= waitUntil)
			{
				if (commands.TryDequeue(out string command))
				{
					if (command.StartsWith("wait "))
						waitUntil = now + double.Parse(command.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
					else
						Run(scene, command, ref paused);
				}
				else if (inputClosed)
				{
					// Input ended and every queued command has run.
					Application.Quit();
				}
			}
			if (!paused && !EngineHost.QuitRequested)
				EngineHost.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			// About 30 passes a second.
			Thread.Sleep(33);
		}
		return 0;
	}

	static void Run(Scene scene, string command, ref bool paused)
	{
		if (command.Length == 0 || command.StartsWith("#"))
			return;
		string[] w = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		// arg is everything after the first word, trimmed. "type Email a b" gives w = type, Email,
		// "a b" and arg "Email a b".
		string arg = command.Length > w[0].Length ? command.Substring(w[0].Length).Trim() : string.Empty;
		try
		{
			switch (w[0])
			{
				case "click":
					// click takes the whole rest as the button's name, so the name may contain
					// spaces.
					Button b = scene.Find<Button>(arg);
					Console.WriteLine(b == null ? "> no button " + arg : EngineHost.Click(b) ? "> clicked " + Scene.PathOf(b.transform) : "> not clickable " + arg);
					break;
				case "type":
					// The field name is one word and the text is the rest, empty when missing.
					scene.Type(w[1], w.Length > 2 ? w[2] : string.Empty);
					break;
				case "toggle":
					// Anything but "on" turns the toggle off. A missing name or state throws and
					// is printed by the catch.
					scene.Find<Toggle>(w[1]).isOn = w[2] == "on";
					break;
				case "key":
					EngineHost.PressKey(Enum.Parse<KeyCode>(arg, true));
					break;
				case "show":
					Console.Write(scene.Describe());
					break;
				case "pause":
					paused = true;
					EngineHost.Pause(true);
					break;
				case "resume":
					paused = false;
					EngineHost.Pause(false);
					break;
				case "notify":
					OneSignal.DeliverNotificationForHost(arg);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Console.WriteLine(Usage);
					break;
			}
		}
		catch (Exception e)
		{
			// A failing command is printed, and the loop goes on to the next one.
			Console.WriteLine("> " + command + ": " + e.Message);
		}
	}
}
