using UnityEngine;

/// <summary>
/// A marker placed on a tile in the editor: the spawn, the exit, an enemy, an NPC or a trap. Enemy
/// markers join the level's list of enemy markers, where their id is their index.
/// </summary>
public class Marker : MonoBehaviour
{
	public int id;
	public string type = string.Empty;
	public MarkerType markerType;
	public Tile tile;
	public GameObject visual;

	void Start()
	{
		if (markerType == MarkerType.Enemy && EnemyManager.inst != null)
		{
			EnemyManager.inst.AddEnemyMarker((EnemyMarker)this);
		}
	}

	public void ToggleVisual(bool state)
	{
		if (visual != null)
		{
			visual.SetActive(state);
		}
	}

	public virtual void OnEnterGameplay()
	{
	}

	public virtual void OnEnterCraft()
	{
	}
}
