using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Web requests for callers that are not MonoBehaviours: the coroutines run on an object the
/// handler makes for itself.
/// </summary>
public static class CoroutineHandler
{
	class Runner : MonoBehaviour
	{
	}

	static Runner runner;

	static Runner Get()
	{
		if (runner == null)
		{
			runner = new GameObject("CoroutineHandler").AddComponent<Runner>();
		}
		return runner;
	}

	/// <summary>
	/// Posts the form to the URL and calls back with the reply's text and whether it succeeded.
	/// </summary>
	public static void DataConnection(WWWForm form, string url, Action<string, bool> onComplete)
	{
		Get().StartCoroutine(Post(form, url, onComplete));
	}

	static IEnumerator Post(WWWForm form, string url, Action<string, bool> onComplete)
	{
		WWW www = new WWW(url, form);
		yield return www;
		onComplete(www.text, string.IsNullOrEmpty(www.error));
	}

	/// <summary>
	/// Fetches the adventure's map image m_id.png from the game's server into persistentDataPath.
	/// </summary>
	public static void GrabMapAgain(string adventureId)
	{
		Get().StartCoroutine(Grab(adventureId));
	}

	static IEnumerator Grab(string adventureId)
	{
		string file = string.Format("m_{0}.png", adventureId);
		WWW www = new WWW("http://levels.example/" + file);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, file), www.bytes);
		}
		else
		{
			Debug.LogWarning("Map image not fetched: " + adventureId + " " + www.error);
		}
	}
}
