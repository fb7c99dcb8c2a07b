/*
 * Shows a booster unit's bonuses as icon-value rows for attack, defense, morale and move points.
 * Awake assigns the theme icons and tints the morale icon with moraleColor. Init writes each value
 * and shows a row only when the unit has that kind of boost.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostersView : MonoBehaviour
{
	#region inspector fields
	[SerializeField] private Image mainIcon;
	[SerializeField] private IconValuePairView atkBoost;
	[SerializeField] private IconValuePairView defBoost;
	[SerializeField] private IconValuePairView moraleBoost;
	[SerializeField] private IconValuePairView moveBoost;
	#endregion

	#region Unity callbacks
	void Awake()
	{
		mainIcon.sprite = UIM.theme.boosterModificatorIcon;

		atkBoost.setSprite(UIM.theme.attackIcon);
		defBoost.setSprite(UIM.theme.defenseIcon);

		moraleBoost.setSprite(UIM.theme.moraleIcon);
		moraleBoost.setSpriteColor(SharedData.moraleColor);

		moveBoost.setSprite(UIM.theme.unitMoveIcon);
	}
	#endregion

	#region public methods
	public void Init(Unit unit)
	{
		// A null or non-booster unit returns early, leaving every row with its previous visibility
		// and value.
		if (unit == null || !unit.IsBooster)
		{
			return;
		}

		if (unit.IsAttackCfBooster)
		{
			atkBoost.setValue(unit.AtkCombatFactorBoost);
			atkBoost.show(true);
		}
		else
		{
			atkBoost.show(false);
		}

		if (unit.IsDefenseCfBooster)
		{
			defBoost.setValue(unit.DefCombatFactorBoost);
			defBoost.show(true);
		}
		else
		{
			defBoost.show(false);;
		}

		if (unit.IsMoraleBooster)
		{
			moraleBoost.setValue(unit.MoraleFactorBoost);
			moraleBoost.show(true);;
		}
		else
		{
			moraleBoost.show(false);
		}

		// Move points use no flag: any non-zero boost, negative ones included, is shown.
		if (unit.MovePointsBoost != 0)
		{
			moveBoost.setValue(unit.MovePointsBoost);
			moveBoost.show(true);
		}
		else
		{
			moveBoost.show(false);
		}
	}
	#endregion
}
