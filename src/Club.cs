public class Club : Weapon
{
    public Club()
    {
        itemType = ItemType.Club;
    }
    
    /// <summary>
    /// Club allows Strength, Defense and Luck.
    /// </summary>
    public override StatType[] GetValidStats()
    {
        return new StatType[] { 
                        StatType.Strength, 
                        StatType.Defense, 
                        StatType.Luck 
        };
    }    
}
