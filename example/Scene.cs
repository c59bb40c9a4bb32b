using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds in code what the game's scene and prefabs would hold: the managers with their inspector
/// fields set, a theme of blank materials, the prefabs, the editor interface. Unity would load
/// these from the scene and asset files; the game's scripts then run on them.
/// </summary>
public class Scene
{
	public const int TileLayer = 8;

	public GM gm;
	public LevelManager level;
	public MeshBuilder meshes;
	public ThemeManager themes;
	public AdventureManager adventures;
	public MarkerManager markers;
	public PropManager props;
	public UIEditorErrorPanel errors;
	public UIEditorStats stats;
	public UIToolbarPaint paint;
	public readonly Dictionary<TileType, Tile> tilePrefabs = new Dictionary<TileType, Tile>();
	public NM nm;
	public EnemyManager enemies;
	public NPCManager npcs;
	public CameraManager cameras;
	public UIEnemyControlManager enemyPanel;
	public MoveUVs waterScroll;
	public TileMask maskPrefab;
	public CharController playerPrefab;

	/// <summary>
	/// A new scene: everything before is destroyed.
	/// </summary>
	public static Scene Load()
	{
		EngineLoop.Reset();
		LayerMask.names[TileLayer] = "Tile";
		Scene s = new Scene();
		s.Build();
		return s;
	}

	/// <summary>
	/// What the editor does when a tile is placed: the prefab of the type instantiated at the spot,
	/// then built.
	/// </summary>
	public Tile AddTile(TileType type, float x, float z, float y = 0f)
	{
		Tile t = (Tile)Object.Instantiate(tilePrefabs[type], new Vector3(x, y, z), Quaternion.identity);
		t.Instantiate();
		return t;
	}

	// An inactive object, so that its fields are set before Awake; Activate wakes it.
	static GameObject New(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		return go;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return New(name, parent).AddComponent<T>();
	}

	static T Activate<T>(T c) where T : Component
	{
		c.gameObject.SetActive(true);
		return c;
	}

	static T Prefab<T>(T c) where T : Component
	{
		EngineLoop.Prefab(c.gameObject);
		return c;
	}

	public static Material Mat(string name)
	{
		return new Material(Shader.Find("Diffuse")) { name = name };
	}

	static MeshMaterial Paint(string name, MaterialCategories category, MeshPriotiry priority, bool def = false, bool hide = false)
	{
		return new MeshMaterial
		{
			name = name, material = Mat(name), category = category, stripPriority = priority, def = def, hide = hide,
			description = name, blocks = new List<Block> { new Block() }
		};
	}

