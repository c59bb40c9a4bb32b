using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game manager: the session's static state (the players, the save, quitting) and the scene
/// instance.
/// </summary>
public class GM : MonoBehaviour
{
	public static GM inst;
	public static bool isQuitting;
	/// <summary>
	/// The profile's prefix of save file names.
	/// </summary>
	public static string identifier = "player";
	public static RPGCharacter theCharacter = new RPGCharacter();
	public static List<RPGCharacter> theCharacters = new List<RPGCharacter>();
	public static DragonSave theDragon = new DragonSave();
	public static SaveGame s = new SaveGame();

	public GameState state;
	public string adventureToLoad = string.Empty;
	public string localNameChange = string.Empty;
	public Color[] keyColors;

	void Awake()
	{
		inst = this;
	}

	void OnApplicationQuit()
	{
		isQuitting = true;
	}
}
