using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side wall of a tile, as quads.
/// </summary>
public class Side
{
	public Tile owner;
	public List<Quad> _quads = new List<Quad>();
	public Visibility _visible;
	public TileSideType _type;

	public Side(Tile owner)
	{
		this.owner = owner;
	}

	public Side Create(TileSideType type, TileFace face, Vector3 centerBottom, float top, float width, float bevelWidth)
	{
		return this;
	}

	public void Update(Vector3 centerBottom, float top, float width, float bevelWidth)
	{
	}

	public void UpdateVisibility(Visibility visibility, TileSideType type, float cutoff)
	{
	}

	public void ReHeightSide2(float height, int mode)
	{
	}

	public void DropBottomSB(int mode, float amount, Tile tile, bool flag)
	{
	}
}
