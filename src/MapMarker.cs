using UnityEngine;

/// <summary>
/// A clickable tile of the world map, showing one MapEntry: its picture, and for an adventure its
/// name, creator, difficulty, the player's rating and whether it is completed, reported, made by a
/// player or new.
/// </summary>
public class MapMarker : MonoBehaviour
{
	public MapEntry entry;
	public bool adventureComplete;
	public Renderer picture;
	public UILabel nameLabel;
	public UILabel creatorLabel;
	public GameObject completeIcon;
	public GameObject newIcon;
	public GameObject hover;
	public int difficulty;
	public int rating;
	public bool reported;
	public bool userMade;

	public void PopulateImage(Texture2D image)
	{
		picture.material.mainTexture = image;
	}

	public void populateData(string adventureName, string creator, bool complete, int difficulty, int rating, bool reported, bool userMade, bool isNew)
	{
		nameLabel.text = adventureName;
		creatorLabel.text = creator;
		adventureComplete = complete;
		completeIcon.SetActive(complete);
		newIcon.SetActive(isNew);
		this.difficulty = difficulty;
		this.rating = rating;
		this.reported = reported;
		this.userMade = userMade;
	}

	/// <summary>
	/// A blocked tile's adventure was reported.
	/// </summary>
	public void SetBlocked(bool state)
	{
		entry.blocked = state;
	}

	public void OnHover(bool state)
	{
		hover.SetActive(state);
	}
}
