/*
 * Drives the game without a window: Scenes supplies the scene builders, Engine runs the frames,
 * and each stdin command becomes a few input changes with one frame after each change. At the
 * start and after every command, Print reads Logic, the menu components and the object tagged
 * Train for a status line. It then lists the visible texts, plus only the achievement popup,
 * sounds and addresses that are new since the last print.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part: registers the scene builders, loads scene 0, feeds input lines from stdin
/// into frames and prints what a player would see after each command.
///   key X | hold X | release X | click NAME | drag X1 Y1 X2 Y2 | focus off|on | wait S | quit
/// </summary>
static class Program {

	/// <summary>
	/// Indexed by Logic.world, Logic.GetMode() and the menu's train and world numbers, so their
	/// order must match those numbers.
	/// </summary>
	static readonly string[] trainNames = { "cart", "steam", "high_speed" };
	static readonly string[] worldNames = { "forest", "city", "cliff", "night" };
	/// <summary>
	/// How many entries of Engine.sounds and Engine.urls have already been printed; Print shows
	/// only the entries after these.
	/// </summary>
	static int soundsSeen, urlsSeen;
	static string lastPopup = "";

	static void Main (string[] args) {
		// The first argument picks the level generator that Scenes.Play adds: "preset",
		// "progressive", or the matrix one for any other value.
		Scenes.generator = args.Length > 0 ? args[0] : "matrix";
		Scenes.Register();
		Engine.LoadScene(0);
		Print();
		string line;
		// End of input or a blank line stops the loop, as quit does.
		while((line = Console.ReadLine()) != null && line.Trim().Length > 0) {
			var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Console.WriteLine("> " + string.Join(" ", a));
			try {
				if(!Run(a)) return;
			} catch(Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				Console.WriteLine("? " + e.Message);
			}
			Print();
		}
	}

	static bool Run (string[] a) {
		switch(a[0]) {
			case "key":
				// Press and release happen in separate frames, so scripts see the key held for
				// exactly one frame.
				var k = Key(a[1]);
				Engine.SetKey(k, true); Engine.Frame();
				Engine.SetKey(k, false); Engine.Frame();
				break;
			case "hold": Engine.SetKey(Key(a[1]), true); Engine.Frame(); break;
			case "release": Engine.SetKey(Key(a[1]), false); Engine.Frame(); break;
			case "click":
				var g = Engine.Objects().FirstOrDefault(o => o.name == a[1] && o.activeInHierarchy);
				if(g == null) { Console.WriteLine("? no object " + a[1]); break; }
				// The object's world position is turned into screen coordinates through the main
				// camera, so the click lands where the object is drawn.
				var p = Camera.main.WorldToScreenPoint(g.transform.position);
				Engine.SetMouse(p, true); Engine.Frame();
				Engine.SetMouse(p, false); Engine.Frame();
				break;
			case "drag":
				var from = new Vector3(F(a[1]), F(a[2]), 0);
				var to = new Vector3(F(a[3]), F(a[4]), 0);
				Engine.SetMouse(from, true); Engine.Frame();
				// Twenty held steps between the press and the release, 22 frames in all; drag 0 0
				// 100 0 moves the mouse 5 units per step.
				for(int i = 1; i <= 20; i++) { Engine.SetMouse(Vector3.Lerp(from, to, i / 20f), true); Engine.Frame(); }
				Engine.SetMouse(to, false); Engine.Frame();
				break;
			case "focus": Engine.SetFocus(a[1] != "off"); Engine.Frame(); break;
			case "wait": Engine.Wait(F(a[1])); break;
			case "quit": return false;
			default: Console.WriteLine("? commands: key X, hold X, release X, click NAME, drag X1 Y1 X2 Y2, focus off|on, wait S, quit"); break;
		}
		return true;
	}

	static T Find<T> () where T : Component => Engine.Objects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

	/// <summary>
	/// Case-insensitive, so "return" gives KeyCode.Return; an unknown name throws
	/// ArgumentException, which Main reports.
	/// </summary>
	static KeyCode Key (string name) => Enum.Parse<KeyCode>(name, true);

	static float F (string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Print () {
		var logic = GameObject.FindGameObjectWithTag("Logic")?.GetComponent<Logic>();
		var line = "scene " + SceneManager.GetActiveScene().buildIndex;
		if(logic != null)
			line += " | " + logic.GetState() + " | world " + worldNames[logic.world] + " | train " + trainNames[logic.GetMode()] + " | time " + logic.time.ToString("F1", CultureInfo.InvariantCulture);
		var menuRails = Find<MenuRails>();
		var menuWorld = Find<MenuBackground>();
		if(menuRails != null && menuWorld != null)
			line += " | menu: train " + trainNames[menuRails.train] + ", world " + worldNames[menuWorld.world] + " | camera at x " + Camera.main.transform.position.x.ToString("F1", CultureInfo.InvariantCulture);
		var train = GameObject.FindGameObjectWithTag("Train");
		if(train != null)
			line += " | train at x " + train.transform.position.x.ToString("F1", CultureInfo.InvariantCulture);
		Console.WriteLine(line);

		var ach = Achievements.instance;
		foreach(var go in Engine.Objects()) {
			var t = go.GetComponent<Text>();
			if(t == null || !go.activeInHierarchy || string.IsNullOrEmpty(t.text)) continue;
			// Texts under the achievement popup are left out here and printed together as one
			// achievement line below.
			if(ach != null && go.GetComponentInParent<Achievements>() == ach) continue;
			Console.WriteLine("  text " + go.name + ": " + t.text.Replace("\n", " / "));
		}
		if(ach != null) {
			var popup = string.Join(" / ", new[] { ach.title.text, ach.description.text, ach.description1.text, ach.description2.text }.Where(s => !string.IsNullOrEmpty(s)));
			if(popup != lastPopup && popup.Length > 0)
				Console.WriteLine("  achievement: " + popup);
			lastPopup = popup;
		}
		if(Engine.sounds.Count > soundsSeen) {
			// Repeated names among the new sounds are grouped, so a, a, b prints as "a x2, b".
			var played = Engine.sounds.Skip(soundsSeen).GroupBy(s => s).Select(s => s.Count() > 1 ? s.Key + " x" + s.Count() : s.Key);
			Console.WriteLine("  sounds: " + string.Join(", ", played));
			soundsSeen = Engine.sounds.Count;
		}
		for(; urlsSeen < Engine.urls.Count; urlsSeen++)
			Console.WriteLine("  url: " + Engine.urls[urlsSeen]);
	}
}
