using UnityEngine;

/// <summary>
/// A pickup that holds an item.
/// </summary>
public class ItemPickup : MonoBehaviour
{
	public Item heldItem;
}
