/*
 * Shows its bomb child for one second through an Actor delay, then hides it and tells each
 * listener it went off. A second throw during the first adds another sequence on the same child,
 * so the first to end hides the bomb.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowBomb : MonoBehaviour {
	public interface IThrowBombListener {
		void ThrowBomb_Boom ();
	}

	const float ThrowTime = 1.0f;
	List<IThrowBombListener> listeners = new List<IThrowBombListener> ();

	public void addThrowBombListener (IThrowBombListener listener) {
		listeners.Add (listener);
	}

	// The child is the bomb in the air.
	public void StartThrowBomb () {
		GameObject bomb = transform.GetChild (0).gameObject;
		bomb.SetActive (true);
		GetComponent<EvmeTo.Actor> ().addAction (new EvmeTo.ActionSequence (
			new EvmeTo.ActionDelay (ThrowTime),
			new EvmeTo.ActionRunnable (() => {
				bomb.SetActive (false);
				foreach (IThrowBombListener listener in listeners.ToArray ()) {
					listener.ThrowBomb_Boom ();
				}
			})
		));
	}
}
