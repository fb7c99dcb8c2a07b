using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Counts the listed cards that have been played, optionally only those still active, and tests
/// that count with op.
/// </summary>
public class PlayedCardsCond : GameEventCondition
{

	public List<Card> cards { get; protected set; }		//!< List of Cards to be evaluated
	public ConditionOptionsOperator op { get; protected set; }				//!< Operator for evaluation: all options, any of the options, or none
															//! Number of Cards that must have been played (min)
	public int minimumCardsPlayed { get; protected set; }
	//! Number of Cards that must have been played (max)
	public int maximumCardsPlayed { get; protected set; }
	//! Indicates if the card played is still active
	public bool stillActive { get; protected set; }

    public PlayedCardsCond()
	{
		cards = new List<Card>();
		op = ConditionOptionsOperator.AllOptions;
		minimumCardsPlayed = 0;
		maximumCardsPlayed = 0;
		stillActive = false;
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		int playedCards = 0;

		// Basic checks
		if (cards == null || cards.Count == 0 ||
			maximumCardsPlayed < minimumCardsPlayed ||
			cardSide == null || sc == null)
		{
			return false;
		}

		// Go thru all registered Cards in the Scenario
		for(int c = 0; c < sc.Cards.count; ++c)
		{
			Card sc_c = sc.Cards[c];
			if (sc_c != null && cards.Contains(sc_c))
			{
				// This card was played
				if (sc_c.LastPlayTurn != -1)
				{
					// Should we check just for active Cards?
					if (stillActive)
					{
						if (sc_c.IsActive)
						{
							++playedCards;
						}
					}
					else
					{
						++playedCards;
					}
				}
			}
		}

		// Evaluate
		switch (op)
		{
			case ConditionOptionsOperator.AllOptions:
				if (playedCards != cards.Count)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.AnyOption:
				if (playedCards == 0)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.InRange:
				if (playedCards < minimumCardsPlayed || playedCards > maximumCardsPlayed)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.NoneOption:
				if (playedCards > 0)
				{
					return false;
				}
				break;
		}

        return true;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// A missing list leaves cards empty, which evaluate treats as false.
		List<Guid> cardIds = ParserUtil.GetGuidList(parser, "cardIds"); // No default, this should have cards

		if (cardIds != null)
		{
			for(int i = 0; i < cardIds.Count; ++i)
			{
				this.cards.Add(new Card(cardIds[i]));
			}
		}

		op = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "operator", ""),
			ConditionOptionsOperator.AllOptions
			);

		if(op == ConditionOptionsOperator.InRange)
		{
			minimumCardsPlayed = ParserUtil.GetInt32(parser, "minCardsPlayed", 0);
			maximumCardsPlayed = ParserUtil.GetInt32(parser, "maxCardsPlayed", 0);
		}

		// NoneOption leaves stillActive false, so every played card counts.
		if(op != ConditionOptionsOperator.NoneOption)
		{
			stillActive = ParserUtil.GetBoolean(parser, "stillActive", false);
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for(int i = 0; i < cards.Count; ++i)
		{
			// Cards not found by id are removed below.
			cards[i] = sc.Cards[cards[i].id];
		}

		cards.RemoveAll(e => e == null);
	}
}
