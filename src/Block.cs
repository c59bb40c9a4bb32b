using System;

/// <summary>
/// A block variant of a paint material.
/// </summary>
[Serializable]
public class Block
{
	/// <summary>
	/// Tiles of this block get only a top face.
	/// </summary>
	public bool justTop;
}
