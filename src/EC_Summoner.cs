/*
 * Drives an enemy that summons allies beside its target from a distance and attacks it up close.
 * While this client owns the enemy and it has a living target, LateUpdate replaces the base
 * behaviour. Beyond melee range it attempts a summon whenever the cooldown and spawn cap allow,
 * picking a visible tile near the target. Inside melee range it faces the target and attacks after
 * a delay. The owner runs SummonEnemy, which creates the networked enemy, and sends the tile ID so
 * other clients replay only the animation and effects in Network_SummonEnemy; in every other case
 * the base LateUpdate runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EC_Summoner : EnemyController
{
	[InspectorNote("Summoner", "Summons a specific enemy at certain intervals")]
	public bool noteSummoner;

	public EnemyController enemyPrefab;
	private float lastSummon;
	public GameObject localSummoningEffect;
	public GameObject targetSummoningEffect;
	public float minSummonFrequency = 5f;
	/// <summary>
	/// Seconds accumulated inside melee range; reset only when an attack starts.
	/// </summary>
	private float timeInMeleeRange;

	protected int anim_summon = Animator.StringToHash("Base Layer.Summon");
	protected int anim_closeAttack = Animator.StringToHash("Base Layer.Attack");

	public float attackRange = 0.5f;
	public float timeBeforeMeleeAttack = 1.0f;

	protected override void LateUpdate()
	{
		if(GM.isQuitting) return;

		if(LevelManager.inst == null) return;
		if(LevelManager.inst.gameOver ) return;

		ProcessDots();

		CheckHeightDeath();

		// When we are allowed to make a decision, check the situation and change states
		if(targetController != null && CurrentAIState != EnemyStates.Dead && _pview.isMine)
		{
			// Check player visbility and distance
			UpdateLineOfSight();

			// Check traps nearby
			ProcessTraps();

			if(targetController != null)
			{
				if(!highClimbing && !blockInput)
				{
					rangeFromTarget = (targetController._transform.position - _transform.position).magnitude;
					targetDistanceFromPathEnd = (currentTarget - targetController._transform.position).magnitude;
				}
			}

			// Range check
			if(rangeFromTarget > meleeAttackRange)
			{
				// The cooldown is stamped before the tile search, so an attempt that finds no
				// usable tile still waits the full minSummonFrequency. The cap counts
				// spawnedEnemies, which only grows 1.5 s later in SummonEnemy; with the default 5
				// s cooldown that add lands before the next check.
				if(Time.time > lastSummon + minSummonFrequency && spawnedEnemies.Count < maxSpawnedEnemies)
				{
					lastSummon = Time.time;

					Collider[] spawnables = Physics.OverlapSphere(targetController._transform.position, 3f, tileMask);
					// Starts at a random collider and steps forward with wrap-around, so each
					// collider is visited once; the increment comes first, e.g. with 4 colliders
					// and rand 3 the order is 0, 1, 2, 3.
					int rand = Random.Range(0, spawnables.Length);
					if(spawnables.Length > 0)
					{
						for(int i = 0; i < spawnables.Length; i++)
						{
							rand++;
							if(rand >= spawnables.Length) rand = 0;

							Tile t = spawnables[rand].GetComponent<Tile>();
							if(t != null)
							{
								if(!t._blockedByProp)
								{
									if(Vector3.Distance(_transform.position, t._centerTop) > 0.5f)
									{
										if(targetController.currentTile != null)
										{
											// Only tiles at the same top height as the target's
											// current tile qualify; a target with no current tile
											// blocks summoning this round.
											if(targetController.currentTile._centerTop.y == t._centerTop.y)
											{
												// Can we see the target?
												if(!Physics.Linecast(t._centerTop, targetController._collider.bounds.center, tileMask))
												{
													// The search stops at the first visible tile even
													// when an effect prefab is unassigned, and then
													// nothing is summoned this cycle.
													if(targetSummoningEffect != null && localSummoningEffect != null)
													{
														// Spawn and net
														Vector3 look = t._centerTop;
														look.y = _transform.position.y;
														StartCoroutine(SummonEnemy(look, t._centerTop));

														if(NM.inst.isOnlineGame && !NM.inst.inTransition)
														{
															// Other clients receive only the tile ID and index
															// MeshBuilder's tile list with it, so the ID must
															// equal that index on every client.
															_pview.RPC("Network_SummonEnemy", PhotonTargets.Others, t._ID);
														}
													}
													break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Do attack
				timeInMeleeRange += Time.deltaTime;
				Vector3 lookAt = targetController._transform.position;
				lookAt.y = _transform.position.y;
				_transform.LookAt(lookAt);

				// Attacks once in-range time passes timeBeforeMeleeAttack, e.g. after about one
				// second with the default, then the counter restarts.
				if(timeInMeleeRange > timeBeforeMeleeAttack)
				{
					timeInMeleeRange = 0;
					StartAttack ();
				}
			}
		}
		else
		{
			base.LateUpdate();
		}
	}

	// Networking summons for one player
	[RPC]
	private IEnumerator Network_SummonEnemy(int tile)
	{
		// Repeats the first half of SummonEnemy for other clients: the same turn, animation and
		// effects, but no enemy is created here.
		Vector3 spawnPos = MeshBuilder.inst._tiles[tile]._centerTop;
		Vector3 look = spawnPos;
		look.y = _transform.position.y;
		
		_transform.LookAt(look);
		_animator.CrossFade(anim_summon, 0.2f);
		yield return new WaitForSeconds(0.5f);
		
		GameObject go = Instantiate(localSummoningEffect, _transform.position + new Vector3(0,0.1f,0), localSummoningEffect.transform.rotation) as GameObject;
		if(go != null) LevelManager.inst.AddPlayOnlyGameObject(go);
		
		go = Instantiate(targetSummoningEffect, spawnPos + new Vector3(0,0.1f,0), targetSummoningEffect.transform.rotation) as GameObject;
		if(go != null) LevelManager.inst.AddPlayOnlyGameObject(go);
	}

	// Summons for master client
	private IEnumerator SummonEnemy(Vector3 look, Vector3 spawnPos)
	{
		_transform.LookAt(look);
		_animator.CrossFade(anim_summon, 0.2f);
		yield return new WaitForSeconds(0.5f);
		
		GameObject go = Instantiate(localSummoningEffect, _transform.position + new Vector3(0,0.1f,0), localSummoningEffect.transform.rotation) as GameObject;
		if(go != null) LevelManager.inst.AddPlayOnlyGameObject(go);
		
		go = Instantiate(targetSummoningEffect, spawnPos + new Vector3(0,0.1f,0), targetSummoningEffect.transform.rotation) as GameObject;
		if(go != null) LevelManager.inst.AddPlayOnlyGameObject(go);

		// The extra second lets the effects play before the enemy appears. The instantiation data
		// carries the summoner's marker id, its level offset and a true flag.
		yield return new WaitForSeconds(1f);

		object[] data = {this.parentMarker.id, this.levelOffset, true};
		// The prefab's GameObject name serves as the network resource name, and the spawn gets a
		// random yaw.
		GameObject spawned = PhotonNetwork.Instantiate(this.enemyPrefab.gameObject.name, spawnPos, Quaternion.Euler(0f, Random.Range(0f,360f), 0f), 0, data);

		EnemyController ec = spawned.GetComponent<EnemyController>();
		if(ec != null)
		{
			// This list is what the spawn cap in LateUpdate counts.
			ec.summonedBy = this;
			spawnedEnemies.Add(ec);
		}
	}

	public override void StartAttack()
	{
		nextAttackTime = Time.time + attackSpeed;

		// Close attack only well inside ranged range: with rangedAttackRange 10, below 1.5 units;
		// otherwise a random ranged animation. The owner mirrors the chosen crossfade to other
		// clients when online.
		if(rangeFromTarget < rangedAttackRange * 0.15f)
		{
			// Close-range attack
			_animator.CrossFade(anim_closeAttack, 0.2f);
			
			if(_pview.isMine)
			{
				if(NM.inst.isOnlineGame && !NM.inst.inTransition) _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_closeAttack, 0.2f, 0, 0f);
			}
		}
		else
		{
			// far away, do a ranged attack
			int randomAtt = this.anims_RangedAttacks[Random.Range(0,this.anims_RangedAttacks.Length)];
			_animator.CrossFade(randomAtt, 0.2f);
			
			if(_pview.isMine)
			{
				if(NM.inst.isOnlineGame && !NM.inst.inTransition) _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, randomAtt, 0.2f, 0, 0f);
			}
		}
	}

	public override void DeployAttack(int type)
	{
		if(targetController != null)
		{
			// Damage resolves only on the client that owns the target, which then pushes the
			// target directly away from the summoner with strength 5.
			if(targetController._pview.isMine)
			{
				// Sanity check
				base.DeployAttack(type);

				if(targetController != null)
				{
					targetController.KnockbackCharacter( (targetController._transform.position - this._transform.position).normalized , 5f);
				}
			}
		}
	}
}
