/*
 * Shows the result of one siege from a StatisticSiege. setStat builds the victory-point and
 * resource summaries for the attacker and defender, an outcome panel with structure, region, dice
 * and tension, and the flags and victory marks. It also remembers the region, which OnPointerClick
 * later passes to onRegionClicked.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System.Text;

public class SiegeDetailsEntry : MonoBehaviour, IPointerClickHandler
{
	public Text statsAttacker;
	public Text statsDefender;
	public Text statsStructure;
	public RawImage flagAttacker;
	public RawImage flagDefender;
	public RawImage victoryAttacker;
	public RawImage victoryDefender;

	/// <summary>
	/// An opaque half-grey tint used to dim the losing side's flag.
	/// </summary>
	protected readonly Color darkFlagColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	protected Region regionInSiege = null;
	public CommonDelegates.RegionDelegate onRegionClicked;

	public void setStat(StatisticSiege sSiege)
	{
		// Each side's total is its base points (the loser or winner value, depending on whether
		// that side lost) plus the structure's vpChange plus the points from killed units.
		// Example: the attacker lost with victoryPointLoser -2, vpChange 1 and killed-unit points
		// 3, giving a total of 2.
		int attackerVPChangeTot = (sSiege.loserSide == sSiege.attacker
			? sSiege.victoryPointLoser : sSiege.victoryPointWinner)
			+ sSiege.atkResourcesTensionChanges.vpChange
			+ sSiege.atkKilledUnitsGains.resources.victoryPoints;
		int defenderVPChangeTot = (sSiege.loserSide == sSiege.defender
			? sSiege.victoryPointLoser : sSiege.victoryPointWinner)
			+ sSiege.defResourcesTensionChanges.vpChange
			+ sSiege.defKilledUnitsGains.resources.victoryPoints;

		regionInSiege = sSiege.region;
		
		if (statsAttacker != null)
        {
			// Positive totals are lime, negative ones red, and zero white.
			TextUtil.TextColorType colorVAL = attackerVPChangeTot > 0 ? TextUtil.TextColorType.lime : attackerVPChangeTot < 0 ? TextUtil.TextColorType.red : TextUtil.TextColorType.white;
			StringBuilder pAtk = new StringBuilder();
			
			pAtk.AppendFormat("{0} : {1}", L.str("General_VictoryPoints"), TextUtil.toColor(TextUtil.intToDeltaString(attackerVPChangeTot), colorVAL));

			// The structure line appears only when gold or points changed. Each amount is added
			// only if it is nonzero, so a change in gold alone shows just the "$" part. The suffix
			// is yellow.
			if (sSiege.atkResourcesTensionChanges.goldChange != 0 || sSiege.atkResourcesTensionChanges.vpChange != 0)
			{
				StringBuilder pStructure = new StringBuilder();
				pAtk.AppendFormat("\n{0} :", L.str("General_Structure"));
				if (sSiege.atkResourcesTensionChanges.vpChange != 0)
					pStructure.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.atkResourcesTensionChanges.vpChange), L.str("VictoryPoints_Short"));
				if (sSiege.atkResourcesTensionChanges.goldChange != 0)
					pStructure.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.atkResourcesTensionChanges.goldChange), "$");

                pAtk.Append(TextUtil.toColor(pStructure.ToString(), TextUtil.TextColorType.yellow));
			}
			// The units line is shown whenever the killed-unit resources are not empty. Points and
			// gold are still added one by one, only when nonzero.
			if (!sSiege.atkKilledUnitsGains.resources.isEmpty)
			{
				StringBuilder pKilledUnits = new StringBuilder();
				pAtk.AppendFormat("\n{0} :", L.str("General_Units"));
				if (sSiege.atkKilledUnitsGains.resources.victoryPoints != 0)
					pKilledUnits.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.atkKilledUnitsGains.resources.victoryPoints), L.str("VictoryPoints_Short"));
				if (sSiege.atkKilledUnitsGains.resources.gold != 0)
					pKilledUnits.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.atkKilledUnitsGains.resources.gold), "$");

                pAtk.Append(TextUtil.toColor(pKilledUnits.ToString(), TextUtil.TextColorType.yellow));
			}
			
			statsAttacker.text = pAtk.ToString();
		}
		
		if (statsDefender != null)
		{
            TextUtil.TextColorType colorDEF = defenderVPChangeTot > 0 ? TextUtil.TextColorType.lime : defenderVPChangeTot < 0 ? TextUtil.TextColorType.red : TextUtil.TextColorType.white;
            // Mirrors the attacker block using the defender's fields; the builder reuses the same
            // local name.
            StringBuilder pAtk = new StringBuilder();
            
            pAtk.AppendFormat("{0} : {1}", L.str("General_VictoryPoints"), TextUtil.toColor(TextUtil.intToDeltaString(defenderVPChangeTot), colorDEF));

			if (sSiege.defResourcesTensionChanges.goldChange != 0 || sSiege.defResourcesTensionChanges.vpChange != 0)
			{
				StringBuilder pStructure = new StringBuilder();
				pAtk.AppendFormat("\n{0} :", L.str("General_Structure"));
				if (sSiege.defResourcesTensionChanges.vpChange != 0)
					pStructure.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.defResourcesTensionChanges.vpChange), L.str("VictoryPoints_Short"));
				if (sSiege.defResourcesTensionChanges.goldChange != 0)
					pStructure.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.defResourcesTensionChanges.goldChange), "$");
				pAtk.Append(TextUtil.toColor(pStructure.ToString(), TextUtil.TextColorType.yellow));
			}
			if (!sSiege.defKilledUnitsGains.resources.isEmpty)
			{
				StringBuilder pKilledUnits = new StringBuilder();
				pAtk.AppendFormat("\n{0} :", L.str("General_Units"));
				if (sSiege.defKilledUnitsGains.resources.victoryPoints != 0)
					pKilledUnits.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.defKilledUnitsGains.resources.victoryPoints), L.str("VictoryPoints_Short"));
				if (sSiege.defKilledUnitsGains.resources.gold != 0)
					pKilledUnits.AppendFormat(" {0}{1}", TextUtil.intToDeltaString(sSiege.defKilledUnitsGains.resources.gold), "$");
				pAtk.Append(TextUtil.toColor(pKilledUnits.ToString(), TextUtil.TextColorType.yellow));
			}
			
			statsDefender.text = pAtk.ToString();
		}

		if (statsStructure != null)
        {
            StringBuilder vTextOutcome = new StringBuilder();

			
			// A success first gets an inner colour for the viewing side: lime for the attacker,
			// red for the defender. Every result then gets an outer colour: red when the attacker
			// is viewing, lime when the defender is. A side that is neither gets no colour.
			string outcomeResult = sSiege.isSuccess ? L.str("SiegeResult_Succeeded") : L.str("SiegeResult_Failed");
			if (sSiege.isSuccess)
			{
				if (GM.currentSide == sSiege.attacker)
				{
					outcomeResult = TextUtil.toColor(outcomeResult, TextUtil.TextColorType.lime);
				}
				else if (GM.currentSide == sSiege.defender)
				{
					outcomeResult = TextUtil.toColor(outcomeResult, TextUtil.TextColorType.red);
				}
			}

			if (GM.currentSide == sSiege.attacker)
			{
				outcomeResult = TextUtil.toColor(outcomeResult, TextUtil.TextColorType.red);
			}
			else if (GM.currentSide == sSiege.defender)
			{
				outcomeResult = TextUtil.toColor(outcomeResult, TextUtil.TextColorType.lime);
			}

			vTextOutcome.AppendFormat("{0} : {1}\n", L.str("General_Structure"), TextUtil.toColor(L.str(sSiege.structure.name), TextUtil.TextColorType.yellow));
            vTextOutcome.AppendFormat("{0} : {1}\n", L.str("General_Region"), TextUtil.toColor(L.str(sSiege.region.name), TextUtil.TextColorType.yellow));
            // The dice value is red when it beats the defense value and lime otherwise. For
            // example, dice 7 against defense 5 is red, and 5 against 5 is lime.
            vTextOutcome.AppendFormat("{0} ({1} / {2})", outcomeResult, TextUtil.toColor(sSiege.diceResult.ToString(), sSiege.defenseValue < sSiege.diceResult ? TextUtil.TextColorType.red : TextUtil.TextColorType.lime), TextUtil.toColor(sSiege.defenseValue.ToString(), TextUtil.TextColorType.yellow));

			// Both sides' tension changes are summed. Opposite changes such as +2 and -2 cancel
			// out and hide the line.
			int tensionChangeTot = sSiege.atkResourcesTensionChanges.tiChange + sSiege.defResourcesTensionChanges.tiChange;
			if (tensionChangeTot != 0)
			{
				vTextOutcome.AppendFormat("\n{0} {1}", L.str("General_TensionIndex"), TextUtil.toColor(TextUtil.intToDeltaString(tensionChangeTot), TextUtil.TextColorType.yellow));
			}

			statsStructure.text = vTextOutcome.ToString();
		}

		if (flagAttacker != null)
		{
			// The flag is dimmed only for a failed siege, and it is hidden whenever loading its
			// texture reported an error.
			flagAttacker.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(sSiege.attacker.flag), false, true, false, true);
			
			if (!sSiege.isSuccess)
				flagAttacker.color = darkFlagColor;
			flagAttacker.gameObject.SetActive(!AssetManager.Instance.hadError);
		}
		if (flagDefender != null)
		{
			flagDefender.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(sSiege.defender.flag), false, true, false, true);
			
			if (sSiege.isSuccess)
				flagDefender.color = darkFlagColor;
			flagDefender.gameObject.SetActive(!AssetManager.Instance.hadError);
		}
		
		// The attacker's mark shows on success and the defender's on failure, so exactly one of
		// the two is visible.
		if (victoryAttacker != null)
		{
			victoryAttacker.gameObject.SetActive(sSiege.isSuccess);
		}
		if (victoryDefender != null)
		{
			victoryDefender.gameObject.SetActive(!sSiege.isSuccess);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
        if (onRegionClicked != null && regionInSiege != null)
        {
            onRegionClicked(regionInSiege);
        }
	}
}
