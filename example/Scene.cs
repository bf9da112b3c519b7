/*
 * Builds the level's scene in code and returns its GameScreen with its fields filled: cameras,
 * crosshair, UI boxes, bars and labels, the pause and settings overlays, and the templates that
 * game code clones or loads by path. The helpers turn screen pixels into local units, so objects
 * sit where the UI camera maps touches. Templates leave the scene through Resources.Put. No Start
 * runs here; each script's Start runs on the first Application.Step, after all of this is set.
 */
using System;
using System.IO;
using UnityEngine;

// The host's part: the level's scene as the editor holds it. UI places are in screen pixels (x
// from the left, y from the bottom of the 800 x 480 screen), 100 to a unit around the origin.
public class Scene {
	public static GameScreen Load () {
		Application.NewScene ();
		GameObject mainCamera = Create ("Main Camera", null);
		Camera.main = mainCamera.AddComponent<Camera> ();
		// A half-height of 2.4 units over the 480-pixel screen makes 100 pixels a unit, matching
		// the helpers below: 2.4 × 2 / 480 = 0.01 units per pixel.
		Camera.main.orthographicSize = 2.4f;
		// The crosshair rides at the main camera's centre. Its 0.2-unit box is what touches enemy
		// boxes and sends CenterGun its trigger messages.
		GameObject crosshair = Create ("CenterGun", mainCamera);
		crosshair.AddComponent<BoxCollider2D> ().size = new Vector2 (0.2f, 0.2f);
		for (int i = 1; i <= 5; i++) {
			Create ("GunEffect" + i, crosshair).SetActive (false);
		}

		GameScreen screen = Create ("GameScreen", null).AddComponent<GameScreen> ();
		screen.centerGun = crosshair.AddComponent<CenterGun> ();
		screen.uiCamera = Create ("UI Camera", null).AddComponent<Camera> ();
		screen.uiCamera.orthographicSize = 2.4f;
		GameObject ui = Create ("UI", null);
		// Box takes its centre in pixels but its size in units: Shot is 120 pixels square, centred
		// at (720, 90).
		screen.shotBox = Box (ui, "Shot", 720, 90, 1.2f, 1.2f);
		screen.reloadBox = Box (ui, "Reload", 600, 50, 1, 0.8f);
		screen.bulletBox = Box (ui, "BuyBullets", 730, 200, 1, 0.8f);
		screen.switchBox = Box (ui, "Switch", 60, 50, 0.8f, 0.8f);
		screen.bombBox = Box (ui, "Bomb", 160, 50, 0.8f, 0.8f);
		screen.healthBox = Box (ui, "Health", 260, 50, 0.8f, 0.8f);
		screen.pauseBox = Box (ui, "Pause", 760, 440, 0.6f, 0.6f);
		screen.help = Create ("Help", ui);
		screen.knobTransform = Create ("Knob", ui).transform;
		screen.knobTransform.gameObject.SetActive (false);
		screen.hpBar = Bar (ui, "EnemyHpBar");
		screen.hpBar.gameObject.SetActive (false);
		screen.playerHpBar = Bar (ui, "PlayerHpBar");
		GameObject bloodPlayer = Create ("BloodPlayer", ui);
		bloodPlayer.AddComponent<SpriteRenderer> ();
		screen.bloodPlayer = bloodPlayer.AddComponent<EvmeTo.Actor> ();
		bloodPlayer.SetActive (false);
		screen.bulletCurrentLabel = Label (ui, "BulletCurrent");
		screen.bulletReservesLabel = Label (ui, "BulletReserves");
		screen.goldLabel = Label (ui, "Gold");
		screen.targetLabel = Label (ui, "Target");
		screen.healthItemLabel = Label (ui, "HealthItems");
		screen.bombItemLabel = Label (ui, "BombItems");
		GameObject weapon = Create ("Weapon", ui);
		for (int i = 0; i < 5; i++) {
			Create ("Weapon" + i, weapon);
		}
		screen.weapon = weapon.AddComponent<Weapon> ();
		screen.pistol = Create ("Pistol", ui).AddComponent<Gun> ();
		screen.pistol.gameObject.SetActive (false);
		GameObject throwBomb = Create ("ThrowBomb", ui);
		// The bomb must be ThrowBomb's first child, because StartThrowBomb takes child 0.
		Create ("Bomb", throwBomb).SetActive (false);
		throwBomb.AddComponent<EvmeTo.Actor> ();
		screen.throwBomb = throwBomb.AddComponent<ThrowBomb> ();

		GameObject pause = Create ("PauseLayer", ui);
		screen.pauseLayer = pause.AddComponent<PauseLayer> ();
		screen.pauseLayer.uiCamera = screen.uiCamera;
		// The button order gives the indices that listeners get: 0 Map, 1 Sound, 2 Resume.
		screen.pauseLayer.buttons = new BoxCollider2D[] { Box (pause, "Map", 250, 240, 1.2f, 0.8f), Box (pause, "Sound", 400, 240, 1.2f, 0.8f), Box (pause, "Resume", 550, 240, 1.2f, 0.8f) };
		pause.SetActive (false);
		GameObject setting = Create ("SettingLayer", ui);
		screen.settingLayer = setting.AddComponent<SettingLayer> ();
		screen.settingLayer.uiCamera = screen.uiCamera;
		screen.settingLayer.buttons = new BoxCollider2D[] { Box (setting, "Music", 400, 290, 1.2f, 0.8f), Box (setting, "Close", 400, 160, 1.2f, 0.8f) };
		setting.SetActive (false);

		GameObject target = Create ("Target", null);
		Create ("TargetIntro", target);
		screen.target = target.AddComponent<Target> ();
		screen.enemyLayer = Create ("EnemyLayer", null).AddComponent<EnemyLayer> ();
		GameObject enemy = Create ("Enemy", null);
		// Body and head are two boxes on one object, so they never trigger each other. The head
		// spans y 1.0 to 1.6 from the centre, above the body's -1 to 1.
		enemy.AddComponent<BoxCollider2D> ().size = new Vector2 (1, 2);
		BoxCollider2D head = enemy.AddComponent<BoxCollider2D> ();
		head.size = new Vector2 (0.6f, 0.6f);
		head.offset = new Vector2 (0, 1.3f);
		enemy.AddComponent<Enemy> ().head = head;
		// From here the enemy is only a template: Put takes it out of the scene and EnemyLayer
		// clones it.
		screen.enemyLayer.enemyPrefabs = Prefab (enemy);
		GameObject headshot = Create ("Headshot", null);
		headshot.AddComponent<EvmeTo.Actor> ();
		screen.headshotPrefabs = Prefab (headshot);
		GameObject bombZombie = Create ("BombZombie", null);
		bombZombie.AddComponent<EvmeTo.Actor> ();
		bombZombie.AddComponent<BombZombie> ();
		screen.bombZombiePrefabs = Prefab (bombZombie);
		GameObject blast = Create ("BombZombieEffect", null);
		screen.bombZombieEffectPrefabs = Prefab (blast);
		// Only Gun2 to Gun5 are put under Guns/; the pistol is the scene's own Gun.
		for (int n = 2; n <= 5; n++) {
			GameObject gun = Create ("Gun" + n, null);
			gun.AddComponent<Gun> ();
			Resources.Put ("Guns/Gun" + n, gun);
		}
		// Read from a Resources folder beside the program; a missing file throws here, before any
		// frame.
		screen.gunInfoAsset = new TextAsset (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", "GunInfo.xml")));
		return screen;
	}

	static GameObject Create (string name, GameObject parent, float x = 400, float y = 240) {
		GameObject created = new GameObject (name);
		if (parent != null) {
			created.transform.parent = parent.transform;
		}
		// Converts pixels to units relative to the parent: the default (400, 240) is the origin,
		// and (60, 50) gives (-3.4, -1.9).
		created.transform.localPosition = new Vector3 ((x - 400) / 100, (y - 240) / 100, 0);
		return created;
	}

	static BoxCollider2D Box (GameObject parent, string name, float x, float y, float width, float height) {
		BoxCollider2D box = Create (name, parent, x, y).AddComponent<BoxCollider2D> ();
		box.size = new Vector2 (width, height);
		return box;
	}

	static HpBar Bar (GameObject parent, string name) {
		GameObject bar = Create (name, parent);
		Create ("Fill", bar);
		return bar.AddComponent<HpBar> ();
	}

	static EvmeTo.LabelGui Label (GameObject parent, string name) {
		GameObject label = Create (name, parent);
		label.AddComponent<TextMesh> ();
		return label.AddComponent<EvmeTo.LabelGui> ();
	}

	static GameObject Prefab (GameObject prefab) {
		Resources.Put ("Prefabs/" + prefab.name, prefab);
		return prefab;
	}
}
