/*
 * Forwards a button click to the shared alert box as an OK-or-cancel choice.
 */
using UnityEngine;

public class UIAlertBoxOptions : MonoBehaviour {
    
    public AlertResponse alertResponseType;

	public void OnClick () {
        // Only OK yields true; CANCEL yields false.
        UIAlertBox.inst.ReturnChoice (alertResponseType == AlertResponse.OK);
	}

    public enum AlertResponse {
        CANCEL,
        OK
    }

}
