/// <summary>
/// Bow weapon: sets its item type when constructed and allows Strength, Defense and Luck stats, but
/// not Endurance.
/// </summary>
public class Bow : Weapon {

    public Bow()
    {
        itemType = ItemType.Bow;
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
