using UnityEngine;

/// <summary>
/// The base of the traps: a player's or an enemy's body entering its trigger springs it (their
/// sensing triggers do not), and a trap that deals damage over time gives a player its effect.
/// </summary>
public class TrapBase : MonoBehaviour
{
	/// <summary>
	/// The amount of the effect a damage-over-time trap gives.
	/// </summary>
	public float damage = 1f;

	void OnTriggerEnter(Collider other)
	{
		CharController player = other.GetComponentInParent<CharController>();
		if (other.isTrigger || (player == null && other.GetComponentInParent<EnemyController>() == null))
		{
			return;
		}
		SpringTrap();
		TrapDamageOverTime dot = this as TrapDamageOverTime;
		if (player != null && dot != null)
		{
			player.AddEffect(new Effect(dot.effectDuration, dot.effectType, damage));
		}
	}

	public virtual void SpringTrap()
	{
	}
}
