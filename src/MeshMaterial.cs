using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One paint material of a theme.
/// </summary>
[Serializable]
public class MeshMaterial
{
	public string name = string.Empty;
	public Material material;
	public MaterialCategories category;
	public MeshPriotiry stripPriority = MeshPriotiry.None;
	/// <summary>
	/// The theme's default paint.
	/// </summary>
	public bool def;
	/// <summary>
	/// Not offered in the paint palette.
	/// </summary>
	public bool hide;
	public string description = string.Empty;
	public List<Block> blocks = new List<Block>();
}
