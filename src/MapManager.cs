/*
 * Loads, builds and saves a tile map whose layout comes from a heightmap texture. Start calls
 * Load, which reads compressed JSON progress from Steam Cloud or a local file, or else calls
 * GenerateMap, which turns each heightmap pixel into a MapEntry, saves, and starts the build.
 * BuildMap, a coroutine, first instantiates tiles for the home entry and for entries holding an
 * adventure id. A frame later it places water or empty tiles beside the home and completed tiles,
 * shifts both roots back by homePosition, and grows mapBounds around the result. MapEntry is the
 * saved per-tile record; its neighbour array and scene marker are rebuilt on each build, not
 * saved.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization;
using Pathfinding.Serialization.JsonFx;

public class MapManager : MonoBehaviour 
{	
	const float multi = 9.0f; // distance between tiles
		
	/// <summary>
	/// Assigned in OnEnable and again at the end of BuildMap.
	/// </summary>
	public static MapManager inst;
	public Light mapLight;
	public Transform mapLightTransform;

	public GameObject mapInfoGO;
	public UIMapInfo mapInfo;

	public Texture2D mapHeightmap;
	public Texture2D homeIcon;

	public Transform _rootLand;
	public Transform _rootWater;

	public Transform prefabLand;
	public Transform prefabWater;
	public Transform prefabEmpty;

	/// <summary>
	/// Every tile of the map, one entry per heightmap pixel, in the column-by-column order
	/// GenerateMap adds them.
	/// </summary>
	public List<MapEntry> _map = new List<MapEntry>();
	/// <summary>
	/// Neighbour entries already handled by BuildMap's second pass, so a tile shared by two
	/// completed neighbours is built only once.
	/// </summary>
	private List<MapEntry> _buttons = new List<MapEntry>();
	public List<Transform> POI = new List<Transform>();

	public Texture2D bustedMapImage;
	/// <summary>
	/// Markers of the land and home tiles built in BuildMap's first pass; the second pass and the
	/// bounds calculation walk this list.
	/// </summary>
	private List<MapMarker> spawnedMarkers = new List<MapMarker>();

	public Vector3 homePosition;
	public Bounds mapBounds  = new Bounds();
	public MapMarker currentMarker;

	private int landCounter = 0;
	private int waterCounter = 0;
	/// <summary>
	/// Counts BuildMap runs that found no home, so GenerateMap is retried at most once.
	/// </summary>
	private int callCount = 0;

	void OnEnable()
	{
		inst = this;
	}

	void OnDisable()
	{

	}

	void Start()
	{
		Load();
	}

	private string GetNewID(int x, int y)
	{
		// Same "x_y" format as MapEntry.GetID, e.g. (3, 4) gives "3_4".
		return string.Format("{0}_{1}", x.ToString(), y.ToString());
	}

	// **************************************************************************
	// map generation / management methods
	// **************************************************************************

	void GenerateMap()
	{
		// create a new map - this should be when creating a new save state and/or when making major changes to the way the map is generated / work

		// clear the map if needed
		_map.Clear();		
		// Only the first pixel that passes the colour test becomes home; every later one, even a
		// matching one, becomes land.
		bool foundHome = false;
		
		MapEntry me = null;
		for(int x = 0; x < mapHeightmap.width; x++) 
		{
			for(int y = 0; y < mapHeightmap.height; y++) 
			{
				Color pix = mapHeightmap.GetPixel(x, y);

				me = new MapEntry();
				me.a = string.Empty;
				me.px = x;
				me.py = y;
				
				if (!foundHome && pix.g > 0.7f && pix.r < 0.3f) 
				{
					foundHome = true;
					me.t = 0;
				}
				else
				{
					me.t = 1;
					landCounter++;
				}
				// add it
				_map.Add(me);
			}
		}
		Debug.Log(string.Format("Map generated! Home point created: {0} Land tiles created: {1} Total tiles: {2}", foundHome, landCounter, _map.Count));

		// Saving before the build means a freshly generated map is stored even if the build stops
		// early.
		Save();		

		StartCoroutine(BuildMap());
	}

	IEnumerator BuildMap()
	{	
		MapEntry homeTile = _map.Find( x => x.t == 0);  // 0 is home, 1 is land, 2 is water
		Vector3 pos = Vector3.zero;
		if (homeTile != null)
		{
			pos.x = homeTile.px * multi;
			pos.z = homeTile.py * multi;
			homePosition = pos;
		}
		else
		{
			// With no home the map is regenerated once, which starts a new build; this one stops
			// there. A heightmap without a home pixel is not regenerated again.
			yield return null;
			Debug.LogError("No home found, rebuilding map!");
			if (callCount++ == 0)
				GenerateMap();
			yield break;
		}
	
		// instantiate each land tile where needed - start with land tiles
		pos = Vector3.zero;
		MapMarker m = null;

		MapEntry me = null;
		Transform land = null;
		for (int i = 0; i < _map.Count; i++)
		{
			me = _map[i];
			pos.x = me.px * multi;
			pos.z = me.py * multi;

			if (me != null)
			{	
				// if we have an adventure - we need to build it
				if (me.a.Length > 0 || me.t == 0)
				{
					// Neighbours are resolved here so the second pass can walk entry.neighbours
					// from this tile's marker.
					GetNeighbours(me);

					// build the tile (always display the home tile)
					land = (Transform)Instantiate(prefabLand, pos, Quaternion.identity);
					land.gameObject.SetActive(true);
					land.parent = _rootLand;
					// Tile local position is pixel index times multi, e.g. pixel (3, 4) gives (27,
					// 0, 36).
					land.localPosition = pos;
					land.name = me.GetID();

					m = land.GetComponent<MapMarker>();
					if (m != null)
					{					
						m.entry = me;	
						me.marker = m;
						if (me == homeTile)
						{
							currentMarker = m;
						}
						spawnedMarkers.Add(m);

						if (me.t == 0)
						{
							m.PopulateImage(homeIcon);
						}
						else if (me.a.Length > 0)
						{
							// should already be loaded by the load
							if (AdventureManager.inst.adventuresMap.Count == 0)
							{
								// Adventure data is loaded on demand if the map list is still
								// empty at this point.
								AdventureManager.inst.Load_MapAdventures();
							}

							Adventure a = AdventureManager.inst.adventuresMap.Find( p => p.id == me.a);
							if (a != null)
							{

								int rating = 0;
								bool reported = false;
								AdventureRatings adventureRating = AdventureManager.inst.ratings.Find( p => p.id == me.a);
								if (adventureRating != null)
								{
									rating = adventureRating.current_like;
									// A value of -1 means no report; any larger value counts as
									// reported.
									reported = (adventureRating.current_report > -1);
								}

								m.populateData(a.name, a.creator, a.complete > 0, a.diff, rating, reported, (a.creatorid != "SOLLERIO"), a.isNew);
								m.SetBlocked(a.reported > -1);

								// load the images
								m.PopulateImage(GetAdventureMapImage(me.a));
							}
							else
							{
								uTools.Log("adventure not found: "+me.a, Color.red);
							}

						}
					}					
					m = null;
				}
			}
			else
			{
				uTools.Log("Missing reference to map entry " + i);
			}
		}
		
		// wait a frame, populate the neighbours field nessesary on water and button tiles
		yield return null;
		// The bounds start as a zero-size box at the first marker's centre, so spawnedMarkers must
		// not be empty; the home tile is always built, so this holds when prefabLand carries a
		// MapMarker.
		mapBounds = new Bounds(spawnedMarkers[0].collider.bounds.center, Vector3.zero);

		MapMarker spawned = null;
		MapEntry neighbour = null;
		for (int i = 0; i < spawnedMarkers.Count; i++)
		{
			spawned = spawnedMarkers[i];
			// Only the home tile and markers flagged adventureComplete reveal the tiles around
			// them.
			if (spawned.adventureComplete || spawned.entry.t == 0)
			{
				for (int j = 0; j < spawned.entry.neighbours.Length; j++)
				{
					neighbour = spawned.entry.neighbours[j];
				
					// Skips positions off the map edge, entries already handled, and entries that
					// already have a marker from the first pass.
					if (neighbour == null || _buttons.Contains(neighbour) || (neighbour != null && neighbour.marker != null))
					{
						continue;
					}

					GetNeighbours(neighbour);

					pos.x = neighbour.px * multi;
					pos.z = neighbour.py * multi;

					Transform water = null;
					Transform button = null;

					// build the tile 
					if (neighbour.t == 2) // water
					{
						water = (Transform)Instantiate(prefabWater, pos, Quaternion.identity);
						water.gameObject.SetActive(true);
						water.parent = _rootWater;
						water.localPosition = pos;
						water.name = neighbour.GetID();
						// get the bounds for the map from water and empty (moved with the roots below)

						mapBounds.Encapsulate(water.gameObject.collider.bounds);
				
						m = water.GetComponent<MapMarker>();
						if (m != null)
						{					
							m.entry = neighbour;
							neighbour.marker = m;
							if (neighbour == homeTile)
							{
								currentMarker = m;
							}
						}
					}
					else if (neighbour.t == 1 && neighbour.a.Length == 0) // button
					{
						button = (Transform)Instantiate(prefabEmpty, pos, Quaternion.identity);
						button.gameObject.SetActive(true);

						button.parent = _rootLand; 
						button.localPosition = pos;
						button.name = neighbour.GetID();
					
						mapBounds.Encapsulate(button.gameObject.collider.bounds);

						m = button.GetComponent<MapMarker>();						
						if (m != null)
						{
							m.entry = neighbour;
							neighbour.marker = m;
							if (neighbour == homeTile)
							{
								currentMarker = m;
							}
						}
					}
					 
					// Recorded even when its type produces no tile, so it is not examined again.
					_buttons.Add(neighbour);
				}
			}
		}

		// re-position all maps 
		_rootLand.position -= homePosition;
		// Moving both roots back by homePosition puts the home tile where the roots were before
		// the move; the bounds gathered so far are shifted to match.
		_rootWater.position -= homePosition;
		mapBounds.center -= homePosition;

		// expand the bounds
		
		for (int i = 0; i < spawnedMarkers.Count; i++)
		{
			// These colliders are read after the roots moved, so no extra shift is needed for
			// them.
			mapBounds.Encapsulate(spawnedMarkers[i].gameObject.collider.bounds);	
		}
		// A 5-unit margin is added around every built tile.
		mapBounds.Expand(5.0f);
		
		inst = this;
		
		// The finished map object is disabled at the end of every successful build.
		this.gameObject.SetActive(false);
	}

	
	private void GetNeighbours(MapEntry me)
	{
	/*
		me.neighbours
		NO:0
		NE:1
		0E:2
		SE:3
		SO:4
		SW:5
		WO:6
		NW:7
		*/
		me.neighbours = new MapEntry[8];
		// Each direction is a separate linear search of _map, so one call scans the list eight
		// times; off-map positions stay null.
		me.neighbours[0] = _map.Find( p => p.px == me.px && p.py == me.py + 1);
		me.neighbours[1] = _map.Find( p => p.px == me.px + 1 && p.py == me.py + 1);
		me.neighbours[2] = _map.Find( p => p.px == me.px + 1 && p.py == me.py);
		me.neighbours[3] = _map.Find( p => p.px == me.px + 1 && p.py == me.py - 1);
		me.neighbours[4] = _map.Find( p => p.px == me.px && p.py == me.py - 1);
		me.neighbours[5] = _map.Find( p => p.px == me.px - 1 && p.py == me.py - 1);
		me.neighbours[6] = _map.Find( p => p.px == me.px - 1 && p.py == me.py);
		me.neighbours[7] = _map.Find( p => p.px == me.px - 1 && p.py == me.py  + 1);
			
		me.n = new string[8];
		for (int i = 0; i < me.n.Length; i++)
		{
			if (me.neighbours[i] != null)
			{
				// n holds the neighbour ids, or an empty string where none exists; unlike
				// neighbours, it is written by Save.
				me.n[i] = me.neighbours[i].GetID();
			}
			else
			{
				me.n[i] = string.Empty;
			}
		}
	}



	// **************************************************************************
	// Load and Save methods
	// **************************************************************************

	public void Load()
	{	
		string path = string.Format("{0}_Progress.bytes", GM.identifier);

		byte[] bytes = null; 
		bool useSteam = false;
		bool fileExists = true;
		if (Steamworks.isReady && Steamworks.activeInstance.CanSteamCloud())
		{
			bytes = Steamworks.activeInstance.LoadSteamCloudData(path);
		}
		
		// Cloud data that is missing or shorter than 10 bytes is treated as absent, and the local
		// file is tried instead.
		if (bytes == null || bytes.Length < 10)
		{
			if (FileIO.DataExists(path))
			{
				bytes = FileIO.LoadDataBytes(path);
				uTools.Log("NO MAP PROGRESS STEAM", Color.white);
			}
		}
		else
		{
			uTools.Log("LOADED MAP PROGRESS FROM STEAM ", Color.white);
		}
		
		if (bytes != null)
		{
			string json = ZipHelper.UncompressString(bytes);
			// Serialized entries always contain the field name px, so its absence marks the data
			// as unusable; the code then falls through to GenerateMap, which overwrites the save.
			if (json.Contains("px"))
			{
				JsonReaderSettings settings = new JsonReaderSettings();
				settings.AddTypeConverter(new IntKeyDictionaryConverter());
				JsonReader reader = new JsonReader(json, settings);
				IList<MapEntry> entries = (IList<MapEntry>)reader.Deserialize(typeof(List<MapEntry>));   

				if (entries.Count > 0)
				{
					// A saved list with no entries also falls through to generating a new map.
					_map = new List<MapEntry>(entries);

					// build it
					StartCoroutine(BuildMap());
					return;
				}
			}
			else
			{
				Debug.LogError("Map Data broken!");
			}
		}
		
		// otherwise
		GenerateMap();	
	}

	public void Save()
	{
		// Uses the same per-identifier file name as Load, and the same name is used for the cloud
		// copy.
		string path = string.Format("{0}_Progress.bytes", GM.identifier);
		
		StringBuilder sb = new StringBuilder();	
		JsonWriter writer = new JsonWriter(sb);
		// Only fields without JsonIgnore are written, so neighbours, marker, needsUpdate and
		// blocked are not saved.
		writer.Write(_map);
		byte[] data = ZipHelper.CompressString(sb.ToString());

		// The local file is always written; the cloud copy is written only when Steam Cloud is
		// available.
		FileIO.SaveData(path, data);
		if (Steamworks.isReady && Steamworks.activeInstance.CanSteamCloud())
		{
			Steamworks.activeInstance.SaveSteamCloudData(path, data);
			Debug.Log("<color=\"#0088FF\">STEAM MAP PROGRESS Saved</color>");
		}
	
		Debug.Log(string.Format("<color=\"#0088FF\">MAP Saved {0} entries</color>", _map.Count));
	}

	// **************************************************************************
	// Utilities / Helpers
	// **************************************************************************
		
	public Texture2D GetAdventureMapImage(string adventureId)
	{
		// disk path - desktop and mobile
		string path = string.Format("{0}/m_{1}.png", Application.persistentDataPath, adventureId);
		if (File.Exists(path))
		{
			// The 1x1 size is replaced by the PNG's own size in LoadImage; a new texture is
			// created on every call.
			Texture2D t = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			t.name = "MAPIMAGE " + adventureId;
			t.LoadImage(File.ReadAllBytes(path));
			t.filterMode = FilterMode.Trilinear;
			t.wrapMode = TextureWrapMode.Clamp;
			t.Apply();
			return t;
		}

		// image not found - request it again and use the fallback image
		Debug.LogWarning("Couldn't find image for " + adventureId);
		
		CoroutineHandler.GrabMapAgain(adventureId);

		// Callers always get a texture back: the shared fallback when the file is missing.
		return bustedMapImage;		
		
	}

	
	public void SetCurrentMarker(MapMarker newMarker)
	{
		// Either marker may be null; the old one is unhovered before the new one is hovered.
		if (currentMarker != null)
			currentMarker.OnHover(false);

		currentMarker = newMarker;

		if (currentMarker != null)
			currentMarker.OnHover(true);
	}
}

