/*
 * Runs one gameplay scene. It reads gun stats from an XML text asset and sets up a pistol plus an
 * optional equipped gun. Each frame it turns touches (or the mouse in the editor) into firing,
 * reloading, buying ammo, switching weapons, using bomb and health items, pausing and panning the
 * main camera. The fields bulletCurrent and bulletReserves are a working copy of the active gun's
 * ammo, and UpdateBulletLabels writes them back to that gun and saves them through Data. Callbacks
 * from the gun, target, enemy, bomb and menu components apply damage, count kills, advance levels
 * and finally load FinishScreen. Start must run ReadGunInfos before InitPistolGun and InitGun,
 * because both index gunInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Implements eight listener interfaces so it can register itself with each component, as Start,
/// the gun setup methods and EnemyLayer_EnemyThrowBomb do.
/// </summary>
public class GameScreen : MonoBehaviour,
	BombZombie.IBombZombieListener,
	CenterGun.ICenterGunListener,
	EnemyLayer.IEnemyLayerListener,
	Gun.IGunListener,
	PauseLayer.IPauseLayerListener,
	SettingLayer.ISettingLayerListener,
	Target.ITargetListener,
	ThrowBomb.IThrowBombListener
{
	public Camera uiCamera;
	public BoxCollider2D reloadBox;
	public BoxCollider2D shotBox;
	public BoxCollider2D bulletBox;
	public BoxCollider2D switchBox;
	public BoxCollider2D bombBox;
	public BoxCollider2D healthBox;
	public BoxCollider2D pauseBox;
	public CenterGun centerGun;
	public EnemyLayer enemyLayer;
	Gun gun;
	Gun equipGun;
	public Gun pistol;
	/// <summary>
	/// mainRect is a fixed area, and the others come from the button colliders. Hit tests check
	/// them in a fixed order, so where rects overlap the earlier button wins and mainRect only gets
	/// what no button claimed.
	/// </summary>
	Rect mainRect, shotRect, reloadRect, bulletRect, switchRect, bombRect, healthRect, pauseRect;
	int touchCount;
	/// <summary>
	/// -1 means no finger is holding fire. Only the touch path sets it, so the fire finger can be
	/// told apart from fingers that pan or press buttons.
	/// </summary>
	int shotFingerId = -1;
	/// <summary>
	/// Last mouse position, used by the editor drag to pan by the change since the previous frame.
	/// </summary>
	Vector3 touchDown;
	public Transform knobTransform;
	public HpBar hpBar;
	public HpBar playerHpBar;
	public EvmeTo.LabelGui bulletCurrentLabel, bulletReservesLabel;
	int bulletCurrent, bulletReserves;
	public EvmeTo.Actor bloodPlayer;
	int gunId;
	bool usePistol;
	public Weapon weapon;
	/// <summary>
	/// playerHp is the maximum used as the health bar's denominator and rises when healing pushes
	/// hp above it. hp is the current value.
	/// </summary>
	float playerHp;
	int hp;
	public GameObject headshotPrefabs;
	public ThrowBomb throwBomb;
	/// <summary>
	/// Blocks a second bomb until ThrowBomb_Boom reports the first one exploded.
	/// </summary>
	bool usedBomb;
	bool isRunning;
	public PauseLayer pauseLayer;
	public SettingLayer settingLayer;
	public TextAsset gunInfoAsset;
	List<GunInfo> gunInfos;
	public EvmeTo.LabelGui goldLabel, targetLabel;
	public Target target;
	public GameObject bombZombiePrefabs;
	public GameObject bombZombieEffectPrefabs;
	public EvmeTo.LabelGui healthItemLabel, bombItemLabel;
	/// <summary>
	/// equipped is -1 when only the pistol is available. Otherwise gunId = equipped + 1, because
	/// gunInfos index 0 is the pistol.
	/// </summary>
	int level, equipped;
	AudioSource BgMusic;
	public GameObject help;
	int helpCounter;

	void Awake() {
		BgMusic = new GameObject("BgMusic").AddComponent<AudioSource>();
		// Random.Range with int bounds excludes the upper one, so this picks map1 to map3. The
		// clip is not played here; Target_Finish or SettingLayer_Setting start it.
		BgMusic.clip = Resources.Load<AudioClip>("Musics/map" + UnityEngine.Random.Range(1, 4));
		BgMusic.loop = true;
	}

	// Use this for initialization
	void Start ()
	{
		#region ad
		BridgeHelper.setAdVisibility(false, false);
		BridgeHelper.setAdVisibility(true, false);
		#endregion

		level = Map.LevelCurrent;
		FinishScreen.kill = 0;
		// Example: Armor 20 gives hp 120. playerHp starts equal, so the bar begins full.
		hp = 100 + ItemInfo.Armor;
		playerHp = hp;

		equipped = Data.GetData ("equip");

		ReadGunInfos ();
		InitRects ();
		InitPistolGun ();
		InitGun ();

		centerGun.addCenterGunListener (this);
		enemyLayer.addEnemyLayerListener (this);
		throwBomb.addThrowBombListener (this);
		pauseLayer.addPauseLayerListener (this);
		settingLayer.addSettingLayerListener (this);

		isRunning = true;

		target.addTargetListener(this);
		// The target is given a zero-based index, while level is one-based.
		target.InitTarget(level - 1);
		target.isRunning = true;

		// In mode 2 the target label and the target's children are hidden, although the target
		// still runs.
		if (Attr.mode == 2) {
			targetLabel.gameObject.SetActive(false);
			target.HideChildren();
		}
		UpdateTargetLabel ();
		UpdateGoldLabel();
		UpdateItemLabels ();
		UpdateBulletLabels ();

		helpCounter = Data.GetData("help");
		// The help overlay shows only while the stored help value is at most 3. The first touch or
		// click hides it.
		help.SetActive(helpCounter <= 3);

		SoundManager.PlaySound("gogogo");
	}

	void UpdateItemLabels ()
	{
		healthItemLabel.setText("" + ItemInfo.Hp_Counter);
		healthItemLabel.setLayer(LayerMask.NameToLayer("GameUI"));
		healthItemLabel.Build();
		
		bombItemLabel.setText("" + ItemInfo.Bomb_Counter);
		bombItemLabel.setLayer(LayerMask.NameToLayer("GameUI"));
		bombItemLabel.Build();
	}

	void UpdateGoldLabel ()
	{
		goldLabel.setText ("" + Data.GetData ("gold"));
		goldLabel.setLayer(LayerMask.NameToLayer("GameUI"));
		goldLabel.Build ();
	}

	void UpdateTargetLabel ()
	{
		// Target kind 1 shows zombies left and kind 2 shows survival time. Any other kind leaves
		// the label untouched.
		if (target.target == 1) {
			targetLabel.setText ("" + target.Zombies);
			targetLabel.setLayer(LayerMask.NameToLayer("GameUI"));
			targetLabel.Build ();
		} else if (target.target == 2) {
			targetLabel.setText ("" + target.TimeSurvive);
			targetLabel.setLayer(LayerMask.NameToLayer("GameUI"));
			targetLabel.Build ();
		}
	}
	/// <summary>
	/// Each child of the root element becomes one GunInfo, kept in document order. Index 0 is the
	/// pistol, and index n + 1 is equipped gun n. A missing attribute or a non-integer value throws
	/// and stops Start.
	/// </summary>
	void ReadGunInfos ()
	{
		gunInfos = new List<GunInfo> ();
		XmlDocument doc = new XmlDocument ();
		doc.LoadXml (gunInfoAsset.text);
		XmlNodeList list = doc.ChildNodes.Item (0).ChildNodes;
		for (int i = 0; i < list.Count; i++) {
			XmlAttributeCollection attributes = list [i].Attributes;
			int bullet = int.Parse (attributes ["Bullet"].Value);
			int damageMin = int.Parse (attributes ["DamageMin"].Value);
			int damageMax = int.Parse (attributes ["DamageMax"].Value);
			int costBullet = int.Parse (attributes ["CostBullet"].Value);

			gunInfos.Add (new GunInfo (bullet, damageMin, damageMax, costBullet));
		}
	}

	/// <summary>
	/// Builds the equipped gun from a prefab, applies upgrade and item bonuses, loads its saved
	/// ammo and makes it the active gun.
	/// </summary>
	void InitGun ()
	{
		if (equipped == -1) {
			return;
		}
		gunId = equipped + 1;
		GunInfo gunInfo = gunInfos [gunId];
		// The prefab number is gunId + 1, while stats use gunInfos[gunId] and the upgrade key uses
		// gunId - 1, which is equipped.
		GameObject gunObj = Instantiate (Resources.Load<GameObject> ("Guns/Gun" + (gunId + 1))) as GameObject;
		gunObj.name = "Gun";
		int layerIndex = LayerMask.NameToLayer ("GameUI");
		gunObj.layer = layerIndex;
		// Inactive children are included so every part of the gun sits on the GameUI layer seen by
		// the UI camera.
		Transform[] transforms = gunObj.transform.GetComponentsInChildren<Transform> (true);
		for (int i = 0; i < transforms.Length; i++) {
			transforms [i].gameObject.layer = layerIndex;
		}
		equipGun = gunObj.GetComponent<Gun> ();
		equipGun.shotRate = 0.1f;
		equipGun.Damage = 50.0f;
		int upgrade = Data.GetData ("upgrade" + (gunId - 1));
		equipGun.Bullet = gunInfo.Bullet;
		// Integer math truncates. Example: Bullet 30 with ItemInfo.Bullet 20 gives 30 + 600/100 =
		// 36.
		equipGun.Bullet += equipGun.Bullet * ItemInfo.Bullet / 100;
		equipGun.DamageMin = gunInfo.DamageMin;
		// Each upgrade level above 1 adds 15%. Example: DamageMin 40, upgrade 3, ItemInfo.Damage
		// 10 gives upgradeMin 40*2*15/100 = 12 and itemMin 4, so the total is 56. Upgrade 1 adds
		// nothing.
		int upgradeMin = equipGun.DamageMin * (upgrade - 1) * 15 / 100;
		int itemMin = equipGun.DamageMin * ItemInfo.Damage / 100;
		equipGun.DamageMin += upgradeMin + itemMin;
		equipGun.DamageMax = gunInfo.DamageMax;
		int upgradeMax = equipGun.DamageMax * (upgrade - 1) * 15 / 100;
		int itemMax = equipGun.DamageMax * ItemInfo.Damage / 100;
		equipGun.DamageMax += upgradeMax + itemMax;
		equipGun.CostBullet = gunInfo.CostBullet;
		// The saved value is the gun's total ammo. initBullets splits it into BulletCurrents and
		// BulletReserves, which are then copied into the working fields.
		equipGun.BulletSaved = Data.GetData ("bullet" + gunId);
		equipGun.initBullets ();
		bulletCurrent = equipGun.BulletCurrents;
		bulletReserves = equipGun.BulletReserves;
		equipGun.addGunListener (this);
		usePistol = false;
		// The effect position index is gunId + 1, so the pistol uses 1, as in SwitchGun.
		centerGun.SetPositionGunEffect (gunId + 1);
		gun = equipGun;
		weapon.setGun (gunId);
	}

	/// <summary>
	/// Configures the scene's pistol from gunInfos[0] without upgrade or item bonuses. Its ammo is
	/// saved under bullet0.
	/// </summary>
	void InitPistolGun ()
	{
		GunInfo gunInfo = gunInfos [0];
		int layerIndex = LayerMask.NameToLayer ("GameUI");
		pistol.gameObject.layer = layerIndex;
		Transform[] transforms = pistol.gameObject.transform.GetComponentsInChildren<Transform> (true);
		for (int i = 0; i < transforms.Length; i++) {
			transforms [i].gameObject.layer = layerIndex;
		}
		pistol.shotRate = 0.3f;
		pistol.Damage = 30.0f;
		pistol.Bullet = gunInfo.Bullet;
		pistol.DamageMin = gunInfo.DamageMin;
		pistol.DamageMax = gunInfo.DamageMax;
		pistol.CostBullet = gunInfo.CostBullet;
		pistol.BulletSaved = Data.GetData ("bullet" + 0);
		pistol.initBullets ();
		pistol.addGunListener (this);

		// With no equipped gun, the pistol becomes the active gun. SwitchGun(true) shows it and
		// refreshes and saves the ammo labels. InitGun then returns early.
		if (equipped == -1) {
			usePistol = true;
			bulletCurrent = pistol.BulletCurrents;
			bulletReserves = pistol.BulletReserves;
			gun = pistol;
			centerGun.SetPositionGunEffect(1);
			weapon.setGun (0);
			SwitchGun (true);
		}
	}

	void InitRects ()
	{
		// An 8 by 4.8 area centred on the origin, in the UI camera's world units.
		mainRect = new Rect (-4, -2.4f, 8, 4.8f);
		shotRect = CreateRect (shotBox);
		reloadRect = CreateRect (reloadBox);
		bulletRect = CreateRect (bulletBox);
		switchRect = CreateRect (switchBox);
		bombRect = CreateRect (bombBox);
		healthRect = CreateRect (healthBox);
		pauseRect = CreateRect (pauseBox);
	}

	Rect CreateRect (BoxCollider2D box)
	{
		// Centres a rect on the box object's localPosition, with the box's size. Example: position
		// (3, -2) and size (1, 0.5) give Rect(2.5, -2.25, 1, 0.5).
		return new Rect (box.gameObject.transform.localPosition.x - box.size.x / 2, box.gameObject.transform.localPosition.y - box.size.y / 2, box.size.x, box.size.y);
	}

	// Update is called once per frame
	void Update ()
	{
		// PauseGame clears isRunning, so input and the countdown stop until resume.
		if (!isRunning) {
			return;
		}
		// Survival targets count down every running frame and refresh the label.
		if (target.target == 2) {
			target.CountDown ();
			UpdateTargetLabel();
		}
		if (Application.isEditor) {
			InputOnEditor ();
		} else {
			InputOnRealDevice ();
		}
		if (Input.GetKeyDown (KeyCode.Escape)) {
			PauseGame ();
		} else if (Input.GetKeyDown (KeyCode.P)) {
			// P saves a screenshot. This runs in every build, not only in the editor.
			Application.CaptureScreenshot ("GameScreen.png");
		}
	}

	void InputOnRealDevice ()
	{
		touchCount = Input.touchCount;
		// Each touch is handled on its own every frame, so one finger can hold fire while another
		// pans or presses buttons.
		for (int i = 0; i < touchCount; i++) {
			Touch touch = Input.GetTouch (i);
			if (touch.phase == TouchPhase.Began) {
				help.SetActive(false);
				Vector3 pos = uiCamera.ScreenToWorldPoint (touch.position);
				if (shotRect.Contains (pos)) {
					// Firing starts only from Stand with ammo left. The finger is remembered so
					// that only it keeps firing or ends firing.
					if (gun.gunState == GunState.Stand && bulletCurrent > 0) {
						gun.setState (GunState.Shot);
						shotFingerId = touch.fingerId;
					} else if (bulletCurrent <= 0) {
						bulletCurrent = 0;
						if (bulletReserves > 0) {
							UpdateReload ();
						}
					}
				} else if (reloadRect.Contains (pos)) {
					SoundManager.PlayButtonSound();
					// A reload needs reserves and a magazine that is not full.
					if (bulletReserves > 0 && bulletCurrent < gun.Bullet) {
						UpdateReload ();
					}
				} else if (bulletRect.Contains (pos)) {
					// Buying costs CostBullet gold and adds one full magazine to reserves. Gold is
					// saved at once, and the toast shows when gold is short.
					int costBullet = gun.CostBullet;
					if (costBullet <= Data.GetData("gold")) {
						SoundManager.PlaySound("buy_bullet");
						bulletReserves += gun.Bullet;
						Data.SetData("gold", Data.GetData("gold") - costBullet);
						Data.Save ();
						UpdateBulletLabels ();
						UpdateGoldLabel();
					} else {
						SoundManager.PlayButtonSound();
						Toast.makeToast().Show();
					}
				} else if (switchRect.Contains (pos)) {
					SoundManager.PlayButtonSound();
					// Switching needs an equipped gun. Otherwise the tap only plays the button
					// sound.
					if (equipped != -1) {
						usePistol = !usePistol;
						SwitchGun (usePistol);
					}
				} else if (bombRect.Contains (pos)) {
					SoundManager.PlayButtonSound();
					print ("using bomb");
					// One bomb at a time. The gun is hidden until ThrowBomb_Boom shows it again.
					if (ItemInfo.Bomb_Counter > 0 && !usedBomb) {
						ItemInfo.Bomb_Counter--;
						UpdateItemLabels();
						throwBomb.StartThrowBomb ();
						gun.gameObject.SetActive (false);
						usedBomb = true;
					}
				} else if (healthRect.Contains (pos)) {
					print ("health");
					if (ItemInfo.Hp_Counter > 0) {
						SoundManager.PlaySound("add_hp");
						ItemInfo.Hp_Counter--;
						// Healing may exceed the old maximum, which then raises playerHp so the
						// bar ratio stays at 1. Example: hp 90 of 120, with Hp 50, gives 140 of
						// 140.
						hp += ItemInfo.Hp;
						if (playerHp < hp) {
							playerHp = hp;
						}
						playerHpBar.setHpPercentPlayer (hp / playerHp);
						UpdateItemLabels();
					} else {
						SoundManager.PlayButtonSound();
					}
				} else if (pauseRect.Contains (pos)) {
					SoundManager.PlayButtonSound();
					print ("pause game");
					PauseGame ();
				} else if (mainRect.Contains (pos)) {
					touchDown = Input.mousePosition;
					knobTransform.gameObject.SetActive (true);
					knobTransform.position = new Vector3 (pos.x, pos.y, knobTransform.position.z);
				}
			} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				Vector3 pos = uiCamera.ScreenToWorldPoint (touch.position);
				
				// While the fire finger stays on the shot area, the gun is put back into Shot each
				// time it returns to Stand, which gives held auto-fire. There is no ammo check
				// here; Gun_Shot handles an empty magazine.
				if (shotRect.Contains (pos) && touch.fingerId == shotFingerId) {
					if (gun.gunState == GunState.Stand) {
						gun.setState (GunState.Shot);
					}
				} else if (
					reloadRect.Contains (pos) && touch.fingerId != shotFingerId ||
					bulletRect.Contains (pos) && touch.fingerId != shotFingerId ||
					switchRect.Contains (pos) && touch.fingerId != shotFingerId ||
					bombRect.Contains (pos) && touch.fingerId != shotFingerId ||
					healthRect.Contains (pos) && touch.fingerId != shotFingerId ||
					pauseRect.Contains (pos) && touch.fingerId != shotFingerId
					) {

				} else if (mainRect.Contains (pos) && touch.fingerId != shotFingerId) {
					// Pans by the touch delta scaled by 0.04, clamped to x in -5.9..5.9 and y in
					// -2.5..2.5.
					Vector3 cameraPosition = Camera.main.transform.position;
					cameraPosition += new Vector3(touch.deltaPosition.x, touch.deltaPosition.y, 0) * 0.04f;
					cameraPosition = new Vector3(Mathf.Clamp(cameraPosition.x, -5.9f, 5.9f), Mathf.Clamp(cameraPosition.y, -2.5f, 2.5f), cameraPosition.z);
					Camera.main.transform.position = cameraPosition;
					knobTransform.gameObject.SetActive (true);
					knobTransform.position = new Vector3 (pos.x, pos.y, knobTransform.position.z);
				} else if (touch.fingerId == shotFingerId && !shotRect.Contains (pos)) {
					gun.setState (GunState.Stand);
					shotFingerId = -1;
				}
			} else if (touch.phase == TouchPhase.Ended) {
				Vector3 pos = uiCamera.ScreenToWorldPoint (touch.position);
				if (shotRect.Contains (pos) && touch.fingerId == shotFingerId) {
					// While reloading, lifting the finger leaves the state alone, so the reload is
					// not cancelled.
					if (gun.gunState != GunState.Reload) {
						gun.setState (GunState.Stand);
						shotFingerId = -1;
					}
				} else if (
					reloadRect.Contains (pos) ||
					bulletRect.Contains (pos) ||
					switchRect.Contains (pos) ||
					bombRect.Contains (pos) ||
					healthRect.Contains (pos) ||
					pauseRect.Contains (pos)
					) {
					
				} else if (mainRect.Contains (pos)) {
					knobTransform.gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors the touch path with a single pointer. There is no finger tracking, and the press
	/// position decides the action.
	/// </summary>
	void InputOnEditor ()
	{
		if (Input.GetMouseButtonDown (0)) {
			help.SetActive(false);
			Vector3 pos = uiCamera.ScreenToWorldPoint (Input.mousePosition);
			if (shotRect.Contains (pos)) {
				if (gun.gunState == GunState.Stand && bulletCurrent > 0) {
					gun.setState (GunState.Shot);
				} else if (bulletCurrent <= 0) {
					bulletCurrent = 0;
					if (bulletReserves > 0) {
						UpdateReload ();
					}
				}
			} else if (reloadRect.Contains (pos)) {
				SoundManager.PlayButtonSound();
				if (bulletReserves > 0 && bulletCurrent < gun.Bullet) {
					UpdateReload ();
				}
			} else if (bulletRect.Contains (pos)) {
				int costBullet = gun.CostBullet;
				if (costBullet <= Data.GetData("gold")) {
					print(costBullet + " ____  " + Data.GetData("gold"));
					SoundManager.PlaySound("buy_bullet");
					bulletReserves += gun.Bullet;
					Data.SetData("gold", Data.GetData("gold") - costBullet);
					Data.Save ();
					UpdateBulletLabels ();
					UpdateGoldLabel();
				} else {
					SoundManager.PlayButtonSound();
					Toast.makeToast().Show();
				}
			} else if (switchRect.Contains (pos)) {
				SoundManager.PlayButtonSound();
				if (equipped != -1) {
					usePistol = !usePistol;
					SwitchGun (usePistol);
				}
			} else if (bombRect.Contains (pos)) {
				SoundManager.PlayButtonSound();
				print ("using bomb");
				if (ItemInfo.Bomb_Counter > 0 && !usedBomb) {
					ItemInfo.Bomb_Counter--;
					UpdateItemLabels();
					throwBomb.StartThrowBomb ();
					gun.gameObject.SetActive (false);
					usedBomb = true;
				}
			} else if (healthRect.Contains (pos)) {
				print ("health");
				if (ItemInfo.Hp_Counter > 0) {
					SoundManager.PlaySound("add_hp");
					ItemInfo.Hp_Counter--;
					hp += ItemInfo.Hp;
					if (playerHp < hp) {
						playerHp = hp;
					}
					playerHpBar.setHpPercentPlayer (hp / playerHp);
					UpdateItemLabels();
				} else {
					SoundManager.PlayButtonSound();
				}
			} else if (pauseRect.Contains (pos)) {
				SoundManager.PlayButtonSound();
				print ("pause game");
				PauseGame ();
			} else if (mainRect.Contains (pos)) {
				touchDown = Input.mousePosition;
				knobTransform.gameObject.SetActive (true);
				knobTransform.position = new Vector3 (pos.x, pos.y, knobTransform.position.z);
			}
		} else if (Input.GetMouseButton (0)) {
			Vector3 pos = uiCamera.ScreenToWorldPoint (Input.mousePosition);
			// Unlike the touch path, holding here re-fires only while ammo remains.
			if (shotRect.Contains (pos)) {
				if (gun.gunState == GunState.Stand && bulletCurrent > 0) {
					gun.setState (GunState.Shot);
				}
			} else if (
				reloadRect.Contains (pos) ||
				bulletRect.Contains (pos) ||
				switchRect.Contains (pos) ||
				bombRect.Contains (pos) ||
				healthRect.Contains (pos) ||
				pauseRect.Contains (pos)
			) {

			} else if (mainRect.Contains (pos)) {
				Vector3 mousePosition = Input.mousePosition;
				Vector3 cameraPosition = Camera.main.transform.position;
				// Pans by the mouse movement since the last frame times 0.02. Example: 50 pixels
				// to the right moves the camera +1.0 in x before clamping.
				cameraPosition += (mousePosition - touchDown) * 0.02f;
				cameraPosition = new Vector3(Mathf.Clamp(cameraPosition.x, -5.9f, 5.9f), Mathf.Clamp(cameraPosition.y, -2.5f, 2.5f), cameraPosition.z);
				Camera.main.transform.position = cameraPosition;
				touchDown = mousePosition;
				knobTransform.gameObject.SetActive (true);
				knobTransform.position = new Vector3 (pos.x, pos.y, knobTransform.position.z);
			}
		} else if (Input.GetMouseButtonUp (0)) {
			Vector3 pos = uiCamera.ScreenToWorldPoint (Input.mousePosition);
			if (shotRect.Contains (pos)) {
				if (gun.gunState != GunState.Reload) {
					gun.setState (GunState.Stand);
				}
			} else if (
				reloadRect.Contains (pos) ||
				bulletRect.Contains (pos) ||
				switchRect.Contains (pos) ||
				bombRect.Contains (pos) ||
				healthRect.Contains (pos) ||
				pauseRect.Contains (pos)
			) {

			} else if (mainRect.Contains (pos)) {
				knobTransform.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// The parameter shadows the field, and callers pass the field's new value. The false branch
	/// needs equipGun, which callers only request when equipped is not -1. The outgoing gun's
	/// counts are not copied here; it keeps whatever UpdateBulletLabels last wrote into it.
	/// </summary>
	void SwitchGun (bool usePistol)
	{
		if (usePistol) {
			centerGun.SetPositionGunEffect(1);
			pistol.gameObject.SetActive(true);
			if (equipped != -1) {
				equipGun.gameObject.SetActive(false);
			}
			bulletCurrent = pistol.BulletCurrents;
			bulletReserves = pistol.BulletReserves;
			gun = pistol;
			weapon.setGun(0);
			UpdateBulletLabels();
		} else {
			centerGun.SetPositionGunEffect (gunId + 1);
			pistol.gameObject.SetActive(false);
			equipGun.gameObject.SetActive(true);
			bulletCurrent = equipGun.BulletCurrents;
			bulletReserves = equipGun.BulletReserves;
			gun = equipGun;
			weapon.setGun(gunId);
			UpdateBulletLabels();
		}
	}

	void PauseGame ()
	{
		isRunning = false;
		pauseLayer.gameObject.SetActive (true);
		// Time.timeScale 0 freezes time-based play until PauseLayer resume sets it back to 1.
		Time.timeScale = 0;

		#region ad
		BridgeHelper.setAdVisibility(false, true);
		#endregion
	}

	void GameOver ()
	{
		FinishScreen.isWin = false;
		ItemInfo.Reset();
		// A loss waits 2 seconds before the result scene, and a win waits 1 second.
		StartCoroutine (LoadFinishLevel (2.0f));
	}

	void WinGame ()
	{
		enemyLayer.gameObject.SetActive (false);
		FinishScreen.isWin = true;
		ItemInfo.Reset();

		#region ad
		BridgeHelper.setAdVisibility(false, false);
		#endregion
		StartCoroutine (LoadFinishLevel (1.0f));
	}

	IEnumerator LoadFinishLevel (float delayTime)
	{
		// The enemy layer is disabled at once, so no attacks or kills arrive during the delay.
		enemyLayer.gameObject.SetActive (false);
		yield return new WaitForSeconds (delayTime);
		Application.LoadLevel ("FinishScreen");
	}

	#region Gun.IGunListener implementation

	/// <summary>
	/// Called by the gun when it fires. Ammo is spent in the CenterGun callbacks, not here. An
	/// empty magazine plays a click and returns the gun to Stand.
	/// </summary>
	public void Gun_Shot ()
	{
		if (bulletCurrent > 0) {
			centerGun.Shot ();
			if (usePistol) {
				SoundManager.PlaySound("gun0");
			} else {
				SoundManager.PlaySound("gun" + gunId);
			}
		} else {
			SoundManager.PlaySound("empty_bullet");
			gun.setState (GunState.Stand);
		}
	}

	#endregion

	#region CenterGun.ICenterGunListener implementation

	public void CenterGun_ShotToBody (Collider2D bodyCollider)
	{
		print("Chay vao day");
		Enemy enemy = bodyCollider.gameObject.GetComponent<Enemy> ();
		// An enemy already at 0 HP absorbs nothing: no bullet is spent and no blood is made.
		if (enemy.Hp <= 0) {
			return;
		}
		enemy.Hit (gun.getDamage ());
		hpBar.gameObject.SetActive (true);
		hpBar.setHpPercent (enemy.Hp / enemy.totalHp);
		// Blood kind 1 marks a kill and kind 3 a non-lethal hit.
		if (enemy.Hp <= 0) {
			BloodManager.CreateBlood (0, 0, 1);
		} else {
			BloodManager.CreateBlood (0, 0, 3);
		}
		bulletCurrent--;
		// Emptying the magazine triggers an automatic reload. UpdateReload also refreshes the
		// labels when there are no reserves.
		if (bulletCurrent == 0) {
			UpdateReload ();
		} else {
			UpdateBulletLabels ();
		}
	}

	public void CenterGun_ShotToHead (Collider2D headCollider)
	{
		Enemy enemy = headCollider.gameObject.GetComponent<Enemy> ();
		if (enemy.Hp <= 0) {
			return;
		}
		// Head hits deal double damage and always show the headshot popup, lethal or not.
		enemy.Hit (gun.getDamage () * 2);
		hpBar.gameObject.SetActive (true);
		hpBar.setHpPercent (enemy.Hp / enemy.totalHp);
		if (enemy.Hp <= 0) {
			BloodManager.CreateBlood (0, 0, 1);
			CreateHeadShot ();
		} else {
			BloodManager.CreateBlood (0, 0, 3);
			CreateHeadShot ();
		}
		bulletCurrent--;
		if (bulletCurrent == 0) {
			UpdateReload ();
		} else {
			UpdateBulletLabels ();
		}
		SoundManager.PlaySound("headshot");
	}

	public void CenterGun_ShotToAir ()
	{
		// A miss hides the enemy health bar but still spends a bullet.
		hpBar.gameObject.SetActive (false);
		bulletCurrent--;
		if (bulletCurrent == 0) {
			UpdateReload ();
		} else {
			UpdateBulletLabels ();
		}
	}

	void CreateHeadShot ()
	{
		GameObject headShotObject = Instantiate (headshotPrefabs) as GameObject;
		EvmeTo.Actor headShotActor = headShotObject.GetComponent<EvmeTo.Actor> ();
		// The popup moves toward (0, 10) over 5 seconds. The sequence scales it in, waits 1 second
		// and then destroys it.
		headShotActor.addAction (new EvmeTo.ActionMoveTo (0, 10, 5.0f, EvmeTo.Interpolation.sine));
		headShotActor.addAction (new EvmeTo.ActionSequence (
			new EvmeTo.ActionScaleTo(1, 1, 0.03f),
			new EvmeTo.ActionDelay (1), 
			new EvmeTo.ActionRunnable (new EvmeTo.Runnable (() => {
				Destroy (headShotObject);
			}))
		));
	}

	void UpdateReload ()
	{
		// With no reserves, this only refreshes the labels.
		if (bulletReserves > 0) {
			SoundManager.PlaySound("gun_reload");
			gun.setState (GunState.Reload);

			// Fills the magazine as far as reserves allow. Example: Bullet 30, current 12,
			// reserves 50 gives 30 and 32. With reserves 10 it gives 22 and 0.
			int bulletOfNeed = gun.Bullet - bulletCurrent;
			if (bulletReserves >= bulletOfNeed) {
				bulletReserves -= bulletOfNeed;
				bulletCurrent = gun.Bullet;
			} else {
				bulletCurrent += bulletReserves;
				bulletReserves = 0;
			}
		}
		UpdateBulletLabels ();
	}


	void UpdateBulletLabels ()
	{
		bulletCurrentLabel.setText ("" + bulletCurrent);
		bulletCurrentLabel.setLayer (LayerMask.NameToLayer ("GameUI"));
		// Labels are rebuilt after each text change so the new value shows.
		bulletReservesLabel.setText ("s" + bulletReserves);
		bulletReservesLabel.setLayer (LayerMask.NameToLayer ("GameUI"));
		bulletCurrentLabel.Build ();
		bulletReservesLabel.Build ();
		// Writes the working counts back into the active gun and saves their sum as that gun's
		// total. Every ammo change passes through here, so each one is saved at once.
		if (usePistol) {
			pistol.BulletCurrents = bulletCurrent;
			pistol.BulletReserves = bulletReserves;
			Data.SetData ("bullet" + 0, pistol.BulletCurrents + pistol.BulletReserves);
			Data.Save ();
		} else {
			equipGun.BulletCurrents = bulletCurrent;
			equipGun.BulletReserves = bulletReserves;
			Data.SetData ("bullet" + gunId, equipGun.BulletCurrents + equipGun.BulletReserves);
			Data.Save ();
		}
	}
	#endregion

	#region EnemyLayer.IEnemyLayerListener implementation

	public void EnemyLayer_EnemyDead (Enemy enemy)
	{
		FinishScreen.kill++;
		centerGun.removeEnemy (enemy);
		// Each kill lowers the target's zombie count, whatever the mode.
		target.Zombies --;
		UpdateTargetLabel();
		print("Zombies : " + target.Zombies);

		// In mode 1 the level is won when a kill-count target reaches 0. Survival targets end
		// through Target_TimeOut instead.
		if (Attr.mode == 1) {
			if (target.Zombies <= 0 && target.target == 1) {
				//load cảnh kết quả với tham số win game
				WinGame();
			}
		} else if (target.Zombies <= 0) {
			Map.LevelCurrent ++;
			if (Map.LevelCurrent > 30) {
				Map.LevelCurrent = 1;
			}
			level = Map.LevelCurrent;
			target.InitTarget(level - 1);
			target.isRunning = true;
			enemyLayer.InitWaves(Map.LevelCurrent);
			// The enemy set grows every five levels: levels 1-5 give 1, 6-10 give 2, and 26-30
			// give 6.
			enemyLayer.initEnemyArray((Map.LevelCurrent - 1) / 5 + 1);
			print("Next Zombies : " + target.Zombies);
		}
	}

	public void EnemyLayer_EnemyAttack (Enemy enemy)
	{
		PlayerHit(enemy.enemyId, enemy.Damage);
	}

	/// <summary>
	/// Shared by melee attacks and zombie bombs.
	/// </summary>
	void PlayerHit (int enemyId, int Damage)
	{
		SoundManager.PlaySound("player_hurt");
		bloodPlayer.gameObject.SetActive (true);
		// Clearing first restarts the overlay on repeated hits. It shows fully, holds 0.7 seconds,
		// fades over 0.3 seconds and then hides.
		bloodPlayer.ClearActions ();
		bloodPlayer.addAction (
			new EvmeTo.ActionSequence (new EvmeTo.Action[] {
			new EvmeTo.ActionColorTo(1, 1, 1, 1, 0),
			new EvmeTo.ActionDelay (0.7f),
			new EvmeTo.ActionColorTo(1, 1, 1, 0, 0.3f),
			new EvmeTo.ActionRunnable(new EvmeTo.Runnable (() => {
				bloodPlayer.gameObject.SetActive(false);
			}))
		}));

		// Enemy ids 9 and 10 use blood kind 4, and all others use kind 2.
		if (enemyId == 9 || enemyId == 10) {
			BloodManager.CreateBlood (0, 0, 4);
		} else {
			BloodManager.CreateBlood (0, 0, 2);
		}

		hp -= Damage;
		// hp is an int and playerHp a float, so this is float division. Example: 60 / 120 gives
		// 0.5.
		playerHpBar.setHpPercentPlayer (hp / playerHp);
		if (hp <= 0) {
			GameOver ();
		}
	}

	public void EnemyLayer_EnemyThrowBomb (Enemy enemy)
	{
		GameObject bombZombieObject = Instantiate (bombZombiePrefabs) as GameObject;
		bombZombieObject.transform.parent = enemyLayer.transform;
		// Places the bomb at the enemy's position relative to the main camera, in front at z -1.
		// Parenting it to the enemy layer makes it go inactive when that layer is disabled.
		Vector3 pos = enemy.gameObject.transform.position - Camera.main.transform.position;
		bombZombieObject.transform.position = new Vector3(pos.x, pos.y, -1);
		BombZombie bombZombie = bombZombieObject.GetComponent<BombZombie> ();
		bombZombie.addBombZombieListener (this);
		// The landing point has a random x in 0..3 and a fixed y of -2.
		bombZombie.setDestination (UnityEngine.Random.Range(0.0f, 3.0f), -2.0f);
		bombZombie.Fly ();
	}

	#endregion

	#region ThrowBomb.IThrowBombListener implementation

	public void ThrowBomb_Boom ()
	{
		// Restores the gun hidden when the bomb was thrown and allows another bomb. Every enemy
		// takes 200 damage.
		gun.gameObject.SetActive (true);
		usedBomb = false;
		enemyLayer.HitEnemies (200);
	}

	#endregion

	#region PauseLayer.IPauseLayerListener implementation

	public void PauseLayer_ButtonClicked (int buttonIndex)
	{
		switch (buttonIndex) {
		case 0: //back to map
			// Time scale is restored before leaving, so the map scene does not start frozen.
			// Unlisted button indexes do nothing.
			Time.timeScale = 1;
			ItemInfo.Reset();
			Application.LoadLevel("MapScreen");
			break;
		case 1: //sound
			// Settings replace the pause menu, and SettingLayer_Hidden brings the pause menu back.
			settingLayer.gameObject.SetActive (true);
			pauseLayer.gameObject.SetActive (false);
			break;
		case 2: //resume
			pauseLayer.gameObject.SetActive (false);
			isRunning = true;
			Time.timeScale = 1;
			break;
		}
	}

	#endregion


	public void SettingLayer_Hidden ()
	{
		pauseLayer.gameObject.SetActive (true);
	}

	#region SettingLayer.ISettingLayerListener implementation
	
	public void SettingLayer_Setting (bool musicEnabled)
	{
		if (musicEnabled) {
			// Pause keeps the music's position, so re-enabling resumes it rather than restarting
			// it.
			BgMusic.Play();
		} else {
			BgMusic.Pause();
		}
	}

	#endregion

	#region Target.ITargetListener implementation

	/// <summary>
	/// Runs when the target intro ends. Music starts only if enabled, and the level's waves begin.
	/// </summary>
	public void Target_Finish ()
	{
		print("Start Game...............");
		SoundManager.PlaySound("fight_alert");
		if (SoundManager.MusicEnabled) {
			BgMusic.Play();
		}
		enemyLayer.InitWaves(level);
	}

	public void Target_TimeOut () {
		// Running out a survival timer counts as a win.
		WinGame();
	}

	#endregion

	#region BombZombie.IBombZombieListener implementation

	public void BombZombie_Boom (Vector2 dst)
	{
		// A bomb hit deals a fixed 5 damage under id 8, so it uses the ordinary blood kind.
		PlayerHit (8, 5);
		SoundManager.PlaySound("grenade_explore");
		GameObject bombZombieEffect = Instantiate (bombZombieEffectPrefabs) as GameObject;
		bombZombieEffect.transform.position = new Vector3 (dst.x, dst.y, -1);
		// The explosion effect is removed after 0.2 seconds.
		Destroy(bombZombieEffect, 0.2f);
	}

	#endregion
}
