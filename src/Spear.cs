/*
 * Spear weapon type whose valid stats are strength, defense and luck.
 */
using UnityEngine;

public class Spear : Weapon
{
	public Spear() : base()
	{
		itemType = ItemType.Spear;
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
