using UnityEngine;

/// <summary>
/// Gamepad focus and navigation in the interface.
/// </summary>
public class GamepadManager : MonoBehaviour
{
	public static GamepadManager inst;

	public bool blockBack;

	void Awake()
	{
		inst = this;
	}

	public void SetUIContainer(UIContainer container, bool state)
	{
	}

	public void ProcessBack(int playerId, bool state)
	{
	}
}
