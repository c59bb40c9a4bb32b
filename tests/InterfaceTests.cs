/*
 * Drives UI widgets from a loaded scene directly, by setting fields, calling Populate and sending
 * OnClick, OnHover and OnFailedMove. The asserts cover sprite sizes, colours and active flags, and
 * what the controls report to the player, GamepadManager, the alert box and the context menu.
 * Several statics and singletons keep state between calls, including UIItemPickupWidget.current,
 * GamepadManager.inst, UIAlertBox.inst and UIContextMenu.inst, so tests set what they read before
 * acting. Screen.height is assigned before the inventory line is laid out, because the expected
 * positions depend on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InterfaceTests : EngineTest
{
	readonly Scene scene;

	public InterfaceTests()
	{
		scene = Scene.Load();
		EngineLoop.Tick();
	}

	CharController Player() { return (CharController)Object.Instantiate(scene.playerPrefab, Vector3.zero, Quaternion.identity); }

	/// <summary>
	/// Builds a pickup widget the way the panel would: an InteractiveObject whose ItemPickup holds
	/// the item, sprite named "icon" plus the placement, and the given tint. Populate then sets the
	/// selected and deselected colours from these.
	/// </summary>
	UIItemPickupWidget Widget(int placement, InteractiveObjectType type, Color tint, Item item = null)
	{
		UIItemPickupWidget w = (UIItemPickupWidget)Object.Instantiate(scene.pickupWidgetPrefab);
		w.owner = scene.pickupPanel;
		w.placement = placement;
		w.attachedItem = new GameObject("Pickup").AddComponent<InteractiveObject>();
		w.attachedItem.objectType = type;
		w.attachedItem.DisplaySprite = "icon" + placement;
		w.attachedItem.SpriteColor = tint;
		w.attachedItem.linkedPickup = w.attachedItem.gameObject.AddComponent<ItemPickup>();
		w.attachedItem.linkedPickup.heldItem = item;
		w.Populate();
		return w;
	}

	[Fact]
	public void PickupWidgetsColourByRarityOrTintAndSelectOnAMouseClick()
	{
		CharController player = Player();
		scene.pickupPanel.owner = player;
		// current[0] is static, so it is cleared so that a selection from an earlier test cannot
		// carry over.
		UIItemPickupWidget.current[0] = null;
		UIItemPickupWidget sword = Widget(1, InteractiveObjectType.EquipmentItem, Color.white, new Sword { itemRarity = (ItemRarity)2 });
		UIItemPickupWidget potion = Widget(2, (InteractiveObjectType)1, Color.red);
		// The sword with rarity 2 gets blue, with half-bright blue (0, 0, 0.5) when deselected.
		// The itemless potion uses its red tint, with alpha dropped to 0.33 when deselected.
		Assert.Equal(("icon1", Color.blue, new Color(0f, 0f, 0.5f, 1f)), (sword.sprite.spriteName, sword.selectedColor, sword.deselectedColor));
		Assert.Equal((Color.red, new Color(1f, 0f, 0f, 0.33f)), (potion.selectedColor, potion.deselectedColor));
		EngineLoop.Tick();
		// After one frame the deselected sword is 44 wide with depth 39.
		Assert.Equal((44, 39, new Color(0f, 0f, 0.5f, 1f)), (sword.sprite.width, sword.sprite.depth, sword.sprite.color));

		// A click grows the sword to 50 by 50, brings it forward to depth 44, lights it blue and
		// sets targetPickup to its placement, 1.
		sword.SendMessage("OnClick");
		Assert.Equal((50, 50, 44, Color.blue, 1), (sword.sprite.width, sword.sprite.height, sword.sprite.depth, sword.sprite.color, player.targetPickup));
		// Clicking the potion shrinks the sword back to 44 wide, sets targetPickup to 2 and makes
		// the potion current.
		potion.SendMessage("OnClick");
		Assert.Equal((44, Color.red, 2, potion), (sword.sprite.width, potion.sprite.color, player.targetPickup, UIItemPickupWidget.current[0]));
		// Hover lights the sword with the selected colour, and leaving restores the deselected
		// colour.
		sword.OnHover(true);
		Assert.Equal(Color.blue, sword.sprite.color);
		sword.OnHover(false);
		Assert.Equal(sword.deselectedColor, sword.sprite.color);

		// Once the owner uses a gamepad, a mouse click is refused with a log line, and size and
		// target stay unchanged.
		player.rpgCharacter.inputMode = InputMode.Gamepad;
		Assert.Contains("A player tried to click on another players ui!", Output(() => sword.SendMessage("OnClick")));
		Assert.Equal((44, 2), (sword.sprite.width, player.targetPickup));
	}

	[Fact]
	public void InventoryLinePointsOffScreenTargetsWithArrows()
	{
		UIInventoryLine line = scene.inventoryLine;
		line.charPanel.owner = Player();
		// With a 720-high screen, a target at y 50 gives a 95-wide vertical line, places the third
		// segment at local y -94 and shows the first segment.
		Screen.height = 720;
		line.Populate(new Vector3(0f, 50f, 0f));
		Assert.Equal((95, -94f), (line.vLine.width, line.lineSegments[2].localPosition.y));
		Assert.True(line.lineSegments[0].gameObject.activeSelf);
		// A target at y 300 hides the second segment and shows arrows[0] only.
		line.Populate(new Vector3(0f, 300f, 0f));
		Assert.Equal((false, true, false), (line.lineSegments[1].gameObject.activeSelf, line.arrows[0].activeSelf, line.arrows[1].activeSelf));
		// At y -800 only arrows[1] shows, and the line widens to 945.
		line.Populate(new Vector3(0f, -800f, 0f));
		Assert.Equal((false, true), (line.arrows[0].activeSelf, line.arrows[1].activeSelf));
		Assert.Equal(945, line.vLine.width);
		// Returning to y 50 brings the second segment back and hides both arrows.
		line.Populate(new Vector3(0f, 50f, 0f));
		Assert.Equal((true, false, false), (line.lineSegments[1].gameObject.activeSelf, line.arrows[0].activeSelf, line.arrows[1].activeSelf));
		// With a gamepad owner, the same y 300 target keeps the second segment visible.
		line.charPanel.owner.rpgCharacter.inputMode = InputMode.Gamepad;
		line.Populate(new Vector3(0f, 300f, 0f));
		Assert.True(line.lineSegments[1].gameObject.activeSelf);
	}

	[Fact]
	public void InventoryLineToAnOnScreenTargetShowsNoArrows()
	{
		scene.inventoryLine.charPanel.owner = Player();
		Screen.height = 720;
		scene.inventoryLine.Populate(new Vector3(0f, 50f, 0f));
		Assert.False(scene.inventoryLine.arrows[0].activeSelf || scene.inventoryLine.arrows[1].activeSelf);
	}

	[Fact]
	public void GameOverRowsShowCharactersAndTheTotalsBelow()
	{
		Player();
		Player();
		UIGameOverCharacterStat row = (UIGameOverCharacterStat)Object.Instantiate(scene.gameOverRowPrefab);
		// Populate writes each value as text and shows the root even though it started hidden.
		row.root.SetActive(false);
		row.Populate("Ann", "03:10", 1, 2, 3, 4, 5);
		Assert.Equal(new[] { "Ann", "03:10", "1", "2", "3", "4", "5" }, new[] { row._name.text, row._time.text, row._deaths.text, row._kills.text, row._chests.text, row._loot.text, row._gold.text });
		Assert.True(row.root.activeSelf);
		// PopulateTotal blanks name and time, fills the counts and places the row at local y -72.
		row.PopulateTotal(6, 7, 8, 9, 10);
		Assert.Equal(new[] { "", "", "6", "10" }, new[] { row._name.text, row._time.text, row._deaths.text, row._gold.text });
		Assert.Equal(new Vector3(0f, -72f, 0f), row.transform.localPosition);
		row.Hide();
		Assert.False(row.root.activeSelf);
	}

	[Fact]
	public void AckErrorSizesItselfTakesFocusAndClosesOnTimerOrCancel()
	{
		UIACKError ack = scene.ackError;
		// A one-second error sizes both backs from the label after one frame and takes gamepad
		// focus with blockBack; 61 frames later it has closed itself and released blockBack.
		ack.ShowError("Connection lost", 1f);
		Assert.Equal("Connection lost", ack._label.text);
		EngineLoop.Tick();
		Assert.Equal((230, 60, 230), (ack._backs[0].width, ack._backs[0].height, ack._backs[1].width));
		Assert.True(ack._root.activeSelf && GamepadManager.inst.blockBack);
		Assert.Same(ack.container, GamepadManager.inst.currentContainer);
		EngineLoop.Tick(61);
		Assert.False(ack._root.activeSelf || GamepadManager.inst.blockBack);

		// Without a duration, the cancel button shows, the back narrows to 170 and cancel sits at
		// 20 - 30 - 30 = -40.
		ack.ShowError("Try again");
		EngineLoop.Tick(2);
		Assert.True(ack._cancel.activeSelf && ack._backs[0].width == 170);
		Assert.Equal(new Vector3(0f, 20f - 30f - 30f, 0f), ack._cancel.transform.localPosition);
		// Closse hides root and cancel, hands back control to the master id and clears the current
		// container.
		ack.Closse();
		Assert.False(ack._root.activeSelf || ack._cancel.activeSelf);
		Assert.Equal((IC.inst.masterID, (UIContainer)null), (GamepadManager.inst.backPlayer, GamepadManager.inst.currentContainer));
	}

	[Fact]
	public void AlertOptionsAnswerOkOrCancel()
	{
		UIAlertBoxOptions[] options = UIAlertBox.inst.root.GetComponentsInChildren<UIAlertBoxOptions>();
		// The first option answers yes and closes the box; the second, after the root is reopened,
		// answers no.
		options[0].SendMessage("OnClick");
		Assert.True(UIAlertBox.inst.answered && UIAlertBox.inst.choice);
		Assert.False(UIAlertBox.inst.root.activeSelf);
		UIAlertBox.inst.root.SetActive(true);
		options[1].SendMessage("OnClick");
		Assert.False(UIAlertBox.inst.choice);
	}

	[Fact]
	public void ContextButtonsAndCycleOptionsRunTheirContexts()
	{
		List<int> chosen = new List<int>();
		// The action records each context type as an int, so the order of calls can be checked.
		UIContextMenu.inst.action = t => chosen.Add((int)t);
		UIContextMenu.inst.root.SetActive(true);
		UIContextButton button = (UIContextButton)Object.Instantiate(scene.contextButtonPrefab);
		// The button labels itself, and on click passes context 3 and closes the menu.
		button.Populate("Delete", (UIContextMenu.ContextType)3);
		Assert.Equal("Delete", button.label.text);
		button.SendMessage("OnClick");
		Assert.False(UIContextMenu.inst.root.activeSelf);

		UIControllerCycleOption cycle = scene.cycleOption;
		// Left then right add 0 and 1; with the left button inactive or the right button null, the
		// same moves add nothing, so the list ends as 3, 0, 1.
		cycle.OnFailedMove(Navigation.Left);
		cycle.OnFailedMove(Navigation.Right);
		cycle.leftButton.SetActive(false);
		cycle.OnFailedMove(Navigation.Left);
		cycle.rightButton = null;
		cycle.OnFailedMove(Navigation.Right);
		Assert.Equal(new[] { 3, 0, 1 }, chosen);
	}
}
