/*
 * Golem enemy that alternates rock attacks with summoning mini golems. StartAttack counts calls:
 * the first plays a random rock attack different from the last, the second runs InitSpawnProcess
 * and resets the count, so attacks and summons alternate. InitSpawnProcess, also run on entering
 * combat, collects nearby tiles that are free, away from the golem, level with the target's tile
 * and with a clear line to it; if any exist it plays Summon and blocks input. OnSpecialAttackApex
 * then spawns two or three networked mini golems on those tiles, and validTiles is cleared
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class EC_Golem : EnemyController
{
	public Collider[] hitColliders;
	
	public GameObject miniGolem;
	private List<Tile> validTiles = new List<Tile>();
	
	private int attackCounter;
	private int[] anims_RockAttacks = new int[]{ Animator.StringToHash("Attacks.Attack 1"), Animator.StringToHash("Attacks.Attack 2"), Animator.StringToHash("Attacks.Stomp")};
	private int anim_Summon = Animator.StringToHash("Base Layer.Summon");
	
	/// <summary>
	/// Starting at 2 means the first attack is never the Stomp at index 2.
	/// </summary>
	private int lastAttack = 2;
	public float pushBackForce = 5f;
	
	public override void SetupEnemy ()
	{
		base.SetupEnemy();
		ToggleWeaponCollider(0);
	}
	
	protected override void OnEnteredCombat ()
	{
		base.OnEnteredCombat ();
		InitSpawnProcess();
	}
	
	void InitSpawnProcess()
	{
		validTiles.Clear();
		Collider[] tileColliders = Physics.OverlapSphere( _transform.position, 2f, (int)tileMask );
		// Starts at a random index and wraps around, so the tiles are visited in a rotated order;
		// with no colliders the loop is skipped.
		int newTileIndex = UnityEngine.Random.Range(0, tileColliders.Length);
		if(tileColliders.Length > 0)
		{
			for(int i=0; i<tileColliders.Length; i++)
			{
				newTileIndex++;
				if(newTileIndex >= tileColliders.Length)
					newTileIndex = 0;
				Tile t = tileColliders[newTileIndex].GetComponent<Tile>();
				if(t != null)
				{
					// Check if we can instantiate something on the tile
					if(!t._blockedByProp && Vector3.Distance(_transform.position,t._centerTop) > 0.5f)
					{
						// Exact height equality, so only tiles on the target's tile level qualify.
						if(targetController.currentTile != null && targetController.currentTile._centerTop.y == t._centerTop.y)
						{
							// Any tile-layer collider between the tile top and the target's
							// collider centre rejects the tile.
							if(!Physics.Linecast(t._centerTop, targetController._collider.bounds.center, (int)tileMask))
							{
								// Check if the tile has LOS to the target
								validTiles.Add(t);
							}
						}
					}
				}
			}
		}
		
		if(validTiles.Count > 0)
		{
			if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim_Summon);
			
			_animator.Play(anim_Summon);
			blockInput = true;
		}
	}
	
	void InstantiateGolems()
	{
		// Ensure the AI object owner is the one instantiating the golems
		if(_pview.isMine)
		{
			// The upper bound is exclusive, so this is 2 or 3.
			int spawnCount = UnityEngine.Random.Range(2, 4);
			for(int i=0; i<spawnCount; i++)
			{
				// Spawning stops early when tiles run out or spawnedEnemies reaches
				// maxSpawnedEnemies.
				if(validTiles.Count > 0 && spawnedEnemies.Count < maxSpawnedEnemies)
				{
					Tile t = validTiles[UnityEngine.Random.Range(0, validTiles.Count)];
					object[] data = new object[] { parentMarker.id, levelOffset, true };
					GameObject mini = PhotonNetwork.Instantiate(miniGolem.name, t._centerTop, Quaternion.Euler(new Vector3(0f, UnityEngine.Random.Range(0f, 360f), 0f)),0, data);
					EnemyController ec = mini.GetComponent<EnemyController>();
					if(ec != null)
					{
						ec.summonedBy = this;
						ec.isSummoned = true;
						spawnedEnemies.Add( ec );
					}
					// Removing the used tile keeps two minis off the same tile.
					validTiles.Remove(t);
				}
			}
			// Cleared so a later apex without a new InitSpawnProcess spawns nothing.
			validTiles.Clear();
		}
	}

	public override void OnSpecialAttackApex ()
	{
		InstantiateGolems();
	}
	
	public override void StartAttack ()
	{
		attackCounter++;
		nextAttackTime = Time.time + attackSpeed;
		if(attackCounter < 2)
		{
			int newAttack = UnityEngine.Random.Range(0, anims_RockAttacks.Length);
			// With three attacks this picks one of the other two.
			while(newAttack == lastAttack)
				newAttack = UnityEngine.Random.Range(0, anims_RockAttacks.Length);
			lastAttack = newAttack;
			
			// For non-melee units the counter and lastAttack still advance but no animation plays.
			if(combatType == CombatType.Melee)
				_animator.CrossFade( anims_RockAttacks[newAttack], 0.2f );
		}
		else
		{
			InitSpawnProcess();
			attackCounter = 0;
		}
	}
	
	public override void TriggerDamage (CharController target, float multiplier = 1)
	{
		// The base damage is always called with multiplier 1, then the target is pushed directly
		// away from the golem.
		base.TriggerDamage (target, 1);
		target.KnockbackCharacter((target._transform.position-_transform.position).normalized, pushBackForce);
	}
	
	public override void ToggleWeaponCollider(int state)
	{
		for(int i=0; i<hitColliders.Length; i++)
		{
			hitColliders[i].enabled = state == 1;
		}
		// Continuous collision detection is used only while the weapon colliders are on.
		if(state == 1)
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		else
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
	}
}
