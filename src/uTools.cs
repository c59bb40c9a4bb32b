using UnityEngine;

/// <summary>
/// Logging helpers; a colour is written as a rich-text tag around the message.
/// </summary>
public static class uTools
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Log(string message, Color color)
	{
		Debug.Log(Tag(message, color));
	}

	public static void LogWarning(string message, Color color)
	{
		Debug.LogWarning(Tag(message, color));
	}

	static string Tag(string message, Color color)
	{
		Color32 c = color;
		return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", c.r, c.g, c.b, message);
	}
}
