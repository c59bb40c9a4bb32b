/// <summary>
/// A saved record of AdventureData.
/// </summary>
public class NPCMarkerData
{
}
