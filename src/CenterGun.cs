/*
 * Keeps the enemy colliders that overlap the crosshair, added and removed by trigger messages. On
 * each Shot it lights the chosen muzzle flash for 0.05 seconds and reports one result to every
 * listener: a head if any tracked collider is its enemy's head, else the first body, else a miss.
 */
using System.Collections.Generic;
using UnityEngine;

public class CenterGun : MonoBehaviour {
	public interface ICenterGunListener {
		void CenterGun_ShotToBody (Collider2D bodyCollider);
		void CenterGun_ShotToHead (Collider2D headCollider);
		void CenterGun_ShotToAir ();
	}

	const float FlashTime = 0.05f;
	List<Collider2D> enemyColliders = new List<Collider2D> ();
	List<ICenterGunListener> listeners = new List<ICenterGunListener> ();
	int gunEffect = 1;
	float flashTime;

	public void addCenterGunListener (ICenterGunListener listener) {
		listeners.Add (listener);
	}

	// The children are the guns' muzzle flashes, numbered from 1.
	public void SetPositionGunEffect (int gunEffect) {
		this.gunEffect = gunEffect;
	}

	public void Shot () {
		ShowGunEffect (gunEffect);
		flashTime = FlashTime;
		// A head wins whichever box entered first: with body and head both inside, the head is
		// reported.
		Collider2D head = enemyColliders.Find (c => c.GetComponent<Enemy> ().head == c);
		foreach (ICenterGunListener listener in listeners.ToArray ()) {
			if (head != null) {
				listener.CenterGun_ShotToHead (head);
			} else if (enemyColliders.Count > 0) {
				listener.CenterGun_ShotToBody (enemyColliders [0]);
			} else {
				listener.CenterGun_ShotToAir ();
			}
		}
	}

	public void removeEnemy (Enemy enemy) {
		// Takes out both of an enemy's boxes, so shots stop counting a dying enemy still inside
		// the crosshair.
		enemyColliders.RemoveAll (c => c.gameObject == enemy.gameObject);
	}

	void ShowGunEffect (int id) {
		for (int i = 0; i < transform.childCount; i++) {
			// Flash ids count from 1, so 0 matches no child and hides them all, as Update does
			// when the flash ends.
			transform.GetChild (i).gameObject.SetActive (i == id - 1);
		}
	}

	void Update () {
		if (flashTime > 0) {
			flashTime -= Time.deltaTime;
			if (flashTime <= 0) {
				ShowGunEffect (0);
			}
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.GetComponent<Enemy> () != null) {
			enemyColliders.Add (other);
		}
	}

	void OnTriggerExit2D (Collider2D other) {
		enemyColliders.Remove (other);
	}
}
