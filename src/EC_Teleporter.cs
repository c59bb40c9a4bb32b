/*
 * Runs a ranged enemy that fights from a spot in sight of its target and periodically relocates by
 * gliding to another such tile with its collider off. On the owning client, LateUpdate picks a
 * destination on a jittered timer. Later frames move toward that tile and skip all other logic
 * until arrival. The combat movement states hand straight over to Attacking, where it faces the
 * target and attacks on cooldown. StartAttack picks a close or ranged animation, DeployAttack
 * later resolves the melee hit or fires a projectile, and high climbs run as a timed coroutine.
 */
using UnityEngine;
using System.Collections;

public class EC_Teleporter : EnemyController
{
	// A ranged enemy that fires projectiles on its crosshair
	
	[InspectorNote("Teleporter", "Periodically teleports to a new tile at certain intervals")]
	public bool noteTeleporter;

	private float lastTeleport;
	private bool teleporting;
	private Tile targetTeleport;
	public float teleportFrequency = 5f;
	public float teleportMoveSpeed = 0.25f;
	public float projectileMoveSpeed = 5f;
	private int anim_meleeAttack = Animator.StringToHash("Base Layer.Attack");
	
	protected override void LateUpdate()
	{
		if(GM.isQuitting) return;

		if(LevelManager.inst == null) return;
		if(LevelManager.inst.gameOver ) return;

		// When teleporting, move to a new spot immediately in sight
		if(teleporting)
		{
			// Until within 0.5 units of the tile, the method returns before base.LateUpdate, so no
			// other AI runs. The step is teleportMoveSpeed per frame, not scaled by time: at 0.25,
			// a 6 unit hop takes about 22 frames.
			_collider.enabled = false;
			_rigidbody.velocity = Vector3.zero;
			_transform.LookAt(targetTeleport._centerTop);
			_transform.position = Vector3.MoveTowards(_transform.position, targetTeleport._centerTop, teleportMoveSpeed);
			
			if(Vector3.Distance(_transform.position, targetTeleport._centerTop) < 0.5f)
			{
				teleporting = false;
				_collider.enabled = true;
				_rigidbody.velocity = Vector3.zero;
			}

			return;
		}

		// When we are allowed to make a decision, check the situation and change states
		if(_pview.isMine && targetController != null && CurrentAIState != EnemyStates.Dead )
		{
			CheckHeightDeath();

			if(Time.time > lastTeleport + teleportFrequency && !attacking)
			{
				// Setting lastTeleport up to 1 s ahead adds jitter: with teleportFrequency 5 the
				// next attempt comes 5 to 6 s later, even when no tile qualifies.
				lastTeleport = Time.time + Random.Range(0f,1f);

				Collider[] tiles = Physics.OverlapSphere(targetController._transform.position, 5f, tileMask);
				// Same wrap-around scan as the summoner, each collider visited once from a random
				// start. A tile qualifies if it is unblocked, over 4 units from this enemy, over 3
				// from the target, and has a clear line to the target's collider centre.
				int rand = Random.Range(0, tiles.Length);

				for(int i = 0; i < tiles.Length; i++)
				{
					rand++;
					if(rand > tiles.Length-1) rand = 0;
					Tile tile = tiles[rand].GetComponent<Tile>();

					if(tile != null && !tile._blockedByProp)
					{
						if(Vector3.Distance(_transform.position, tile._centerTop) > 4f)
						{
							if(Vector3.Distance(targetController._transform.position, tile._centerTop) > 3f)
							{
								if(!Physics.Linecast(tile._centerTop, targetController._collider.bounds.center, tileMask))
								{
									teleporting = true;
									targetTeleport = tile;
									break;
								}
							}
						}
					}
				}
			}
		}

		// Reached on every client in any frame that isn't mid-teleport, so base AI still runs
		// after a teleport decision.
		base.LateUpdate();
	}

