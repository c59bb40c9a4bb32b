/// <summary>
/// Gloves item: sets its item type when constructed and allows Strength, Defense and Luck stats.
/// </summary>
public class Gloves : Item
{
    public Gloves()
    {
        itemType = ItemType.Gloves;
    }

    public override StatType[] GetValidStats()
    {
        return new StatType[] { 
                        StatType.Strength,  
                        StatType.Defense, 
                        StatType.Luck
        };
    }
}    