	void Build()
	{
		gm = Add<GM>("GM");
		gm.keyColors = new[] { Color.red, Color.cyan, Color.white };
		Activate(gm);

		Theme theme = new Theme { name = "Meadow" };
		theme.meshMaterials.Add(Paint("Grass", MaterialCategories.Grass, MeshPriotiry.Third, true));
		theme.meshMaterials.Add(Paint("Grass Dark", MaterialCategories.Grass, MeshPriotiry.Second));
		theme.meshMaterials.Add(Paint("Grass Dry", MaterialCategories.Grass, MeshPriotiry.First));
		theme.meshMaterials.Add(Paint("Dirt", MaterialCategories.Dirt, MeshPriotiry.Second));
		theme.meshMaterials.Add(Paint("Mud", MaterialCategories.Dirt, MeshPriotiry.First));
		theme.meshMaterials.Add(Paint("Stone", MaterialCategories.Stone, MeshPriotiry.Second));
		theme.meshMaterials.Add(Paint("Cobbles", MaterialCategories.Stone, MeshPriotiry.First));
		theme.meshMaterials.Add(Paint("Marble", MaterialCategories.Stone, MeshPriotiry.None, false, true));
		theme.defaultDirt = theme.meshMaterials[3];
		themes = Add<ThemeManager>("ThemeManager");
		themes.currentTheme = theme;
		Activate(themes);

		adventures = Add<AdventureManager>("AdventureManager");
		adventures.currentAdventure = new Adventure { name = "Meadow Run" };
		Activate(adventures);

		level = Add<LevelManager>("LevelManager");
		level.sculptHeight = 1f;
		level.selectionMaskCraft = 1 << TileLayer;
		Activate(level);

		AstarPath astar = Add<AstarPath>("Astar");
		astar.searchTag = "Navpoint";
		astar.maxDistance = 1.5f;
		Activate(astar);

		GameObject ground = New("Ground");
		ground.tag = "Ground";
		BoxCollider groundBox = ground.AddComponent<BoxCollider>();
		groundBox.center = new Vector3(0f, -0.5f, 0f);
		groundBox.size = new Vector3(200f, 1f, 200f);
		ground.SetActive(true);

		meshes = Add<MeshBuilder>("MeshBuilder");
		meshes._tilesRoot = New("Tiles").transform;
		meshes._tilesRoot.gameObject.SetActive(true);
		meshes.dynamicMeshPrefab = MeshPrefab("DynamicMesh");
		meshes.lavaMeshPrefab = MeshPrefab("LavaMesh");
		meshes.waterMeshPrefab = MeshPrefab("WaterMesh");
		meshes.grassBlendMeshPrefab = MeshPrefab("GrassBlendMesh");
		meshes.dirtBlendMeshPrefab = MeshPrefab("DirtBlendMesh");
		meshes.stoneBlendMeshPrefab = MeshPrefab("StoneBlendMesh");
		meshes.transparentMeshPrefab = MeshPrefab("TransparentMesh");
		meshes.waterDirtLayer = Add<MeshFilter>("WaterDirtMesh", meshes.transform);
		Activate(meshes);

		foreach (TileType type in new[] { TileType.Normal, TileType.Water, TileType.Lava, TileType.Bridge, TileType.Steps })
			tilePrefabs[type] = TilePrefab(type);

		markers = Add<MarkerManager>("MarkerManager");
		markers._previewMaterial = Mat("Preview");
		markers._invalidMaterial = Mat("Invalid");
		Activate(markers);
		props = Activate(Add<PropManager>("PropManager"));

		errors = Add<UIEditorErrorPanel>("ErrorPanel");
		errors.tableC = Add<UITableCentre>("Table", errors.transform);
		UIEditorError error = Add<UIEditorError>("Error");
		error.error = Add<UILabel>("Label", error.transform);
		error.error.height = 30;
		errors.errorPrefab = Prefab(error);
		Activate(errors);

		stats = Add<UIEditorStats>("EditorStats");
		stats.tilesLabel = Add<UILabel>("Tiles", stats.transform);
		stats.enemiesLabel = Add<UILabel>("Enemies", stats.transform);
		stats.ratioLabel = Add<UILabel>("Ratio", stats.transform);
		Activate(stats);

		paint = Add<UIToolbarPaint>("PaintToolbar");
		for (int i = 0; i < 4; i++)
		{
			UIToolbarTab tab = Add<UIToolbarTab>("Tab" + i, paint.transform);
			tab.toolbar = paint;
			tab.label = Add<UILabel>("Label", tab.transform);
			tab.highlight = New("Highlight", tab.transform);
			paint.tabsList.Add(tab);
		}
		paint.container = Add<UIContainer>("Samples", paint.transform);
		paint.dragPanel = paint.container.gameObject.AddComponent<UIDraggablePanel>();
		for (int i = 0; i < 4; i++)
		{
			UITextureSample sample = Add<UITextureSample>("Sample" + i, paint.container.transform);
			sample.keys = sample.gameObject.AddComponent<UIControllerKeys>();
			paint.samples.Add(sample);
		}
		paint.rootOpen = true;
		Activate(paint);

		BuildPlay();

		// The level loader's part: one mesh per paint of the theme.
		meshes.BuildDynamicMeshes();
	}

