// Stand-in for UnityEngine (Unity engine): Object base class (names, Unity null semantics, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId = 1;
		readonly int pId = sNextId++;
		string pName = "";
		internal bool pDestroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : pName; }
			set { if (this is Component c) c.gameObject.name = value; else pName = value ?? ""; }
		}

		public override int GetHashCode() { return pId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && pDestroyed; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.pDestroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = isNull(x), yn = isNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !isNull(o); }

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (isNull(obj)) return;
			EngineLoop.scheduleDestroy(obj, Time.time + Math.Max(0f, t));
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored, so any object is destroyed at once. Unity
		/// refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (isNull(obj)) return;
			obj.destroyNow();
		}
		internal virtual void destroyNow() { pDestroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			// For an object that is not a root, this stub climbs to its root and moves that whole
			// hierarchy to the DontDestroyOnLoad scene. Unity instead logs a warning that this
			// only works for root objects and leaves the object where it is.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			go.setScene(SceneManagement.SceneManager.ddolScene);
		}
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.liveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components())
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return cloneObject(original, null, false, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)cloneObject(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)cloneObject(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)cloneObject(original, parent, worldPositionStays, null, null); }

		static Object cloneObject(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copySerializedFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var created = new List<Component>();
			var scene = parent != null ? parent.gameObject.sceneData : SceneManagement.SceneManager.activeSceneData;
			GameObject root = cloneHierarchy(source, scene, map, created);
			root.name = source.name + "(Clone)";
			if (source.pTemplate) root.pActiveSelf = true;
			foreach (var pair in map)
				if (pair.Key is Component oc && !(oc is Transform)) copySerializedFields(oc, pair.Value, map);
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			if (parent != null) root.transform.SetParent(parent, worldStays);
			foreach (Component c in created) EngineLoop.wire(c, 0);
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) c.awaken();
			return map[original];
		}

		static GameObject cloneHierarchy(GameObject source, SceneManagement.SceneData scene, Dictionary<Object, Object> map, List<Component> created)
		{
			var go = new GameObject(source.name, scene);
			go.pActiveSelf = source.pActiveSelf;
			go.pAutoAdd = source.pAutoAdd;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.copyFrom(source.transform);
			foreach (Component c in source.components())
			{
				if (c is Transform) continue;
				Component n = go.attach(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).pEnabled = b.pEnabled;
				map[c] = n;
				created.Add(n);
			}
			foreach (Transform child in source.transform)
				cloneHierarchy(child.gameObject, scene, map, created).transform.setParentRaw(go.transform);
			return go;
		}

		/// <summary>Fields the editor would serialize: public or [SerializeField] ones; the stand-in's own components keep all their state.</summary>
		internal static IEnumerable<FieldInfo> serializedFields(Type t)
		{
			// Readonly fields pass this filter too, so a clone gets the original's value for them.
			// Unity never serializes readonly fields.
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly))
						yield return f;
		}

		static object remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (value is Array arr)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(remap(item, map));
				return copy;
			}
			if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
			// Any other value, such as an instance of a [Serializable] class, is handed over as
			// the same reference, so the original and the clone share it. Unity's serialization
			// gives the clone its own copy of such a field.
			return value;
		}

		static void copySerializedFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in serializedFields(from.GetType()))
				f.SetValue(to, remap(f.GetValue(from), map));
		}
		#endregion
	}
}
