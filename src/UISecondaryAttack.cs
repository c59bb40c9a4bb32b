using UnityEngine;

/// <summary>
/// A player's secondary attack display, one per camera; it takes its place by its camera id.
/// </summary>
public class UISecondaryAttack : MonoBehaviour
{
	public static UISecondaryAttack[] inst = new UISecondaryAttack[4];

	public int cameraID;
	public GameObject root;
	public int mode;

	void Awake()
	{
		inst[cameraID] = this;
	}

	public void Show(bool state, int mode)
	{
		this.mode = mode;
		root.SetActive(state);
	}
}
