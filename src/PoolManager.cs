using UnityEngine;

/// <summary>
/// A pool of Blood effects.
/// </summary>
public class PoolManager : MonoBehaviour
{
	public static PoolManager inst;

	void Awake()
	{
		inst = this;
	}

	public Blood GetBlood()
	{
		return null;
	}

	public void PutBlood(int id, Blood blood)
	{
	}
}
