/// <summary>
/// The player's saved settings.
/// </summary>
public class SaveGame
{
	public string playername = string.Empty;
	public int dragonTickets;
}
