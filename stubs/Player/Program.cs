// The start: Unity's player for the game on a touch device. It loads scene "SceneSplashScreen" and
// runs frames in real time until told to quit, applying the commands it reads from standard input
// between frames (see Apply). A point X,Z is a point on the ground, projected through the main
// camera; a finger's move takes several frames, and the next command waits for it. The game
// server's accounts and the PlayerPrefs are kept in a save file between starts; the optional
// argument is the web sign-in id.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

static class Program
{
	const float FRAME = 1f / 60f;
	/// <summary>Pixels a finger moves in a frame.</summary>
	const float FINGER_STEP = 6f;
	const string HELP = "tap, hold, type, drag, touch, two, wait, look, quit";

	/// <summary>The save file: the game server's accounts and the PlayerPrefs.</summary>
	static readonly string SAVE = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IslandRTS", "save.json");

	class Save
	{
		public List<GameServer.Account> accounts = new List<GameServer.Account>();
		public Dictionary<string, int> prefs = new Dictionary<string, int>();
	}

	/// <summary>What the fingers do in each of the next frames, one a frame.</summary>
	static readonly Queue<Action> sMoves = new Queue<Action>();

	static int Main(string[] args)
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
		Load();
		if (args.Length > 0) ((OB2SocialWeb)OB2Social.Instance).mSignInId = args[0];
		Engine.LoadScene("SceneSplashScreen");
		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		long waitFrames = 0;
		while (!Engine.quitRequested)
		{
			string line;
			if (waitFrames == 0 && sMoves.Count == 0 && commands.TryTake(out line))
			{
				try { waitFrames = Apply(line.Trim()); }
				catch (Exception e) { UnityEngine.Debug.LogException(e); }
				if (Engine.quitRequested) break;
			}
			if (sMoves.Count > 0)
			{
				try { sMoves.Dequeue()(); }
				catch (Exception e) { UnityEngine.Debug.LogException(e); }
			}
			Engine.Step(FRAME);
			frames++;
			if (waitFrames > 0) waitFrames--;
			double ahead = frames * FRAME - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		Store();
		return 0;
	}

	static void Load()
	{
		if (!File.Exists(SAVE)) return;
		Save save = JsonConvert.DeserializeObject<Save>(File.ReadAllText(SAVE));
		GameServer.Server.Restore(save.accounts);
		foreach (KeyValuePair<string, int> kv in save.prefs) PlayerPrefs.SetInt(kv.Key, kv.Value);
	}

	static void Store()
	{
		Save save = new Save { accounts = GameServer.Server.Accounts() };
		foreach (KeyValuePair<string, object> kv in PlayerPrefs.all) if (kv.Value is int) save.prefs[kv.Key] = (int)kv.Value;
		Directory.CreateDirectory(Path.GetDirectoryName(SAVE));
		File.WriteAllText(SAVE, JsonConvert.SerializeObject(save, Formatting.Indented));
	}

