/// <summary>
/// Boots item: sets its item type when constructed and allows Defense, Luck and Endurance stats,
/// but not Strength.
/// </summary>
public class Boots : Item
{
    public Boots()
    {
        itemType = ItemType.Boots;
    }

    public override StatType[] GetValidStats()
    {
        return new StatType[] { 
                        StatType.Defense, 
                        StatType.Luck, 
                        StatType.Endurance
        };
    }
}    
