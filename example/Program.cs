/*
 * Drives the game from typed lines. Main builds the scene once with Scene.Load. Run turns each
 * line into a touch, a key, a wait or a changed value, and Application.Step advances the game by
 * fixed frames. Show then reads labels, bars and scene objects back into one printed line. Game
 * time moves only when a line asks for frames, and a line that fails to parse prints the usage
 * text while the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The host's part: loads the level's scene, reads the player's input as typed lines, runs frames
// and prints one line of what the screen shows after each.
public class Program {
	public const float Frame = 1 / 30f;

	public static void Main (string[] args) {
		// Makes float.Parse and ToString ("0.00") use a dot on any machine, so "0.5" parses and
		// prints as 0.50 whatever the locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Application.isEditor = args.Contains ("--editor");
		GameScreen screen = Scene.Load ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			// Only parse errors are caught: an unknown command, too few words, a bad number or an
			// unknown key name (Enum.Parse throws ArgumentException). Anything else the game
			// throws ends the program.
			try {
				Run (line);
				Console.WriteLine (Show (screen));
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				Console.WriteLine ("? down|move|up ID X Y, key Escape|P, wait SECONDS, set NAME VALUE");
			}
		}
	}

	public static void Run (string line) {
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words [0]) {
		case "set":
			// set returns before the Step at the end of Run, so it takes no game time.
			Set (words [1], int.Parse (words [2]));
			return;
		case "wait":
			float seconds = float.Parse (words [1]);
			// Starting at half a frame rounds to the nearest frame count: wait 1 runs 30 frames,
			// wait 0.02 runs one frame and wait 0.01 runs none.
			for (float t = Frame / 2; t < seconds; t += Frame) {
				Application.Step (Frame);
			}
			return;
		case "key":
			Input.PressKey (Enum.Parse<KeyCode> (words [1]));
			break;
		case "down":
		case "move":
		case "up":
			TouchPhase phase = words [0] == "down" ? TouchPhase.Began : words [0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
			Input.SetTouch (int.Parse (words [1]), new Vector2 (float.Parse (words [2]), float.Parse (words [3])), phase);
			break;
		default:
			throw new FormatException (line);
		}
		// Key and touch commands get exactly one frame, in which the game's Update sees them
		// before Step clears the key and drops lifted touches.
		Application.Step (Frame);
	}

	// A saved number as Data holds it, or a static that earlier screens leave, such as ItemInfo.Bomb_Counter.
	static void Set (string name, int value) {
		// Without a dot, the name is a saved int set through Data. With one, it is a public static
		// field of a game type, such as Map.LevelCurrent. A type or field that isn't found, or one
		// that can't hold an int, counts as a bad line.
		string[] parts = name.Split ('.');
		if (parts.Length == 1) {
			Data.SetData (name, value);
			return;
		}
		FieldInfo field = typeof (GameScreen).Assembly.GetType (parts [0])?.GetField (parts [1]);
		if (field == null) {
			throw new FormatException (name);
		}
		field.SetValue (null, value);
	}

	public static string Show (GameScreen screen) {
		List<string> shown = new List<string> ();
		shown.Add ("t " + Time.time.ToString ("0.00") + " | gold " + Text (screen.goldLabel));
		if (screen.targetLabel.gameObject.activeSelf) {
			shown.Add ("target " + Text (screen.targetLabel));
		}
		shown.Add ("ammo " + Text (screen.bulletCurrentLabel) + " " + Text (screen.bulletReservesLabel) + " | bombs " + Text (screen.bombItemLabel) + " health " + Text (screen.healthItemLabel) + " | hp " + Percent (screen.playerHpBar));
		if (screen.hpBar.gameObject.activeSelf) {
			shown.Add ("enemy hp " + Percent (screen.hpBar));
		}
		// Dead enemies stay in the scene for DeadTime after dying, so the Hp filter leaves them
		// out.
		IEnumerable<string> enemies = screen.enemyLayer.GetComponentsInChildren<Enemy> (false).Where (e => e.Hp > 0).Select (e => e.enemyId + ":" + e.Hp + "@" + e.transform.position.x.ToString ("0.0"));
		shown.Add ("enemies [" + string.Join (" ", enemies) + "]");
		Gun gun = screen.pistol.gameObject.activeSelf ? screen.pistol : GameObject.Find ("Gun")?.GetComponent<Gun> ();
		int inHand = Enumerable.Range (0, screen.weapon.transform.childCount).First (i => screen.weapon.transform.GetChild (i).gameObject.activeSelf);
		shown.Add ("gun " + inHand + " " + (gun == null ? "away" : gun.gunState.ToString ()));
		Vector3 camera = Camera.main.transform.position;
		shown.Add ("camera " + camera.x.ToString ("0.00") + "," + camera.y.ToString ("0.00") + " | music " + (GameObject.Find ("BgMusic").GetComponent<AudioSource> ().isPlaying ? "playing" : "off") + " | ads " + BridgeHelper.asked);
		foreach (string shownObject in new string[] { "Help", "Knob", "Headshot", "PauseLayer", "SettingLayer", "Toast" }) {
			if (GameObject.Find (shownObject) != null) {
				shown.Add (shownObject.ToLower ());
			}
		}
		if (Application.loadedLevelName != null) {
			shown.Add ("loaded " + Application.loadedLevelName + (FinishScreen.isWin ? " win " : " loss ") + FinishScreen.kill + " kills");
		}
		if (Application.capturedScreenshot != null) {
			shown.Add ("screenshot " + Application.capturedScreenshot);
		}
		return string.Join (" | ", shown);
	}

	static string Text (EvmeTo.LabelGui label) {
		return label.GetComponent<TextMesh> ().text;
	}

	static string Percent (HpBar bar) {
		// The fill's x scale as a whole percent: 0.456 shows 46%. Math.Round rounds halves to
		// even, so 0.125 shows 12%.
		return Math.Round (bar.transform.GetChild (0).localScale.x * 100) + "%";
	}
}
