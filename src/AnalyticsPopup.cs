using UnityEngine;

/// <summary>
/// The label shown at a step of a recorded playthrough: the player and the kind of step; one popup
/// at a time is the current one.
/// </summary>
public class AnalyticsPopup : MonoBehaviour
{
	static AnalyticsPopup current;

	public UILabel label;
	public GameObject highlight;

	public void SetLabel(int key, int player)
	{
		label.text = string.Format("P{0} {1}", player + 1, (Key)key);
	}

	public void SetCurrent(bool state)
	{
		if (state && current != null && current != this)
		{
			current.SetCurrent(false);
		}
		highlight.SetActive(state);
		current = state ? this : null;
	}

	public void Kill()
	{
		Destroy(gameObject);
	}
}
