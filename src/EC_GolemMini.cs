/*
 * Mini golem whose body is assembled from rock pieces when it spawns and scattered when it dies.
 * SetupEnemy spawns one random prefab per body slot near the unit's base, parents it to the slot
 * and tweens it into place, keeping setup false and the animator off until DelaySetup has waited
 * spawnTime. KillUnit turns each remaining rock into a loose physics object pushed away from the
 * last attacker, then runs the base kill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class EC_GolemMini : EnemyController
{
	public GameObject[] footRocks;
	public GameObject[] handRocks;
	public GameObject[] headRocks;
	public GameObject[] largeRocks;
	public GameObject[] mediumRocks;
	public GameObject[] smallRocks;
	public Transform armAtL;
	public Transform armAtR;
	public Transform chestAt;
	public Transform footAtL;
	public Transform footAtR;
	public Transform forearmAtL;
	public Transform forearmAtR;
	public Transform handAtL;
	public Transform handAtR;
	public Transform headAt;
	public Transform pelvisAt;
	public Transform shinAtL;
	public Transform shinAtR;
	public Transform thighAtL;
	public Transform thighAtR;
	public float scatterRange = 2f;
	public float spawnTime = 1f;
	/// <summary>
	/// Fifteen entries, one per body slot in the order SetupEnemy fills them; KillUnit reads them
	/// back.
	/// </summary>
	private GameObject[] spawnedRocks = new GameObject[15];
	
	public override void SetupEnemy ()
	{
		base.SetupEnemy ();
		// Reset after the base setup; DelaySetup sets it true again after spawnTime.
		setup = false;
		_animator.enabled = false;
		spawnedRocks[0] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], armAtL);
		spawnedRocks[1] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], armAtR);
		spawnedRocks[2] = PositionObject(largeRocks[UnityEngine.Random.Range(0, largeRocks.Length)], chestAt);
		spawnedRocks[3] = PositionObject(footRocks[UnityEngine.Random.Range(0, footRocks.Length)], footAtL);
		spawnedRocks[4] = PositionObject(footRocks[UnityEngine.Random.Range(0, footRocks.Length)], footAtR);
		spawnedRocks[5] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], forearmAtL);
		spawnedRocks[6] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], forearmAtR);
		spawnedRocks[7] = PositionObject(handRocks[UnityEngine.Random.Range(0, handRocks.Length)], handAtL);
		spawnedRocks[8] = PositionObject(handRocks[UnityEngine.Random.Range(0, handRocks.Length)], handAtR);
		spawnedRocks[9] = PositionObject(headRocks[UnityEngine.Random.Range(0, headRocks.Length)], headAt);
		spawnedRocks[10] = PositionObject(largeRocks[UnityEngine.Random.Range(0, largeRocks.Length)], pelvisAt);
		spawnedRocks[11] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], shinAtL);
		spawnedRocks[12] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], shinAtR);
		spawnedRocks[13] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], thighAtL);
		spawnedRocks[14] = PositionObject(mediumRocks[UnityEngine.Random.Range(0, mediumRocks.Length)], thighAtR);
		StartCoroutine(DelaySetup(spawnTime));
	}
	
	GameObject PositionObject(GameObject prefab, Transform slot)
	{
		Vector3 pos = this.transform.position;
		pos.x += UnityEngine.Random.Range(-scatterRange, scatterRange);
		pos.z += UnityEngine.Random.Range(-scatterRange, scatterRange);
		// Rocks start 0.5 below the unit, scattered up to scatterRange on x and z; example: with
		// 2, up to 2 units each way.
		pos.y = this.transform.position.y - 0.5f;
		GameObject rock = Instantiate(prefab, pos, UnityEngine.Random.rotation) as GameObject;
		// The parent is set after spawning, so the rock keeps its scattered world pose; the tween
		// then drives its local position and rotation to zero, onto the slot.
		rock.transform.parent = slot;
		GoTweenConfig config = new GoTweenConfig();
		config.localPosition(Vector3.zero);
		config.localRotation(Vector3.zero);
		config.setEaseType(GoEaseType.QuadInOut);
		// Delay is 0 to 20% of spawnTime and duration 50 to 100%, so with spawnTime 1 a rock can
		// still be moving up to 0.2 s after DelaySetup finishes.
		config.setDelay(UnityEngine.Random.Range(0f, spawnTime*0.2f));
		Go.to(rock.transform, spawnTime - UnityEngine.Random.Range(0f, spawnTime*0.5f), config);
		
		return rock;
	}
	
	IEnumerator DelaySetup(float time)
	{
		yield return new WaitForSeconds(time);
		setup = true;
		_animator.enabled = true;
	}
	
	public override void KillUnit ()
	{
		int layer = LayerMask.NameToLayer("EnemyUnit");
		Vector3 addForce = Vector3.zero;
		// With no last attacker the rocks get no push.
		if(lastAttacker != null)
			addForce = (_transform.position - lastAttacker._transform.position).normalized*5f;
		
		for(int i=0; i<spawnedRocks.Length; i++)
		{
			if(spawnedRocks[i] != null)
			{
				Rigidbody body = spawnedRocks[i].AddComponent<Rigidbody>();
				BoxCollider box = spawnedRocks[i].AddComponent<BoxCollider>();
				// A small 0.1 box centred on each rock gives it a collider for the new rigidbody.
				box.size = new Vector3(0.1f, 0.1f, 0.1f);
				box.center = Vector3.zero;
				spawnedRocks[i].layer = layer;
				// Detached so the rocks no longer follow the body.
				spawnedRocks[i].transform.parent = null;
				body.AddForce(addForce, ForceMode.Impulse);
				LevelManager.inst.AddPlayOnlyGameObject(spawnedRocks[i]);
			}
		}
		base.KillUnit();
	}
}
