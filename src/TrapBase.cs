using UnityEngine;

/// <summary>
/// The base of the traps.
/// </summary>
public class TrapBase : MonoBehaviour
{
	public virtual void SpringTrap()
	{
	}
}
