using UnityEngine;

/// <summary>
/// A clickable tile of the world map, showing one MapEntry.
/// </summary>
public class MapMarker : MonoBehaviour
{
	public MapEntry entry;
	public bool adventureComplete;

	public void PopulateImage(Texture2D image)
	{
	}

	public void populateData(string adventureName, string creator, bool complete, int difficulty, int rating, bool reported, bool userMade, bool isNew)
	{
	}

	public void SetBlocked(bool state)
	{
	}

	public void OnHover(bool state)
	{
	}
}
