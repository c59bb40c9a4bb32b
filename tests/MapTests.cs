/*
 * Tests the world map and adventure records against a private temp folder used as
 * persistentDataPath, with the cloud folder beneath it and a local server for image and rating
 * requests. Progress is stored as compressed JSON of a MapEntry list in tester_Progress.bytes,
 * locally or in the cloud. Each test writes the files it needs, then Scene.LoadMap builds the map
 * over a few frames. Dispose resets the cloud flag, clears the proxy variable and deletes the
 * folder, so no files carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

public class MapTests : EngineTest, IDisposable
{
	/// <summary>
	/// A fresh folder per instance, and xUnit creates one instance per test.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "map-tests-" + Guid.NewGuid().ToString("N"));

	public MapTests()
	{
		// Set before any scene loads, since expected file names carry the identifier prefix
		// "tester_".
		Application.persistentDataPath = data;
		Steamworks.activeInstance.cloudFolder = Path.Combine(data, "cloud");
		Steamworks.isReady = false;
		GM.identifier = "tester";
	}

	public void Dispose()
	{
		Steamworks.isReady = false;
		Environment.SetEnvironmentVariable("HTTP_PROXY", null);
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	static string Json(object value)
	{
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(value);
		return sb.ToString();
	}

	static MapEntry Entry(int x, int y, int t, string a = "") { return new MapEntry { px = x, py = y, t = t, a = a }; }

	/// <summary>
	/// Writes entries in the compressed JSON form the first test checks the map saves.
	/// </summary>
	static void SaveProgress(IEnumerable<MapEntry> entries) { FileIO.SaveData("tester_Progress.bytes", ZipHelper.CompressString(Json(entries.ToList()))); }


	static MapMarker Marker(Transform root, string id) { return root.Find(id).GetComponent<MapMarker>(); }

	[Fact]
	public void ANewMapComesFromTheHeightmapIsSavedAndBuiltAroundHome()
	{
		// With no saved progress, the map comes from the heightmap as 20 entries with a single
		// home at (2,1), saved both locally and to the cloud.
		Steamworks.isReady = true;
		Scene scene = Scene.LoadMap();
		MapManager map = scene.map;
		EngineLoop.Tick(3);
		Assert.Equal(20, map._map.Count);
		MapEntry home = map._map.Single(e => e.t == 0);
		Assert.Equal((2, 1), (home.px, home.py));
		Assert.Contains("\"px\":2", ZipHelper.UncompressString(FileIO.LoadDataBytes("tester_Progress.bytes")));
		Assert.NotNull(Steamworks.activeInstance.LoadSteamCloudData("tester_Progress.bytes"));

		// Markers are named x_y. Home sits at the origin, bounds are centred on it and 32 wide,
		// and the map object stays inactive.
		MapMarker homeMarker = Marker(map._rootLand, "2_1");
		Assert.Same(map.homeIcon, homeMarker.picture.sharedMaterial.mainTexture);
		Assert.Equal((9, 0), (map._rootLand.childCount, map._rootWater.childCount));
		Assert.True(homeMarker.transform.position == Vector3.zero);
		Assert.True(map.mapBounds.center == Vector3.zero);
		Assert.Equal(32f, map.mapBounds.size.x, 3);
		Assert.False(map.gameObject.activeSelf);
	}

	[Fact]
	public void ASavedMapRebuildsItsAdventuresAndRevealsAroundCompletedOnes()
	{
		// A 5 by 3 grid with home at (1,1), adventure adv1 at (2,1) and a type-2 entry at (3,1).
		List<MapEntry> entries = new List<MapEntry>();
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 3; y++)
				entries.Add(Entry(x, y, 1));
		entries[Enumerable.Range(0, 15).First(i => entries[i].px == 1 && entries[i].py == 1)].t = 0;
		entries.Single(e => e.px == 2 && e.py == 1).a = "adv1";
		entries.Single(e => e.px == 3 && e.py == 1).t = 2;
		Steamworks.isReady = true;
		// The cloud holds the full grid while local storage holds a one-entry map; the log and the
		// 15 entries show the cloud copy was used.
		Steamworks.activeInstance.SaveSteamCloudData("tester_Progress.bytes", ZipHelper.CompressString(Json(entries)));
		SaveProgress(new[] { Entry(0, 0, 0) });
		// The adventure list, ratings and map image are written where the map reads them.
		Adventure adv = new Adventure { id = "adv1", name = "Lava Pit", creator = "Ann", creatorid = "C1", complete = 1, diff = 2, reported = 0 };
		File.WriteAllText(Path.Combine(data, "tester_MapAdventures.json"), Json(new List<Adventure> { adv }));
		File.WriteAllText(Path.Combine(data, "tester_Ratings.json"), Json(new List<AdventureRatings> { new AdventureRatings { id = "adv1", current_like = 1 } }));
		File.WriteAllBytes(Path.Combine(data, "m_adv1.png"), new Texture2D(6, 3).EncodeToPNG());

		Scene scene = Scene.LoadMap();
		MapManager map = scene.map;
		Assert.Contains("LOADED MAP PROGRESS FROM STEAM", Output(() => EngineLoop.Tick(3)));
		Assert.Equal(15, map._map.Count);
		MapMarker m = Marker(map._rootLand, "2_1");
		// The marker shows the adventure's name, creator, completion, difficulty and the like
		// rating, and its entry is Blocked.
		Assert.Equal(("Lava Pit", "Ann", true, 2, 1), (m.nameLabel.text, m.creatorLabel.text, m.adventureComplete, m.difficulty, m.rating));
		Assert.Equal((false, true, true), (m.reported, m.userMade, m.entry.Blocked()));
		Assert.Equal(6, m.picture.sharedMaterial.mainTexture.width);
		// Only 3_1 is built under the water root, while land markers exist for 3_2 and 0_0.
		Assert.Equal(new[] { "3_1" }, map._rootWater.Cast<Transform>().Select(t => t.name));
		Assert.NotNull(map._rootLand.Find("3_2"));
		Assert.NotNull(map._rootLand.Find("0_0"));
	}

	[Fact]
	public void BrokenDataOrAMapWithoutHomeIsMadeAnew()
	{
		// An empty list is reported broken and replaced with a generated map with one home.
		FileIO.SaveData("tester_Progress.bytes", ZipHelper.CompressString("[]"));
		Scene scene = Scene.LoadMap();
		Assert.Contains("Map Data broken!", Output(() => EngineLoop.Tick(3)));
		Assert.Single(scene.map._map, e => e.t == 0);

		// A list without a type-0 entry is rebuilt, with home again at 2_1.
		SaveProgress(new[] { Entry(0, 0, 1), Entry(1, 0, 1) });
		scene = Scene.LoadMap();
		Assert.Contains("No home found, rebuilding map!", Output(() => EngineLoop.Tick(4)));
		Assert.Single(scene.map._map, e => e.t == 0);
		Assert.Single(scene.map._rootLand.Cast<Transform>(), t => t.name == "2_1");

		FileIO.SaveData("tester_Progress.bytes", ZipHelper.CompressString("[]"));
		scene = Scene.LoadMap();
		// With the heightmap pixel at (2,1) recoloured, "Map generated!" is logged twice within
		// ten frames: two occurrences split the text into three parts.
		scene.map.mapHeightmap.SetPixel(2, 1, new Color(0.5f, 0.4f, 0.2f));
		Assert.Equal(3, Output(() => EngineLoop.Tick(10)).Split("Map generated!").Length);
	}

	[Fact]
	public void WaterMovesWithTheLandAndTheBoundsHoldEveryBuiltTile()
	{
		// A 6 by 4 grid with home at (4,2) and a type-2 entry at (5,2).
		List<MapEntry> entries = new List<MapEntry>();
		for (int x = 0; x < 6; x++)
			for (int y = 0; y < 4; y++)
				entries.Add(Entry(x, y, x == 5 && y == 2 ? 2 : x == 4 && y == 2 ? 0 : 1));
		SaveProgress(entries);
		MapManager map = Scene.LoadMap().map;
		EngineLoop.Tick(3);
		// The water marker one cell east of home lands at x 9; the bounds stay 32 by 6 by 32,
		// centred on home.
		Assert.Equal(new Vector3(9f, 0f, 0f), map._rootWater.Find("5_2").position);
		Assert.Equal((Vector3.zero, new Vector3(32f, 6f, 32f)), (map.mapBounds.center, map.mapBounds.size));
	}

	[Fact]
	public void HoverMovesToTheNewCurrentMarker()
	{
		Scene scene = Scene.LoadMap();
		EngineLoop.Tick(3);
		MapManager map = scene.map;
		MapMarker home = map.currentMarker, button = Marker(map._rootLand, "3_1");
		// Setting a new current marker turns off the old marker's hover and turns on the new
		// one's.
		map.SetCurrentMarker(home);
		Assert.True(home.hover.activeSelf);
		map.SetCurrentMarker(button);
		Assert.Equal((false, true, button), (home.hover.activeSelf, button.hover.activeSelf, map.currentMarker));
	}

	[Fact]
	public void AMissingMapImageFallsBackAndIsFetchedFromTheServer()
	{
		using (LevelsServer server = LevelsServer.Start())
		{
			// The server holds a 7 by 5 PNG for adv9, and requests reach it through HTTP_PROXY.
			server.mapImages["adv9"] = new Texture2D(7, 5).EncodeToPNG();
			Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
			Scene scene = Scene.LoadMap();
			EngineLoop.Tick(3);
			// Until the file is saved, the busted image is returned; TickUntil sleeps 5 ms each
			// frame so the request can complete.
			Assert.Same(scene.map.bustedMapImage, scene.map.GetAdventureMapImage("adv9"));
			Assert.True(TickUntil(() => File.Exists(Path.Combine(data, "m_adv9.png")), 1000, 5));
			Assert.Equal((7, 5), (scene.map.GetAdventureMapImage("adv9").width, scene.map.GetAdventureMapImage("adv9").height));
		}
	}

	[Fact]
	public void ANewAdventureTakesItsDefaultsCopiesSettingsAndLoadsItsThumbnail()
	{
		GM.s.playername = "Ann";
		Adventure a = new Adventure();
		Assert.True(Guid.TryParse(a.id, out _));
		// A new adventure gets a GUID id, the player's name as creator and the listed defaults.
		Assert.Equal(("Ann", 9f, 1u, 1, 0.5f, -1, -1, -1, -1, false), (a.creator, a.timeOfDay, a.version, a.internalVersion, a.envEffectAmount, a.musicid, a.userdiff, a.reported, a.mod1, a.playable));
		Adventure from = new Adventure { name = "Ice", themeid = 3, diff = 4, timeOfDay = 18f, mod2 = 1, creatorid = "X", state = 2, playable = true };
		string id = a.id;
		a.data = new AdventureData();
		// CopyFrom takes the content settings but keeps this adventure's id, resets creatorid,
		// state and playable, and leaves data in place.
		a.CopyFrom(from);
		Assert.Equal(("Ice", 3, 4, 18f, 1), (a.name, a.themeid, a.diff, a.timeOfDay, a.mod2));
		Assert.Equal((id, "", 0, false), (a.id, a.creatorid, a.state, a.playable));
		Assert.NotNull(a.data);
		a.ClearData();
		Assert.Null(a.data);
		a.GetNewID();
		Assert.NotEqual(id, a.id);

		// LoadThumbnail reads z_<id>.bytes, leaves thumbnail null when the file is missing, and
		// names the texture after the adventure.
		a.LoadThumbnail();
		Assert.Null(a.thumbnail);
		File.WriteAllBytes(Path.Combine(data, "z_" + a.id + ".bytes"), new Texture2D(12, 9).EncodeToPNG());
		a.LoadThumbnail();
		Assert.Equal((12, 9, "Ice"), (a.thumbnail.width, a.thumbnail.height, a.thumbnail.name));
	}

	[Fact]
	public void RatingsGoToTheServerAsNewThenReplacedVotes()
	{
		Scene scene = Scene.Load();
		using (LevelsServer server = LevelsServer.Start())
		{
			Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
			Adventure a = new Adventure { name = "Lava Pit" }, other = new Adventure();
			AdventureRatings r = new AdventureRatings { id = a.id };
			scene.adventures.ratings.Add(r);
			// A like and then a replacing dislike: the count moves from likes to dislikes, and the
			// server's vote array for the adventure is 0, 0, 1.
			a.SetLevelRating(1);
			Assert.True(TickUntil(() => r.likes == 1, 1000, 5));
			a.SetLevelRating(3);
			Assert.True(TickUntil(() => r.dislikes == 1, 1000, 5));
			Assert.Equal((0, 0, 3), (r.likes, r.nlikes, r.current_like));
			Assert.Equal(new[] { 0, 0, 1 }, server.votes[a.id]);
			// An adventure with no ratings entry in the scene sends nothing in 20 frames.
			other.SetLevelRating(1);
			EngineLoop.Tick(20);
			Assert.False(server.votes.ContainsKey(other.id));
			// With the server disposed, the next rating fails and the log names the adventure.
			server.Dispose();
			string log = Output(() =>
			{
				a.SetLevelRating(2);
				TickUntil(() => false, 100, 5);
			});
			Assert.Contains("Send Rating Failed : Lava Pit", log);
		}
	}

	[Fact]
	public void PlayerNameInputShowsTheAdventureAndHandsEditsOn()
	{
		Scene scene = Scene.Load();
		// Make sets uiInput before Awake. After a frame the label shows the loaded adventure's
		// name, and an edit passed through OnInputChanged reaches GM.inst.localNameChange.
		UIInputPlayerName input = Make<UIInputPlayerName>(x =>
		{
			x.uiInput = x.gameObject.AddComponent<UIInput>();
			x.uiInput.label = Child<UILabel>(x);
		});
		EngineLoop.Tick();
		Assert.Equal("Meadow Run", input.uiInput.label.text);
		input.uiInput.label.text = "Mead";
		input.SendMessage("OnInputChanged", input.uiInput);
		Assert.Equal("Mead", GM.inst.localNameChange);
	}
}
