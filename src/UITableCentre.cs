using System.Collections;
using UnityEngine;

/// <summary>
/// A table that lays its active children out top down in a column centred on it, each as tall as
/// its widget, once the delay has passed (at least a frame, so children destroyed before then are
/// gone).
/// </summary>
public class UITableCentre : MonoBehaviour
{
	public float padding;

	public void Reposition(float delay)
	{
		StartCoroutine(RepositionAfter(delay));
	}

	IEnumerator RepositionAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		float total = 0f;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				total += Height(child) + padding;
			}
		}
		float y = total * 0.5f;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				float h = Height(child) + padding;
				child.localPosition = new Vector3(0f, y - h * 0.5f, 0f);
				y -= h;
			}
		}
	}

	static float Height(Transform t)
	{
		UIWidget w = t.GetComponentInChildren<UIWidget>();
		return w == null ? 0f : w.height;
	}
}
