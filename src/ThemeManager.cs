using UnityEngine;

/// <summary>
/// Holds the active visual theme.
/// </summary>
public class ThemeManager : MonoBehaviour
{
	public static ThemeManager inst;

	public Theme currentTheme;

	void Awake()
	{
		inst = this;
	}
}
