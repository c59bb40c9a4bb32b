using UnityEngine;

/// <summary>
/// A player's stats panel, one per camera; it takes its place by its camera id.
/// </summary>
public class UIPanelPlayerStatsDetails : MonoBehaviour
{
	public static UIPanelPlayerStatsDetails[] statsPanels = new UIPanelPlayerStatsDetails[4];

	public int cameraID;
	public GameObject root;

	void Awake()
	{
		statsPanels[cameraID] = this;
	}

	public void ToggleDisplay(bool state)
	{
		root.SetActive(state);
	}
}
