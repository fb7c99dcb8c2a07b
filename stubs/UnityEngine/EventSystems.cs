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

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			var handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || (b.enabled && c.gameObject.activeInHierarchy))) handlers.Add(h);
			foreach (T h in handlers) functor(h, eventData);
			return handlers.Count > 0;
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
	/// Its input module reads the mouse (Input) each frame and sends pointer down, drag and up/click to the object
	/// under the pointer; with no geometry to ray-cast, that object is what raycast (set by the host) returns.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem sCurrent;
		public static System.Func<Vector2, GameObject> raycast;
		public int pixelDragThreshold { get; set; } = 10;
		private readonly PointerEventData[] pPointers = new PointerEventData[3];

		protected virtual void Update()
		{
			Vector2 position = Input.mousePosition;
			for (int b = 0; b < pPointers.Length; b++)
			{
				PointerEventData p = pPointers[b];
				bool held = Input.GetMouseButton(b);
				if (held && p == null && raycast?.Invoke(position) is GameObject target)
				{
					pPointers[b] = p = new PointerEventData(this) { button = (PointerEventData.InputButton)b, position = position, pressPosition = position, clickCount = 1, clickTime = Time.unscaledTime };
					p.pointerPress = p.rawPointerPress = target;
					ExecuteEvents.Execute(target, p, ExecuteEvents.pointerDownHandler);
					p.pointerDrag = target;
				}
				if (p == null) continue;
				p.delta = position - p.position;
				p.position = position;
				if (p.delta != Vector2.zero && !p.dragging && (position - p.pressPosition).magnitude >= pixelDragThreshold)
				{
					p.dragging = true;
					ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
				}
				if (p.delta != Vector2.zero && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
				if (held) continue;
				pPointers[b] = null;
				ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
				if (raycast?.Invoke(position) == p.pointerPress) ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
				if (p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
			}
		}
		private GameObject pSelected;
		private bool pSelecting;

		public static EventSystem current
		{
			get
			{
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
