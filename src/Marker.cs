using UnityEngine;

/// <summary>
/// A marker placed on a tile in the editor: the spawn, the exit, an enemy or an NPC.
/// </summary>
public class Marker : MonoBehaviour
{
	public int id;
	public string type = string.Empty;
	public MarkerType markerType;
	public Tile tile;
	public GameObject visual;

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
