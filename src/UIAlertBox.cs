using UnityEngine;

/// <summary>
/// The OK or cancel alert box: answering closes it and keeps the choice for whoever opened it.
/// </summary>
public class UIAlertBox : MonoBehaviour
{
	public static UIAlertBox inst;

	public GameObject root;
	public bool answered;
	public bool choice;

	void Awake()
	{
		inst = this;
	}

	public void ReturnChoice(bool ok)
	{
		choice = ok;
		answered = true;
		root.SetActive(false);
	}
}
