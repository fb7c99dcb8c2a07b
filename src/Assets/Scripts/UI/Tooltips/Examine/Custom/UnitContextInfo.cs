/*
 * Shows the examine window for a single unit. Init stores the unit, and UpdateGUI redraws every
 * field from it. UpdateGUI hands the per-domain movement and combat rows to the domains panel, and
 * supply, VP and location to the bottom panel. Textures come from the asset manager, and an image
 * is hidden when the manager reports a load error. The life strip also serves as a tooltip source
 * that reports current and maximum steps.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitContextInfo : ContextInfoWindow, ITooltipContentProvider
{
	[SerializeField] protected MeshGradient backgroundGradient;

	[SerializeField] protected Text nationName;
	[SerializeField] protected Text moraleValue;
	[SerializeField] protected Text stackingValue;
	[SerializeField] protected Text transportCost;
	[SerializeField] protected Text unitName;

	[SerializeField] protected TextMeshProUGUI unitDesc;
	[SerializeField] protected TextMeshProUGUI selfDesc;
	[SerializeField] protected RawImage unitImgWhole;
	/// <summary>
	/// Filled in Awake from lifeGO's children when that object is set, which replaces any
	/// serialized list.
	/// </summary>
	[SerializeField] protected RawImage[] life;

	[SerializeField] protected RawImage nationFlag;
	[SerializeField] protected RawImage unitNATOIcon;
	[SerializeField] protected Image heavyIcon;
	[SerializeField] public RawImage roleIcon;
	[SerializeField] protected RawImage unitInfoIcon;
	[SerializeField] protected RawImage stackingValueIcon;
	[SerializeField] protected RawImage transportCostIcon;
	[SerializeField] protected RawImage moraleIcon;

	[SerializeField] protected GameObject weakened;

	[SerializeField] protected GameObject lifeGO;

	[SerializeField] protected UnitContextInfoDomains domains;
	[SerializeField] protected UnitContextInfoBottom bottom;

	protected Unit unit;

	void Awake()
	{
		if (lifeGO != null)
		{
			// Sorted by sibling index so that pip i follows hierarchy order, which the life loop
			// relies on to map step i to the i-th image.
			life = lifeGO.GetComponentsInChildren<RawImage>()
				.OrderBy(x => x.transform.GetSiblingIndex())
				.ToArray();
		}
	}

	public override void Init(object o)
	{
		// A non-Unit argument leaves unit null, and UpdateGUI then changes nothing.
		unit = o as Unit;

		UpdateGUI();
	}

	/// <summary>
	/// Reads only the stored unit, so it can be called again after Init to refresh the same unit.
	/// </summary>
	public void UpdateGUI()
	{
		if (unit == null)
		{
			// No unit; usually an error
			return;
		}

		if (bottom != null)
		{
			bottom.Init(unit);
		}
		
		if (backgroundGradient != null)
		{
			backgroundGradient.startColor = Colors.toAlphaColor(unit.Nation.nationColor, bgndGradientAlpha);
		}

		unitName.text = L.str(unit.name);
		unitDesc.text = L.str(unit.Description);
		domains.Init(unit);

		nationName.text = L.str(unit.Nation.name);

		var nationFlagPath = GM.currentScenario.pathToNationsGraphx(unit.Nation.flagTexture);
		nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(nationFlagPath);
		// The flag is shown only when the asset manager's hadError is false after this load.
		nationFlag.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);

		// Show morale always as number even if hidden
		moraleValue.text = unit.Morale(true).ToString();
		// The number shown is Morale(true), and its colour comes from comparing it with
		// Morale(false) through colorForVariationInt.
		moraleValue.color = TextUtil.colorForVariationInt(unit.Morale(false), unit.Morale(true), SharedData.normalMoraleFactorColor, SharedData.normalMoraleFactorColor);

		string unitPicPath;
		// The whole-stamp picture is preferred, and MainPicture is the fallback when StampWhole is
		// null or empty.
		if (TextUtil.isNullOrEmpty(unit.StampWhole))
		{
			unitPicPath = GM.currentScenario.pathToUnitsGraphx(unit.MainPicture);
		}
		else
		{
			unitPicPath = GM.currentScenario.pathToUnitsGraphx(unit.StampWhole);
		}

		unitImgWhole.texture = MonoSingleton<AssetManager>.Instance.loadTexture(unitPicPath);
		unitImgWhole.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);

		// Morale bonus/malus
		if (unit.IsMoraleBooster)
		{
			// A booster whose MoraleFactorBoost is zero or negative gets the malus colour, not the
			// bonus one.
			if (unit.MoraleFactorBoost > 0)
			{
				moraleIcon.color = SharedData.CounterBoosterBonusBackgroundColor;
			}
			else
			{
				moraleIcon.color = SharedData.CounterBoosterMalusBackgroundColor;
			}
		}
		else
		{
			moraleIcon.color = SharedData.CounterNormalMoraleBackgroundColor;
		}

		// Unit NATO Icon
		if (unitNATOIcon != null)
		{
			if (!string.IsNullOrEmpty(unit.UnitNatoIcon))
			{
				var natoIconPath = GM.currentScenario.pathToUnitsGraphx(unit.UnitNatoIcon);
				unitNATOIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(natoIconPath);
				unitNATOIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
			}
			else
			{
				unitNATOIcon.gameObject.SetActive(false);
			}

		}

		// Heavy / Towed
		if (heavyIcon != null)
		{
			if (unit.IsHeavy)
			{
				heavyIcon.color = SharedData.unitHeavyColor;
				heavyIcon.sprite = MonoSingleton<UIManager>.Instance.getMovementTypeIconForUnit(unit);
				heavyIcon.gameObject.SetActive(true);
			}
			else
			{
				heavyIcon.gameObject.SetActive(false);
			}
		}

		// Unit ROLE Icon
		if (roleIcon != null)
		{
			if (!string.IsNullOrEmpty(unit.UnitRoleIcon))
			{
				var roleIconPath = GM.currentScenario.pathToUnitsGraphx(unit.UnitRoleIcon);
				roleIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(roleIconPath);
				roleIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
			}
			else
			{
				roleIcon.gameObject.SetActive(false);
			}
		}

		// Unit Info Icon
		if (unitInfoIcon != null)
		{
			if (!string.IsNullOrEmpty(unit.UnitInfoIcon))
			{
				var infoIconPath = GM.currentScenario.pathToUnitsGraphx(unit.UnitInfoIcon);
				unitInfoIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(infoIconPath);
				unitInfoIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
			}
			else
			{
				unitInfoIcon.gameObject.SetActive(false);
			}
		}

		// Handle Life Bar
		if (!ListUtil.isNullOrEmpty(life))
		{
			// Pips are shown only for combat units; for any other unit every pip is disabled.
			bool applyLife = unit.IsCategory(UnitCategoryType.Combat);
			RawImage ri;
			Color weakenedColor = new Color(1f, 1f, 1f, 0.4f);
			for (int i = 0; i < life.Length; i++)
			{
				ri = life[i];

				if (ri == null)
				{
					continue;
				}

				// Pips at or beyond StepsMax are disabled. Example: with five pips, StepsMax 4 and
				// StepsCurrent 2, pips 0 and 1 are white, pips 2 and 3 are at 40% alpha, and pip 4
				// is hidden. A dead unit shows all of its pips faded.
				if (!applyLife || i >= unit.StepsMax)
				{
					ri.enabled = false;
				}
				else
				{
					ri.enabled = true;
					ri.color = i < unit.StepsCurrent && !unit.IsDead ? Color.white : weakenedColor;
					ri.gameObject.SetActive(true);
				}
			}
		}

		// Sap
		if (weakened != null)
		{
			// The weakened marker can only appear for leaders; for every other unit it is switched
			// off.
			if (unit.IsLeader)
			{
				weakened.SetActive(unit.IsWeakened);
			}
			else
			{
				weakened.SetActive(false);
			}
		}

		// Description
		selfDesc.text = UnitSelfDescription.GetForUnit(unit);

		// Stacking
		if (stackingValueIcon != null)
		{
			stackingValueIcon.texture = UIM.theme.stackingValueIcon.texture;
		}
		if (stackingValue != null)
		{
			stackingValue.text = unit.StackingValue.ToString();
		}

		// Transport cost, only shown if transportable
		if (ListUtil.isNotEmpty(unit.TransportableInDomains))
		{
			if (transportCostIcon != null)
			{
				transportCostIcon.texture = UIM.theme.transportCostIcon.texture;
			}

			if (transportCost != null)
			{
				transportCost.text = unit.TransportCost.ToString();
			}
		}
		else
		{
			if (transportCostIcon != null)
			{
				transportCostIcon.gameObject.SetActive(false);
			}
			if (transportCost != null)
			{
				transportCost.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only the life strip has a tooltip. The localized format receives current steps, maximum
	/// steps and a percentage string such as "(50%)". Any other object gets null.
	/// </summary>
	string ITooltipContentProvider.GetTooltipText(GameObject o)
	{
		if (o == lifeGO)
		{
			return string.Format(
				L.str("Tooltip_UnitContext_Life"),
				unit.StepsCurrent, unit.StepsMax, string.Format("({0}%)", unit.StepsPercent)
			);
		}

		return null;
	}

	string ITooltipContentProvider.GetAdvancedTooltipText(GameObject o)
	{
		return null; // never shows advanced
	}
}
