/*
 * A spike trap animated by local position: raised while crafting and lowered in gameplay.
 * Springing it shoots the spikes up quickly and sinks them again later.
 */
using UnityEngine;

public class TrapSpikes : TrapBase {
	public Transform _transform;
	public Vector3 posTriggered = new Vector3(0f, 0f, 0f);
	public Vector3 posClosed = new Vector3(0f, -0.55f, 0f);

	public void OnEnterCraft() {
		_transform.localPosition = posTriggered;
	}

	public void OnEnterGameplay() {
		_transform.localPosition = posClosed;
	}

	public override void SpringTrap() {
		// Triggered; a retract still pending from an earlier spring is dropped first.
		Go.killAllTweensWithTarget(_transform);
		Go.to(_transform, 0.1f, new GoTweenConfig().localPosition(posTriggered, false));
		// This starts with the rise, but the delay keeps the spikes up for three seconds.
		Go.to(_transform, 1f, new GoTweenConfig().localPosition(posClosed, false).setDelay(3f));
	}	
}
