/*
 * Times a gun's fire and reload and tells listeners of each shot. setState (Shot) fires at once,
 * and Update fires again each time shotRate seconds build up while the state stays Shot. Reload
 * turns to Stand after one second. Gun never spends its ammo or cost fields itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour {
	public interface IGunListener {
		void Gun_Shot ();
	}

	const float ReloadTime = 1.0f;
	public float shotRate;
	public float Damage;
	public int Bullet, DamageMin, DamageMax, CostBullet;
	public int BulletSaved, BulletCurrents, BulletReserves;
	public GunState gunState;
	float stateTime;
	List<IGunListener> listeners = new List<IGunListener> ();

	public void addGunListener (IGunListener listener) {
		listeners.Add (listener);
	}

	// The saved total fills the magazine first and the rest is in reserve.
	public void initBullets () {
		// 75 saved with a 30-round magazine gives 30 loaded and 45 in reserve; 10 saved gives 10
		// and 0.
		BulletCurrents = Mathf.Min (BulletSaved, Bullet);
		BulletReserves = BulletSaved - BulletCurrents;
	}

	public void setState (GunState state) {
		gunState = state;
		stateTime = 0;
		if (state == GunState.Shot) {
			Shot ();
		}
	}

	public int getDamage () {
		// The int Range leaves out its max, so the + 1 makes DamageMax reachable.
		return Random.Range (DamageMin, DamageMax + 1);
	}

	void Update () {
		stateTime += Time.deltaTime;
		if (gunState == GunState.Shot && stateTime >= shotRate) {
			stateTime -= shotRate;
			Shot ();
		} else if (gunState == GunState.Reload && stateTime >= ReloadTime) {
			setState (GunState.Stand);
		}
	}

	void Shot () {
		foreach (IGunListener listener in listeners.ToArray ()) {
			listener.Gun_Shot ();
		}
	}
}
