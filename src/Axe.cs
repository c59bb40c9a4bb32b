/// <summary>
/// Axe weapon: sets its item type when constructed and allows Strength, Luck and Endurance stats,
/// but not Defense.
/// </summary>
public class Axe : Weapon {

    public Axe()
    {
        itemType = ItemType.Axe;
    }

    public override StatType[] GetValidStats()
    {
        return new StatType[] { 
                        StatType.Strength, 
                        StatType.Luck, 
                        StatType.Endurance
        };
    }
}
