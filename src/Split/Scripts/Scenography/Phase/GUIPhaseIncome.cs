/*
 * Shows the current player's income for the turn. AwakeGui fills the turn number, flag and
 * treasury icon and reads the PhaseIncome. start then pulls the current and previous income
 * details from StatisticManager and writes the totals, the per-source amounts, the change against
 * last turn and the multiplier, all in yellow. setTooltips adds breakdowns taken from the phase's
 * detail dictionaries, sorted by decreasing value. When the phase has random card incomes, the
 * window is hidden while their treasury feedback plays, and activateWindow shows it again
 * afterwards.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class GUIPhaseIncome : GUIScene
{
	/// <summary>
	/// Tolerance for treating the multiplier as exactly 1: 1.004 gives a change of 0.004, under
	/// 0.01, so the field shows "-" instead of a percentage.
	/// </summary>
	private const float EPSILON = 0.01f;

	public Text income;
	public Text previousIncome;
	public Text previousIncomeVariation;
	public Text regionIncome;
	public Text structureIncome;
	public Text cardsIncome;
	public Text modificator;
	public Text extraIncome;
	public Text regularIncome;

	public Text turnCount;
	public RawImage nationFlag;
	public RawImage moneyIcon;

	/// <summary>
	/// Null when the current phase is not a PhaseIncome; setTooltips and the random income step
	/// check for that.
	/// </summary>
	private PhaseIncome phase;

	public override void AwakeGui()
	{
		isPhaseScene = true;
		base.AwakeGui();

		if (turnCount != null)
		{
			turnCount.text = string.Format("Turn {0}", GM.sc.CurrentTurn);
		}

		// The flag and treasury icon are loaded only when the current player has a nation side.
		NationSide side = GM.currentPlayer.nationSide;
		if (nationFlag != null && side != null)
		{
			nationFlag.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(side.flag));
		}

		if (moneyIcon != null && side != null)
		{
			var path = GM.currentScenario.pathToNationsGraphx(side.mainNation.treasuryIcon);
			moneyIcon.texture = AssetManager.Instance.loadTexture(path);
		}

		if (nextPhaseButton != null)
		{
			nextPhaseButton.glow(true);
		}

		phase = GM.currentPhase as PhaseIncome;
	}

	protected override void start()
	{
		base.start();

		int turn = GM.sc.CurrentTurn;
		Player player = GM.currentPlayer;
		if (player == null)
		{
			return;
		}

		StatisticIncomeDetails currentIncomeDetails = StatisticManager.Instance.incomeDetailsFor(turn, player);
		StatisticIncomeDetails previousIncomeDetails = StatisticManager.Instance.incomeDetailsPreviousFor(turn, player);
		// The displayed total adds the card flat income from before the phase to the regular
		// income from the statistics; extraIncome and regularIncome show these two parts
		// separately.
		int currentIncome = currentIncomeDetails.value();
		int prePhaseIncome = phase.PrePhaseCardFlatIncome();
		string incomeVariation;
		int previous = previousIncomeDetails.value();
		// With no previous income the change shows "-", which avoids dividing by zero. Otherwise
		// it is an integer percentage truncated toward zero: current 120 against previous 100
		// gives 20, and 150 against 200 gives -25.
		if (previous == 0)
		{
			incomeVariation = "-";
		}
		else
		{
			incomeVariation = TextUtil.intToDeltaString(100 * (currentIncome - previous) / previous) + "%";
		}


		if (income != null)
		{
			income.text = coloredValue(TextUtil.intToDeltaString(currentIncome + prePhaseIncome));
		}

		if (cardsIncome != null)
		{
			cardsIncome.text = coloredValue(TextUtil.intToDeltaString(currentIncomeDetails.cardsIncome));
		}

		if (regionIncome != null)
		{
			regionIncome.text = coloredValue(TextUtil.intToDeltaString(currentIncomeDetails.regionsIncome));
		}

		if (previousIncome != null)
		{
			previousIncome.text = coloredValue(TextUtil.intToDeltaString(previous));
		}

		if (previousIncomeVariation != null)
		{
			previousIncomeVariation.text = coloredValue(incomeVariation);
		}

		if (structureIncome != null)
		{
			structureIncome.text = coloredValue(TextUtil.intToDeltaString(currentIncomeDetails.structuresIncome));
		}

		if (extraIncome != null)
		{
			extraIncome.text = coloredValue(TextUtil.intToDeltaString(prePhaseIncome));
		}

		if (regularIncome != null)
		{
			regularIncome.text = coloredValue(TextUtil.intToDeltaString(currentIncome));
		}

		if (modificator != null)
		{
			// The multiplier is shown as a percentage change, so 1.5 gives 50 and 0.5 gives -50;
			// anything within EPSILON of 1 shows "-".
			float percentage = currentIncomeDetails.multiplier - 1;
			if (Math.Abs(percentage) < EPSILON)
			{
				modificator.text = coloredValue("-");
			}
			else
			{
				modificator.text = coloredValue(TextUtil.intToDeltaString((int)(100 * percentage)) + "%");
			}
		}

		setTooltips(previousIncomeDetails);

		//GEE Special Income
		if (phase != null && !DictionaryUtil.isNullOrEmpty(phase.RandomCardIncomes))
		{
			// Each triggered effect becomes one TreasuryChange feedback for the current player's
			// side, carrying the amount the phase recorded. activateWindow is passed as the
			// callback that shows the hidden window again.
			window.SetActive(false);
			List<GEEFeedback> feedbackList = new List<GEEFeedback>();
			foreach (GameEventEffect geeTriggered in phase.RandomCardIncomes.Keys)
			{
				int value = phase.RandomCardIncomes[geeTriggered];
				GEEFeedback geeFeedback = new GEEFeedback(GEEFeedbackType.TreasuryChange, new List<NationSide>() { GM.currentPlayer.nationSide }, value, 1, geeTriggered);
				feedbackList.Add(geeFeedback);
			}

			GEEFeedbackManager.Instance.ApplyFeedbackList(feedbackList, activateWindow);
		}
	}

	protected void activateWindow()
	{
		window.SetActive(true);
	}

	protected string coloredValue(string value)
	{
		// Every displayed value goes through this, so all of them share the yellow text colour.
		return TextUtil.toColor(value, TextUtil.TextColorType.yellow);
	}

	protected void setTooltips(StatisticIncomeDetails previousIncomeDetails)
	{
		// Without a phase no tooltip is set, including the previous-income one, which needs only
		// previousIncomeDetails.
		if (phase == null)
		{
			return;
		}

		TooltipComponent ttc;
		StringBuilder sb;
		if (regionIncome != null)
		{
			ttc = regionIncome.GetComponent<TooltipComponent>();
			if (ttc != null && !DictionaryUtil.isNullOrEmpty(phase.RegionIncomeDetails))
			{
				sb = new StringBuilder();
				bool first = true;
				// Entries are ordered by decreasing income; the first flag puts a newline between
				// entries but never before the first or after the last.
				List<Region> sortedRegions = ListUtil.sortKeysByDecreasingValue(phase.RegionIncomeDetails);
				if (sortedRegions != null)
				{
					foreach (Region r in sortedRegions)
					{
						if (!first)
						{
							sb.Append("\n");
						}
						sb.AppendFormat("{0}: {1}", L.str(r.name), TextUtil.intToDeltaString(phase.RegionIncomeDetails[r]));

						if (first)
						{
							first = false;
						}
					}
				}
				ttc.SetText(sb.ToString());
			}
		}

		if (structureIncome != null)
		{
			ttc = structureIncome.GetComponent<TooltipComponent>();
			if (ttc != null && !DictionaryUtil.isNullOrEmpty(phase.StructureIncomeDetails))
			{
				sb = new StringBuilder();
				bool first = true;
				List<Structure> sortedStructures = ListUtil.sortKeysByDecreasingValue(phase.StructureIncomeDetails);
				if (sortedStructures != null)
				{
					foreach (Structure s in sortedStructures)
					{
						if (!first)
						{
							sb.Append("\n");
						}
						sb.AppendFormat("{0}: {1}", L.str(s.name), TextUtil.intToDeltaString(phase.StructureIncomeDetails[s]));
						if (first)
						{
							first = false;
						}

					}
				}
				ttc.SetText(sb.ToString());
			}
		}

		if (cardsIncome != null)
		{
			ttc = cardsIncome.GetComponent<TooltipComponent>();
			if (ttc != null)
			{
				// The cards tooltip is rebuilt when either event dictionary has entries, but it
				// lists only regular event incomes. If only pre-phase incomes exist, its text is
				// set empty, since those appear in the extraIncome tooltip.
				if (!DictionaryUtil.isNullOrEmpty(phase.EventRegularIncomeDetails) || !DictionaryUtil.isNullOrEmpty(phase.EventPrePhaseIncomeDetails))
				{
					sb = new StringBuilder();
					bool first = true;
					if (!DictionaryUtil.isNullOrEmpty(phase.EventRegularIncomeDetails))
					{
						List<AbstractGameEvent> sortedEvents = ListUtil.sortKeysByDecreasingValue(phase.EventRegularIncomeDetails);
						if (sortedEvents != null)
						{
							foreach (AbstractGameEvent gee in sortedEvents)
							{
								if (!first)
								{
									sb.Append("\n");
								}
								sb.AppendFormat("{0}: {1}", L.str(gee.name), TextUtil.intToDeltaString(phase.EventRegularIncomeDetails[gee]));

								if (first)
								{
									first = false;
								}
							}
						}
					}

					ttc.SetText(sb.ToString());
				}
			}
		}

		if (modificator != null)
		{
			ttc = modificator.GetComponent<TooltipComponent>();
			if (ttc != null && !DictionaryUtil.isNullOrEmpty(phase.EventMultiplierDetails))
			{
				sb = new StringBuilder();
				bool first = true;
				List<AbstractGameEvent> sortedEvents = ListUtil.sortKeysByDecreasingValue(phase.EventMultiplierDetails);
				if (sortedEvents != null)
				{
					foreach (AbstractGameEvent gee in sortedEvents)
					{
						if (!first)
						{
							sb.Append("\n");
						}
						// Multiplier entries get a percent sign after each event's value.
						sb.AppendFormat("{0}: {1}%", L.str(gee.name), TextUtil.intToDeltaString(phase.EventMultiplierDetails[gee]));
						if (first)
						{
							first = false;
						}
					}
				}
				ttc.SetText(sb.ToString());
			}
		}

		if (previousIncome != null)
		{
			ttc = previousIncome.GetComponent<TooltipComponent>();
			if (ttc != null)
			{
				sb = new StringBuilder();
				// Breaks last turn's income into cities, regions, cards and the multiplier
				// percentage, one line each, every line ending in a newline.
				sb.AppendFormat("{0} {1}\n", L.str("IncomeDetails_Cities"), TextUtil.intToDeltaString(previousIncomeDetails.structuresIncome));
				sb.AppendFormat("{0} {1}\n", L.str("IncomeDetails_Regions"), TextUtil.intToDeltaString(previousIncomeDetails.regionsIncome));
				sb.AppendFormat("{0} {1}\n", L.str("IncomeDetails_Cards"), TextUtil.intToDeltaString(previousIncomeDetails.cardsIncome));
				sb.AppendFormat("{0} {1}\n", L.str("IncomeDetails_Modificators"), TextUtil.intToDeltaString((int)(100 * (previousIncomeDetails.multiplier - 1))) + "%");
				ttc.SetText(sb.ToString());
			}
		}

		if (extraIncome != null)
		{
			ttc = extraIncome.GetComponent<TooltipComponent>();
			// This tooltip is always set when the component exists, and it is empty when there are
			// no pre-phase event incomes.
			if (ttc != null)
			{
				sb = new StringBuilder();
				bool first = true;
				if (!DictionaryUtil.isNullOrEmpty(phase.EventPrePhaseIncomeDetails))
				{
					List<AbstractGameEvent> sortedEvents = ListUtil.sortKeysByDecreasingValue(phase.EventPrePhaseIncomeDetails);
					if (sortedEvents != null)
					{
						foreach (AbstractGameEvent gee in sortedEvents)
						{
							if (!first)
							{
								sb.Append("\n");
							}
							sb.AppendFormat("{0}: {1}", L.str(gee.name), TextUtil.intToDeltaString(phase.EventPrePhaseIncomeDetails[gee]));

							if (first)
							{
								first = false;
							}
						}
					}
				}

				ttc.SetText(sb.ToString());
			}
		}
	}
}
