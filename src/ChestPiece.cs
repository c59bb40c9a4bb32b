/// <summary>
/// Chest item: sets its item type when constructed and allows four stats, Strength, Defense, Luck
/// and Endurance, which is more than any other item here.
/// </summary>
public class ChestPiece : Item {

    public ChestPiece()
    {
        itemType = ItemType.Chest;
    }

    public override StatType[] GetValidStats()
    {
        return new StatType[] { 
                        StatType.Strength, 
                        StatType.Defense, 
                        StatType.Luck,
                        StatType.Endurance 
        };
    }
}
