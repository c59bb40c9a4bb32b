/*
 * One triangle's corner positions, vertex indices, colours and UVs, with a normal worked out from
 * the winding of p1, p2 and p3.
 */
using UnityEngine;

public class Triangle {

	public Vector3 p1 = Vector3.zero;
	public Vector3 p2 = Vector3.zero;
	public Vector3 p3 = Vector3.zero;

	public int v1 = 0;
	public int v2 = 0;
	public int v3 = 0;

	public Color32 col1 = Color.white;
	public Color32 col2 = Color.white;
	public Color32 col3 = Color.white;

	public Vector2 uv1;
	public Vector2 uv2;
	public Vector2 uv3;
	
	public Vector3 normal = Vector3.up;

	public bool reverseWind = false;
	
	private bool hasNormal = false;

	public TileFace 	face;

	public Vector3 GetNormal() {
		if(!hasNormal) {
			Vector3 edge1 = p2 - p1;
			Vector3 edge2 = p3 - p1;
			// For example, p1 = (0,0,0), p2 = (1,0,0) and p3 = (0,0,1) give a cross product of
			// (0,-1,0), so the normal points down; a zero-area triangle normalizes to the zero
			// vector.
			Vector3 cross = Vector3.Cross(edge1,edge2);
			
			normal = cross.normalized;
		}

		return normal;
	}

	public float bottomLift = 0f;

}
