using UnityEngine;

/// <summary>
/// A player's panel of pickups to choose from.
/// </summary>
public class UIItemPickupPanel : MonoBehaviour
{
	public CharController owner;
	public int id;
}
