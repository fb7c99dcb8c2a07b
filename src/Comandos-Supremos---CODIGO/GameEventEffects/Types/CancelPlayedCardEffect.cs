/*
 * Cancels one random card that the current player played in the current turn and phase. It applies
 * only when that player's side differs from the side of the effect's evt. The card is deactivated
 * through its owning player and the activator, then reported in a CanceledCards feedback, followed
 * by the activator's DeactivateEffects feedback.
 */
using UnityEngine;
using System.Collections.Generic;

/** A GameEventEffect that cancels a random card played this phase by the current player, when that player is not the event's side. */
public class CancelPlayedCardEffect : GameEventEffect
{
    //=====================================
    // INIT
    //=====================================
    #region init
    /** Constructor.*/
    public CancelPlayedCardEffect() : base()
    {
        canBeAppliedInBattle = true;
        canBeAppliedInSiege = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (sc == null) return false;
        // The effect never cancels cards played by the side that owns the event.
        if (sc.Players.current.nationSide == evt.Side) return false;
        if (Util.isNullOrEmpty(sc.Cards.cardsPlayed(sc.Players.current.nationSide, sc.Current.currentTurn, sc.Phases.currentPhaseType, true, true))) return false;

        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> feedbacks = new List<GEEFeedback>();

        // Repeats the query from canBeAppliedImpl, which must have confirmed the result is not
        // empty. Otherwise getRandomCard has nothing to pick from.
        Card card = sc.Cards.cardsPlayed(sc.Players.current.nationSide, sc.Current.currentTurn, sc.Phases.currentPhaseType, true, true).getRandomCard();
        
        var player = sc.Players.with(card.Side);
        if (player != null)
        {
            player.deactivateCard(card, card.discardMode == CardDiscardMode.DiscOneShot);
            GameEventActivator.Instance.DeactivateEvent(card);
        }

        // The card is reported even when no player matched its side and it was not deactivated.
        GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.CanceledCards, new List<Card>() { card }, this);
        feedbacks.Add(feedback);

        feedbacks.AddRange(GameEventActivator.Instance.DeactivateEffects(sc, bc));

        return feedbacks;
    }
    #endregion
}
