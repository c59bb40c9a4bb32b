/*
 * Checks how play sessions are recorded as keyed steps and how the level editor shows them again.
 * The constructor gives every test a four-tile row with the player spawn on its first tile. Tests
 * either build Playthrough objects by hand or move a spawned player across the row in test mode.
 * The assertions cover the stored bits, the JSON, saving, and the lines and popups from
 * ShowAnalyticsForLevel. They also check the indicator that AdjustPlaythrough steps along the
 * recording. The manager's private path array is read by reflection so the drawn lines can be
 * inspected.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using RPG;
using UnityEngine;
using Vectrosity;
using Xunit;

public class AnalyticsTests : EngineTest
{
	readonly Scene scene;
	readonly Tile[] row;

	/// <summary>
	/// Field(scene, 4, 1) returns a 4-by-1 grid, and row copies it in x order so row[i] is the tile
	/// at x = i. The final Tick lets the loaded scene finish its start-up before any test body
	/// runs.
	/// </summary>
	public AnalyticsTests()
	{
		scene = Scene.Load();
		Tile[,] field = Field(scene, 4, 1);
		row = new[] { field[0, 0], field[1, 0], field[2, 0], field[3, 0] };
		scene.markers.AddMarker("PlayerSpawn", row[0]);
		EngineLoop.Tick();
	}

	static AnalyticsManager Manager { get { return AnalyticsManager.inst; } }

	/// <summary>
	/// Reads the non-public instance field "path" by name, so renaming that field fails only at run
	/// time, with a null FieldInfo.
	/// </summary>
	static VectorLine[] Lines() { return (VectorLine[])typeof(AnalyticsManager).GetField("path", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager); }

	static AnalyticsPopup[] Popups() { return Object.FindObjectsOfType<AnalyticsPopup>(); }

	[Fact]
	public void StepsAreRecordedWithTheirTileAndTime()
	{
		// The 29 earlier ticks do not show up in any bit's t, because time is counted from the
		// Playthrough's own creation; the 12 ticks below give t = 2 to the later bits.
		EngineLoop.Tick(29);
		Playthrough p = new Playthrough();
		Assert.Equal((AdventureManager.inst.currentAdventure.id, GM.theCharacter.index), (p.aid, p.pid));
		p.AddKey(0, Key.Start);
		EngineLoop.Tick(12);
		p.AddKey(0, Key.Location, row[1]);
		// The second identical Location key for row[1] adds no bit.
		p.AddKey(0, Key.Location, row[1]);
		p.AddKey(1, Key.Location, row[2]);
		p.AddKey(1, Key.Start, row[2]);
		// Three bits survive. The Start without a tile is stored with tid -1, and player 1 keeps a
		// single bit: its Start on row[2], key 0.
		Assert.Equal(new[] { (0, 0, -1, 0), (0, 1, 1, 2), (1, 0, 2, 2) }, p.bits.Select(b => (b.p, b.k, b.tid, b.t)));
		Assert.Equal((2, 1), (p.GetNumberSteps(), p.GetNumberSteps(1)));
		string json = p.GetJSON();
		Assert.DoesNotContain("\n", json);
		Assert.DoesNotContain("\": ", json);
		// The JSON is compact, with fields written in the order p, t, k, tid; stime and popup stay
		// out of it.
		Assert.Contains("\"bits\":[{\"p\":0,\"t\":0,\"k\":0,\"tid\":-1}", json);
		Assert.DoesNotContain("stime", json);
		Assert.DoesNotContain("popup", json);
		p.Save();
		Assert.Contains(p, AnalyticsManager.analytics.playthroughs);
		// A fresh Analytics instance returns the same JSON, so Save writes somewhere beyond the
		// in-memory list.
		Assert.Equal(json, new Analytics().GetNewestPlaythrough(p.aid).GetJSON());
	}

	[Fact]
	public void ATestPlayIsRecordedFromTheSpawnAndSavedOnReturn()
	{
		LevelManager.inst.SetEditMode(EditModes.Test);
		CharController player = (CharController)Object.Instantiate(scene.playerPrefab, row[0]._centerTop, Quaternion.identity);
		for (int x = 0; x < 4; x++)
		{
			player.transform.position = row[x]._centerTop;
			EngineLoop.Tick(5);
		}
		LevelManager.inst.SetEditMode(EditModes.Craft);
		string id = AdventureManager.inst.currentAdventure.id;
		// Checks both the live store and a newly constructed one, so leaving test mode both
		// records and saves the session.
		foreach (Analytics store in new[] { AnalyticsManager.analytics, new Analytics() })
		{
			Playthrough newest = store.GetNewestPlaythrough(id);
			// Standing on the spawn gives one Start bit on tile 0; each later tile adds one
			// Location bit.
			Assert.Equal(new[] { (0, 0), (1, 1), (1, 2), (1, 3) }, newest.bits.Select(b => (b.k, b.tid)));
		}
	}

	[Fact]
	public void EachNewTestPlayIsShownAndOneThatStaysOnTheSpawnHasNoLine()
	{
		Vector3 lift = new Vector3(0f, 0.25f, 0f);
		// Each pass is a new test play, and only the newest one is drawn. A walk of n tiles gives
		// n - 1 popups and a line made of consecutive point pairs. For example, 3 tiles give
		// points nav0, nav1, nav1, nav2. A single tile gives no line at all.
		foreach (int steps in new[] { 2, 4, 3, 1 })
		{
			LevelManager.inst.SetEditMode(EditModes.Test);
			CharController player = (CharController)Object.Instantiate(scene.playerPrefab, row[0]._centerTop, Quaternion.identity);
			for (int x = 0; x < steps; x++)
			{
				player.transform.position = row[x]._centerTop;
				EngineLoop.Tick(5);
			}
			LevelManager.inst.SetEditMode(EditModes.Craft);
			Object.Destroy(player.gameObject);
			EngineLoop.Tick();
			Manager.ShowAnalyticsForLevel();
			Vector3[] nav = row.Take(steps).Select(t => t._navpoint.position + lift).ToArray();
			VectorLine line = Lines()[0];
			Assert.Equal(nav.Zip(nav.Skip(1), (a, b) => new[] { a, b }).SelectMany(v => v), line == null ? new Vector3[0] : line.points3);
			Assert.Equal((steps - 1, steps == 1), (Popups().Length, line == null));
			// The second call hides the view, so the next pass opens it fresh.
			Manager.ShowAnalyticsForLevel();
			EngineLoop.Tick();
		}
	}

	[Fact]
	public void ARecordingIsShownAsLinesAndPopupsAndSteppedThrough()
	{
		foreach (TileNavigation key in new[] { TileNavigation.None, TileNavigation.Left, TileNavigation.Right })
			Assert.Contains("Missing 0 0 0", Output(() => Manager.AdjustPlaythrough(key)));
		Playthrough p = new Playthrough();
		p.AddKey(0, Key.Start, row[0]);
		for (int x = 1; x < 4; x++) p.AddKey(0, Key.Location, row[x]);
		p.AddKey(1, Key.Start, row[0]);
		p.AddKey(1, Key.Location, row[1]);
		AnalyticsManager.analytics.AddPlaythrough(p, false);

		Manager.ShowAnalyticsForLevel();
		VectorLine[] lines = (VectorLine[])Lines().Clone();
		Vector3 lift = new Vector3(0f, 0.25f, 0f);
		Vector3[] nav = row.Select(t => t._navpoint.position + lift).ToArray();
		Assert.Equal(new[] { nav[0], nav[1], nav[1], nav[2], nav[2], nav[3] }, lines[0].points3);
		Assert.Equal(new[] { nav[0], nav[1] }, lines[1].points3);
		Assert.True(lines.All(l => l.isAutoDrawing));
		// There is one popup per Location bit, labelled with the player index plus one.
		Assert.Equal(new[] { "P1 Location", "P1 Location", "P1 Location", "P2 Location" }, Popups().Select(a => a.label.text));
		Assert.Equal(row[0]._navpoint.position, LevelManager.inst.indicator.position);

		Manager.AdjustPlaythrough(TileNavigation.Right);
		Assert.Equal(row[1]._navpoint.position, LevelManager.inst.indicator.position);
		Assert.True(Popups()[0].highlight.activeSelf);
		// Five further steps from row[1] stop on row[3], the last step, and only that step's popup
		// stays highlighted.
		for (int i = 0; i < 5; i++) Manager.AdjustPlaythrough(TileNavigation.Right);
		Assert.Equal(row[3]._navpoint.position, LevelManager.inst.indicator.position);
		Assert.Equal(new[] { false, false, true, false }, Popups().Select(a => a.highlight.activeSelf));
		// Up moves to the second player's recording, which starts back on row[0].
		Manager.AdjustPlaythrough(TileNavigation.Up);
		Assert.Equal(row[0]._navpoint.position, LevelManager.inst.indicator.position);
		Manager.AdjustPlaythrough(TileNavigation.Right);
		Manager.AdjustPlaythrough(TileNavigation.Right);
		Assert.Equal(row[1]._navpoint.position, LevelManager.inst.indicator.position);
		Manager.AdjustPlaythrough(TileNavigation.Down);
		Manager.AdjustPlaythrough(TileNavigation.Right);
		Assert.Equal(row[1]._navpoint.position, LevelManager.inst.indicator.position);

		Manager.ShowAnalyticsForLevel();
		EngineLoop.Tick();
		// A second ShowAnalyticsForLevel acts as a toggle: lines stop auto-drawing and popups are
		// gone after a tick, but the lines still exist.
		Assert.True(lines.All(l => !l.isAutoDrawing) && Popups().Length == 0);
		Manager.ShowAnalyticsForLevel();
		Manager.CloseView(false);
		EngineLoop.Tick();
		// CloseView(false) nulls every line and removes the popups, yet keeps the loaded
		// playthrough.
		Assert.True(Lines().All(l => l == null) && Popups().Length == 0);
		Assert.Same(p, Manager.playthrough);
		Playthrough newer = new Playthrough();
		newer.AddKey(0, Key.Start, row[0]);
		foreach (int x in new[] { 2, 3, 1, 2 }) newer.AddKey(0, Key.Location, row[x]);
		// Tile id 99 matches no tile, so in the expected line below the last segment runs from
		// nav1 to nav1.
		newer.bits[4].tid = 99;
		AnalyticsManager.analytics.AddPlaythrough(newer, false);
		Manager.ShowAnalyticsForLevel();
		// A single line means only the newest playthrough is drawn; p's two recordings are
		// ignored.
		Assert.Equal(new[] { nav[0], nav[2], nav[2], nav[3], nav[3], nav[1], nav[1], nav[1] }, Lines().Single().points3);
		Manager.ShowAnalyticsForLevel();
		EngineLoop.Tick();
		// CloseView with no argument also clears the loaded playthrough.
		Manager.CloseView();
		Assert.Null(Manager.playthrough);

		AdventureManager.inst.currentAdventure = new Adventure();
		Manager.ShowAnalyticsForLevel();
		Assert.Empty(Popups());
	}
}
