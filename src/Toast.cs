/*
 * Makes an object with a fixed message that Show displays and destroys two seconds later.
 */
using UnityEngine;

public class Toast : MonoBehaviour {
	const float ShowTime = 2.0f;

	public static Toast makeToast () {
		return new GameObject ("Toast").AddComponent<Toast> ();
	}

	public void Show () {
		gameObject.AddComponent<TextMesh> ().text = "Not enough gold";
		Destroy (gameObject, ShowTime);
	}
}
