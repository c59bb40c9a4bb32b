using UnityEngine;

/// <summary>
/// One four-cornered face of a tile's mesh: a Triangle's three corners and a fourth.
/// </summary>
public class Quad : Triangle
{
	public Tile owner;

	public Vector3 p4 = Vector3.zero;
	public Vector2 uv4;
	public Color32 col4 = Color.white;
	public int v4 = 0;
	public Visibility _visible = Visibility.Full;

	public Quad(Tile owner)
	{
		this.owner = owner;
	}

	public void SetTopUV(Vector3 centerBottom)
	{
	}

	public void QuadFrom(ref Quad target)
	{
	}
}
