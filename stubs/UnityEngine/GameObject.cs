// Stand-in for UnityEngine (Unity engine): GameObject/Component/Behaviour hierarchy and the component lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		readonly List<Component> pComponents = new List<Component>();
		internal bool pActiveSelf = true;
		/// <summary>Inactive prefab template (from Resources or a prefab field): its clones are active.</summary>
		internal bool pTemplate;
		/// <summary>Stands for a prefab whose contents are not written: GetComponent of a missing type adds it.</summary>
		internal bool pAutoAdd;
		internal SceneData sceneData;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string name) : this(name, SceneManager.activeSceneData) { }
		internal GameObject(string name, SceneData scene)
		{
			this.name = name;
			sceneData = scene;
			attach(typeof(RectTransform));
			EngineLoop.register(this);
		}

		public Transform transform { get { return (Transform)pComponents[0]; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return sceneData?.scene ?? default(Scene); } }
		public bool activeSelf { get { return pActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return pActiveSelf && !pDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool CompareTag(string t) { return tag == t; }

		internal IEnumerable<Component> components() { return pComponents.ToArray(); }
		internal void setScene(SceneData scene)
		{
			sceneData = scene;
			foreach (Transform child in transform) child.gameObject.setScene(scene);
		}

		#region Components
		/// <summary>Creates and attaches a component without running its lifecycle (see Component.awaken).</summary>
		internal Component attach(Type type)
		{
			if (type == typeof(Transform)) type = typeof(RectTransform);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t) && getComponent(t) == null) attach(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.pGameObject = this;
			pComponents.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.register(mb);
			return c;
		}
		internal void detach(Component c) { pComponents.Remove(c); }

		public Component AddComponent(Type componentType)
		{
			Component c = attach(componentType);
			foreach (Component r in pComponents.ToArray()) r.awaken();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component getComponent(Type type)
		{
			foreach (Component c in pComponents)
				if (type.IsInstanceOfType(c) && !c.pDestroyed) return c;
			if (pAutoAdd && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !holdsSibling(type))
			{
				Component added = attach(type);
				EngineLoop.wire(added, 1);
				foreach (Component c in GetComponentsInChildren<Component>(true)) c.awaken();
				return added;
			}
			return null;
		}
		/// <summary>A prefab carries one view of a family: true if a component shares a game base class with type.</summary>
		bool holdsSibling(Type type)
		{
			for (Type b = type.BaseType; b != null && b.Assembly != typeof(Object).Assembly; b = b.BaseType)
				foreach (Component c in pComponents) if (b.IsInstanceOfType(c)) return true;
			return false;
		}
		public Component GetComponent(Type type) { return getComponent(type); }
		public T GetComponent<T>() { return (T)(object)getComponent(typeof(T)); }
		public T[] GetComponents<T>() { return pComponents.Where(c => c is T && !c.pDestroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			return found != null || !pAutoAdd ? found : GetComponent<T>();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			collectInChildren(list, includeInactive);
			return list.ToArray();
		}
		void collectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in transform) child.gameObject.collectInChildren(list, includeInactive);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}
		#endregion

		#region Activation
		public void SetActive(bool value)
		{
			if (pActiveSelf == value) return;
			bool was = activeInHierarchy;
			pActiveSelf = value;
			if (was != activeInHierarchy) propagateActive(activeInHierarchy);
		}
		internal void propagateActive(bool active)
		{
			foreach (Component c in components())
			{
				if (active) c.awaken();
				else if (c is Behaviour b) b.deactivated();
			}
			foreach (Transform child in transform) if (child.gameObject.pActiveSelf) child.gameObject.propagateActive(active);
		}
		#endregion

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineLoop.liveObjects())
			{
				if (go.transform.parent != null || go.name != path[0] || !go.activeInHierarchy) continue;
				Transform t = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return EngineLoop.liveObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy && !name.Contains("/"));
		}

		internal override void destroyNow()
		{
			if (pDestroyed) return;
			if (activeInHierarchy) propagateActive(false);
			foreach (Transform child in transform.Cast<Transform>().ToArray()) child.gameObject.destroyNow();
			foreach (Component c in components().Reverse()) if (!(c is Transform)) c.destroyNow();
			transform.setParentRaw(null);
			transform.pDestroyed = true;
			pDestroyed = true;
			EngineLoop.unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject pGameObject;
		internal bool pAwoken;

		public GameObject gameObject { get { return pGameObject; } }
		public Transform transform { get { return pGameObject?.transform; } }
		public T GetComponent<T>() { return pGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return pGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return pGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return pGameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return pGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return pGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return pGameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return pGameObject.GetComponentsInParent<T>(); }

		/// <summary>Awake (once) then OnEnable, when the object is active in the hierarchy.</summary>
		internal virtual void awaken() { pAwoken = pAwoken || (!pDestroyed && pGameObject.activeInHierarchy); }

		internal override void destroyNow()
		{
			if (pDestroyed) return;
			if (this is Transform && !pGameObject.pDestroyed) { pGameObject.destroyNow(); return; }
			if (this is Behaviour b && pGameObject.activeInHierarchy) b.deactivated();
			onDestroyed();
			pDestroyed = true;
			pGameObject.detach(this);
		}
		internal virtual void onDestroyed() { }
	}

	public class Behaviour : Component
	{
		internal bool pEnabled = true;
		bool pEnabledCalled;

		public bool enabled
		{
			get { return pEnabled; }
			set
			{
				if (pEnabled == value) return;
				pEnabled = value;
				if (value) awaken(); else deactivated();
			}
		}
		public bool isActiveAndEnabled { get { return pEnabled && pAwoken && !pDestroyed && pGameObject.activeInHierarchy; } }

		internal override void awaken()
		{
			if (pDestroyed || !pGameObject.activeInHierarchy) return;
			if (!pAwoken) { pAwoken = true; onAwake(); }
			if (pEnabled && !pEnabledCalled && !pDestroyed && pGameObject.activeInHierarchy) { pEnabledCalled = true; onEnabled(); }
		}
		internal void deactivated()
		{
			if (!pEnabledCalled) return;
			pEnabledCalled = false;
			onDisabled();
		}
		internal virtual void onAwake() { }
		internal virtual void onEnabled() { }
		internal virtual void onDisabled() { }
	}
}
