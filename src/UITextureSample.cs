/*
 * Holds one palette swatch's material, ids, description and tint, and a click on it makes its
 * material id the editor's paint choice.
 */
using UnityEngine;

/// <summary>
/// One material swatch of a toolbar's palette.
/// </summary>
public class UITextureSample : MonoBehaviour
{
	public UIControllerKeys keys;
	public Material material;
	public int materialId;
	public int blockId;
	public bool isCurrent;
	public string description = string.Empty;
	public MeshPriotiry tint = MeshPriotiry.None;

	public void SetVisualState(bool state)
	{
		gameObject.SetActive(state);
	}

	public void SetSample(Material material, int materialId, int blockId, bool isCurrent, string description)
	{
		this.material = material;
		this.materialId = materialId;
		this.blockId = blockId;
		this.isCurrent = isCurrent;
		this.description = description;
	}

	public void SetColorTint(MeshPriotiry priority)
	{
		tint = priority;
	}

	/// <summary>
	/// Sets both the current and the last mesh id to this swatch's material id, then moves the
	/// gamepad selection to this swatch's control, using the container that control found among its
	/// parents in Awake.
	/// </summary>
	void OnClick()
	{
		LevelManager.inst.currentMeshID = materialId;
		LevelManager.inst.lastMeshID = materialId;
		keys.container.SetCurrentControl(keys);
	}
}
