using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the adventures: the current one, the world map's and the player's ratings.
/// </summary>
public class AdventureManager : MonoBehaviour
{
	public static AdventureManager inst;

	public Adventure currentAdventure;
	public List<Adventure> adventuresMap = new List<Adventure>();
	public List<AdventureRatings> ratings = new List<AdventureRatings>();
	public bool errorNeighbours;

	void Awake()
	{
		inst = this;
	}

	public void SetUnsaved()
	{
		if (currentAdventure != null)
		{
			currentAdventure.unsaved = true;
		}
	}

	public void Load_MapAdventures()
	{
	}
}
