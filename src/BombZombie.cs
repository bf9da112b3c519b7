/*
 * Flies an object to a point and blows it up there. setDestination must come before Fly, because
 * Fly reads destination when it builds the 1.5-second move. When the move ends, each listener gets
 * the landing point and the object destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class BombZombie : MonoBehaviour {
	public interface IBombZombieListener {
		void BombZombie_Boom (Vector2 dst);
	}

	const float FlyTime = 1.5f;
	Vector2 destination;
	List<IBombZombieListener> listeners = new List<IBombZombieListener> ();

	public void addBombZombieListener (IBombZombieListener listener) {
		listeners.Add (listener);
	}

	public void setDestination (float x, float y) {
		destination = new Vector2 (x, y);
	}

	public void Fly () {
		GetComponent<EvmeTo.Actor> ().addAction (new EvmeTo.ActionSequence (
			new EvmeTo.ActionMoveTo (destination.x, destination.y, FlyTime),
			new EvmeTo.ActionRunnable (() => {
				foreach (IBombZombieListener listener in listeners.ToArray ()) {
					listener.BombZombie_Boom (destination);
				}
				Destroy (gameObject);
			})
		));
	}
}
