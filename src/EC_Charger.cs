/*
 * Heavy enemy that, at intervals, charges in a straight line at its target. LateUpdate checks the
 * cooldown, line of sight, a range window and CheckCharge (level height, clear capsule path,
 * ground under five sample points) before starting the build-up animation. ToggleChargeMovement,
 * given a ChargeState as an int, records start point and distance when charging begins; LateUpdate
 * then moves forward until that distance plus 0.5 is covered or OnCollisionEnter hits a Player.
 * Resetting slides to a stop, and returning to None hands back to combat steering. While building
 * up, charging or resetting, the base LateUpdate is not reached, and stuns apply only in None.
 */
using UnityEngine;
using Holoville.HOTween;

public class EC_Charger : EC_Heavy
{
	[InspectorNote("Charger", "Stops and runs at it's target at preset intervals, damaging them if it collides")]
	public bool noteCharger;
	
	public float minChargeFrequency = 5f;
	private float chargeTick;
	public float chargeSpeed = 4f;
		
	private Vector3 chargeTarget = Vector3.zero;
	private Vector3 chargeStart = Vector3.zero;
	
	/// <summary>
	/// Set to 1 when a charge ends and reduced by 10 per second, so the end slide lasts about 0.1
	/// s.
	/// </summary>
	private float speedDampener = 1f;
	public float minChargeRange = 5f;
	public float maxChargeRange = 6f;
	public float capsuleRadius = 2f;
	public LayerMask chargeCollisionMask;
	
	private ChargeState chargeState = ChargeState.None;
	private float totalChargeDist = 0f;
	
	protected int anim_chargeBuildUp = Animator.StringToHash("Base Layer.ChargeBuildUp");
	protected int anim_chargeHold = Animator.StringToHash("Base Layer.ChargeHold");
	protected int anim_chargeEnd = Animator.StringToHash("Base Layer.ChargeEnd");
	protected int anim_chargeConnect = Animator.StringToHash("Base Layer.ChargeConnect");
	
	protected override void LateUpdate()
	{
		if(GM.isQuitting)
			return;
		
		if(LevelManager.inst == null)
			return;
		
		if(LevelManager.inst.gameOver)
			return;
		
		if(targetController != null && CurrentAIState != EnemyStates.Dead)
		{
			CheckHeightDeath();
			
			// The cooldown is set before CheckCharge, so a failed check still waits
			// minChargeFrequency before trying again; with defaults the target must be between 5
			// and 6 units away.
			if(chargeTick < Time.time && targetInSight && chargeState == ChargeState.None && rangeFromTarget < maxChargeRange && rangeFromTarget > minChargeRange)
			{
				chargeTick = Time.time + minChargeFrequency;
				if(CheckCharge())
				{
					_animator.CrossFade( anim_chargeBuildUp, 0.2f );
					chargeState = ChargeState.BuildingUp;
					Debug.Log("CHARGING! " + totalChargeDist);
					return;
				}
			}
			
			if (chargeState == ChargeState.BuildingUp)
			{
				// Facing is updated every frame of the build-up; the charge later moves along this
				// forward direction.
				_transform.LookAt(targetController._transform.position, Vector3.up);
				return;
			}
			
			if(chargeState == ChargeState.Charging)
			{
				// Example: a charge started 5.5 units from the target runs until 6.0 units from
				// its start point.
				if(Vector3.Distance(_transform.position, chargeStart) < totalChargeDist + 0.5f)
					_transform.Translate(_transform.forward*chargeSpeed*Time.deltaTime, Space.World);
				else
				{
					Debug.Log("Charge ended!");
					_animator.Play(anim_chargeEnd);
					chargeState = ChargeState.Resetting;
					speedDampener = 1f;
				}
				return;
			}
			
			if(chargeState == ChargeState.Resetting)
			{
				if(speedDampener>0f)
				{
					_transform.Translate(_transform.forward*chargeSpeed*speedDampener*Time.deltaTime, Space.World);
					// Example: at 60 fps each frame removes about 0.17, so the slide stops after
					// about six frames.
					speedDampener = Mathf.Clamp(speedDampener - Time.deltaTime*10f, 0f, 1f);
				}
				return;
			}
		}
			
		base.LateUpdate();
	}
	
	bool CheckCharge()
	{
		// Any height difference above 0.1 rejects the charge.
		float yDiff = Mathf.Abs(targetController._transform.position.y - _transform.position.y);
		if(yDiff > 0.1f)
		{
			uTools.Log("Failed charge - bad yDiff: " + yDiff, Color.cyan);
			return false;
		}
		
		RaycastHit hit;
		// The capsule spans the collider's height minus 0.2 at each end and is swept toward the
		// target for the full target distance.
		if(Physics.CapsuleCast(new Vector3(_collider.bounds.center.x, _collider.bounds.max.y-0.2f, _collider.bounds.center.z), new Vector3(_collider.bounds.center.x, _collider.bounds.min.y+0.2f, _collider.bounds.center.z), capsuleRadius, (targetController._transform.position-_transform.position).normalized, out hit, rangeFromTarget, (int)chargeCollisionMask))
		{
			uTools.Log("Failed charge - object in path: " + hit.collider.gameObject.name, Color.cyan);
			return false;
		}
		
		// Five steps of one fifth of the distance each; example: range 5.5 gives steps of 1.1, the
		// last sample at the target's horizontal position.
		Vector3 increment = (targetController._transform.position-_transform.position).normalized * (rangeFromTarget/5f); 
		Vector3 currentPos = _collider.bounds.center;
		for(int i=0; i<5; i++)
		{
			currentPos += increment;
			// Each ray starts at collider-centre height and reaches half the collider height plus
			// 0.1, just below the unit's base.
			if(!Physics.Raycast(currentPos, -Vector3.up, out hit, _collider.bounds.size.y*0.5f+0.1f, (int)chargeCollisionMask))
			{
				uTools.Log("Failed charge - gap in ground", Color.cyan);
				return false;
			}
		}
		return true;
	}

	public override void OnCollisionEnter (Collision collision)
	{
		// Only a hit during Charging counts; switching to Resetting at once stops a second hit
		// from the same charge.
		if (collision.transform.CompareTag( "Player" ) && chargeState == ChargeState.Charging) {
			_animator.Play(anim_chargeConnect);
			chargeState = ChargeState.Resetting;
			if ( targetController != null ) {
				targetController.DamageCharacter(GetDamageAmount(), this);
				// The player is pushed opposite the first contact normal with force 8.
				targetController.KnockbackCharacter(-collision.contacts[0].normal, 8f);
			}
		}
	}
	
	public override void ToggleChargeMovement (int state)
	{
		// The int is cast straight to ChargeState, so callers must send values in that enum's
		// order.
		chargeState = (ChargeState)state;
		if(chargeState == ChargeState.Charging && targetController != null)
		{
			chargeTarget = targetController._transform.position;
			chargeStart = _transform.position;
			// Distance is measured when charging starts, not at build-up.
			totalChargeDist = Vector3.Distance(chargeTarget, chargeStart);
		}
		else if(chargeState == ChargeState.None || targetController == null)
			SwitchAIState(EnemyStates.CombatSteering);
	}
	
	public override void StunUnit (float time)
	{
		// Stuns are ignored during any charge phase.
		if (chargeState == ChargeState.None) {
			base.StunUnit (time);
		}
	}
	
	protected override void OnExitedCombat ()
	{
		base.OnExitedCombat ();
		// Leaving combat drops any charge in progress.
		chargeState = ChargeState.None;
	}
}
