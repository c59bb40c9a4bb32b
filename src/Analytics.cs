using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
using RPG;
using UnityEngine;

/// <summary>
/// The store of recorded playthroughs: kept in memory, and the saved ones also as their JSON in
/// the folder Analytics under persistentDataPath.
/// </summary>
public class Analytics
{
	public List<Playthrough> playthroughs = new List<Playthrough>();

	static string Folder
	{
		get
		{
			string folder = Path.Combine(Application.persistentDataPath, "Analytics");
			Directory.CreateDirectory(folder);
			return folder;
		}
	}

	/// <summary>
	/// The adventure's newest playthrough, in memory or on disk, or null.
	/// </summary>
	public Playthrough GetNewestPlaythrough(string adventureId)
	{
		List<Playthrough> all = playthroughs.FindAll(p => p.aid == adventureId);
		foreach (string file in Directory.GetFiles(Folder, adventureId + "_*.json"))
		{
			all.Add((Playthrough)new JsonReader(File.ReadAllText(file), new JsonReaderSettings()).Deserialize(typeof(Playthrough)));
		}
		Playthrough newest = null;
		foreach (Playthrough p in all)
		{
			if (newest == null || p.datenum > newest.datenum)
			{
				newest = p;
			}
		}
		return newest;
	}

	public void AddPlaythrough(Playthrough playthrough, bool save)
	{
		playthroughs.Add(playthrough);
		if (save)
		{
			File.WriteAllText(Path.Combine(Folder, playthrough.aid + "_" + playthrough.datenum + ".json"), playthrough.GetJSON());
		}
	}
}
