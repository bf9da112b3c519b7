using UnityEngine;

public class HpBar : MonoBehaviour {
	// The child is the bar's fill.
	public void setHpPercent (float percent) {
		transform.GetChild (0).localScale = new Vector3 (Mathf.Clamp01 (percent), 1, 1);
	}

	public void setHpPercentPlayer (float percent) {
		setHpPercent (percent);
	}
}
