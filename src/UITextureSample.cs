using UnityEngine;

/// <summary>
/// One material swatch of a toolbar's palette.
/// </summary>
public class UITextureSample : MonoBehaviour
{
	public UIControllerKeys keys;

	public void SetVisualState(bool state)
	{
	}

	public void SetSample(Material material, int materialId, int blockId, bool isCurrent, string description)
	{
	}

	public void SetColorTint(MeshPriotiry priority)
	{
	}
}