	public override void StartAttack()
	{
		nextAttackTime = Time.time + attackSpeed;
		
		// Close attack below 15% of rangedAttackRange, else a random ranged animation, mirrored to
		// other clients by the owner.
		if(rangeFromTarget < rangedAttackRange * 0.15f)
		{
			// Close-range attack
			_animator.CrossFade(anim_meleeAttack, 0.2f);
			
			if(_pview.isMine)
			{
				if(NM.inst.isOnlineGame && !NM.inst.inTransition) _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_meleeAttack, 0.2f, 0, 0f);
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

	protected override void State_Attacking()
	{
		if(_pview.isMine)
		{
			// Look at the Player
			if(targetController != null)
			{
				_transform.LookAt( new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z ));
			}

			if(Time.time > nextAttackTime && !defending)
			{
				StartAttack();
			}
		}
	}

	protected override void State_CombatPathfinding()
	{
		// Rather than moving along a path, both combat movement states switch straight to
		// Attacking for the owner.
		if(_pview.isMine) SwitchAIState(EnemyStates.Attacking);
	}

	protected override void State_CombatSteering()
	{
		if(_pview.isMine) SwitchAIState(EnemyStates.Attacking);
	}

	protected override void HighClimb(Tile t)
	{
		StartCoroutine(this.ProcessHighClimb(t));
	}
	
	private IEnumerator ProcessHighClimb(Tile t)
	{
		// Input, gravity and collision are off so physics doesn't fight the scripted move; all
		// three are restored afterwards.
		blockInput = true;
		_rigidbody.useGravity = false;
		_collider.enabled = false;
		
		Vector3 initial = t._centerTop;
		initial.y = _transform.position.y;
		_transform.LookAt(initial,Vector3.up);
		
		Vector3 startEuler = _transform.eulerAngles;
		Vector3 newEuler = startEuler;
		
		// Snaps facing to the nearest quarter turn, e.g. 100° becomes 90° and 350° becomes 0°; a
		// yaw of exactly 45, 135, 225 or 315 matches no branch and is kept.
		if(startEuler.y > 315 || startEuler.y < 45)
		{
			newEuler.y = 0;
		}
		else if(startEuler.y > 45 && startEuler.y < 135)
		{
			newEuler.y = 90;
		}
		else if(startEuler.y > 135 && startEuler.y < 225)
		{
			newEuler.y = 180;
		}
		else if(startEuler.y > 225 && startEuler.y < 315)
		{
			newEuler.y = 270;
		}
		_transform.localEulerAngles = newEuler;

		float climbTimer = 0f;
		// Moves at 1 unit per second for about one second, so the climb covers roughly one unit
		// however far the tile top is.
		while(climbTimer < 1f)
		{
			climbTimer += Time.deltaTime;
			_transform.position = Vector3.MoveTowards(_transform.position, t._centerTop, Time.deltaTime);
			yield return null;
		}
		
		_rigidbody.useGravity = true;
		_collider.enabled = true;
		blockInput = false;
	}


	public override void DeployAttack(int type)
	{
		// Melee
		if(type == 0)
		{
			// A hit counts only within lunge or melee range, and damage is applied only on the
			// client owning the target; otherwise a warning is logged.
			if(rangeFromTarget < (useLungeRange ? lungeAttackRange : meleeAttackRange))
			{
				if(targetController != null && targetController._pview.isMine)
				{
					targetController.DamageCharacter(GetDamageAmount(), this, 0);
				}
				else
				{
					Debug.LogWarning("No target");
				}
			}
		}
		// Range
		else if(type == 1)
		{
			if(targetController != null )
			{
				// Sanity check
				UpdateLineOfSight(true);
				// The projectile flies straight at the target's collider centre without gravity
				// and is destroyed after 3 s, so at the default speed of 5 it travels at most
				// about 15 units.
				Projectile p = Instantiate(rangedProjectile, rangedFirePoint.position, _transform.rotation) as Projectile;

				p.damage = this.GetDamageAmount();
				p.enemyOwner = this;
				
				p.transform.LookAt(targetController._collider.bounds.center);
				p.rigidbody.velocity = p.transform.forward * projectileMoveSpeed;
				p.rigidbody.useGravity = false;
				
				Destroy(p.gameObject, 3);
			}
		}
	}
}
