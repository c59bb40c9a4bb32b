using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy AI that every enemy type builds on: a state machine of pathfinding, steering,
/// attacking and death, spawned through the network with its marker's data.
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
	public float meleeAttackRange;
	public float rangedAttackRange;
	public float lungeAttackRange;
	public float attackSpeed;
	public float nextAttackTime;
	public float nextSwitchState;
	public int[] anims_RangedAttacks;
	public Projectile rangedProjectile;
	public Transform rangedFirePoint;

	EnemyStates state;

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

	public float GetDamageAmount()
	{
		return 0f;
	}

	public void CheckHeightDeath()
	{
	}

	public void ProcessDots()
	{
	}

	public void ProcessTraps()
	{
	}

	public void UpdateLineOfSight(bool force = false)
	{
	}

	protected virtual void LateUpdate()
	{
	}

	public virtual void SetupEnemy()
	{
	}

	protected virtual void OnEnteredCombat()
	{
	}

	protected virtual void OnExitedCombat()
	{
	}

	public virtual void StartAttack()
	{
	}

	public virtual void DeployAttack(int type)
	{
	}

	public virtual void TriggerDamage(CharController target, float multiplier = 1f)
	{
	}

	public virtual void KillUnit()
	{
	}

	public virtual void FinishedDeathAnimation()
	{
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
	}

	public virtual void SwitchAIState(EnemyStates newState)
	{
		state = newState;
	}

	public virtual void StunUnit(float time)
	{
	}

	public virtual void ResetIdle()
	{
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
	}

	protected virtual void State_Attacking()
	{
	}

	protected virtual void State_CombatSteering()
	{
	}

	protected virtual void State_CombatPathfinding()
	{
	}

	protected virtual void HighClimb(Tile t)
	{
	}
}
