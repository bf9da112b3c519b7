/*
 * Reads and writes saved ints through PlayerPrefs, with defaults for keys never saved: equip -1,
 * any key starting with upgrade 1, bullet0 60, and 0 for the rest.
 */
using UnityEngine;

public class Data {
	public static int GetData (string key) {
		int defaultValue = 0;
		if (key == "equip") {
			defaultValue = -1;
		} else if (key.StartsWith ("upgrade")) {
			defaultValue = 1;
		} else if (key == "bullet0") {
			defaultValue = 60;
		}
		return PlayerPrefs.GetInt (key, defaultValue);
	}

	public static void SetData (string key, int value) {
		PlayerPrefs.SetInt (key, value);
	}

	public static void Save () {
		PlayerPrefs.Save ();
	}
}
