using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The behaviour settings of an enemy marker: its patrol waypoints and the key it drops.
/// </summary>
[Serializable]
public class EnemyBehaviourData
{
	/// <summary>
	/// 0 is no key; n drops key colour n.
	/// </summary>
	public int dropsKey;
	public BehaviourType behaviourType;
	public PatrolType patrolType;
	public List<Vector3> pathPositions = new List<Vector3>();

	public int pathLength
	{
		get { return pathPositions.Count; }
	}

	public void AddPathPosition(Vector3 pos)
	{
		pathPositions.Add(pos);
	}

	public bool RemovePath(Vector3 pos)
	{
		return pathPositions.Remove(pos);
	}

	public bool ReversePath()
	{
		if (pathPositions.Count < 2)
		{
			return false;
		}
		pathPositions.Reverse();
		return true;
	}
}
