/*
 * Shows the dragon controller's damage dealt and time survived each frame, skipping while quitting
 * or with no controller; Awake registers this as the static instance and hides the root until
 * Toggle shows it.
 */
using UnityEngine;

public class UIDragonDisplay : MonoBehaviour
{
	public UILabel damageLabel;
	public UILabel timeLabel;
	public GameObject _root;

	static public UIDragonDisplay inst = null;

	void Awake ()
	{
		inst = this;
		Toggle (false);
	}

	void Start() 
	{
		
	}

	public void Toggle (bool state)
	{
		if (_root != null)
		{
			_root.SetActive (state);
		}
	}
	
	void Update() 
	{
		if (GM.isQuitting || DragonController.inst == null)
		{
			return;
		}

		damageLabel.text = string.Format ("{0}", Mathf.RoundToInt (DragonController.inst.damageDealt));
		timeLabel.text = FormatTime (DragonController.inst.timeSurvived);
	}

	public string FormatTime (float time)
	{
		// Minutes and seconds are each capped at 59, so 4000 seconds shows 59:59 rather than
		// 66:40.
		int minutes = Mathf.Clamp (Mathf.FloorToInt (time / 60), 0, 59);
		int seconds = Mathf.Clamp (Mathf.FloorToInt (time - (minutes * 60)), 0, 59);

		return string.Format ("{0:00}:{1:00}", minutes, seconds);
	}
}
