using UnityEngine;

/// <summary>
/// The players' cameras: each camera sits on a rig that follows its target, pulled back along the
/// camera's offset by the zoom; the camera itself can shake on its rig.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager inst;

	public Transform[] targetTransform = new Transform[1];
	public Transform[] actualCamera = new Transform[1];
	/// <summary>
	/// 0 is the default distance; a negative zoom pulls the camera back by that much.
	/// </summary>
	public float zoom;

	void Awake()
	{
		inst = this;
	}

	void LateUpdate()
	{
		for (int i = 0; i < actualCamera.Length; i++)
		{
			if (actualCamera[i] != null && actualCamera[i].parent != null && i < targetTransform.Length && targetTransform[i] != null)
			{
				actualCamera[i].parent.position = targetTransform[i].position - actualCamera[i].localPosition.normalized * zoom;
			}
		}
	}

	public void SetZoom(float zoom)
	{
		this.zoom = zoom;
	}

	public void ShakeCameraDragon()
	{
		actualCamera[0].shake(0.5f, new Vector3(0.2f, 0.4f, 0f), GoShakeType.Position, 1, true);
	}
}
