using UnityEngine;

/// <summary>
/// A player's stats panel, one per camera.
/// </summary>
public class UIPanelPlayerStatsDetails : MonoBehaviour
{
	public static UIPanelPlayerStatsDetails[] statsPanels = new UIPanelPlayerStatsDetails[4];

	public void ToggleDisplay(bool state)
	{
	}
}
