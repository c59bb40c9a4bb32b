using UnityEngine;

/// <summary>
/// Music playback: the intensity of the music playing (2 for the dragon fight).
/// </summary>
public class MusicManager : MonoBehaviour
{
	public static MusicManager inst;

	public int intensity;

	void Awake()
	{
		inst = this;
	}

	public void SwitchIntensity(int level)
	{
		intensity = level;
	}
}
