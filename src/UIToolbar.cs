using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the editor's toolbars: a row of tabs and a palette of samples.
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

	public UIToolbar()
	{
	}

	public void ClampControllerKey()
	{
	}

	public virtual void PopulateInitial()
	{
	}

	public virtual void PopulateSamples()
	{
	}
}
