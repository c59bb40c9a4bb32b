using UnityEngine;

/// <summary>
/// The world map's information panel.
/// </summary>
public class UIMapInfo : MonoBehaviour
{
}
