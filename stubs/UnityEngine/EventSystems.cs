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

	/// <summary>The scene's event system: keeps the selected object and sends select/deselect to it. One is made on first use.</summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem sCurrent;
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
