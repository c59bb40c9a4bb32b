using UnityEngine;

/// <summary>
/// The panel shown when a player dies.
/// </summary>
public class UIPanelPlayerDeath : MonoBehaviour
{
	public static UIPanelPlayerDeath inst;

	public GameObject root;

	void Awake()
	{
		inst = this;
	}

	public void Toggle(bool state)
	{
		root.SetActive(state);
	}
}
