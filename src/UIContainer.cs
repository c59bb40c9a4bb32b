using UnityEngine;

/// <summary>
/// A group of interface controls that the gamepad moves through.
/// </summary>
public class UIContainer : MonoBehaviour
{
	public UIControllerKeys currentControl;

	public void SetCurrentControl(UIControllerKeys control)
	{
		currentControl = control;
	}
}
