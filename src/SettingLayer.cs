/*
 * Settings overlay using PauseLayer's button test. Button 0 flips SoundManager.MusicEnabled and
 * reports the new value; button 1 hides the overlay and reports that. Each press plays the button
 * sound first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingLayer : MonoBehaviour {
	public interface ISettingLayerListener {
		void SettingLayer_Setting (bool musicEnabled);
		void SettingLayer_Hidden ();
	}

	public Camera uiCamera;
	// 0 music on and off, 1 close.
	public BoxCollider2D[] buttons;
	List<ISettingLayerListener> listeners = new List<ISettingLayerListener> ();

	public void addSettingLayerListener (ISettingLayerListener listener) {
		listeners.Add (listener);
	}

	void Update () {
		int buttonIndex = PauseLayer.PressedButton (uiCamera, buttons);
		if (buttonIndex >= 0) {
			SoundManager.PlayButtonSound ();
		}
		if (buttonIndex == 0) {
			SoundManager.MusicEnabled = !SoundManager.MusicEnabled;
			foreach (ISettingLayerListener listener in listeners.ToArray ()) {
				listener.SettingLayer_Setting (SoundManager.MusicEnabled);
			}
		} else if (buttonIndex == 1) {
			// Once hidden, Update stops running, so no presses reach the overlay until it is shown
			// again.
			gameObject.SetActive (false);
			foreach (ISettingLayerListener listener in listeners.ToArray ()) {
				listener.SettingLayer_Hidden ();
			}
		}
	}
}
