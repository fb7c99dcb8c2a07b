// Stand-in for UnityEngine (Unity engine): cameras, canvases, renderers, colliders, particles, audio sources, IMGUI, gizmos (state only, no output).
using System;
using System.IO;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>Plain orthographic (or, with orthographic off, pinhole) mapping between screen, viewport and world.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask { get; set; } = -1;
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * screenW, rect.y * screenH, rect.width * screenW, rect.height * screenH); }
			set { rect = new Rect(value.x / screenW, value.y / screenH, value.width / screenW, value.height / screenH); }
		}
		float screenW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float screenH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		float? pAspect;
		/// <summary>The screen's proportion unless set.</summary>
		public float aspect
		{
			get { return pAspect ?? (pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight); }
			set { pAspect = value; }
		}

		/// <summary>The enabled camera tagged MainCamera; a scene always has one, so it is made on demand.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = FindObjectsOfType<Camera>();
				Camera found = Array.Find(all, c => c.gameObject.CompareTag("MainCamera"));
				if (found != null) return found;
				var go = new GameObject("Main Camera") { tag = "MainCamera" };
				go.transform.position = new Vector3(0f, 0f, -10f);
				return go.AddComponent<Camera>();
			}
		}

		/// <summary>Half extents of the view at a distance along the camera's forward axis.</summary>
		Vector2 halfExtents(float distance)
		{
			float h = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector2(h * aspect, h);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = halfExtents(v.z);
			return transform.TransformPoint(new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			Vector2 half = halfExtents(local.z);
			return new Vector3((local.x / half.x + 1f) / 2f, (local.y / half.y + 1f) / 2f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, farClipPlane));
			return new Ray(near, far - near);
		}
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class CanvasRenderer : Component
	{
		float pAlpha = 1f;
		public void SetAlpha(float alpha) { pAlpha = alpha; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; } = new Mesh();
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	/// <summary>Plays for its duration (or forever when looping) against Time.</summary>
	public class ParticleSystem : Component
	{
		bool pLoop = true;
		float pStarted = -1f;

		public struct MainModule
		{
			readonly ParticleSystem pSystem;
			internal MainModule(ParticleSystem system) { pSystem = system; }
			public bool loop { get { return pSystem.pLoop; } set { pSystem.pLoop = value; } }
		}
		public MainModule main { get { return new MainModule(this); } }
		public void Play() { pStarted = Time.time; }
		public void Stop() { pStarted = -1f; }
	}

	/// <summary>No sound comes out: a source plays its clip for the clip's length (forever when looping) against Time.</summary>
	public class AudioSource : Behaviour
	{
		float pStartedAt;
		bool pPlaying, pPaused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying
		{
			get
			{
				if (!pPlaying || pPaused) return false;
				if (loop) return true;
				pPlaying = clip != null && Time.unscaledTime - pStartedAt < clip.length;
				return pPlaying;
			}
		}

		public void Play() { pStartedAt = Time.unscaledTime; pPlaying = true; pPaused = false; }
		public void Stop() { pPlaying = false; pPaused = false; }

		/// <summary>As Unity does: a temporary object with a source that plays the clip and is destroyed after it.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip != null ? clip.length : 0f);
		}
	}

	/// <summary>Nothing is rendered: a capture writes a blank (transparent) PNG of the screen's size, scaled by superSize.</summary>
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int s = Math.Max(1, superSize);
			string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(filename, blankPng(Screen.width * s, Screen.height * s));
		}

		static byte[] blankPng(int w, int h)
		{
			var raw = new byte[(w * 4 + 1) * h];
			var z = new MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var ihdr = new byte[13];
			writeInt(ihdr, 0, w);
			writeInt(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			chunk(png, "IHDR", ihdr);
			chunk(png, "IDAT", z.ToArray());
			chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void writeInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			writeInt(head, 0, data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head);
			s.Write(data);
			var crc = new byte[4];
			writeInt(crc, 0, (int)crc32(crc32(0xFFFFFFFFu, head, 4), data, 0) ^ -1);
			s.Write(crc);
		}
		static uint crc32(uint c, byte[] data, int from)
		{
			for (int i = from; i < data.Length; i++)
			{
				c ^= data[i];
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			}
			return c;
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
	}

	/// <summary>Immediate-mode GUI: OnGUI is not called by this stand-in's loop and nothing is drawn.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	/// <summary>Gizmos are drawn in the editor's scene view only: the colour is kept, draws have no output.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
