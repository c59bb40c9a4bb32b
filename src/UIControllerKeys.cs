using UnityEngine;

/// <summary>
/// The gamepad navigation of one interface control, within its container.
/// </summary>
public class UIControllerKeys : MonoBehaviour
{
	public UIContainer container;

	public void Awake()
	{
		container = GetComponentInParent<UIContainer>();
	}
}
