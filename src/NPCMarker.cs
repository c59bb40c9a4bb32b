/// <summary>
/// A marker for an NPC.
/// </summary>
public class NPCMarker : Marker
{
}
