/*
 * Enemy that, on the owning client, starts a cast at its target's tile every castFrequency seconds
 * while not attacking, and spawns castObject on that tile when OnSpecialAttackApex is called.
 * LateUpdate picks the tile, plays the cast animation, spawns the optional local effect and sends
 * Network_CastAbility with the tile ID so other clients play the same animation and hold the same
 * tile. The casting flag is set when a cast starts and is set or cleared by OnSpecialAttack; while
 * it is true the base LateUpdate does not run. StartAttack uses a close attack when the target is
 * near and a random ranged attack otherwise.
 */
using UnityEngine;

public class EC_Caster : EnemyController
{
	[InspectorNote("Caster", "Periodically creates an effect at the current targets location")]
	public bool noteSpecial;
	
	public GameObject castObject;
	public GameObject localCastObject;
	/// <summary>
	/// Starts at 0, so the first cast can only happen once Time.time passes castFrequency, e.g.
	/// after 5 s with the default.
	/// </summary>
	private float lastCast;
	public float castFrequency = 5f;
	/// <summary>
	/// Captured when the cast starts, so the effect lands where the target stood then, even if it
	/// has moved by the apex.
	/// </summary>
	private Tile targetTile;
	
	public bool casting;
	
	protected int anim_cast = Animator.StringToHash("Base Layer.Cast");
	protected int anim_closeAttack = Animator.StringToHash("Base Layer.Attack");
	
	protected override void LateUpdate()
	{
		if(GM.isQuitting)
			return;
		
		if(LevelManager.inst == null)
			return;
		
		if(LevelManager.inst.gameOver)
			return;
		
		if(!attacking && targetController != null && CurrentAIState != EnemyStates.Dead)
		{
			if(targetController.currentTile != null && _pview.isMine)
			{
				// Example: lastCast 10 and castFrequency 5 means the next cast starts on the first
				// frame after Time.time 15.
				if(Time.time > lastCast + castFrequency)
				{
					lastCast = Time.time;
					targetTile = targetController.currentTile;
					_animator.CrossFade( anim_cast, 0.2f );
					
					if (localCastObject != null ) {
						GameObject local = Instantiate(localCastObject, _transform.position, _transform.rotation ) as GameObject;
						LevelManager.inst.AddPlayOnlyGameObject( local );
					}
					
					// Only the tile ID is sent; the receiver looks the tile up in
					// MeshBuilder.inst._tiles.
					if(NM.inst.isOnlineGame && !NM.inst.inTransition)
						_pview.RPC("Network_CastAbility", PhotonTargets.Others, targetTile._ID);
					casting = true;
				}
			}
		}
			
		// While casting, none of the base per-frame logic runs until casting is cleared.
		if(!casting)
			base.LateUpdate();
	}
	
	public override void StartAttack ()
	{
		nextAttackTime = Time.time + attackSpeed;
		// Example: with rangedAttackRange 10, a target closer than 1.5 gets the close attack and
		// anything farther gets a random ranged one.
		if(rangeFromTarget < rangedAttackRange * 0.15f)
		{
			_animator.CrossFade( anim_closeAttack, 0.2f );
			if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_closeAttack, 0.2f, 0, 0f);
		}
		else
		{
			int anim = anims_RangedAttacks[ Random.Range(0, anims_RangedAttacks.Length) ];
			_animator.CrossFade( anim, 0.2f );
			if(_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
		}
	}
	
	protected override void State_Attacking ()
	{
		if (_pview.isMine) {
			// Only the owner decides to leave the attack state, and only once nextSwitchState has
			// passed, so the switch can't happen every frame.
			if (rangeFromTarget > ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange) && nextSwitchState < Time.time) {
				SwitchAIState( EnemyStates.CombatSteering );
				return;
			}
		}

		if ( targetController != null )
		{
			// The target's height is replaced with this unit's own, so it turns only about the
			// vertical axis.
			_transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
		}
		
		if(Time.time > nextAttackTime && !defending)
			StartAttack();
	}
	
	public override void OnSpecialAttack (int state)
	{
		// Only state 1 sets casting; any other value clears it and lets the base LateUpdate run
		// again.
		casting = state == 1;
	}
	
	public override void OnSpecialAttackApex ()
	{
		// The effect is placed 0.1 units above the tile's top centre.
		Vector3 pos = targetTile._centerTop + 0.1f * Vector3.up;
		GameObject cloud = Instantiate(castObject, pos, castObject.transform.rotation) as GameObject;
		LevelManager.inst.AddPlayOnlyGameObject(cloud);
	}

	[RPC]
	public void Network_CastAbility(int tile)
	{
		// Remote clients set the tile and play the effects but do not set casting or lastCast.
		targetTile = MeshBuilder.inst._tiles[tile];
		_animator.CrossFade( anim_cast, 0.2f );
		
		if (localCastObject != null ) {
			GameObject local = Instantiate(localCastObject, _transform.position, _transform.rotation ) as GameObject;
			LevelManager.inst.AddPlayOnlyGameObject( local );
		}
	}
}
