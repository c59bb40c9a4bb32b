using UnityEngine;

/// <summary>
/// The network manager. Offline: never online, never in a level transition; spawns go through
/// Photon.
/// </summary>
public class NM : MonoBehaviour
{
	public static NM inst;

	public bool isOnline;
	public bool isOnlineGame;
	public bool inTransition;

	void Awake()
	{
		inst = this;
	}

	public void Instantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		PhotonNetwork.Instantiate(prefabName, position, rotation, 0, data);
	}
}
