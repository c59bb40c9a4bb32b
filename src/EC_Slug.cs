/*
 * Slug enemy whose melee attack plays a one-second particle burst and whose death waits for an
 * explode animation. While the particle plays the base LateUpdate is skipped; KillUnit only starts
 * the Explode animation until FinishedDeathAnimation marks it played and calls KillUnit again for
 * the base kill.
 */
using UnityEngine;
using System.Collections;

public class EC_Slug : EnemyController
{
	public ParticleSystem attackParticle;
	private bool playingParticle;
	private bool playedAnimation;

	private bool startedAnimation;
	int anim_Explode = Animator.StringToHash("Base Layer.Explode");

	public override void DeployAttack (int type)
	{
		if(combatType == CombatType.Melee)
		{
			// The flag stops a second burst starting while one is playing.
			if(attackParticle != null && !playingParticle)
			{
				StartCoroutine(PlayForDuration(1f));
			}
		}
		else if (combatType == CombatType.Ranged)
		{
			base.DeployAttack (type);
		}
	}
	
	protected override void LateUpdate ()
	{
		if(!playingParticle)
			base.LateUpdate();
	}
	
	public override void KillUnit ()
	{
		if(!playedAnimation)
		{
			if(!startedAnimation)
			{
				startedAnimation = true;
				_animator.Play(anim_Explode);
			}
			// Calls before the animation finishes do nothing more.
			return;
		}
		
		base.KillUnit ();
	}
	
	public override void FinishedDeathAnimation ()
	{
		playedAnimation = true;
		KillUnit();
	}
	
	IEnumerator PlayForDuration(float time)
	{
		attackParticle.Play();
		playingParticle = true;
		
		yield return new WaitForSeconds(time);
		
		attackParticle.Stop();
		playingParticle = false;
	}

	public override void TriggerDamage (CharController target, float multiplier = 1)
	{
		// Instead of base damage, each hit adds a Poison effect built from 2 and the unit's damage
		// amount; the multiplier is not used.
		target.AddEffect(new Effect(2f, EffectType.Poison, GetDamageAmount()));
	}
}
