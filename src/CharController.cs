using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's character in the level. It joins the game's players when it comes into the scene,
/// keeps track of the tile under it (reporting each new tile to the analytics), and takes damage from enemies, from effects such as poison
/// over their duration, and from the dragon's breath and tail; killed in the dragon's fight, it is
/// handed to the dragon.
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
	public float health = 100f;
	/// <summary>
	/// The damage of one hit of its weapon.
	/// </summary>
	public float damage = 10f;
	public float dragonBreathDamage = 0.5f;
	public float dragonTailDamage = 20f;
	public LayerMask tileMask = -1;
	public List<Effect> effects = new List<Effect>();
	public int targetPickup = -1;

	Vector3 lastPosition;

	void Awake()
	{
		rpgCharacter.controller = this;
		rpgCharacter.index = GM.theCharacters.Count;
		GM.theCharacters.Add(rpgCharacter);
		if (_pview.isMine && (GM.theCharacter == null || GM.theCharacter.controller == null))
		{
			GM.theCharacter = rpgCharacter;
		}
		lastPosition = _transform.position;
	}

	void OnDestroy()
	{
		GM.theCharacters.Remove(rpgCharacter);
	}

	void Update()
	{
		moving = _transform.position != lastPosition;
		lastPosition = _transform.position;
		Tile t = TileHelper.TileBelow(_transform.position + Vector3.up * 0.5f, tileMask);
		if (t != null && t != currentTile)
		{
			currentTile = t;
			if (AnalyticsManager.inst != null)
			{
				AnalyticsManager.inst.AddKey(rpgCharacter.index, Key.Location, t);
			}
		}
		for (int i = effects.Count - 1; i >= 0; i--)
		{
			Hurt(effects[i].Tick());
			if (effects[i].duration <= 0f)
			{
				effects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// An effect, such as poison, hurts the player by its amount each second of its duration.
	/// </summary>
	public void AddEffect(Effect effect)
	{
		effects.Add(effect);
	}

	/// <summary>
	/// An impulse on the player's rigidbody along the direction.
	/// </summary>
	public void KnockbackCharacter(Vector3 direction, float force)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
		{
			body.AddForce(direction.normalized * force, ForceMode.Impulse);
		}
	}

	public void DamageCharacter(float amount, EnemyController attacker, int type = 0)
	{
		Hurt(amount);
	}

	void Hurt(float amount)
	{
		if (health <= 0f)
		{
			return;
		}
		health -= amount;
		if (health <= 0f && DragonController.inst != null)
		{
			DragonController.inst.OnPlayerKilled(this);
			UIPanelPlayerDeath.inst.Toggle(true);
		}
	}

	/// <summary>
	/// The dragon's fire breath.
	/// </summary>
	void OnParticleCollision(GameObject other)
	{
		if (other.transform.root.GetComponent<DragonController>() != null)
		{
			Hurt(dragonBreathDamage);
		}
	}

	/// <summary>
	/// The dragon's tail, while it swipes.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		DragonController dragon = DragonController.inst;
		if (dragon != null && dragon.attackingTail && System.Array.IndexOf(dragon.tailColliders, collision.collider) >= 0)
		{
			Hurt(dragonTailDamage);
		}
	}

	/// <summary>
	/// The player's hit on the dragon.
	/// </summary>
	public void TriggerDragonDamage(float multiplier = 1f)
	{
		if (DragonController.inst != null)
		{
			DragonController.inst.DamageUnit(damage * multiplier, this);
		}
	}

	public void SetTargetPickup(int placement)
	{
		targetPickup = placement;
	}
}
