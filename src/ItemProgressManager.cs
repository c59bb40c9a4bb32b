using UnityEngine;

/// <summary>
/// The colours of item rarities.
/// </summary>
public class ItemProgressManager : MonoBehaviour
{
	public static ItemProgressManager inst;

	void Awake()
	{
		inst = this;
	}

	public Color GetRarityColor(int rarity)
	{
		return Color.white;
	}

	public Color GetDisabledRarityColor(int rarity)
	{
		return Color.white;
	}
}
