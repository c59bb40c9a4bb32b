/*
 * Shows the current adventure's name at start and copies each edited label text into
 * GM.inst.localNameChange.
 */
using UnityEngine;

public class UIInputPlayerName : MonoBehaviour 
{
	public UIInput uiInput;

	// Use this for initialization
	void Start () 
	{
		uiInput.label.text = AdventureManager.inst.currentAdventure.name;
	}
	
	void OnInputChanged (UIInput input)
	{
		GM.inst.localNameChange = input.label.text;
	}
}
