using UnityEngine;

/// <summary>
/// The players' cameras: their follow targets, zoom and shake.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager inst;

	public Transform[] targetTransform = new Transform[1];
	public Transform[] actualCamera = new Transform[1];

	void Awake()
	{
		inst = this;
	}

	public void SetZoom(float zoom)
	{
	}

	public void ShakeCameraDragon()
	{
	}
}
