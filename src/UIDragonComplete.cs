using UnityEngine;

/// <summary>
/// The panel shown when the dragon is defeated.
/// </summary>
public class UIDragonComplete : MonoBehaviour
{
	public static UIDragonComplete inst;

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
