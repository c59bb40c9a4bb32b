/// <summary>
/// Data record for one creator's leaderboard row; the constructor sets both strings to empty and
/// all six ints to zero, so no field starts null.
/// </summary>
public class CreatorLeaderboard
{
    public string creatorid;
    public string creator;
    public int rank;
    public int likes;
    public int nlikes;
    public int dislikes;
    public int plays;
    public int adventures;

    public CreatorLeaderboard()
    {
        creatorid = string.Empty;
        creator = string.Empty;
        rank = 0;
        likes = 0;
        nlikes = 0;
        dislikes = 0;
        plays = 0;
        adventures = 0;
    }
}
