using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Counts the listed events that have been played, optionally only those still active, and tests
/// that count with op.
/// </summary>
public class OccurredEventsCond : GameEventCondition
{

	public List<ScenarioEvent> events { get; protected set; }		//!< List of Events to be evaluated
	public ConditionOptionsOperator op { get; protected set; }					//!< Operator for evaluation: all options, any of the options, or none
																//!< Number of Events that must have occurred (min)
	public int minimumEventsOccurred { get; protected set; }
	//! Number of Events that must have occurred (max)
	public int maximumEventsOccurred { get; protected set; }
	//! Indicates if the event is still active
	public bool stillActive { get; protected set; }

    public OccurredEventsCond()
	{
		events = new List<ScenarioEvent>();
		op = ConditionOptionsOperator.AllOptions;
		minimumEventsOccurred = 0;
		maximumEventsOccurred = 0;
		stillActive = false;
	}

	public override bool evaluate(NationSide eventSide, ScenarioController sc, BattleController bc)
	{
		int occurredEvents = 0;

		// Basic checks
		if (events == null || events.Count == 0 ||
			maximumEventsOccurred < minimumEventsOccurred ||
			eventSide == null || sc == null)
		{
			return false;
		}

		// Go thru all registered Events in the Scenario
		for (int i = 0; i < sc.Events.Count; ++i)
		{
			ScenarioEvent se = sc.Events[i];
			if (se != null && events.Contains(se))
			{
				// This event happened
				if (se.LastPlayTurn != -1)
				{
					// Should we check just for active Events?
					if (stillActive)
					{
						if (se.IsActive)
						{
							occurredEvents += 1;
						}
					}
					else
					{
						occurredEvents += 1;
					}
				}
			}
		}

		// Evaluate
		switch (op)
		{
			case ConditionOptionsOperator.AllOptions:
				if (occurredEvents != events.Count)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.AnyOption:
				if (occurredEvents == 0)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.InRange:
				if (occurredEvents < minimumEventsOccurred || occurredEvents > maximumEventsOccurred)
				{
					return false;
				}
				break;

			case ConditionOptionsOperator.NoneOption:
				if (occurredEvents > 0)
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

		// A missing list leaves events empty, which evaluate treats as false.
		List<Guid> eventIds = ParserUtil.GetGuidList(parser, "eventIds");	// No default, this should have events
		if(eventIds != null)
		{
			for(int i = 0; i < eventIds.Count; ++i)
			{
				this.events.Add(new ScenarioEvent(eventIds[i]));
			}
		}

		op = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "operator", ""),
			ConditionOptionsOperator.AllOptions
			);

		if(op == ConditionOptionsOperator.InRange)
		{
			minimumEventsOccurred = ParserUtil.GetInt32(parser, "minEventsOccurred", 0);
			maximumEventsOccurred = ParserUtil.GetInt32(parser, "maxEventsOccurred", 0);
		}

		// NoneOption never reads stillActive, so it counts every played event, active or not.
		if(op != ConditionOptionsOperator.NoneOption)
		{
			stillActive = ParserUtil.GetBoolean(parser, "stillActive", false);
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for (int i = 0; i < events.Count; ++i)
		{
			// Events not found by id are removed below.
			events[i] = sc.Events[events[i].id];
		}

		events.RemoveAll(e => e == null);
	}
}
