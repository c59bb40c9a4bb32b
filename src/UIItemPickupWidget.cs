/*
 * Shows one item pickup as a sprite that looks highlighted when selected. Populate must run after
 * attachedItem is set, since it reads the sprite and derives both colors from it. The static
 * current array, indexed by owner.id, holds each owner's selected widget. Selecting one widget
 * deselects the previous one.
 */
using UnityEngine;

public class UIItemPickupWidget : MonoBehaviour
{
	#region Fields

	public Color selectedColor;
	public UILabel[] statLabels;
	public InteractiveObject attachedItem;
	public UIItemPickupPanel owner;
	public UISprite sprite;
	public UITweener tweenTarget;
	public int placement;
	private bool currentState;
	/// <summary>
	/// Has two slots, so owner.id must be 0 or 1 for Toggle to index it.
	/// </summary>
	public static UIItemPickupWidget[] current = new UIItemPickupWidget[2];
	public Color deselectedColor;

	#endregion

	#region MonoBehaviours Methods

	private void Start()
	{
		Toggle(false);
	}

	#endregion

	#region Other Methods

	public void Populate()
	{
		sprite.spriteName = attachedItem.DisplaySprite;
		if (attachedItem.objectType == InteractiveObjectType.EquipmentItem)
		{
			sprite.color =
				selectedColor = ItemProgressManager.inst.GetRarityColor((int) attachedItem.linkedPickup.heldItem.itemRarity);
			deselectedColor = ItemProgressManager.inst.GetDisabledRarityColor((int) attachedItem.linkedPickup.heldItem.itemRarity);
		}

		else
		{
			sprite.color = selectedColor = attachedItem.SpriteColor;
			// Keeps the same color at one-third opacity, for example (1, 0.5, 0, 1) becomes (1,
			// 0.5, 0, 0.33).
			deselectedColor = new Color(selectedColor.r, selectedColor.g, selectedColor.b, 0.33f);
		}
	}

	private void OnClick()
	{
		if (owner.owner.rpgCharacter.inputMode == InputMode.Mouse)
		{
			Toggle(true);
			owner.owner.SetTargetPickup(placement);
		}
		else
		{
			Debug.Log("A player tried to click on another players ui!");
		}
	}

	public void Toggle(bool state)
	{
		currentState = state;
		if (state)
		{
			// The previous widget's Toggle(false) only restyles it, and this line then takes its
			// slot.
			if (current[owner.id] != null && current[owner.id] != this)
				current[owner.id].Toggle(false);
			current[owner.id] = this;
		}
		sprite.color = state ? selectedColor : deselectedColor;
		// A selected sprite grows from 44 to 50 and gets a higher depth, so it draws above
		// unselected ones.
		sprite.height = sprite.width = state ? 50 : 44;
		sprite.depth = state ? 44 : 39;
	}

	public void OnHover(bool hover)
	{
		// Leaving hover restores the color that matches the stored toggle state.
		if (hover)
			sprite.color = selectedColor;
		else if (currentState)
			sprite.color = selectedColor;
		else
			sprite.color = deselectedColor;
	}

	#endregion

}
