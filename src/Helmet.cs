/// <summary>
/// Helmet item: sets its item type when constructed and allows the same three stats as Gloves:
/// Strength, Defense and Luck.
/// </summary>
public class Helmet : Item
{
    public Helmet()
    {
        itemType = ItemType.Helmet;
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
