using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's character in the level.
/// </summary>
public class CharController : MonoBehaviour
{
	public Transform _transform;
	public Collider _collider;
	public PhotonView _pview;
	public Tile currentTile;
	public RPGCharacter rpgCharacter;
	public bool moving;
	public bool inMenu;
	public List<Effect> effects = new List<Effect>();

	public void AddEffect(Effect effect)
	{
		effects.Add(effect);
	}

	public void KnockbackCharacter(Vector3 direction, float force)
	{
	}

	public void DamageCharacter(float amount, EnemyController attacker, int type = 0)
	{
	}

	public void TriggerDragonDamage(float multiplier = 1f)
	{
	}

	public void SetTargetPickup(int placement)
	{
	}
}
