using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of Blood effects made from a prefab, parked above the level while idle.
/// </summary>
public class PoolManager : MonoBehaviour
{
	public static PoolManager inst;

	public Blood bloodPrefab;
	public int bloodCount = 3;
	public List<Blood> bloods = new List<Blood>();

	void Awake()
	{
		inst = this;
		for (int i = 0; i < bloodCount; i++)
		{
			Blood b = (Blood)Instantiate(bloodPrefab, new Vector3(0f, 200f, 0f), Quaternion.identity);
			b.SetParent(transform);
			bloods.Add(b);
		}
	}

	/// <summary>
	/// Hands out an idle effect, or null when none is left.
	/// </summary>
	public Blood GetBlood()
	{
		if (bloods.Count == 0)
		{
			return null;
		}
		Blood b = bloods[bloods.Count - 1];
		bloods.RemoveAt(bloods.Count - 1);
		return b;
	}

	public void PutBlood(int id, Blood blood)
	{
		if (!bloods.Contains(blood))
		{
			bloods.Add(blood);
		}
	}
}
