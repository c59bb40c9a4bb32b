using UnityEngine;

/// <summary>
/// The level's NPC markers.
/// </summary>
public class NPCManager : MonoBehaviour
{
	public static NPCManager inst;

	void Awake()
	{
		inst = this;
	}

	public void DestroyAllMarkers()
	{
	}

	public void RemoveNPC(NPCMarker marker)
	{
	}
}
