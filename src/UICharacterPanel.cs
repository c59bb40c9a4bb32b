using UnityEngine;

/// <summary>
/// A player's character and inventory panel.
/// </summary>
public class UICharacterPanel : MonoBehaviour
{
	public CharController owner;
}
