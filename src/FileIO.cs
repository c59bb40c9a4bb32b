/*
 * Checks for, reads and writes whole byte files at paths relative to Unity's persistent data
 * folder; SaveData replaces any file already at that path.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Files under Application.persistentDataPath.
/// </summary>
public static class FileIO
{
	public static bool DataExists(string path)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, path));
	}

	public static byte[] LoadDataBytes(string path)
	{
		return File.ReadAllBytes(Path.Combine(Application.persistentDataPath, path));
	}

	public static void SaveData(string path, byte[] data)
	{
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, path), data);
	}
}
