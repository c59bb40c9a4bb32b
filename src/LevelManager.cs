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

	void Awake()
	{
		inst = this;
	}

	void Update()
	{
		// Tile edits ask for the path graph to be scanned again.
		if (dirtyPathScan && AstarPath.active != null)
		{
			AstarPath.active.Scan();
			dirtyPathScan = false;
		}
	}

	public void AddPlayOnlyGameObject(GameObject go)
	{
	}

	public void AddPoints(int points)
	{
		levelPoints += points;
	}
}
