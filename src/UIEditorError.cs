/*
 * One editor error line that fades out: alpha follows the remaining seconds, clamped to between 0
 * and 1, so the line fades during its last second.
 */
using UnityEngine;

public class UIEditorError : MonoBehaviour {

	public UILabel error;
	private Color startColor;

	public float timer = 3f;

	public void SetError(string message, float duration = 3f) {
		error.text= message;

		timer = duration;
		
		startColor = error.color;
	}

	public void ReduceTimer() {

		timer -= Time.deltaTime;

		startColor.a = Mathf.Clamp(timer,0,1);

		error.color = startColor;

	}

}
