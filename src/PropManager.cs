using UnityEngine;

/// <summary>
/// Creates and removes the props on tiles.
/// </summary>
public class PropManager : MonoBehaviour
{
	public static PropManager inst;

	void Awake()
	{
		inst = this;
	}

	public void AddProp(string propName, string category, Tile tile, bool isNew)
	{
	}

	public void DestroyAllProps()
	{
	}

	public void RemovePropIgnorePropArray(Prop prop)
	{
	}
}
