using UnityEngine;

/// <summary>
/// A floating number, such as the damage dealt: it rises and is gone after its lifetime.
/// </summary>
public class Multiplier : MonoBehaviour
{
	public UILabel label;
	public float riseSpeed = 1f;
	public float lifetime = 1f;

	void Start()
	{
		Destroy(gameObject, lifetime);
	}

	void Update()
	{
		transform.position += Vector3.up * riseSpeed * Time.deltaTime;
	}
}
