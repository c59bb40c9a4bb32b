/*
 * Plays a scripted session against the game's own components and prints what they report. After
 * Scene.Load builds the managers and prefabs, the code lays out and sculpts tiles, places markers,
 * switches to Test mode and walks a player toward the spawned enemy, replays the recorded
 * playthrough, runs the dragon fight from LoadDragon, and ends on the world map from LoadMap with
 * its requests sent through a local LevelsServer. Stages share state through the managers' static
 * inst fields and the tile array taken from MeshBuilder. EngineLoop.Tick runs frames between steps
 * before any result is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

/// <summary>
/// The start: loads the scene and plays a short session through the game's own calls, ticking
/// frames as Unity would, and prints what the game did.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene scene = Scene.Load();
		// One frame runs before the static ThemeManager.inst is read, so the freshly activated
		// managers have had a frame.
		EngineLoop.Tick();
		Theme theme = ThemeManager.inst.currentTheme;

		Console.WriteLine("== Level editor: lay out a 4 x 4 field, water, lava, steps and a bridge");
		// Sixteen Normal tiles at x 0 to 3 and z 0 to 3. AddTile takes x, then z, then an optional
		// height y.
		for (int x = 0; x < 4; x++)
			for (int z = 0; z < 4; z++)
				scene.AddTile(TileType.Normal, x, z);
		scene.AddTile(TileType.Water, 4, 1);
		scene.AddTile(TileType.Lava, 4, 2);
		scene.AddTile(TileType.Steps, 5, 0);
		// The bridge is raised to y 1.8 over the field's corner at x 0, z 3.
		scene.AddTile(TileType.Bridge, 0, 3, 1.8f);
		EngineLoop.Tick(2);

		Console.WriteLine("== Paint, raise and lower");
		// A snapshot of MeshBuilder._tiles. If that list keeps the order in which tiles were
		// added, index = 4x + z for the field, so tiles[5] is at x 1, z 1 and tiles[10] at x 2, z
		// 2.
		Tile[] tiles = MeshBuilder.inst._tiles.ToArray();
		// Against the order of theme.meshMaterials in Scene.Build, 3 is Dirt, 5 Stone, 2 Grass Dry
		// and 6 Cobbles.
		tiles[5].PaintTile(3, 0);
		tiles[6].PaintTile(5, 0);
		tiles[9].PaintTile(2, 0);
		tiles[10].PaintTile(6, 0);
		tiles[5].GrowHeight(1f);
		// Tile 6 is lifted, grown and lowered in turn, so its printed height comes from all three
		// calls together.
		tiles[6].Lift();
		tiles[6].GrowHeight(5f);
		tiles[6].Lower();
		tiles[15].GrowHeight(2.5f);
		tiles[3].Lift();
		// Every tile rescans only after all paints and heights are set. Only then are the Grass
		// seams found and the mesh rebuilt.
		foreach (Tile t in MeshBuilder.inst._tiles)
			t.ScanWaterNeighbours();
		MeshBuilder.inst.FindSeams(MaterialCategories.Grass);
		MeshBuilder.inst.BuildMesh();
		EngineLoop.Tick(2);

		foreach (Tile t in MeshBuilder.inst._tiles)
			Console.WriteLine("{0,-16} bottom {1:0.00} top {2:0.00} paint {3,-10} neighbours {4}", t.name, t._centerBottom.y, t._centerTop.y,
				t._meshID < theme.meshMaterials.Count ? theme.meshMaterials[t._meshID].name : t._Type.ToString(), t._neighbours.Count(n => n != null));
		foreach (MeshFilter f in MeshBuilder.inst._meshFilter)
			Console.WriteLine("mesh {0,-24} vertices {1,4} triangles {2,4}", f.name, f.mesh.vertexCount, f.mesh.triangles.Length / 3);
		foreach (UIEditorError e in scene.errors.errors)
			Console.WriteLine("error panel: {0}", e.error.text);
		Console.WriteLine("stats: tiles {0}, enemy cost/points {1}", scene.stats.tilesLabel.text, scene.stats.ratioLabel.text);

		Console.WriteLine("== Paint toolbar");
		// Only tabs and samples whose objects are active are listed.
		scene.paint.PopulateInitial();
		scene.paint.PopulateSamples();
		foreach (UIToolbarTab tab in scene.paint.tabsList.Where(t => t.gameObject.activeSelf))
			Console.WriteLine("tab {0}{1}", tab.tabName, tab == scene.paint.cachedTabItem ? " (open)" : "");
		foreach (UITextureSample sample in scene.paint.samples.Where(s => s.gameObject.activeSelf))
			Console.WriteLine("sample {0}{1}", sample.description, sample.keys == scene.paint.container.currentControl ? " (focus)" : "");

		// The message calls 240 frames 4 s, that is, 60 frames a second.
		EngineLoop.Tick(240);
		Console.WriteLine("error panel lines after 4 s: {0}", scene.errors.errors.Count);

		Console.WriteLine("== Markers: the spawn, an enemy, a trap; then Test and back");
		// These names match the prefabs Scene registers as "Markers/" + name: PlayerSpawn,
		// GoblinMarker (EnemyMarkerPrefab appends Marker to Goblin) and Spikes.
		MarkerManager.inst.AddMarker("PlayerSpawn", tiles[0], false);
		EnemyMarker goblin = (EnemyMarker)MarkerManager.inst.AddMarker("GoblinMarker", tiles[10], false);
		MarkerManager.inst.AddMarker("Spikes", tiles[12], false);
		EngineLoop.Tick();
		Console.WriteLine("spawn on {0}; enemy markers {1}, cost {2}; goblin id {3}", LevelManager.inst.markerPlayerSpawn.name,
			EnemyManager.inst.enemyMarkers.Count, EnemyMarker.enemyCost, goblin.id);
		LevelManager.inst.SetEditMode(EditModes.Test);
		EngineLoop.Tick(5);
		// Single throws unless exactly one EnemyController is found after the five Test frames.
		EnemyController enemy = UnityEngine.Object.FindObjectsOfType<EnemyController>().Single();
		Console.WriteLine("spawned {0} at {1} from marker {2}, level offset {3}", enemy.name, enemy.transform.position, enemy.parentMarker.name, enemy.levelOffset);
		Console.WriteLine("goblin marker visual shown: {0}", goblin.visual.activeSelf);

		Console.WriteLine("== A player walks in from the spawn");
		// Instantiate returns an Object, so the copy is cast back. It starts on the spawn tile's
		// top centre.
		CharController player = (CharController)UnityEngine.Object.Instantiate(scene.playerPrefab, tiles[0]._centerTop, Quaternion.identity);
		EnemyStates seen = enemy.CurrentAIState;
		// Unity's overloaded equality reports a destroyed enemy as null. The loop therefore ends
		// once the enemy is removed, or after 600 frames.
		for (int frame = 0; frame < 600 && enemy != null; frame++)
		{
			// The player moves right at 1.5 units per second of game time until x reaches 2, then
			// stands.
			if (player.transform.position.x < 2f)
				player.transform.position += Vector3.right * (Time.deltaTime * 1.5f);
			EngineLoop.Tick();
			// Only changes of AI state are printed, so each line marks one transition.
			if (enemy.CurrentAIState != seen)
			{
				seen = enemy.CurrentAIState;
				Console.WriteLine("{0:0.00} s: enemy {1}, {2:0.0} from the player, player health {3}, on {4}", Time.time, seen, enemy.rangeFromTarget, player.health, player.currentTile.name);
			}
			// At frame 400 the enemy takes 100 damage credited to the player. The remaining frames
			// let its removal show.
			if (frame == 400)
			{
				Console.WriteLine("{0:0.00} s: player health {1}; the player's sword strikes", Time.time, player.health);
				enemy.DamageUnit(100f, player);
			}
		}
		Console.WriteLine("enemy body removed: {0}", enemy == null);
		LevelManager.inst.SetEditMode(EditModes.Craft);
		EngineLoop.Tick();
		Console.WriteLine("back to craft: enemies {0}, goblin marker visual shown: {1}", UnityEngine.Object.FindObjectsOfType<EnemyController>().Length, goblin.visual.activeSelf);

		Console.WriteLine("== The recorded test play, shown on the level");
		RPG.Playthrough recorded = AnalyticsManager.analytics.GetNewestPlaythrough(AdventureManager.inst.currentAdventure.id);
		foreach (RPG.Playbit bit in recorded.bits)
			Console.WriteLine("step: player {0} {1,-8} on tile {2,2} at {3:0.0} s", bit.p, (Key)bit.k, bit.tid, bit.t / 10f);
		AnalyticsManager.inst.ShowAnalyticsForLevel();
		foreach (AnalyticsPopup popup in UnityEngine.Object.FindObjectsOfType<AnalyticsPopup>())
			Console.WriteLine("popup \"{0}\" at {1}", popup.label.text, popup.transform.position);
		// Steps the shown playthrough one bit on, then prints where the indicator moved.
		AnalyticsManager.inst.AdjustPlaythrough(TileNavigation.Right);
		Console.WriteLine("indicator on the second step: {0}", LevelManager.inst.indicator.position);
		AnalyticsManager.inst.CloseView();
	
		Console.WriteLine("== The dragon encounter");
		// The ticket is set before the dragon scene loads. The HUD line prints how many remain.
		GM.s.dragonTickets = 1;
		scene = Scene.LoadDragon();
		DragonController dragon = scene.dragon;
		CharController hero = (CharController)UnityEngine.Object.Instantiate(scene.playerPrefab, new Vector3(0f, 0f, -10f), Quaternion.identity);
		dragon.BeginDragonEncounter();
		BoxCollider sword = hero.GetComponentInChildren<BoxCollider>();
		// These state names are matched each frame as "Base Layer." + name. A state outside the
		// list prints as "?".
		string[] states = { "Idle", "Back Idle", "Fly", "Breathe Fireball", "Breathe Fire Long", "Breathe Fire", "Breathe Fire Pan",
			"Turn90 Left", "Turn90 Right", "Tail Swipe Left", "Tail Swipe Right", "Tail Slam" };
		string shown = "";
		for (int frame = 0; frame < 1200; frame++)
		{
			// The dragon stands at the origin turned 180 degrees, so the hero at z -10 starts in
			// front of it. At frame 600 the hero jumps to (1, 0, 6), behind it, about 6.3 from the
			// dragon's centre and inside its 12-unit sense sphere.
			if (frame == 600) hero.transform.position = new Vector3(1f, 0f, 6f);
			// The sword is enabled on one frame in every 120 (frames 60, 180, 300 and so on) and
			// is placed on the dragon, so each window is a single strike.
			sword.enabled = frame % 120 == 60;
			sword.transform.position = dragon.transform.position;
			EngineLoop.Tick();
			string now = states.FirstOrDefault(n => dragon._animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer." + n)) ?? "?";
			if (now != shown)
			{
				shown = now;
				Console.WriteLine("{0,5:0.00} s: dragon {1,-14} {2,-17} player health {3,4:0}", Time.time, dragon.state, now, hero.health);
			}
		}
		Console.WriteLine("HUD: damage dealt {0}, time survived {1}; dragon health {2}; tickets left {3}",
			scene.dragonDisplay.damageLabel.text, scene.dragonDisplay.timeLabel.text, dragon.Health, GM.s.dragonTickets);
	
		Console.WriteLine("== The world map, with a rating sent to the game's server");
		// The using block disposes the server when the map stage ends.
		using (LevelsServer server = LevelsServer.Start())
		{
			// HTTP_PROXY is pointed at the local server for the requests this stage makes.
			Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
			// A fresh folder for each run, deleted at the end, so files saved by one run never
			// feed the next.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-example-" + Guid.NewGuid().ToString("N"));
			Adventure lava = new Adventure { id = "lava", name = "Lava Pit", creator = "Ann", creatorid = "C1", complete = 1, diff = 2, reported = -1 };
			server.mapImages["lava"] = new Texture2D(16, 16).EncodeToPNG();
			List<MapEntry> entries = new List<MapEntry>();
			for (int x = 0; x < 4; x++)
				for (int y = 0; y < 3; y++)
					entries.Add(new MapEntry { px = x, py = y, t = x == 1 && y == 1 ? 0 : x == 3 && y == 1 ? 2 : 1, a = x == 2 && y == 1 ? "lava" : "" });
			WriteJson(string.Format("{0}_MapAdventures.json", GM.identifier), new List<Adventure> { lava });
			WriteJson(string.Format("{0}_Ratings.json", GM.identifier), new List<AdventureRatings> { new AdventureRatings { id = "lava" } });
			StringBuilder progress = new StringBuilder();
			new JsonWriter(progress).Write(entries);
			// Unlike the two JSON files, the progress is compressed and written through FileIO.
			FileIO.SaveData(string.Format("{0}_Progress.bytes", GM.identifier), ZipHelper.CompressString(progress.ToString()));

			scene = Scene.LoadMap();
			EngineLoop.Tick(3);
			foreach (MapMarker m in scene.map.GetComponentsInChildren<MapMarker>(true))
				Console.WriteLine("map tile {0} {1,-6} {2}", m.name, m.entry.t == 0 ? "home" : m.entry.t == 2 ? "water" : m.entry.a.Length > 0 ? "quest" : "button",
					m.entry.a.Length > 0 ? string.Format("\"{0}\" by {1}, completed {2}", m.nameLabel.text, m.creatorLabel.text, m.adventureComplete) : "");
			Adventure rated = AdventureManager.inst.adventuresMap[0];
			rated.SetLevelRating(1);
			AdventureRatings rating = AdventureManager.inst.ratings[0];
			// Waits up to 1000 frames, 5 ms apart, until the like is counted and m_lava.png has
			// been saved.
			for (int i = 0; i < 1000 && (rating.likes == 0 || !File.Exists(Path.Combine(Application.persistentDataPath, "m_lava.png"))); i++)
			{
				EngineLoop.Tick();
				Thread.Sleep(5);
			}
			Console.WriteLine("rating sent: likes {0}, dislikes {1}; the map image came from the server: {2}", rating.likes, rating.dislikes,
				scene.map.GetAdventureMapImage("lava").width == 16);
			Directory.Delete(Application.persistentDataPath, true);
		}
	}

	/// <summary>
	/// Serializes with JsonFx's JsonWriter and writes under Application.persistentDataPath, so that
	/// path must be set first, as Main does.
	/// </summary>
	static void WriteJson(string file, object value)
	{
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(value);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, file), sb.ToString());
	}
}
