// The start: Unity's player for the game. It loads scene "SceneSplashScreen" and runs frames in real
// time until told to quit, applying the commands it reads from standard input between frames, one
// a frame:
//   tap PATH         press and release the tk2dUIItem at that object path (names joined by '/')
//   type PATH TEXT   set the text of the tk2dUITextInput at that path
//   wait SECONDS     run that many seconds of frames before the next command
//   look             print the scene's name and the active objects that show text, and the buttons,
//                    with their paths
//   quit             end (as does the end of input)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
	const float FRAME = 1f / 60f;

	static int Main()
	{
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) commands.Add(line);
			commands.Add("quit");
		});
		reader.IsBackground = true;
		reader.Start();

		// The game's scripts, as Unity's player loads its script assembly.
		System.Reflection.Assembly.Load("Game");
		Engine.LoadScene("SceneSplashScreen");
		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		long waitFrames = 0;
		while (!Engine.quitRequested)
		{
			string line;
			if (waitFrames == 0 && commands.TryTake(out line))
			{
				waitFrames = Apply(line.Trim());
				if (Engine.quitRequested) return 0;
			}
			Engine.Step(FRAME);
			frames++;
			if (waitFrames > 0) waitFrames--;
			double ahead = frames * FRAME - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		return 0;
	}

	/// <summary>Applies one command; returns how many frames to run before the next one.</summary>
	static long Apply(string line)
	{
		if (line.Length == 0) return 0;
		string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "quit":
				Engine.Quit();
				return 0;
			case "wait":
				float secs;
				if (parts.Length < 2 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out secs))
				{
					Console.WriteLine("> wait needs a number of seconds");
					return 0;
				}
				return (long)Math.Round(secs / FRAME);
			case "look":
				Look();
				return 0;
			case "tap":
			{
				GameObject go = parts.Length > 1 ? Engine.FindPath(parts[1]) : null;
				tk2dUIItem item = go == null ? null : go.GetComponent<tk2dUIItem>();
				if (item == null) Console.WriteLine("> no button at " + (parts.Length > 1 ? parts[1] : "?"));
				else if (!item.Tap()) Console.WriteLine("> " + parts[1] + " does not respond");
				return 0;
			}
			case "type":
			{
				GameObject go = parts.Length > 1 ? Engine.FindPath(parts[1]) : null;
				tk2dUITextInput input = go == null ? null : go.GetComponent<tk2dUITextInput>();
				if (input == null) Console.WriteLine("> no text input at " + (parts.Length > 1 ? parts[1] : "?"));
				else input.Text = parts.Length > 2 ? parts[2] : string.Empty;
				return 0;
			}
			default:
				Console.WriteLine("> unknown command: " + parts[0] + " (tap, type, wait, look, quit)");
				return 0;
		}
	}

	static void Look()
	{
		Console.WriteLine("> scene " + Application.loadedLevelName);
		foreach (GameObject root in Engine.Roots())
		{
			if (!root.activeInHierarchy) continue;
			foreach (tk2dTextMesh label in root.GetComponentsInChildren<tk2dTextMesh>())
			{
				if (!string.IsNullOrEmpty(label.text)) Console.WriteLine(">   " + Engine.PathOf(label.gameObject) + ": " + label.text.Replace("\n", " / "));
			}
			foreach (tk2dUITextInput input in root.GetComponentsInChildren<tk2dUITextInput>())
			{
				Console.WriteLine(">   " + Engine.PathOf(input.gameObject) + " [input]: " + input.Text);
			}
			foreach (tk2dUIItem button in root.GetComponentsInChildren<tk2dUIItem>())
			{
				if (button.enabled) Console.WriteLine(">   " + Engine.PathOf(button.gameObject) + " [button]");
			}
		}
	}
}
