using UnityEngine;

/// <summary>
/// The gamepad navigation of one interface control.
/// </summary>
public class UIControllerKeys : MonoBehaviour
{
	public void Awake()
	{
	}
}
