// Stand-in for UnityEngine.UI (Unity engine): Selectable and its controls (Button, Toggle/ToggleGroup, Slider, Scrollbar, InputField, Dropdown).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255),
			highlightedColor = new Color32(245, 245, 245, 255),
			pressedColor = new Color32(200, 200, 200, 255),
			selectedColor = new Color32(245, 245, 245, 255),
			disabledColor = new Color32(200, 200, 200, 128),
			colorMultiplier = 1f,
			fadeDuration = 0.1f
		};
	}

	/// <summary>A control that can be pointed at, pressed and selected; keeps those states and its interactable flag.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private Graphic m_TargetGraphic;

		public bool interactable
		{
			get => m_Interactable;
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				// There is no null check on EventSystem.current here, where Unity skips the
				// deselect when there is no event system.
				if (!value && hasSelection) EventSystem.current.SetSelectedGameObject(null);
			}
		}
		/// <summary>
		/// Colours and the target graphic are only stored: no state tints the graphic here, unlike
		/// Unity's colour transition.
		/// </summary>
		public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
		public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

		protected bool isPointerInside { get; set; }
		protected bool isPointerDown { get; set; }
		protected bool hasSelection { get; set; }

		/// <summary>
		/// Unlike Unity, parent CanvasGroups with interactable turned off are not consulted.
		/// </summary>
		public virtual bool IsInteractable() => m_Interactable;

		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && IsActive()) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}
		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
		}
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		private void press()
		{
			if (IsActive() && IsInteractable()) m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			press();
		}
		public virtual void OnSubmit(BaseEventData eventData) { press(); }
	}

	/// <summary>On/off control: setting isOn raises onValueChanged; within a group at most one is on.</summary>
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		private ToggleGroup m_Group; // not an editor reference to wire: a toggle has no group until given one
		[SerializeField] private bool m_IsOn;

		public bool isOn { get => m_IsOn; set => set(value, true); }
		public ToggleGroup group { get => m_Group; set => setToggleGroup(value, true); }

		public void SetIsOnWithoutNotify(bool value) { set(value, false); }

		protected override void OnEnable()
		{
			setToggleGroup(m_Group, false);
			playEffect();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			setToggleGroup(null, false);
		}

		private void setToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (m_IsOn) newGroup.NotifyToggleOn(this);
			}
		}

		private void set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			playEffect();
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		private void playEffect()
		{
			if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
		}

		private void internalToggle()
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			internalToggle();
		}
		public virtual void OnSubmit(BaseEventData eventData) { internalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		[NonSerialized] private readonly List<Toggle> pToggles = new List<Toggle>();

		public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

		public void RegisterToggle(Toggle toggle) { if (!pToggles.Contains(toggle)) pToggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { pToggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			if (!pToggles.Contains(toggle)) throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
			foreach (Toggle other in pToggles.ToArray())
			{
				if (other == toggle) continue;
				if (sendCallback) other.isOn = false;
				else other.SetIsOnWithoutNotify(false);
			}
		}

		public bool AnyTogglesOn() => pToggles.Any(t => t.isOn);

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in pToggles.ToArray())
			{
				if (sendCallback) t.isOn = false;
				else t.SetIsOnWithoutNotify(false);
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	/// <summary>Value between minValue and maxValue (whole numbers if asked); changes raise onValueChanged.</summary>
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] private float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; set(m_Value); } }
		public virtual float value { get => m_WholeNumbers ? Mathf.RoundToInt(m_Value) : m_Value; set => set(value); }

		private void set(float input)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) newValue = Mathf.RoundToInt(newValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			m_OnValueChanged.Invoke(newValue);
		}
	}

	public class Scrollbar : Selectable { }

	/// <summary>Editable text: keeps the text (shown in textComponent), focus and caret; typed characters go through onValidateInput.</summary>
	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[SerializeField] private Text m_TextComponent;
		[SerializeField] private string m_Text = "";
		private bool pFocused;

		public OnValidateInput onValidateInput { get; set; }
		public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; updateLabel(); } }
		public bool isFocused => pFocused;
		public int caretPosition { get; set; }

		public string text
		{
			get => m_Text;
			set
			{
				// Unlike Unity, the setter neither runs onValidateInput nor raises a change event;
				// nothing shown here ever calls onValidateInput.
				m_Text = value ?? "";
				caretPosition = Math.Min(caretPosition, m_Text.Length);
				updateLabel();
			}
		}

		private void updateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
		}

		public void ActivateInputField()
		{
			// Focuses at once, whereas Unity defers activation to its next update.
			if (!IsActive() || !IsInteractable()) return;
			pFocused = true;
			caretPosition = m_Text.Length;
		}
		public void DeactivateInputField() { pFocused = false; }
		public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}
	}

	/// <summary>A choice among text options: value is the chosen index, shown in captionText; changes raise onValueChanged.</summary>
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private Text m_CaptionText;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

		public int value
		{
			get => m_Value;
			set
			{
				// Compares after clamping. With three options and value 2, setting 5 returns here
				// without a callback, whereas Unity compares the raw 5 and raises onValueChanged
				// with 2.
				int clamped = Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (m_Value == clamped || m_Options.Count == 0) return;
				m_Value = clamped;
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			if (m_CaptionText == null) return;
			m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
		}

		public void AddOptions(List<string> options)
		{
			foreach (string s in options) m_Options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}
	}
}
