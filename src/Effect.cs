/// <summary>
/// A status effect on a player, such as poison: its kind, how long it lasts and how much it does.
/// </summary>
public class Effect
{
	public float duration;
	public EffectType type;
	public float amount;

	public Effect(float duration, EffectType type, float amount)
	{
		this.duration = duration;
		this.type = type;
		this.amount = amount;
	}

	/// <summary>
	/// Runs the effect for this frame, no longer than it has left, and gives the amount it does.
	/// </summary>
	public float Tick()
	{
		float dt = UnityEngine.Mathf.Min(UnityEngine.Time.deltaTime, duration);
		duration -= dt;
		return amount * dt;
	}
}
