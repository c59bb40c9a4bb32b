using UnityEngine;

/// <summary>
/// A table that lays its children out in a centred column.
/// </summary>
public class UITableCentre : MonoBehaviour
{
	public void Reposition(float delay)
	{
	}
}