	/// <summary>Applies one command; returns how many frames to run before the next one.</summary>
	static long Apply(string line)
	{
		if (line.Length == 0) return 0;
		string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "quit":
				Engine.Quit();
				return 0;
			case "wait":
				float secs;
				if (parts.Length < 2 || !Number(parts[1], out secs))
				{
					Console.WriteLine("> wait needs a number of seconds");
					return 0;
				}
				return (long)Math.Round(secs / FRAME);
			case "look":
				Look();
				return 0;
			case "tap":
			case "hold":
			{
				// a finger on the button: down, held (hold PATH SECONDS), up
				float held = 0f;
				if (parts[0] == "hold" && (parts.Length < 3 || !Number(parts[2], out held))) return Usage("hold PATH SECONDS");
				tk2dUIItem item = Button(parts);
				if (item == null) return 0;
				if (!item.Press())
				{
					Console.WriteLine("> " + parts[1] + " does not respond");
					return 0;
				}
				Input.SetMouse(Input.mousePosition, true);
				for (long i = (long)Math.Round(held / FRAME); i > 0; i--) sMoves.Enqueue(() => { });
				sMoves.Enqueue(() =>
				{
					Input.SetMouse(Input.mousePosition, false);
					item.Release();
				});
				return 0;
			}
			case "type":
			{
				GameObject go = parts.Length > 1 ? Engine.FindPath(parts[1]) : null;
				tk2dUITextInput input = go == null ? null : go.GetComponent<tk2dUITextInput>();
				if (input == null) Console.WriteLine("> no text input at " + (parts.Length > 1 ? parts[1] : "?"));
				else input.Text = parts.Length > 2 ? line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2] : string.Empty;
				return 0;
			}
			case "drag":
			{
				// one finger: pressed on a button or a point, moved through the points, lifted
				if (parts.Length < 3) return Usage("drag BUTTON-PATH|X,Z X,Z [X,Z ...]");
				Vector3 from;
				bool fromPoint = Point(parts[1], out from);
				tk2dUIItem item = fromPoint ? null : Button(parts);
				if (!fromPoint && item == null) return 0;
				List<Vector2> pts = new List<Vector2>();
				// from a button, the finger starts where the UI camera shows it
				if (item != null) pts.Add(tk2dUIManager.Instance.UICamera.WorldToScreenPoint(item.transform.position));
				for (int i = fromPoint ? 1 : 2; i < parts.Length; i++)
				{
					Vector3 p;
					if (!Point(parts[i], out p)) return Usage("drag BUTTON-PATH|X,Z X,Z [X,Z ...]");
					pts.Add(Camera.main.WorldToScreenPoint(p));
				}
				if (item != null && !item.Press())
				{
					Console.WriteLine("> " + parts[1] + " does not respond");
					return 0;
				}
				Fingers(new[] { pts[0] }, TouchPhase.Began);
				for (int i = 1; i < pts.Count; i++)
				{
					Vector2 a = pts[i - 1], b = pts[i];
					int steps = Math.Max(4, (int)Math.Ceiling((b - a).magnitude / FINGER_STEP));
					for (int s = 1; s <= steps; s++) Fingers(new[] { Vector2.Lerp(a, b, s / (float)steps) }, TouchPhase.Moved);
				}
				Lift(new[] { pts[pts.Count - 1] }, item);
				return 0;
			}
			case "touch":
			{
				// one finger down on the point and lifted
				Vector3 p;
				if (parts.Length < 2 || !Point(parts[1], out p)) return Usage("touch X,Z");
				Vector2[] at = { Camera.main.WorldToScreenPoint(p) };
				Fingers(at, TouchPhase.Began);
				Lift(at, null);
				return 0;
			}
			case "two":
			{
				// two fingers 200 pixels apart about the screen's centre, moved together (pan DX DY
				// in pixels), apart (pinch PIXELS, negative closes) or around (twist DEGREES,
				// counter-clockwise), then lifted
				float[] v = new float[2];
				bool ok = parts.Length > 2;
				for (int i = 2; ok && i < parts.Length && i < 4; i++) ok = Number(parts[i], out v[i - 2]);
				Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2), half = new Vector2(100, 0);
				Func<float, Vector2[]> at;
				switch (ok ? parts[1] : string.Empty)
				{
					case "pan": at = t => new[] { c - half + t * new Vector2(v[0], v[1]), c + half + t * new Vector2(v[0], v[1]) }; break;
					case "pinch": at = t => new[] { c - half * (1 + t * v[0] / 200), c + half * (1 + t * v[0] / 200) }; break;
					case "twist":
						at = t =>
						{
							float a = t * v[0] * Mathf.Deg2Rad;
							Vector2 r = new Vector2(half.x * Mathf.Cos(a), half.x * Mathf.Sin(a));
							return new[] { c - r, c + r };
						};
						break;
					default: return Usage("two pan DX DY | two pinch PIXELS | two twist DEGREES");
				}
				Fingers(at(0), TouchPhase.Began);
				const int STEPS = 12;
				for (int s = 1; s <= STEPS; s++) Fingers(at(s / (float)STEPS), TouchPhase.Moved);
				Lift(at(1), null);
				return 0;
			}
			default:
				return Usage(HELP);
		}
	}

	static long Usage(string usage)
	{
		Console.WriteLine("> usage: " + usage);
		return 0;
	}

	/// <summary>The button at the path in parts[1], or null (and says so).</summary>
	static tk2dUIItem Button(string[] parts)
	{
		GameObject go = parts.Length > 1 ? Engine.FindPath(parts[1]) : null;
		tk2dUIItem item = go == null ? null : go.GetComponent<tk2dUIItem>();
		if (item == null) Console.WriteLine("> no button at " + (parts.Length > 1 ? parts[1] : "?"));
		return item;
	}

	static bool Number(string text, out float v)
	{
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
	}

	/// <summary>Reads "X,Z" as a point on the ground.</summary>
	static bool Point(string text, out Vector3 p)
	{
		string[] xz = text.Split(',');
		float x = 0f, z = 0f;
		bool ok = xz.Length == 2 && Number(xz[0], out x) && Number(xz[1], out z);
		p = new Vector3(x, 0f, z);
		return ok;
	}

	/// <summary>A frame with these fingers (screen points) down.</summary>
	static void Fingers(Vector2[] pts, TouchPhase phase)
	{
		Touch[] touches = new Touch[pts.Length];
		for (int i = 0; i < pts.Length; i++) touches[i] = new Touch { fingerId = i, position = pts[i], phase = phase, deltaTime = FRAME };
		sMoves.Enqueue(() => Input.SetTouches(touches));
	}

	/// <summary>The fingers lift from where they are; then the button pressed with them, if any, is
	/// released.</summary>
	static void Lift(Vector2[] pts, tk2dUIItem item)
	{
		Fingers(pts, TouchPhase.Ended);
		sMoves.Enqueue(() =>
		{
			Input.SetTouches();
			if (item != null) item.Release();
		});
		sMoves.Enqueue(() => { });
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
				if (button.canTouch) Console.WriteLine(">   " + Engine.PathOf(button.gameObject) + " [button]");
			}
		}
		// the units and structures on the field
		foreach (AbstractRTSObject obj in UnityEngine.Object.FindObjectsOfType<AbstractRTSObject>())
		{
			UnitBase unit = obj as UnitBase;
			UnitStructure structure = obj as UnitStructure;
			string type = unit != null ? unit.unitType.ToString() : structure != null ? structure.type.ToString() : obj.name;
			Vector3 p = obj.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, ">   {0} {1} at {2:0},{3:0} hp {4:0}", obj.faction, type, p.x, p.z, obj.hitPoints));
		}
	}
}
