using UnityEngine;

/// <summary>
/// The context menu.
/// </summary>
public class UIContextMenu : MonoBehaviour
{
	public static UIContextMenu inst;

	public enum ContextType
	{
	}

	void Awake()
	{
		inst = this;
	}

	public void ProcessContext(ContextType type)
	{
	}
}
