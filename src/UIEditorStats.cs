using UnityEngine;

/// <summary>
/// The editor's panel of level statistics.
/// </summary>
public class UIEditorStats : MonoBehaviour
{
	public static UIEditorStats inst;

	void Awake()
	{
		inst = this;
	}

	public void UpdateRatio(bool state)
	{
	}

	public void UpdateStats()
	{
	}
}
