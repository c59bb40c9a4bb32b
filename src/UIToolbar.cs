using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the editor's toolbars: a row of tabs and a palette of samples that the gamepad moves
/// through in its container.
/// </summary>
public class UIToolbar : MonoBehaviour
{
	public List<UIToolbarTab> tabsList = new List<UIToolbarTab>();
	public UIToolbarTab cachedTabItem;
	public bool initialised;
	public bool rootOpen;
	public bool populatingSamples;
	public UIContainer container;
	public UIDraggablePanel dragPanel;

	/// <summary>
	/// Keeps the gamepad selection on a shown control: a hidden or missing one gives way to the
	/// first shown.
	/// </summary>
	public void ClampControllerKey()
	{
		UIControllerKeys current = container.currentControl;
		if (current == null || !current.gameObject.activeInHierarchy)
		{
			UIControllerKeys[] shown = container.GetComponentsInChildren<UIControllerKeys>();
			container.SetCurrentControl(shown.Length > 0 ? shown[0] : null);
		}
	}

	public virtual void PopulateInitial()
	{
	}

	public virtual void PopulateSamples()
	{
	}
}
