using System.Collections.Generic;

using UnityEngine;

	
// Class for storing objective data for a specific level
// Acts as a database entry, so DO NOT ADD ANY FUNCTIONALITY BEYOND SERIALIZE/DESERIALIZE

public class AdventureObjectiveData
{
	public string id;
	public Dictionary<int,bool> objectives;
	
	// Generic Constructor
	public AdventureObjectiveData()
	{
		// Starts empty rather than null so ToString and the counters work before any data is
		// loaded.
		id = string.Empty;
		objectives = new Dictionary<int,bool>();
	}
	
	// Constructor for a blank database entry
	public AdventureObjectiveData(string id)
	{
		this.id = id;
		objectives = new Dictionary<int,bool>();
	}
	
	// Finds out how many objectives exist for this level, by type
	public int GetObjectiveCount(out int singleplayer, out int multiplayer)
	{
		singleplayer = 0;
		multiplayer = 0;
		
		int count = 0;
		
		// The returned count always equals singleplayer plus multiplayer and TotalObjectives, and
		// an empty dictionary gives 0 for all three.
		foreach(KeyValuePair<int,bool> objective in objectives)
		{
			count++;
			
			// Keys below 100 count as single-player and 100 or above as multiplayer, so keys 5 and
			// 120 give singleplayer 1 and multiplayer 1.
			if (objective.Key < 100)
				++singleplayer;
			else
				++multiplayer;
		}
		
		return count;
	}
	
	// Gets the total amount of objectives for this level
	// Does not account for whether they are completed or not, or filtering at all
	public int TotalObjectives
	{
		get { return objectives.Count; }
	}
	
	// Gets the amount of objectives for this level that are completed
	public int CompletedObjectives
	{
		get
		{
			int count = 0;
			
			foreach(KeyValuePair<int,bool> objective in objectives)
			{
				// Only entries whose value is true count, so a level with three objectives and one
				// done gives 1.
				count += objective.Value ? 1 : 0;
			}
			
			return count;
		}
	}
	
	// string representation of the objective data for the level ID, does not include details about individual objectives
	public override string ToString()
	{
		return string.Format("Objectives for level {0} : {1}/{2}", id, CompletedObjectives, TotalObjectives);
	}
}
