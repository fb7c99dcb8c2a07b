/*
 * Moves the scenario's last turn as a game event effect. canBeAppliedImpl only needs either an
 * absolute last turn or a relative turn count from fromDictionaryImpl. applyImpl turns that into a
 * turn number and records it as a permanent, non-removable SetLastTurn modifier on the current
 * scenario state. It then reports a single GameDurationChanged feedback.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetGameDurationEffect : GameEventEffect
{
	/// <summary>
	/// -1 means no absolute last turn was configured. Any value above it takes precedence over
	/// remainingTurns in applyImpl.
	/// </summary>
	private int lastTurn;
	private GameEventEffectValueChange remainingTurns;

	public bool hideLastTurn { get; private set; }

	public SetGameDurationEffect() {
		lastTurn = -1;
		remainingTurns = null;
		hideLastTurn = false;
		duration = new GameEventEffectDuration(GameEventEffectDurationType.Permanent);
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, 
	                                         GameEventEffectTargetType prevTargetType) {
		return (lastTurn > -1 || remainingTurns != null);
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc) {
		int turn_to_set;
		if (lastTurn > -1) {
			turn_to_set = lastTurn;
		} else {
			// Relative case: at turn 10, with remainingTurns yielding 5, the last turn becomes 15.
			turn_to_set = sc.CurrentTurn + remainingTurns.getValue();
		}

		// If the last turn to set is already reached, reset to last current turn
		if (turn_to_set < sc.CurrentTurn) {
			// Clamping keeps the game from ending in the past. An absolute lastTurn of 8 applied
			// at turn 10 becomes 10.
			turn_to_set = sc.CurrentTurn;
		}

		// Modify last turn for current scenario
		Modificator m = new Modificator(ModificatorEffectType.SetLastTurn, ModificatorType.Alteration,
		                                ModificatorDurationType.Permanent, getModificatorDesc(evt.name),
		                                turn_to_set, true);
		m.SetOriginObject(this);
		m.removable = false;
		sc.Current.AddModifier(m);

		// Also add also modified models
		modifiedModels = new List<ScenarioModel>() { sc.Current };

		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.GameDurationChanged, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave) {
		if (fromSave) {
			if (paramsDict.ContainsKey("modifiedModels")) {
				modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels");
			}
		} else {
			lastTurn = ParserUtil.GetInt32(paramsDict, "lastTurn", lastTurn);
			if (paramsDict.ContainsKey("remainingTurns")) {
				remainingTurns = new GameEventEffectValueChange();
				remainingTurns.fromDictionary((Dictionary<string, object>)paramsDict["remainingTurns"]);
			}
			hideLastTurn = ParserUtil.GetBoolean(paramsDict, "hideLastTurn", hideLastTurn);
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc) {
		if (modifiedModels != null) {
			List<Unit> updated = new List<Unit>();
			Unit u;
			Unit tmp;
			for (int i = 0; i < modifiedModels.Count; i++) {
				u = modifiedModels[i] as Unit;
				tmp = sc.Units[u.id];
				if (tmp != null){
					updated.Add(tmp);
				}
			}
			modifiedModels = updated;
		}
	}
}
