// Stand-in for the NGUI interface library: widgets keep what is set on them (text, colour, size,
// depth, sprite name), a label's size follows its text, UITable lays its children out in a
// column, TweenAlpha fades over time, NGUITools.AddChild instantiates a prefab under a parent.
// Nothing is drawn. Not NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public float alpha { get { return color.a; } set { color.a = value; } }

	public virtual void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public int fontSize = 20;
	string _text = "";

	/// <summary>Setting the text sizes the label to it, as a label that resizes freely: glyphs
	/// half the font size wide, lines the font size tall.</summary>
	public string text
	{
		get { return _text; }
		set
		{
			_text = value;
			string[] lines = (value ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			width = longest * fontSize / 2;
			height = lines.Length * fontSize;
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public GameObject cachedGameObject { get { return gameObject; } }
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	protected float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		float f = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		OnUpdate(f);
		if (f >= 1f) enabled = false;
	}

	protected virtual void OnUpdate(float factor) { }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			UIPanel p = GetComponent<UIPanel>();
			return w != null ? w.alpha : p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			UIPanel p = GetComponent<UIPanel>();
			if (w != null) w.alpha = value;
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) { value = Mathf.Lerp(from, to, factor); }

	/// <summary>Fades the widget or panel on the object from its alpha now to the given one.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		t.from = t.value;
		t.to = alpha;
		t.duration = duration;
		t.elapsed = 0f;
		t.enabled = true;
		if (duration <= 0f) t.OnUpdate(1f);
		return t;
	}
}

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	/// <summary>Lays the children out top down in a column, each as tall as its widget.</summary>
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform child in transform)
		{
			if (hideInactive && !child.gameObject.activeSelf) continue;
			UIWidget w = child.GetComponentInChildren<UIWidget>();
			child.localPosition = new Vector3(padding.x, -y - padding.y, 0f);
			y += (w == null ? 0f : w.height) + padding.y * 2f;
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public void ResetPosition() { transform.localPosition = Vector3.zero; }
}

/// <summary>A call of a method by name on a target script, kept as data so that it survives
/// Instantiate with its target remapped.</summary>
[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		object r;
		if (target != null) EngineLoop.TryCall(target, methodName, null, false, out r);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	/// <summary>Instantiates the prefab under the parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}
}
