/*
 * Runs the game with no real host: builds the scene, starts the stage given as the first argument
 * (stage 1 by default), then steps frames paced by Time.deltaTime. A background thread pushes each
 * standard-input line onto a concurrent queue. The frame loop takes at most one line per frame,
 * and none while a wait is counting down. TryRun turns each line into a board, stage, shop or ad
 * call until quit or end of input.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using ChartboostSDK;
using UnityEngine;

/// <summary>
/// The start: does the host's part. Builds the scene, starts a stage, runs frames at about 60 a
/// second and turns lines of standard input into touches and shop taps.
/// </summary>
public static class Program
{
	private const string USAGE = "commands: swap x1 y1 x2 y2 | wait N | board | stage N | buy METHOD | interstitial | video | quit";

	public static int Main(string[] args)
	{
		Scene.Build(1080, 1920);
		// Exit code 1 when the stage cannot be loaded; the old stage is kept.
		if (!Scene.StartStage(args.Length > 0 ? int.Parse(args[0]) : 1)) {
			return 1;
		}
		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				input.Enqueue(line);
			}
			// End of input becomes a quit, so the loop ends with exit code 0.
			input.Enqueue("quit");
		});
		// As a background thread, a reader blocked in ReadLine does not keep the process alive
		// after Main returns.
		reader.IsBackground = true;
		reader.Start();
		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		int waitFrames = 0;
		while (true) {
			Engine.Frame();
			frames++;
			string command;
			if (waitFrames > 0) {
				waitFrames--;
			} else if (input.TryDequeue(out command) && !TryRun(command.Trim().Split(' '), ref waitFrames)) {
				return 0;
			}
			// How far the loop is ahead of real time. With deltaTime 1/60, frame 60 is due at 1000
			// ms, so at 900 ms elapsed it sleeps 100.
			long ahead = (long)(frames * 1000 * Time.deltaTime) - clock.ElapsedMilliseconds;
			if (ahead > 0) {
				Thread.Sleep((int)ahead);
			}
		}
	}

	/// <summary>
	/// Runs a command; a missing or mistyped number answers with the usage line.
	/// </summary>
	private static bool TryRun(string[] words, ref int waitFrames)
	{
		try {
			return Run(words, ref waitFrames);
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			Console.WriteLine(USAGE);
			return true;
		}
	}

	private static bool Run(string[] words, ref int waitFrames)
	{
		GameEngine engine = GameEngine.GetInstance();
		// Split always yields at least one word, so an empty line falls to default.
		switch (words[0]) {
		case "swap":
			bool moved = engine.SwitchCubes(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4]));
			Console.WriteLine(moved ? "swap: move made" : "swap: no move");
			break;
		case "wait":
			waitFrames = int.Parse(words[1]);
			break;
		case "board":
			for (int x = 0; x < engine.row; x++) {
				string line = "";
				for (int y = 0; y < engine.colum; y++) {
					line += engine._data[x, y].ToString().PadLeft(4);
				}
				Console.WriteLine(line);
			}
			break;
		case "stage":
			Scene.StartStage(int.Parse(words[1]));
			break;
		case "buy":
			// Finds a public parameterless method of IAPConnection by the given name; an unknown
			// name prints usage.
			MethodInfo buy = typeof(IAPConnection).GetMethod(words[1], Type.EmptyTypes);
			if (buy == null) {
				goto default;
			}
			buy.Invoke(IAPConnection.GetInstance(), null);
			break;
		case "interstitial":
			AdBannerManager.GetInstance().ShowInterstitialAD();
			break;
		case "video":
			Chartboost.showRewardedVideo(CBLocation.Default);
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine(USAGE);
			break;
		}
		return true;
	}
}
