/*
 * Checks plain item and input-config classes without loading a scene. It covers each item type's
 * valid stats, clamping of shield protection, per-slot construction of ControllerProfile and its
 * JSON form, and the gamepad and mouse help table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

public class ItemsAndInputTests : EngineTest
{
	/// <summary>
	/// Short aliases keep the table of expected stat lists compact.
	/// </summary>
	const StatType S = StatType.Strength, D = StatType.Defense, L = StatType.Luck, E = StatType.Endurance;

	[Fact]
	public void EachItemRollsItsOwnStats()
	{
		var expected = new (Item, ItemType, StatType[])[]
		{
			(new Axe(), ItemType.Axe, new[] { S, L, E }), (new Boots(), ItemType.Boots, new[] { D, L, E }),
			(new Bow(), ItemType.Bow, new[] { S, D, L }), (new ChestPiece(), ItemType.Chest, new[] { S, D, L, E }),
			(new Club(), ItemType.Club, new[] { S, D, L }), (new Crossbow(), ItemType.Crossbow, new[] { S, D, L }),
			(new Gloves(), ItemType.Gloves, new[] { S, D, L }), (new Helmet(), ItemType.Helmet, new[] { S, D, L }),
			(new Shield(), ItemType.Shield, new[] { D, L, E }), (new Spear(), ItemType.Spear, new[] { S, D, L }),
			(new Sword(), ItemType.Sword, new[] { S, L, E })
		};
		// GetValidStats is compared in order, element by element, so the table also fixes each
		// item's stat order.
		foreach (var (item, type, stats) in expected)
		{
			Assert.Equal(type, item.itemType);
			Assert.Equal(stats, item.GetValidStats());
		}
		// A non-shield weapon reports zero protection and a null shield.
		Weapon axe = new Axe();
		Assert.Equal((0f, 0f, null), (axe.GetShieldActiveProtection(), axe.GetNormalisedShieldProtection(), axe.GetShield()));
	}

	[Fact]
	public void ShieldProtectionIsComputedOnceAndClamped()
	{
		// A rarity-2 shield starts with 30 active and 30 current protection.
		Shield shield = new Shield { itemRarity = (ItemRarity)2 };
		Assert.Equal(30f, shield.GetShieldActiveProtection());
		Assert.Equal(30f, shield.GetCurrentShieldProtection());
		// Current protection is clamped to 0..active: with active at 40, setting 50 gives 40 and
		// setting -5 gives 0.
		shield.SetShieldActiveProtection(0f);
		Assert.Equal(0f, shield.GetShieldActiveProtection());
		shield.SetShieldActiveProtection(40f);
		shield.SetCurrentShieldProtection(50f);
		Assert.Equal(40f, shield.GetCurrentShieldProtection());
		shield.SetCurrentShieldProtection(-5f);
		Assert.Equal(0f, shield.GetCurrentShieldProtection());
		// Normalised protection is current over active: 10 / 40 = 0.25.
		shield.SetCurrentShieldProtection(10f);
		Assert.Equal(0.25f, shield.GetNormalisedShieldProtection());
		Assert.Same(shield, shield.GetShield());
	}

	[Fact]
	public void ControllerProfileIsBuiltForItsSlot()
	{
		// An IC instance exists before the slot constructor runs.
		Make<IC>();
		ControllerProfile template = new ControllerProfile { name = "pad", brand = 2, facebutton_A = 0, facebutton_B = 1, start = 7 };
		ControllerProfile p = new ControllerProfile(2, template);
		// Axis names take the J prefix with the slot number, so slot 2 gives J2_LT.
		Assert.Equal((2, "J2_LT", "J2_RIGHT_VERTICAL", "J2_DPAD_H"), (p.id, p.jLT, p.jRV, p.DPAD_H));
		// Tags follow the template's button numbers, and sprites follow brand: brand 2 gives
		// sony_facebutton_a but still xb_start, and brand 1 gives xb_facebutton_a. DPAD gets no
		// tag.
		Assert.Equal((370, 371, 377, 369), (p.tags[GamePadInput.A], p.tags[GamePadInput.B], p.tags[GamePadInput.START], p.tags[GamePadInput.Y]));
		Assert.Equal(("sony_facebutton_a", "xb_start"), (p.sprites[GamePadInput.A], p.sprites[GamePadInput.START]));
		Assert.False(p.tags.ContainsKey(GamePadInput.DPAD));
		template.brand = 1;
		Assert.Equal("xb_facebutton_a", new ControllerProfile(1, template).sprites[GamePadInput.A]);
	}

	[Fact]
	public void ControllerProfileJsonKeepsDefaultsAndLeavesIgnoredFieldsOut()
	{
		// Fields absent from the JSON keep their defaults: -1 for facebutton_B, platform and id,
		// and the J{0}_LT template.
		JsonReader reader = new JsonReader("{\"name\":\"pad\",\"brand\":2,\"facebutton_A\":3}", new JsonReaderSettings());
		ControllerProfile p = (ControllerProfile)reader.Deserialize(typeof(ControllerProfile));
		Assert.Equal(("pad", 2, 3, -1, -1, -1, "J{0}_LT"), (p.name, p.brand, p.facebutton_A, p.facebutton_B, p.platform, p.id, p.jLT));
		Make<IC>();
		StringBuilder sb = new StringBuilder();
		// Serialising a profile built for a slot keeps set fields but omits tags, sprites and id.
		new JsonWriter(sb).Write(new ControllerProfile(1, p));
		string json = sb.ToString();
		Assert.Contains("\"facebutton_A\":3", json);
		Assert.DoesNotContain("tags", json);
		Assert.DoesNotContain("sprites", json);
		Assert.DoesNotContain("\"id\"", json);
	}

	[Fact]
	public void InputHelpPairsEntriesAndRejectsARepeatedButton()
	{
		// AddGamepadEntry accepts a repeated A; the dictionary is only built in
		// GetControllerDisplay, which then throws ArgumentException for the duplicate key.
		InputHelpData help = new InputHelpData { inputType = InputMode.Gamepad };
		help.AddGamepadEntry(GamePadInput.A, "Jump");
		help.AddGamepadEntry(GamePadInput.X, "Attack");
		help.AddMouseEntry("Shift", "mouse_left", "Run");
		Assert.Equal(new Dictionary<GamePadInput, string> { { GamePadInput.A, "Jump" }, { GamePadInput.X, "Attack" } }, help.GetControllerDisplay());
		Assert.Equal((1, 1, "Run"), (help.mkbInputText.Count, help.mouseSprite.Count, help.mkbDescription[0]));
		help.AddGamepadEntry(GamePadInput.A, "Again");
		Assert.Throws<ArgumentException>(() => help.GetControllerDisplay());
	}
}
