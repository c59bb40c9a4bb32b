/*
 * Countdown badge for an effect, with the time shown rounded to whole seconds. The first call
 * after TurnOff colours the background and outline from the type index and shows the root at the
 * full outline height of 42. Later calls shrink the outline to 42 times the percentage, so 0.5
 * gives 21.
 */
using UnityEngine;

public class UICharacterDamageEffect : MonoBehaviour {

	public GameObject root;

	public UISprite background;
	public UISprite outline;

	public UILabel timer;

	public Color[] colorsBack;
	public Color[] colorsOutline;

	private bool isSet = false;

	public void UpdateEffect(int type, float time, float percentage) {

		timer.text = string.Format ("{0:0}",time);

		if(!isSet) {
			isSet = true;

			background.color = colorsBack[type];

			outline.color = colorsOutline[type];

			outline.height = 42;
		
			NGUITools.SetActive(root,true);

		} else {

			// A zero or negative percentage keeps the last height.
			if(percentage > 0) {

				outline.height = Mathf.RoundToInt(42*percentage);
			}

		}


	}

	public void TurnOff() {

		NGUITools.SetActive(root,false);

		isSet = false;
	}
}
