/*
 * Builds the game scene from the options, runs 60 frames, prints player 1, and then reads commands
 * from standard input line by line until it ends. Each line is split into words; the first word
 * picks an entry from the commands table, and the rest go to its handler. The handlers share the
 * scene, the touches still on the screen and the list of connected joysticks, and they advance
 * time only through Frames. A failing command prints its message with its usage, and the loop goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The example host: builds the scene, runs the game a second, then runs typed commands from
/// standard input until its end. Options: --prefs FILE, --platform NAME, --screen WxH,
/// --displays N (monitors), --version-server MINBUILD (the game's version server on this machine
/// answers MINBUILD).
/// </summary>
static partial class Program
{
	/// <summary>
	/// One entry in the command table: the usage text of the arguments, the help text, and the
	/// handler that receives the words after the command name.
	/// </summary>
	class Command
	{
		public string args, text;
		public Action<string[]> run;
		public Command(string args, string text, Action<string[]> run) { this.args = args; this.text = text; this.run = run; }
	}

	static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>
	{
		{ "frames", new Command("N", "advance N frames (1/60 s each)", a => Frames(Int(a, 1))) },
		{ "key", new Command("down|up|tap KEYCODE", "hold, release or tap (down, a frame, up, a frame) a key", Key) },
		{ "mouse", new Command("move X Y | down|up BUTTON | axis DX DY", "move the mouse (pixels), press a button, or set the Mouse X/Y axes (kept until set again)", Mouse) },
		{ "touch", new Command("down|move|up ID X Y", "put finger ID down, move it or lift it (pixels)", TouchCmd) },
		{ "joy", new Command("connect NAME | axis J AXIS VALUE | button J B down|up", "connect joystick J (from 1), move its axis (1..10) or press its button (0..19)", Joy) },
		{ "press", new Command("OBJECT COMPONENT METHOD [ARG]", "call a public method of a named object's component, as a UI button does", Press) },
		{ "wait", new Command("SECONDS", "run frames paced to the wall clock (the version check and the ads count real time)", Wait) },
		{ "focus", new Command("in|out", "the game window gains or loses focus", Focus) },
		{ "version", new Command("", "print the version check, the ask box, the ad calls and the money", a => VersionState()) },
		{ "weather", new Command("[NAME|random]", "make a weather preset current (Day, Fog, Night) or step to the next now and then; print the world", WeatherCmd) },
		{ "release", new Command("", "run the release checks over the level and its prefabs", Release) },
		{ "looks", new Command("[shadows]", "print each car's paint, materials, shadows and engine sound; shadows switches each car's shadow LOD", Looks) },
		{ "tools", new Command("textures|curve|gizmo|lines|roll [CAR]", "texture overview, curve printer, gizmo cube, screen lines (TestRotateLocal), Space roll of a car (Test_RollingForCar; player 1's control by default)", Tools) },
		{ "state", new Command("", "print each player's state", a => State()) },
		{ "drive", new Command("[PLAYER]", "print the player's car (on foot the nearest: engine, lights, door) and camera (slot, fov, pose, the head shown or hidden)", Drive) },
		{ "race", new Command("start NAME | stop", "start a time race by name (as the race menu would) or stop the one under way", RaceCmd) },
		{ "damage", new Command("rocket|mine|bron|fix|show", "hit player 1's car (or the parked DamageCar) as a rocket or mine does, show its shield, fix it or show it", Damage) },
		{ "players", new Command("[N]", "set the split-screen player count (1..4; player 1 keyboard, the others joysticks 1..3, connect them first), as the game's menu would; print each player's view and input", Players) },
		{ "settings", new Command("", "list the open settings page's widgets: label, value, centre on the screen (click it with the mouse); then the quality level and blend weights in force", SettingsPage) },
		{ "touchs", new Command("", "print player 1's touch controls: layout, centre on the screen, pressed", TouchsState) },
		{ "wheel", new Command("ITEM", "pick a weapon wheel item (e.g. Car_Fix, Car_Weapones): hold Select, move the mouse to it, let go", Wheel) },
		{ "weapons", new Command("", "print every car's health, kills, nitro and weapons, the mines lying, the money and the escape menu", a => WeaponsState()) },
		{ "traffic", new Command("", "print the traffic pools (used, free) and each car and person in use: position, speed, next waypoint", a => TrafficState()) },
		{ "click", new Command("NAME", "click a shown UI control by name (garage, buy menu; a paint sprite by its sprite's name), as the mouse would", ClickCmd) },
		{ "set", new Command("NAME VALUE | NAME R G B", "drag a shown slider to VALUE or pick a colour (0..1) for a colour control", SetCmd) },
		{ "look", new Command("", "print player 1's car look, paint layers, the garage and buy menu and the shown UI controls", a => LookState()) },
		{ "help", new Command("", "list the commands", a => Help()) },
	};

	/// <summary>
	/// Set once in Main before any command runs; the handlers look up objects by name through it.
	/// </summary>
	static SceneBuilder scene;
	/// <summary>
	/// Fingers still on the screen, keyed by finger id. TouchCmd adds and changes them, and Frames
	/// settles or removes them after each frame.
	/// </summary>
	static Dictionary<int, Touch> touches = new Dictionary<int, Touch>();
	/// <summary>
	/// Joystick names in the order they were connected; the index in this list is the joystick
	/// number minus one.
	/// </summary>
	static List<string> joysticks = new List<string>();

	static int Main(string[] args)
	{
		string prefs = Path.Combine(Path.GetTempPath(), "example.prefs");
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		int w = 1280, h = 720, displays = 1;
		// Options are read in pairs. A lone final word is ignored, and any unknown option prints
		// the usage and exits with code 1 before the scene is built.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs")
				prefs = args[i + 1];
			else if (args[i] == "--platform")
				platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1], true);
			else if (args[i] == "--screen")
			{
				// "1280x720" splits into width 1280 and height 720.
				string[] wh = args[i + 1].Split('x');
				w = int.Parse(wh[0]);
				h = int.Parse(wh[1]);
			}
			else if (args[i] == "--displays")
				displays = int.Parse(args[i + 1]);
			else if (args[i] == "--version-server")
				VersionServerOption(args[i + 1]);
			else
			{
				Console.Error.WriteLine("usage: example [--prefs FILE] [--platform NAME] [--screen WxH] [--displays N] [--version-server MINBUILD]");
				return 1;
			}
		}

		scene = SceneBuilder.Build(prefs, platform, w, h);
		// Creates one Display for each requested monitor, after the scene exists.
		Display.displays = Enumerable.Range(0, displays).Select(d => new Display()).ToArray();
		// 60 frames is one second at 1/60 s per frame, so the scene settles before the first
		// print.
		Frames(60);
		PrintPlayer(0);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// A null separator splits on any whitespace, and empty entries are dropped, so runs of
			// spaces do not make empty words.
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with "#" are skipped.
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			Command c;
			if (!commands.TryGetValue(words[0], out c))
			{
				Console.WriteLine("unknown command '" + words[0] + "' (help lists them)");
				continue;
			}
			try
			{
				// The handler receives only the words after the command name.
				c.run(words.Skip(1).ToArray());
			}
			catch (Exception e)
			{
				// Any exception from a handler, including a parse failure or an index out of range
				// from missing words, is printed with the usage, and the loop continues.
				Console.WriteLine(words[0] + ": " + e.Message + " (usage: " + words[0] + " " + c.args + ")");
			}
		}
		return 0;
	}

	/// <summary>
	/// Argument positions are 1-based: Int(a, 1) parses a[0].
	/// </summary>
	static int Int(string[] a, int i) { return int.Parse(a[i - 1]); }
	/// <summary>
	/// Parsed with the invariant culture, so "0.5" reads the same in every locale.
	/// </summary>
	static float Float(string[] a, int i) { return float.Parse(a[i - 1], System.Globalization.CultureInfo.InvariantCulture); }
	static bool Down(string s)
	{
		if (s != "down" && s != "up")
			throw new ArgumentException("expected down or up, got '" + s + "'");
		return s == "down";
	}

	/// <summary>Frames; after each, touches that began or moved rest and lifted ones go.</summary>
	static void Frames(int n)
	{
		// After each host frame, every touch is set to Stationary with zero delta, so Began, Moved
		// and Ended are seen for exactly one frame. Touch is a struct, so r is changed as a copy
		// and written back, while the Ended check reads the phase from before the frame.
		for (int i = 0; i < n; i++)
		{
			Host.Frame();
			foreach (Touch t in touches.Values.ToArray())
			{
				Touch r = t;
				r.phase = TouchPhase.Stationary;
				r.deltaPosition = Vector2.zero;
				if (t.phase == TouchPhase.Ended)
					touches.Remove(t.fingerId);
				else
					touches[t.fingerId] = r;
			}
			// The settled set is handed back to Input so the next frame sees it.
			Input.SetTouches(touches.Values.ToArray());
		}
	}

	static void Key(string[] a)
	{
		// Key names are parsed case-insensitively, e.g. "space" or "Space".
		KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
		if (a[0] == "tap")
		{
			// A tap spans two frames: down for one, then up for one.
			Input.SetKey(k, true);
			Frames(1);
			Input.SetKey(k, false);
			Frames(1);
		}
		else
			Input.SetKey(k, Down(a[0]));
	}

	static void Mouse(string[] a)
	{
		if (a[0] == "move")
			Input.SetMousePosition(new Vector3(Float(a, 2), Float(a, 3), 0));
		else if (a[0] == "axis")
		{
			Input.SetAxis("Mouse X", Float(a, 2));
			Input.SetAxis("Mouse Y", Float(a, 3));
		}
		else
			Input.SetMouseButton(Int(a, 2), Down(a[0]));
	}

	static void TouchCmd(string[] a)
	{
		// For "touch down 1 100 200", the id is 1 and the position is (100, 200).
		int id = Int(a, 2);
		Vector2 p = new Vector2(Float(a, 3), Float(a, 4));
		Touch t;
		bool had = touches.TryGetValue(id, out t);
		// A down replaces any touch already held under the same id and starts a new tap count.
		if (a[0] == "down")
			t = new Touch { fingerId = id, position = p, tapCount = TapCount(p), phase = TouchPhase.Began };
		else if (!had)
			throw new ArgumentException("finger " + id + " is not down");
		else
		{
			// The delta is measured from the previous position of that finger.
			t.deltaPosition = p - t.position;
			t.position = p;
			// A word other than "move" ends the touch; it stays in the set until the next frame
			// removes it.
			t.phase = a[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
		}
		t.deltaTime = Time.deltaTime;
		touches[id] = t;
		// touchSupported is set on every touch command, so the game sees a touch screen from the
		// first finger on.
		Input.touchSupported = true;
		Input.SetTouches(touches.Values.ToArray());
	}

	static void Joy(string[] a)
	{
		if (a[0] == "connect")
		{
			// The name is all the words after "connect" joined by spaces.
			joysticks.Add(string.Join(" ", a.Skip(1)));
			Input.SetJoystickNames(joysticks.ToArray());
		}
		else if (a[0] == "axis")
			Input.SetAxis("joystick " + Int(a, 2) + " axis " + Int(a, 3), Float(a, 4));
		else if (a[0] == "button")
			Input.SetKey(KeyCode.Joystick1Button0 + (Int(a, 2) - 1) * 20 + Int(a, 3), Down(a[3]));
		else
			throw new ArgumentException("expected connect, axis or button");
	}

	static void Press(string[] a)
	{
		GameObject go = scene.Find(a[0]);
		if (!go)
			throw new ArgumentException("no object named '" + a[0] + "'");
		// The component is matched by its type's simple name, and the first match is used.
		Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == a[1]);
		if (!c)
			throw new ArgumentException("'" + a[0] + "' has no " + a[1]);
		// The first public instance method whose name matches and whose parameter count equals the
		// number of words after the method name is chosen.
		MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == a[2] && x.GetParameters().Length == a.Length - 3);
		if (m == null)
			throw new ArgumentException(a[1] + " has no public method " + a[2] + " taking " + (a.Length - 3) + " argument(s)");
		// One argument is converted to the first parameter's type with the invariant culture, e.g.
		// "0.5" becomes a float; with no extra word the method is called without arguments.
		object[] arg = a.Length > 3 ? new[] { Convert.ChangeType(a[3], m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) } : null;
		m.Invoke(c, arg);
	}

	static void State()
	{
		// Only players that exist are printed, then the race state, which prints nothing when no
		// race is on.
		for (int i = 0; i < 4; i++)
			if (SceneBuilder.Player(i))
				PrintPlayer(i);
		RaceState();
	}

	/// <summary>What player i controls, where, how fast, its health, weapons, money and race progress.</summary>
	static void PrintPlayer(int i)
	{
		InputControl input = SceneBuilder.Player(i);
		Control c = input ? input.current : null;
		if (!c)
		{
			Console.WriteLine("player " + (i + 1) + ": controls nothing");
			return;
		}
		Vector3 p = c.transform.position;
		// A control without a rigidbody prints speed 0.
		Vector3 v = c.body ? c.body.velocity : Vector3.zero;
		// The speed is horizontal only: a velocity of (3, -9, 4) gives 5 m/s, which prints 18.0
		// km/h.
		float speed = new Vector2(v.x, v.z).magnitude * 3.6f;
		string weapons = string.Join(" ", c.weapones.Select(x => x.type + ":" + x.itemCount + (x.isNowSelect ? "*" : "")));
		string race = "-";
		// Race progress is shown only while a race exists and this player's AI is racing;
		// otherwise "-" is printed.
		if (Race.me && input.ai != null && input.ai.isAiRacing())
		{
			AI_Racing r = input.ai.GetAiRacing();
			race = "lap " + r.lap_complite + " done " + r.complite.ToString("0.00") + (r.is_finish ? " finished" : "");
		}
		Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"player {0}: controls {1} ({2}) at ({3:0.00}, {4:0.00}, {5:0.00}) speed {6:0.0} km/h health {7} weapons [{8}] money {9} race {10}",
			i + 1, c.name, c.GetType().Name, p.x, p.y, p.z, speed, c.live, weapons, Money.Count, race) + DamageState(c));
	}

	static void Help()
	{
		// Each command is printed with its usage, followed by its help text indented on the next
		// line.
		foreach (var kv in commands)
			Console.WriteLine(kv.Key + " " + kv.Value.args + "\n    " + kv.Value.text);
	}
}
