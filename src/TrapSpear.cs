/*
 * A spear trap animated by scale: it is set triggered while crafting and closed in gameplay, and
 * springing it pops it out and retracts it later.
 */
using UnityEngine;

public class TrapSpear : TrapBase {
	public Transform _transform;
	public Vector3 scaleTriggered = new Vector3(0f, 0f, 0f);
	public Vector3 scaleClosed = new Vector3(0f, -0.55f, 0f);

	public void OnEnterCraft() {
		_transform.localScale = scaleTriggered;
	}

	public void OnEnterGameplay() {
		_transform.localScale = scaleClosed;
	}

	public override void SpringTrap() {
		Go.killAllTweensWithTarget(_transform);
		// Triggered
		Go.to(_transform, 0.1f, new GoTweenConfig().scale(scaleTriggered, false));
		// Both tweens start together, but the delay keeps the spear out for three seconds first.
		Go.to(_transform, 1f, new GoTweenConfig().scale(scaleClosed, false).setDelay(3f));
	}
}
