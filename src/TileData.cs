/*
 * Converts a Tile to a flat record of ints, bools, vectors and neighbour IDs, and writes such a
 * record back onto a Tile. Enums are stored as ints, the no-sides and navigable flags as 0 or 1,
 * and neighbour references as their IDs, with -1 marking an empty slot.
 */
using UnityEngine;

public class TileData  {

	public int id;

	public  int t;
	public  int l;
	
	public  int mID;
	public  int bID;
	public  int tID;
	
	public  int mp;

	public  bool v = true;

	public  int s = 1;
	public  int p = 1;

	public 	Vector3 cB = Vector3.zero;
	public 	Vector3 cT = Vector3.zero;

	public 	float h;

	public int[] n;
	
	public TileData() {

		id = 0;

		t = 0;

		mID = 0;
		bID = 0;

		l = 0;

		mp = 0;

		v = true;
		
		s = 1;
		p = 1;

		cB = Vector3.zero;
		cT = Vector3.zero;
		h = 0;

		n = new int[8];

	}
	
	public TileData(Tile from) {

		id = from._ID;

		t = (int)from._Type;
		
		mID = from._meshID;
		bID = from._meshBlockID;
		tID = from._textureID;

		v = from._visible;
		
		l = from._layer;

		mp = (int)from._menuProp;

		cB = from._centerBottom;
		cT = from._centerTop;

		h = from._height;

		s = from._noSides ? 0 : 1;
		p = from.canNav ? 1 : 0;

		// A tile with no neighbour array still gets eight slots, all set to -1.
		if(from._neighbours != null) {
			n = new int[from._neighbours.Length];
			for(int i = 0;i<from._neighbours.Length;i++) {
				if(from._neighbours[i] != null) {
					n[i] = from._neighbours[i]._ID;
				} else {
					n[i] = -1;
				}
			}
		} else {
			n = new int[8];
			for(int i = 0;i<8;i++) {
				n[i] = -1;
			}
		}

	}
	
	/// <summary>
	/// s is 0 for a tile without sides and p is 1 for a tile that can be navigated.
	/// </summary>
	public void GetTileFromData(ref Tile to){

		to._ID = id;

		to._Type = (TileType)t;
		
		to._meshID = mID;
		to._meshBlockID = bID;

		to._visible = v;

		to._textureID = tID;
		
		to._layer = l;

		to._menuProp = (TileMenuProp)mp;
		
		to._centerBottom = cB;
		to._centerTop = cT;

		to._height = h;
		
		to._noSides = s == 0;

		to.canNav = p ==1;
		
		// Only neighbour IDs are restored, not references; to._neighbourIDs must already hold at
		// least n.Length entries, because it is not resized here.
		for(int i = 0;i<n.Length;i++) {
			to._neighbourIDs[i] = n[i];
		}

	}

}
