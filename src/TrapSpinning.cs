/*
 * A spinning trap that adds itself to the level manager's list while enabled and removes itself
 * when disabled. Spin tweens its local rotation, and its craft, gameplay and spring hooks do
 * nothing.
 */
using UnityEngine;

public class TrapSpinning : TrapBase {

	public Transform _transform;
	private bool canSpin = true;

	private void OnEnable()
	{
		// The check stops a second enable from adding a duplicate entry.
		if(!LevelManager.inst._spinningTraps.Contains(this))
		{
			LevelManager.inst._spinningTraps.Add(this);
		}
	}

	private void OnDisable()
	{
		if(LevelManager.inst._spinningTraps.Contains(this))
		{
			LevelManager.inst._spinningTraps.Remove(this);
		}
	}

	public void Spin(Vector3 rotateTo)
	{
		Go.to(_transform, 0.5f, new GoTweenConfig().localRotation(rotateTo, false).setEaseType(GoEaseType.BackInOut));
	}

	public void OnEnterCraft() {

	}

	public void OnEnterGameplay() {

	}

	public override void SpringTrap() {

	}
}
