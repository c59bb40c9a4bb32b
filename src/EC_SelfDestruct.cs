/*
 * Enemy that explodes on death after a blinking countdown. The first KillUnit call starts
 * TickThenExplode locally and, from the owner, on other clients, and makes the unit blocked and
 * invincible. The coroutine flashes the skin red and back for fractions of explodeTimer that add
 * up to all of it, then sets ticked and calls KillUnit again, which spawns the effect, hurts and
 * pushes players in range and runs the base kill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EC_SelfDestruct : EnemyController
{
	[InspectorNote("Self Destruct", "")]
	public bool noteSelfDestruct;
	
	public GameObject explodePrefab;
	public float explodeTimer = 2f;
	public LayerMask explodeMask = -1;
	public float explodeRadius = 3f;
	
	Color startColor;
	bool ticked;
	public float explodeDamageMultiplier = 1.5f;
	
	[RPC]
	IEnumerator TickThenExplode()
	{
		// The original colour is saved so it can be restored between red flashes.
		startColor = _skinRenderer.material.GetColor("_Color");
		
		_skinRenderer.material.SetColor("_Color", Color.red);
		// Steps are 50, 25, 12, 7 and 6 percent; with the default 2 s that is 1, 0.5, 0.24, 0.14
		// and 0.12 s.
		yield return new WaitForSeconds(explodeTimer * 0.5f);
		
		_skinRenderer.material.SetColor("_Color", startColor);
		yield return new WaitForSeconds(explodeTimer * 0.25f);
		
		_skinRenderer.material.SetColor("_Color", Color.red);
		yield return new WaitForSeconds(explodeTimer * 0.12f);
		
		_skinRenderer.material.SetColor("_Color", startColor);
		yield return new WaitForSeconds(explodeTimer * 0.07f);
		
		_skinRenderer.material.SetColor("_Color", Color.red);
		yield return new WaitForSeconds(explodeTimer * 0.06f);
		
		ticked = true;
		KillUnit ();
	}
	
	public override void KillUnit ()
	{
		if(!ticked)
		{
			StartCoroutine(TickThenExplode());
			blockInput = true;
			invincible = true;
			if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("TickThenExplode", PhotonTargets.Others);
		}
		else
		{
			if(explodePrefab != null)
			{
				GameObject effect = Instantiate(explodePrefab, _transform.position, _transform.rotation) as GameObject;
				if(LevelManager.inst != null)
				{
					LevelManager.inst.AddPlayOnlyGameObject(effect);
				}
			}
			
			// Every collider in explodeMask within explodeRadius is checked for a CharController.
			Collider[] explodeColliders = Physics.OverlapSphere(_transform.position, explodeRadius, (int)explodeMask);
			for(int i=0; i<explodeColliders.Length; i++)
			{
				CharController target = explodeColliders[i].GetComponent<CharController>();
				if(target != null)
				{
					// Knockback and the explosion's damage are applied only by the owner of each
					// player, so each player is pushed and hurt once.
					if(target._pview.isMine)
					{
						target.KnockbackCharacter(target._transform.position - _transform.position, 2f);
						// The explosion uses explodeDamageMultiplier, 1.5 by default, instead of
						// the plain hit.
						TriggerDamage(target, explodeDamageMultiplier);
					}
				}
			}
			
			base.KillUnit();
		}
	}
}
