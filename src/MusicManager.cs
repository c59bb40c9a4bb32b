using UnityEngine;

/// <summary>
/// Music playback.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public static MusicManager inst;

	void Awake()
	{
		inst = this;
	}

	public void SwitchIntensity(int level)
	{
	}
}
