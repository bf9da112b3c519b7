/*
 * Puts a blood sprite at a point, fades its alpha to zero over half a second through an Actor
 * sequence, then destroys it when the fade ends.
 */
using UnityEngine;

public class BloodManager {
	const float FadeTime = 0.5f;

	public static void CreateBlood (float x, float y, int type) {
		GameObject blood = new GameObject ("Blood" + type);
		blood.transform.position = new Vector3 (x, y, 0);
		blood.AddComponent<SpriteRenderer> ();
		blood.AddComponent<EvmeTo.Actor> ().addAction (new EvmeTo.ActionSequence (
			new EvmeTo.ActionColorTo (1, 1, 1, 0, FadeTime),
			new EvmeTo.ActionRunnable (() => {
				Object.Destroy (blood);
			})
		));
	}
}
