using RPG;

/// <summary>
/// The store of recorded playthroughs.
/// </summary>
public class Analytics
{
	public Playthrough GetNewestPlaythrough(string adventureId)
	{
		return null;
	}

	public void AddPlaythrough(Playthrough playthrough, bool save)
	{
	}
}
