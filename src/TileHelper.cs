using UnityEngine;

/// <summary>
/// The eight neighbour slots of a tile, clockwise from north (+z): 0 N, 1 NE, 2 E, 3 SE, 4 S, 5 SW,
/// 6 W, 7 NW, one tile being one unit.
/// </summary>
public static class TileHelper
{
	public static Vector3[] offsets = {
		new Vector3(0f, 0f, 1f),
		new Vector3(1f, 0f, 1f),
		new Vector3(1f, 0f, 0f),
		new Vector3(1f, 0f, -1f),
		new Vector3(0f, 0f, -1f),
		new Vector3(-1f, 0f, -1f),
		new Vector3(-1f, 0f, 0f),
		new Vector3(-1f, 0f, 1f)
	};

	/// <summary>
	/// The slot in which the second position lies as seen from the first.
	/// </summary>
	public static int GetNeighbourID(Vector3 from, Vector3 to)
	{
		float angle = Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
		return (Mathf.RoundToInt(angle / 45f) + 8) % 8;
	}

	/// <summary>
	/// The tile whose top lies within two units below the point, or null.
	/// </summary>
	public static Tile TileBelow(Vector3 point, int layerMask)
	{
		RaycastHit hit;
		return Physics.Raycast(point, Vector3.down, out hit, 2f, layerMask) ? hit.collider.GetComponent<Tile>() : null;
	}
}
