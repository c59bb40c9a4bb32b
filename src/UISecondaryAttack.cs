using UnityEngine;

/// <summary>
/// A player's secondary attack display, one per camera.
/// </summary>
public class UISecondaryAttack : MonoBehaviour
{
	public static UISecondaryAttack[] inst = new UISecondaryAttack[4];

	public void Show(bool state, int mode)
	{
	}
}
