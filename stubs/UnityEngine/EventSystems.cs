// Stand-in for UnityEngine.EventSystems (Unity engine): event data, handler interfaces, ExecuteEvents, EventSystem, UIBehaviour.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	#region Handler interfaces
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	#endregion

	#region Event data
	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used => m_Used;
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem pEventSystem;

		public BaseEventData(EventSystem eventSystem) { pEventSystem = eventSystem; }

		public GameObject selectedObject
		{
			get => pEventSystem != null ? pEventSystem.currentSelectedGameObject : null;
			set { if (pEventSystem != null) pEventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		private GameObject pPointerPress;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public GameObject pointerClick { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
		public Camera pressEventCamera { get; set; }

		public GameObject pointerPress
		{
			get => pPointerPress;
			set
			{
				if (pPointerPress == value) return;
				lastPress = pPointerPress;
				pPointerPress = value;
			}
		}

		public override string ToString() => "<b>Position</b>: " + position + "\n<b>button</b>: " + button + "\n<b>pointerPress</b>: " + pointerPress;
	}
	#endregion

	/// <summary>Sends an event to every active, enabled component of the target that implements the handler interface.</summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Only these twelve functions exist in this stub. Unity's ExecuteEvents also offers
		/// submit, cancel, move and initialize-potential-drag handlers, among others.
		/// </summary>
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static EventFunction<IDropHandler> dropHandler { get; } = (h, e) => h.OnDrop((PointerEventData)e);
		public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, e) => h.OnScroll((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			var handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
				if (c is T h && handles(c)) handlers.Add(h);
			// Here a handler's exception propagates to the caller and skips the handlers after it,
			// whereas Unity catches and logs each one and goes on.
			foreach (T h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}

		/// <summary>A component takes events unless it is a disabled behaviour or its object is inactive.</summary>
		static bool handles(Component c) { return !(c is Behaviour b) || (b.enabled && c.gameObject.activeInHierarchy); }

		/// <summary>The first object from root up through its parents that handles T, or null.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				foreach (Component c in t.GetComponents<Component>())
					if (c is T && handles(c)) return t.gameObject;
			return null;
		}

		/// <summary>Sends the event to the first object from root up that handles it; returns that object.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive() => isActiveAndEnabled;
	}

	/// <summary>
	/// The scene's event system: keeps the selected object and sends select/deselect to it. One is made on first use.
	/// Its input module reads the mouse (Input) each frame, as Unity's does, on the object under the pointer (what
	/// raycast, set by the host, returns: the stand-in has no geometry to ray-cast): pointer enter and exit as the
	/// pointer moves, down, drag, drop and up/click on the handlers from that object up through its parents, the wheel.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem sCurrent;
		public static System.Func<Vector2, GameObject> raycast;
		public int pixelDragThreshold { get; set; } = 10;
		private readonly PointerEventData[] pPointers = new PointerEventData[3];
		private GameObject pHovered;

		protected virtual void Update()
		{
			Vector2 position = Input.mousePosition;
			GameObject over = raycast?.Invoke(position);
			hover(over, position);
			if (over != null && Input.mouseScrollDelta != Vector2.zero)
				ExecuteEvents.ExecuteHierarchy(over, new PointerEventData(this) { position = position, scrollDelta = Input.mouseScrollDelta }, ExecuteEvents.scrollHandler);
			for (int b = 0; b < pPointers.Length; b++)
			{
				PointerEventData p = pPointers[b];
				bool held = Input.GetMouseButton(b);
				if (held && p == null && over != null)
				{
					// clickCount is always 1 here, while Unity counts quick repeated clicks. A
					// press also leaves the selected object unchanged, whereas Unity's input
					// module changes it on pointer down.
					pPointers[b] = p = new PointerEventData(this) { button = (PointerEventData.InputButton)b, position = position, pressPosition = position, clickCount = 1, clickTime = Time.unscaledTime, pointerEnter = over };
					p.rawPointerPress = over;
					p.pointerClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
					p.pointerPress = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler) ?? p.pointerClick;
					p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
				}
				if (p == null) continue;
				p.delta = position - p.position;
				p.position = position;
				p.pointerEnter = over;
				if (p.delta != Vector2.zero && !p.dragging && p.pointerDrag != null && (position - p.pressPosition).magnitude >= pixelDragThreshold)
				{
					p.dragging = true;
					ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
				}
				if (p.delta != Vector2.zero && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
				if (held) continue;
				pPointers[b] = null;
				ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
				if (p.pointerClick != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(over) == p.pointerClick) ExecuteEvents.Execute(p.pointerClick, p, ExecuteEvents.pointerClickHandler);
				if (p.dragging) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.dropHandler);
				if (p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
			}
		}

		/// <summary>Pointer exit to the objects the pointer left, enter to those it is now over (their common parents keep it).</summary>
		private void hover(GameObject over, Vector2 position)
		{
			if (over == pHovered) return;
			List<GameObject> left = chain(pHovered), entered = chain(over);
			var data = new PointerEventData(this) { position = position, pointerEnter = over };
			pHovered = over;
			foreach (GameObject go in left) if (!entered.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
			foreach (GameObject go in entered) if (!left.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
		}

		/// <summary>The object and its parents.</summary>
		private static List<GameObject> chain(GameObject go)
		{
			var list = new List<GameObject>();
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
			return list;
		}
		private GameObject pSelected;
		private bool pSelecting;

		public static EventSystem current
		{
			get
			{
				// Unity returns null when no event system exists. This stub instead creates one on
				// first use and keeps it across scene loads.
				if (sCurrent == null)
				{
					var go = new GameObject("EventSystem");
					DontDestroyOnLoad(go);
					sCurrent = go.AddComponent<EventSystem>();
				}
				return sCurrent;
			}
			set => sCurrent = value;
		}

		public GameObject currentSelectedGameObject => pSelected;

		protected override void OnEnable() { if (sCurrent == null) sCurrent = this; }
		protected override void OnDisable() { if (sCurrent == this) sCurrent = null; }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (pSelecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			if (selected == pSelected) return;
			pSelecting = true;
			ExecuteEvents.Execute(pSelected, pointer, ExecuteEvents.deselectHandler);
			pSelected = selected;
			ExecuteEvents.Execute(pSelected, pointer, ExecuteEvents.selectHandler);
			pSelecting = false;
		}
	}
}
