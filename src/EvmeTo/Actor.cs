using System.Collections.Generic;
using UnityEngine;

namespace EvmeTo
{
	// Runs its actions each frame, side by side, until each has ended.
	public class Actor : MonoBehaviour {
		List<Action> actions = new List<Action> ();

		public void addAction (Action action) {
			actions.Add (action);
		}

		public void ClearActions () {
			actions.Clear ();
		}

		void Update () {
			foreach (Action action in actions.ToArray ()) {
				if (action.act (this, Time.deltaTime)) {
					actions.Remove (action);
				}
			}
		}
	}
}
