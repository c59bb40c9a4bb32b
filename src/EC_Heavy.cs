/*
 * Heavy melee enemy that chooses between a frontal attack and turning attacks. While attacking is
 * true, LateUpdate, combat steering and AI state switches are ignored, so an attack runs through;
 * StunUnit clears the flag. State_Attacking picks the frontal attack when the target is within 10
 * degrees of the front, otherwise a left or right 90 or 180 turn by side and angle, and mirrors
 * the choice to other clients. StartHeavySpin turns the body toward the recorded side, and the
 * weapon collider is switched on by state 1 and off on stun, attack end, idle reset or leaving
 * combat.
 */
using UnityEngine;
using Holoville.HOTween;

public class EC_Heavy : EnemyController
{
	public Collider hitCollider;
	
	bool left;
	
	int anim_Left90 = Animator.StringToHash("Attacks.90 Left");
	int anim_Right90 = Animator.StringToHash("Attacks.90 Right");
	int anim_Left180 = Animator.StringToHash("Attacks.180 Left");
	int anim_Right180 = Animator.StringToHash("Attacks.180 Right");
	int anim_AttackFrontal = Animator.StringToHash("Attacks.Frontal Attack");
	
	bool spinning;
	float spin = 90f;
	public float pushBackForce = 5f;
	
	protected override void LateUpdate ()
	{	
		if(!attacking)
			base.LateUpdate ();
	}
	
	public override void SetupEnemy ()
	{
		base.SetupEnemy();
		hitCollider.enabled = false;
	}
	
	protected override void State_CombatSteering ()
	{
		if(!attacking)
			base.State_CombatSteering ();
	}
	
	
	public override void SwitchAIState (EnemyStates newState)
	{
		if(!attacking)
			base.SwitchAIState (newState);
	}
	
	protected override void State_Attacking ()
	{
		moved = false;
		if(Time.time > nextAttackTime && !defending && rangeFromTarget < meleeAttackRange)
		{
			nextAttackTime = Time.time + attackSpeed;
			// This equals the angle between the unit's forward and the direction to the target;
			// example: a target straight behind gives 180 and a 180 turn.
			float angle = Vector3.Angle(this._transform.position - targetController._transform.position, -this._transform.forward);
			if(angle < 10f)
			{
				if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
					_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_AttackFrontal, 0.2f, 0, 0f);
				_animator.CrossFade(anim_AttackFrontal , 0.2f);
			}
			else
			{
				// A negative dot product with the unit's right means the target is on the left.
				left = Vector3.Dot(this.transform.TransformDirection( Vector3.right ), targetController._transform.position - this.transform.position) < 0;
				if(left)
				{
					// Angles under 90 use the 90 turn; 90 and above use the 180 turn.
					int anim = angle < 90 ? anim_Left90 : anim_Left180;
					if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
						_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
					_animator.CrossFade(anim, 0.2f);
				}
				else
				{
					int anim = angle < 90 ? anim_Right90 : anim_Right180;
					if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
						_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
					_animator.CrossFade(anim, 0.2f);
				}
			}
		}
		else if(rangeFromTarget > meleeAttackRange)
		{
			SwitchAIState(EnemyStates.CombatSteering);
		}
	}
	
	public override void TriggerDamage (CharController target, float multiplier = 1)
	{
		// Only the client that owns the target applies damage and knockback, so they happen once.
		if(target._pview.isMine)
		{
			base.TriggerDamage (target, 1);
			target.KnockbackCharacter((target._transform.position-_transform.position).normalized, pushBackForce);
		}
	}
	
	public void StartHeavySpin(float angle)
	{
		spinning = true;
		spin = angle*4;
		
		// The yaw is tweened over 0.4 s by minus angle to the left or plus angle to the right.
		_transform.localEularAnglesTo(0.4f, new Vector3(0f, left ? -angle : angle), true);
	}
	
	public void StopHeavySpin()
	{
		spinning = false;
	}
	
	public override void StunUnit (float time)
	{
		base.StunUnit (time);
		// Cleanup runs only if the base actually left the unit stunned.
		if(stunned)
		{
			ToggleWeaponCollider(0);
			attacking = false;
			StopHeavySpin();
		}
	}
	
	public override void ToggleWeaponCollider(int state)
	{
		hitCollider.enabled = state == 1;
		if(state == 1)
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		else
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
	}
	
	public override void OnAttackStartEnd (int state)
	{
		// State 0 marks an attack end: the weapon is turned off and, with a target, the cooldown
		// restarts and either a frontal follow-up plays or the turn side is updated.
		if(state == 0)
		{
			ToggleWeaponCollider(0);
		}
		
		if(state == 0 && targetController != null)
		{
			nextAttackTime = Time.time + attackSpeed;
			float angle = Vector3.Angle(this._transform.position - targetController._transform.position, -this._transform.forward);
			if(angle < 10f)
			{
				if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
					_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_AttackFrontal, 0.2f, 0, 0f);
				_animator.CrossFade(anim_AttackFrontal , 0.2f);
			}
			else
			{
				left = Vector3.Dot(this.transform.TransformDirection( Vector3.right ), targetController._transform.position - this.transform.position) < 0;
			}
		}
		
		base.OnAttackStartEnd (state);
	}
	
	public override void ResetIdle ()
	{
		base.ResetIdle ();
		if(hitCollider.enabled)
		{
			ToggleWeaponCollider(0);
		}
	}
	
	protected override void OnExitedCombat ()
	{
		base.OnExitedCombat ();
		ToggleWeaponCollider(0);
	}
}
