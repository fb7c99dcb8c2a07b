// Stand-in for UnityEngine (Unity engine): assets (Resources, textures, sprites, materials, meshes, fonts, audio clips, WWW file reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, PVRTC_RGB4 = 31, PVRTC_RGBA4 = 33, ETC2_RGBA8 = 47 }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	/// <summary>The game's art and prefabs are not part of this program: loads give blank placeholders.</summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> sCache = new Dictionary<(string, Type), Object>();

		internal static GameObject newTemplate(string name)
		{
			return new GameObject(name, (SceneManagement.SceneData)null) { pActiveSelf = false, pTemplate = true, pAutoAdd = true };
		}
		internal static void clearCache() { sCache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// A path with no asset still gives a blank placeholder named after the path's last part,
		/// cached per path and type, unlike Unity, whose Resources.Load returns null when nothing
		/// is found there.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (sCache.TryGetValue((path, systemTypeInstance), out Object cached) && cached != null) return cached;
			string name = Path.GetFileName(path);
			Object asset;
			if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject template = newTemplate(name);
				if (EngineLoop.prefabs.TryGetValue(name, out Type[] roots)) foreach (Type t in roots) template.attach(t);
				if (roots != null && roots.Length == 0) template.pAutoAdd = false; // a prefab that carries no script (an effect)
				EngineLoop.prefabWired?.Invoke(template);
				asset = systemTypeInstance == typeof(GameObject) ? template : template.GetComponent(systemTypeInstance);
			}
			else
			{
				asset = systemTypeInstance == typeof(ScriptableObject) || systemTypeInstance.IsSubclassOf(typeof(ScriptableObject))
					? ScriptableObject.CreateInstance(systemTypeInstance)
					: systemTypeInstance == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(systemTypeInstance, true);
				asset.name = name;
				if (asset is AudioClip clip) clip.length = 1f; // a blank placeholder clip: one second of silence
			}
			return sCache[(path, systemTypeInstance)] = asset;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The load finishes inside this call, so the request is already done when returned;
			// Unity's LoadAsync may take several frames to complete.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.complete();
			return request;
		}
		/// <summary>Drops the cached blank assets (prefab templates stay, clones keep their own copies).</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			foreach (var key in sCache.Where(p => !(p.Value is GameObject) && !(p.Value is Component)).Select(p => p.Key).ToList()) sCache.Remove(key);
			var op = new AsyncOperation();
			op.complete();
			return op;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			// Only Awake is invoked here; Unity also calls OnEnable on a new ScriptableObject, so
			// OnEnable code never runs for these.
			MethodAwake(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		static void MethodAwake(ScriptableObject so)
		{
			var m = so.GetType().GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			m?.Invoke(so, null);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>Keeps the size and the encoded/raw bytes; LoadImage reads the size from a PNG or JPEG header.</summary>
	public class Texture2D : Texture
	{
		byte[] pData = new byte[0];
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			// Only the width and height are read from the PNG or JPEG header; the pixels are not
			// decoded, unlike Unity, so the texture still samples as clear afterwards.
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = bigEndian(data, 16, 4);
				height = bigEndian(data, 20, 4);
			}
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF && !(data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3))
					i += 2 + bigEndian(data, i + 2, 2);
				if (i + 9 >= data.Length || data[i] != 0xFF) return false;
				height = bigEndian(data, i + 5, 2);
				width = bigEndian(data, i + 7, 2);
			}
			else return false;
			pData = data;
			format = TextureFormat.RGBA32;
			return true;
		}
		static int bigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
		/// <summary>
		/// The bytes are kept as given with no size check; Unity throws when there are too few for
		/// the texture's format and size.
		/// </summary>
		public void LoadRawTextureData(byte[] data) { pData = data; }
		/// <summary>Nothing is uploaded to a GPU here: the pixels stay as they are.</summary>
		public void Apply() { Apply(true, false); }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }
		public bool isReadable { get; private set; } = true;

		Color[] pPixels;
		public void SetPixels(Color[] colors) { pPixels = colors; }
		public bool Reinitialize(int w, int h) { width = w; height = h; pPixels = null; return true; }
		/// <summary>Bilinear sample at normalized (u, v); an image that was never given pixels reads as clear.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (pPixels == null || pPixels.Length < width * height || width == 0 || height == 0) return Color.clear;
			// Coordinates are clamped to the edge pixels whatever wrapMode is set, unlike Unity,
			// which samples by the texture's wrap mode.
			float x = Mathf.Clamp(u * width - 0.5f, 0f, width - 1), y = Mathf.Clamp(v * height - 0.5f, 0f, height - 1);
			int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
			Color top = Color.Lerp(pPixels[y0 * width + x0], pPixels[y0 * width + x1], x - x0);
			Color bottom = Color.Lerp(pPixels[y1 * width + x0], pPixels[y1 * width + x1], x - x0);
			return Color.Lerp(top, bottom, y - y0);
		}
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name ?? "" };
		}
	}

	/// <summary>Keeps its properties and keywords (nothing is rendered).</summary>
	public class Material : Object
	{
		readonly HashSet<string> pKeywords = new HashSet<string>();
		readonly Dictionary<string, object> pProperties = new Dictionary<string, object>();
		/// <summary>
		/// Unity builds a material from a shader or another material through public constructors;
		/// this stub offers none outside its assembly.
		/// </summary>
		internal Material() { }

		T get<T>(string property, T fallback) { return pProperties.TryGetValue(property, out object v) && v is T t ? t : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color value) { pProperties[name] = value; }
		public Color GetColor(string name) { return get(name, Color.white); }
		public void SetFloat(string name, float value) { pProperties[name] = value; }
		public float GetFloat(string name) { return get(name, 0f); }
		public void SetInt(string name, int value) { pProperties[name] = (float)value; }
		public int GetInt(string name) { return (int)get(name, 0f); }
		public void SetTexture(string name, Texture value) { pProperties[name] = value; }
		public Texture GetTexture(string name) { return get<Texture>(name, null); }
		public void EnableKeyword(string keyword) { pKeywords.Add(keyword); }
		public bool IsKeywordEnabled(string keyword) { return pKeywords.Contains(keyword); }
	}

	public class Mesh : Object
	{
		Vector3[] pVertices = new Vector3[0];
		public Vector3[] vertices { get { return pVertices; } set { pVertices = value ?? new Vector3[0]; RecalculateBounds(); } }
		public Vector3[] normals { get; private set; } = new Vector3[0];
		int[] pTriangles = new int[0];
		/// <summary>As in Unity, assigning the triangles recalculates the bounding volume.</summary>
		public int[] triangles { get { return pTriangles; } set { pTriangles = value ?? new int[0]; RecalculateBounds(); } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Bounds bounds { get; set; }

		public void Clear() { pVertices = new Vector3[0]; pTriangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; bounds = new Bounds(); }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>Each vertex's normal is the normalized sum of the normals of the triangles using it.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				for (int k = 0; k < 3; k++) n[triangles[i + k]] += face;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
	}

	public class Font : Object
	{
	}

	/// <summary>Holds what a clip would know: its name, length and load state (no samples are decoded).</summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;

		/// <summary>Length read from a WAV or Ogg Vorbis file's headers; Failed when the bytes are neither.</summary>
		internal static AudioClip fromBytes(string name, byte[] data)
		{
			var clip = new AudioClip { name = name };
			string head = data.Length >= 4 ? Encoding.ASCII.GetString(data, 0, 4) : "";
			if (head == "RIFF" && data.Length >= 44)
			{
				clip.frequency = BitConverter.ToInt32(data, 24);
				int byteRate = BitConverter.ToInt32(data, 28);
				clip.length = byteRate > 0 ? (data.Length - 44) / (float)byteRate : 0f;
			}
			else if (head == "OggS")
			{
				int ident = IndexOf(data, Encoding.ASCII.GetBytes("\u0001vorbis"), 0);
				int last = LastIndexOf(data, Encoding.ASCII.GetBytes("OggS"));
				if (ident >= 0 && ident + 16 <= data.Length)
				{
					clip.frequency = BitConverter.ToInt32(data, ident + 12);
					long granule = BitConverter.ToInt64(data, last + 6);
					clip.length = clip.frequency > 0 ? granule / (float)clip.frequency : 0f;
				}
			}
			else clip.loadState = AudioDataLoadState.Failed;
			return clip;
		}
		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i + pattern.Length <= data.Length; i++)
				if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern)) return i;
			return -1;
		}
		static int LastIndexOf(byte[] data, byte[] pattern)
		{
			for (int i = data.Length - pattern.Length - 14; i >= 0; i--)
				if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern)) return i;
			return 0;
		}
	}

	/// <summary>Reads file:// URLs at once (no network here: other URLs fail with an error).</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] pBytes = new byte[0];
		public string url { get; }
		public string error { get; }

		public WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "Cannot connect to destination host"; return; }
			string path = Uri.UnescapeDataString(url.Substring(7));
			if (File.Exists(path)) pBytes = File.ReadAllBytes(path);
			else error = "Cannot find file " + path;
		}
		public override bool keepWaiting { get { return false; } }
		/// <summary>
		/// threeD is ignored and no samples are decoded, unlike Unity, whose clip holds playable
		/// audio data.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD) { return AudioClip.fromBytes(Path.GetFileNameWithoutExtension(url), pBytes); }
		/// <summary>The file was read at once: nothing stays open.</summary>
		public void Dispose() { }
	}
}
