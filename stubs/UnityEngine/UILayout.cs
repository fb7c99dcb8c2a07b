// Stand-in for UnityEngine.UI (Unity engine): layout components (LayoutElement, layout groups, AspectRatioFitter, LayoutUtility) and ScrollRect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;
		[SerializeField] private float m_FlexibleWidth = -1f;
		[SerializeField] private float m_FlexibleHeight = -1f;

		public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
		public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
		public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
		public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get => m_Padding; set => m_Padding = value; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;

		public float spacing { get => m_Spacing; set => m_Spacing = value; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public static class LayoutUtility
	{
		/// <summary>A LayoutElement's own preferred width wins; else the text's estimate; else 0, as for an object without layout elements.</summary>
		public static float GetPreferredWidth(RectTransform rect)
		{
			if (rect == null) return 0f;
			LayoutElement le = rect.GetComponent<LayoutElement>();
			if (le != null && le.enabled && le.preferredWidth >= 0f) return le.preferredWidth;
			Text text = rect.GetComponent<Text>();
			return text != null && text.enabled ? text.preferredWidth : 0f;
		}
	}

	/// <summary>Keeps one side of the rect proportional to the other.</summary>
	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

		[SerializeField] private AspectMode m_AspectMode = AspectMode.None;
		[SerializeField] private float m_AspectRatio = 1f;

		public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; updateRect(); } }
		public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; updateRect(); } }

		protected override void OnEnable() { updateRect(); }

		private void updateRect()
		{
			var rt = transform as RectTransform;
			if (rt == null || m_AspectRatio <= 0f) return;
			// Only the two size-driving modes act here. FitInParent and EnvelopeParent change
			// nothing, whereas Unity sizes the rect to the parent for them.
			if (m_AspectMode == AspectMode.WidthControlsHeight) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
			else if (m_AspectMode == AspectMode.HeightControlsWidth) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
		}
	}

	/// <summary>Scroll view: normalized positions as state, and drags that move the content along the enabled axes.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private float m_ScrollSensitivity = 1f;
		private float pHorizontalPosition;
		private float pVerticalPosition = 1f;
		private Vector2 pPointerStart;
		private Vector2 pContentStart;
		private bool pDragging;

		public RectTransform content { get => m_Content; set => m_Content = value; }
		public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
		/// <summary>
		/// These values are only stored. Setting them does not move the content, and drags do not
		/// update them, unlike Unity.
		/// </summary>
		public float horizontalNormalizedPosition { get => pHorizontalPosition; set => pHorizontalPosition = Mathf.Clamp01(value); }
		public float verticalNormalizedPosition { get => pVerticalPosition; set => pVerticalPosition = Mathf.Clamp01(value); }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			pPointerStart = eventData.position;
			pContentStart = m_Content.anchoredPosition;
			pDragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!pDragging || eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			// Moves the content by the raw screen delta, with no elasticity or clamping to the
			// viewport, unlike Unity's movement types.
			Vector2 position = pContentStart + (eventData.position - pPointerStart);
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			m_Content.anchoredPosition = position;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData != null && eventData.button == PointerEventData.InputButton.Left) pDragging = false;
		}
	}
}
