/*
 * Fills the lower part of the unit examine window: supply state, forage use, victory points, and
 * the region the unit stands in. A button moves the map camera to that region. The other methods
 * read the unit and region view that Init stores. During the battle phase Init switches from the
 * description to the modificators list, and OnShowModificators and OnHideModificators toggle
 * between the two views. The class also supplies tooltip text for the supply area and the location
 * button.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UnitContextInfoBottom : MonoBehaviour, ITooltipContentProvider
{
	[SerializeField] protected GameObject description;
	[SerializeField] protected GameObject modificatorsGO;
	[SerializeField] protected Text genericInfo;
	[SerializeField] protected Text vpValue;
	[SerializeField] protected Text supplyValue;
	[SerializeField] protected IconValuePairView forageValue;
	[SerializeField] protected GameObject unsuppliedIcon;
	[SerializeField] protected GameObject supplyCheck;

	[SerializeField] protected RawImage vpIcon;

	[SerializeField] protected UnitContextInfoModificators modificators;

	[SerializeField] protected GameObject supplyGO;
	[SerializeField] protected GameObject locationGO;
	[SerializeField] protected Button locationButton;
	[SerializeField] protected Text locationText;

	private Unit unit;
	private RegionView unitRegionView;
	
	public void Init(Unit u)
	{
		// A null unit returns before anything is stored, so the previous unit and widgets stay as
		// they were.
		if (u == null)
		{
			return;
		}

		this.unit = u;

		// There are three states. Supply units show the infinity symbol, and supplied units show a
		// check mark. Unsupplied units show an icon, plus the penalty level number when the
		// current penalty modificator comes from a SupplyPenaltyLevel.
		if (u.IsSupply)
		{
			unsuppliedIcon.SetActive(false);
			supplyCheck.SetActive(false);
			
			supplyValue.text = SharedData.InfiniteSymbol;
		}
		else if (u.IsSupplied())
		{
			unsuppliedIcon.SetActive(false);
			supplyCheck.SetActive(true);

			supplyValue.text = "";
		}
		else
		{
			unsuppliedIcon.SetActive(true);
			supplyCheck.SetActive(false);

			var penalty = u.GetCurrentPenaltyModificator().originObject as SupplyPenaltyLevel;
			if (penalty != null)
			{
				supplyValue.text = string.Format(
					L.str("Supply_PenaltyLevel_Short"),
					penalty.number
				);
			}
			else
			{
				supplyValue.text = "";
			}
		}

		forageValue.set(UIM.theme.forageIcon, u.ForageConsumption);

		// The VP row appears when either value is nonzero. It shows the killed loss before the
		// survival gain, each formatted through intToDeltaString.
		if (u.OnSurvivalVpGain != 0 || u.OnKilledVpLoss != 0)
		{
			vpIcon.enabled = true;
			vpValue.enabled = true;

			var vpIconPath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
			var vpIconTex = MonoSingleton<AssetManager>.Instance.loadTexture(vpIconPath);
			vpIcon.texture = vpIconTex;
			vpIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);

			vpValue.text = string.Format(
				 "{0}/{1}",
				TextUtil.intToDeltaString(u.OnKilledVpLoss),
				TextUtil.intToDeltaString(u.OnSurvivalVpGain)
				);
		}
		else
		{
			vpIcon.enabled = false;
			vpValue.enabled = false;
		}

		// Location
		Region unitRegion = null;
		// Only units whose pool status is On_Map are looked up in a region; all others go to the
		// garrison or not-on-map branches.
		if (unit.PoolStatus == UnitStatusType.On_Map)
		{
			unitRegion = GM.regions.regionWith(unit, true);
		}

		if (unitRegion != null)
		{
			unitRegionView = GSM.map.viewFor(unitRegion);
			locationButton.onClick.AddListener(OnLocationButtonClicked);

			StringBuilder sb = new StringBuilder();
			sb.Append(L.str(unitRegion.name));

			CoreModel host = unit.LastHost;
			if (host != null && unit.InsideHost)
			{
				// When the unit is inside a host, the host's localized name follows the region
				// name in parentheses, after a ▼ marker.
				sb.Append(" (▼" + L.str(host.name) + ")");
			}

			locationText.text = sb.ToString();
			locationButton.enabled = true;
		}
		else if (unit.IsGarrison)
		{
			// A garrison unit with no map region hides the whole location row.
			locationGO.gameObject.SetActive(false);
		}
		else
		{
			locationGO.gameObject.SetActive(true);

			unitRegionView = null;
			locationText.text = L.str("Tooltip_UnitContext_NotOnMap");
			locationButton.enabled = false;
		}

		if (GM.phases.currentPhaseType == GamePhaseType.Battle)
		{
			// Only make sense during battles, else you will see always a base modifier(terrain, for example)
			OnShowModificators();
		}
	}

	public void OnShowModificators()
	{
		description.SetActive(false);
		modificatorsGO.SetActive(true);
		modificators.Init(unit);
	}

	public void OnHideModificators()
	{
		description.SetActive(true);
		modificatorsGO.SetActive(false);
	}

	public void OnLocationButtonClicked()
	{
		// Does nothing when Init found no region for the unit.
		if (unitRegionView == null)
		{
			return;
		}

		GSM.map.moveTo(unitRegionView.region.position, SharedData.zoomMapExamineRegion);
	}

	string ITooltipContentProvider.GetTooltipText(GameObject o)
	{
		if (unit == null)
		{
			return null;
		}

		// Supply, no-supply-needed, supplied and not-supplied cases return their keys as plain
		// strings. Penalty levels are formatted with the level number, and the NoModifier variant
		// is used when the unit's penalty group has no modifier effect.
		if (o == supplyGO)
		{
			if (unit.IsSupply)
			{
				return "Tooltip_UnitContext_Supply_IsSupply";
			}
			else if (!unit.IsSupplyDependant)
			{
				return "Tooltip_UnitContext_Supply_NoSupplyNeeded";
			}
			else if (unit.IsSupplied())
			{
				return "Tooltip_UnitContext_Supply_IsSupplied";
			}
			else
			{
				var penalty = unit.GetCurrentPenaltyModificator().originObject as SupplyPenaltyLevel;

				var group = penalty?.getGroupsForUnit(unit);
				if (group != null)
				{
					if (group.hasModifierEffect())
					{
						return string.Format(
							L.str("Tooltip_UnitContext_Supply_PenaltyLevel"),
							penalty.number
						);
					}
					else
					{
						return string.Format(
							L.str("Tooltip_UnitContext_Supply_PenaltyLevel_NoModifier"),
							penalty.number
						);
					}
				}
				else
				{
					return "Tooltip_UnitContext_Supply_NotSupplied";
				}
			}
		}
		else if (o == locationButton.gameObject)
		{
			if (unit.PoolStatus == UnitStatusType.On_Map)
			{
				return "Tooltip_UnitContext_ClickToSeeRegion";
			}
		}

		return null;
	}

	string ITooltipContentProvider.GetAdvancedTooltipText(GameObject o)
	{
		return null;
	}
}
