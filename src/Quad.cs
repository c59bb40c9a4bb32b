using UnityEngine;

/// <summary>
/// One four-cornered face of a tile's mesh: a Triangle's three corners and a fourth. Only quads
/// that are fully visible are written into the mesh.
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

	/// <summary>
	/// Top-face UVs from the corners' place on the ground: one tile spans 0.25 in UV, so the
	/// texture repeats every four tiles.
	/// </summary>
	public void SetTopUV(Vector3 centerBottom)
	{
		uv1 = GroundUV(p1);
		uv2 = GroundUV(p2);
		uv3 = GroundUV(p3);
		uv4 = GroundUV(p4);
	}

	static Vector2 GroundUV(Vector3 p)
	{
		return new Vector2(p.x * 0.25f, p.z * 0.25f);
	}

	/// <summary>
	/// Copies this quad's corners, UVs, colours, face and winding into the target.
	/// </summary>
	public void QuadFrom(ref Quad target)
	{
		target.p1 = p1;
		target.p2 = p2;
		target.p3 = p3;
		target.p4 = p4;
		target.uv1 = uv1;
		target.uv2 = uv2;
		target.uv3 = uv3;
		target.uv4 = uv4;
		target.col1 = col1;
		target.col2 = col2;
		target.col3 = col3;
		target.col4 = col4;
		target.face = face;
		target.reverseWind = reverseWind;
		target._visible = _visible;
	}
}
