// Stand-in for UnityEngine (Unity engine): the frame loop and scene table that the host drives in Unity's place.
//
// Host API (everything else here is internal):
//   EngineLoop.RegisterScene(string sceneName, params Type[] rootComponentTypes)  the scene table: what a scene holds
//   EngineLoop.RegisterPrefab(string prefabName, params Type[] rootComponentTypes)  the prefab table: what a prefab's root carries
//   EngineLoop.sceneWired / prefabWired   the host's hooks for what the editor set on a scene's objects or in a prefab
//   EngineLoop.RunFrame()                 one frame: due scene loads/unloads, Start, Update, coroutines, Invoke timers,
//                                         LateUpdate, end-of-frame coroutines, deferred Destroy; Time advances by frameDelta
//   EngineLoop.RunFrames(int n)           n frames
//   EngineLoop.RunUntil(Func<bool> cond, int maxFrames)  frames until cond() holds (true) or maxFrames ran (false)
//   EngineLoop.Reset()                    destroys everything, clears scenes, the table, timers, Time, Input, prefs cache
//   EngineLoop.frameDelta                 unscaled seconds per frame (default 1/30)
//   EngineLoop.firstSceneName             name of the scene that is active before any load ("Boot")
// With Application.SetPaths(...), Input.PressKey/SetMousePosition/SetAxis and Application.quitRequested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float frameDelta = 1f / 30f;
		public const string firstSceneName = "Boot";
		const int maxWireDepth = 8;

		static readonly Dictionary<string, Type[]> sScenes = new Dictionary<string, Type[]>();
		static readonly List<string> sSceneOrder = new List<string>();
		internal static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
		static readonly List<(Object obj, float at)> sDestroys = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invocations = new List<Invocation>();
		internal static readonly List<Action> pendingSceneOps = new List<Action>();

		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at, repeat;
		}

		#region Host API
		public static void RegisterScene(string sceneName, params Type[] rootComponentTypes)
		{
			if (!sScenes.ContainsKey(sceneName)) sSceneOrder.Add(sceneName);
			sScenes[sceneName] = rootComponentTypes;
		}

		/// <summary>A Resources prefab (by its file name) whose root carries these components, as the editor made it.</summary>
		public static void RegisterPrefab(string prefabName, params Type[] rootComponentTypes) { prefabs[prefabName] = rootComponentTypes; }

		public static void RunFrame()
		{
			Time.beginFrame(frameDelta);
			runDestroys();
			foreach (Action op in pendingSceneOps.ToArray()) { pendingSceneOps.Remove(op); guard(op, null); }
			foreach (MonoBehaviour mb in sPendingStart.ToArray())
			{
				if (mb.pDestroyed) sPendingStart.Remove(mb);
				else if (mb.isActiveAndEnabled) { sPendingStart.Remove(mb); mb.pStarted = true; mb.callMessage("Start"); }
			}
			callAll("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.pDestroyed || !c.owner.gameObject.activeInHierarchy) c.finish();
				else if (c.lastStepFrame != Time.frameCount && !c.waitsForEndOfFrame && c.ready()) c.step();
			}
			foreach (Invocation i in invocations.ToArray())
			{
				if (i.at > Time.time || !invocations.Contains(i)) continue;
				if (i.owner.pDestroyed) { invocations.Remove(i); continue; }
				if (i.repeat > 0f) i.at += i.repeat; else invocations.Remove(i);
				i.owner.callMessage(i.method);
			}
			callAll("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitsForEndOfFrame) c.step();
			runDestroys();
			Renderer.draw();
			Input.endFrame();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				RunFrame();
			}
			return cond();
		}

		public static void Reset()
		{
			// objects that OnDestroy/OnDisable create (a singleton asked for again) are destroyed in the next pass
			for (int pass = 0; pass < 4 && sObjects.Count > 0; pass++)
				foreach (GameObject go in liveObjects()) if (go.transform.parent == null) guard(go.destroyNow, null);
			sObjects.Clear();
			sBehaviours.Clear();
			sPendingStart.Clear();
			sDestroys.Clear();
			coroutines.Clear();
			invocations.Clear();
			pendingSceneOps.Clear();
			sScenes.Clear();
			sSceneOrder.Clear();
			prefabs.Clear();
			SceneManager.reset(firstSceneName);
			Resources.clearCache();
			Time.reset();
			Input.reset();
			PlayerPrefs.reset();
			Application.reset();
		}
		#endregion

		#region Registry
		internal static void register(GameObject go) { sObjects.Add(go); }
		internal static void unregister(GameObject go) { sObjects.Remove(go); }
		internal static void register(MonoBehaviour mb) { sBehaviours.Add(mb); }
		internal static void queueStart(MonoBehaviour mb) { if (!mb.pStarted) sPendingStart.Add(mb); }
		internal static GameObject[] liveObjects() { return sObjects.ToArray(); }
		internal static int sceneIndex(string name) { return sSceneOrder.IndexOf(name); }
		internal static void scheduleDestroy(Object obj, float at) { sDestroys.Add((obj, at)); }

		static void runDestroys()
		{
			foreach (var d in sDestroys.ToArray())
			{
				if (d.at > Time.time) continue;
				sDestroys.Remove(d);
				guard(d.obj.destroyNow, null);
			}
		}

		static void callAll(string message)
		{
			sBehaviours.RemoveAll(mb => mb.pDestroyed);
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.pStarted && mb.isActiveAndEnabled && mb.hasMessage(message)) mb.callMessage(message);
		}

		static void guard(Action action, Object context)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e, context); }
		}
		#endregion

		#region Scenes and wiring
		/// <summary>One GameObject per root type of the scene table, wired as the editor would have, then awake.</summary>
		internal static void createSceneRoots(SceneData scene)
		{
			var roots = new List<Component>();
			foreach (Type t in sScenes[scene.name])
			{
				Component c = new GameObject(t.Name, scene).attach(t);
				scene.placeholders[t] = c;
				roots.Add(c);
			}
			foreach (Component c in roots) wire(c, 0);
			sceneWired?.Invoke(scene.scene);
			foreach (Component root in roots)
				foreach (Component c in root.GetComponentsInChildren<Component>(true)) c.awaken();
		}

		/// <summary>Host: sets the references the editor wired that the generic wiring cannot tell (before Awake).</summary>
		public static Action<Scene> sceneWired;
		/// <summary>Host: sets what the editor saved in a prefab, when Resources loads it.</summary>
		public static Action<GameObject> prefabWired;

		static bool isObjectType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

		/// <summary>
		/// Fills the null public and [SerializeField] fields of a component as the editor's references would:
		/// a game component type gets the scene's one placeholder of that type (a child object carrying it), an engine
		/// component or a GameObject gets its own child placeholder, a field named like a prefab an inactive template;
		/// arrays, lists and strings start empty, serializable classes are created and their fields filled the same way.
		/// A second field of the same game type in one component is another object (its own placeholder).
		/// Placeholders are wired in turn, to a bounded depth.
		/// </summary>
		internal static void wire(Component c, int depth)
		{
			if (depth <= maxWireDepth && c.gameObject.sceneData != null) wireFields(c, c, depth, 0);
		}

		/// <summary>The fields of a component or of a serializable class it holds (whose references the editor fills too).</summary>
		static void wireFields(object target, Component c, int depth, int nesting)
		{
			SceneData scene = c.gameObject.sceneData;
			var given = new HashSet<Type>();
			foreach (FieldInfo f in Object.serializedFields(target.GetType()))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
				Type t = f.FieldType;
				object held = f.GetValue(target);
				if (held == null && isSerializableClass(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
					f.SetValue(target, held = Activator.CreateInstance(t));
				if (held != null)
				{
					Type h = held.GetType();
					if (isObjectType(t)) given.Add(t);
					else if (nesting < 2 && isSerializableClass(h) && !h.IsGenericType && h.Assembly != typeof(object).Assembly && h.Assembly != typeof(Object).Assembly)
						wireFields(held, c, depth, nesting + 1);
					continue;
				}
				object value = null;
				if (t == typeof(UI.Graphic))	// as Unity's default controls: on an Image, a toggle's Checkmark; a button's target is its label
				{
					if (c.GetComponent<UI.Image>() == null) c.gameObject.attach(typeof(UI.Image));
					value = f.Name == "graphic" ? placeholder(c, scene, typeof(UI.Image), "Checkmark", depth) : placeholder(c, scene, typeof(UI.Text), "Text", depth);
				}
				else if (isObjectType(t) && !t.IsAbstract)
				{
					if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) value = template(scene, t);
					else value = placeholder(c, scene, t, f.Name, depth, !given.Add(t));
				}
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t == typeof(string)) value = "";
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				if (value != null) f.SetValue(target, value);
			}
		}

		static bool isSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static Object placeholder(Component owner, SceneData scene, Type t, string fieldName, int depth, bool another = false)
		{
			// a prefab's references stay inside it, its placeholders' too: each instance gets its own
			bool inPrefab = false;
			for (Transform p = owner.transform; p != null; p = p.parent) inPrefab |= p.gameObject.pAutoAdd;
			bool shared = !inPrefab && t != typeof(GameObject) && t.Assembly != typeof(Object).Assembly && !another;
			if (shared && scene.placeholders.TryGetValue(t, out Component existing) && existing != null) return existing;
			var go = new GameObject(shared ? t.Name : fieldName, scene);
			go.transform.setParentRaw(owner.transform);
			if (t == typeof(GameObject))
			{
				go.pAutoAdd = true;		// an editor object whose contents are not written, as a prefab's
				return go;
			}
			Component c = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.attach(t);
			if (shared) scene.placeholders[t] = c;
			wire(c, depth + 1);
			return c;
		}

		static Object template(SceneData scene, Type t)
		{
			if (!scene.templates.TryGetValue(t, out GameObject go) || go == null)
			{
				go = Resources.newTemplate(t.Name);
				if (t != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(t)) go.attach(t);
				scene.templates[t] = go;
			}
			return t == typeof(GameObject) ? (Object)go : go.getComponent(t);
		}
		#endregion
	}
}
