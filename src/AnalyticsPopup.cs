using UnityEngine;

/// <summary>
/// The label shown at a step of a recorded playthrough.
/// </summary>
public class AnalyticsPopup : MonoBehaviour
{
	public void SetLabel(int key, int player)
	{
	}

	public void SetCurrent(bool state)
	{
	}

	public void Kill()
	{
	}
}
