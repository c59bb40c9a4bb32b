/// <summary>
/// Crossbow weapon: sets its item type when constructed, allows Strength, Defense and Luck stats,
/// and adds a public range field that defaults to 15.
/// </summary>
public class Crossbow : Weapon {

    public float range = 15f;

    public Crossbow()
    {
        itemType = ItemType.Crossbow;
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
