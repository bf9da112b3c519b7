/*
 * Runs the level's goal. After InitTarget, a 2-second intro ends by hiding the intro children and
 * telling listeners Target_Finish. While isRunning, CountDown counts survival time down and fires
 * Target_TimeOut once at zero. The code here only ever clears isRunning, so the countdown moves
 * only after it is set elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

public class Target : MonoBehaviour {
	public interface ITargetListener {
		void Target_Finish ();
		void Target_TimeOut ();
	}

	const float IntroTime = 2.0f;
	// 1: kill Zombies, 2: survive TimeSurvive seconds.
	public int target;
	public int Zombies;
	public bool isRunning;
	float timeSurvive, introTime;
	List<ITargetListener> listeners = new List<ITargetListener> ();

	public int TimeSurvive {
		// Rounds up for display: 12.2 seconds left shows 13.
		get { return Mathf.CeilToInt (timeSurvive); }
	}

	public void addTargetListener (ITargetListener listener) {
		listeners.Add (listener);
	}

	// Every third level is survival.
	public void InitTarget (int i) {
		// Levels 2, 5 and 8 are survival: level 1 asks for 6 kills, and level 2 asks to survive 32
		// seconds.
		target = (i % 3 == 2) ? 2 : 1;
		Zombies = 5 + i;
		timeSurvive = 30 + i;
		introTime = IntroTime;
	}

	public void CountDown () {
		if (!isRunning) {
			return;
		}
		timeSurvive -= Time.deltaTime;
		if (timeSurvive <= 0) {
			timeSurvive = 0;
			isRunning = false;
			foreach (ITargetListener listener in listeners.ToArray ()) {
				listener.Target_TimeOut ();
			}
		}
	}

	// The children are the target's intro.
	public void HideChildren () {
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (false);
		}
	}

	void Update () {
		if (introTime > 0) {
			introTime -= Time.deltaTime;
			if (introTime <= 0) {
				HideChildren ();
				foreach (ITargetListener listener in listeners.ToArray ()) {
					listener.Target_Finish ();
				}
			}
		}
	}
}
