using UnityEngine;

public class Weapon : MonoBehaviour {
	// The children are the guns in hand, in the order of gunInfos.
	public void setGun (int id) {
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (i == id);
		}
	}
}
