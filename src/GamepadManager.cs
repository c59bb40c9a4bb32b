using UnityEngine;

/// <summary>
/// Gamepad focus in the interface: the container the gamepad moves in, and the Back button, which
/// leaves it unless Back is blocked.
/// </summary>
public class GamepadManager : MonoBehaviour
{
	public static GamepadManager inst;

	public bool blockBack;
	public UIContainer currentContainer;
	/// <summary>
	/// The player whose Back press was handled last; -1 is none.
	/// </summary>
	public int backPlayer = -1;

	void Awake()
	{
		inst = this;
	}

	public void SetUIContainer(UIContainer container, bool state)
	{
		if (state)
		{
			currentContainer = container;
		}
		else if (currentContainer == container)
		{
			currentContainer = null;
		}
	}

	public void ProcessBack(int playerId, bool state)
	{
		if (blockBack)
		{
			return;
		}
		backPlayer = playerId;
		currentContainer = null;
	}
}
