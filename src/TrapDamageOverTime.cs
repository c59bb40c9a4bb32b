/*
 * A trap that holds an effect type, poison by default, and its duration.
 */
using UnityEngine;

public class TrapDamageOverTime : TrapBase {
	public float effectDuration = 2f;
	public EffectType effectType = EffectType.Poison;
}
