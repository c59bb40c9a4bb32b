using System;

/// <summary>
/// A player's character: its index, name, camera and controller in the scene.
/// </summary>
[Serializable]
public class RPGCharacter
{
	public int index;
	public string name = string.Empty;
	/// <summary>
	/// The player's camera slot, which indexes the per-player interface; -1 is none.
	/// </summary>
	public int cameraID;
	public CharController controller;
	public InputMode inputMode;
}
