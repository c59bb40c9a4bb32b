/*
 * Exercises the level editor's marker system on a 3 by 3 test field. It covers the placement
 * preview, adding and destroying markers, switching between test and craft modes, enemy marker
 * bookkeeping and patrol paths, ladders, fog masks and traps. Each test gets a freshly loaded
 * scene and reaches the shared managers through scene fields and LevelManager.inst. Time is driven
 * with EngineLoop.Tick, so every asserted state depends on how many ticks pass between calls.
 * Global flags such as uiOpen or the edit sub mode are set back after use, so later steps see the
 * normal editor state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MarkerTests : EngineTest
{
	readonly Scene scene;
	readonly Tile[,] grid;

	public MarkerTests()
	{
		scene = Scene.Load();
		// The centre tile grid[1, 1] is the only one with all eight neighbours present, which the
		// preview checks below depend on.
		grid = Field(scene, 3, 3);
		// One tick lets the loaded objects run their start-up code before any test acts on them.
		EngineLoop.Tick();
	}

	Tile Center { get { return grid[1, 1]; } }

	/// <summary>
	/// Searches by type, so the result holds every live EnemyController in the scene, not only
	/// those spawned by one marker.
	/// </summary>
	static EnemyController[] Enemies() { return Object.FindObjectsOfType<EnemyController>(); }

	/// <summary>
	/// A player instance is what reveals masks and springs traps in the tests below.
	/// </summary>
	CharController Player(Vector3 at) { return (CharController)Object.Instantiate(scene.playerPrefab, at, Quaternion.identity); }

	[Fact]
	public void PreviewShowsWhetherAMarkerFitsAndDetachesOntoTheTile()
	{
		MarkerManager mm = scene.markers;
		mm.UpdateHelper(Center);
		Renderer visual = mm.spawnedMarkerPreview.visual.GetComponent<Renderer>();
		Assert.True(mm.helperOk && mm.spawnedMarkerPreview.gameObject.activeSelf);
		Assert.Same(mm._previewMaterial, visual.sharedMaterial);
		// A corner tile has only 3 of the 8 expected neighbours, so the helper logs this and
		// switches the preview to the invalid material.
		Assert.Contains("Bad tile no. Found 3, expected 8", Output(() => mm.UpdateHelper(grid[0, 0])));
		Assert.Same(mm._invalidMaterial, visual.sharedMaterial);
		// Raising one neighbour by half a unit makes the centre unsuitable, even though it still
		// has all eight neighbours.
		grid[2, 2].GrowHeight(0.5f);
		mm.UpdateHelper(Center);
		Assert.False(mm.helperOk);
		mm.UpdateHelper(null);
		Assert.False(mm.spawnedMarkerPreview.gameObject.activeSelf);
		// While a UI panel is open the preview stays hidden, even over a valid tile.
		LevelManager.inst.uiOpen = true;
		mm.UpdateHelper(Center);
		Assert.False(mm.spawnedMarkerPreview.gameObject.activeSelf);
		LevelManager.inst.uiOpen = false;

		// Detaching turns the preview into a real marker bound to the tile and listed by the
		// manager. No preview remains until the next UpdateHelper call.
		Marker placed = mm.DetachHelper(Center);
		Assert.Equal((Center._marker, placed.tile, (Marker)null), (placed, Center, mm.spawnedMarkerPreview));
		Assert.Contains(placed, mm._markers);
		// visual still belongs to the detached marker, which now uses the PlayerSpawn material
		// instead of the preview one.
		Assert.StartsWith("PlayerSpawn", visual.sharedMaterial.name);
		// The edit sub mode picks the type of the next preview: MarkerEnd gives PlayerExit, and
		// None gives an empty type.
		LevelManager.inst.currentEditSubMode = EditSubModes.MarkerEnd;
		mm.UpdateHelper(grid[1, 2]);
		Assert.Equal("PlayerExit", mm.spawnedMarkerPreview.type);
		LevelManager.inst.currentEditSubMode = EditSubModes.None;
		mm.UpdateHelper(grid[1, 2]);
		Assert.Equal("", mm.spawnedMarkerPreview.type);
	}

	[Fact]
	public void MarkersArePlacedOnTilesAndRemoved()
	{
		MarkerManager mm = scene.markers;
		// The new marker is parented to the manager, snapped to the tile's centre top and, as a
		// PlayerSpawn, recorded in LevelManager.
		Marker spawn = mm.AddMarker("PlayerSpawn", Center);
		Assert.Equal(("PlayerSpawn", Center, spawn, Center, mm.transform), (spawn.type, spawn.tile, Center._marker, LevelManager.inst.markerPlayerSpawn, spawn.transform.parent));
		Assert.True(spawn.transform.position == Center._centerTop);
		// An unknown type logs the failure and returns null.
		Assert.Contains("Failed to fetch prop of type: Nothing", Output(() => Assert.Null(mm.AddMarker("Nothing", Center))));

		// In this setup the DragonController is present, the marker resource is null, and a second
		// manager is created. That manager returns null but leaves a PlayerSpawn prop on the tile.
		GameObject dragon = new GameObject("Dragon");
		dragon.SetActive(false);
		DragonController.inst = dragon.AddComponent<DragonController>();
		Resources.Add("Markers/PlayerSpawn", null);
		Assert.Null(new GameObject("Markers").AddComponent<MarkerManager>().AddMarker("PlayerSpawn", grid[0, 0], false));
		Assert.Equal("PlayerSpawn", grid[0, 0]._props.name);
		// Restores the globals the extra manager and dragon replaced, so the rest of the test uses
		// the scene's manager.
		DragonController.inst = null;
		MarkerManager.inst = mm;

		Marker exit = mm.AddMarker("PlayerExit", grid[2, 2]);
		mm.DestroyMarker(spawn);
		// Destruction completes only at the end of the frame, so a tick is needed before the
		// destroyed marker compares equal to null.
		EngineLoop.Tick();
		Assert.True(spawn == null);
		Assert.Equal(new[] { exit }, mm._markers);
		mm.DestroyAllMarkers();
		EngineLoop.Tick();
		Assert.True(exit == null);
		Assert.Empty(mm._markers);
	}

	[Fact]
	public void TestModeSpawnsEnemiesAndPosesTrapsAndCraftModeUndoesIt()
	{
		MarkerManager mm = scene.markers;
		// These markers cover a fixed prefab, a random pick, a random pick from an explicit list,
		// and a random marker named Empty that yields no prefab.
		EnemyMarker goblin = (EnemyMarker)mm.AddMarker("GoblinMarker", grid[0, 0]);
		EnemyMarker random = (EnemyMarker)mm.AddMarker("RandomMarker", grid[0, 2]);
		EnemyMarker listed = (EnemyMarker)mm.AddMarker("RandomMarker", grid[2, 0]);
		listed.enemyName = "Listed";
		listed.enemyPrefabList = new[] { goblin.enemyPrefab };
		EnemyMarker empty = (EnemyMarker)mm.AddMarker("RandomMarker", grid[2, 2]);
		empty.enemyName = "Empty";
		TrapSpikes spikes = mm.AddMarker("Spikes", Center).GetComponent<TrapSpikes>();
		// Five ticks in craft mode must leave the water texture unscrolled. It only moves after
		// the switch to test mode.
		EngineLoop.Tick(5);
		Assert.Equal(Vector2.zero, scene.waterScroll._material.GetTextureOffset("_MainTex"));

		// Entering test mode spawns one enemy per usable marker. The Empty marker only logs the
		// missing-prefab error.
		string log = Output(() => LevelManager.inst.SetEditMode(EditModes.Test));
		EngineLoop.Tick(5);
		Assert.Contains(":: Enemy marker with no enemy prefab!", log);
		EnemyController[] spawned = Enemies();
		Assert.Equal(new[] { goblin, random, listed }, spawned.Select(e => e.parentMarker));
		foreach (EnemyController e in spawned)
		{
			// Each enemy's network instantiation data holds its marker's arrayIndex in slot 0, an
			// int from -2 to 1 in slot 1, and false in slot 2.
			object[] data = e.GetComponent<PhotonView>().instantiationData;
			Assert.Equal((e.parentMarker.arrayIndex, false), ((int)data[0], (bool)data[2]));
			Assert.InRange((int)data[1], -2, 1);
			Assert.Contains(e.name.Replace("(Clone)", ""), scene.enemyPrefabs.Keys);
		}
		Assert.False(goblin.visual.activeSelf);
		Assert.Equal(spikes.posClosed, spikes._transform.localPosition);
		Assert.NotEqual(Vector2.zero, scene.waterScroll._material.GetTextureOffset("_MainTex"));

		// Returning to craft mode removes the spawned enemies, shows the marker visuals again and
		// puts the spikes back in their triggered pose.
		LevelManager.inst.SetEditMode(EditModes.Craft);
		EngineLoop.Tick();
		Assert.Empty(Enemies());
		Assert.True(goblin.visual.activeSelf);
		Assert.Equal(spikes.posTriggered, spikes._transform.localPosition);
	}

	[Fact]
	public void EnemyMarkersCountMoveSelectPatrolAndRespawn()
	{
		// numberEnemies and enemyCost are static totals shared by all markers, so they are read
		// before adding. One goblin adds 1 enemy and 2 cost, and destroying it at the end must
		// restore both values.
		int count = EnemyMarker.numberEnemies;
		float cost = EnemyMarker.enemyCost;
		EnemyMarker m = (EnemyMarker)scene.markers.AddMarker("GoblinMarker", grid[0, 0]);
		Assert.Equal((count + 1, cost + 2f), (EnemyMarker.numberEnemies, EnemyMarker.enemyCost));
		// Moving clears the old tile's marker reference and snaps the marker to the new tile's
		// centre top.
		m.MoveMarker(grid[2, 0]);
		Assert.Equal(((Marker)null, m, grid[2, 0]._centerTop), (grid[0, 0]._marker, grid[2, 0]._marker, m.transform.position));
		EngineLoop.Tick();

		// Selecting sets the static current marker, opens the enemy panel and starts drawing a
		// wake-up circle whose points lie 4 units from the marker.
		m.SetSelected(true);
		Assert.Equal((m, true, true, "Goblin"), (EnemyMarker.current, m.selectedVisual.enabled, scene.enemyPanel.root.activeSelf, scene.enemyPanel.nameLabel.text));
		Assert.True(m.wakeupRadius.isAutoDrawing);
		Assert.Equal(4f, Vector3.Distance(m.transform.position, m.wakeupRadius.points3[5]), 3);
		Vectrosity.VectorLine circle = m.wakeupRadius;
		// A second select builds a new circle and stops drawing the old one.
		m.SetSelected(true);
		Assert.True(!circle.isAutoDrawing && m.wakeupRadius.isAutoDrawing);

		m.enemyData.behaviourType = BehaviourType.Patrol;
		m.AddPathPosition(grid[2, 2]._centerTop);
		EngineLoop.Tick(4);
		EnemyManager em = scene.enemies;
		Assert.True(em.pathLine.isAutoDrawing);
		// With one added position the waypoints loop back to the start: marker, added point,
		// marker.
		Assert.Equal(new[] { m.transform.position, grid[2, 2]._centerTop, m.transform.position }, em.pathWaypoints);
		// The drawn path line sits 0.25 units above the tile tops.
		Assert.True(grid[2, 0]._centerTop + new Vector3(0f, 0.25f, 0f) == em.pathLine.points3[0]);
		m.AddPathPosition(grid[0, 2]._centerTop);
		// With two positions, ReversePath reports true and moves the last added point to the
		// front.
		Assert.True(m.ReversePath());
		Assert.Equal(grid[0, 2]._centerTop, m.enemyData.pathPositions[0]);
		m.RemovePathPosition(grid[0, 2]._centerTop);
		Assert.Equal(1, m.enemyData.pathLength);
		m.enemyData.behaviourType = BehaviourType.Idle;
		// Rebuilding while the behaviour is Idle clears the stored path.
		m.BuildPatrolPaths();
		Assert.Equal(0, m.enemyData.pathLength);

		// Deselecting clears current, hides the panel and drops both the path line and the circle.
		m.SetSelected(false);
		Assert.Equal(((EnemyMarker)null, false, false, null), (EnemyMarker.current, m.selectedVisual.enabled, scene.enemyPanel.root.activeSelf, em.pathLine));
		Assert.Null(m.wakeupRadius);

		// A dropsKey value of 2 shows the key icon tinted cyan.
		m.enemyData.dropsKey = 2;
		m.SetKeyIcon();
		Assert.True(m.keyIcon.enabled);
		Assert.Equal(Color.cyan, m.keyIcon.sharedMaterial.color);
		// After a few ticks the card faces the first camera about the vertical axis only: its x
		// tilt is 0, and its yaw matches the atan2 bearing of the horizontal offset. eulerAngles.y
		// is reported in 0 to 360, so 360 is subtracted to compare it with the negative angle.
		EngineLoop.Tick(3);
		Assert.Equal(0f, m.card.localEulerAngles.x, 3);
		Vector3 toCamera = scene.cameras.actualCamera[0].position - m.card.position;
		Assert.Equal(Mathf.Atan2(toCamera.x, toCamera.z) * Mathf.Rad2Deg, m.card.eulerAngles.y - 360f, 1);

		LevelManager.inst.SetEditMode(EditModes.Test);
		EngineLoop.Tick();
		// Removing the only enemy and notifying its marker starts a respawn. No enemy exists after
		// 200 ticks, and one is back after 50 more.
		Object.Destroy(Enemies()[0].gameObject);
		m.OnEnemyKilled();
		EngineLoop.Tick(200);
		Assert.Empty(Enemies());
		EngineLoop.Tick(50);
		Assert.Single(Enemies());
		Object.Destroy(m.gameObject);
		EngineLoop.Tick();
		Assert.Equal((count, cost), (EnemyMarker.numberEnemies, EnemyMarker.enemyCost));
	}

	[Fact]
	public void LadderReachesTheTileBelowAfterEdits()
	{
		Tile high = grid[0, 0], low = grid[1, 0];
		// The ladder stands on a tile 2 units above its neighbour, low.
		high.GrowHeight(2f);
		scene.props.AddProp("Ladder", "Ladders", high, false);
		Ladder ladder = high._props.GetComponent<Ladder>();
		EngineLoop.Tick(2);
		Assert.Contains(ladder.gameObject, LevelManager.inst._itemsToRebuild);
		// For a 2-unit drop the ladder uses 4 pieces and a collider 2.5 high, centred 0.25 down.
		Assert.Equal((4, 2.5f, -0.25f), (ladder.currentHeight, ladder.capsuleCollider.height, ladder.capsuleCollider.center.y));
		Assert.Equal(4, ladder.ladderPieces.Count(p => p.activeSelf));
		// Raising the lower tile by 1.5 leaves a 0.5 drop. After the queued rebuild the ladder
		// shrinks to one piece with a 1-unit collider centred at 0.
		low.GrowHeight(1.5f);
		EngineLoop.Tick();
		Assert.Equal((1, 1f, 0f), (ladder.currentHeight, ladder.capsuleCollider.height, ladder.capsuleCollider.center.y));
		Assert.Equal(1, ladder.ladderPieces.Count(p => p.activeSelf));

		StepPiece step = new GameObject("Step").AddComponent<StepPiece>();
		step._colliders = new Collider[] { step.gameObject.AddComponent<BoxCollider>(), step.gameObject.AddComponent<SphereCollider>() };
		// SetColliders(false) must disable every collider in the list, whatever its type.
		step.SetColliders(false);
		Assert.All(step._colliders, c => Assert.False(c.enabled));
	}

	[Fact]
	public void MaskIsRevealedByAPlayerAndDarkenedForTest()
	{
		// The new mask registers itself with LevelManager and starts with its mask renderer on.
		TileMask mask = (TileMask)Object.Instantiate(scene.maskPrefab, new Vector3(1f, 0.5f, 1f), Quaternion.identity);
		Assert.Contains(mask, LevelManager.inst._maskTiles);
		Assert.True(mask._mask.enabled);
		Player(new Vector3(1f, 0f, 1f));
		// After 30 ticks a player underneath has started the reveal: the collider is off and the
		// colour is partway. Another 40 ticks finish it on the white material.
		EngineLoop.Tick(30);
		Assert.False(mask._collider.enabled);
		Color mid = mask._mask.material.color;
		Assert.True(mid.r > 0.3f && mid.r < 0.8f);
		EngineLoop.Tick(40);
		Assert.Same(mask._maskWhite, mask._mask.sharedMaterial);
		// Test mode turns the collider back on and darkens the mask to black at once.
		LevelManager.inst.SetEditMode(EditModes.Test);
		Assert.True(mask._collider.enabled);
		Assert.Equal(Color.black, mask._mask.material.color);
		// After destruction the mask must be gone from LevelManager's list.
		Object.Destroy(mask.gameObject);
		EngineLoop.Tick();
		Assert.DoesNotContain(mask, LevelManager.inst._maskTiles);
	}

	[Fact]
	public void TrapsSpringTurnAndPoison()
	{
		MarkerManager mm = scene.markers;
		TrapSpikes spikes = mm.AddMarker("Spikes", grid[0, 0]).GetComponent<TrapSpikes>();
		TrapSpear spear = mm.AddMarker("Spear", grid[2, 0]).GetComponent<TrapSpear>();
		TrapSpinning spinner = mm.AddMarker("Spinner", grid[0, 2]).GetComponent<TrapSpinning>();
		TrapDamageOverTime poison = mm.AddMarker("Poison", grid[2, 2]).GetComponent<TrapDamageOverTime>();
		// Test mode puts the spikes in their closed pose and registers the spinner for turning.
		LevelManager.inst.SetEditMode(EditModes.Test);
		Assert.Equal(spikes.posClosed, spikes._transform.localPosition);
		Assert.Contains(spinner, LevelManager.inst._spinningTraps);
		// 40 ticks turn the spinner about 90 degrees. Disabling it must take it off LevelManager's
		// list.
		EngineLoop.Tick(40);
		Assert.InRange(spinner._transform.localEulerAngles.y, 89f, 91f);
		spinner.enabled = false;
		Assert.DoesNotContain(spinner, LevelManager.inst._spinningTraps);

		// A player standing on the spikes tile triggers them within 10 ticks. They are back in the
		// closed pose 240 ticks later.
		Player(grid[0, 0]._centerTop);
		EngineLoop.Tick(10);
		Assert.Equal(spikes.posTriggered, spikes._transform.localPosition);
		EngineLoop.Tick(240);
		Assert.True(spikes._transform.localPosition == spikes.posClosed);

		// The spear is sprung twice, 120 ticks apart. It is still extended 90 ticks after the
		// second call and has retracted within 150 more.
		spear.SpringTrap();
		EngineLoop.Tick(120);
		spear.SpringTrap();
		EngineLoop.Tick(90);
		Assert.Equal(spear.scaleTriggered, spear._transform.localScale);
		EngineLoop.Tick(150);
		Assert.True(spear._transform.localScale == spear.scaleClosed);

		// A player on the poison tile gets exactly one Poison effect with the trap's damage and a
		// duration just under 3.
		CharController player = Player(grid[2, 2]._centerTop);
		EngineLoop.Tick();
		Effect effect = player.effects.Single();
		Assert.Equal((EffectType.Poison, poison.damage), (effect.type, effect.amount));
		Assert.InRange(effect.duration, 2.9f, 3f);
	}
}
