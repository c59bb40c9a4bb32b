/*
 * Shield weapon holding a serialized maximum protection and a current protection kept between zero
 * and that maximum. The maximum is filled lazily: on its first read, a zero value triggers
 * Item.CalculateShieldProtection, and the current value is reset to the result.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class Shield : Weapon
{
	public float activeProtection;
	
	[JsonIgnore]
	private float currentProtection;
	[JsonIgnore]
	private bool checkedForUpdate = false;
	
	public Shield() : base()
	{
		itemType = ItemType.Shield;
	}
	
	public override float GetShieldActiveProtection()
	{
		// Bit of a hack to force an one-time update on the stats :(
		if ( !checkedForUpdate ) {
			// Only a zero maximum is recalculated, and this check runs once per instance.
			if ( activeProtection == 0.0f ) {
				Item.CalculateShieldProtection( this );
				currentProtection = activeProtection;
			}
			checkedForUpdate = true;
		}

		return activeProtection;
	}
	public override float GetCurrentShieldProtection()
	{
		return currentProtection;
	}
	public override void SetShieldActiveProtection( float amount )
	{
		activeProtection = amount;
	}

	public override float GetNormalisedShieldProtection()
	{
		return currentProtection / GetShieldActiveProtection();
	}

    public override void SetCurrentShieldProtection( float amount )
    {
        // With a maximum of 50, an amount of 70 becomes 50 and -5 becomes 0.
        currentProtection = Mathf.Clamp( amount, 0.0f, activeProtection );
    }

	public override Shield GetShield()
	{
		return this;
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
