/// <summary>
/// One saved entry of an AdventureData list.
/// </summary>
public class NPCMarkerData
{
}
