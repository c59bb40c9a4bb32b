/// <summary>
/// A weapon. The shield members answer for a weapon that is no shield: no protection and no
/// shield; Shield overrides them.
/// </summary>
public class Weapon : Item
{
	public virtual float GetShieldActiveProtection()
	{
		return 0f;
	}

	public virtual float GetCurrentShieldProtection()
	{
		return 0f;
	}

	public virtual void SetShieldActiveProtection(float amount)
	{
	}

	public virtual float GetNormalisedShieldProtection()
	{
		return 0f;
	}

	public virtual void SetCurrentShieldProtection(float amount)
	{
	}

	public virtual Shield GetShield()
	{
		return null;
	}
}
