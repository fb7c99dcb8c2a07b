// Stand-in for UnityEngine (Unity engine): Application, Time, Debug, PlayerPrefs, Screen, SystemInfo, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LowMemoryCallback();
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string sDataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		static string sPersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
		static string sStreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		static string sTemporaryCachePath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "cache");

		/// <summary>Host: where the game's data lives (Unity sets these from the install and the user's profile).</summary>
		public static void SetPaths(string dataPath, string persistentDataPath, string streamingAssetsPath, string temporaryCachePath = null)
		{
			sDataPath = dataPath;
			sPersistentDataPath = persistentDataPath;
			sStreamingAssetsPath = streamingAssetsPath;
			sTemporaryCachePath = temporaryCachePath ?? Path.Combine(persistentDataPath, "cache");
			// Drops the cached prefs so that the next access reads playerprefs.json from the new
			// persistentDataPath. Unity has no such call.
			PlayerPrefs.reset();
		}
		public static string dataPath { get { return sDataPath; } }
		public static string persistentDataPath { get { return sPersistentDataPath; } }
		public static string streamingAssetsPath { get { return sStreamingAssetsPath; } }
		public static string temporaryCachePath { get { return sTemporaryCachePath; } }

		/// <summary>
		/// This property is settable in this stub but read-only in Unity. Setting it to Android or
		/// IPhonePlayer is what makes isMobilePlatform true here.
		/// </summary>
		public static RuntimePlatform platform { get; set; } =
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
			: RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string version { get; set; } = "1.0";
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// This is a fixed default that the host may set, whereas Unity reads the language from the
		/// operating system.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		/// <summary>
		/// Nothing in this stub raises lowMemory, whereas Unity raises it when the device runs
		/// short of memory.
		/// </summary>
		public static event LowMemoryCallback lowMemory;
		public static event LogCallback logMessageReceived;
		internal static void log(string message, string stackTrace, LogType type) { logMessageReceived?.Invoke(message, stackTrace, type); }

		/// <summary>Set by Quit(); the host reads it and ends the program.</summary>
		public static bool quitRequested { get; private set; }
		public static void Quit() { Quit(0); }
		/// <summary>
		/// Unity ends the player here and ignores the call in the editor. This stub only logs,
		/// saves the prefs and sets quitRequested, so frames keep running until the host stops.
		/// </summary>
		public static void Quit(int exitCode)
		{
			Debug.Log("Application.Quit(" + exitCode + ")");
			PlayerPrefs.Save();
			quitRequested = true;
		}
		/// <summary>No browser here: the URL is written to the log.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		internal static void reset()
		{
			quitRequested = false;
			lowMemory = null;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void beginFrame(float unscaled)
		{
			frameCount++;
			deltaTime = unscaled * timeScale;
			unscaledTime += unscaled;
			time += deltaTime;
		}
		internal static void reset()
		{
			time = unscaledTime = deltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	/// <summary>Writes to the console (errors to standard error) and to Application.logMessageReceived.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		static void write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = (type == LogType.Log ? "" : type + ": ") + text + (ReferenceEquals(context, null) ? "" : " [" + context.name + "]");
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Console.Error.WriteLine(line);
			else Console.WriteLine(line);
			Application.log(text, "", type);
		}
		public static void Log(object message) { write(LogType.Log, message, null); }
		public static void LogWarning(object message) { write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, message, context); }
		public static void LogError(object message) { write(LogType.Error, message, null); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context) { write(LogType.Exception, exception, context); }
		/// <summary>Debug lines are drawn in the editor's scene view only: nothing to draw here.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	/// <summary>Kept in memory, saved as json to persistentDataPath/playerprefs.json by Save() (and on Quit).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> sValues;
		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, JsonElement> values
		{
			get
			{
				if (sValues == null)
					sValues = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
				return sValues;
			}
		}
		internal static void reset() { sValues = null; }

		static void set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { set(key, value); }
		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	public struct RefreshRate
	{
		public uint numerator;
		public uint denominator;
		public double value { get { return denominator == 0 ? 0 : (double)numerator / denominator; } }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public RefreshRate refreshRateRatio { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRateRatio.value + "Hz"; }
	}

	/// <summary>A window of a set size: SetResolution changes it, resolutions lists the common desktop sizes.</summary>
	public static class Screen
	{
		static readonly RefreshRate sHz60 = new RefreshRate { numerator = 60, denominator = 1 };
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get { return fullScreenMode != FullScreenMode.Windowed; } set { fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; } }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
		/// <summary>Unknown, as Unity reports it when the display does not tell.</summary>
		public static float dpi { get { return 0f; } }
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		public static Resolution[] resolutions
		{
			get
			{
				return new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080), (2560, 1440) }
					.Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRateRatio = sHz60 }).ToArray();
			}
		}
		public static void SetResolution(int w, int h, bool fullscreen) { SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, sHz60); }
		/// <summary>
		/// The rate is ignored here, and the size and mode change at once, whereas Unity applies
		/// the switch when the current frame finishes.
		/// </summary>
		public static void SetResolution(int w, int h, FullScreenMode mode, RefreshRate rate)
		{
			width = w;
			height = h;
			fullScreenMode = mode;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		/// <summary>No graphics device here.</summary>
		public static string graphicsDeviceVersion { get { return "Null Device"; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
