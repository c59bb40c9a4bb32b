using UnityEngine;

/// <summary>
/// The editor's panel of the selected enemy marker.
/// </summary>
public class UIEnemyControlManager : MonoBehaviour
{
	public static UIEnemyControlManager inst;

	public GameObject root;
	public UILabel nameLabel;
	public UILabel descriptionLabel;

	void Awake()
	{
		inst = this;
	}

	public void Show(bool state)
	{
		root.SetActive(state);
	}

	/// <summary>
	/// Shows the selected enemy marker's enemy.
	/// </summary>
	public void RefreshEnemy()
	{
		EnemyMarker m = EnemyMarker.current;
		Show(m != null);
		if (m != null)
		{
			nameLabel.text = m.enemyName;
			descriptionLabel.text = m.enemyDescription;
		}
	}
}
