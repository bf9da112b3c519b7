/*
 * Runs the game scene end to end under xUnit by typing scripted input lines through Program.Run
 * and checking the text snapshot from Program.Show, along with a few component values. Play puts
 * the shared static state into a known starting condition, loads the scene and stores it in
 * screen, then feeds the given lines. Type, Shows and FirstEnemy all work on that stored scene, so
 * every test calls Play first. Parallel test runs are turned off for the assembly because the
 * tests share statics such as Time.timeScale, PlayerPrefs and the ItemInfo counters.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The scene as the example loads it, driven by the example's typed lines.
public class GameScreenTests {
	/// <summary>
	/// Holds the scene from the latest Play call. A second Play in the same test replaces it, as in
	/// the switching test.
	/// </summary>
	GameScreen screen;

	/// <summary>
	/// Resets saved prefs, item counters, level, mode, the music flag and the editor flag before
	/// Scene.Load, so the scene reads fresh values when it loads. Lines given as "set ..." run
	/// after the load, so they override those defaults.
	/// </summary>
	void Play (params string[] lines) {
		PlayerPrefs.DeleteAll ();
		ItemInfo.Reset ();
		Map.LevelCurrent = 1;
		Attr.mode = 1;
		SoundManager.MusicEnabled = true;
		Application.isEditor = false;
		// The fixed seed keeps enemy spawns and hit rolls the same on every run, which the exact
		// expected numbers depend on.
		UnityEngine.Random.InitState (7);
		screen = Scene.Load ();
		Type (lines);
	}

	void Type (params string[] lines) {
		foreach (string line in lines) {
			Program.Run (line);
		}
	}

	/// <summary>
	/// Each part only has to appear somewhere in the snapshot text, so "ammo 12 s48" also matches a
	/// longer line that contains it.
	/// </summary>
	void Shows (params string[] parts) {
		foreach (string part in parts) {
			Assert.Contains (part, Program.Show (screen));
		}
	}

	Enemy FirstEnemy () {
		// Passing false returns only active enemies. With none active, the array is empty and
		// indexing it throws, so callers wait until spawning has begun.
		return screen.enemyLayer.GetComponentsInChildren<Enemy> (false) [0];
	}

	[Fact]
	public void StartsTheLevelWithTheEquippedGunAndTheShopsItems () {
		Play ("set gold 300", "set equip 2", "set upgrade2 3", "set bullet3 100", "set ItemInfo.Bomb_Counter 2", "set ItemInfo.Hp_Counter 1", "set ItemInfo.Damage 10", "set ItemInfo.Bullet 20", "wait 1");
		Shows ("gold 300", "target 5", "ammo 36 s64", "bombs 2 health 1", "gun 3 Stand", "help");
		Assert.Equal (56, GameObject.Find ("Gun").GetComponent<Gun> ().DamageMin);
		Type ("wait 3");
		Shows ("music playing");
		Assert.NotEmpty (screen.enemyLayer.GetComponentsInChildren<Enemy> (false));
		Assert.Null (GameObject.Find ("TargetIntro"));
	}

	[Fact]
	public void FiringHitsTheBodyTheHeadOrTheAir () {
		Play ("wait 3");
		Enemy enemy = FirstEnemy ();
		float hp = enemy.Hp;
		enemy.transform.position = new Vector3 (0, 0, 0);
		// A press and release at 720,90 fires once. The magazine goes from 12 to 11 here, and the
		// enemy placed at the origin takes body damage.
		Type ("wait 0.1", "down 1 720 90", "up 1 720 90");
		Assert.InRange (hp - enemy.Hp, 20, 30);
		Shows ("ammo 11 s48", "enemy hp");
		hp = enemy.Hp;
		// Moving the enemy down 1.3 lines its head up with the shot, so the damage range doubles
		// and the snapshot reads "headshot".
		enemy.transform.position = new Vector3 (0, -1.3f, 0);
		Type ("wait 0.1", "down 1 720 90", "up 1 720 90");
		Assert.InRange (hp - enemy.Hp, 40, 60);
		Shows ("ammo 10 s48", "headshot");
		enemy.transform.position = new Vector3 (5, 0, 0);
		Type ("wait 0.1", "down 1 720 90", "up 1 720 90");
		Assert.DoesNotContain ("enemy hp", Program.Show (screen));
		Assert.Equal (57, Data.GetData ("bullet0"));
	}

	[Fact]
	public void ReloadTopsUpTheMagazineFromReservesAsAnEmptyOneDoes () {
		Play ("set bullet0 15", "down 1 600 50", "up 1 600 50");
		Shows ("ammo 12 s3", "gun 0 Stand");
		// The hold lasts 1.3 seconds, so more than one shot fires before the reload press.
		Type ("down 1 720 90", "wait 1.3", "up 1 720 90", "down 1 600 50", "up 1 600 50");
		Shows ("ammo 10 s0", "gun 0 Reload");
		Type ("wait 1", "down 1 720 90", "wait 3.3");
		Shows ("ammo 0 s0", "gun 0 Stand");
	}

	[Fact]
	public void BuyingAddsAMagazineForGoldOrShowsTheToast () {
		Play ("set gold 15", "down 1 730 200", "up 1 730 200");
		Shows ("gold 5", "ammo 12 s60");
		Type ("down 1 730 200", "up 1 730 200");
		Shows ("gold 5", "ammo 12 s60", "toast");
	}

	[Fact]
	public void SwitchingSwapsTheGunsWithTheirOwnAmmunition () {
		Play ("down 1 60 50", "up 1 60 50");
		Shows ("ammo 12 s48", "gun 0 Stand");
		// Swapping to gun 1 shows its own saved reserve rather than gun 0's, which gives "ammo 29
		// s10".
		Play ("set equip 0", "set bullet1 40", "down 1 720 90", "up 1 720 90", "down 1 60 50", "up 1 60 50");
		Shows ("ammo 12 s48", "gun 0 Stand");
		Type ("down 1 60 50", "up 1 60 50");
		Shows ("ammo 29 s10", "gun 1 Stand");
	}

	[Fact]
	public void ABombHitsEveryEnemyOnceTheThrowEnds () {
		Play ("set ItemInfo.Bomb_Counter 2", "wait 3");
		Enemy enemy = FirstEnemy ();
		float hp = enemy.Hp;
		// Two presses are needed: the first selects the bomb and the second throws it. Damage of
		// 200 lands only after the throw animation, once the gun is back in the Stand state.
		Type ("down 1 160 50", "up 1 160 50", "down 1 160 50", "up 1 160 50");
		Shows ("bombs 1", "gun 0 away");
		Type ("wait 1");
		Shows ("gun 0 Stand");
		Assert.Equal (hp - 200, enemy.Hp);
	}

	[Fact]
	public void AHealthPackHealsAndRaisesTheBarsMaximum () {
		Play ("set ItemInfo.Hp_Counter 1", "wait 4.5");
		int damage = FirstEnemy ().Damage;
		Type ("down 1 260 50", "up 1 260 50");
		Shows ("hp 100%", "health 0");
		Type ("wait 2", "down 1 260 50", "up 1 260 50");
		// After the heal the bar is expected to show (130 − 2×damage) out of (130 − damage). For
		// example, damage 10 gives 110/120 ≈ 0.917, checked to 3 decimals.
		Assert.Equal ((130f - 2 * damage) / (130 - damage), screen.playerHpBar.transform.GetChild (0).localScale.x, 3);
	}

	[Fact]
	public void DraggingPansTheViewWithinItsBounds () {
		Play ("down 2 300 300", "move 2 350 300");
		Shows ("camera 2.00,0.00", "knob");
		Assert.Equal (2, screen.centerGun.transform.position.x, 3);
		Type ("move 2 600 400", "up 2 600 400");
		Shows ("camera 5.90,2.50");
		Assert.DoesNotContain ("knob", Program.Show (screen));
	}

	[Fact]
	public void EnemiesComeAfterTheIntroStrikeAndThrowBombs () {
		Play ("wait 1.9");
		Shows ("enemies []");
		Type ("wait 0.3");
		Enemy enemy = FirstEnemy ();
		// Setting enemyId to 9 gives a striking enemy, which brings up the blood overlay. Setting
		// it to 3 later spawns a BombZombie, whose hit lowers the bar scale by 0.05.
		enemy.enemyId = 9;
		Type ("wait 2");
		Shows ("hp " + (100 - enemy.Damage) + "%");
		Assert.True (screen.bloodPlayer.gameObject.activeSelf);
		Assert.NotNull (GameObject.Find ("Blood4"));
		enemy.enemyId = 3;
		Type ("wait 3.2");
		Assert.NotNull (GameObject.Find ("BombZombie"));
		float hp = screen.playerHpBar.transform.GetChild (0).localScale.x;
		Type ("wait 0.3");
		Assert.Equal (hp - 0.05f, screen.playerHpBar.transform.GetChild (0).localScale.x, 3);
	}

	[Fact]
	public void PauseLeadsToSettingsAndTheMapOrResumes () {
		Play ("set ItemInfo.Bomb_Counter 1", "wait 1", "down 1 760 440", "up 1 760 440", "down 1 400 400", "up 1 400 400");
		Assert.Equal (0, Time.timeScale);
		Shows ("pauselayer", "ads False, True");
		Type ("down 1 400 240", "up 1 400 240", "down 1 400 290", "up 1 400 290");
		Shows ("settinglayer", "music off");
		Type ("down 1 400 290", "up 1 400 290", "down 1 400 160", "up 1 400 160");
		Shows ("pauselayer", "music playing");
		Type ("down 1 550 240", "up 1 550 240");
		Assert.Equal (1, Time.timeScale);
		Type ("key Escape", "key Escape", "down 1 250 240", "up 1 250 240");
		Shows ("loaded MapScreen");
		Assert.Equal (1, Time.timeScale);
		Assert.Equal (0, ItemInfo.Bomb_Counter);
	}

	[Fact]
	public void KillingTheLevelsZombiesWins () {
		Play ("set ItemInfo.Bomb_Counter 1", "wait 2.2");
		screen.target.Zombies = 1;
		Type ("down 1 160 50", "up 1 160 50", "wait 1");
		Shows ("target 0", "ads False, False");
		Assert.False (screen.enemyLayer.gameObject.activeSelf);
		Type ("wait 1");
		Shows ("loaded FinishScreen win 1 kills");
	}

	[Fact]
	public void SurvivingTheCountdownWinsAndPauseStopsIt () {
		// Escape pauses the countdown, so it still reads 31 after the 5-second wait. After resume,
		// waiting 32 seconds takes it to 0 and wins.
		Play ("set Map.LevelCurrent 3", "set ItemInfo.Armor 1000", "wait 1.5", "key Escape", "wait 5");
		Shows ("target 31");
		Type ("down 1 550 240", "up 1 550 240", "wait 32");
		Shows ("target 0", "loaded FinishScreen win");
	}

	[Fact]
	public void LosingAllHpLoadsTheLoss () {
		Play ("set ItemInfo.Armor -95", "set ItemInfo.Bomb_Counter 1", "wait 4.2");
		Assert.Equal (0, ItemInfo.Bomb_Counter);
		Type ("wait 2");
		Shows ("loaded FinishScreen loss 0 kills");
	}

	[Fact]
	public void EndlessModeHidesTheTargetAndGoesOnToTheNextLevel () {
		Play ("set Attr.mode 2", "set Map.LevelCurrent 30", "wait 0.1");
		Assert.DoesNotContain ("target", Program.Show (screen));
		Assert.Null (GameObject.Find ("TargetIntro"));
		Type ("wait 2");
		screen.target.Zombies = 1;
		// Killing the last zombie in endless mode at level 30 wraps the level back to 1 and resets
		// the target to 5.
		screen.enemyLayer.HitEnemies (1000);
		Assert.Equal (1, Map.LevelCurrent);
		Assert.Equal (5, screen.target.Zombies);
	}

	[Fact]
	public void TheKeyPTakesAScreenshot () {
		Play ("key P");
		Shows ("screenshot GameScreen.png");
	}

	[Fact]
	public void TheMouseInTheEditorShootsAndPans () {
		Play ();
		// Set after Play, because Play clears it. With it set, mouse button 1 both fires and drags
		// the view.
		Application.isEditor = true;
		Type ("down 1 720 90", "up 1 720 90", "down 1 300 300", "move 1 350 300");
		Shows ("ammo 11 s48", "camera 1.00,0.00");
	}
}
