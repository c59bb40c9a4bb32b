using UnityEngine;
using System;
using System.Collections.Generic;


public class MarkerManager : MonoBehaviour 
{
	public Material _previewMaterial;
	public Material _invalidMaterial;
	public List<Marker> _markers = new List<Marker>();
	private Dictionary<string, Marker> _markerObjects = new Dictionary<string, Marker>();

	public bool helperOk = false;
	private int expectedTiles = 8;
	
	public Marker spawnedMarkerPreview;

	private Dictionary<Renderer, Material> _tempMaterials = new Dictionary<Renderer, Material>();

	public static MarkerManager inst = null;
	public void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// Shows a preview marker over the given tile, tinted to show whether a marker may be placed
	/// there; null hides it.
	/// </summary>
	public void UpdateHelper(Tile tile)
	{

		bool needsToSpawn = false;
		// always destroy the preview whenever we are not holding the correct type
		
		if (spawnedMarkerPreview == null || spawnedMarkerPreview.type != (LevelManager.inst.currentEditSubMode == EditSubModes.MarkerEnd ? "PlayerExit" : string.Empty))
		{
			needsToSpawn = true;
		}

		// we need to spawn the marker first
		if (needsToSpawn && tile != null)
		{			
			// if the wrong types is spawned already, destroy it
			if (spawnedMarkerPreview != null) Destroy(spawnedMarkerPreview.gameObject);

			// get marker object
			Marker m = null;		// the marker object
			// An empty type is kept unless the edit submode is MarkerEnd, so in any other submode
			// the lookup is for "Markers/" with no name.
			string type = string.Empty;	// the type of marker the get method requires

			if (LevelManager.inst.currentEditSubMode == EditSubModes.MarkerEnd)
			{
				type = "PlayerExit";
			}

			// spawn our preview object			
			m = GetMarkerObject(type);
			if (m != null)
			{
				// The preview is parented to this manager so it can be detached and moved to a
				// tile later.
				spawnedMarkerPreview = Instantiate(m, tile._centerTop, m.transform.rotation) as Marker;	
				spawnedMarkerPreview.type = type;
				spawnedMarkerPreview.transform.parent = this.transform;
				
				CacheMaterials(spawnedMarkerPreview);				
			}
		}


		// update the position, colour and detect errors
		if (tile != null && spawnedMarkerPreview != null)
		{
			spawnedMarkerPreview.transform.position = tile._centerTop;
			
			// tile detection - if we don't have enough neighbouring tiles we can't place markers here
			int counter = 0;
			bool markerOk = true;
			for (int i = 0; i < tile._neighbours.Length; i++)
			{
				if (tile._neighbours[i] != null)
				{
					counter++;
					// Every neighbour must be free of props and at exactly the same height as the
					// tile.
					if (tile._neighbours[i]._blockedByProp || tile._neighbours[i]._centerTop.y != tile._centerTop.y)
					{
						markerOk = false;
					}
				}
			}

			// All eight surrounding tiles must exist, so tiles on the edge of the level always
			// fail.
			if (counter != expectedTiles)
			{
				markerOk = false;
				Debug.Log(string.Format("Bad tile no. Found {0}, expected {1}", counter, expectedTiles));
			}

			// now update the colours
			helperOk = markerOk;

			spawnedMarkerPreview.gameObject.SetActive(true);
			UpdatePreviewMaterials(spawnedMarkerPreview, helperOk);
		}
		else
		{
			helperOk = false;

			if (spawnedMarkerPreview != null) spawnedMarkerPreview.gameObject.SetActive(false);

		}


		// check other conditions:
		// if the ui is open we need to hide the helper
		if (LevelManager.inst.uiOpen && spawnedMarkerPreview != null)
		{
			spawnedMarkerPreview.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Moves the current preview onto the tile as a real marker and clears the preview slot, so the
	/// next UpdateHelper spawns a fresh one.
	/// </summary>
	public Marker DetachHelper(Tile targetTile)
	{
		if (spawnedMarkerPreview == null)
			return null;

		// detach the preview from the manager and return it so the editor manager can attach it to the tile. 
		Marker m = spawnedMarkerPreview;
		_markers.Add(m);
		targetTile.AttachMarker(m, true);
		// Materials must be restored before the preview slot is cleared, because RestoreMaterials
		// does nothing once it is null.
		RestoreMaterials(m);
		spawnedMarkerPreview = null;

		return m;
	}

	

	// ************************************************************************************************************
	// marker management
	// ************************************************************************************************************
	
	public void CacheMaterials(Marker marker)
	{
		// store a copy of the materials on the prefab
		_tempMaterials.Clear();
		Renderer[] rs = marker.GetComponentsInChildren<Renderer>();
		if (rs.Length > 0)
		{
			for(int i = 0; i < rs.Length; i++)
			{
				// cache a reference to the original material
				if (!_tempMaterials.ContainsKey(rs[i]) && rs[i].gameObject.name != "Selected")
				{
					// Reading material gives this renderer its own instance, and that instance is
					// what gets put back on restore.
					_tempMaterials.Add(rs[i], rs[i].material);
				}
			}
		}
	}


	public void RestoreMaterials(Marker marker)
	{
		// Works only on the renderers cached from the current preview; the marker argument is not
		// used.
		if (spawnedMarkerPreview == null)
			return;
	
		if (_tempMaterials.Count > 0)
		{
			foreach(Renderer r in _tempMaterials.Keys)
			{
				// restore all materials to their original settings
				if (r != null)
				{
					r.material = _tempMaterials[r];
				}
			}
		}
	}

	// update the material on all children to use the new material
	public void UpdatePreviewMaterials(Marker marker, bool ok)
	{
		// if we didn't spawn the preview intnentionally, stop now
		if (spawnedMarkerPreview == null)
			return;

		if (_tempMaterials.Count > 0)
		{
			foreach(Renderer r in _tempMaterials.Keys)
			{
				// only update good ones
				if (!ok)
				{			
					r.material = _invalidMaterial;
				}
				else
				{
					r.material = _previewMaterial;
				}
			}
		}
	}

	public void NotifyMarkersGameModeStart()
	{
		for (int i = 0; i < _markers.Count; i++)
		{
			// DontRequireReceiver lets markers without this handler ignore the message without an
			// error.
			_markers[i].SendMessage("OnEnterGameplay", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void NotifyMarkersCraftModeStart()
	{
		for (int i = 0; i < _markers.Count; i++)
		{
			_markers[i].SendMessage("OnEnterCraft", SendMessageOptions.DontRequireReceiver);
		}
	}

	public Marker AddMarker(string type, Tile targetTile, bool isNewMarker = true)
	{

		Marker m = null;
		Marker prefab = GetMarkerObject(type);
		if (prefab != null)
		{
			// creat a new one usion the prfab as a template
			m = (Marker)Instantiate(prefab, targetTile._centerTop, Quaternion.identity);
			if (m != null)
			{ 
				// add our marker to the marker list
				_markers.Add(m);
				m.type = type;

				// make sure it's in the right location
				m.transform.position = targetTile._centerTop;
				
				// attach it to the tile 
				targetTile.AttachMarker(m, isNewMarker);	
				// orientate it and add it
				m.transform.parent = this.transform;

				// A spawn marker is recorded on the level manager; with no level manager it is
				// hidden instead.
				if (type == "PlayerSpawn")
				{
					if (LevelManager.inst != null)
					{
						LevelManager.inst.markerPlayerSpawn = targetTile;
					}
					else
					{
						m.ToggleVisual(false);
					}
				}
			}
			return m;
		}
		else
		{
			if (GM.inst.state != GameState.Menu)
			{
				// BACK COMPAT CODE
				// if the marker doesn't exist and we're in edit mode - create just the prop form it instead
				if (DragonController.inst != null && type == "PlayerSpawn")
				{				
					// back compatability - if we can't find a spawn point - create one and spawn it
					PropManager.inst.AddProp("PlayerSpawn", "HIDDEN", targetTile, false);
				}
				else
				{
					Debug.LogError("Failed to fetch prop of type: " + type);
				}
			}
		}
		return null;

	}

	// get the marker prefab. If it doesn't exist, null gets returned (use this to pan back to adventures not supporting this change)
	public Marker GetMarkerObject(string type)
	{
		// use a dictionary
		if (_markerObjects.ContainsKey(type))
		{
			return _markerObjects[type];
		}
		else
		{	
			// fetch it from the resources
			Marker m = (Marker)Resources.Load(string.Format("Markers/{0}", type), typeof(Marker));
			if (m != null)	// add it
			{
				_markerObjects.Add(type, m);
			}
			return m;
		}
	}

	public void DestroyMarker(Marker marker)
	{		
		//if markers list contains the marker, remove it
		if (_markers.Contains(marker))
		{
			_markers.Remove(marker);
		}

		// destroy it
		GameObject.Destroy(marker.gameObject);
	}

	public void DestroyAllMarkers()
	{
		// for all and any markers not attached to a tile
		foreach(Marker m in _markers)
		{
			GameObject.Destroy(m.gameObject);
		}
		_markers.Clear();
	}
}
