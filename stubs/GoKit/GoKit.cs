// Stand-in for the GoKit tweening library: Go.to tweens the configured properties of its target
// over the duration, after the delay, with the ease, driven by the engine loop; the extension
// tweens shake, localEularAnglesTo and colorTo; completion handlers run at the end. Not GoKit.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Go.to queues a tween of a target, and a hidden Go object, created on first use, advances every
/// queued tween by each frame's delta time. Once a tween's delay has passed, each configured
/// property reads its start value and then sets the value eased between start and end. A finished
/// tween is removed before its completion handler runs, while a tween whose Unity target was
/// destroyed is dropped without running it. This stub has five ease types, where GoKit has many
/// more.
/// </summary>
public enum GoEaseType { Linear, QuadIn, QuadOut, QuadInOut, BackInOut }

public enum GoShakeType { Position, Scale, Eulers }

public class AbstractGoTween
{
	internal Action<AbstractGoTween> onComplete;

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}
}

public class GoTween : AbstractGoTween
{
	internal object target;
	internal float duration, elapsed;
	internal GoTweenConfig config;
	bool started;

	// Advances by dt; true once finished.
	internal bool Advance(float dt)
	{
		elapsed += dt;
		if (elapsed < config.delay) return false;
		if (!started)
		{
			started = true;
			foreach (GoTweenConfig.Property p in config.properties) p.start(target);
		}
		float t = duration > 0f ? Mathf.Clamp01((elapsed - config.delay) / duration) : 1f;
		float e = Ease(config.ease, t);
		foreach (GoTweenConfig.Property p in config.properties) p.apply(target, e, t);
		return t >= 1f;
	}

	static float Ease(GoEaseType type, float t)
	{
		switch (type)
		{
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return -t * (t - 2f);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case GoEaseType.BackInOut:
				const float s = 1.70158f * 1.525f;
				float u = t * 2f;
				if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
				u -= 2f;
				return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
			default: return t;
		}
	}
}

public class GoTweenConfig
{
	internal sealed class Property
	{
		public Action<object> start;
		public Action<object, float, float> apply;
	}

	internal readonly List<Property> properties = new List<Property>();
	internal float delay;
	internal GoEaseType ease = GoEaseType.Linear;

	GoTweenConfig Vector(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 endValue, bool isRelative)
	{
		Vector3 from = Vector3.zero, to = endValue;
		properties.Add(new Property
		{
			start = o => { from = get((Transform)o); if (isRelative) to = from + endValue; },
			apply = (o, e, t) => set((Transform)o, from + (to - from) * e)
		});
		return this;
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Vector(t => t.localPosition, (t, v) => t.localPosition = v, endValue, isRelative);
	}

	/// <summary>Tweens the local Euler angles.</summary>
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		return Vector(t => t.localEulerAngles, (t, v) => t.localEulerAngles = v, endValue, isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Vector(t => t.localScale, (t, v) => t.localScale = v, endValue, isRelative);
	}

	public GoTweenConfig materialColor(Color endValue, string colorName = "_Color")
	{
		Color from = Color.white;
		properties.Add(new Property
		{
			start = o => from = ((Material)o).GetColor(colorName),
			apply = (o, e, t) => ((Material)o).SetColor(colorName, Color.Lerp(from, endValue, e))
		});
		return this;
	}

	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod, bool useLocalProperties)
	{
		Vector3 origin = Vector3.zero;
		Func<Transform, Vector3> get = t => shakeType == GoShakeType.Scale ? t.localScale : shakeType == GoShakeType.Eulers ? t.localEulerAngles
			: useLocalProperties ? t.localPosition : t.position;
		Action<Transform, Vector3> set = (t, v) =>
		{
			if (shakeType == GoShakeType.Scale) t.localScale = v;
			else if (shakeType == GoShakeType.Eulers) t.localEulerAngles = v;
			else if (useLocalProperties) t.localPosition = v;
			else t.position = v;
		};
		int frame = 0;
		properties.Add(new Property
		{
			start = o => origin = get((Transform)o),
			apply = (o, e, t) =>
			{
				if (t >= 1f) set((Transform)o, origin);
				else if (frame++ % Math.Max(frameMod, 1) == 0)
				{
					Vector3 r = UnityEngine.Random.insideUnitSphere;
					set((Transform)o, origin + Vector3.Scale(r, shakeMagnitude) * (1f - t));
				}
			}
		});
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		ease = easeType;
		return this;
	}
}

/// <summary>The tween runner: a hidden object whose Update advances every tween.</summary>
public class Go : MonoBehaviour
{
	static Go instance;
	static readonly List<GoTween> tweens = new List<GoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (instance == null)
		{
			tweens.Clear();
			instance = new GameObject("GoKit").AddComponent<Go>();
		}
		GoTween tween = new GoTween { target = target, duration = duration, config = config };
		tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target) { tweens.RemoveAll(t => t.target == target); }

	void Update()
	{
		foreach (GoTween t in tweens.ToArray())
		{
			if (!tweens.Contains(t)) continue;
			if (t.target is UnityEngine.Object o && o == null)
			{
				tweens.Remove(t);
				continue;
			}
			if (!t.Advance(Time.deltaTime)) continue;
			tweens.Remove(t);
			if (t.onComplete != null) t.onComplete(t);
		}
	}
}

public static class GoKitTweenExtensions
{
	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
	{
		return Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, shakeType, frameMod, useLocalProperties));
	}

	public static GoTween localEularAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localRotation(endValue, isRelative));
	}

	public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color")
	{
		return Go.to(self, duration, new GoTweenConfig().materialColor(endValue, colorName));
	}
}
