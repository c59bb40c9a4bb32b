/*
 * Builds in code every object the game's scripts run on. Each component gets its own object, has
 * its inspector fields filled in, and is then either woken with Activate or turned into a template
 * with Prefab; some templates are also registered with Resources under the paths the game loads
 * them from. Load resets the engine, names the four layers and calls Build for the shared managers
 * and the tile, marker, enemy and interface prefabs. LoadDragon and LoadMap then add an arena or a
 * world map on top. ClipEvents plays the clip events and state transitions that an animator
 * controller would hold.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds in code what the game's scene and prefabs would hold: the managers with their inspector
/// fields set, a theme of blank materials, the prefabs, the editor interface. Unity would load
/// these from the scene and asset files; the game's scripts then run on them.
/// </summary>
public class Scene
{
	/// <summary>
	/// Layer numbers shared by colliders, masks and the names Load writes. For example, 1 &lt;&lt;
	/// TileLayer is 256, a mask of the tile layer alone.
	/// </summary>
	public const int TileLayer = 8;
	public const int EnemyLayer = 9;
	public const int DragonSenseLayer = 10;
	public const int PlayerWeaponLayer = 11;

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
	/// <summary>
	/// Filled in Build for Normal, Water, Lava, Bridge and Steps only. AddTile with any other type
	/// throws KeyNotFoundException.
	/// </summary>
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
	/// Keyed by the name passed to Enemy. The Summoner's enemyPrefab is the Goblin entry.
	/// </summary>
	public readonly Dictionary<string, EnemyController> enemyPrefabs = new Dictionary<string, EnemyController>();
	public UIItemPickupPanel pickupPanel;
	public UIItemPickupWidget pickupWidgetPrefab;
	public UIGameOverCharacterStat gameOverRowPrefab;
	public UIContextButton contextButtonPrefab;
	public UIInventoryLine inventoryLine;
	public UIControllerCycleOption cycleOption;
	public UIACKError ackError;
	public MapManager map;
	public DragonController dragon;
	public UIDragonDisplay dragonDisplay;
	public PoolManager pool;

	/// <summary>
	/// A new scene: everything before is destroyed.
	/// </summary>
	public static Scene Load()
	{
		EngineLoop.Reset();
		// The names are written after Reset on every Load, so each new scene has them.
		LayerMask.names[TileLayer] = "Tile";
		LayerMask.names[EnemyLayer] = "EnemyUnit";
		LayerMask.names[DragonSenseLayer] = "DragonSense";
		LayerMask.names[PlayerWeaponLayer] = "PlayerWeapon";
		Scene s = new Scene();
		s.Build();
		return s;
	}

	/// <summary>
	/// A new scene with the dragon's arena: the dragon at the origin, its HUD and the players'
	/// panels.
	/// </summary>
	public static Scene LoadDragon()
	{
		Scene s = Load();
		// BuildDragon runs after the full Build because it reuses enemies.multiplierPrefab, which
		// BuildPlay sets.
		s.BuildDragon();
		return s;
	}

	/// <summary>
	/// A new scene with the world map, which builds itself from the saved progress on its first
	/// frame.
	/// </summary>
	public static Scene LoadMap()
	{
		Scene s = Load();
		s.BuildMap();
		return s;
	}

	/// <summary>
	/// What the editor does when a tile is placed: the prefab of the type instantiated at the spot,
	/// then built.
	/// </summary>
	public Tile AddTile(TileType type, float x, float z, float y = 0f)
	{
		// The prefab is copied at (x, y, z) first; only then is the copy's own Instantiate called.
		Tile t = (Tile)Object.Instantiate(tilePrefabs[type], new Vector3(x, y, z), Quaternion.identity);
		t.Instantiate();
		return t;
	}

	// An inactive object, so that its fields are set before Awake; Activate wakes it.
	static GameObject New(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// Only a root is deactivated. A child keeps its own flag and wakes with its parent, which
		// is why children that must start hidden are turned off explicitly later.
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
		// Marks the object as a template and hands the component back, so a field can be assigned
		// and marked in one expression.
		EngineLoop.Prefab(c.gameObject);
		return c;
	}

	public static Material Mat(string name)
	{
		// Every material uses the Diffuse shader and carries the given name, which is the name
		// Program prints for paints.
		return new Material(Shader.Find("Diffuse")) { name = name };
	}

	static MeshMaterial Paint(string name, MaterialCategories category, MeshPriotiry priority, bool def = false, bool hide = false)
	{
		// Each paint gets its own material and a single default Block. In Build only Grass passes
		// def, and only Marble passes hide, with priority None.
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

		// Paints are referred to by their index in this list. defaultDirt is index 3 (Dirt), and
		// Program's PaintTile numbers follow the same order.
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
		// 1 << 8 = 256: selection in Craft mode sees only the tile layer.
		level.selectionMaskCraft = 1 << TileLayer;
		level.indicator = New("Indicator", level.transform).transform;
		Activate(level);

		AnalyticsManager analytics = Add<AnalyticsManager>("AnalyticsManager");
		AnalyticsPopup popup = Add<AnalyticsPopup>("AnalyticsPopup");
		popup.label = Add<UILabel>("Label", popup.transform);
		popup.highlight = New("Highlight", popup.transform);
		popup.highlight.SetActive(false);
		analytics.analyticsPopupPrefab = Prefab(popup);
		// Four path materials, P1 to P4.
		analytics.analyticsPathMaterials = new[] { Mat("Path P1"), Mat("Path P2"), Mat("Path P3"), Mat("Path P4") };
		analytics.generalMaterials = new[] { Mat("General") };
		Activate(analytics);

		AstarPath astar = Add<AstarPath>("Astar");
		// searchTag matches the tag each tile prefab gives its Navpoint child. With tiles one unit
		// apart, 1.5 reaches straight neighbours (1) and diagonal ones (about 1.41), but not tiles
		// two apart.
		astar.searchTag = "Navpoint";
		astar.maxDistance = 1.5f;
		Activate(astar);

		GameObject ground = New("Ground");
		ground.tag = "Ground";
		BoxCollider groundBox = ground.AddComponent<BoxCollider>();
		// Centred 0.5 down and 1 high, the 200 x 200 box has its top face at y 0, where the tiles
		// stand.
		groundBox.center = new Vector3(0f, -0.5f, 0f);
		groundBox.size = new Vector3(200f, 1f, 200f);
		ground.SetActive(true);

		meshes = Add<MeshBuilder>("MeshBuilder");
		meshes._tilesRoot = New("Tiles").transform;
		// The tile root has no component to configure, so it is woken directly.
		meshes._tilesRoot.gameObject.SetActive(true);
		meshes.dynamicMeshPrefab = MeshPrefab("DynamicMesh");
		meshes.lavaMeshPrefab = MeshPrefab("LavaMesh");
		meshes.waterMeshPrefab = MeshPrefab("WaterMesh");
		meshes.grassBlendMeshPrefab = MeshPrefab("GrassBlendMesh");
		meshes.dirtBlendMeshPrefab = MeshPrefab("DirtBlendMesh");
		meshes.stoneBlendMeshPrefab = MeshPrefab("StoneBlendMesh");
		meshes.transparentMeshPrefab = MeshPrefab("TransparentMesh");
		// Unlike the mesh prefabs, the water dirt layer is a live child of the builder and wakes
		// with it.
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
		// The error label's font size is set on the template, so every copy inherits it.
		error.error.fontSize = 30;
		errors.errorPrefab = Prefab(error);
		Activate(errors);

		stats = Add<UIEditorStats>("EditorStats");
		stats.tilesLabel = Add<UILabel>("Tiles", stats.transform);
		stats.enemiesLabel = Add<UILabel>("Enemies", stats.transform);
		stats.ratioLabel = Add<UILabel>("Ratio", stats.transform);
		Activate(stats);

		paint = Add<UIToolbarPaint>("PaintToolbar");
		// Four tabs and four samples, all children of the inactive toolbar, so they wake with it
		// when it is activated below.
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
		// rootOpen is set before activation, so the toolbar wakes already open.
		paint.rootOpen = true;
		Activate(paint);

		// BuildPlay runs before BuildInterface. The dynamic meshes come last, once the theme and
		// every mesh prefab exist.
		BuildPlay();
		BuildInterface();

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
		// The only camera sits 10 up and 10 back from the origin.
		cameras.actualCamera[0].position = new Vector3(0f, 10f, -10f);
		Activate(cameras);

		enemyPanel = Add<UIEnemyControlManager>("EnemyPanel");
		enemyPanel.root = New("Root", enemyPanel.transform);
		enemyPanel.nameLabel = Add<UILabel>("Name", enemyPanel.root.transform);
		enemyPanel.descriptionLabel = Add<UILabel>("Description", enemyPanel.root.transform);
		Activate(enemyPanel);

		Marker spawn = MarkerPrefab(Add<Marker>("PlayerSpawn"), MarkerType.Exit);
		// Besides "Markers/PlayerSpawn" from MarkerPrefab, the spawn is also registered under the
		// bare folder path "Markers/".
		Resources.Add("Markers/", spawn.gameObject);
		MarkerPrefab(Add<Marker>("PlayerExit"), MarkerType.Exit);

		// Each trap's moving part is a child named after it. TrapPrefab then adds its Marker,
		// trigger box and registration.
		TrapSpikes spikes = Add<TrapSpikes>("Spikes");
		spikes._transform = New("Blades", spikes.transform).transform;
		TrapPrefab(spikes);
		TrapSpear spear = Add<TrapSpear>("Spear");
		spear._transform = New("Shaft", spear.transform).transform;
		spear.scaleTriggered = Vector3.one;
		// The spear's closed scale flattens it to 0.1 of its height. Its triggered scale is full
		// size.
		spear.scaleClosed = new Vector3(1f, 0.1f, 1f);
		TrapPrefab(spear);
		TrapSpinning spinner = Add<TrapSpinning>("Spinner");
		spinner._transform = New("Blades", spinner.transform).transform;
		TrapPrefab(spinner);
		TrapDamageOverTime poison = Add<TrapDamageOverTime>("Poison");
		poison.effectDuration = 3f;
		TrapPrefab(poison);

		// A second object named PlayerSpawn, this one a Prop registered under
		// "Props/HIDDEN/PlayerSpawn", separate from the marker of the same name.
		Prop hidden = Add<Prop>("PlayerSpawn");
		Resources.Add("Props/HIDDEN/PlayerSpawn", Prefab(hidden).gameObject);
		Ladder ladder = Add<Ladder>("Ladder");
		Prop ladderProp = ladder.gameObject.AddComponent<Prop>();
		// The prop's onTileChange calls the ladder's OnTileChange by method name through
		// EventDelegate.
		ladderProp.onTileChange.Add(new EventDelegate(ladder, "OnTileChange"));
		ladder.ladderProp = ladderProp;
		ladder.ladderRoot = New("Pieces", ladder.transform).transform;
		ladder.origin = New("Origin", ladder.transform).transform;
		ladder.origin.localPosition = new Vector3(0.7f, 0f, 0f);
		ladder.capsuleCollider = ladder.gameObject.AddComponent<CapsuleCollider>();
		ladder.capsuleCollider.isTrigger = true;
		ladder.ladderPieces = new GameObject[10];
		// Ten piece objects under ladderRoot, all created up front.
		for (int i = 0; i < 10; i++) ladder.ladderPieces[i] = New("Piece" + i, ladder.ladderRoot);
		Resources.Add("Props/Ladders/Ladder", Prefab(ladder).gameObject);

		maskPrefab = Add<TileMask>("Mask");
		maskPrefab._mask = Add<MeshRenderer>("Fog", maskPrefab.transform);
		maskPrefab._mask.sharedMaterial = Mat("Fog");
		// The fog starts black, and _maskWhite is kept as a second material.
		maskPrefab._mask.sharedMaterial.color = Color.black;
		maskPrefab._maskWhite = Mat("Fog White");
		maskPrefab._collider = maskPrefab.gameObject.AddComponent<BoxCollider>();
		maskPrefab._collider.isTrigger = true;
		Prefab(maskPrefab);

		playerPrefab = Add<CharController>("Player");
		playerPrefab._transform = playerPrefab.transform;
		playerPrefab.rpgCharacter = new RPGCharacter { name = "Hero" };
		playerPrefab._pview = playerPrefab.gameObject.AddComponent<PhotonView>();
		// The player's rigidbody has no gravity and a drag of 8. The capsule of radius 0.3 is
		// centred 1 unit up.
		playerPrefab.gameObject.AddComponent<Rigidbody>().useGravity = false;
		CapsuleCollider body = playerPrefab.gameObject.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 1f, 0f);
		body.radius = 0.3f;
		playerPrefab._collider = body;
		playerPrefab.tag = "Player";
		playerPrefab.tileMask = 1 << TileLayer;
		playerPrefab.GetComponent<Rigidbody>().drag = 8f;
		// The sword is a disabled trigger on PlayerWeaponLayer. Program enables it to strike, and
		// BuildDragon stops this layer from touching the dragon's sense sphere.
		BoxCollider sword = Add<BoxCollider>("Sword", playerPrefab.transform);
		sword.tag = "PlayerWeapon";
		sword.gameObject.layer = PlayerWeaponLayer;
		sword.isTrigger = true;
		sword.enabled = false;
		Prefab(playerPrefab);

		enemies = Add<EnemyManager>("EnemyManager");
		BuildEnemies();
		// One marker per enemy prefab, named after the enemy, plus a Random marker with no enemy
		// prefab, placed last in the array.
		List<EnemyMarker> markerPrefabs = new List<EnemyMarker>();
		foreach (EnemyController e in enemyPrefabs.Values) markerPrefabs.Add(EnemyMarkerPrefab(e.name, e));
		EnemyMarker randomMarker = EnemyMarkerPrefab("Random", null);
		randomMarker.enemyName = "随机\0\0\0\0";
		markerPrefabs.Add(randomMarker);
		enemies.enemyPrefabs = markerPrefabs.ToArray();
		Multiplier number = Add<Multiplier>("Multiplier");
		number.label = Add<UILabel>("Label", number.transform);
		// The number popup template is also reused by the dragon as its damage number prefab.
		enemies.multiplierPrefab = Prefab(number);
		enemies.pathMaterial = Mat("Path");
		Activate(enemies);

		waterScroll = Add<MoveUVs>("WaterScroll");
		waterScroll._material = Mat("Water");
		// Only _MainTex is scrolled on the water material.
		waterScroll.properties = new[] { "_MainTex" };
		Activate(waterScroll);
	}

	/// <summary>
	/// The interface's managers, panels and widget prefabs.
	/// </summary>
	void BuildInterface()
	{
		Activate(Add<IC>("IC"));
		Activate(Add<GamepadManager>("GamepadManager"));
		Activate(Add<ItemProgressManager>("ItemProgressManager"));
		UIAlertBox alert = Add<UIAlertBox>("AlertBox");
		alert.root = New("Root", alert.transform);
		// The OK and Cancel options sit under the alert's root, so they wake together with it.
		Add<UIAlertBoxOptions>("OK", alert.root.transform).alertResponseType = UIAlertBoxOptions.AlertResponse.OK;
		Add<UIAlertBoxOptions>("Cancel", alert.root.transform).alertResponseType = UIAlertBoxOptions.AlertResponse.CANCEL;
		Activate(alert);
		Panel<UIContextMenu>((p, r) => p.root = r);

		ackError = Add<UIACKError>("ACKError");
		ackError.container = Add<UIContainer>("Container", ackError.transform);
		ackError._root = New("Root", ackError.transform);
		// The error root and its cancel button start hidden. The back sprite sits 20 units up.
		ackError._root.SetActive(false);
		ackError._label = Add<UILabel>("Label", ackError._root.transform);
		ackError._backs = new[] { Add<UISprite>("Back", ackError._root.transform), Add<UISprite>("Shadow", ackError._root.transform) };
		ackError._backs[0].transform.localPosition = new Vector3(0f, 20f, 0f);
		ackError._cancel = New("Cancel", ackError._root.transform);
		ackError._cancel.SetActive(false);
		Activate(ackError);

		pickupPanel = Activate(Add<UIItemPickupPanel>("PickupPanel"));
		pickupWidgetPrefab = Add<UIItemPickupWidget>("PickupWidget");
		pickupWidgetPrefab.sprite = Add<UISprite>("Icon", pickupWidgetPrefab.transform);
		// An empty label array, so the widget is built with no stat labels.
		pickupWidgetPrefab.statLabels = new UILabel[0];
		Prefab(pickupWidgetPrefab);

		gameOverRowPrefab = Add<UIGameOverCharacterStat>("GameOverRow");
		UIGameOverCharacterStat row = gameOverRowPrefab;
		row.root = New("Root", row.transform);
		UILabel[] cells = new UILabel[7];
		// Seven cells, assigned below in order to name, time, deaths, kills, chests, loot and
		// gold.
		for (int i = 0; i < 7; i++) cells[i] = Add<UILabel>("Cell" + i, row.root.transform);
		row._name = cells[0]; row._time = cells[1]; row._deaths = cells[2]; row._kills = cells[3];
		row._chests = cells[4]; row._loot = cells[5]; row._gold = cells[6];
		Prefab(row);

		contextButtonPrefab = Add<UIContextButton>("ContextButton");
		contextButtonPrefab.label = Add<UILabel>("Label", contextButtonPrefab.transform);
		Prefab(contextButtonPrefab);

		inventoryLine = Add<UIInventoryLine>("InventoryLine");
		inventoryLine.charPanel = Activate(Add<UICharacterPanel>("CharacterPanel"));
		inventoryLine.lineSegments = new Transform[3];
		for (int i = 0; i < 3; i++) inventoryLine.lineSegments[i] = New("Segment" + i, inventoryLine.transform).transform;
		// Only the first segment is offset, 100 up. Both arrows start hidden.
		inventoryLine.lineSegments[0].localPosition = new Vector3(0f, 100f, 0f);
		inventoryLine.vLine = Add<UISprite>("Line", inventoryLine.transform);
		inventoryLine.arrows = new[] { New("Up", inventoryLine.transform), New("Down", inventoryLine.transform) };
		foreach (GameObject arrow in inventoryLine.arrows) arrow.SetActive(false);
		Activate(inventoryLine);

		cycleOption = Add<UIControllerCycleOption>("CycleOption");
		cycleOption.leftButton = Add<UIContextButton>("Left", cycleOption.transform).gameObject;
		cycleOption.rightButton = Add<UIContextButton>("Right", cycleOption.transform).gameObject;
		cycleOption.rightButton.GetComponent<UIContextButton>().context = (UIContextMenu.ContextType)1;
		Activate(cycleOption);
	}

	void BuildMap()
	{
		map = Add<MapManager>("Map");
		map._rootLand = New("Land", map.transform).transform;
		map._rootWater = New("Water", map.transform).transform;
		// The heightmap is 5 x 4 and filled with one colour, except the pixel at (2, 1), the same
		// spot as the lava entry Program writes.
		map.mapHeightmap = new Texture2D(5, 4);
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 4; y++)
				map.mapHeightmap.SetPixel(x, y, new Color(0.5f, 0.4f, 0.2f));
		map.mapHeightmap.SetPixel(2, 1, new Color(0.1f, 0.9f, 0.1f));
		map.homeIcon = new Texture2D(8, 8) { name = "Home" };
		// The fallback image is 2 x 2, which is how Program tells it from the 16-wide served
		// image.
		map.bustedMapImage = new Texture2D(2, 2) { name = "Busted" };
		map.prefabLand = MapTile("MapLand");
		map.prefabWater = MapTile("MapWater");
		map.prefabEmpty = MapTile("MapEmpty");
		map.mapInfo = Activate(Add<UIMapInfo>("MapInfo"));
		map.mapInfoGO = map.mapInfo.gameObject;
		Activate(map);
	}

	static Transform MapTile(string name)
	{
		MapMarker m = Add<MapMarker>(name);
		// A 9 x 1 x 9 box on each map tile.
		m.gameObject.AddComponent<BoxCollider>().size = new Vector3(9f, 1f, 9f);
		m.picture = Add<MeshRenderer>("Picture", m.transform);
		m.picture.sharedMaterial = Mat(name);
		m.nameLabel = Add<UILabel>("Name", m.transform);
		m.creatorLabel = Add<UILabel>("Creator", m.transform);
		m.completeIcon = New("Complete", m.transform);
		m.newIcon = New("New", m.transform);
		m.hover = New("Hover", m.transform);
		// The complete, new and hover icons all start hidden.
		foreach (GameObject icon in new[] { m.completeIcon, m.newIcon, m.hover }) icon.SetActive(false);
		// MapManager's prefab fields hold Transforms, so the template's transform is returned.
		return Prefab(m).transform;
	}

	// A panel whose contents stand under a root that starts hidden.
	static T Panel<T>(System.Action<T, GameObject> setRoot) where T : Component
	{
		// The root is hidden before setRoot stores it and the panel is activated after, so the
		// panel wakes with its contents already hidden.
		T panel = Add<T>(typeof(T).Name);
		GameObject root = New("Root", panel.transform);
		root.SetActive(false);
		setRoot(panel, root);
		return Activate(panel);
	}

	void BuildDragon()
	{
		// With these two layers ignoring each other, the player's sword raises nothing on the
		// dragon's 12-unit sense sphere.
		Physics.IgnoreLayerCollision(DragonSenseLayer, PlayerWeaponLayer);
		Activate(Add<MusicManager>("Music"));
		Panel<UIDragonComplete>((p, r) => p.root = r);
		Panel<UIPanelPlayerDeath>((p, r) => p.root = r);
		Panel<UIPanelPlayerStatsDetails>((p, r) => p.root = r);
		Panel<UISecondaryAttack>((p, r) => p.root = r);
		dragonDisplay = Add<UIDragonDisplay>("DragonDisplay");
		dragonDisplay._root = New("Root", dragonDisplay.transform);
		dragonDisplay.damageLabel = Add<UILabel>("Damage", dragonDisplay._root.transform);
		dragonDisplay.timeLabel = Add<UILabel>("Time", dragonDisplay._root.transform);
		Activate(dragonDisplay);

		Blood blood = Add<Blood>("Blood");
		blood._transform = blood.transform;
		blood.particleBits = new[] { Add<ParticleSystem>("Bits", blood.transform) };
		pool = Add<PoolManager>("Pool");
		// Blood is a pool template whose particle bits are one ParticleSystem child.
		pool.bloodPrefab = Prefab(blood);
		Activate(pool);

		dragon = Add<DragonController>("Dragon");
		GameObject d = dragon.gameObject;
		d.transform.position = new Vector3(0f, 1.5f, 0f);
		d.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		// The animator starts in Idle, the state every dragon rule below returns to.
		d.AddComponent<Animator>().Play(Hash("Base Layer.Idle"));
		// The dragon's rigidbody is kinematic, so physics never moves it.
		d.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider body = d.AddComponent<BoxCollider>();
		body.size = new Vector3(3f, 3f, 6f);
		SphereCollider sense = Add<SphereCollider>("Sense", d.transform);
		sense.isTrigger = true;
		sense.radius = 12f;
		sense.gameObject.layer = DragonSenseLayer;
		dragon._skinRenderer = Add<SkinnedMeshRenderer>("Skin", d.transform);
		dragon._skinRenderer.sharedMaterial = Mat("Scales");
		dragon._skinRenderer.sharedMaterial.color = Color.green;
		dragon.tailColliders = new CapsuleCollider[2];
		for (int i = 0; i < 2; i++)
		{
			dragon.tailColliders[i] = Add<CapsuleCollider>("Tail" + i, d.transform);
			// The tail colliders sit at local z -3.5 and -4.5, behind the 6-long body box.
			dragon.tailColliders[i].transform.localPosition = new Vector3(0f, 0f, -3.5f - i);
			dragon.tailColliders[i].radius = 0.5f;
		}
		dragon.fireLight = Add<Light>("FireLight", d.transform);
		dragon.fireLight.intensity = 0f;
		dragon.fireBreathExand = Add<ParticleSystem>("FireExpand", d.transform);
		dragon.groundSlamParticle = Add<ParticleSystem>("Slam", d.transform);
		string[] points = { "ProjectileOrigin", "FireMover", "TailSlamTarget", "NumberPopUp", "TailAimer", "HeadAimer", "NeckAimer", "Pointer" };
		Transform[] t = new Transform[points.Length];
		// Eight named points; their index order here decides which dragon field each one fills
		// below. The projectile origin and head aimer share (0, 1, 3), in front.
		for (int i = 0; i < points.Length; i++) t[i] = New(points[i], d.transform).transform;
		t[0].localPosition = t[5].localPosition = new Vector3(0f, 1f, 3f);
		// The breath leaves the head under the fire mover, tilted down toward the ground.
		dragon.fireBreath = new[] { Add<ParticleSystem>("Fire0", t[1]), Add<ParticleSystem>("Fire1", t[1]) };
		foreach (ParticleSystem fire in dragon.fireBreath) fire.transform.localEulerAngles = new Vector3(15f, 0f, 0f);
		// Local (0, -1.5, -5) on a dragon at y 1.5 turned 180 degrees is world (0, 0, 5): on the
		// ground behind it, near where Program puts the hero at (1, 0, 6).
		t[2].localPosition = new Vector3(0f, -1.5f, -5f);
		dragon.projectileOriginPoint = t[0]; dragon.fireMover = t[1]; dragon.tailSlamTarget = t[2]; dragon.numberPopUpPos = t[3];
		dragon.tailAimer = t[4]; dragon.headAimer = t[5]; dragon.neckAimer = t[6]; dragon.pointer = t[7];
		Projectile fireball = ProjectilePrefab("Fireball");
		dragon.fireballPrefab = fireball;
		dragon.damageNumberPrefab = enemies.multiplierPrefab;

		const string idle = "Base Layer.Idle", back = "Base Layer.Back Idle", fly = "Base Layer.Fly", slam = "Base Layer.Tail Slam";
		// Rules are tried in the order added, and the first match wins. In Idle with both Flying
		// and DangerIdle set, Fly is chosen. Fly returns to Idle when Flying clears and otherwise
		// replays itself at its end, sending PushCharacter at 0.5 on each pass. BreatheFireball is
		// a trigger, used up on entry; the fireball launches halfway. Breathe Fire Long lights at
		// 0.2 and leaves only when its bool clears. Entering Idle sends ToggleBreatheFire 0 and
		// ToggleTailDamage 0, which ends the fire and tail damage of earlier states.
		ClipEvents clips = d.AddComponent<ClipEvents>()
			.On(idle, 0f, "ToggleBreatheFire", 0).On(idle, 0f, "ToggleTailDamage", 0)
			.When(idle, "Flying", fly).When(back, "Flying", fly).When(idle, "DangerIdle", back).When(back, "DangerIdle", idle, false, true)
			.When(fly, "Flying", idle, false, true).On(fly, 0.5f, "PushCharacter").Go(fly, 1f, fly)
			.When(idle, "BreatheFireball", "Base Layer.Breathe Fireball", true).On("Base Layer.Breathe Fireball", 0.5f, "LaunchFireball")
			.Go("Base Layer.Breathe Fireball", 1f, idle)
			.When(idle, "BreatheFireLong", "Base Layer.Breathe Fire Long").On("Base Layer.Breathe Fire Long", 0.2f, "ToggleBreatheFire", 1)
			.When("Base Layer.Breathe Fire Long", "BreatheFireLong", idle, false, true)
			.On(slam, 0.4f, "OnTailSlam").Go(slam, 1f, idle);
		foreach (string breath in new[] { "BreatheFire", "BreatheFirePan" })
		{
			string state = breath == "BreatheFire" ? "Base Layer.Breathe Fire" : "Base Layer.Breathe Fire Pan";
			// Each breath is a trigger: the head is restricted from 0 to 0.9, fire starts at 0.2,
			// and the return to Idle at 1 turns the fire off through Idle's entry event.
			clips.When(idle, breath, state, true).On(state, 0f, "ToggleHeadRestriction", 1).On(state, 0.2f, "ToggleBreatheFire", 1)
				.On(state, 0.9f, "ToggleHeadRestriction", 0).Go(state, 1f, idle);
		}
		foreach (string side in new[] { "Left", "Right" })
		{
			string turn = "Base Layer.Turn90 " + side, swipe = "Base Layer.Tail Swipe " + side;
			// StartRotation fires at 0.1. From time 1 on, UseTailSwipe (a bool, not used up) leads
			// to the swipe; because that rule was added before the Go to Idle, it wins when both
			// hold. The swipe turns tail damage on at 0.2 and counts itself at 0.6.
			clips.On(turn, 0.1f, "StartRotation").When(turn, "UseTailSwipe", swipe, false, false, 1f).Go(turn, 1f, idle)
				.On(swipe, 0.2f, "ToggleTailDamage", 1).On(swipe, 0.6f, "UpdateTailSwipeCount");
		}
		Activate(dragon);
	}

	static T MarkerPrefab<T>(T m, MarkerType type) where T : Marker
	{
		// Registered as "Markers/" + object name. The visual child's material is named after the
		// marker.
		m.markerType = type;
		m.visual = New("Visual", m.transform);
		m.visual.AddComponent<MeshRenderer>().sharedMaterial = Mat(m.name);
		Resources.Add("Markers/" + m.name, m.gameObject);
		return Prefab(m);
	}

	static void TrapPrefab(TrapBase trap)
	{
		// The Marker is added first because MarkerPrefab reads it back with GetComponent.
		trap.gameObject.AddComponent<Marker>();
		BoxCollider box = trap.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 0.9 x 0.5 x 0.9 trigger centred 0.25 up, so it rests on the tile from y 0 to 0.5.
		box.center = new Vector3(0f, 0.25f, 0f);
		box.size = new Vector3(0.9f, 0.5f, 0.9f);
		MarkerPrefab(trap.GetComponent<Marker>(), MarkerType.Exit);
	}

	static int Hash(string state) { return Animator.StringToHash(state); }

	static GameObject Thing(string name)
	{
		// A bare template with no component.
		GameObject go = New(name);
		EngineLoop.Prefab(go);
		return go;
	}

	static Projectile ProjectilePrefab(string name)
	{
		Projectile p = Add<Projectile>(name);
		// Gravity-free, with a 0.1-radius trigger sphere.
		p.gameObject.AddComponent<Rigidbody>().useGravity = false;
		p.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		p.GetComponent<SphereCollider>().radius = 0.1f;
		return Prefab(p);
	}

	// An enemy of the type on the enemy layer: animator, network view, body, awake radius,
	// seeker, and the events of its attack and death clips.
	T Enemy<T>(string name, float awake = 4f) where T : EnemyController
	{
		// Body capsule 1 high centred 0.5 up, spanning y 0 to 1. The awake sphere starts disabled,
		// with a radius of 4 by default, 7 for the Charger and 6 for the Summoner and Teleporter.
		// Every enemy shares the Attack and Death events; types add more to the same ClipEvents.
		T e = Add<T>(name);
		GameObject go = e.gameObject;
		go.layer = EnemyLayer;
		go.AddComponent<Animator>();
		go.AddComponent<PhotonView>();
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<Seeker>();
		CapsuleCollider body = go.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0f, 0.5f, 0f);
		body.radius = 0.3f;
		body.height = 1f;
		e.awakeCollider = Add<SphereCollider>("Awake", e.transform);
		e.awakeCollider.isTrigger = true;
		e.awakeCollider.radius = awake;
		e.awakeCollider.enabled = false;
		e.tileMask = 1 << TileLayer;
		e.rangedFirePoint = New("FirePoint", e.transform).transform;
		e.rangedFirePoint.localPosition = new Vector3(0f, 0.5f, 0.4f);
		go.AddComponent<ClipEvents>()
			.On("Base Layer.Attack", 0f, "OnAttackStartEnd", 1).On("Base Layer.Attack", 0.3f, "DeployAttack", 0)
			.On("Base Layer.Attack", 0.6f, "OnAttackStartEnd", 0).On("Base Layer.Death", 1f, "FinishedDeathAnimation");
		// Stored while the caller is still configuring it. BuildEnemies registers and marks all of
		// them only at its end.
		enemyPrefabs[name] = e;
		return e;
	}

	static void Swing(ClipEvents clips, string state, float spin)
	{
		// The attack window opens at 0 and closes at 0.6, and the weapon collider is on from 0.2
		// to 0.5 with the hit at 0.3. With spin above 0, the heavy spin runs from 0.1 to 0.5 and
		// takes the angle as its integer argument: 90 or 180 from HeavySwings.
		clips.On(state, 0f, "OnAttackStartEnd", 1).On(state, 0.2f, "ToggleWeaponCollider", 1).On(state, 0.3f, "DeployAttack", 0)
			.On(state, 0.5f, "ToggleWeaponCollider", 0).On(state, 0.6f, "OnAttackStartEnd", 0);
		if (spin > 0f) clips.On(state, 0.1f, "StartHeavySpin", (int)spin).On(state, 0.5f, "StopHeavySpin");
	}

	// The swings that EC_Heavy plays: frontal, and turning 90 or 180 degrees to either side.
	static void HeavySwings(EC_Heavy heavy)
	{
		ClipEvents clips = heavy.GetComponent<ClipEvents>();
		Swing(clips, "Attacks.Frontal Attack", 0f);
		foreach (string side in new[] { "Left", "Right" })
		{
			Swing(clips, "Attacks.90 " + side, 90f);
			Swing(clips, "Attacks.180 " + side, 180f);
		}
	}

	static Collider Weapon(Component owner)
	{
		// A disabled trigger box under its owner.
		BoxCollider c = Add<BoxCollider>("Weapon", owner.transform);
		c.isTrigger = true;
		c.enabled = false;
		return c;
	}

	void BuildEnemies()
	{
		// One bolt template, shared by the Caster and the Teleporter.
		Projectile bolt = ProjectilePrefab("Bolt");
		EnemyController goblin = Enemy<EnemyController>("Goblin");

		EC_Caster caster = Enemy<EC_Caster>("Caster");
		caster.combatType = CombatType.Ranged;
		caster.castObject = Thing("Cloud");
		caster.localCastObject = Thing("CastFlash");
		caster.anims_RangedAttacks = new[] { Hash("Base Layer.Bolt") };
		caster.rangedProjectile = bolt;
		caster.GetComponent<ClipEvents>().On("Base Layer.Cast", 0f, "OnSpecialAttack", 1).On("Base Layer.Cast", 0.5f, "OnSpecialAttackApex")
			.On("Base Layer.Cast", 1f, "OnSpecialAttack", 0).On("Base Layer.Bolt", 0.3f, "DeployAttack", 1);

		EC_Charger charger = Enemy<EC_Charger>("Charger", 7f);
		charger.hitCollider = Weapon(charger);
		charger.chargeCollisionMask = 1 << TileLayer;
		charger.capsuleRadius = 0.15f;
		charger.minChargeRange = 3f;
		charger.maxChargeRange = 6f;
		charger.GetComponent<ClipEvents>().On("Base Layer.ChargeBuildUp", 0.5f, "ToggleChargeMovement", 2)
			.On("Base Layer.ChargeEnd", 0.5f, "ToggleChargeMovement", 0).On("Base Layer.ChargeConnect", 0.5f, "ToggleChargeMovement", 0);

		// The Charger gets the same five heavy swings as the Heavy.
		HeavySwings(charger);

		EC_Heavy heavy = Enemy<EC_Heavy>("Heavy");
		heavy.hitCollider = Weapon(heavy);
		heavy.meleeAttackRange = 1.5f;
		HeavySwings(heavy);

		EC_GolemMini mini = Enemy<EC_GolemMini>("MiniGolem");
		GameObject rock = Thing("Rock");
		// All six rock fields share one array holding the single Rock template.
		mini.footRocks = mini.handRocks = mini.headRocks = mini.largeRocks = mini.mediumRocks = mini.smallRocks = new[] { rock };
		Transform[] bones = new Transform[15];
		// Fifteen bone points, assigned in this order to the fields below.
		for (int i = 0; i < 15; i++) bones[i] = New("Bone" + i, mini.transform).transform;
		mini.armAtL = bones[0]; mini.armAtR = bones[1]; mini.chestAt = bones[2]; mini.footAtL = bones[3]; mini.footAtR = bones[4];
		mini.forearmAtL = bones[5]; mini.forearmAtR = bones[6]; mini.handAtL = bones[7]; mini.handAtR = bones[8]; mini.headAt = bones[9];
		mini.pelvisAt = bones[10]; mini.shinAtL = bones[11]; mini.shinAtR = bones[12]; mini.thighAtL = bones[13]; mini.thighAtR = bones[14];

		EC_Golem golem = Enemy<EC_Golem>("Golem");
		golem.hitColliders = new[] { Weapon(golem) };
		// The Golem summons from the MiniGolem prefab, three at most. Its three attacks are plain
		// swings without spin.
		golem.miniGolem = mini.gameObject;
		golem.maxSpawnedEnemies = 3;
		ClipEvents golemClips = golem.GetComponent<ClipEvents>().On("Base Layer.Summon", 0.5f, "OnSpecialAttackApex").On("Base Layer.Summon", 1f, "ResetIdle");
		foreach (string attack in new[] { "Attacks.Attack 1", "Attacks.Attack 2", "Attacks.Stomp" }) Swing(golemClips, attack, 0f);

		EC_SelfDestruct bomb = Enemy<EC_SelfDestruct>("Bomb");
		bomb._skinRenderer = Add<SkinnedMeshRenderer>("Skin", bomb.transform);
		bomb._skinRenderer.sharedMaterial = Mat("BombSkin");
		bomb.explodePrefab = Thing("Explosion");

		EC_Slug slug = Enemy<EC_Slug>("Slug");
		// On the slug's own object, so that its particles' collisions reach the slug's handler; the
		// burst runs along the ground, so it meets bodies and not the tiles.
		slug.attackParticle = slug.gameObject.AddComponent<ParticleSystem>();
		// ~(1 << 8) keeps every layer bit except 8.
		slug.attackParticle.collidesWith = ~(1 << TileLayer);
		slug.GetComponent<ClipEvents>().On("Base Layer.Explode", 0.8f, "FinishedDeathAnimation");

		EC_Summoner summoner = Enemy<EC_Summoner>("Summoner", 6f);
		// The Summoner spawns up to two Goblins, with a melee range of 1.5 and a ranged range of
		// 10.
		summoner.enemyPrefab = goblin;
		summoner.localSummoningEffect = Thing("SummonFlash");
		summoner.targetSummoningEffect = Thing("SummonCircle");
		summoner.maxSpawnedEnemies = 2;
		summoner.meleeAttackRange = 1.5f;
		summoner.rangedAttackRange = 10f;
		summoner.anims_RangedAttacks = new[] { Hash("Base Layer.Bolt") };

		EC_Teleporter teleporter = Enemy<EC_Teleporter>("Teleporter", 6f);
		teleporter.combatType = CombatType.Ranged;
		teleporter.rangedProjectile = bolt;
		teleporter.anims_RangedAttacks = new[] { Hash("Base Layer.Shoot") };
		teleporter.GetComponent<ClipEvents>().On("Base Layer.Shoot", 0.3f, "DeployAttack", 1);

		foreach (EnemyController e in enemyPrefabs.Values)
		{
			// Registered under the bare object name rather than a folder path, after every enemy
			// is configured.
			Resources.Add(e.name, e.gameObject);
			Prefab(e);
		}
	}

	static EnemyMarker EnemyMarkerPrefab(string name, EnemyController enemy)
	{
		// The name gains Marker, so Goblin gives GoblinMarker and Random gives RandomMarker. The
		// description lower-cases it, as in "A goblin".
		EnemyMarker m = Add<EnemyMarker>(name + "Marker");
		m.enemyName = name;
		m.enemyDescription = "A " + name.ToLower();
		m.enemyPrefab = enemy;
		m.enemyPrefabList = new EnemyController[0];
		m.respawning = true;
		// Every enemy marker is worth 2 difficulty points and respawns.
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
		// Each mesh template has its own material named after it.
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
		// Bridge and Steps are thin: the box is 0.15 high, centred at 0.075, and the navpoint sits
		// on top at 0.15. Every other type is 1 high with its navpoint at 1.
		bool thin = type == TileType.Bridge || type == TileType.Steps;
		box.center = new Vector3(0f, thin ? 0.075f : 0.5f, 0f);
		box.size = new Vector3(1f, thin ? 0.15f : 1f, 1f);
		t._Type = type;
		t._collider = box;
		t._mask = Add<MeshRenderer>("Mask", t.transform);
		t._highlight = Add<MeshRenderer>("Highlight", t.transform);
		t._selected = Add<MeshRenderer>("Selected", t.transform);
		t._navpoint = New("Navpoint", t.transform).transform;
		// This tag is the one AstarPath's searchTag looks for.
		t._navpoint.gameObject.tag = "Navpoint";
		t._navpoint.localPosition = new Vector3(0f, thin ? 0.15f : 1f, 0f);
		t._navpointVisuals = new[] { New("Blocked", t._navpoint), New("Open", t._navpoint) };
		foreach (GameObject v in t._navpointVisuals) v.SetActive(false);
		return Prefab(t);
	}
}

/// <summary>
/// Stands in for the events of the animation clips: when the Animator enters a state, the messages
/// listed for that state are sent at their times, every clip counting as one second long.
/// </summary>
public class ClipEvents : MonoBehaviour
{
	[System.Serializable]
	public class Event
	{
		/// <summary>
		/// The full state path, hashed when compared. at is in normalized clip time, and arg is
		/// sent only when hasArg is set.
		/// </summary>
		public string state;
		public float at;
		public string message;
		public int arg;
		public bool hasArg;
	}

	/// <summary>
	/// A transition of the animator controller: from a state to another at the clip's time, or
	/// when a parameter is set (a trigger is used up) or cleared.
	/// </summary>
	[System.Serializable]
	public class Rule
	{
		public string from;
		public string to;
		/// <summary>
		/// A negative at means the rule has no time condition.
		/// </summary>
		public float at = -1f;
		public string parameter;
		public bool trigger;
		public bool whenFalse;
	}

	public List<Event> events = new List<Event>();
	public List<Rule> rules = new List<Rule>();
	/// <summary>
	/// Hash of the state seen on the previous frame. It starts at 0, so the first frame always
	/// counts as a new state.
	/// </summary>
	int state;
	/// <summary>
	/// Normalized time at the previous LateUpdate. It is -1 after entering a state, so events at
	/// time 0 still fire.
	/// </summary>
	float last = -1f;

	public ClipEvents On(string state, float at, string message)
	{
		events.Add(new Event { state = state, at = at, message = message });
		return this;
	}

	public ClipEvents On(string state, float at, string message, int arg)
	{
		events.Add(new Event { state = state, at = at, message = message, arg = arg, hasArg = true });
		return this;
	}

	public ClipEvents Go(string from, float at, string to)
	{
		rules.Add(new Rule { from = from, at = at, to = to });
		return this;
	}

	public ClipEvents When(string from, string parameter, string to, bool trigger = false, bool whenFalse = false, float at = -1f)
	{
		rules.Add(new Rule { from = from, parameter = parameter, to = to, trigger = trigger, whenFalse = whenFalse, at = at });
		return this;
	}

	void LateUpdate()
	{
		Animator animator = GetComponent<Animator>();
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		// A new state, or time running back because Play restarted the same state, resets last so
		// the state's events fire again.
		if (info.nameHash != state || info.normalizedTime < last)
		{
			state = info.nameHash;
			last = -1f;
		}
		// The list is copied because a handler that adds events would otherwise break the
		// enumeration.
		foreach (Event e in events.ToArray())
		{
			// An event fires once per pass: after last and no later than now. With last 0.25 and
			// now 0.35, an event at 0.3 fires, while events at 0.25 and 0.4 do not.
			if (Animator.StringToHash(e.state) != state || e.at <= last || e.at > info.normalizedTime) continue;
			if (e.hasArg) SendMessage(e.message, e.arg, SendMessageOptions.DontRequireReceiver);
			else SendMessage(e.message, SendMessageOptions.DontRequireReceiver);
		}
		last = info.normalizedTime;
		// If a message already switched the state, rules wait for the next frame.
		if (animator.GetCurrentAnimatorStateInfo(0).nameHash != state) return;
		foreach (Rule r in rules)
		{
			int p = string.IsNullOrEmpty(r.parameter) ? 0 : Animator.StringToHash(r.parameter);
			// A rule applies when its from state matches, the clip has reached at (if set), and
			// its parameter, if any, reads true, or false for whenFalse.
			if (Animator.StringToHash(r.from) != state || (r.at >= 0f && info.normalizedTime < r.at) || (p != 0 && animator.GetBool(p) == r.whenFalse)) continue;
			// A trigger is reset so that it leads to only one transition.
			if (r.trigger) animator.ResetTrigger(p);
			animator.Play(Animator.StringToHash(r.to));
			// Only the first matching rule is played each frame.
			return;
		}
	}
}
