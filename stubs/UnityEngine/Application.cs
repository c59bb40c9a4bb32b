// Stand-in for Unity's Application, Time, Input, Resources, Debug, WWW and WWWForm: game time
// advances 1/60 s a frame, keys are pressed by the host, assets are registered by the host, logs go
// to standard output, and WWW is a real HTTP request. Not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath;

		/// <summary>A folder the host may set; by default one under the system's temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static bool isPlaying { get { return true; } }

		/// <summary>Writes a blank PNG of the screen size times the factor.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int f = Math.Max(superSize, 1);
			File.WriteAllBytes(filename, Texture2D.Png(Screen.width * f, Screen.height * f, null));
		}
	}

	public static class Time
	{
		internal static int frames;
		internal static double timeExact { get { return frames / 60.0; } }

		public static float deltaTime { get { return 1f / 60f; } }
		public static float fixedDeltaTime { get { return 1f / 60f; } }
		public static float time { get { return (float)timeExact; } }
		public static int frameCount { get { return frames; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		JoystickButton0 = 330, Joystick1Button0 = 350, Joystick2Button0 = 370, Joystick3Button0 = 390, Joystick4Button0 = 410
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		/// <summary>For the host: the key goes down in the next frame.</summary>
		public static void PressKey(KeyCode key) { pressed.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void NextFrame()
		{
			down.Clear();
			down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void Clear()
		{
			pressed.Clear();
			down.Clear();
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>For the host: registers an asset under the path the game loads it by.</summary>
		public static void Add(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object a;
			if (!assets.TryGetValue(path, out a) || a == null) return null;
			if (systemTypeInstance.IsInstanceOfType(a)) return a;
			if (a is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("[Error] " + message); }
		public static void Break() { }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
	}

	/// <summary>A real HTTP request through the proxy that HTTP_PROXY names, read at each request.</summary>
	public sealed class WWW : IDisposable
	{
		readonly Task task;
		string _text = "", _error;
		byte[] _bytes = new byte[0];

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Run(url, form);
		}

		async Task Run(string url, WWWForm form)
		{
			try
			{
				string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
				HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
				if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
				using (HttpClient client = new HttpClient(handler))
				{
					HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
					_bytes = await r.Content.ReadAsByteArrayAsync();
					_text = Encoding.UTF8.GetString(_bytes);
					if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return isDone ? _text : ""; } }
		public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
		public string error { get { return isDone ? _error : null; } }
		public void Dispose() { }
	}
}
