using UnityEngine;

namespace EvmeTo
{
	// A text label: Build puts the text set on its TextMesh.
	public class LabelGui : MonoBehaviour {
		string text;

		public void setText (string text) {
			this.text = text;
		}

		public void setLayer (int layer) {
			foreach (Transform child in GetComponentsInChildren<Transform> (true)) {
				child.gameObject.layer = layer;
			}
		}

		public void Build () {
			GetComponent<TextMesh> ().text = text;
		}
	}
}
