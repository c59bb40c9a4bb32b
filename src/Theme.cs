using System;
using System.Collections.Generic;

/// <summary>
/// A theme: its paint materials in index order; Tile._meshID indexes them.
/// </summary>
[Serializable]
public class Theme
{
	public string name = string.Empty;
	public List<MeshMaterial> meshMaterials = new List<MeshMaterial>();
	/// <summary>
	/// The material whose mesh takes the side walls of grass tiles.
	/// </summary>
	public MeshMaterial defaultDirt;
}
