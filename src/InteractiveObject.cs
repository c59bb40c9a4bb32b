using UnityEngine;

/// <summary>
/// An object in the level that a player can pick up.
/// </summary>
public class InteractiveObject : MonoBehaviour
{
	public InteractiveObjectType objectType;
	public ItemPickup linkedPickup;

	public string DisplaySprite { get; set; }

	public Color SpriteColor { get; set; }
}
