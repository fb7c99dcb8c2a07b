// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes by name, loaded from the host's scene table (see EngineLoop).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>A loaded (or once loaded) scene: its objects are the GameObjects whose sceneData is this.</summary>
	internal sealed class SceneData
	{
		static int sNextHandle = 1;
		internal readonly int handle = sNextHandle++;
		internal readonly string name;
		internal bool loaded;
		/// <summary>Editor-style wiring: the component of each game type placed in this scene, and prefab templates.</summary>
		internal readonly Dictionary<Type, Component> placeholders = new Dictionary<Type, Component>();
		internal readonly Dictionary<Type, GameObject> templates = new Dictionary<Type, GameObject>();
		internal SceneData(string name) { this.name = name; }
		internal Scene scene { get { return new Scene(this); } }
	}

	public struct Scene
	{
		readonly SceneData pData;
		internal Scene(SceneData data) { pData = data; }

		public string name { get { return pData?.name; } }
		public bool isLoaded { get { return pData != null && pData.loaded; } }

		public static bool operator ==(Scene a, Scene b) { return a.pData == b.pData; }
		public static bool operator !=(Scene a, Scene b) { return a.pData != b.pData; }
		public override bool Equals(object other) { return other is Scene s && s == this; }
		public override int GetHashCode() { return pData?.handle ?? 0; }
	}

	public static class SceneManager
	{
		internal static readonly List<SceneData> loaded = new List<SceneData>();
		internal static SceneData activeSceneData;
		internal static SceneData ddolScene = new SceneData("DontDestroyOnLoad") { loaded = true };

		static SceneManager() { reset(EngineLoop.firstSceneName); }

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneAt(int index) { return loaded[index].scene; }
		public static Scene GetActiveScene() { return activeSceneData?.scene ?? default(Scene); }
		/// <summary>
		/// Only a loaded scene whose name matches exactly is found here, whereas Unity also accepts
		/// the last part of a Build Settings path or the full path without the .unity extension.
		/// </summary>
		public static Scene GetSceneByName(string name)
		{
			return loaded.FirstOrDefault(s => s.name == name)?.scene ?? default(Scene);
		}
		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = loaded.FirstOrDefault(s => s.scene == scene);
			if (d == null) return false;
			setActive(d);
			return true;
		}
		static void setActive(SceneData d)
		{
			if (d == activeSceneData) return;
			Scene previous = GetActiveScene();
			activeSceneData = d;
			activeSceneChanged?.Invoke(previous, GetActiveScene());
		}
		/// <summary>The scene is loaded at the start of the next frame, as Unity integrates async loads over frames.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!checkRegistered(sceneName)) return null;
			var op = new AsyncOperation();
			EngineLoop.pendingSceneOps.Add(() => load(sceneName, mode, op));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData d = loaded.FirstOrDefault(s => s.scene == scene);
			if (d == null) throw new ArgumentException("Scene to unload is invalid");
			if (loaded.Count <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + d.name + " is not supported");
				return null;
			}
			var op = new AsyncOperation();
			EngineLoop.pendingSceneOps.Add(() => { unload(d); op.complete(); });
			return op;
		}

		static bool checkRegistered(string sceneName)
		{
			if (EngineLoop.sceneIndex(sceneName) >= 0) return true;
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		static void load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData old in loaded.ToArray()) unload(old);
			var d = new SceneData(sceneName) { loaded = true };
			loaded.Add(d);
			if (mode == LoadSceneMode.Single || activeSceneData == null) setActive(d);
			EngineLoop.createSceneRoots(d);
			sceneLoaded?.Invoke(d.scene, mode);
			op.complete();
		}

		internal static void unload(SceneData d)
		{
			if (!d.loaded) return;
			foreach (GameObject go in EngineLoop.liveObjects())
				if (go.sceneData == d && go.transform.parent == null) go.destroyNow();
			d.loaded = false;
			loaded.Remove(d);
			if (activeSceneData == d) activeSceneData = null;
			if (activeSceneData == null && loaded.Count > 0) setActive(loaded[loaded.Count - 1]);
			sceneUnloaded?.Invoke(d.scene);
		}

		internal static void reset(string firstSceneName)
		{
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			loaded.Clear();
			ddolScene = new SceneData("DontDestroyOnLoad") { loaded = true };
			activeSceneData = new SceneData(firstSceneName) { loaded = true };
			loaded.Add(activeSceneData);
		}
	}
}