public class MapEntry
{
	// fields
	public string a;		// adventure id (string)
	public uint v;			// prop visit time
	public bool c;			// completed
	
	public int px;
	public int py;
	
	/// <summary>
	/// Type 0 is home, 1 is land and 2 is water; -1 marks an entry that has not been set.
	/// </summary>
	public int t;	// type of square, home, 

	public string[] n; // neighbours 
	
	// not serialized
	[JsonIgnore]
	public MapEntry[] neighbours; // the bouding squares / parents -> fetch using the name! -> _map.Find(px == px-1 etc...)
	[JsonIgnore]
	public MapMarker marker; // Reference to a scene object;
	[JsonIgnore]
	public bool needsUpdate;
	[JsonIgnore]
	public bool blocked;
	
	public MapEntry()
	{
		a = string.Empty;
		v = 0;
		c = false;
		
		// -1 coordinates mean the entry has not been placed on the map yet.
		px = -1;
		py = -1;
		t = -1;
	
		n = null;
	}

	public string GetID()
	{
		return string.Format("{0}_{1}", px.ToString(), py.ToString());
	}

	public bool isUsed()
	{
		// True for the home tile or any tile holding an adventure id, the same entries BuildMap
		// builds in its first pass.
		return (t == 0 || !String.IsNullOrEmpty(a)) ;
	}

	public bool Blocked()
	{
		return blocked;
	}
}
