using UnityEngine;

/// <summary>
/// One tab of a toolbar; the highlighted tab is the toolbar's open one.
/// </summary>
public class UIToolbarTab : MonoBehaviour
{
	public UIToolbar toolbar;
	public UILabel label;
	public GameObject highlight;
	public string tabName = string.Empty;
	public int index;

	public void SetVisualState(bool state)
	{
		gameObject.SetActive(state);
	}

	public void SetDetails(string tabName, int index, bool forceActive)
	{
		this.tabName = tabName;
		name = tabName;
		this.index = index;
		label.text = tabName;
		highlight.SetActive(forceActive);
		if (forceActive)
		{
			toolbar.cachedTabItem = this;
		}
	}

	void OnClick()
	{
		foreach (UIToolbarTab tab in toolbar.tabsList)
		{
			tab.highlight.SetActive(tab == this);
		}
		toolbar.cachedTabItem = this;
		toolbar.PopulateSamples();
	}
}