	/// <summary>
	/// What placing and playing need: markers, enemies, props, traps, masks, the player.
	/// </summary>
	void BuildPlay()
	{
		nm = Activate(Add<NM>("NM"));
		npcs = Activate(Add<NPCManager>("NPCManager"));
		cameras = Add<CameraManager>("CameraManager");
		cameras.actualCamera[0] = New("Camera", cameras.transform).transform;
		cameras.actualCamera[0].position = new Vector3(0f, 10f, -10f);
		Activate(cameras);

		enemyPanel = Add<UIEnemyControlManager>("EnemyPanel");
		enemyPanel.root = New("Root", enemyPanel.transform);
		enemyPanel.nameLabel = Add<UILabel>("Name", enemyPanel.root.transform);
		enemyPanel.descriptionLabel = Add<UILabel>("Description", enemyPanel.root.transform);
		Activate(enemyPanel);

		Marker spawn = MarkerPrefab(Add<Marker>("PlayerSpawn"), MarkerType.Exit);
		Resources.Add("Markers/", spawn.gameObject);
		MarkerPrefab(Add<Marker>("PlayerExit"), MarkerType.Exit);

		TrapSpikes spikes = Add<TrapSpikes>("Spikes");
		spikes._transform = New("Blades", spikes.transform).transform;
		TrapPrefab(spikes);
		TrapSpear spear = Add<TrapSpear>("Spear");
		spear._transform = New("Shaft", spear.transform).transform;
		spear.scaleTriggered = Vector3.one;
		spear.scaleClosed = new Vector3(1f, 0.1f, 1f);
		TrapPrefab(spear);
		TrapSpinning spinner = Add<TrapSpinning>("Spinner");
		spinner._transform = New("Blades", spinner.transform).transform;
		TrapPrefab(spinner);
		TrapDamageOverTime poison = Add<TrapDamageOverTime>("Poison");
		poison.effectDuration = 3f;
		TrapPrefab(poison);

		Prop hidden = Add<Prop>("PlayerSpawn");
		Resources.Add("Props/HIDDEN/PlayerSpawn", Prefab(hidden).gameObject);
		Ladder ladder = Add<Ladder>("Ladder");
		Prop ladderProp = ladder.gameObject.AddComponent<Prop>();
		ladderProp.onTileChange.Add(new EventDelegate(ladder, "OnTileChange"));
		ladder.ladderProp = ladderProp;
		ladder.ladderRoot = New("Pieces", ladder.transform).transform;
		ladder.origin = New("Origin", ladder.transform).transform;
		ladder.origin.localPosition = new Vector3(0.7f, 0f, 0f);
		ladder.capsuleCollider = ladder.gameObject.AddComponent<CapsuleCollider>();
		ladder.capsuleCollider.isTrigger = true;
		ladder.ladderPieces = new GameObject[10];
		for (int i = 0; i < 10; i++) ladder.ladderPieces[i] = New("Piece" + i, ladder.ladderRoot);
		Resources.Add("Props/Ladders/Ladder", Prefab(ladder).gameObject);

		maskPrefab = Add<TileMask>("Mask");
		maskPrefab._mask = Add<MeshRenderer>("Fog", maskPrefab.transform);
		maskPrefab._mask.sharedMaterial = Mat("Fog");
		maskPrefab._mask.sharedMaterial.color = Color.black;
		maskPrefab._maskWhite = Mat("Fog White");
		maskPrefab._collider = maskPrefab.gameObject.AddComponent<BoxCollider>();
		maskPrefab._collider.isTrigger = true;
		Prefab(maskPrefab);

		playerPrefab = Add<CharController>("Player");
		playerPrefab._transform = playerPrefab.transform;
		playerPrefab._pview = playerPrefab.gameObject.AddComponent<PhotonView>();
		playerPrefab.gameObject.AddComponent<Rigidbody>().useGravity = false;
		CapsuleCollider body = playerPrefab.gameObject.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 1f, 0f);
		body.radius = 0.3f;
		playerPrefab._collider = body;
		playerPrefab.tag = "Player";
		Prefab(playerPrefab);

		enemies = Add<EnemyManager>("EnemyManager");
		EnemyController goblin = EnemyPrefab(Add<EnemyController>("Goblin"));
		EnemyMarker goblinMarker = EnemyMarkerPrefab("Goblin", goblin);
		EnemyMarker randomMarker = EnemyMarkerPrefab("Random", null);
		randomMarker.enemyName = "随机\0\0\0\0";
		enemies.enemyPrefabs = new[] { goblinMarker, randomMarker };
		Multiplier number = Add<Multiplier>("Multiplier");
		number.label = Add<UILabel>("Label", number.transform);
		enemies.multiplierPrefab = Prefab(number);
		enemies.pathMaterial = Mat("Path");
		Activate(enemies);

