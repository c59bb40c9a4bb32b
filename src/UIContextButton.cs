/*
 * Menu button that stores a context type from Populate and passes it to the shared context menu
 * when clicked.
 */
using UnityEngine;

public class UIContextButton : MonoBehaviour
{
	public UIContextMenu.ContextType context;
	public UILabel label;

	public void Populate (string text, UIContextMenu.ContextType type)
	{
		context = type;
		label.text = text;
	}

	public void OnClick ()
	{
		UIContextMenu.inst.ProcessContext (context);
	}
}
