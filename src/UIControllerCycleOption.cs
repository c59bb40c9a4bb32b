/*
 * Fires OnClick on the left or right button when a navigation move fails that way, if that button
 * exists and is active.
 */
using UnityEngine;

public class UIControllerCycleOption : MonoBehaviour {
	public GameObject leftButton;
	public GameObject rightButton;
	
	public void OnFailedMove(Navigation nav){
		if(nav == Navigation.Left){
			if(leftButton != null && leftButton.activeSelf){
				// DontRequireReceiver lets a button without an OnClick handler be skipped without
				// an error.
				leftButton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			}
		}
		if(nav == Navigation.Right){
			
			if(rightButton != null && rightButton.activeSelf){
				rightButton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
