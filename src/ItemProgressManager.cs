using UnityEngine;

/// <summary>
/// The colours of the item rarities, lowest first, and their dimmed forms.
/// </summary>
public class ItemProgressManager : MonoBehaviour
{
	public static ItemProgressManager inst;

	public Color[] rarityColors = { Color.white, Color.green, Color.blue, new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.6f, 0f) };

	void Awake()
	{
		inst = this;
	}

	public Color GetRarityColor(int rarity)
	{
		return rarityColors[Mathf.Clamp(rarity, 0, rarityColors.Length - 1)];
	}

	/// <summary>
	/// The rarity's colour at half its brightness.
	/// </summary>
	public Color GetDisabledRarityColor(int rarity)
	{
		Color c = GetRarityColor(rarity);
		return new Color(c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, c.a);
	}
}
