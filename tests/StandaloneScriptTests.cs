/*
 * Checks self-contained gameplay and UI scripts one at a time, without loading a scene. Each test
 * builds a bare object with Make and wires only the fields and children the script needs. It then
 * drives the script through direct calls, simulated input or EngineLoop.Tick and checks the
 * visible outcome. Time-based expectations are counted in ticks, so they follow from each script's
 * rates at the loop's step length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CodeStage.AntiCheat.Crypto;
using UnityEngine;
using Xunit;

/// <summary>
/// Minimal Singleton subclass that gives the singleton lookup a concrete type to find or miss.
/// </summary>
public class Thing : Singleton<Thing> { }

public class StandaloneScriptTests : EngineTest
{
	[Fact]
	public void ObjectiveCountsSplitAtKey100()
	{
		// Keys below 100 count as single-player and keys from 100 up as multiplayer: 5 and 99 give
		// sp 2, and 120 gives mp 1. The total counts all three entries, while CompletedObjectives
		// counts only the true ones, 5 and 120, shown as 2/3.
		AdventureObjectiveData data = new AdventureObjectiveData("L1");
		data.objectives[5] = true;
		data.objectives[99] = false;
		data.objectives[120] = true;
		int sp, mp;
		Assert.Equal(3, data.GetObjectiveCount(out sp, out mp));
		Assert.Equal((2, 1), (sp, mp));
		Assert.Equal(2, data.CompletedObjectives);
		Assert.Equal("Objectives for level L1 : 2/3", data.ToString());
	}

	[Fact]
	public void LeaderboardRowShowsTheStatOrHides()
	{
		// The row script reads every label and the back sprite from fields, so the setup delegate
		// must assign all of them before Populate runs.
		UICreatorLeaderboard row = Make<UICreatorLeaderboard>(r =>
		{
			r._transform = r.transform;
			r.rank = Child<UILabel>(r); r.creator = Child<UILabel>(r); r.adventures = Child<UILabel>(r);
			r.plays = Child<UILabel>(r); r.likes = Child<UILabel>(r); r.neutral = Child<UILabel>(r);
			r.dislikes = Child<UILabel>(r); r.total = Child<UILabel>(r); r.back = Child<UISprite>(r);
			r.colorYou = Color.red;
			r.colorNotYou = Color.cyan;
		});
		CreatorLeaderboard stat = new CreatorLeaderboard { creator = "bob", adventures = 2, plays = 10, likes = 4, nlikes = 1, dislikes = 3, rank = 7 };
		// Index 3 sets the row's position and name, and true picks colorYou. The rank label shows
		// the index plus one, 4, and the creator is upper-cased.
		row.Populate(3, stat, true);
		Assert.Equal(new Vector3(-507f, 130f, 0f), row.transform.localPosition);
		Assert.Equal("leaderboard_row_3", row.name);
		Assert.Equal(Color.red, row.back.color);
		Assert.Equal(new[] { "4", "BOB", "2", "10", "4", "1", "3", "7" },
			new[] { row.rank.text, row.creator.text, row.adventures.text, row.plays.text, row.likes.text, row.neutral.text, row.dislikes.text, row.total.text });
		// A null stat hides the row instead of filling it.
		row.Populate(0, null, false);
		Assert.False(row.gameObject.activeSelf);
	}

	[Fact]
	public void IdsRoundTripAndDigestsAreLowerHex()
	{
		// EncodeId must stay non-negative and DecodeId must invert it, including at 0 and
		// int.MaxValue.
		foreach (int n in new[] { 0, 1, 12345, int.MaxValue })
		{
			Assert.True(RPGMath.EncodeId(n) >= 0);
			Assert.Equal(n, RPGMath.DecodeId(RPGMath.EncodeId(n)));
		}
		// The string, byte and stream overloads must return the same 32-character lowercase hex
		// digest for the same input.
		const string abc = "900150983cd24fb0d6963f7d28e17f72";
		Assert.Equal(abc, MD5Tools.GetMD5("abc"));
		Assert.Equal(abc, MD5Tools.GetMD5(Encoding.UTF8.GetBytes("abc")));
		Assert.Equal(abc, MD5Tools.GetMD5(new MemoryStream(Encoding.UTF8.GetBytes("abc"))));
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Tools.GetMD5(""));
	}

	[Fact]
	public void TriangleNormalFollowsPointOrder()
	{
		// The normal follows winding order: zero, forward, right gives up, and swapping the last
		// two points flips it to down.
		Triangle t = new Triangle { p1 = Vector3.zero, p2 = Vector3.forward, p3 = Vector3.right };
		Assert.Equal(Vector3.up, t.GetNormal());
		t.p2 = Vector3.right;
		t.p3 = Vector3.forward;
		Assert.Equal(Vector3.down, t.GetNormal());
	}

	[Fact]
	public void MagicRisesHoldsFallsAndGoes()
	{
		// Magic zeroes the light at start and reaches at least 1 within 25 ticks. It holds there
		// through the next 50 ticks, falls below 1 within 20 more, and destroys itself within 40
		// after that.
		Magic m = Make<Magic>(x => { x.light = x.gameObject.AddComponent<Light>(); x.light.intensity = 3f; x.deadTime = 1f; });
		Assert.Equal(0f, m.light.intensity);
		EngineLoop.Tick(25);
		Assert.True(m.light.intensity >= 1f);
		EngineLoop.Tick(50);
		Assert.True(m.light.intensity >= 1f);
		EngineLoop.Tick(20);
		Assert.True(m.light.intensity < 1f);
		EngineLoop.Tick(40);
		Assert.True(m == null);
	}

	[Fact]
	public void SpawnEffectRisesFallsWaitsAndGoes()
	{
		float peak = 0f;
		// The light must peak at lightMaxValue and return to 0 within 100 ticks. The object
		// survives that point and is gone 20 ticks later.
		SpawnEffect s = Make<SpawnEffect>(x => { x.effectLight = x.gameObject.AddComponent<Light>(); x.effectLight.intensity = 0f; x.lightMaxValue = 1f; });
		for (int i = 0; i < 100; i++)
		{
			EngineLoop.Tick();
			peak = Math.Max(peak, s.effectLight.intensity);
		}
		Assert.True(peak >= 1f && s.effectLight.intensity <= 0f);
		Assert.False(s == null);
		EngineLoop.Tick(20);
		Assert.True(s == null);
	}

	[Fact]
	public void ExplodeSecondaryFadesItsLight()
	{
		// The first tick drops intensity from 8 to 5. It reaches about 2 after 30 more ticks and
		// exactly 0 after 60.
		ExplodeSecondary e = Make<ExplodeSecondary>(x => { x.theLight = x.gameObject.AddComponent<Light>(); x.theLight.intensity = 8f; });
		EngineLoop.Tick();
		Assert.Equal(5f, e.theLight.intensity);
		EngineLoop.Tick(30);
		Assert.InRange(e.theLight.intensity, 1.95f, 2.05f);
		EngineLoop.Tick(30);
		Assert.Equal(0f, e.theLight.intensity);
	}

	[Fact]
	public void VortexTurnsAndGoesAfterFourSeconds()
	{
		// 60 ticks turn the vortex about 100 degrees. It still exists after 239 ticks in total and
		// is gone after 241.
		FighterVortex v = Make<FighterVortex>(x => x._transform = x.transform);
		EngineLoop.Tick(60);
		Assert.InRange(v.transform.eulerAngles.y, 99f, 101f);
		EngineLoop.Tick(179);
		Assert.False(v == null);
		EngineLoop.Tick(2);
		Assert.True(v == null);
	}

	[Fact]
	public void LoadingIconTurnsEachFixedStep()
	{
		// Three fixed steps leave the icon at 330 degrees, i.e. -30, which is 10 degrees per step
		// in the negative direction.
		MapLoadingIcon icon = Make<MapLoadingIcon>(x => x._transform = x.transform);
		EngineLoop.Tick(3);
		Assert.InRange(icon.transform.eulerAngles.y, 329.9f, 330.1f);
	}

	[Fact]
	public void LeavesSetRateAndPlayOrStop()
	{
		LeavesController leaves = Make<LeavesController>(x => x.particles = new[] { Child<ParticleSystem>(x), Child<ParticleSystem>(x) });
		// SetState applies the rate to every particle system and plays or stops all of them
		// according to the flag.
		leaves.SetState(5f, true);
		Assert.All(leaves.particles, p => Assert.True(p.isPlaying && p.emissionRate == 5f));
		leaves.SetState(2f, false);
		Assert.All(leaves.particles, p => Assert.True(!p.isPlaying && p.emissionRate == 2f));
	}

	[Fact]
	public void SwitchMaterialPicksOneOfTwo()
	{
		Material off = new Material(Shader.Find("Diffuse")), on = new Material(Shader.Find("Diffuse"));
		// Switch(true) picks the second material and Switch(false) the first.
		SwitchMaterialEffect s = Make<SwitchMaterialEffect>(x => { x._renderer = x.gameObject.AddComponent<MeshRenderer>(); x._materials = new[] { off, on }; });
		s.Switch(true);
		Assert.Same(on, s._renderer.sharedMaterial);
		s.Switch(false);
		Assert.Same(off, s._renderer.sharedMaterial);
	}

	[Fact]
	public void EndFrameAnimationPlaysCapturesAndShakes()
	{
		// The tiny screen size makes the captured image's dimensions predictable.
		Screen.width = 8;
		Screen.height = 4;
		EndFrameAnimation e = Make<EndFrameAnimation>(x => { x.character = x.gameObject.AddComponent<Animation>(); x.cam = Child<Transform>(x, "Cam"); });
		// P starts the character animation. C writes Doit.png, which is deleted first so the read
		// below can only see a fresh capture.
		Input.PressKey(KeyCode.P);
		EngineLoop.Tick();
		Assert.True(e.character.isPlaying);
		File.Delete("Doit.png");
		Input.PressKey(KeyCode.C);
		EngineLoop.Tick();
		byte[] png = File.ReadAllBytes("Doit.png");
		// In a PNG header, bytes 19 and 23 are the low bytes of the big-endian width and height.
		// The capture must therefore be 32 by 16, four times the 8 by 4 screen.
		Assert.Equal(32, png[19]);
		Assert.Equal(16, png[23]);
		// The shake moves the camera child off zero within 10 ticks and settles it back at zero
		// within 60 more.
		e.CamShake();
		EngineLoop.Tick(10);
		Assert.NotEqual(Vector3.zero, e.cam.localPosition);
		EngineLoop.Tick(60);
		Assert.Equal(Vector3.zero, e.cam.localPosition);
	}

	[Fact]
	public void ObscuredDoubleExampleLogsAndKeepsFieldsApart()
	{
		ObscuredDoubleTest t = Make<ObscuredDoubleTest>();
		// The example logs its progress line on the first tick.
		string log = Output(() => EngineLoop.Tick());
		Assert.Contains("Level progress: 58.323145677%, until finish: 41.676854323%", log);
		Assert.Equal(0.0, (double)t.obscuredPreciseHealthBar);
		t.obscuredPreciseHealthBar = 99.9999999;
		// The stored encrypted form must differ from the plain bit pattern of the value.
		Assert.NotEqual(BitConverter.DoubleToInt64Bits(99.9999999), t.obscuredPreciseHealthBar.GetEncrypted());
		// UseRegular sets the obscured field to 11 and the regular field to a non-zero value.
		// UseObscured then puts 11 in the regular field, changes the obscured one and clears
		// useRegular.
		t.UseRegular();
		Assert.Equal(11.0, (double)t.obscuredPreciseHealthBar);
		Assert.NotEqual(0.0, t.preciseHealthBar);
		t.UseObscured();
		Assert.Equal(11.0, t.preciseHealthBar);
		Assert.NotEqual(11.0, (double)t.obscuredPreciseHealthBar);
		Assert.False(t.useRegular);
	}

	[Fact]
	public void SingletonFindsTheSceneInstanceOrLogs()
	{
		Thing none = null;
		// With no instance in the scene, Instance logs this message and returns null. Once one
		// exists, Instance returns that same object.
		Assert.Contains("An instance of Thing is needed in the scene", Output(() => none = Thing.Instance));
		Assert.Null(none);
		Thing thing = Make<Thing>();
		Assert.Same(thing, Thing.Instance);
	}

	[Fact]
	public void DamageEffectSetsColoursOnceThenShrinks()
	{
		UICharacterDamageEffect d = Make<UICharacterDamageEffect>(x =>
		{
			x.root = new GameObject("root");
			x.root.SetActive(false);
			x.background = Child<UISprite>(x);
			x.outline = Child<UISprite>(x);
			x.timer = Child<UILabel>(x);
			x.colorsBack = new[] { Color.black, Color.red };
			x.colorsOutline = new[] { Color.white, Color.cyan };
		});
		// 5.4 seconds shows as "5". Fraction 1 gives outline height 42, and the first call uses
		// colour index 1 and shows the root. Later calls keep those colours and scale the height,
		// 0.5 giving 21, while fraction 0 leaves it unchanged.
		d.UpdateEffect(1, 5.4f, 1f);
		Assert.Equal(("5", 42, Color.red, Color.cyan, true), (d.timer.text, d.outline.height, d.background.color, d.outline.color, d.root.activeSelf));
		d.UpdateEffect(0, 3f, 0.5f);
		Assert.Equal((21, Color.red), (d.outline.height, d.background.color));
		d.UpdateEffect(0, 2f, 0f);
		Assert.Equal(21, d.outline.height);
		// After TurnOff the next call shows the effect again, takes its colours from the new index
		// and resets the height to 42.
		d.TurnOff();
		Assert.False(d.root.activeSelf);
		d.UpdateEffect(0, 1f, 0.2f);
		Assert.Equal((42, Color.black, true), (d.outline.height, d.background.color, d.root.activeSelf));
	}

	[Fact]
	public void EditorErrorFadesInItsLastSecond()
	{
		UIEditorError e = Make<UIEditorError>(x => x.error = Child<UILabel>(x));
		// A 2-second error stays fully opaque for the first 60 reductions. It is half faded after
		// 30 more and fully transparent after 31 more, with the text kept.
		e.SetError("CANNOT RAISE TILE FURTHER", 2f);
		for (int i = 0; i < 60; i++) e.ReduceTimer();
		Assert.Equal(1f, e.error.color.a);
		for (int i = 0; i < 30; i++) e.ReduceTimer();
		Assert.InRange(e.error.color.a, 0.49f, 0.51f);
		for (int i = 0; i < 31; i++) e.ReduceTimer();
		Assert.Equal(0f, e.error.color.a);
		Assert.Equal("CANNOT RAISE TILE FURTHER", e.error.text);
	}

	[Fact]
	public void HelpInfoLaysOutKeyIconAndText()
	{
		UIHelpInfoKeyboard h = Make<UIHelpInfoKeyboard>(x =>
		{
			Transform group = Child<Transform>(x, "group");
			x.keyModifier = Child<UILabel>(group);
			x.keyModifierBack = Child<UISprite>(group);
			x.mouse = Child<UISprite>(x);
			x.use = Child<UILabel>(x);
		});
		// A mouse icon adds " +" to the modifier text. The back width follows the text: 80 for
		// "Shift +" and 70 for "Ctrl +". Icon sizes depend on the sprite: 50x60 for arrows_LR,
		// 60x50 for arrows_UD and 50x40 for mouse_left.
		h.SetInfo("Shift", "arrows_LR", "Move");
		Assert.Equal(("Shift +", 80, "arrows_LR", 50, 60), (h.keyModifier.text, h.keyModifierBack.width, h.mouse.spriteName, h.mouse.width, h.mouse.height));
		Assert.Equal(new Vector3(26, -3, 0), h.use.transform.localPosition);
		h.SetInfo("Ctrl", "arrows_UD", "Look");
		Assert.Equal(("Ctrl +", 70, 60, 50), (h.keyModifier.text, h.keyModifierBack.width, h.mouse.width, h.mouse.height));
		h.SetInfo("Alt", "mouse_left", "Pick");
		Assert.Equal((50, 40), (h.mouse.width, h.mouse.height));
		// With no icon the plus sign is dropped, the icon is hidden and the use label moves back
		// to x 0. An empty modifier hides its whole group.
		h.SetInfo("Tab", "", "Menu");
		Assert.Equal("Tab", h.keyModifier.text);
		Assert.False(h.mouse.gameObject.activeSelf);
		Assert.Equal(new Vector3(0, -3, 0), h.use.transform.localPosition);
		h.SetInfo("", "", "Jump");
		Assert.False(h.keyModifier.transform.parent.gameObject.activeSelf);
		Assert.Equal("Jump", h.use.text);
	}

	[Fact]
	public void InventoryAttributeShowsValueAndComparison()
	{
		UIInventoryAttribute a = Make<UIInventoryAttribute>(x =>
		{
			x.attributeText = Child<UILabel>(x);
			x.root = Child<Transform>(x, "root").gameObject;
			x.minus = Child<Transform>(x, "minus").gameObject;
			x.plus = Child<Transform>(x, "plus").gameObject;
			x.back = Child<UISprite>(x);
			x.back.color = Color.clear;
		});
		// Populate puts the offset on y, shows the value with a sign and shows plus for a positive
		// comparison. PopulateX puts the offset on x instead.
		a.Populate(3, 20, 1, false);
		Assert.Equal((new Vector3(0, 20, 0), "+3", true, true, false), (a.root.transform.localPosition, a.attributeText.text, a.root.activeSelf, a.plus.activeSelf, a.minus.activeSelf));
		Assert.Equal(Color.white, a.back.color);
		a.PopulateX(-2, 7, -1, false);
		Assert.Equal((new Vector3(7, 0, 0), "+-2", false, true), (a.root.transform.localPosition, a.attributeText.text, a.plus.activeSelf, a.minus.activeSelf));
		// A zero value clears the text and hides the root. Compare(2) hides both comparison
		// arrows.
		a.Populate(0, 5);
		Assert.Equal(("", false, true), (a.attributeText.text, a.root.activeSelf, a.minus.activeSelf));
		a.Compare(2);
		Assert.False(a.minus.activeSelf || a.plus.activeSelf);
	}

	[Fact]
	public void SelectorStepsWithItsButtonsAndLaysOutInRange()
	{
		UISelectorButton left = null, right = null;
		UISelector s = Make<UISelector>(x =>
		{
			x.listDescriptions = new[] { "Easy", "Normal", "Hard" };
			x._highlight = Child<Transform>(x); x._strip = Child<Transform>(x); x._title = Child<Transform>(x);
			x._labelTitle = Child<UILabel>(x); x._labelDescription = Child<UILabel>(x);
			left = Child<UISelectorButton>(x, "Left"); right = Child<UISelectorButton>(x, "Right");
			left._selector = right._selector = x;
			x._buttonLeft = left.transform;
			x._buttonRight = right.transform;
		});
		Assert.Equal("Easy", s._labelDescription.text);
		// Each click moves one entry. The button at an end is disabled, and clicks past the end
		// leave the choice unchanged.
		right.SendMessage("OnClick");
		Assert.Equal(("Normal", true, true), (s._labelDescription.text, left.isEnabled, right.isEnabled));
		right.SendMessage("OnClick");
		Assert.Equal(("Hard", false), (s._labelDescription.text, right.isEnabled));
		right.SendMessage("OnClick");
		left.SendMessage("OnClick");
		left.SendMessage("OnClick");
		Assert.Equal(("Easy", false), (s._labelDescription.text, left.isEnabled));
		EngineLoop.Tick();
		// The layout is applied on a tick. The default width gives a 500-wide highlight with the
		// buttons at plus and minus 243. A width of 900 keeps that layout, while 600 is applied to
		// the highlight, strip and title.
		Assert.Equal((new Vector3(500, 60, 1), new Vector3(-243, 0, 0), new Vector3(243, 0, 0)), (s._highlight.localScale, left.transform.localPosition, right.transform.localPosition));
		s.controlWidth = 900;
		EngineLoop.Tick();
		Assert.Equal(new Vector3(500, 60, 1), s._highlight.localScale);
		s.controlWidth = 600;
		EngineLoop.Tick();
		Assert.Equal((new Vector3(600, 60, 1), new Vector3(420, 50, 1), new Vector3(-60, 0, 0)), (s._highlight.localScale, s._strip.localScale, s._title.localPosition));
	}

	[Fact]
	public void ControllerInfoFadesInAndClosesOnItsTimer()
	{
		UIControllerInfo info = Make<UIControllerInfo>(x =>
		{
			x.messagePanel = Child<UIPanel>(x);
			x.messagePanel.alpha = 0f;
			x.messagePanel.gameObject.SetActive(false);
			x.messageBack = Child<UISprite>(x);
			x.messageLabel = Child<UILabel>(x);
			x.flashLow = Color.black;
			x.flashHigh = Color.white;
		});
		// The controller registers itself as inst as soon as it is created.
		Assert.Same(info, UIControllerInfo.inst);
		// ShowMessage activates the panel, and it is fully faded in after 40 ticks. A second
		// message replaces the text and restarts the timer, so the panel is still open 40 ticks
		// later and closes within 30 more.
		info.ShowMessage("A", 1f);
		Assert.True(info.messagePanel.gameObject.activeSelf);
		EngineLoop.Tick(40);
		Assert.Equal(1f, info.messagePanel.alpha);
		info.ShowMessage("B", 1f);
		EngineLoop.Tick(40);
		Assert.Equal("B", info.messageLabel.text);
		Assert.True(info.messagePanel.gameObject.activeSelf);
		EngineLoop.Tick(30);
		Assert.False(info.messagePanel.gameObject.activeSelf);
		EngineLoop.Tick(15);
		// FlashMessage sets the label colour by ping-ponging between the two flash colours at
		// twice the game time.
		info.FlashMessage();
		Assert.Equal(Color.Lerp(Color.white, Color.black, Mathf.PingPong(Time.time * 2, 1)), info.messageLabel.color);
	}
}
