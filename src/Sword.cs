/*
 * Sword weapon type with a sharpness defaulting to 5 and valid stats of strength, luck and
 * endurance.
 */
using UnityEngine;

public class Sword : Weapon
{
	public float sharpness = 5.0f;
	
	public Sword() : base()
	{
		itemType = ItemType.Sword;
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
