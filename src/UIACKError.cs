/*
 * Singleton error popup. ShowError sets the text, waits one frame so the label can measure itself,
 * then sizes every background to the text plus padding. With a positive timer it hides itself
 * after that many seconds; otherwise it puts a cancel button below the first background. Toggle
 * shows or hides the root, hands gamepad focus to the container when shown, and blocks the back
 * input while the popup is visible.
 */
using UnityEngine;
using System.Collections;

public class UIACKError : MonoBehaviour {
	public static UIACKError inst;

	public UIContainer container;

	public GameObject _root;
	public UILabel _label;
	public UISprite[] _backs;
	public GameObject _cancel;

	void Awake() {
		inst = this;
	}

	public void Toggle(bool state) {

		_root.SetActive(state);

		if(state) {
			GamepadManager.inst.SetUIContainer(container,true);
		} else {
			_cancel.SetActive(false);
		}

		GamepadManager.inst.blockBack = state;
	}
	
	public void ShowError(string message, float timer=0) {
		StartCoroutine(ShowErrorNow(message, timer));
	}

	IEnumerator ShowErrorNow(string message, float timer) {

		_label.text = message;
		_label.MarkAsChanged();
		// This frame wait lets _label.localSize reflect the new text before it is read.
		yield return null;

		for(int i = 0; i < _backs.Length; i++) {
			// For example, a 200x30 label gives 280x70 backgrounds.
			_backs[i].width = (int)_label.localSize.x + 80;

			_backs[i].height = (int)_label.localSize.y + 40;
			
			_backs[i].MarkAsChanged();
		}

		if(timer > 0) {
			StartCoroutine(CloseIn(timer));
		} else {
			yield return null;

			// The second wait makes localSize show the new background size; a background centred
			// at y 0 with height 70 puts the button at -65.
			float newY = _backs[0].cachedTransform.localPosition.y - _backs[0].localSize.y/2 - 30;

			_cancel.transform.localPosition = new Vector3(0,newY,0);

			_cancel.SetActive(true);
		}

		if(!_root.activeSelf) {
			Toggle(true);
		}
	}

	IEnumerator CloseIn(float timer) {
		yield return new WaitForSeconds(timer);

		Toggle(false);
	}

	public void Closse() {
		Toggle(false);
		// After hiding, a back press is passed to GamepadManager for the master ID.
		GamepadManager.inst.ProcessBack(IC.inst.masterID, false);
	}
}
