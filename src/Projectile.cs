using UnityEngine;

/// <summary>
/// A fired projectile: a fireball, an enemy's shot, a player's arrow.
/// </summary>
public class Projectile : MonoBehaviour
{
	public float damage;
	public EnemyController enemyOwner;
	public CharController characterOwner;
}
