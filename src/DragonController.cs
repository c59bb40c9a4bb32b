/*
 * Runs a boss creature's fight through a per-frame state machine. OnTriggerEnter takes the first
 * Player-tagged collider as its target and requests AttackingLong. FixedUpdate smooths a
 * ground-level, motion-led aim point from the target's movement, and Update turns that point into
 * angles and hands off to the handler for the current State. LateUpdate then aims the head and
 * neck and moves the fire and slam effects. State changes normally go through SwitchState, which
 * only takes effect while the base layer is idle and not in a transition, so handlers request them
 * again each frame; OnPlayerKilled sets the state directly.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

//------------------------------------------------------------------
//	Class definition
public class DragonController : MonoBehaviour
{
	//------------------------------------------------------------------
	//	Properties

	public State state;

	public DragonAttackType attackType;

	[HideInInspector] public Animator _animator;
	[HideInInspector] public Transform _transform;
	public SkinnedMeshRenderer _skinRenderer;
	[HideInInspector] public Collider _collider;

	public Transform target;
	private CharController targetController;
	/// <summary>
	/// Aim point ahead of the target on the ground plane (y forced to 0). It is eased toward each
	/// FixedUpdate, and fireballs are aimed at it.
	/// </summary>
	private Vector3 targetLeadPos;
	/// <summary>
	/// Target position from the previous FixedUpdate, used to measure how far the target moved in
	/// one step.
	/// </summary>
	private Vector3 oldTargetPos;
	public float angleToTarget;

	public float distanceToTarget;
	public float flattenedDistanceToTarget;

	/// <summary>
	/// Scales how far the aim point leads the target. The attack handlers overwrite it: 45 in close
	/// range, 75 for a fireball, 150 for the long breath.
	/// </summary>
	public float leadAmount = 5;

	public float moveSpeed = 50f;

	/// <summary>
	/// Angles in degrees between the target-to-creature vector and the two side axes. Whichever is
	/// smaller marks the side the target is on.
	/// </summary>
	public float left, right;
	/// <summary>
	/// Set to 1 or -1 while spinning in DangerClose and reset to 0 when other attacks start.
	/// </summary>
	public int rotationDirection;

	private bool useTailSwipe;

	public CapsuleCollider[] tailColliders;
	/// <summary>
	/// Radii captured in Start, so the animator-driven scale multiplies the original radius instead
	/// of compounding every frame.
	/// </summary>
	private float[] tailBaseSizes;

	public bool forwardAttack = true;

	public float fireAttackFrequency = 5f;

	public float aimerLerpSpeed = 5f;

	public Vector3 headEuler = Vector3.zero;

	public Vector3 neckEuler = Vector3.zero;

	/// <summary>
	/// Time.time after which the next breath or fireball may start. The close-range and long-range
	/// attack states share it.
	/// </summary>
	private float fireAttackTick;

	public float minParticleDamageFrequency = 0.2f;
	/// <summary>
	/// Seconds spent hovering in DangerClose before takeoff. It is reset on landing and on player
	/// death.
	/// </summary>
	private float dangerCloseTime;
	public bool attackingTail;

	private Color startSkinColor;

	public ObscuredFloat timeSurvived = 0f;
	public ObscuredFloat damageDealt = 0f;

	public Light fireLight;
	public ParticleSystem fireBreathExand;
	public ParticleSystem[] fireBreath;
	public Transform projectileOriginPoint, fireMover;
	public ParticleSystem groundSlamParticle;
	public Transform tailSlamTarget;

	public Multiplier damageNumberPrefab;
	public Transform numberPopUpPos;

	public Transform tailAimer;
	public Transform headAimer;
	public Transform neckAimer;
	public Transform pointer;

	public Projectile fireballPrefab;
	private float particleDamageTick;
	private Transform cameraTarget;

	/// <summary>
	/// Set by Awake to the most recent instance.
	/// </summary>
	public static DragonController inst = null;

	public int deaths;
	/// <summary>
	/// Name hash of the base layer's current state, refreshed in Update before any state handler
	/// compares it.
	/// </summary>
	private int currentAnimation;

	/// <summary>
	/// Start loads it from the saved health, and writes through Health clamp it.
	/// </summary>
	private float health;
	public float startHealth = 100000;

	private Vector3 flattenedDragonPos;
	private Vector3 flattenedTargetPos;

	private bool restrictHeadMovement;

	/// <summary>
	/// Set after a tail sweep, so the next close-range turn treats the target as in front; that
	/// turn clears it again.
	/// </summary>
	private bool hasTailSwept;

	/// <summary>
	/// Guards FlashUnitNow so that overlapping hits do not start a second flash.
	/// </summary>
	private bool flashing;

	private Vector3 moveDelta = Vector3.zero;

	/// <summary>
	/// Set by StartRotation. State_Moving does nothing until it is true and clears it when the move
	/// finishes.
	/// </summary>
	private bool startRotating;

	/// <summary>
	/// Only y is used: State_Moving compares the current yaw against it to decide whether the turn
	/// is done.
	/// </summary>
	private Vector3 targetRotation = Vector3.zero;
	private Quaternion targetRotationQ = Quaternion.identity;
	private bool tailTriggered;

	private bool forceSlam;
	/// <summary>
	/// Impulse multiplier for PushCharacter. It eases toward 1 while airborne in DangerClose and is
	/// set to 0 after landing.
	/// </summary>
	private float forceAmount;
	/// <summary>
	/// Latches the descent in DangerClose, so the creature keeps landing even if the target comes
	/// back within 10 units.
	/// </summary>
	private bool falling;

	/// <summary>
	/// Animator parameter hashes, computed once so that the Set and Get calls skip string lookups.
	/// </summary>
	private readonly int MoveDirection = Animator.StringToHash("MoveDirection");
	private readonly int BreatheFire = Animator.StringToHash("BreatheFire");
	private readonly int BreatheFirePan = Animator.StringToHash("BreatheFirePan");
	private readonly int TailSwipeLeft = Animator.StringToHash("TailSwipeLeft");
	private readonly int TailSwipeRight = Animator.StringToHash("TailSwipeRight");
	private readonly int TailSlam = Animator.StringToHash("TailSlam");
	private readonly int TailColliderSize = Animator.StringToHash("TailColliderSize");

	private readonly int ForwardAttack = Animator.StringToHash("ForwardAttack");
	private readonly int BreatheFireball = Animator.StringToHash("BreatheFireball");
	private readonly int Flying = Animator.StringToHash("Flying");
	private readonly int YHeight = Animator.StringToHash("YHeight");
	private readonly int ShuffleDirection = Animator.StringToHash("ShuffleDirection");
	private readonly int BreatheFireLong = Animator.StringToHash("BreatheFireLong");

	private readonly int UseTailSwipe = Animator.StringToHash("UseTailSwipe");
	private readonly int DangerIdle = Animator.StringToHash("DangerIdle");

	/// <summary>
	/// Full-path hashes compared against the current state's nameHash. They only match if the Base
	/// Layer state names are exactly these.
	/// </summary>
	private readonly int Idle = Animator.StringToHash("Base Layer.Idle");
	private readonly int BackIdle = Animator.StringToHash("Base Layer.Back Idle");
	private readonly int MoveLeft = Animator.StringToHash("Base Layer.Move Left");
	private readonly int MoveRight = Animator.StringToHash("Base Layer.Move Right");
	private readonly int BreatheFireState = Animator.StringToHash("Base Layer.Breathe Fire");
	private readonly int BreatheFirePanState = Animator.StringToHash("Base Layer.Breathe Fire Pan");
	private readonly int TailSlamState = Animator.StringToHash("Base Layer.Tail Slam");
	private readonly int TailSwipeLeftState = Animator.StringToHash("Base Layer.Tail Swipe Left");
	private readonly int TailSwipeRightState = Animator.StringToHash("Base Layer.Tail Swipe Right");
	private readonly int Turn90_Left = Animator.StringToHash("Base Layer.Turn90 Left");
	private readonly int Turn90_Right = Animator.StringToHash("Base Layer.Turn90 Right");

	public float Health
	{
		get { return health; }
		set
		{
			// The clamp makes any overkill land exactly on 0: 40 health minus 75 gives -35, which
			// is stored as 0 and calls KillCharacter. A later write of 0 calls it again.
			health = Mathf.Clamp(value, 0, 1000000);

			if (health == 0) KillCharacter();
		}
	}

	private void Awake()
	{
		inst = this;

		Debug.Log("Starting dragon encounter. Health is: " + GM.theDragon.health);

		// Repairs saved health before Start copies it. A value at or below 0, or above the cap,
		// restarts at the full 1000000.
		if (GM.theDragon.health <= 0 || GM.theDragon.health > 1000000)
		{
			GM.theDragon.health = 1000000;
			Debug.Log("Resetting dragon health. New total: " + GM.theDragon.health);
		}
	}

	// Use this for initialization
	private void Start()
	{
		// Point the camera follows while a target is engaged. Update positions it.
		cameraTarget = new GameObject("DragonCameraTarget").transform;

		_animator = GetComponent<Animator>();
		_transform = GetComponent<Transform>();
		_collider = GetComponent<Collider>();

		tailBaseSizes = new float[tailColliders.Length];

		for (var i = 0; i < tailColliders.Length; i++) tailBaseSizes[i] = tailColliders[i].radius;

		health = GM.theDragon.health;

		// Color that FlashUnitNow tweens back to. It is read from the first material only.
		startSkinColor = _skinRenderer.material.color;
	}

	private void FixedUpdate()
	{
		if (target != null)
		{
			// Full 3D distance. flattenedDistanceToTarget below ignores height.
			distanceToTarget = Vector3.Distance(_transform.position, target.position);

			moveDelta = target.position - oldTargetPos;

			// The per-axis clamp to 0.1 limits the lead when the target jumps far in one step. y
			// is left unclamped, but the result is flattened afterwards.
			moveDelta.x = Mathf.Clamp(moveDelta.x, -0.1f, 0.1f);
			moveDelta.z = Mathf.Clamp(moveDelta.z, -0.1f, 0.1f);

			// Lead grows with distance. At 15 units with leadAmount 5 and an x step of 0.1, the
			// point sits 0.1 × (15 / 15 × 5) = 0.5 units ahead before easing.
			targetLeadPos = Vector3.Lerp(targetLeadPos, target.position + moveDelta * (distanceToTarget / 15f * leadAmount), Time.deltaTime * 3);
			targetLeadPos.y = 0;

			oldTargetPos = target.position;

			flattenedDragonPos = new Vector3(_transform.position.x, 0, _transform.position.z);

			// A second lerp smooths the lead point again, so the angles follow the target with a
			// lag instead of snapping.
			flattenedTargetPos = Vector3.Lerp(flattenedTargetPos, targetLeadPos, Time.deltaTime * 5);

			flattenedTargetPos.y = 0;

			flattenedDistanceToTarget = Vector3.Distance(flattenedDragonPos, flattenedTargetPos);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// With no target, a creature above 1.95 stops flying and fire. It then moves toward the
		// world point (0, 1.5, 0) at 2 units per second, so x and z head to the origin too. Only
		// once it sits exactly there does it report its height and clear the long breath;
		// MoveTowards lands exactly on the point, which lets the != test end.
		if (target == null)
		{
			if (_transform.position.y > 1.95f)
			{
				_animator.SetBool(Flying, false);
				ToggleFire(false);
				fireBreathExand.Stop();
			}

			// Slowly ramp back down if no target
			if (_transform.position.y != 1.5f)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, Vector3.up * 1.5f, Time.deltaTime * 2);
			}
			else
			{
				_animator.SetFloat(YHeight, _transform.position.y);
				_animator.SetBool(BreatheFireLong, false);
			}

			return;

		}


		timeSurvived += Time.deltaTime;

		// Zoom scales with distance: -6 at 15 units, -12 at 30.
		CameraManager.inst.SetZoom(-6f * (distanceToTarget / 15f));

		// The vector points from the smoothed target to the creature. With forwardAttack the axes
		// are negated, so angleToTarget is 0 when the target is straight ahead and right is 0 when
		// it is directly to the right.
		angleToTarget = Vector3.Angle(flattenedDragonPos - flattenedTargetPos, forwardAttack ? -_transform.forward : transform.forward);
		right = Vector3.Angle(flattenedDragonPos - flattenedTargetPos, forwardAttack ? -_transform.right : _transform.right);
		left = Vector3.Angle(flattenedDragonPos - flattenedTargetPos, forwardAttack ? _transform.right : -_transform.right);

		// Target stands on the creature when it is more than 0.5 higher and within 2 units.
		if (_transform.position.y + 0.5f < targetController._transform.position.y && distanceToTarget < 2)
		{
			Debug.Log("Character is on top of dragon!");
			SwitchState(State.DangerClose);
		}

		// Weights the target twice: (creature + 2 × target) / 3. The point is raised by half the
		// creature's height above 1.5, so hovering at 5 lifts it by 1.75.
		cameraTarget.position = (_transform.position + target.position + target.position) / 3 + Vector3.up * ((_transform.position.y - 1.5f) * 0.5f);

		currentAnimation = _animator.GetCurrentAnimatorStateInfo(0).nameHash;

		// The sign of the head yaw follows the target's side, and LateUpdate clamps it to ±60.
		if (left < right)
		{
			headEuler.z = angleToTarget;
		}
		else
		{
			headEuler.z = -angleToTarget;
		}

		_animator.SetFloat(YHeight, _transform.position.y);

		_animator.SetBool(UseTailSwipe, useTailSwipe);

		// The animator curve scales the tail radii between 1× and 2× their base. A base of 0.3
		// becomes 0.6 at a curve value of 2 or more, and stays 0.3 below 1.
		var tailScale = Mathf.Clamp(_animator.GetFloat(TailColliderSize), 1, 2);

		for (var i = 0; i < tailColliders.Length; i++) tailColliders[i].radius = tailBaseSizes[i] * tailScale;

		switch (state)
		{
			case State.AttackingClose:
				State_AttackingClose();
				break;
			case State.AttackingLong:
				State_AttackingLong();
				break;
			case State.DangerClose:
				State_DangerClose();
				break;
			case State.Moving:
				State_Moving();
				break;
		}
	}

	private void LateUpdate()
	{
		// Runs after the Animator has posed the model, so the aimer rotations set here are not
		// overwritten this frame.
		if(GM.isQuitting) return;
		
		if (!restrictHeadMovement)
		{
			headEuler.z = Mathf.Clamp(headEuler.z, -60, 60);
			// aimerLerpSpeed is used as t, and Vector3.Lerp clamps t to 1. At 5 this snaps
			// straight to the target angles.
			neckAimer.localEulerAngles = Vector3.Lerp(neckAimer.localEulerAngles, neckEuler, aimerLerpSpeed);
			headAimer.localEulerAngles = Vector3.Lerp(headAimer.localEulerAngles, headEuler, aimerLerpSpeed);
		}
		else
		{
			neckAimer.localEulerAngles = Vector3.Lerp(neckAimer.localEulerAngles, Vector3.zero, aimerLerpSpeed);
			headAimer.localEulerAngles = Vector3.Lerp(headAimer.localEulerAngles, Vector3.zero, aimerLerpSpeed);
		}

		// Fire follows the head after the head has been aimed this frame.
		fireMover.position = headAimer.position;
		fireMover.rotation = headAimer.rotation;

		groundSlamParticle.transform.position = tailSlamTarget.position;
		groundSlamParticle.transform.rotation = tailSlamTarget.rotation;
	}

	// ANIMATED/CROSSFADED METHODS
	private void ToggleBreatheFire(int state)
	{
		// 1 starts the fire. Any other value stops it.
		if (state == 1)
		{
			Debug.LogWarning(string.Format("Attacked fire breath! State: {0} Distance: {1} Angle: {2}", state, distanceToTarget, angleToTarget));
			
			ToggleFire(true);
		}
		else
		{
			ToggleFire(false);
		}
	}

	private void ToggleTailDamage(int tailState)
	{
		// Any non-zero value switches tail damage on.
		if (tailState == 0)
			attackingTail = false;
		else
			attackingTail = true;
	}

	private void LaunchFireball()
	{
		var fireball = Instantiate(fireballPrefab, projectileOriginPoint.position, Quaternion.identity) as Projectile;

		// Fires straight at the ground-level lead point at 15 units per second with 0.1 of lift.
		// Damage is 50 to 74, because the int Random.Range excludes the max. The fireball is
		// destroyed after 3 seconds whether or not it hits.
		fireball.rigidbody.velocity = (targetLeadPos - projectileOriginPoint.position).normalized * 15f + Vector3.up * 0.1f;

		fireball.damage = Random.Range(50, 75);

		Destroy(fireball.gameObject, 3);
	}

	private void UpdateTailSwipeCount()
	{
		// Records the sweep and clears the pending swipe, then chains into the tail slam with a
		// 0.2 s crossfade.
		hasTailSwept = true;
		useTailSwipe = false;

		_animator.CrossFade(TailSlamState, 0.2f);
	}

	//fire off from animation event keyframe
	private void OnTailSlam()
	{
		CameraManager.inst.ShakeCameraDragon();

		if (groundSlamParticle != null)
		{
			// Spawns a copy of the slam particle at the slam point instead of replaying the one
			// LateUpdate moves.
			var particle = Instantiate(groundSlamParticle, tailSlamTarget.position, tailSlamTarget.rotation) as ParticleSystem;
			particle.Play();
		}
	}

	private void TryChangeDirection()
	{
	}

	// FX METHODS
	public void FlashUnit()
	{
		StartCoroutine(FlashUnitNow());
	}

	/// <summary>
	/// Only materials with a _Color property change: white for 0.1 s, then a 0.2 s tween back.
	/// flashing clears once the tween starts, so a hit during the tween can flash again.
	/// </summary>
	private IEnumerator FlashUnitNow()
	{
		if (flashing)
			yield break;

		flashing = true;

		if (_skinRenderer != null && _skinRenderer.enabled)
		{
			// Set the color to white
			for (var i = 0; i < _skinRenderer.materials.Length; i++)
			{
				if (_skinRenderer.materials[i].HasProperty("_Color"))
				{
					_skinRenderer.materials[i].SetColor("_Color", Color.white);
				}
			}

			yield return new WaitForSeconds(0.1f);

			// Tween back to original color
			for (var i = 0; i < _skinRenderer.materials.Length; i++)
			{
				if (_skinRenderer.materials[i].HasProperty("_Color"))
				{
					_skinRenderer.materials[i].colorTo(0.2f, startSkinColor, "_Color");
				}
			}
		}

		flashing = false;
	}

	private void PushCharacter()
	{
		if (target != null)
			target.rigidbody.AddForce((flattenedTargetPos - flattenedDragonPos).normalized * (15 - distanceToTarget) * forceAmount, ForceMode.Impulse);
	}

	private void StartRotation()
	{
		startRotating = true;
	}

	private void ToggleHeadRestriction(int toggle)
	{
		restrictHeadMovement = toggle == 1;
	}

	private bool IsIdle()
	{
		// True for either idle pose, using the hash cached in Update.
		return currentAnimation == Idle || currentAnimation == BackIdle;
	}

	public int CheckTail()
	{
		// Returns 1 during the left swipe state and -1 during the right one.
		if (currentAnimation == TailSwipeLeftState)
			return 1;
		if (currentAnimation == TailSwipeRightState) return -1;

		return 0;
	}

	public void DamageUnit(float amount, CharController attacker)
	{
		// Health is lowered before the blood and popup run, so a killing blow triggers
		// KillCharacter first.
		FlashUnit();

		damageDealt += amount;

		Health -= amount;

		var blood = PoolManager.inst.GetBlood();

		if (blood != null)
		{
			// Blood appears at the point on the creature's bounds closest to the attacker, at the
			// creature's own height.
			var pos = _collider.ClosestPointOnBounds(attacker._transform.position);
			pos.y = _transform.position.y;

			blood.Play(0, pos);
		}

		// The cast truncates: 12.9 shows as 12.
		EnemyManager.inst.NumberPopup(((int) amount).ToString(), Color.white, numberPopUpPos.position);
	}

	public void KillCharacter()
	{
		// Reuses the player-death reset with the local character, then shows the completion panel
		// and flags that character as in a menu.
		OnPlayerKilled(GM.theCharacter.controller);

		UIDragonComplete.inst.Toggle(true);
		GM.theCharacter.controller.inMenu = true;
	}

	/// <summary>
	/// Computes a launch velocity at a fixed angle from the range formula: the horizontal distance
	/// is corrected for the height difference, and speed = sqrt(range × 0.95g / sin 2θ). Example: a
	/// target 10 away at the same height at 45° with g = 9.81 gives a speed of about 9.65, directed
	/// along (10, 10). A negative square root yields NaN, in which case 0.35 × the aim vector is
	/// returned.
	/// </summary>
	private Vector3 BallisticVelClassic(Vector3 target, float angle, float posYoffset)
	{
		var dist = target - _transform.position;
		var hDistance = dist.y;

		dist.y = 0;

		var distance = dist.magnitude;

		var angleRads = angle * Mathf.Deg2Rad;

		dist.y = distance * Mathf.Tan(angleRads) + posYoffset;
		distance += hDistance / Mathf.Tan(angleRads);

		var vel = Mathf.Sqrt(distance * (Physics.gravity.magnitude * 0.95f) / Mathf.Sin(2 * angleRads));

		if (float.IsNaN(vel)) return dist * 0.35f;

		return vel * dist.normalized;
	}

	// PARTICLE EXTERNALS
	public void ToggleFire(bool state, bool extendSmoke = false)
	{
		if (state)
		{
			// Starting the fire plays every breath system at once, while stopping staggers them.
			// Either way the light ramp is restarted.
			for (var i = 0; i < fireBreath.Length; i++) fireBreath[i].Play();
		}
		else
		{
			StartCoroutine(ToggleFireNow(extendSmoke));
		}

		// The string form only stops coroutines started by name, which is why the ramp is started
		// with a string.
		StopCoroutine("RampFireLight");
		StartCoroutine("RampFireLight", state);
	}

	private IEnumerator ToggleFireNow(bool extendSmoke)
	{
		// Waits after each stop: 0.4 s with extended smoke, otherwise 0.1 s. With three systems,
		// the last one stops 0.8 s or 0.2 s after the first.
		for (var i = 0; i < fireBreath.Length; i++)
		{
			fireBreath[i].Stop();
			yield return new WaitForSeconds(extendSmoke ? 0.4f : 0.1f);
		}
	}

	private IEnumerator RampFireLight(bool state)
	{
		if (state)
		{
			fireLight.enabled = true;

			// Each fire toggle stops the older ramp before this one starts, so only one direction
			// acts on the light.
			while (fireLight.intensity < 2)
			{
				// At 5 per second, the ramp between 0 and 2 takes about 0.4 s and can overshoot
				// slightly on its last frame.
				fireLight.intensity += Time.deltaTime * 5;
				yield return null;
			}
		}
		else
		{
			while (fireLight.intensity > 0)
			{
				fireLight.intensity -= Time.deltaTime * 5;
				yield return null;
			}

			fireLight.enabled = false;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// While a target is held, other players entering are ignored.
			if (target) return;

			target = other.transform;
			targetController = target.GetComponent<CharController>();

			// Seeds the smoothing positions from where the target is now, so the lead and aim do
			// not start from stale values.
			flattenedTargetPos = new Vector3(target.position.x, 0, target.position.z);

			oldTargetPos = target.position;

			CameraManager.inst.SetZoom(-6);

			CameraManager.inst.targetTransform[0] = cameraTarget;

			UIDragonDisplay.inst.Toggle(true);

			SwitchState(State.AttackingLong);
			MusicManager.inst.SwitchIntensity(2);

			return;
		}

		if (other.CompareTag("PlayerWeapon"))
		{
			// Weapon hits go through the controller on the weapon's root object.
			var controller = other.transform.root.GetComponent<CharController>();

			if (controller != null)
				controller.TriggerDragonDamage();
		}
	}

	public void OnPlayerKilled(CharController player)
	{
		// Sets the state directly rather than through SwitchState, so the idle check cannot block
		// the reset, and restarts Idle from its first frame.
		deaths++;
		
		target = null;

		CameraManager.inst.SetZoom(0);

		CameraManager.inst.targetTransform[0] = player.transform;

		_animator.SetBool(Flying, false);
		_animator.SetInteger(MoveDirection, 0);
		_animator.SetInteger(ShuffleDirection, 0);
		_animator.SetBool(DangerIdle, false);
		_animator.Play(Idle, 0, 0);

		dangerCloseTime = 0;

		ToggleFire(false);

		fireLight.enabled = false;
		fireBreathExand.Stop();
		state = State.AttackingLong;

	}

	public void Reset()
	{
		// Tweens the creature back over one second to face 180° about y.
		Go.to(_transform, 1f, new GoTweenConfig().localRotation(new Vector3(0, 180, 0)));
		
		UIPanelPlayerDeath.inst.Toggle(false);
	}

	private void OnParticleCollision(GameObject other)
	{
		// Rate limit: after a hit that counts, further particle hits are ignored for
		// minParticleDamageFrequency seconds. The timer only moves when damage is applied.
		if (particleDamageTick < Time.time)
		{
			var controller = other.transform.root.GetComponent<CharController>();

			// Only the locally owned character, or a projectile whose owner is local, applies
			// damage here.
			if (controller != null && controller._pview.isMine)
			{
				controller.TriggerDragonDamage(0.8f);

				particleDamageTick = Time.time + minParticleDamageFrequency;

				return;
			}

			var attack = other.transform.root.GetComponent<Projectile>();

			if (attack != null)
			{
				if (attack.characterOwner != null && attack.characterOwner._pview.isMine)
				{
					attack.characterOwner.TriggerDragonDamage(0.8f);

					particleDamageTick = Time.time + minParticleDamageFrequency;
				}
			}
		}
	}

	public enum State
	{
		AttackingLong,
		AttackingClose,
		DangerClose,
		Moving
	}

	private void State_Moving()
	{
		// Waits for StartRotation before turning.
		if (!startRotating)
		{
			return;
		}

		// Turns at moveSpeed degrees per second until the yaw matches. It then waits for idle and
		// picks close range under 8 units, otherwise long range.
		if (!Mathf.Approximately(_transform.eulerAngles.y, targetRotation.y))
		{
			_transform.rotation = Quaternion.RotateTowards(_transform.rotation, targetRotationQ, Time.deltaTime * moveSpeed);
		}
		else
		{
			if (IsIdle() && !_animator.IsInTransition(0))
			{
				Debug.Log("finished move. Angle to target: " + angleToTarget);

				_animator.SetInteger(ShuffleDirection, 0);

				if (distanceToTarget < 8)
					SwitchState(State.AttackingClose);
				else
					SwitchState(State.AttackingLong);

				startRotating = false;
			}
		}
	}

	private void State_AttackingClose()
	{
		// Entering at 8 and leaving past 8.5 gives a gap, so the creature does not flip between
		// ranges at the boundary. A target more than 35° off while in Idle triggers a turn first;
		// forceSlam skips both the angle and idle checks.
		if ((angleToTarget > 35 && currentAnimation == Idle) || forceSlam)
		{
			_animator.SetInteger(ShuffleDirection, 0);
			rotationDirection = 0;
			
			pointer.LookAt(flattenedTargetPos);

			//do a 90 turn to face the player
			if ((IsIdle() && !_animator.IsInTransition(0)) || forceSlam)
			{
				Vector3 forward = _transform.TransformDirection(Vector3.forward);
				Vector3 toOther = flattenedTargetPos - _transform.position;

				bool attackingFront = Vector3.Dot(forward, toOther) > 1;

				// Right after a tail sweep, treat the target as being in front
				if (hasTailSwept)
				{
					attackingFront = true;
					hasTailSwept = false;
				}

				Vector3 right = _transform.TransformDirection(Vector3.right);
				// The side test uses the raw target position, not the smoothed one.
				toOther = target.position - _transform.position;

				var dragonRightDot = Vector3.Dot(right, toOther);

				bool turnLeft;

				// In front, the creature turns toward the target's side; from behind, the choice
				// is mirrored.
				if (attackingFront)
					turnLeft = dragonRightDot < 0;
				else
					turnLeft = dragonRightDot > 0;

				// A moving target is led by 45° in front or 25° behind.
				float leadAngle = attackingFront ? 45 : 25;

				if (turnLeft)
				{
					if (target.GetComponent<CharController>().moving)
						pointer.Rotate(Vector3.up, -leadAngle);
					_animator.CrossFade(Turn90_Left, 0.2f);
				}
				else
				{
					if (target.GetComponent<CharController>().moving)
						pointer.Rotate(Vector3.up, leadAngle);
					_animator.CrossFade(Turn90_Right, 0.2f);
				}

				if (!attackingFront)
				{
					// Flips the pointer 180° for a target behind, so the turn points the
					// creature's back at it and a tail swipe is queued.
					pointer.LookAt(pointer.position - pointer.forward);
				}

				// Only yaw is kept, so the turn stays level.
				targetRotation.y = pointer.eulerAngles.y;
				targetRotation.x = 0;
				targetRotation.z = 0;

				pointer.eulerAngles = targetRotation;

				targetRotationQ = pointer.rotation;

				SwitchState(State.Moving);

				if (!attackingFront)
				{
					useTailSwipe = true;
				}
			}


			return;
		}

		if (distanceToTarget > 8.5f)
		{
			_animator.SetInteger(ShuffleDirection, 0);
			rotationDirection = 0;

			SwitchState(State.AttackingLong);
		}
		else if (distanceToTarget < 3)
		{
			_animator.SetInteger(ShuffleDirection, 0);
			rotationDirection = 0;

			SwitchState(State.DangerClose);
		}
		else
		{
			leadAmount = 45;

			if (Time.time > fireAttackTick)
			{
				_animator.SetInteger(ShuffleDirection, 0);
				rotationDirection = 0;

				fireAttackTick = Time.time + fireAttackFrequency;

				// Random.Range(0, 10) gives 0 to 9, so > 5 picks the straight breath 40% of the
				// time and the pan 60%. Both require forwardAttack.
				if (Random.Range(0, 10) > 5)
				{
					if (forwardAttack)
					{
						Debug.Log("Triggering breathe fire");
						_animator.SetTrigger(BreatheFire);
					}
				}
				else
				{
					if (forwardAttack)
					{
						Debug.Log("Triggering breathe fire pan - Angle: " + angleToTarget);
						_animator.SetTrigger(BreatheFirePan);
					}
				}
			}
		}
	}

	private void State_AttackingLong()
	{
		// More than 50° off: abandon the breath and turn. The turn only begins from an idle,
		// non-transitioning frame.
		if (angleToTarget > 50)
		{
			_animator.SetInteger(ShuffleDirection, 0);
			_animator.SetBool(BreatheFireLong, false);

			rotationDirection = 0;

			pointer.LookAt(flattenedTargetPos);

			targetRotation.y = pointer.eulerAngles.y;
			targetRotation.x = 0;
			targetRotation.z = 0;


			if (IsIdle() && !_animator.IsInTransition(0))
			{
				var right = _transform.TransformDirection(Vector3.right);
				var toOther = target.position - _transform.position;
				var rightDot = Vector3.Dot(right, toOther);

				if (rightDot < 0)
				{
					_animator.CrossFade(Turn90_Left, 0.2f);
				}
				else
				{
					_animator.CrossFade(Turn90_Right, 0.2f);
				}

				// Unlike the close-range turn, this aims straight at the flattened target with no
				// lead.
				targetRotationQ = Quaternion.LookRotation(flattenedTargetPos - flattenedDragonPos);

				SwitchState(State.Moving);
			}


			return;
		}

		if (distanceToTarget < 8)
		{
			_animator.SetInteger(ShuffleDirection, 0);
			rotationDirection = 0;

			_animator.SetBool(BreatheFireLong, false);
			SwitchState(State.AttackingClose);
		}
		else
		{
			forwardAttack = true;

			// Ends the long breath in the last 0.3 s before the next attack is allowed. With a
			// frequency of 5 it runs about 4.7 s.
			if (Time.time < fireAttackTick && fireAttackTick - Time.time < 0.3f) _animator.SetBool(BreatheFireLong, false);

			if (Time.time > fireAttackTick && angleToTarget < 50)
			{
				// Returns without moving the cooldown, so the attack fires on the first idle
				// frame.
				if (!IsIdle())
					return;

				_animator.SetInteger(ShuffleDirection, 0);
				rotationDirection = 0;

				// 40% fireball, 60% long breath. A longer lead is set for each.
				if (Random.Range(0, 10) > 5)
				{
					_animator.SetTrigger(BreatheFireball);
					leadAmount = 75f;
				}
				else
				{
					_animator.SetBool(BreatheFireLong, true);
					leadAmount = 150f;
				}

				fireAttackTick = Time.time + fireAttackFrequency;
			}
		}
	}

	private void State_DangerClose()
	{
		// Once the target is more than 10 units away on the ground plane, falling latches. The
		// creature descends to (0, 1.5, 0) and returns to AttackingClose when idle there.
		if (flattenedDistanceToTarget > 10f || falling)
		{
			_animator.SetBool(DangerIdle, false);
			dangerCloseTime = 0;

			falling = true;

			if (_transform.position.y > 1.5f)
			{
				_animator.SetBool(Flying, false);
				ToggleFire(false, true);
				fireBreathExand.Stop();
			}

			// Slowly ramp back down
			if (_transform.position.y != 1.5f)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, Vector3.up * 1.5f, Time.deltaTime * 2);
			}
			else
			{
				if (IsIdle())
				{
					forceAmount = 0;
					SwitchState(State.AttackingClose);
					falling = false;
				}
			}
		}
		else
		{
			// After more than 2 s of hovering in DangerIdle, it flies toward the world point (0,
			// 5, 0) at 1 unit per second while breathing fire.
			if (dangerCloseTime > 2)
			{
				_animator.SetBool(Flying, true);
				_transform.position = Vector3.MoveTowards(_transform.position, Vector3.up * 5, Time.deltaTime);

				// At 60 frames per second, each frame closes about 1% of the gap to 1.
				forceAmount = Mathf.Lerp(forceAmount, 1, Time.deltaTime * 0.6f);

				if (!fireBreathExand.isPlaying)
				{
					ToggleFire(true, false);
					fireBreathExand.Play();
				}

				forwardAttack = true;

				// Spins at moveSpeed degrees per second toward the target's side while the target
				// is more than 10° off.
				if (angleToTarget > 10)
				{
					attackType = DragonAttackType.TailWhip;

					if (left < right)
					{
						_transform.Rotate(Vector3.up * Time.deltaTime * -moveSpeed);
						rotationDirection = 1;
					}
					else
					{
						_transform.Rotate(Vector3.up * Time.deltaTime * moveSpeed);
						rotationDirection = -1;
					}
				}
			}
			else
			{
				dangerCloseTime += Time.deltaTime;
				_animator.SetBool(DangerIdle, true);
			}
		}
	}

	public void SwitchState(State newState)
	{
		// Requests are dropped, not queued, unless the base layer is idle and not transitioning.
		// Entering DangerClose clears falling, so the new phase starts in the hover branch.
		if (IsIdle() && !_animator.IsInTransition(0))
		{
			if (newState == State.DangerClose)
				falling = false;

			state = newState;
		}
	}

	public void BeginDragonEncounter()
	{
		if (GM.s.dragonTickets == 0)
		{
			Debug.LogError("Player started dragon encounter with no tickets! This shouldn't happen!");
		}

		// The clamp keeps the count at 0 or above, so starting with no tickets logs an error and
		// stays at 0.
		GM.s.dragonTickets = Mathf.Clamp(GM.s.dragonTickets - 1, 0, 9999);

		uTools.Log(string.Format("{0} is starting a dragon encounter. Deducted one dragon ticket, new total is: {1}", GM.theCharacter.name, GM.s.dragonTickets));

		// A camera ID above -1 selects which stats and secondary attack panels to show.
		if (GM.theCharacter.cameraID > -1)
		{
			UIPanelPlayerStatsDetails.statsPanels[GM.theCharacter.cameraID].ToggleDisplay(true);
			UISecondaryAttack.inst[GM.theCharacter.cameraID].Show(true, 1);
		}
	}
}
