using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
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

	/// <summary>
	/// Reads the world map's adventures and the player's ratings, kept as JSON in the profile's
	/// files "identifier_MapAdventures.json" and "identifier_Ratings.json".
	/// </summary>
	public void Load_MapAdventures()
	{
		adventuresMap = Read<List<Adventure>>("MapAdventures") ?? new List<Adventure>();
		ratings = Read<List<AdventureRatings>>("Ratings") ?? new List<AdventureRatings>();
	}

	static T Read<T>(string name) where T : class
	{
		string path = string.Format("{0}_{1}.json", GM.identifier, name);
		if (!FileIO.DataExists(path))
		{
			return null;
		}
		string json = File.ReadAllText(Path.Combine(Application.persistentDataPath, path));
		return (T)new JsonReader(json, new JsonReaderSettings()).Deserialize(typeof(T));
	}
}
