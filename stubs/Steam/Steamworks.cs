// Stand-in for the game's Steam wrapper: not ready unless the host says so; its cloud keeps files in
// a local folder. Not Steam.
using System.IO;
using UnityEngine;

public class Steamworks
{
	/// <summary>Set by the host; false by default.</summary>
	public static bool isReady { get; set; }

	public static Steamworks activeInstance { get; } = new Steamworks();

	/// <summary>Where the cloud keeps its files; by default under persistentDataPath.</summary>
	public string cloudFolder;

	string Folder
	{
		get
		{
			string f = cloudFolder ?? Path.Combine(Application.persistentDataPath, "SteamCloud");
			Directory.CreateDirectory(f);
			return f;
		}
	}

	public bool CanSteamCloud() { return isReady; }

	public byte[] LoadSteamCloudData(string fileName)
	{
		string p = Path.Combine(Folder, fileName);
		return File.Exists(p) ? File.ReadAllBytes(p) : null;
	}

	public void SaveSteamCloudData(string fileName, byte[] data) { File.WriteAllBytes(Path.Combine(Folder, fileName), data); }
}
