/*
 * Checks the level editor's tile model and mesh building: tile heights and neighbours, wall
 * culling, painting into per-material meshes, sculpting limits, error messages, tile removal,
 * layers, seam blending, water bevels, jump and navigation rules, save and load, and the paint
 * toolbar. The constructor resets Tile._counter before loading, so tile IDs in each test start
 * from the same value. Tiles come from scene.AddTile, and most mesh checks count the triangles in
 * MeshBuilder's mesh filters. Those counts are read after ticking, once BuildMesh or a paint
 * change has been processed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : EngineTest
{
	readonly Scene scene;

	public EditorTests()
	{
		Tile._counter = 0;
		scene = Scene.Load();
		EngineLoop.Tick();
	}

	/// <summary>
	/// Vertical extent of a tile, from the centre of its bottom to the centre of its top.
	/// </summary>
	static float Height(Tile t) { return t._centerTop.y - t._centerBottom.y; }

	/// <summary>
	/// Triangle count of one of MeshBuilder's meshes: index count divided by 3.
	/// </summary>
	static int Triangles(int mesh) { return MeshBuilder.inst._meshFilter[mesh].mesh.triangles.Length / 3; }

	[Fact]
	public void TilesTakeTheirHeightFindNeighboursAndCullSharedWalls()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 1, 0);
		Tile lava = scene.AddTile(TileType.Lava, 0, 1), water = scene.AddTile(TileType.Water, 1, 1);
		// Start heights are 0.5 for normal, 0.25 for lava and 0.35 for water tiles.
		Assert.Equal((0.5f, 0.25f, 0.35f), (Height(a), Height(lava), Height(water)));
		// Neighbour slots run clockwise from +z: slot 0 is +z, 1 is +x+z, 2 is +x, 4 is -z, 5 is
		// -x-z and 6 is -x. Side indices run 0 +z, 1 +x, 2 -z, 3 -x.
		Assert.Equal((b, a, lava, water, a), (a._neighbours[2], b._neighbours[6], a._neighbours[0], a._neighbours[1], water._neighbours[5]));
		// Walls facing a neighbour are only partly visible; the -x wall of a faces nothing and
		// stays fully visible.
		Assert.Equal((Visibility.Partial, Visibility.Partial, Visibility.Full), (a._sides[1]._visible, b._sides[3]._visible, a._sides[3]._visible));
		Assert.NotEqual(Visibility.Full, a._sides[1]._quads[0]._visible);
		Assert.Equal(new[] { a, b, lava, water }, MeshBuilder.inst._tiles);
		Assert.Equal(new[] { water }, MeshBuilder.inst._waterTiles);
		Assert.Equal("4", scene.stats.tilesLabel.text);

		Tile steps = scene.AddTile(TileType.Steps, 2, 0);
		// A steps tile is 0.15 high. It is not added to the mesh tile list and does not become b's
		// +x neighbour.
		Assert.Equal((0.15f, new Vector3(2f, 0.15f, 0f)), (steps._height, steps._centerTop));
		Assert.DoesNotContain(steps, MeshBuilder.inst._tiles);
		Assert.Null(b._neighbours[2]);

		a.PaintTile(3, 0);
		a.GrowHeight(1f);
		Tile copy = (Tile)Object.Instantiate(scene.tilePrefabs[TileType.Normal], new Vector3(3f, 0f, 3f), Quaternion.identity);
		copy.InstantiateCopy(a);
		// InstantiateCopy carries over the source's mesh ID 3 and height: 0.5 + 1 gives 1.5.
		Assert.Equal((3, 1.5f), (copy._meshID, Height(copy)));
	}

	[Fact]
	public void PaintTakesTheThemeMaterialAndMarksMeshesDirty()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0);
		EngineLoop.Tick(2);
		// A lone normal tile gives 2 top triangles in mesh 0 and 8 wall triangles in mesh 3, two
		// for each of four walls.
		Assert.Equal((2, 8), (Triangles(0), Triangles(3)));
		AdventureManager.inst.currentAdventure.unsaved = false;
		a.PaintTile(99, 0);
		// An out-of-range ID of 99 clamps to 7 (Marble), and -5 clamps to 0.
		Assert.Equal((7, "Marble"), (a._meshID, a._meshMaterial.name));
		// The meshes the tile used to be in are marked dirty. After the rebuild they are empty and
		// mesh 7 holds all 10 triangles.
		Assert.Equal(new[] { 0, 3 }, MeshBuilder.inst.dirtyMeshes);
		Assert.True(a._isDirty && AdventureManager.inst.currentAdventure.unsaved);
		MeshBuilder.inst.BuildMesh();
		EngineLoop.Tick(2);
		Assert.Equal((0, 0, 10), (Triangles(0), Triangles(3), Triangles(7)));
		a.PaintTile(-5, 0);
		Assert.Equal(0, a._meshID);
	}

	[Fact]
	public void SculptingFollowsItsLimitsAndCarriesProps()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0);
		a.GrowHeight(3.5f);
		a.GrowHeight(0.5f);
		// Growing by 3.5 and then 0.5 from 0.5 stops the top at 4; the second call changes
		// nothing.
		Assert.Equal(4f, a._centerTop.y);
		Prop prop = new GameObject("Rock").AddComponent<Prop>();
		prop.transform.position = a._centerTop;
		prop.requiredHeight = 1f;
		a.AttatchProp(prop);
		// An attached prop moves with the tile top. Its requiredHeight of 1 stops lowering at a
		// top of 1, so -3 from 4 lands there.
		a.GrowHeight(-3f);
		Assert.Equal((1f, 1f), (a._centerTop.y, prop.transform.position.y));
		a.GrowHeight(-0.5f);
		Assert.Equal(1f, a._centerTop.y);
		prop.requiredHeight = 0f;
		prop.type = PropType.BRIDGE;
		// A bridge prop also blocks lowering, even with requiredHeight 0.
		a.GrowHeight(-0.5f);
		Assert.Equal(1f, a._centerTop.y);
		prop.type = PropType.NONE;
		prop.forceGrounded = true;
		prop.idealPosYFromTop = 0.2f;
		a.GrowHeight(1f);
		// A force-grounded prop ends at y 0.2, its idealPosYFromTop, not on the new top at 2.
		Assert.Equal((2f, 0.2f), (a._centerTop.y, prop.transform.position.y));

		Tile b = scene.AddTile(TileType.Normal, 1, 0);
		// Lowering 0.5 by 0.495 leaves a sliver of 0.005, and the tile is destroyed and taken out
		// of the list.
		b.GrowHeight(-0.495f);
		EngineLoop.Tick();
		Assert.True(b == null);
		Assert.DoesNotContain(b, MeshBuilder.inst._tiles);
	}

	[Fact]
	public void RefusedLiftAndLowerShowFadingErrors()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 2, 0);
		// A bridge tile at height 1.5 over a blocks Lift, while b at x 2 has nothing above and
		// rises by 0.5.
		scene.AddTile(TileType.Bridge, 0, 0, 1.5f);
		a.Lift();
		Assert.Equal(0f, a._centerBottom.y);
		b.Lift();
		Assert.Equal((0.5f, 1f), (b._centerBottom.y, b._centerTop.y));
		// The steps tile at 0.1 under b blocks Lower. Each refusal adds one error line.
		scene.AddTile(TileType.Steps, 2, 0, 0.1f);
		b.Lower();
		Assert.Equal(0.5f, b._centerBottom.y);
		Assert.Equal(new[] { "CANNOT RAISE TILE FURTHER", "CANNOT LOWER TILE FURTHER" }, scene.errors.errors.Select(e => e.error.text));
		EngineLoop.Tick(150);
		// An error's alpha is about half after 150 ticks. By 190 ticks it is removed along with
		// its row object.
		Assert.InRange(scene.errors.errors[0].error.color.a, 0.4f, 0.6f);
		EngineLoop.Tick(40);
		Assert.Empty(scene.errors.errors);
		Assert.Equal(0, scene.errors.tableC.transform.childCount);
	}

	[Fact]
	public void TheRemainingErrorLineMovesToTheCentreAfterTheDelay()
	{
		scene.errors.AddError("A");
		scene.errors.AddError("B");
		EngineLoop.Tick();
		Transform first = scene.errors.tableC.transform.GetChild(0), second = scene.errors.tableC.transform.GetChild(1);
		// Two errors sit at y 15 and -15; once the first expires, the remaining one moves to y 0.
		Assert.Equal((15f, -15f), (first.localPosition.y, second.localPosition.y));
		scene.errors.errors[0].timer = 0f;
		EngineLoop.Tick(2);
		Assert.Equal(0f, second.localPosition.y);
	}

	[Fact]
	public void RemovingTilesTakesTheirMarkersAndPropsAlong()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 1, 0);
		Marker m = new GameObject("Exit").AddComponent<Marker>();
		scene.markers._markers.Add(m);
		a.AttachMarker(m);
		Prop p = new GameObject("Tree").AddComponent<Prop>();
		p.tile = a;
		a.AttatchProp(p);
		scene.props._props.Add(p);
		// Removing a tile destroys the marker and prop attached to it and clears the removed tile
		// from b's -x slot.
		MeshBuilder.inst.RemoveTile(a);
		EngineLoop.Tick();
		Assert.True(a == null && m == null && p == null);
		Assert.Empty(scene.markers._markers);
		Assert.Equal(new[] { b }, MeshBuilder.inst._tiles);
		Assert.True(b._neighbours[6] == null);
		Tile c = scene.AddTile(TileType.Normal, 4, 0);
		scene.AddTile(TileType.Normal, 6, 0).PaintTile(2, 0);
		c.PaintTile(1, 0);
		MeshBuilder.inst.BuildMesh();
		EngineLoop.Tick(2);
		int sides = Triangles(3);
		MeshBuilder.inst.RemoveTile(c);
		EngineLoop.Tick(2);
		// Removing c takes 8 triangles out of mesh 3.
		Assert.Equal(sides - 8, Triangles(3));
		LogicGate.activeGates.Add(new LogicGate());
		// Clearing the level destroys every tile, empties the active logic gates and clears the
		// meshes.
		MeshBuilder.inst.ClearLevelData();
		EngineLoop.Tick(2);
		Assert.True(b == null);
		Assert.Empty(MeshBuilder.inst._tiles);
		Assert.Empty(LogicGate.activeGates);
		Assert.Equal(0, Triangles(0));
	}

	[Fact]
	public void MeshesAreBuiltPerMaterialAndLayer()
	{
		MeshBuilder mb = MeshBuilder.inst;
		// There are 14 mesh filters, with fixed IDs 8 to 12 for the lava, water and three blend
		// meshes.
		Assert.Equal((14, 8, 9, 10, 11, 12), (mb._meshFilter.Count, mb.lavaMeshID, mb.waterMeshID, mb.grassBlendMeshID, mb.dirtBlendMeshID, mb.stoneBlendMeshID));
		Assert.Equal("Meadow_5_Stone", mb._meshFilter[5].name);
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 1, 0);
		scene.AddTile(TileType.Water, 0, 1);
		b.PaintTile(5, 0);
		mb.BuildMesh();
		EngineLoop.Tick(2);
		Mesh grass = mb._meshFilter[0].mesh;
		Assert.Equal((20, 2, 6, 8, 2), (grass.vertexCount, Triangles(0), Triangles(3), Triangles(5), Triangles(mb.waterMeshID)));
		Assert.Equal((Vector3.up, new Color32(255, 255, 255, 255).r), (grass.normals[0], grass.colors32[0].r));
		Assert.Equal((20, 20), (grass.uv.Length, grass.tangents.Length));

		b._obscure = true;
		b._isDirty = true;
		mb.dirtyMeshes.Add(5);
		mb.BuildMesh();
		EngineLoop.Tick(2);
		// Marking b as obscured moves it out of mesh 5 and into mesh 13, which gets two triangles
		// per fully visible quad.
		Assert.Equal((0, b._quads.Count(q => q._visible == Visibility.Full) * 2), (Triangles(5), Triangles(13)));
		scene.AddTile(TileType.Normal, 3, 0).PaintTile(5, 0);
		mb.BuildMesh();
		EngineLoop.Tick(2);
		// A new stone tile at x 3 fills mesh 5 again with 10 triangles while b stays in mesh 13.
		Assert.Equal((10, b._quads.Count(q => q._visible == Visibility.Full) * 2), (Triangles(5), Triangles(13)));

		Bounds world;
		Assert.True(mb.GetWorldBounds(out world));
		Assert.True(world.Contains(new Vector3(1f, 0.5f, 0f)) && mb.GetLevelSize().Contains(new Vector3(0.4f, 0.5f, 0.4f)));
		Bounds around = new Bounds(Vector3.zero, new Vector3(1.5f, 2f, 1.5f));
		// A bounds 1.5 wide around the origin reaches only a, because b's centre at x 1 lies
		// outside.
		Assert.Equal(new[] { a }, mb.GetTilesWithinBounds(around));
		Assert.Equal(new[] { Vector3.zero }, mb.GetTilePositionsWithinBounds(around));
		mb.OptimiseMeshes();

		mb.SetCurrentLayer(1);
		// Tiles off the current layer are flagged and lose their colliders.
		Assert.True(a._layerOff && !a._collider.enabled);
		mb.SetCurrentLayer(0);
		Assert.True(!a._layerOff && a._collider.enabled);
	}

	[Fact]
	public void ALayerSwitchAndBackShowsEachLayersOwnTiles()
	{
		scene.AddTile(TileType.Normal, 0, 0);
		scene.AddTile(TileType.Normal, 1, 0);
		EngineLoop.Tick(2);
		MeshBuilder.inst.SetCurrentLayer(1);
		scene.AddTile(TileType.Normal, 5, 5);
		EngineLoop.Tick(2);
		// On layer 1 only the one tile added there reaches mesh 0. Back on layer 0, both original
		// tops give 4 triangles.
		Assert.Equal(2, Triangles(0));
		MeshBuilder.inst.SetCurrentLayer(0);
		EngineLoop.Tick(2);
		Assert.Equal(4, Triangles(0));
	}

	[Fact]
	public void FindSeamsBlendsHigherPriorityNeighboursOnEachCategory()
	{
		Tile dry = scene.AddTile(TileType.Normal, 0, 0);
		scene.AddTile(TileType.Normal, 1, 0);
		scene.AddTile(TileType.Normal, 0, 1);
		Tile mud = scene.AddTile(TileType.Normal, 3, 0), dirt = scene.AddTile(TileType.Normal, 4, 0);
		Tile cobbles = scene.AddTile(TileType.Normal, 6, 0), stone = scene.AddTile(TileType.Normal, 6, 1);
		dry.PaintTile(2, 0);
		mud.PaintTile(4, 0);
		dirt.PaintTile(3, 0);
		cobbles.PaintTile(6, 0);
		stone.PaintTile(5, 0);
		MeshBuilder mb = MeshBuilder.inst;
		mb.FindSeams(MaterialCategories.Grass);
		mb.FindSeams(MaterialCategories.Dirt);
		mb.FindSeams(MaterialCategories.Stone);
		// Blends are found per category, and each adds triangles to that category's blend mesh.
		Assert.Equal((4, 2, 2), (Triangles(mb.grassBlendMeshID), Triangles(mb.dirtBlendMeshID), Triangles(mb.stoneBlendMeshID)));
		Mesh blend = mb._meshFilter[mb.grassBlendMeshID].mesh;
		Assert.Contains(blend.colors32, c => c.a == 0);
		// Blend vertex colours include alpha 0 and 255, fading the blended material across the
		// seam.
		Assert.Contains(blend.colors32, c => c.a == 255);
	}

	[Fact]
	public void WaterBevelsFacingWallsAndSharesItsMesh()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 1);
		Tile water = scene.AddTile(TileType.Water, 0, 0);
		a._sideType = TileSideType.Normal;
		a.BuildQuads();
		a.ScanWaterNeighbours();
		// Water in a's -z slot turns a's -z wall into a bevel and leaves its +z wall normal.
		Assert.Equal((true, TileSideType.Beveled, TileSideType.Normal), (a._neighboursWater[4], a._sides[2]._type, a._sides[0]._type));
		// The bevelled wall's p3 lies 0.45 from the tile's bottom centre in z, taken as z - bottom
		// z + 0.9.
		Assert.Equal(0.45f, a._sides[2]._quads[0].p3.z - a._centerBottom.z + 0.9f, 3);
		water.SetQuadWaterColour(3);
		Assert.Equal((Color32)new Color(0.5f, 0.5f, 0.5f), water._quads[0].col1);
		MeshBuilder.inst.SetWaterDirtLayer(true);
		// Turning the water dirt layer on shares the water mesh object; turning it off clears it.
		Assert.Same(MeshBuilder.inst._meshFilter[MeshBuilder.inst.waterMeshID].sharedMesh, scene.meshes.waterDirtLayer.sharedMesh);
		MeshBuilder.inst.SetWaterDirtLayer(false);
		Assert.Null(scene.meshes.waterDirtLayer.sharedMesh);
	}

	[Fact]
	public void JumpGroundAndNavigationRules()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 1, 0), water = scene.AddTile(TileType.Water, 0, 1);
		b.GrowHeight(1.5f);
		// b, raised by 1.5, cannot be jumped to from a; jumps in the other tested directions are
		// allowed.
		Assert.Equal((false, true, true, true), (a.CheckJump(2), b.CheckJump(6), a.CheckJump(0), a.CheckJump(4)));
		a.FindNoJumpNeighbours();
		// FindNoJumpNeighbours marks the slot toward water on both tiles, which then blocks
		// CheckJump in that direction.
		Assert.Equal((true, true, false, false), (a._noJump[0], water._noJump[4], a._noJump[2], a.CheckJump(0)));
		Assert.Equal((true, false, 1), (a.CheckGroundTile(), b.CheckGroundTile(), a.GetNeighbourCount()));
		Vector3 front = b._sides[0]._quads[0].p1;
		b.Expando();
		// Expando moves the wall quad corner 0.05 along +x and +z and 0.05 down.
		Assert.True(front + new Vector3(0.05f, -0.05f, 0.05f) == b._sides[0]._quads[0].p1);

		EngineLoop.Tick();
		Assert.True(a.CheckNode());
		a.SetWalkable(false);
		a.ShowNavVisuals(true);
		// Navigation visual 0 shows unwalkable nodes and visual 1 walkable ones;
		// ShowNavVisuals(false) hides both.
		Assert.Equal((false, true, false), (a._node.Walkable, a._navpointVisuals[0].activeSelf, a._navpointVisuals[1].activeSelf));
		a.SetWalkable(true);
		a.ShowNavVisuals(true);
		Assert.True(a._navpointVisuals[1].activeSelf && !a._navpointVisuals[0].activeSelf);
		a.ShowNavVisuals(false);
		Assert.False(a._navpointVisuals[0].activeSelf || a._navpointVisuals[1].activeSelf);
	}

	[Fact]
	public void SavedTilesLoadIntoTheSameLevel()
	{
		Tile a = scene.AddTile(TileType.Normal, 0, 0), b = scene.AddTile(TileType.Normal, 1, 0);
		scene.AddTile(TileType.Water, 0, 1);
		Tile c = scene.AddTile(TileType.Normal, 3, 3);
		a.GrowHeight(1f);
		b.PaintTile(5, 0);
		c._textureID = 4;
		c._noSides = true;
		c.canNav = false;
		c._sides = new Side[4];
		c.BuildQuads();
		MeshBuilder mb = MeshBuilder.inst;
		mb.BuildMesh();
		EngineLoop.Tick(2);
		int[] triangles = Enumerable.Range(0, mb._meshFilter.Count).Select(Triangles).ToArray();
		int[][] neighbours = mb._tiles.Select(t => t._neighbours.Select(n => n == null ? -1 : n._ID).ToArray()).ToArray();
		List<TileData> saved = mb._tiles.Select(t => new TileData(t)).ToList();
		// Tile 3's saved +x neighbour is set to 99, an ID no tile has.
		saved[3].n[2] = 99;

		mb.ClearLevelData();
		EngineLoop.Tick(2);
		foreach (TileData d in saved)
		{
			Tile t = (Tile)Object.Instantiate(scene.tilePrefabs[(TileType)d.t], d.cB, Quaternion.identity);
			d.GetTileFromData(ref t);
			t.Load(false);
		}
		foreach (Tile t in mb._tiles) t.CullAfterLoad();
		mb.BuildMesh();
		EngineLoop.Tick(2);
		// Loading flags the bad neighbour ID. The neighbour lists and every mesh's triangle count
		// still match those from before the save.
		Assert.True(AdventureManager.inst.errorNeighbours);
		Assert.Equal(neighbours, mb._tiles.Select(t => t._neighbours.Select(n => n == null ? -1 : n._ID).ToArray()));
		Assert.Equal(triangles, Enumerable.Range(0, mb._meshFilter.Count).Select(Triangles));
		Tile loaded = mb._tiles[3];
		// Texture, side and navigation flags load back; with canNav false the navpoint is left
		// Untagged.
		Assert.Equal((4, true, false, "Untagged"), (loaded._textureID, loaded._noSides, loaded.canNav, loaded._navpoint.gameObject.tag));
		Assert.Equal(4, LevelManager.inst.levelPoints);

		Tile first = mb._tiles[0];
		first.SetNeighbourIDs();
		// Neighbour IDs are saved per slot, with -1 for an empty slot. a has water in slot 0 (ID
		// 2), b in slot 2 (ID 1) and nothing at -x.
		Assert.Equal((2, 1, -1), (first._neighbourIDs[0], first._neighbourIDs[2], first._neighbourIDs[6]));
		first._neighbours = new Tile[8];
		first.SetNeighboursFromIDs();
		Assert.Equal((mb._tiles[2], mb._tiles[1]), (first._neighbours[0], first._neighbours[2]));
	}

	[Fact]
	public void PaintToolbarShowsCategoriesAndTheOpenTabsSamples()
	{
		UIToolbarPaint paint = scene.paint;
		LevelManager.inst.currentMeshID = 5;
		// With current mesh 5, the tabs are DIRT, GRASS and STONE, and a fourth tab object is
		// hidden. Populating opens GRASS and resets both mesh IDs to 0.
		paint.PopulateInitial();
		Assert.Equal(new[] { "DIRT", "GRASS", "STONE" }, paint.tabsList.Take(3).Select(t => t.tabName));
		Assert.False(paint.tabsList[3].gameObject.activeSelf);
		Assert.Equal(("GRASS", true, false), (paint.cachedTabItem.tabName, paint.tabsList[1].highlight.activeSelf, paint.tabsList[0].highlight.activeSelf));
		Assert.Equal((0, 0), (LevelManager.inst.currentMeshID, LevelManager.inst.lastMeshID));
		LevelManager.inst.currentMeshID = 1;
		paint.PopulateSamples();
		// The open tab lists its samples, and the current paint's sample takes the key focus and
		// is marked current.
		Assert.Equal(new[] { "Grass", "Grass Dark", "Grass Dry" }, paint.samples.Where(s => s.gameObject.activeSelf).Select(s => s.description));
		Assert.Same(paint.samples[1].keys, paint.container.currentControl);
		Assert.Equal((MeshPriotiry.Second, true), (paint.samples[1].tint, paint.samples[1].isCurrent));

		paint.cachedTabItem = paint.tabsList[2];
		paint.container.SetCurrentControl(null);
		LevelManager.inst.currentMeshID = 0;
		paint.PopulateSamples();
		// After switching to the STONE tab with no focused control, the first sample takes focus.
		Assert.Equal(new[] { "Stone", "Cobbles" }, paint.samples.Where(s => s.gameObject.activeSelf).Select(s => s.description));
		Assert.Same(paint.samples[0].keys, paint.container.currentControl);
	}

	[Fact]
	public void ClickingATabOpensItAndASampleMakesItsPaintCurrent()
	{
		UIToolbarPaint paint = scene.paint;
		paint.PopulateInitial();
		paint.PopulateSamples();
		paint.tabsList[2].SendMessage("OnClick");
		Assert.Equal((paint.tabsList[2], true, false), (paint.cachedTabItem, paint.tabsList[2].highlight.activeSelf, paint.tabsList[1].highlight.activeSelf));
		Assert.Equal(new[] { "Stone", "Cobbles" }, paint.samples.Where(s => s.gameObject.activeSelf).Select(s => s.description));
		paint.samples[1].SendMessage("OnClick");
		// Clicking the Cobbles sample sets both the current and the last mesh ID to 6 and gives
		// that sample focus.
		Assert.Equal((6, 6), (LevelManager.inst.currentMeshID, LevelManager.inst.lastMeshID));
		Assert.Same(paint.samples[1].keys, paint.container.currentControl);
		paint.PopulateSamples();
		Assert.True(paint.samples[1].isCurrent && !paint.samples[0].isCurrent);
	}
}
