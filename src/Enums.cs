/// <summary>
/// Face of a tile: the top and the four sides.
/// </summary>
public enum TileFace
{
	Top,
	Front,
	Right,
	Back,
	Left
}
