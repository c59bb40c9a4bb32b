using UnityEngine;

/// <summary>
/// The OK or cancel alert box.
/// </summary>
public class UIAlertBox : MonoBehaviour
{
	public static UIAlertBox inst;

	void Awake()
	{
		inst = this;
	}

	public void ReturnChoice(bool ok)
	{
	}
}
