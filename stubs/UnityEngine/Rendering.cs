// Stand-in for Unity's rendering and animation components: they hold their data and nothing is
// drawn (Mesh, MeshFilter, Renderer, Material, Texture2D, Light, ParticleSystem, Animator,
// Animation, Gizmos, Screen); only particles act: they meet colliders. Not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Color32[] colors32 = new Color32[0];
		public Vector4[] tangents = new Vector4[0];
		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			get { return _vertices; }
			set
			{
				_vertices = value ?? new Vector3[0];
				Bounds b = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in _vertices) b.Encapsulate(v);
				bounds = b;
			}
		}

		public int vertexCount { get { return _vertices.Length; } }

		public void Clear()
		{
			vertices = null;
			triangles = new int[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			colors32 = new Color32[0];
			tangents = new Vector4[0];
		}

		/// <summary>
		/// Both do nothing here; in Unity, MarkDynamic marks the mesh as one that will change often
		/// and Optimize reorders its data for rendering.
		/// </summary>
		public void MarkDynamic() { }
		public void Optimize() { }

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.vertices = (Vector3[])_vertices.Clone();
			m.triangles = (int[])triangles.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.normals = (Vector3[])normals.Clone();
			m.colors32 = (Color32[])colors32.Clone();
			m.tangents = (Vector4[])tangents.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		bool owned;

		/// <summary>As in Unity: reading gives this filter its own mesh, made or copied on first read.</summary>
		public Mesh mesh
		{
			get
			{
				if (_mesh == null) _mesh = new Mesh();
				else if (!owned) _mesh = (Mesh)_mesh.CloneAsset();
				owned = true;
				return _mesh;
			}
			set { _mesh = value; owned = true; }
		}

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; owned = false; } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the given name, unlike Unity, which gives null when no
		/// shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : (propertyName == "_Color" ? Color.white : Color.clear);
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		/// <summary>
		/// Here _Color and any property set on this material count as present; Unity answers from
		/// the properties the material's shader declares, whatever has been set.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || offsets.ContainsKey(propertyName);
		}

		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[1];
		bool[] instanced = new bool[1];

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); instanced = new bool[shared.Length]; }
		}

		/// <summary>As in Unity: the first read gives this renderer its own copy.</summary>
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; instanced[0] = true; }
		}

		public Material[] materials
		{
			get
			{
				Material[] all = new Material[shared.Length];
				for (int i = 0; i < all.Length; i++) all[i] = Instance(i);
				return all;
			}
			set { sharedMaterials = value; for (int i = 0; i < instanced.Length; i++) instanced[i] = true; }
		}

		Material Instance(int i)
		{
			if (shared.Length <= i || shared[i] == null) return null;
			if (!instanced[i])
			{
				shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
				instanced[i] = true;
			}
			return shared[i];
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh m = f == null ? null : f.sharedMesh;
				if (m == null || m.vertexCount == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds b = new Bounds(transform.TransformPoint(m.vertices[0]), Vector3.zero);
				foreach (Vector3 v in m.vertices) b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		/// <summary>
		/// The format and mipmap arguments are ignored, so pixels are always kept as Color values
		/// with no mip levels; Unity stores them in the given format and builds mip levels when
		/// asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			pixels = new Color[w * h];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here; Unity clamps or repeats
		/// them according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return pixels[y * w + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color;
		}

		public void Apply() { }

		/// <summary>Takes the size from a PNG header; the pixels are left blank.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only data with a PNG signature is accepted, where Unity also decodes JPG; width and
			// height are read big-endian from the IHDR chunk, as the PNG format lays them out.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			pixels = new Color[w * h];
			return true;
		}

		public byte[] EncodeToPNG() { return Png(w, h, pixels); }

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.pixels = (Color[])pixels.Clone();
			return t;
		}

		// An RGBA, 8-bit PNG file of the given pixels (bottom row first, as Unity stores them).
		internal static byte[] Png(int w, int h, Color[] px)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = px == null ? new Color32(0, 0, 0, 0) : (Color32)px[y * w + x];
					raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			for (int i = 0; i < 4; i++)
			{
				ihdr[i] = (byte)(w >> (24 - 8 * i));
				ihdr[4 + i] = (byte)(h >> (24 - 8 * i));
			}
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = Encoding.ASCII.GetBytes(type);
			byte[] len = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
			s.Write(len, 0, 4);
			s.Write(head, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { head, data })
				foreach (byte bt in part)
				{
					crc ^= bt;
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			crc ^= 0xFFFFFFFF;
			s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
	}

	/// <summary>Emits emissionRate particles a second while it plays; each travels from the
	/// transform along its forward direction at startSpeed for startLifetime seconds (simulated in
	/// its local space). A particle that meets a solid collider of a collidesWith layer is gone;
	/// once a frame for each collider met, OnParticleCollision goes to the scripts on this
	/// GameObject (with the collider's GameObject) and to those on the collider's (with this
	/// GameObject).</summary>
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public float startSpeed = 10f;
		public float startLifetime = 1f;
		public LayerMask collidesWith = -1;
		public bool isPlaying { get; private set; }
		readonly List<float> ages = new List<float>();
		float toEmit;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		internal void Step()
		{
			if (!gameObject.activeInHierarchy) return;
			float dt = Time.fixedDeltaTime;
			for (toEmit += isPlaying ? emissionRate * dt : 0f; toEmit >= 1f; toEmit--) ages.Add(0f);
			Vector3 origin = transform.position, forward = transform.forward;
			HashSet<Collider> met = new HashSet<Collider>();
			for (int i = ages.Count - 1; i >= 0; i--)
			{
				RaycastHit hit;
				if (Physics.Cast(origin + forward * (startSpeed * ages[i]), forward, Vector3.zero, out hit, startSpeed * dt, collidesWith, true))
				{
					met.Add(hit.collider);
					ages.RemoveAt(i);
				}
				else if ((ages[i] += dt) >= startLifetime) ages.RemoveAt(i);
			}
			foreach (Collider c in met)
			{
				gameObject.SendMessage("OnParticleCollision", c.gameObject, SendMessageOptions.DontRequireReceiver);
				if (c) c.gameObject.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		/// <summary>Seconds since the state was entered: every clip counts as one second long.</summary>
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
	}

	/// <summary>Keeps parameters and the current state; a state is entered at once (no transitions),
	/// and entering it again restarts it.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int _state;
		float enteredAt;

		int state
		{
			get { return _state; }
			set { _state = value; enteredAt = Time.time; }
		}

		/// <summary>A fixed hash of the name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void Play(int stateNameHash) { state = stateNameHash; }
		/// <summary>
		/// Layer and normalizedTime are ignored and the state always starts from its beginning,
		/// where Unity starts it at the given normalized time on that layer.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) { state = stateNameHash; }
		public void Play(string stateName) { state = StringToHash(stateName); }
		/// <summary>
		/// The transition duration is ignored and the state switches at once, where Unity blends
		/// into it over that time.
		/// </summary>
		public void CrossFade(int stateNameHash, float transitionDuration) { state = stateNameHash; }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) { state = stateNameHash; }
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = _state, normalizedTime = Time.time - enteredAt };
		}

		T Get<T>(int id)
		{
			object v;
			return parameters.TryGetValue(id, out v) && v is T t ? t : default(T);
		}

		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(int id) { parameters.Remove(id); }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Screen
	{
		/// <summary>
		/// Here these can be set and start at fixed values; in Unity both are read-only and report
		/// the current screen or window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
