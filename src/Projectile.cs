using UnityEngine;

/// <summary>
/// A fired projectile: a fireball, an enemy's shot, a player's arrow. It flies by its rigidbody;
/// hitting a player other than its own, it deals its damage on behalf of the enemy that fired it
/// and is gone.
/// </summary>
public class Projectile : MonoBehaviour
{
	public float damage;
	public EnemyController enemyOwner;
	public CharController characterOwner;

	void OnTriggerEnter(Collider other)
	{
		CharController player = other.GetComponentInParent<CharController>();
		if (player != null && player != characterOwner && !other.isTrigger)
		{
			player.DamageCharacter(damage, enemyOwner);
			Destroy(gameObject);
		}
	}
}
