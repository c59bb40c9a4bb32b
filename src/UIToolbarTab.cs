using UnityEngine;

/// <summary>
/// One tab of a toolbar.
/// </summary>
public class UIToolbarTab : MonoBehaviour
{
	public string tabName = string.Empty;

	public void SetVisualState(bool state)
	{
	}

	public void SetDetails(string tabName, int index, bool forceActive)
	{
		this.tabName = tabName;
	}
}
