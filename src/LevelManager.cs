using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level editor and play-test controller of the current level.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager inst;

	public EditModes currentEditMode;
	public EditSubModes currentEditSubMode;
	public bool gameOver;
	public bool uiOpen;
	public bool tutorialStage1;
	public bool dirtyPathScan;
	public float sculptHeight = 1f;
	public int currentMeshID;
	public int lastMeshID;
	public int currentMeshBlockID;
	public LayerMask selectionMaskCraft = -1;
	public Transform indicator;
	public Tile markerPlayerSpawn;
	public List<Tile> _selectedtiles = new List<Tile>();
	public List<GameObject> _itemsToRebuild = new List<GameObject>();
	public List<TileMask> _maskTiles = new List<TileMask>();
	public List<TrapSpinning> _spinningTraps = new List<TrapSpinning>();
	/// <summary>
	/// The level's build budget.
	/// </summary>
	public int levelPoints;
	/// <summary>
	/// Seconds between the turns of the spinning traps in Test.
	/// </summary>
	public float spinInterval = 2f;
	float nextSpin;
	List<GameObject> playOnly = new List<GameObject>();

	void Awake()
	{
		inst = this;
	}

	void Update()
	{
		// Tile edits ask for the items on tiles to be rebuilt and the path graph to be scanned
		// again.
		if (dirtyPathScan)
		{
			foreach (GameObject go in _itemsToRebuild.ToArray())
			{
				go.SendMessage("Rebuild", SendMessageOptions.DontRequireReceiver);
			}
			if (AstarPath.active != null)
			{
				AstarPath.active.Scan();
			}
			dirtyPathScan = false;
		}
		if (currentEditMode == EditModes.Test && Time.time >= nextSpin)
		{
			nextSpin = Time.time + spinInterval;
			foreach (TrapSpinning trap in _spinningTraps.ToArray())
			{
				trap.Spin(trap._transform.localEulerAngles + new Vector3(0f, 90f, 0f));
			}
		}
	}

	/// <summary>
	/// Switches between crafting the level and testing it. Entering Test starts recording a
	/// playthrough from the spawn, tells the markers and darkens the tile masks again; going back
	/// saves the recording, tells the markers and removes what only play made.
	/// </summary>
	public void SetEditMode(EditModes mode)
	{
		if (mode == currentEditMode)
		{
			return;
		}
		currentEditMode = mode;
		AnalyticsManager analytics = AnalyticsManager.inst;
		if (mode == EditModes.Test)
		{
			if (analytics != null)
			{
				analytics.playthrough = new RPG.Playthrough();
				analytics.AddKey(GM.theCharacter.index, Key.Start, markerPlayerSpawn);
			}
			MarkerManager.inst.NotifyMarkersGameModeStart();
			foreach (TileMask mask in _maskTiles.ToArray())
			{
				mask.Reset(true);
			}
		}
		else
		{
			if (analytics != null && analytics.playthrough != null)
			{
				analytics.playthrough.Save();
			}
			MarkerManager.inst.NotifyMarkersCraftModeStart();
			foreach (GameObject go in playOnly)
			{
				if (go != null)
				{
					Destroy(go);
				}
			}
			playOnly.Clear();
		}
	}

	public void AddPlayOnlyGameObject(GameObject go)
	{
		playOnly.Add(go);
	}

	public void AddPoints(int points)
	{
		levelPoints += points;
	}
}
