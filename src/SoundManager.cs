/*
 * Plays named sounds from Sounds/ in Resources through one shared AudioSource, made on first use.
 */
using UnityEngine;

public class SoundManager {
	public static bool MusicEnabled = true;
	static AudioSource source;

	public static void PlaySound (string name) {
		if (source == null) {
			source = new GameObject ("SoundManager").AddComponent<AudioSource> ();
		}
		source.PlayOneShot (Resources.Load<AudioClip> ("Sounds/" + name));
	}

	public static void PlayButtonSound () {
		PlaySound ("button");
	}
}
