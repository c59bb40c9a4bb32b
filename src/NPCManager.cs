/*
 * Tracks the level's NPC markers and destroys them, all at once or singly after telling the
 * marker's tile.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's NPC markers.
/// </summary>
public class NPCManager : MonoBehaviour
{
	public static NPCManager inst;

	public List<NPCMarker> _npcs = new List<NPCMarker>();

	void Awake()
	{
		inst = this;
	}

	public void DestroyAllMarkers()
	{
		foreach (NPCMarker m in _npcs)
		{
			// Markers destroyed elsewhere compare equal to null in Unity, so they are skipped.
			if (m != null)
			{
				Destroy(m.gameObject);
			}
		}
		_npcs.Clear();
	}

	public void RemoveNPC(NPCMarker marker)
	{
		_npcs.Remove(marker);
		if (marker.tile != null)
		{
			marker.tile.RemoveMarker();
		}
		Destroy(marker.gameObject);
	}
}
