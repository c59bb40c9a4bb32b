using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy AI that every enemy type builds on. Spawned through the network with its marker's
/// data, it wakes when a player comes within its awake radius, then paths to the player, steers
/// along the path, attacks in range and dies at zero health. Animation events (DeployAttack,
/// OnAttackStartEnd, FinishedDeathAnimation...) drive the attacks and the death.
/// </summary>
public class EnemyController : MonoBehaviour
{
	public Transform _transform;
	public Animator _animator;
	public Collider _collider;
	public Rigidbody _rigidbody;
	public SkinnedMeshRenderer _skinRenderer;
	public PhotonView _pview;
	public SphereCollider awakeCollider;
	public Seeker seeker;

	public CharController targetController;
	public CharController lastAttacker;
	public EnemyMarker parentMarker;
	public int levelOffset;
	public EnemyController summonedBy;
	public bool isSummoned;
	public List<EnemyController> spawnedEnemies = new List<EnemyController>();
	public int maxSpawnedEnemies;

	public CombatType combatType;
	public LayerMask tileMask;
	public bool setup;
	public bool attacking;
	public bool defending;
	public bool blockInput;
	public bool invincible;
	public bool stunned;
	public bool moved;
	public bool highClimbing;
	public bool targetInSight;
	public bool useLungeRange;
	public float rangeFromTarget;
	public float targetDistanceFromPathEnd;
	public Vector3 currentTarget;
	public float meleeAttackRange = 1f;
	public float rangedAttackRange = 6f;
	public float lungeAttackRange = 2f;
	public float attackSpeed = 1.5f;
	public float nextAttackTime;
	public float nextSwitchState;
	public int[] anims_RangedAttacks = new int[0];
	public Projectile rangedProjectile;
	public Transform rangedFirePoint;

	public float health = 30f;
	/// <summary>
	/// The damage of one hit at level offset 0; each level of offset adds or takes a quarter.
	/// </summary>
	public float damage = 10f;
	public float moveSpeed = 2f;
	/// <summary>
	/// A path point higher than this above the enemy is climbed onto.
	/// </summary>
	public float stepHeight = 0.6f;
	/// <summary>
	/// Below this height the enemy has fallen out of the level.
	/// </summary>
	public float deathHeight = -3f;
	public float projectileMoveSpeed = 5f;
	public List<Effect> dots = new List<Effect>();

	protected int anim_idle = Animator.StringToHash("Base Layer.Idle");
	protected int anim_run = Animator.StringToHash("Base Layer.Run");
	protected int anim_attack = Animator.StringToHash("Base Layer.Attack");
	protected int anim_stunned = Animator.StringToHash("Base Layer.Stunned");
	protected int anim_death = Animator.StringToHash("Base Layer.Death");

	EnemyStates state;
	List<Vector3> path = new List<Vector3>();
	int pathIndex;
	bool pathPending;
	float stunnedUntil;
	float nextSightCheck;
	Tile trapTile;

	public EnemyStates CurrentAIState
	{
		get { return state; }
	}

	void Awake()
	{
		// Enemies only live while the level is tested.
		if (LevelManager.inst != null)
		{
			LevelManager.inst.AddPlayOnlyGameObject(gameObject);
		}
	}

	/// <summary>
	/// The spawn's data leads back to its marker: its index in the level's enemy markers, the level
	/// offset, and whether another enemy summoned it.
	/// </summary>
	void Start()
	{
		_pview = GetComponent<PhotonView>();
		object[] data = _pview == null ? null : _pview.instantiationData;
		if (data != null && data.Length > 2)
		{
			int index = (int)data[0];
			List<EnemyMarker> markers = EnemyManager.inst.enemyMarkers;
			parentMarker = index >= 0 && index < markers.Count ? markers[index] : null;
			levelOffset = (int)data[1];
			isSummoned = (bool)data[2];
		}
		SetupEnemy();
	}

	public virtual void SetupEnemy()
	{
		_transform = transform;
		_animator = GetComponent<Animator>();
		_collider = GetComponent<Collider>();
		_rigidbody = GetComponent<Rigidbody>();
		_pview = GetComponent<PhotonView>();
		seeker = GetComponent<Seeker>();
		setup = true;
		SwitchAIState(EnemyStates.Idle);
	}

