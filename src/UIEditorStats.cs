using UnityEngine;

/// <summary>
/// The editor's panel of level statistics: the tiles, the enemies, and the enemies' difficulty
/// cost against the level's points.
/// </summary>
public class UIEditorStats : MonoBehaviour
{
	public static UIEditorStats inst;

	public UILabel tilesLabel;
	public UILabel enemiesLabel;
	public UILabel ratioLabel;

	void Awake()
	{
		inst = this;
	}

	public void UpdateRatio(bool state)
	{
		ratioLabel.text = string.Format("{0}/{1}", EnemyMarker.enemyCost, LevelManager.inst.levelPoints);
	}

	public void UpdateStats()
	{
		tilesLabel.text = MeshBuilder.inst._tiles.Count.ToString();
		enemiesLabel.text = EnemyMarker.numberEnemies.ToString();
		UpdateRatio(false);
	}
}
