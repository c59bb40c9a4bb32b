using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side wall of a tile: a single quad from the tile's bottom edge up to its top edge. A beveled
/// wall leans in to meet the top, which is inset by the bevel. Corners p1 and p2 are the bottom
/// ones; p2 and p3 lie at the far end along the wall (west for Front, north for Right and Left,
/// east for Back).
/// </summary>
public class Side
{
	public Tile owner;
	public List<Quad> _quads = new List<Quad>();
	public Visibility _visible;
	public TileSideType _type;

	TileFace face;
	float bottom;
	float top;
	float cutoff;

	public Side(Tile owner)
	{
		this.owner = owner;
	}

	public Side Create(TileSideType type, TileFace face, Vector3 centerBottom, float top, float width, float bevelWidth)
	{
		_type = type;
		this.face = face;
		_visible = Visibility.Full;
		cutoff = centerBottom.y;
		Update(centerBottom, top, width, bevelWidth);
		return this;
	}

	/// <summary>
	/// Rebuilds the wall for the tile's bottom centre and top height, keeping its visibility.
	/// </summary>
	public void Update(Vector3 centerBottom, float top, float width, float bevelWidth)
	{
		Vector3 outward = Vector3.forward, along = Vector3.left;
		if (face == TileFace.Right)
		{
			outward = Vector3.right;
			along = Vector3.forward;
		}
		else if (face == TileFace.Back)
		{
			outward = Vector3.back;
			along = Vector3.right;
		}
		else if (face == TileFace.Left)
		{
			outward = Vector3.left;
			along = Vector3.forward;
		}
		float inset = _type == TileSideType.Beveled ? width - bevelWidth : width;
		bottom = centerBottom.y;
		this.top = top;
		Vector3 bottomCentre = centerBottom;
		Vector3 topCentre = new Vector3(centerBottom.x, top, centerBottom.z);

		Quad q = new Quad(owner);
		q.face = face;
		q.p1 = bottomCentre + outward * width - along * width;
		q.p2 = bottomCentre + outward * width + along * width;
		q.p3 = topCentre + outward * inset + along * inset;
		q.p4 = topCentre + outward * inset - along * inset;
		_quads = new List<Quad>();
		_quads.Add(q);
		Apply();
	}

	/// <summary>
	/// Full shows the wall, hidden up to the cutoff height; Partial hides it, the wall being shared
	/// with a neighbour.
	/// </summary>
	public void UpdateVisibility(Visibility visibility, TileSideType type, float cutoff)
	{
		_visible = visibility;
		this.cutoff = cutoff;
		Apply();
	}

	void Apply()
	{
		foreach (Quad q in _quads)
		{
			float from = Mathf.Max(bottom, cutoff);
			q.p1.y = from;
			q.p2.y = from;
			q.uv1 = new Vector2(0f, from * 0.25f);
			q.uv2 = new Vector2(0.25f, from * 0.25f);
			q.uv3 = new Vector2(0.25f, top * 0.25f);
			q.uv4 = new Vector2(0f, top * 0.25f);
			q._visible = _visible == Visibility.Full && from < top ? Visibility.Full : default(Visibility);
		}
	}

	/// <summary>
	/// Shows the wall quad again from the bottom up to the given share of the tile's height.
	/// </summary>
	public void ReHeightSide2(float height, int quadIndex)
	{
		Quad q = _quads[quadIndex];
		q.p1.y = bottom;
		q.p2.y = bottom;
		q.p3.y = bottom + (top - bottom) * height;
		q.p4.y = q.p3.y;
		q._visible = Visibility.Full;
	}

	/// <summary>
	/// Drops the wall quad's bottom the given amount below the tile's bottom.
	/// </summary>
	public void DropBottomSB(int quadIndex, float amount, Tile tile, bool flag)
	{
		_quads[quadIndex].p1.y = tile._centerBottom.y - amount;
		_quads[quadIndex].p2.y = tile._centerBottom.y - amount;
	}
}
