using UnityEngine;

/// <summary>
/// The input controller: the master player and the first key code of each joystick slot (Unity
/// numbers joystick buttons 20 apart, slot 0 being any joystick).
/// </summary>
public class IC : MonoBehaviour
{
	public static IC inst;

	public int masterID;
	public int[] joystickKeyCodeStart = { 330, 350, 370, 390, 410 };

	void Awake()
	{
		inst = this;
	}
}
