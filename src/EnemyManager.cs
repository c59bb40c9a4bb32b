using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's enemy markers, the drawn patrol path and the damage numbers.
/// </summary>
public class EnemyManager : MonoBehaviour
{
	public static EnemyManager inst;

	public List<EnemyMarker> enemyMarkers = new List<EnemyMarker>();
	public Dictionary<string, List<EnemyMarker>> _allEnemies = new Dictionary<string, List<EnemyMarker>>();

	void Awake()
	{
		inst = this;
	}

	public void DestroyAllMarkers()
	{
	}

	public void RemoveEnemyMarker(EnemyMarker marker)
	{
	}

	public void ClearVectrocityPath()
	{
	}

	public void DrawVectrocityPath(Vector3[] linePoints, Vector3[] waypoints)
	{
	}

	public void NumberPopup(string text, Color color, Vector3 position)
	{
	}
}
