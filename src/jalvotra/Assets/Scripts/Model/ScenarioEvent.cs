/*
 * A scenario event that can be limited to AI or human players and marked as unlisted or recurrent,
 * on top of the base game event. These extra settings are read only from scenario data, not from
 * saves.
 */
using System;
using System.Collections.Generic;

public class ScenarioEvent : AbstractGameEvent
{
  public GameEventTargetPlayerType playerTarget;

  public bool notListed;
  public bool recurrent;

  public ScenarioEvent(Guid id) : base(id)
  { }

  public override bool UpdatePlayableState(ScenarioController sc, BattleController bc, GamePhaseType phaseType, bool ignoreCurrentPlayer)
  {
    // An AI-only event is unplayable on a human turn, and a human-only one on a computer turn.
    // Both, or any other target, defers entirely to the base check.
    if ((this.playerTarget == GameEventTargetPlayerType.AI && GM.currentPlayer.isHuman) || (this.playerTarget == GameEventTargetPlayerType.Human && GM.currentPlayer.isComputer))
    {
      return false;
    }
    return base.UpdatePlayableState(sc, bc, phaseType, ignoreCurrentPlayer);
  }

/**
 * Reads Object (of IDs and Enumeration types) from the given serialized dictionary
 */
  public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
  {
    if (!base.fromDictionary(parser, fromSave))
      return false;
    // Target and flags are taken only from scenario data. A missing target falls back to Both,
    // while the flags keep their current values.
    if (!fromSave)
    {
      this.playerTarget = EnumTypes.str2EnumType<GameEventTargetPlayerType>(ParserUtil.GetString(parser, "target", ""), GameEventTargetPlayerType.Both);
      this.notListed = ParserUtil.GetBoolean(parser, "notListed", this.notListed);
      this.recurrent = ParserUtil.GetBoolean(parser, "recurrent", this.recurrent);
    }
    return true;
  }

  public static ScenarioEvent EmptyEvent
  {
    get
    {
      // Creates a new instance on every access, so callers never share one.
      return new ScenarioEvent(Guid.Empty);
    }
  }
}
