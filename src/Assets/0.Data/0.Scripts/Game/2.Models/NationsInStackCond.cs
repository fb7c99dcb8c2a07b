using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

/// <summary>
/// Checks which listed Nations appear among the units of one battle stack, picked relative to the
/// card's side, and tests that count with op.
/// </summary>
public class NationsInStackCond : GameEventCondition
{

	public CardPlaySide stackSide { get; protected set; }            //!< Side for the stack of Nations that must be checked
	public List<Nation> requiredNations { get; protected set; }     //!< List of Nations to be checked in the played card's side stack
	public ConditionOptionsOperator op { get; protected set; }   //!< How to check: all options, any of the options or none
																 //! The minimum number of Nations that must match the condition (only for @c op = InRange)
	public int minNumberNations { get; protected set; }
	//! The maximum number of Nations that can match the condition (only for @c op = InRange)
	public int maxNumberNations { get; protected set; }

    public NationsInStackCond()
	{
		maxNumberNations = 0;
		minNumberNations = 0;
		requiredNations = new List<Nation>();
		op = ConditionOptionsOperator.AllOptions;
		stackSide = CardPlaySide.SideSelf;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// Stack side
		stackSide = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "side"),
			CardPlaySide.SideSelf
			);

		// Nations
		List<Guid> nationIds = ParserUtil.GetGuidList(parser, "nationIds", new List<Guid>());
		if (nationIds != null)
		{
			for (int i = 0; i < nationIds.Count; i++)
			{
				// Each entry holds only an id until updateIdModels swaps it for the scenario's
				// Nation.
				this.requiredNations.Add(new Nation(nationIds[i]));
			}
		}

		op = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "condition"),
			ConditionOptionsOperator.AllOptions
			);

		// min and max are read only for InRange, so other operators keep them at 0.
		if (op == ConditionOptionsOperator.InRange)
		{
			minNumberNations = ParserUtil.GetInt32(parser, "min", 0);
			maxNumberNations = ParserUtil.GetInt32(parser, "max", 0);
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for (int i = 0; i < requiredNations.Count; ++i)
		{
			// An id with no scenario Nation becomes null here and is dropped below.
			requiredNations[i] = sc.NationSides.nationFor(requiredNations[i].id);
		}

		requiredNations.RemoveAll(e => e == null);
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)	
	{
		if (bc == null)
		{
			return false;
		}

		// Get the sides for the battle
		NationSide atkSide = bc.Attacker?.nationSide;
		NationSide defSide = bc.Defender?.nationSide;

		// Select the right stack according to the event Nation and the stack side
		UnitStack stack;
		// SideSelf takes the card side's own stack; any other value takes the opposing stack.
		if (stackSide == CardPlaySide.SideSelf)
		{
			if(cardSide == atkSide)
			{
				stack = bc.AttackerActualUnits;
			}
			else if(cardSide == defSide)
			{
				stack = bc.DefenderActualUnits;
			}
			else
			{
				return false;			// Not a battle
			}
		}
		else
		{
			if (cardSide == atkSide)
			{
				stack = bc.DefenderActualUnits;
			}
			else if (cardSide == defSide)
			{
				stack = bc.AttackerActualUnits;
			}
			else
			{
				return false;			// Not a battle
			}
		}

		// Find the all stack Nations that match any of the required Nations and the number of different nations
		List<Nation> matchingNations = new List<Nation>();
		List<Nation> diffNations = new List<Nation>();
		for(int i = 0; i < stack.count; ++i)
		{
			Nation n = stack[i].Nation;

			// Matching Nation
			if(!matchingNations.Contains(n) && requiredNations.Contains(n))
			{
				matchingNations.Add(n);
			}

			// Different Nations
			if(!diffNations.Contains(n))
			{
				diffNations.Add(n);
			}
		}

		// Evaluate
		switch(op)
		{
			case ConditionOptionsOperator.AllOptions:
				// With no required Nations, AllOptions and NoneOption are both true.
				return matchingNations.Count == requiredNations.Count;

			case ConditionOptionsOperator.AnyOption:
				return matchingNations.Count > 0;

			case ConditionOptionsOperator.InRange:
				// Bounds are inclusive; the 0..0 default passes only when no required Nation is in
				// the stack.
				return matchingNations.Count >= minNumberNations && matchingNations.Count <= maxNumberNations;

			case ConditionOptionsOperator.NoneOption:
				return matchingNations.Count == 0;

			default:
				return false;
		}
	}	
}
