/*
 * Pause overlay. Each frame it checks whether the first touch began on one of its buttons. If so,
 * it plays the button sound and passes that button's index to every listener. SettingLayer uses
 * its static PressedButton too.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseLayer : MonoBehaviour {
	public interface IPauseLayerListener {
		void PauseLayer_ButtonClicked (int buttonIndex);
	}

	public Camera uiCamera;
	// 0 back to map, 1 sound, 2 resume.
	public BoxCollider2D[] buttons;
	List<IPauseLayerListener> listeners = new List<IPauseLayerListener> ();

	public void addPauseLayerListener (IPauseLayerListener listener) {
		listeners.Add (listener);
	}

	void Update () {
		int buttonIndex = PressedButton (uiCamera, buttons);
		if (buttonIndex >= 0) {
			SoundManager.PlayButtonSound ();
			foreach (IPauseLayerListener listener in listeners.ToArray ()) {
				listener.PauseLayer_ButtonClicked (buttonIndex);
			}
		}
	}

	// The index of the button that the mouse went down on in this frame, else -1.
	public static int PressedButton (Camera uiCamera, BoxCollider2D[] buttons) {
		if (Input.GetMouseButtonDown (0)) {
			// Buttons are tested in array order, so a point where boxes overlap goes to the first.
			Vector3 pos = uiCamera.ScreenToWorldPoint (Input.mousePosition);
			for (int i = 0; i < buttons.Length; i++) {
				if (buttons [i].OverlapPoint (pos)) {
					return i;
				}
			}
		}
		return -1;
	}
}
