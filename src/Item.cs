/// <summary>
/// An equipment item: its kind, its rarity and the stats it may roll.
/// </summary>
public class Item
{
	public ItemType itemType;
	public ItemRarity itemRarity;

	public virtual StatType[] GetValidStats()
	{
		return new StatType[0];
	}

	/// <summary>
	/// A shield's maximum protection follows its rarity: 10 for the lowest, 10 more each step up.
	/// </summary>
	public static void CalculateShieldProtection(Shield shield)
	{
		shield.SetShieldActiveProtection(10f * ((int)shield.itemRarity + 1));
	}
}