	public float GetDamageAmount()
	{
		return damage * (1f + 0.25f * levelOffset);
	}

	/// <summary>
	/// The AI tick: damage over time, the height check, waking, sight, traps, then the state.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (GM.isQuitting || LevelManager.inst == null || LevelManager.inst.gameOver || blockInput || !setup)
		{
			return;
		}
		ProcessDots();
		CheckHeightDeath();
		if (state == EnemyStates.Dead || health <= 0f)
		{
			return;
		}
		if (stunned)
		{
			if (Time.time < stunnedUntil)
			{
				return;
			}
			stunned = false;
		}
		if (targetController == null)
		{
			LookForTarget();
			return;
		}
		UpdateLineOfSight();
		if (targetController.health <= 0f || rangeFromTarget > awakeCollider.radius * 2f)
		{
			OnExitedCombat();
			return;
		}
		ProcessTraps();
		if (state == EnemyStates.CombatPathfinding)
		{
			State_CombatPathfinding();
		}
		else if (state == EnemyStates.CombatSteering)
		{
			State_CombatSteering();
		}
		else if (state == EnemyStates.Attacking)
		{
			State_Attacking();
		}
	}

	void LookForTarget()
	{
		foreach (RPGCharacter c in GM.theCharacters)
		{
			CharController player = c.controller;
			if (player != null && player.health > 0f && Vector3.Distance(player._transform.position, _transform.position) <= awakeCollider.radius)
			{
				targetController = player;
				OnEnteredCombat();
				return;
			}
		}
	}

	public void CheckHeightDeath()
	{
		if (state != EnemyStates.Dead && _transform.position.y < deathHeight)
		{
			KillUnit();
		}
	}

	/// <summary>
	/// Effects on the enemy, such as poison, hurt it for their duration.
	/// </summary>
	public void ProcessDots()
	{
		for (int i = dots.Count - 1; i >= 0; i--)
		{
			DamageUnit(dots[i].Tick(), null);
			if (dots[i].duration <= 0f)
			{
				dots.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// A damage-over-time trap on the tile the enemy steps onto gives it the trap's effect.
	/// </summary>
	public void ProcessTraps()
	{
		Tile t = TileHelper.TileBelow(_transform.position + Vector3.up * 0.5f, tileMask);
		if (t == trapTile)
		{
			return;
		}
		trapTile = t;
		TrapDamageOverTime trap = t != null && t._marker != null ? t._marker.GetComponent<TrapDamageOverTime>() : null;
		if (trap != null)
		{
			dots.Add(new Effect(trap.effectDuration, trap.effectType, trap.damage));
		}
	}

	/// <summary>
	/// The distance to the target, and whether no tile stands between the two; the sight line is
	/// checked five times a second unless forced.
	/// </summary>
	public void UpdateLineOfSight(bool force = false)
	{
		if (targetController == null)
		{
			return;
		}
		rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
		if (force || Time.time >= nextSightCheck)
		{
			nextSightCheck = Time.time + 0.2f;
			targetInSight = !Physics.Linecast(_collider.bounds.center, targetController._collider.bounds.center, tileMask);
		}
	}

	protected virtual void OnEnteredCombat()
	{
		SwitchAIState(EnemyStates.CombatPathfinding);
	}

	protected virtual void OnExitedCombat()
	{
		targetController = null;
		attacking = false;
		path.Clear();
		SwitchAIState(EnemyStates.Idle);
	}

	public virtual void SwitchAIState(EnemyStates newState)
	{
		state = newState;
		nextSwitchState = Time.time + 0.5f;
		if (newState == EnemyStates.Idle)
		{
			_animator.CrossFade(anim_idle, 0.2f);
		}
		else if (newState == EnemyStates.CombatSteering)
		{
			_animator.CrossFade(anim_run, 0.2f);
		}
	}

	/// <summary>
	/// Asks the seeker for a path to the target; steering follows it when it comes.
	/// </summary>
	protected virtual void State_CombatPathfinding()
	{
		if (pathPending)
		{
			return;
		}
		if (seeker == null)
		{
			OnPathComplete(null);
			return;
		}
		pathPending = true;
		seeker.StartPath(_transform.position, targetController._transform.position, OnPathComplete);
	}

	void OnPathComplete(Pathfinding.Path p)
	{
		pathPending = false;
		path = p == null || p.error ? new List<Vector3>() : new List<Vector3>(p.vectorPath);
		if (targetController != null)
		{
			path.Add(targetController._transform.position);
		}
		pathIndex = 0;
		currentTarget = path.Count > 0 ? path[path.Count - 1] : _transform.position;
		if (state == EnemyStates.CombatPathfinding)
		{
			SwitchAIState(EnemyStates.CombatSteering);
		}
	}

	/// <summary>
	/// Moves along the path towards the target, climbing onto tiles more than a step higher, until
	/// the target is in attack range (and in sight, for a ranged enemy).
	/// </summary>
	protected virtual void State_CombatSteering()
	{
		float range = combatType == CombatType.Melee ? meleeAttackRange : rangedAttackRange;
		if (rangeFromTarget <= range && (combatType == CombatType.Melee || targetInSight))
		{
			SwitchAIState(EnemyStates.Attacking);
			return;
		}
		targetDistanceFromPathEnd = (currentTarget - targetController._transform.position).magnitude;
		if (pathIndex >= path.Count || targetDistanceFromPathEnd > 1f)
		{
			SwitchAIState(EnemyStates.CombatPathfinding);
			return;
		}
		Vector3 next = path[pathIndex];
		if (next.y - _transform.position.y > stepHeight)
		{
			pathIndex++;
			Tile step = TileHelper.TileBelow(next + Vector3.up, tileMask);
			if (step != null)
			{
				HighClimb(step);
			}
			return;
		}
		Vector3 flat = new Vector3(next.x, _transform.position.y, next.z);
		if (flat != _transform.position)
		{
			_transform.LookAt(flat);
		}
		_transform.position = Vector3.MoveTowards(_transform.position, next, moveSpeed * Time.deltaTime);
		moved = true;
		if (Vector3.Distance(_transform.position, next) < 0.05f)
		{
			pathIndex++;
		}
	}

	/// <summary>
	/// Faces the target and attacks when the next attack is due; a target out of range sends the
	/// enemy back to steering once it may switch.
	/// </summary>
	protected virtual void State_Attacking()
	{
		float range = combatType == CombatType.Melee ? meleeAttackRange : rangedAttackRange;
		if (rangeFromTarget > range && nextSwitchState < Time.time && !attacking)
		{
			SwitchAIState(EnemyStates.CombatSteering);
			return;
		}
		Vector3 p = targetController._transform.position;
		_transform.LookAt(new Vector3(p.x, _transform.position.y, p.z));
		if (Time.time > nextAttackTime && !defending && !attacking)
		{
			StartAttack();
		}
	}

	protected virtual void HighClimb(Tile t)
	{
		StartCoroutine(Climb(t));
	}

	IEnumerator Climb(Tile t)
	{
		highClimbing = true;
		blockInput = true;
		Vector3 from = _transform.position;
		for (float f = 0f; f < 1f; f += Time.deltaTime * 2f)
		{
			_transform.position = Vector3.Lerp(from, t._centerTop, f);
			yield return null;
		}
		_transform.position = t._centerTop;
		highClimbing = false;
		blockInput = false;
	}

	/// <summary>
	/// A melee swing, or a ranged attack when the enemy fights at range and has any.
	/// </summary>
	public virtual void StartAttack()
	{
		nextAttackTime = Time.time + attackSpeed;
		int anim = anim_attack;
		if (combatType == CombatType.Ranged && anims_RangedAttacks.Length > 0)
		{
			anim = anims_RangedAttacks[Random.Range(0, anims_RangedAttacks.Length)];
		}
		_animator.CrossFade(anim, 0.2f);
		if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
		}
	}

	/// <summary>
	/// The hit of an attack animation: 0 strikes the target in melee range, 1 fires the ranged
	/// projectile at it.
	/// </summary>
	public virtual void DeployAttack(int type)
	{
		if (targetController == null)
		{
			return;
		}
		if (type == 0)
		{
			if (rangeFromTarget < (useLungeRange ? lungeAttackRange : meleeAttackRange))
			{
				TriggerDamage(targetController);
			}
		}
		else if (type == 1 && rangedProjectile != null)
		{
			Projectile p = (Projectile)Instantiate(rangedProjectile, rangedFirePoint.position, _transform.rotation);
			p.damage = GetDamageAmount();
			p.enemyOwner = this;
			p.transform.LookAt(targetController._collider.bounds.center);
			p.rigidbody.velocity = p.transform.forward * projectileMoveSpeed;
			Destroy(p.gameObject, 3f);
		}
	}

	public virtual void TriggerDamage(CharController target, float multiplier = 1f)
	{
		target.DamageCharacter(GetDamageAmount() * multiplier, this);
	}

	/// <summary>
	/// A player's weapon hurts the enemy, unless it is invincible; an enemy that was not fighting
	/// turns on its attacker.
	/// </summary>
	public void DamageUnit(float amount, CharController attacker)
	{
		if (invincible || state == EnemyStates.Dead)
		{
			return;
		}
		if (attacker != null)
		{
			lastAttacker = attacker;
			if (targetController == null)
			{
				targetController = attacker;
				OnEnteredCombat();
			}
		}
		health -= amount;
		if (health <= 0f)
		{
			KillUnit();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("PlayerWeapon"))
		{
			CharController player = other.transform.root.GetComponent<CharController>();
			if (player != null)
			{
				DamageUnit(player.damage, player);
			}
		}
	}

	/// <summary>
	/// The enemy's particles, such as a poison burst, hit a player.
	/// </summary>
	void OnParticleCollision(GameObject other)
	{
		CharController player = other.transform.root.GetComponent<CharController>();
		if (player != null)
		{
			TriggerDamage(player);
		}
	}

	/// <summary>
	/// Death: the marker is told (so it may respawn its enemy) unless the enemy was summoned, the
	/// summoner counts one enemy less, and the body is removed.
	/// </summary>
	public virtual void KillUnit()
	{
		if (state == EnemyStates.Dead)
		{
			return;
		}
		attacking = false;
		SwitchAIState(EnemyStates.Dead);
		_animator.CrossFade(anim_death, 0.2f);
		if (!isSummoned && parentMarker != null)
		{
			parentMarker.OnEnemyKilled();
		}
		if (summonedBy != null)
		{
			summonedBy.spawnedEnemies.Remove(this);
		}
		// The body goes once the death animation is over, whatever a subclass does with
		// FinishedDeathAnimation.
		Destroy(gameObject, 2f);
	}

	public virtual void FinishedDeathAnimation()
	{
		Destroy(gameObject);
	}

	public virtual void OnSpecialAttack(int state)
	{
	}

	public virtual void OnSpecialAttackApex()
	{
	}

	public virtual void ToggleWeaponCollider(int state)
	{
	}

	public virtual void ToggleChargeMovement(int state)
	{
	}

	public virtual void OnAttackStartEnd(int state)
	{
		attacking = state == 1;
	}

	public virtual void StunUnit(float time)
	{
		if (state == EnemyStates.Dead || health <= 0f)
		{
			return;
		}
		stunned = true;
		stunnedUntil = Time.time + time;
		_animator.CrossFade(anim_stunned, 0.2f);
	}

	/// <summary>
	/// Back to idle after an attack or a special move.
	/// </summary>
	public virtual void ResetIdle()
	{
		attacking = false;
		blockInput = false;
		_animator.CrossFade(anim_idle, 0.2f);
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
	}

	[RPC]
	public void Network_CrossfadeAnimation(int stateHash, float transitionDuration, int layer, float normalizedTime)
	{
		_animator.CrossFade(stateHash, transitionDuration, layer, normalizedTime);
	}

	[RPC]
	public void Network_PlayAnimation(int stateHash)
	{
		_animator.Play(stateHash);
	}
}