		waterScroll = Add<MoveUVs>("WaterScroll");
		waterScroll._material = Mat("Water");
		waterScroll.properties = new[] { "_MainTex" };
		Activate(waterScroll);
	}

	static T MarkerPrefab<T>(T m, MarkerType type) where T : Marker
	{
		m.markerType = type;
		m.visual = New("Visual", m.transform);
		m.visual.AddComponent<MeshRenderer>().sharedMaterial = Mat(m.name);
		Resources.Add("Markers/" + m.name, m.gameObject);
		return Prefab(m);
	}

	static void TrapPrefab(TrapBase trap)
	{
		trap.gameObject.AddComponent<Marker>();
		BoxCollider box = trap.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 0.25f, 0f);
		box.size = new Vector3(0.9f, 0.5f, 0.9f);
		MarkerPrefab(trap.GetComponent<Marker>(), MarkerType.Exit);
	}

	static EnemyController EnemyPrefab(EnemyController e)
	{
		e._transform = e.transform;
		e._pview = e.gameObject.AddComponent<PhotonView>();
		e._animator = e.gameObject.AddComponent<Animator>();
		e._rigidbody = e.gameObject.AddComponent<Rigidbody>();
		e._rigidbody.useGravity = false;
		CapsuleCollider body = e.gameObject.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 0.5f, 0f);
		body.radius = 0.3f;
		body.height = 1f;
		e._collider = body;
		e.awakeCollider = Add<SphereCollider>("Awake", e.transform);
		e.awakeCollider.isTrigger = true;
		e.awakeCollider.radius = 4f;
		e.tileMask = 1 << TileLayer;
		Resources.Add(e.name, e.gameObject);
		return Prefab(e);
	}

	static EnemyMarker EnemyMarkerPrefab(string name, EnemyController enemy)
	{
		EnemyMarker m = Add<EnemyMarker>(name + "Marker");
		m.enemyName = name;
		m.enemyDescription = "A " + name.ToLower();
		m.enemyPrefab = enemy;
		m.enemyPrefabList = new EnemyController[0];
		m.respawning = true;
		m.difficultyPoints = 2f;
		m.seeker = m.gameObject.AddComponent<Seeker>();
		m.card = New("Card", m.transform).transform;
		m.keyIcon = Add<MeshRenderer>("Key", m.transform);
		m.keyIcon.sharedMaterial = Mat("Key");
		m.selectedVisual = Add<MeshRenderer>("Selected", m.transform);
		return MarkerPrefab(m, MarkerType.Enemy);
	}

	static MeshFilter MeshPrefab(string name)
	{
		MeshFilter f = Add<MeshFilter>(name);
		f.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		return Prefab(f);
	}

	static Tile TilePrefab(TileType type)
	{
		Tile t = Add<Tile>("Tile" + type);
		GameObject go = t.gameObject;
		go.tag = "Tile";
		go.layer = TileLayer;
		BoxCollider box = go.AddComponent<BoxCollider>();
		bool thin = type == TileType.Bridge || type == TileType.Steps;
		box.center = new Vector3(0f, thin ? 0.075f : 0.5f, 0f);
		box.size = new Vector3(1f, thin ? 0.15f : 1f, 1f);
		t._Type = type;
		t._collider = box;
		t._mask = Add<MeshRenderer>("Mask", t.transform);
		t._highlight = Add<MeshRenderer>("Highlight", t.transform);
		t._selected = Add<MeshRenderer>("Selected", t.transform);
		t._navpoint = New("Navpoint", t.transform).transform;
		t._navpoint.gameObject.tag = "Navpoint";
		t._navpoint.localPosition = new Vector3(0f, thin ? 0.15f : 1f, 0f);
		t._navpointVisuals = new[] { New("Blocked", t._navpoint), New("Open", t._navpoint) };
		foreach (GameObject v in t._navpointVisuals) v.SetActive(false);
		return Prefab(t);
	}
}
