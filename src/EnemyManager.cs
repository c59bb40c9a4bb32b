using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// The level's enemy markers (a marker's id is its index, which its spawns carry), the enemy
/// marker prefabs grouped by type, the drawn patrol path and the floating numbers.
/// </summary>
public class EnemyManager : MonoBehaviour
{
	public static EnemyManager inst;

	public List<EnemyMarker> enemyMarkers = new List<EnemyMarker>();
	public Dictionary<string, List<EnemyMarker>> _allEnemies = new Dictionary<string, List<EnemyMarker>>();
	/// <summary>
	/// The enemy marker prefabs the editor offers.
	/// </summary>
	public EnemyMarker[] enemyPrefabs = new EnemyMarker[0];
	public Multiplier multiplierPrefab;
	public Material pathMaterial;
	public VectorLine pathLine;
	public Vector3[] pathWaypoints = new Vector3[0];

	void Awake()
	{
		inst = this;
		foreach (EnemyMarker m in enemyPrefabs)
		{
			string key = m.enemyType.ToString();
			if (!_allEnemies.ContainsKey(key))
			{
				_allEnemies.Add(key, new List<EnemyMarker>());
			}
			_allEnemies[key].Add(m);
		}
	}

	public void AddEnemyMarker(EnemyMarker marker)
	{
		if (!enemyMarkers.Contains(marker))
		{
			marker.id = enemyMarkers.Count;
			enemyMarkers.Add(marker);
		}
	}

	public void DestroyAllMarkers()
	{
		foreach (EnemyMarker m in enemyMarkers)
		{
			if (m != null)
			{
				Destroy(m.gameObject);
			}
		}
		enemyMarkers.Clear();
	}

	/// <summary>
	/// Removes the marker from its tile and the level; the others keep their ids equal to their
	/// indexes.
	/// </summary>
	public void RemoveEnemyMarker(EnemyMarker marker)
	{
		enemyMarkers.Remove(marker);
		for (int i = 0; i < enemyMarkers.Count; i++)
		{
			enemyMarkers[i].id = i;
		}
		if (marker.tile != null)
		{
			marker.tile.RemoveEnemyMarker();
		}
		MarkerManager.inst.DestroyMarker(marker);
	}

	public void ClearVectrosityPath()
	{
		if (pathLine != null)
		{
			pathLine.StopDrawing3DAuto();
		}
		pathLine = null;
		pathWaypoints = new Vector3[0];
	}

	public void DrawVectrosityPath(Vector3[] linePoints, Vector3[] waypoints)
	{
		ClearVectrosityPath();
		pathLine = new VectorLine("PatrolPath", linePoints, pathMaterial, 2f);
		pathLine.Draw3DAuto();
		pathWaypoints = waypoints;
	}

	public void NumberPopup(string text, Color color, Vector3 position)
	{
		Multiplier m = (Multiplier)Instantiate(multiplierPrefab, position, Quaternion.identity);
		m.label.text = text;
		m.label.color = color;
	}
}
