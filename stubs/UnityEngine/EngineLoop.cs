// Stand-in for Unity's player loop, for the host program: Tick runs frames (Start, FixedUpdate, the
// physics step, the particles, Update, Invokes and coroutines, LateUpdate, due destroys); the
// scripts' messages are found by reflection as Unity finds them. Also Instantiate's cloning and
// Destroy. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<ParticleSystem> particles = new List<ParticleSystem>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<Pending> destroys = new List<Pending>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal sealed class Pending
		{
			public readonly Object obj;
			public readonly string method;
			public readonly double due;
			public Pending(Object obj, string method, double due) { this.obj = obj; this.method = method; this.due = due; }
			public MonoBehaviour target { get { return obj as MonoBehaviour; } }
		}

		/// <summary>Runs the given number of frames.</summary>
		public static void Tick(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Destroys every object, as unloading a scene does, and sets time back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go, true);
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			bodies.Clear();
			particles.Clear();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			Physics.touching.Clear();
			Array.Clear(Physics.ignored, 0, Physics.ignored.Length);
			Resources.assets.Clear();
			Input.Clear();
			Time.frames = 0;
		}

		/// <summary>Makes a GameObject hierarchy a prefab asset: out of the scene, never sent
		/// messages, active so that its clones are.</summary>
		public static GameObject Prefab(GameObject go)
		{
			MarkAsset(go);
			go.active = true;
			return go;
		}

		static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (Component c in go.components) Unregister(c);
			foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
		}

		static void Frame()
		{
			Time.frames++;
			Input.NextFrame();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.awoken && mb._enabled && !mb.destroyed && mb.go.activeInHierarchy)
				{
					mb.started = true;
					object r;
					if (TryCall(mb, "Start", null, false, out r) && r is IEnumerator e) StartRoutine(mb, e, "Start");
				}
			}
			Broadcast("FixedUpdate");
			Physics.Step();
			foreach (ParticleSystem ps in particles.ToArray()) ps.Step();
			Broadcast("Update");
			foreach (Pending p in invokes.ToArray())
			{
				if (p.due > Time.timeExact + 1e-6) continue;
				invokes.Remove(p);
				object r;
				if (p.target) TryCall(p.target, p.method, null, false, out r);
			}
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && Ready(c)) Step(c);
			routines.RemoveAll(c => c.done);
			Broadcast("LateUpdate");
			foreach (Pending p in destroys.ToArray())
			{
				if (p.due > Time.timeExact + 1e-6) continue;
				destroys.Remove(p);
				DestroyNow(p.obj, true);
			}
		}

		static void Broadcast(string message)
		{
			object r;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb._enabled && !mb.destroyed && mb.go.activeInHierarchy)
					TryCall(mb, message, null, false, out r);
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Collider col) colliders.Add(col);
			else if (c is Rigidbody rb) bodies.Add(rb);
			else if (c is ParticleSystem ps) particles.Add(ps);
		}

		static void Unregister(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Remove(mb);
			else if (c is Collider col) colliders.Remove(col);
			else if (c is Rigidbody rb) bodies.Remove(rb);
			else if (c is ParticleSystem ps) particles.Remove(ps);
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (methods.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !list.Exists(f => f.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			methods[(type, name)] = found = list.ToArray();
			return found;
		}

		/// <summary>Calls a message method by name as Unity does; false when the target has none.</summary>
		internal static bool TryCall(object target, string name, object arg, bool hasArg, out object result)
		{
			MethodInfo[] all = Methods(target.GetType(), name);
			MethodInfo m = Array.Find(all, f => f.GetParameters().Length == (hasArg ? 1 : 0)) ?? (all.Length > 0 ? all[0] : null);
			result = null;
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new object[] { Convert(hasArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null), ps[0].ParameterType) };
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		internal static object Convert(object arg, Type type)
		{
			if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(arg)) return arg;
			if (type.IsEnum) return Enum.ToObject(type, arg);
			return System.Convert.ChangeType(arg, type);
		}

		internal static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Send(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
		{
			if (go.isAsset || !go.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				object r;
				if (c is MonoBehaviour mb && !mb.destroyed && TryCall(mb, method, value, hasArg, out r))
				{
					received = true;
					if (r is IEnumerator e) StartRoutine(mb, e, method);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		static void Call(MonoBehaviour mb, string message)
		{
			object r;
			TryCall(mb, message, null, false, out r);
		}

		// ---- activation ----

		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb._enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
		}

		static void Activated(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Wake(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.go.active) Activated(child.go);
		}

		static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (mb.awoken && mb._enabled) Call(mb, "OnDisable");
				StopRoutines(mb, null);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.go.active) Deactivated(child.go);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.active == value) return;
			if (go.isAsset || go.destroyed)
			{
				go.active = value;
				return;
			}
			if (!value && go.activeInHierarchy) Deactivated(go);
			go.active = value;
			if (value && go.activeInHierarchy) Activated(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
			Call(mb, mb._enabled ? "OnEnable" : "OnDisable");
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			c.waitFrame = Time.frames;
			if (y is IEnumerator e2) y = StartRoutine(c.owner, e2, null);
			else if (y is WaitForSeconds w) c.waitUntil = Time.timeExact + w.seconds;
			c.wait = y;
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is Coroutine child) return child.done;
			if (c.wait is WWW www) return www.isDone;
			if (Time.frames <= c.waitFrame) return false;
			return !(c.wait is WaitForSeconds) || Time.timeExact >= c.waitUntil - 1e-6;
		}

		internal static void StopRoutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine c in routines)
				if (c.owner == (object)owner && (method == null || c.method == method)) c.done = true;
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null) && !obj.destroyed) destroys.Add(new Pending(obj, null, Time.timeExact + t));
		}

		internal static void DestroyNow(Object o, bool messages)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				if (messages && !go.isAsset)
				{
					if (go.activeInHierarchy) Deactivated(go);
					CallOnDestroy(go);
				}
				go.transform.SetParent(null, false);
				MarkDestroyed(go);
			}
			else if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && messages && mb.awoken)
				{
					if (mb._enabled && mb.go.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
				}
				c.go.components.Remove(c);
				Forget(c);
			}
			else o.destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
			foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) Forget(c);
			foreach (Transform child in go.transform.children) MarkDestroyed(child.go);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			Unregister(c);
			if (c is MonoBehaviour mb)
			{
				StopRoutines(mb, null);
				invokes.RemoveAll(p => p.obj == (object)mb);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component oc ? oc.go : original as GameObject;
			if (src == null) return original.CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = position.HasValue ? rotation : src.transform.rotation;
			if (copy.active) Activated(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.go, map).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine) f.SetValue(to, EngineCopy(f.GetValue(from), map));
					else if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0));
				}
			if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
		}

		static Object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object c;
			return map.TryGetValue(o, out c) ? c : o;
		}

		// Engine components keep all their state; collections are copied.
		static object EngineCopy(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return Remap(o, map);
			if (v is Array a)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(EngineCopy(a.GetValue(i), map), i);
				return c;
			}
			if (v is IDictionary d)
			{
				IDictionary c = (IDictionary)Activator.CreateInstance(v.GetType());
				foreach (DictionaryEntry e in d) c[e.Key] = EngineCopy(e.Value, map);
				return c;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) c.Add(EngineCopy(x, map));
				return c;
			}
			return v;
		}

		// Unity's serialization rules for the game's own scripts.
		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
				&& SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type)) return v == null ? null : Remap((Object)v, map);
			if (type == typeof(string)) return v ?? "";
			if (type.IsValueType) return v;
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array a = (Array)v;
				Array c = Array.CreateInstance(et, a == null ? 0 : a.Length);
				for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
				return c;
			}
			if (type.IsGenericType)
			{
				Type et = type.GetGenericArguments()[0];
				IList c = (IList)Activator.CreateInstance(type);
				if (v != null) foreach (object x in (IList)v) c.Add(Copy(x, et, map, depth + 1));
				return c;
			}
			if (depth > 7) return null;
			object n = Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(n, Copy(v == null ? f.GetValue(n) : f.GetValue(v), f.FieldType, map, depth + 1));
			return n;
		}
	}
}
