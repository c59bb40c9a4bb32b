using UnityEngine;

/// <summary>
/// The editor's panel of the selected enemy marker.
/// </summary>
public class UIEnemyControlManager : MonoBehaviour
{
	public static UIEnemyControlManager inst;

	void Awake()
	{
		inst = this;
	}

	public void Show(bool state)
	{
	}

	public void RefreshEnemy()
	{
	}
}
