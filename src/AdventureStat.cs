/// <summary>
/// A plain holder of public fields: two identifying strings, unsigned and signed counters, and
/// three float time values, all given starting values by the constructor.
/// </summary>
public class AdventureStat {

	public string aid; /* adventure gameid */
	public string aname; /* adventure name */
	public uint plays;
	public float time;
	public float t_min;
	public float t_max;
	public uint death;
	public uint kills;
	public uint chests;
	public uint loot;
	public uint dkeys;
	public uint scrolls;
	public uint gold;
	public uint levels;
	public uint xp;
	public uint likes;
	public int dislikes;
	public int nlikes;
	public int complete;
	public int reportcount0;
	public int reportcount1;
	public int reportcount2;
	public int reportid;

	/// <summary>
	/// Numeric fields would already default to zero, but the strings would otherwise be null. The
	/// constructor sets them to empty, and it starts reportid at -1 instead of zero, unlike every
	/// other field.
	/// </summary>
	public AdventureStat() {
		aid = string.Empty; /* adventure gameid */
		aname = string.Empty; /* adventure name */
		plays = 0;
		time = 0f;
		t_min = 0f;
		t_max = 0f;
		death = 0;
		kills = 0;
		chests = 0;
		loot = 0;
		dkeys = 0;
		scrolls = 0;
		gold = 0;
		levels = 0;
		xp = 0;
		likes = 0;
		nlikes = 0;
		dislikes = 0;
		complete = 0;
		reportcount0 = 0;
		reportcount1 = 0;
		reportcount2 = 0;
		reportid = -1;
	}
}
