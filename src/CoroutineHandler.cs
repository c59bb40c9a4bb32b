using System;
using UnityEngine;

/// <summary>
/// Web requests for callers that are not MonoBehaviours.
/// </summary>
public static class CoroutineHandler
{
	public static void DataConnection(WWWForm form, string url, Action<string, bool> onComplete)
	{
	}

	public static void GrabMapAgain(string adventureId)
	{
	}
}
