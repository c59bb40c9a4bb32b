using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates and removes the props on tiles.
/// </summary>
public class PropManager : MonoBehaviour
{
	public static PropManager inst;

	public List<Prop> _props = new List<Prop>();

	void Awake()
	{
		inst = this;
	}

	public void AddProp(string propName, string category, Tile tile, bool isNew)
	{
	}

	public void DestroyAllProps()
	{
		foreach (Prop p in _props)
		{
			if (p != null)
			{
				Destroy(p.gameObject);
			}
		}
		_props.Clear();
	}

	/// <summary>
	/// Takes one prop off its tile and destroys it, leaving the list of props as it is.
	/// </summary>
	public void RemovePropIgnorePropArray(Prop prop)
	{
		if (prop.tile != null)
		{
			prop.tile.RemoveProp(prop);
		}
		Destroy(prop.gameObject);
	}
}
