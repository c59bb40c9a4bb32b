using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object placed on a tile: a bridge, steps, a ladder, a tree...
/// </summary>
public class Prop : MonoBehaviour
{
	public Tile tile;
	public PropType type;
	public bool tileSeams = true;
	public bool blocksPathfinding;
	public bool forceGrounded;
	public float requiredHeight;
	public float idealPosYFromTop;
	public List<EventDelegate> onTileChange = new List<EventDelegate>();
}
