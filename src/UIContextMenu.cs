using System;
using UnityEngine;

/// <summary>
/// The context menu: choosing closes it and runs the action whoever opened it gave.
/// </summary>
public class UIContextMenu : MonoBehaviour
{
	public static UIContextMenu inst;

	public enum ContextType
	{
	}

	public GameObject root;
	public Action<ContextType> action;

	void Awake()
	{
		inst = this;
	}

	public void ProcessContext(ContextType type)
	{
		root.SetActive(false);
		if (action != null)
		{
			action(type);
		}
	}
}
