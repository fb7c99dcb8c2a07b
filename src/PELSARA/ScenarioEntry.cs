/*
 * One selectable row in a scenario list. Awake subscribes to locale changes and to the toggle, and
 * applies theme colours to it. setScenario fills in the name and turn count. Turning the toggle on
 * reports the scenario through onSelect. OnDestroy removes the locale subscription.
 */
using UnityEngine;
using UnityEngine.UI;
namespace PELSARA
{
	public class ScenarioEntry : MonoBehaviour
	{
		public delegate void OnSelectCallback(ScenarioModel scenario);

		public Toggle toggle;

		public Text scenarioName;

		public Text turnsNumber;

		/// <summary>
		/// Set by the owner of the list. Without it, selecting the row does nothing.
		/// </summary>
		public OnSelectCallback onSelect;

		public ScenarioModel scenario;

		private void Awake()
		{
			MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent += onLocaleChanged;
			toggle.onValueChanged.AddListener(onValueChanged);
			toggle.colors = new ColorBlock
			{
				normalColor = UIM.theme.ScenarioSelToggleNormalColor,
				highlightedColor = UIM.theme.ScenarioSelToggleHighlightedColor,
				pressedColor = UIM.theme.ScenarioSelTogglePressedColor,
				selectedColor = UIM.theme.ScenarioSelToggleSelectedColor,
				disabledColor = UIM.theme.ScenarioSelToggleDisabledColor,
				colorMultiplier = 1f,
				fadeDuration = 0.1f
			};
			toggle.graphic.color = UIM.theme.ScenarioSelToggleSelectedColor;
			scenarioName.color = UIM.theme.ScenarioSelTextColor;
		}

		/// <summary>
		/// A null scenario is ignored, leaving the previous scenario and labels in place. The name
		/// shown is longName, until a locale change swaps in the localized name.
		/// </summary>
		public void setScenario(ScenarioModel scenario)
		{
			if (scenario != null)
			{
				this.scenario = scenario;
				if (scenarioName != null)
				{
					scenarioName.text = scenario.longName;
				}
				if (turnsNumber != null)
				{
					turnsNumber.text = scenario.TrueNumberOfTurns.ToString();
				}
			}
		}

		/// <summary>
		/// Fires only when the toggle turns on, so a row being switched off reports nothing.
		/// </summary>
		public void onValueChanged(bool value)
		{
			if (value && scenario != null && onSelect != null)
			{
				onSelect(scenario);
			}
		}

		/// <summary>
		/// Setting isOn raises the toggle's onValueChanged only when the value actually changes, so
		/// this reports onSelect only if the row was off.
		/// </summary>
		public void select()
		{
			toggle.isOn = true;
		}

		protected void onLocaleChanged()
		{
			if (scenarioName != null && scenario != null)
			{
				scenarioName.text = GM.sc.getLocalizedScenarioName(scenario);
			}
		}

		/// <summary>
		/// Unsubscribes so the LocalizeManager event stops calling back into this destroyed entry.
		/// The null check covers the manager already being gone.
		/// </summary>
		private void OnDestroy()
		{
			if (MonoSingleton<LocalizeManager>.Instance != null)
			{
				MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent -= onLocaleChanged;
			}
		}
	}
}
