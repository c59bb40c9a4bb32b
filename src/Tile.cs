/*
 * Manages one editable terrain tile. It stores the tile's bottom and top centres, builds a top
 * quad and up to four Side objects from them, and hands the result to MeshBuilder. It links the
 * tile to its eight neighbours by raycasts, by a sphere overlap or by stored IDs, and uses those
 * links to set how much of each side is visible. Create and Load paint the tile and build its
 * quads before neighbours are linked, because culling and registration need the sides to exist.
 * GrowHeight, Lift and Lower change the geometry, re-cull, rebuild the mesh, move any prop or
 * marker, and flag a path rescan and unsaved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

public class Tile : MonoBehaviour {
	public TileGeoType _geoType;
	public bool _noTop;
	public bool _noSides;
	public bool _isDirty;
	public int _ID;
	public int _layer;
	public bool _layerOff;
	public TileType _Type;
	public TileMenuProp _menuProp;
	public bool _obscure;
	public int _textureID;
	public Transform _transform;
	public Collider _collider;
	/// <summary>
	/// Transform for attached content; no method here reads or writes it.
	/// </summary>
	public Transform _attatchement;
	public Prop _props;
	public Prop _blockedByProp;
	public GameObject[] _navpointVisuals;
	/// <summary>
	/// Pathfinding graph node under the navpoint, looked up lazily by SetWalkable and CheckNode and
	/// then reused.
	/// </summary>
	public GraphNode _node;
	public Marker _marker;

	public float _height;
	public Renderer _mask;
	public Renderer _highlight;
	public Renderer _selected;

	/// <summary>
	/// Marker just above the top face; Load and GrowHeight keep it 0.02 above _centerTop.
	/// </summary>
	public Transform _navpoint;
	public Transform _makerPlayerSpawn;

	public MeshMaterial _meshMaterial;
	public Block _block;
	public int _meshID;
	public int _meshBlockID;

	/// <summary>
	/// Half-width of the top quad. BuildQuads and UpdateQuads set it to width minus bevelWidth
	/// (0.45) only for beveled tiles, and the field keeps that value afterwards.
	/// </summary>
	private float topWidth = 0.5f;
	private float width = 0.5f;
	private float bevelWidth = 0.05f;

	public TileSideType _sideType = TileSideType.Beveled;
	/// <summary>
	/// Bit mask with only bit 5 set, i.e. physics layer 5; the raycasts in this class use
	/// LevelManager's mask instead.
	/// </summary>
	private LayerMask tileMask = 1 << 5;

	public bool _visible = true;

	/// <summary>
	/// Bottom and top centres in world space define the tile's vertical span; height is always
	/// _centerTop.y minus _centerBottom.y.
	/// </summary>
	public Vector3 _centerBottom = Vector3.zero;
	public Vector3 _centerTop = Vector3.zero;

	public bool canNav = true;

	public List<Quad> _quads = new List<Quad>();
	/// <summary>
	/// Eight neighbour slots around the tile. Even slots 0, 2, 4 and 6 are the cardinal directions
	/// that own _sides[slot / 2], and the opposite of slot i is (i + 4) mod 8.
	/// </summary>
	public Tile[] _neighbours = new Tile[8];
	/// <summary>
	/// Saved form of _neighbours: each entry is a neighbour's _ID, or -1 for an empty slot.
	/// </summary>
	public int[] _neighbourIDs = new int[8];
	/// <summary>
	/// Per slot, true when that neighbour is water or lava; cardinal entries make the matching side
	/// beveled.
	/// </summary>
	public bool[] _neighboursWater = new bool[8];
	/// <summary>
	/// Per slot, true when a tile on the same layer sits within half a unit of this top in that
	/// direction, which forbids a jump there.
	/// </summary>
	public bool[] _noJump = new bool[8];

	/// <summary>
	/// Side geometry indexed Front, Right, Back, Left, matching neighbour slots 0, 2, 4 and 6.
	/// </summary>
	public Side[] _sides = new Side[4];
	[System.NonSerialized]
	int _meshSideID = -1;

	/// <summary>
	/// Vertex tint by water depth for SetQuadWaterColour: indices 0 and 1 are white, 2 to 4 darken
	/// in steps of 0.25, and 5 and 6 are black.
	/// </summary>
	private Color[] waterDepthColors = new Color[]{
		Color.white,
		 Color.white, 
		 new Color(0.75f, 0.75f, 0.75f), 
		 new Color(0.5f, 0.5f, 0.5f), 
		 new Color(0.25f, 0.25f, 0.25f), 
		 Color.black, 
		 Color.black
	};

	/// <summary>
	/// Shared across all tiles; each Create, CreateFromCopy or CreateStepsTile takes the next value
	/// as its _ID.
	/// </summary>
	public static int _counter = 0;

	/// <summary>
	/// Returns the prop placed on this tile if there is one, otherwise the prop that blocks it,
	/// otherwise null.
	/// </summary>
	public Prop AttachedProp
	{
		get
		{
			if(_props != null)
			{
				return _props;
			}
			else if(_blockedByProp != null)
			{
				return _blockedByProp;
			}

			return null;
		}
	}

	/// <summary>
	/// Seams are shown unless a blocking prop exists, in which case that prop's tileSeams setting
	/// decides.
	/// </summary>
	public bool showTileSeams
	{
		get
		{
			if(_blockedByProp == null)
			{
				return true;
			}
			return _blockedByProp.tileSeams;
		}
	}

	/// <summary>
	/// Caches the transform and, for everything but bridges and steps, parents the tile under
	/// MeshBuilder's root and takes the current edit layer. The no-jump flags are reset and the
	/// mask and selection renderers hidden.
	/// </summary>
	void Awake () 
	{
		_transform = transform;

		if(_Type != TileType.Bridge && _Type != TileType.Steps)
		{
			if(MeshBuilder.inst != null)
			{
				_transform.parent = MeshBuilder.inst._tilesRoot;
				_layer = MeshBuilder.inst.currentMeshLayer;
			}
		}
		_noJump = new bool[8];
		ClearNoJump();
		_mask.enabled = false;
		ShowSelected(false);
	}

	/// <summary>
	/// Chooses a starting height by type: Normal uses half of LevelManager.sculptHeight, lava 0.25
	/// and water 0.35. Bridges and steps take their span from the navpoint instead. Nothing happens
	/// without a LevelManager.
	/// </summary>
	public void Instantiate(bool rebuild = true)
	{
		if(LevelManager.inst != null)
		{
			if(_Type == TileType.Normal)
			{

				Create(_transform.position, LevelManager.inst.sculptHeight * 0.5f, rebuild);
			}
			else if(_Type == TileType.Lava)
			{
				Create(_transform.position, 0.25f, rebuild);
			}
			else if(_Type == TileType.Water)
			{
				Create(_transform.position, 0.35f, rebuild);
			}
			else if(_Type == TileType.Bridge || _Type == TileType.Steps)
			{
				CreateStepsTile(_transform.position);
			}
			ShowHighlight(false);
		}
	}

	/// <summary>
	/// Takes the source tile's mesh, block and span height. It passes rebuild as false, so the copy
	/// registers with MeshBuilder without forcing a mesh rebuild.
	/// </summary>
	public void InstantiateCopy(Tile fromTile)
	{
		if(LevelManager.inst != null)
		{
			_meshID = fromTile._meshID;
			_meshBlockID = fromTile._meshBlockID;
			CreateFromCopy(_transform.position, fromTile._centerTop.y - fromTile._centerBottom.y, false);
			ShowHighlight(false);
		}
	}

	/// <summary>
	/// Restores a deserialized tile: scale comes from the stored centres, the tile is repainted as
	/// new so nothing is marked unsaved, and it is registered with MeshBuilder. Neighbours are
	/// linked later by SetNeighbours and CullAfterLoad.
	/// </summary>
	public void Load(bool rebuild = true)
	{
		name = string.Format("Tile_{0}_{1}", _Type, _ID);
		ShowHighlight(false);
		_transform.localScale = new Vector3(1f, _height, 1f);
		// This assignment replaces the one above, so the y scale always equals the span between
		// the centres.
		_transform.localScale = new Vector3(1f, _centerTop.y - _centerBottom.y, 1f);
		_navpoint.position = _centerTop + new Vector3(0f, 0.02f, 0f);
		// Inverse scaling keeps the navpoint 0.1 units tall in world space; for a span of 2 the
		// local y is 0.05.
		_navpoint.localScale = new Vector3(0.1f, 0.1f / _transform.localScale.y, 0.1f);

		_isDirty = true;
		// Fresh empty sides, so BuildQuads below creates new Side objects instead of keeping stale
		// ones.
		_sides = new Side[4];
		if(_Type == TileType.Normal)
		{
			PaintTile(_meshID, _meshBlockID, true);
		}
		else if(_Type == TileType.Lava)
		{
			PaintTile(MeshBuilder.inst.lavaMeshID, 0, true);
		}
		else if(_Type == TileType.Water)
		{
			PaintTile(MeshBuilder.inst.waterMeshID, 0, true);
			BoxCollider box = GetComponent<BoxCollider>();
			if(box != null)
			{
				// Re-centres the water collider on the tile's pivot.
				box.center = new Vector3(0f, 0f, 0f);
			}
		}


		if(!canNav)
		{
			// Removing the tag excludes this navpoint from anything that searches by tag.
			_navpoint.gameObject.tag = "Untagged";
		}
			
		BuildQuads();
		MeshBuilder.inst.AddTile(this, rebuild);
		if(LevelManager.inst != null)
		{
			LevelManager.inst.AddPoints(1);
		}
	}

	/// <summary>
	/// Sets walkability on the nearest pathfinding node, looking it up once and caching it. Lava
	/// tiles are skipped, and if no node is found the call does nothing.
	/// </summary>
	public void SetWalkable(bool canWalk)
	{
		if(_Type == TileType.Lava)
		{
			return;
		}
		if(_node == null)
		{
			_node = AstarPath.active.GetNearest(_navpoint.position).node;
		}
		if(_node != null)
		{
			_node.Walkable = canWalk;
		}
	}

	public bool CheckNode()
	{
		if(_node == null)
		{
			_node = AstarPath.active.GetNearest(_navpoint.position).node;
		}
		return _node != null;
	}

	/// <summary>
	/// Index 0 is the blocked visual and index 1 the walkable one. A prop that blocks pathfinding
	/// or an unwalkable node shows index 0. The method assumes two entries when the array is
	/// non-empty.
	/// </summary>
	public void ShowNavVisuals(bool state)
	{
		if(_navpointVisuals.Length > 0)
		{
			if(state)
			{
				if(_blockedByProp != null && _blockedByProp.blocksPathfinding)
				{
					_navpointVisuals[0].SetActive(true);
					_navpointVisuals[1].SetActive(false);
				}
				else if(_node != null && !_node.Walkable)
				{
					_navpointVisuals[0].SetActive(true);
					_navpointVisuals[1].SetActive(false);
				}
				else
				{
					_navpointVisuals[0].SetActive(false);
					_navpointVisuals[1].SetActive(true);
				}
			}
			else
			{
				_navpointVisuals[0].SetActive(false);
				_navpointVisuals[1].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Neighbours must be resolved from saved IDs before CullSides can compare spans, and quads are
	/// regenerated afterwards so they use the culled side state.
	/// </summary>
	public void CullAfterLoad()
	{
		SetNeighbours();
		CullSides();
		UpdateQuads();

		if(GM.inst.state == GameState.Menu)
		{
			// In the menu state, each side with no cardinal neighbour in slot i * 2 is re-shaped
			// by the Side methods called below.
			for(int i = 0; i < _sides.Length; i ++)
			{
				if(_neighbours[i * 2] == null && _sides[i] != null)
				{
					_sides[i].ReHeightSide2(1f, 0);
					_sides[i].DropBottomSB(0, 2.1f, this, false);
				}
			}
		}
	}

	/// <summary>
	/// Selects the mesh material and block for the tile and marks it dirty. User repaints pass
	/// isNewTile false, which marks the level unsaved and queues the old mesh ID, plus mesh 3 when
	/// that ID is below 3, for rebuilding.
	/// </summary>
	public void PaintTile(int mID, int bID, bool isNewTile = false)
	{
		if(!isNewTile)
		{
			AdventureManager.inst.SetUnsaved();
			MeshBuilder.inst.dirtyMeshes.Add(_meshID);
			if(_meshID < 3)
			{
				MeshBuilder.inst.dirtyMeshes.Add(3);
			}
		}
		if(_Type == TileType.Normal)
		{
			// The mesh ID is clamped into the current theme's material list; an ID of 99 with 10
			// materials becomes 9.
			_meshID = Mathf.Clamp(mID, 0, ThemeManager.inst.currentTheme.meshMaterials.Count - 1);
			_meshBlockID = Mathf.Clamp(bID, 0, _meshMaterial.blocks.Count - 1);
			_meshBlockID = 0;
			_meshMaterial = ThemeManager.inst.currentTheme.meshMaterials[_meshID];
			_block = _meshMaterial.blocks[_meshBlockID];
			// Grass tiles record the index of the theme's default dirt material for their sides.
			if(_meshMaterial.category == MaterialCategories.Grass)
			{
				_meshSideID = ThemeManager.inst.currentTheme.meshMaterials.IndexOf(ThemeManager.inst.currentTheme.defaultDirt);
			}
		}
		else
		{
			// Lava, water and other types keep the given ID unclamped and always use block 0.
			_meshID = mID;
			_meshBlockID = 0;
		}
		_isDirty = true;

	}

	public void ShowHighlight(bool state)
	{
		if(_highlight != null)
		{
			_highlight.enabled = state;
		}
	}

	public void ShowSelected(bool state)
	{
		if(_selected != null)
		{
			_selected.enabled = state;
		}
	}

	/// <summary>
	/// Steps and bridge tiles have a fixed nominal height of 0.15, but their top comes from the
	/// navpoint. Links to old neighbours are removed without re-culling them and the slot array is
	/// replaced. A path rescan is requested.
	/// </summary>
	public void CreateStepsTile(Vector3 pos)
	{
		_ID = _counter++;

		_centerBottom = pos;
		_height = 0.15f;
		_centerTop = _navpoint.transform.position;
		ClearNeighbours(false);
		_neighbours = new Tile[8];
		LevelManager.inst.dirtyPathScan = true;

	}

	/// <summary>
	/// Re-reads the span from the current transform and navpoint, then detaches the tile from its
	/// neighbours, re-culling them, and starts with empty slots.
	/// </summary>
	public void AdjustBridgeTile()
	{
		_centerBottom = _transform.position;
		_centerTop = _navpoint.transform.position;
		ClearNeighbours();
		_neighbours = new Tile[8];
	}

	/// <summary>
	/// Builds a brand-new tile whose span is height units above pos. The order matters: the tile is
	/// painted and its quads built before FindNeighbours, because FindNeighbours culls sides and
	/// registers the tile with MeshBuilder.
	/// </summary>
	public void Create(Vector3 pos, float height, bool rebuild = true)
	{
		_ID = _counter++;

		_centerBottom = pos;
		_height = height;
		_centerTop = new Vector3(_centerBottom.x, _centerBottom.y + height, _centerBottom.z);
		_transform.localScale = new Vector3(1f, height, 1f);

		_neighbours = new Tile[8];


		_sides = new Side[4];
		if(_Type == TileType.Normal)
		{
			PaintTile(LevelManager.inst.currentMeshID, LevelManager.inst.currentMeshBlockID, true);
		}
		else if(_Type == TileType.Lava)
		{
			PaintTile(MeshBuilder.inst.lavaMeshID, 0, true);
		}
		else if(_Type == TileType.Water)
		{
			PaintTile(MeshBuilder.inst.waterMeshID, 0, true);
			BoxCollider box = GetComponent<BoxCollider>();
			if(box != null)
			{
				box.center = new Vector3(0f, 0f, 0f);
			}
		}

		name = string.Format("Tile_{0}_{1}", _Type, _ID);
			
		BuildQuads();
		FindNeighbours(rebuild);
		LevelManager.inst.dirtyPathScan = true;

		AdventureManager.inst.SetUnsaved();
		UIEditorStats.inst.UpdateStats();
	}

	/// <summary>
	/// Same sequence as Create but keeps the copied mesh IDs. It paints as a user edit, so the
	/// level is marked unsaved and the mesh is queued for rebuilding.
	/// </summary>
	public void CreateFromCopy(Vector3 pos, float height, bool rebuild = true)
	{
		_ID = _counter++;

		_centerBottom = pos;
		_height = height;
		_centerTop = new Vector3(_centerBottom.x, _centerBottom.y + height, _centerBottom.z);
		_transform.localScale = new Vector3(1f, height, 1f);

		_neighbours = new Tile[8];

		_sides = new Side[4];
		PaintTile(_meshID, _meshBlockID, false);

		name = string.Format("Tile_{0}_{1}", _Type, _ID);

		BuildQuads();
		FindNeighbours(rebuild);
		LevelManager.inst.dirtyPathScan = true;

		AdventureManager.inst.SetUnsaved();
	}

	/// <summary>
	/// Recreates the quad list from scratch: a flat top quad at _centerTop, plus new Side objects
	/// for Normal tiles unless the block is top-only or _noSides is set. Only sides whose
	/// visibility is not the default value add their quads to the list.
	/// </summary>
	public void BuildQuads()
	{
		_quads = new List<Quad>();


		switch(_geoType)
		{
		case TileGeoType.Single:
			if(_sideType == TileSideType.Beveled)
			{
				// With width 0.5 and bevel 0.05 the top quad spans 0.45 each way from the centre,
				// leaving room for the bevel.
				topWidth = width - bevelWidth;
				Quad topQ = new Quad(this);

				topQ.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
				topQ.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
				topQ.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
				topQ.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
				topQ.face = TileFace.Top;
				_quads.Add(topQ);
				// UVs are set from the bottom centre, so texture placement depends on grid
				// position and not on height.
				topQ.SetTopUV(_centerBottom);

				if(!_block.justTop && !_noSides && _Type == TileType.Normal)
				{
					Side newSide = new Side(this);
					_sides[0] = newSide.Create(TileSideType.Beveled, TileFace.Front, _centerBottom, _centerTop.y, width, bevelWidth);
					newSide = new Side(this);
					_sides[1] = newSide.Create(TileSideType.Beveled, TileFace.Right, _centerBottom, _centerTop.y, width, bevelWidth);
					newSide = new Side(this);
					_sides[2] = newSide.Create(TileSideType.Beveled, TileFace.Back, _centerBottom, _centerTop.y, width, bevelWidth);
					newSide = new Side(this);
					_sides[3] = newSide.Create(TileSideType.Beveled, TileFace.Left, _centerBottom, _centerTop.y, width, bevelWidth);
				}
			}
			else
			{
				Quad topQ = new Quad(this);

				topQ.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
				topQ.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
				topQ.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
				topQ.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
				topQ.face = TileFace.Top;
				_quads.Add(topQ);
				topQ.SetTopUV(_centerBottom);

				if(!_block.justTop && !_noSides && _Type == TileType.Normal)
				{
					Side newSide = new Side(this);
					// Non-beveled tiles bevel only the cardinal sides that face water or lava.
					_sides[0] = newSide.Create(_neighboursWater[0] ? TileSideType.Beveled : TileSideType.Normal, TileFace.Front, _centerBottom, _height, width, bevelWidth);
					newSide = new Side(this);
					_sides[1] = newSide.Create(_neighboursWater[2] ? TileSideType.Beveled : TileSideType.Normal, TileFace.Right, _centerBottom, _height, width, bevelWidth);
					newSide = new Side(this);
					_sides[2] = newSide.Create(_neighboursWater[4] ? TileSideType.Beveled : TileSideType.Normal, TileFace.Back, _centerBottom, _height, width, bevelWidth);
					newSide = new Side(this);
					_sides[3] = newSide.Create(_neighboursWater[6] ? TileSideType.Beveled : TileSideType.Normal, TileFace.Left, _centerBottom, _height, width, bevelWidth);
				}
			}
			break;
		}

		// Side quads are appended after the top quad, so the top quad is always at index 0 of the
		// list.
		Side side = null;
		for(int i = 0; i < _sides.Length; i ++)
		{
			side = _sides[i];
			if(side != null)
			{
				if(side._visible != default(Visibility))
				{
					for(int y = 0; y < side._quads.Count; y ++)
					{
						_quads.Add(side._quads[y]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Refreshes geometry after a span change while keeping the existing Side objects and their
	/// types. Unlike BuildQuads, the non-beveled path honours _noTop by leaving out the top quad.
	/// </summary>
	public void UpdateQuads()
	{
		_quads = new List<Quad>();

		switch(_geoType)
		{
		case TileGeoType.Single:

			if(_sideType == TileSideType.Beveled)
			{
				topWidth = width - bevelWidth;
				Quad topQ = new Quad(this);

				topQ.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
				topQ.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
				topQ.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
				topQ.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
				topQ.face = TileFace.Top;
				topQ.SetTopUV(_centerBottom);
				_quads.Add(topQ);

				if(_sides[0] != null)
				{
					_sides[0].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[1] != null)
				{
					_sides[1].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[2] != null)
				{
					_sides[2].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[3] != null)
				{
					_sides[3].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
			}
			else
			{
				if(!_noTop)
				{
					Quad topQ = new Quad(this);
					topQ.p1 = _centerTop + new Vector3(-topWidth, 0f, topWidth);
					topQ.p2 = _centerTop + new Vector3(topWidth, 0f, topWidth);
					topQ.p3 = _centerTop + new Vector3(topWidth, 0f, -topWidth);
					topQ.p4 = _centerTop + new Vector3(-topWidth, 0f, -topWidth);
					topQ.face = TileFace.Top;
					topQ.SetTopUV(_centerBottom);
					_quads.Add(topQ);
				}
				if(_sides[0] != null)
				{
					_sides[0].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[1] != null)
				{
					_sides[1].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[2] != null)
				{
					_sides[2].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
				if(_sides[3] != null)
				{
					_sides[3].Update(_centerBottom, _centerTop.y, width, bevelWidth);
				}
			}
			break;
		}
		foreach(Side side in _sides)
		{
			if(side != null)
			{
				if(side._visible != default(Visibility))
				{
					foreach(Quad q in side._quads)
					{
						_quads.Add(q);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds neighbour links from saved IDs, treating each ID as an index into MeshBuilder's
	/// tile list. An ID beyond the list leaves the slot empty and raises AdventureManager's error
	/// flag.
	/// </summary>
	public void SetNeighbours()
	{
		_neighbours = new Tile[8];
		for(int i = 0; i < _neighbourIDs.Length; i++)
		{
			if(_neighbourIDs[i] > -1)
			{
				if(_neighbourIDs[i] < MeshBuilder.inst._tiles.Count)
				{
					_neighbours[i] = MeshBuilder.inst._tiles[_neighbourIDs[i]];
				}
				else
				{
					AdventureManager.inst.errorNeighbours = true;
				}
			}
		}
	}

	/// <summary>
	/// Only Normal tiles with all eight slots are checked. Water flags are refreshed for every
	/// slot, and only when a cardinal neighbour is water or lava are the side types updated and the
	/// quads rebuilt.
	/// </summary>
	public void ScanWaterNeighbours()
	{
		if(_Type != TileType.Normal)
		{
			return;
		}

		if(_neighbours.Length < 8)
		{
			return;
		}
		bool found = false;
		for(int i = 0; i < 8; i ++)
		{
			if(_neighbours[i] != null)
			{
				if(_neighbours[i]._Type == TileType.Water || _neighbours[i]._Type == TileType.Lava)
				{
					_neighboursWater[i] = true;
					found = true;
				}
				else
				{
					_neighboursWater[i] = false;
				}
			}
			else
			{
				_neighboursWater[i] = false;
			}
		}

		if(found)
		{
			found = false;
			for(int i = 0; i < 8; i += 2)
			{
				// Slot i maps to side i / 2, so slots 0, 2, 4 and 6 map to sides 0 to 3.
				if(_sides.Length > i / 2 && _sides[i / 2] != null)
				{
					if(_neighboursWater[i])
					{
						_sides[i / 2]._type = TileSideType.Beveled;
						found = true;
					}
					else
					{
						_sides[i / 2]._type = TileSideType.Normal;
					}
				}
				else
				{
					Debug.Log("No sides for " + _ID + " at id " + i);
				}
			}
			if(found)
			{
				BuildQuads();
			}
		}
	}

	/// <summary>
	/// Casts eight rays straight down from y 20 at each offset position; a length of 21 reaches y
	/// -1. A hit counts only for a tile on the same layer that is not a bridge or steps, and the
	/// link is made in both directions.
	/// </summary>
	public void FindNeighbours(bool rebuild = true)
	{
		Vector3 startPos = new Vector3(_centerBottom.x, 20f, _centerBottom.z);



		Ray r = new Ray();
		RaycastHit hit;

		for(int i = 0; i < 8; i++)
		{
			r.origin = startPos + TileHelper.offsets[i];
			r.direction = -Vector3.up;
			if(Physics.Raycast(r, out hit, 21f, (int)LevelManager.inst.selectionMaskCraft))
			{
				if(hit.collider.CompareTag("Tile"))
				{
					Tile t = hit.collider.GetComponent<Tile>();
					if(t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
					{
						// Opposite slot wraps around: slot 5 gives 9, which becomes 1.
						int oppositeSlot = i + 4;
						if(oppositeSlot > 7)
						{
							oppositeSlot -= 8;
						}
						_neighbours[i] = t;
						t.SetNeighbour(oppositeSlot, this);
					}
					else
					{
						uTools.LogWarning("wrong layer?", Color.red);
					}
				}
			}
			else
			{
				uTools.LogWarning("No neighbours " + _ID, Color.red);
			}
		}

		// Bridges and steps are neither culled nor registered here; Normal, water and lava tiles
		// are culled and added to MeshBuilder.
		if(_Type != TileType.Bridge && _Type != TileType.Steps)
		{
			CullSides();
			MeshBuilder.inst.AddTile(this, rebuild);
		}
	}

	/// <summary>
	/// Same two-way linking as FindNeighbours, but without culling, registration or the
	/// missing-neighbour warning, so callers must cull and rebuild themselves.
	/// </summary>
	public void FindNeighboursQuick()
	{
		Vector3 startPos = new Vector3(_centerBottom.x, 20f, _centerBottom.z);



		Ray r = new Ray();
		RaycastHit hit;

		for(int i = 0; i < 8; i++)
		{
			r.origin = startPos + TileHelper.offsets[i];
			r.direction = -Vector3.up;
			if(Physics.Raycast(r, out hit, 21f, (int)LevelManager.inst.selectionMaskCraft))
			{
				if(hit.collider.CompareTag("Tile"))
				{
					Tile t = hit.collider.GetComponent<Tile>();
					if(t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
					{
						int oppositeSlot = i + 4;
						if(oppositeSlot > 7)
						{
							oppositeSlot -= 8;
						}
						_neighbours[i] = t;
						t.SetNeighbour(oppositeSlot, this);
					}
					else
					{
						uTools.LogWarning("wrong layer?", Color.red);
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds neighbours with a radius-1 sphere at the top centre instead of rays, and gets each
	/// slot from the relative position of the two tops. A count above 1 is required because the
	/// sphere normally includes this tile's own collider, which the loop skips.
	/// </summary>
	public void FindNeighboursSphere(bool rebuild = true)
	{
		int foundCount = 0;
		var hitColliders = Physics.OverlapSphere(_centerTop, 1f, (int)LevelManager.inst.selectionMaskCraft);

		if(hitColliders.Length > 1)
		{
			foreach(Collider c in hitColliders)
			{
				if(_collider != c && c.CompareTag("Tile"))
				{
					Tile t = c.GetComponent<Tile>();
					if(t != null && t._layer == _layer && t._Type != TileType.Bridge && t._Type != TileType.Steps)
					{

						int i = TileHelper.GetNeighbourID(_centerTop, t._centerTop);
						int oppositeSlot = i + 4;
						if(oppositeSlot > 7)
						{
							oppositeSlot -= 8;
						}
						_neighbours[i] = t;
						t.SetNeighbour(oppositeSlot, this);
						foundCount++;
					}
					else
					{
						uTools.LogWarning("wrong layer?", Color.red);
					}
				}
			}
		}
		else
		{
			uTools.LogWarning("No neighbours " + _ID + " - " + hitColliders.Length, Color.red);
		}

		if(_Type != TileType.Bridge && _Type != TileType.Steps)
		{
			CullSides();
			MeshBuilder.inst.AddTile(this, rebuild);
		}
	}

	/// <summary>
	/// Rays start half a unit above the top and are one unit long, so only same-layer tiles whose
	/// surface lies within 0.5 above or below this top block jumping. Both tiles get the flag, and
	/// each of this tile's slots is cleared first.
	/// </summary>
	public void FindNoJumpNeighbours()
	{
		Vector3 startPos = new Vector3(_centerTop.x, _centerTop.y + 0.5f, _centerTop.z);

		Ray r = new Ray();
		RaycastHit hit;

		for(int i = 0; i < 8; i++)
		{
			_noJump[i] = false;
			r.origin = startPos + TileHelper.offsets[i];
			r.direction = -Vector3.up;
			if(Physics.Raycast(r, out hit, 1f, (int)LevelManager.inst.selectionMaskCraft))
			{
				if(hit.collider.CompareTag("Tile"))
				{
					Tile t = hit.collider.GetComponent<Tile>();
					if(t != null && t._layer == _layer)
					{

						int oppositeSlot = i + 4;
						if(oppositeSlot > 7)
						{
							oppositeSlot -= 8;
						}
						_noJump[i] = true;
						t._noJump[oppositeSlot] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts occupied slots among all eight, diagonals included, leaving out water and lava
	/// neighbours.
	/// </summary>
	public int GetNeighbourCount()
	{
		int count = 0;
		for(int i = 0; i < _neighbours.Length; i++)
		{
			if(_neighbours[i] != null)
			{
				if(_neighbours[i]._Type != TileType.Lava && _neighbours[i]._Type != TileType.Water)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Tiles off the current edit layer lose their collider, selection and highlight, and their
	/// prop and marker are hidden. Returning to the layer restores the collider, prop and marker
	/// only if the collider was off, so repeated calls on a visible tile change nothing.
	/// </summary>
	public void SetVisibilityByLayer()
	{
		if(_layer != MeshBuilder.inst.currentMeshLayer)
		{
			
			_collider.enabled = false;
			_selected.enabled = false;
			_highlight.enabled = false;
			_layerOff = true;
			if(_props != null)
			{
				_props.gameObject.SetActive(false);
			}
			if(_marker != null)
			{
				_marker.gameObject.SetActive(false);
			}

		}
		else
		{
			if(!_collider.enabled)
			{
				_collider.enabled = true;
				_layerOff = false;
				if(_props != null)
				{
					_props.gameObject.SetActive(true);
				}
				if(_marker != null)
				{
					_marker.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Sets only this tile's slot; callers handle the reverse link.
	/// </summary>
	public void SetNeighbour (int id, Tile t) 
	{
		_neighbours[id] = t;
	}

	/// <summary>
	/// Decides how much of each side to draw from the cardinal neighbour in slot i * 2 and that
	/// neighbour's facing side, (i + 2) mod 4. Missing sides are skipped and a neighbour array
	/// shorter than 8 stops the loop.
	/// </summary>
	public void CullSides()
	{
		if(_sides.Length == 0)
		{
			return;
		}
		
		for(int i = 0; i < 4; i ++)
		{
			if(_sides[i] == null)
			{
				continue;
			}
			if(_neighbours.Length < 8)
			{
				Debug.Log(name + " has only " + _neighbours.Length + " neighbours!!!");
				return;
			}
			if(_neighbours[i * 2] != null)
			{
				int facingSide = -1;
				if(i >= 2)
				{
					facingSide = i - 2;
				}
				else if(i == 0)
				{
					facingSide = 2;
				}
				else
				{
					facingSide = 3;
				}

				if(_neighbours[i * 2]._sides[facingSide] == null)
				{
					continue;
				}
				// Only when both tiles rest on the ground (bottom below 0.01) do their faces hide
				// each other. Equal spans make both sides partial; if one span lies inside the
				// other, the inner side is partial and the outer one is full above the inner top.
				// Spans where neither contains the other change nothing.
				if(_centerBottom.y < 0.01f && _neighbours[i*2]._centerBottom.y < 0.01f)
				{
					if(_centerBottom.y == _neighbours[i*2]._centerBottom.y && _centerTop.y == _neighbours[i*2]._centerTop.y)
					{
						if(_sides[i] != null)
						{
							_sides[i].UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
							if(_neighbours[i*2]._sides[facingSide] != null)
							{
								_neighbours[i*2]._sides[facingSide].UpdateVisibility(Visibility.Partial, _neighbours[i*2]._sideType, _neighbours[i*2]._centerBottom.y);
							}
						}
						else
						{
							Debug.Log(string.Format("ERROR: i {0}, i*2 {1}, sides {2}", i, i * 2, _sides.Length));
						}
					}
					else 
					{
						if(_centerBottom.y >= _neighbours[i*2]._centerBottom.y && _centerTop.y <= _neighbours[i*2]._centerTop.y)
						{
							// A cutoff of 0 is passed when the tops are equal, for example bottoms
							// 0 and tops 1 and 2 give a cutoff of 1, but tops 1 and 1 give 0.
							float cutoff = 0f;
							if(_centerTop.y < _neighbours[i*2]._centerTop.y)
							{
								cutoff = _centerTop.y;
							}
							_sides[i].UpdateVisibility(Visibility.Partial, _sideType, _centerBottom.y);
							if(_neighbours[i*2]._sides[facingSide] != null)
							{
								_neighbours[i*2]._sides[facingSide].UpdateVisibility(Visibility.Full, _neighbours[i*2]._sideType, cutoff);
							}
						}
						else if(_centerBottom.y <= _neighbours[i*2]._centerBottom.y && _centerTop.y >= _neighbours[i*2]._centerTop.y)
						{
							float cutoff = 0f;
							if(_centerTop.y > _neighbours[i * 2]._centerTop.y)
							{
								cutoff = _neighbours[i*2]._centerTop.y;
							}
							_sides[i].UpdateVisibility(Visibility.Full, _sideType, cutoff);
							if(_neighbours[i*2]._sides[facingSide] != null)
							{
								_neighbours[i*2]._sides[facingSide].UpdateVisibility(Visibility.Partial, _neighbours[i*2]._sideType, _centerBottom.y);
							}
						}
					}
				}
				else
				{
					// When either tile is raised off the ground, both facing sides are drawn in
					// full.
					_sides[i].UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
					_neighbours[i*2]._sides[facingSide].UpdateVisibility(Visibility.Full, _neighbours[i*2]._sideType, _neighbours[i*2]._centerBottom.y);
				}
			}
			else
			{
				_sides[i].UpdateVisibility(Visibility.Full, _sideType, _centerBottom.y);
			}
		}
	}

	/// <summary>
	/// Moves only the top by delta and refuses the change when the new top would not stay above the
	/// bottom and below 4.5. With bottom 0, top 1 and delta -0.5, the new span is 0.5 and the y
	/// scale 0.5. Non-Normal tiles are ignored.
	/// </summary>
	public void GrowHeight (float delta, bool rebuild = true) 
	{
		if(_Type != TileType.Normal)
		{
			return;
		}

		if(_props != null)
		{
			// Bridge, steps and traversable props need a resulting span of at least 1; top 1.5
			// with delta -1 gives 0.5, so the change is refused.
			if(_props.type == PropType.BRIDGE || _props.type == PropType.STEPS || _props.type == PropType.TRAVERSABLE)
			{
				if(_centerTop.y + delta - _centerBottom.y < 1f)
				{
					return;
				}
			}
		}

		if(delta < 0f && _props != null)
		{
			if(_props.requiredHeight > 0f)
			{
				// Shrinking is blocked once the current span is already at or below the prop's
				// required height.
				if(_centerTop.y - _centerBottom.y <= _props.requiredHeight)
				{
					return;
				}
			}
		}

		if(_centerTop.y + delta > _centerBottom.y && _centerTop.y + delta < 4.5f)
		{
			_centerTop += new Vector3(0f, delta, 0f);
			_transform.localScale = new Vector3(1f, _centerTop.y - _centerBottom.y, 1f);
			UpdateQuads();
			CullSides();
			_isDirty = true;
			_navpoint.position = _centerTop + new Vector3(0f, 0.02f, 0f);
			_navpoint.localScale = new Vector3(0.1f, 0.1f / _transform.localScale.y, 0.1f);

			// A top under 0.01 removes the tile through MeshBuilder instead of rebuilding it.
			if(_centerTop.y < 0.01f)
			{
				MeshBuilder.inst.RemoveTile(this, true, true);
			}
			else
			{
				if(rebuild)
				{
					MeshBuilder.inst.BuildMesh();
				}
				AdjustProps(delta);
			}

			LevelManager.inst.dirtyPathScan = true;
			AdventureManager.inst.SetUnsaved();
		}
	}

	/// <summary>
	/// Raises the whole tile by 0.5 while its top is below 4 and a 1.5-unit upward ray from the top
	/// hits nothing in the craft mask; otherwise an error is shown to the editor. Props and markers
	/// follow.
	/// </summary>
	public void Lift(bool rebuild = true)
	{
		if(_Type != TileType.Normal)
		{
			return;
		}

		if(_centerTop.y < 4f)
		{
			RaycastHit hit;
			if(!Physics.Raycast(_centerTop, Vector3.up, out hit, 1.5f, (int)LevelManager.inst.selectionMaskCraft))
			{
				_centerBottom += new Vector3(0f, 0.5f, 0f);
				_centerTop += new Vector3(0f, 0.5f, 0f);
				_transform.position += new Vector3(0f, 0.5f, 0f);
				UpdateQuads();
				CullSides();
				_isDirty = true;
				if(rebuild)
				{
					MeshBuilder.inst.BuildMesh();
				}
				AdjustProps(0.5f);
				LevelManager.inst.dirtyPathScan = true;
				AdventureManager.inst.SetUnsaved();
			}
			else
			{
				UIEditorErrorPanel.inst.AddError("CANNOT RAISE TILE FURTHER");
			}
		}
	}

	/// <summary>
	/// Lowers the whole tile by 0.5 while its bottom is above 0. The downward ray starts 0.1 below
	/// the bottom and uses no layer mask, so any collider within 1.5 units blocks the move unless
	/// it is tagged Ground.
	/// </summary>
	public void Lower(bool rebuild = true)
	{
		if(_Type != TileType.Normal)
		{
			return;
		}
		
		if(_centerBottom.y > 0f)
		{
			RaycastHit hit;
			Vector3 p = _centerBottom;
			p.y -= 0.1f;
			if(!Physics.Raycast(p, -Vector3.up, out hit, 1.5f) || hit.collider.CompareTag("Ground"))
			{
				_centerBottom -= new Vector3(0f, 0.5f, 0f);
				_centerTop -= new Vector3(0f, 0.5f, 0f);
				_transform.position -= new Vector3(0f, 0.5f, 0f);
				UpdateQuads();
				CullSides();
				_isDirty = true;
				if(rebuild)
				{
					MeshBuilder.inst.BuildMesh();
				}
				AdjustProps(-0.5f);
				LevelManager.inst.dirtyPathScan = true;
				AdventureManager.inst.SetUnsaved();
			}
			else
			{
				UIEditorErrorPanel.inst.AddError("CANNOT LOWER TILE FURTHER");
				uTools.Log("Hit " + hit.collider.name + " at " + hit.distance, Color.red);
			}
		}
	}

	/// <summary>
	/// Removes this tile from each neighbour's slots and, by default, re-culls those neighbours so
	/// their exposed sides reappear. This tile's own array is left as it is; callers replace it.
	/// </summary>
	public void ClearNeighbours(bool cullSides = true)
	{
		for(int i = 0; i < _neighbours.Length; i++)
		{
			if(_neighbours[i] != null)
			{

				for(int j = 0; j < _neighbours[i]._neighbours.Length; j++)
				{
					if(_neighbours[i]._neighbours[j] == this)
					{
						_neighbours[i]._neighbours[j] = null;
						if(cullSides)
						{
							_neighbours[i].CullSides();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Empties this tile's own slots without touching the neighbours' links back to it.
	/// </summary>
	public void ClearTileNeighboursOnError()
	{
		for(int i = 0; i < _neighbours.Length; i ++)
		{
			_neighbours[i] = null;
		}
	}

	/// <summary>
	/// A ground tile starts below 0.1 and has its top below 0.6, for example bottom 0 and top 0.5.
	/// </summary>
	public bool CheckGroundTile()
	{
		return _centerBottom.y < 0.1f && _centerTop.y < 0.6f;
	}

	/// <summary>
	/// A no-jump flag always forbids the jump. Otherwise an empty slot allows it, as does a drop of
	/// more than 1 (top 3 next to 1.5) or a solid tile next to water or lava.
	/// </summary>
	public bool CheckJump(int slot)
	{
		if(_noJump[slot])
		{
			return false;
		}
		if(_neighbours[slot] == null)
		{
			return true;
		}
		else
		{
			if(_neighbours[slot]._centerTop.y < _centerTop.y)
			{
				if(_centerTop.y - _neighbours[slot]._centerTop.y > 1f)
				{
					return true;
				}
			}

			if(_Type != TileType.Lava && _Type != TileType.Water)
			{
				if(_neighbours[slot]._Type == TileType.Lava || _neighbours[slot]._Type == TileType.Water)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Restores the array to eight entries if it is shorter, then clears every flag.
	/// </summary>
	public void ClearNoJump()
	{
		if(_noJump.Length < 8)
		{
			_noJump = new bool[8];
		}
		for(int i = 0; i < _noJump.Length; i ++)
		{
			_noJump[i] = false;
		}
	}

	/// <summary>
	/// A tile holds at most one prop, and a second attach is ignored while one is present. Restored
	/// props, with isNew true, do not mark the level unsaved.
	/// </summary>
	public void AttatchProp(Prop item, bool isNew = true)
	{
		if(_props == null)
		{
			_props = item;
			if(LevelManager.inst != null)
			{
				LevelManager.inst.dirtyPathScan = true;
			}
			if(!isNew)
			{
				AdventureManager.inst.SetUnsaved();
			}
		}
	}

	public void AttachMarker(Marker item, bool isNew = true)
	{
		_marker = item;
		_marker.tile = this;
		if(!isNew)
		{
			AdventureManager.inst.SetUnsaved();
		}
	}

	public void RemoveMarker()
	{
		_marker = null;
		AdventureManager.inst.SetUnsaved();
	}

	public void RemoveEnemyMarker()
	{
		_marker = null;
		AdventureManager.inst.SetUnsaved();
	}

	/// <summary>
	/// height indexes waterDepthColors, so it must be between 0 and 6; all four vertex colours of
	/// every quad get the same tint.
	/// </summary>
	public void SetQuadWaterColour(int height)
	{
		for(int i = 0; i < _quads.Count; i ++)
		{
			_quads[i].col1 = waterDepthColors[height];
			_quads[i].col2 = waterDepthColors[height];
			_quads[i].col3 = waterDepthColors[height];
			_quads[i].col4 = waterDepthColors[height];
		}
	}

	/// <summary>
	/// Only detaches when the given prop is the one attached.
	/// </summary>
	public void RemoveProp(Prop item)
	{
		if(_props == item)
		{
			_props = null;
			LevelManager.inst.dirtyPathScan = true;
			AdventureManager.inst.SetUnsaved();
		}
	}

	/// <summary>
	/// Carries the prop with a height change only if its new y stays above the bottom and at or
	/// below the top. Grounded props are instead placed at the bottom plus idealPosYFromTop. The
	/// prop's onTileChange callbacks then run, and markers always move by the full amount.
	/// </summary>
	void AdjustProps(float amount)
	{
		if(_props != null)
		{
			if(!_props.forceGrounded)
			{
				float newPosY = _props.transform.position.y + amount;
				if(newPosY > _centerBottom.y && newPosY <= _centerTop.y)
				{
					_props.transform.position += new Vector3(0f, amount, 0f);
				}
			}
			else
			{
				_props.transform.position = _centerBottom + new Vector3(0f, _props.idealPosYFromTop, 0f);
			}
			if(_props != null)
			{
				if(_props.onTileChange != null)
				{
					EventDelegate.Execute(_props.onTileChange);
				}
			}
		}
		if(_marker != null)
		{
			_marker.transform.position += new Vector3(0f, amount, 0f);
		}
		LevelManager.inst.dirtyPathScan = true;
		AdventureManager.inst.SetUnsaved();
	}

	/// <summary>
	/// Pushes the first quad of each side with no cardinal neighbour outward by 0.05 and lowers its
	/// top edge by the same amount. Each end is widened or pulled in by 0.05 depending on the
	/// adjacent diagonal and cardinal slots. It assumes the sides for those open slots exist.
	/// </summary>
	public void Expando()
	{
		float increment = 0.05f;
		float ratioA = 0f;
		float ratioB = 0f;
		float ratioC = 0f;

		if(_neighbours[0] == null)
		{
			ratioA = increment;
			ratioB = 0f;
			ratioC = 0f;
			if(_neighbours[7] == null && _neighbours[6] == null)
			{
				ratioB = -increment;
			}
			else if(_neighbours[7] != null)
			{
				ratioB = increment;
			}
			if(_neighbours[1] == null && _neighbours[2] == null)
			{
				ratioC = increment;
			}
			else if(_neighbours[1] != null)
			{
				ratioC = -increment;
			}

			_sides[0]._quads[0].p1.z += ratioA;
			_sides[0]._quads[0].p2.z += ratioA;
			_sides[0]._quads[0].p3.z += ratioA;
			_sides[0]._quads[0].p4.z += ratioA;

			_sides[0]._quads[0].p1.y -= ratioA;
			_sides[0]._quads[0].p2.y -= ratioA;

			_sides[0]._quads[0].p2.x += ratioB;
			_sides[0]._quads[0].p3.x += ratioB;

			_sides[0]._quads[0].p1.x += ratioC;
			_sides[0]._quads[0].p4.x += ratioC;
		}

		if(_neighbours[2] == null)
		{
			ratioA = increment;
			ratioB = 0f;
			ratioC = 0f;
			if(_neighbours[1] == null && _neighbours[0] == null)
			{
				ratioB = -increment;
			}
			else if(_neighbours[1] != null)
			{
				ratioB = increment;
			}
			if(_neighbours[3] == null && _neighbours[4] == null)
			{
				ratioC = increment;
			}
			else if(_neighbours[3] != null)
			{
				ratioC = -increment;
			}

			_sides[1]._quads[0].p1.x += ratioA;
			_sides[1]._quads[0].p2.x += ratioA;
			_sides[1]._quads[0].p3.x += ratioA;
			_sides[1]._quads[0].p4.x += ratioA;

			_sides[1]._quads[0].p1.y -= ratioA;
			_sides[1]._quads[0].p2.y -= ratioA;

			_sides[1]._quads[0].p2.z -= ratioB;
			_sides[1]._quads[0].p3.z -= ratioB;

			_sides[1]._quads[0].p1.z -= ratioC;
			_sides[1]._quads[0].p4.z -= ratioC;
		}

		if(_neighbours[4] == null)
		{
			ratioA = increment;
			ratioB = 0f;
			ratioC = 0f;
			if(_neighbours[3] == null && _neighbours[2] == null)
			{
				ratioB = -increment;
			}
			else if(_neighbours[3] != null)
			{
				ratioB = increment;
			}
			if(_neighbours[5] == null && _neighbours[6] == null)
			{
				ratioC = increment;
			}
			else if(_neighbours[5] != null)
			{
				ratioC = -increment;
			}

			_sides[2]._quads[0].p1.z -= ratioA;
			_sides[2]._quads[0].p2.z -= ratioA;
			_sides[2]._quads[0].p3.z -= ratioA;
			_sides[2]._quads[0].p4.z -= ratioA;

			_sides[2]._quads[0].p1.y -= ratioA;
			_sides[2]._quads[0].p2.y -= ratioA;

			_sides[2]._quads[0].p2.x -= ratioB;
			_sides[2]._quads[0].p3.x -= ratioB;

			_sides[2]._quads[0].p1.x -= ratioC;
			_sides[2]._quads[0].p4.x -= ratioC;
		}

		if(_neighbours[6] == null)
		{
			ratioA = increment;
			ratioB = 0f;
			ratioC = 0f;
			if(_neighbours[7] == null && _neighbours[0] == null)
			{
				ratioB = -increment;
			}
			else if(_neighbours[7] != null)
			{
				ratioB = increment;
			}
			if(_neighbours[5] == null && _neighbours[4] == null)
			{
				ratioC = increment;
			}
			else if(_neighbours[5] != null)
			{
				ratioC = -increment;
			}

			_sides[3]._quads[0].p1.x -= ratioA;
			_sides[3]._quads[0].p2.x -= ratioA;
			_sides[3]._quads[0].p3.x -= ratioA;
			_sides[3]._quads[0].p4.x -= ratioA;

			_sides[3]._quads[0].p1.y -= ratioA;
			_sides[3]._quads[0].p2.y -= ratioA;

			_sides[3]._quads[0].p2.z -= ratioB;
			_sides[3]._quads[0].p3.z -= ratioB;

			_sides[3]._quads[0].p1.z -= ratioC;
			_sides[3]._quads[0].p4.z -= ratioC;
		}
	}

	/// <summary>
	/// Saves neighbour links as IDs with -1 for empty slots, ready for SetNeighboursFromIDs or
	/// SetNeighbours after loading.
	/// </summary>
	public void SetNeighbourIDs()
	{
		_neighbourIDs = new int[_neighbours.Length];
		for(int i = 0; i < _neighbours.Length; i ++)
		{
			if(_neighbours[i] != null)
			{
				_neighbourIDs[i] = _neighbours[i]._ID;
			}
			else
			{
				_neighbourIDs[i] = -1;
			}
		}
	}

	/// <summary>
	/// Like SetNeighbours, but with no range check on the IDs and an array sized from the saved
	/// IDs.
	/// </summary>
	public void SetNeighboursFromIDs()
	{
		_neighbours = new Tile[_neighbourIDs.Length];
		for(int i = 0; i < _neighbourIDs.Length; i ++)
		{
			if(_neighbourIDs[i] > -1)
			{
				_neighbours[i] = MeshBuilder.inst._tiles[_neighbourIDs[i]];
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(_centerTop, 0.1f);
	}
}
