using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates and removes the props on tiles; a prop is loaded by name from Resources, under
/// "Props/category/name".
/// </summary>
public class PropManager : MonoBehaviour
{
	public static PropManager inst;

	public List<Prop> _props = new List<Prop>();

	void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// Stands the prop on the tile: on its top, or its bottom plus the prop's ideal height when
	/// the prop stays grounded.
	/// </summary>
	public void AddProp(string propName, string category, Tile tile, bool isNew)
	{
		Prop prefab = (Prop)Resources.Load(string.Format("Props/{0}/{1}", category, propName), typeof(Prop));
		if (prefab == null)
		{
			Debug.LogError("No prop " + propName + " in " + category);
			return;
		}
		Vector3 pos = prefab.forceGrounded ? tile._centerBottom + new Vector3(0f, prefab.idealPosYFromTop, 0f) : tile._centerTop;
		Prop p = (Prop)Instantiate(prefab, pos, prefab.transform.rotation);
		p.name = propName;
		p.tile = tile;
		p.transform.parent = transform;
		_props.Add(p);
		tile.AttatchProp(p, isNew);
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
