/*
 * Builds and applies an effect that cancels configured cards and scenario events.
 * fromDictionaryImpl reads the target lists and the activity filters, and updateIdModelsImpl swaps
 * the id-only models for the scenario's instances. canBeAppliedImpl filters copies of those lists
 * and stores the result in targets. applyImpl walks targets, deactivates what is still active, and
 * marks every target it keeps with HasNoEffect. It returns one feedback for cards, one for events,
 * and then the activator's own feedback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that cancels a list of cards and scenario events. */
public class CancelCardsEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** List of cards which will be canceled. */
    public List<Card> canceledCards { get; protected set; }
    /** List of events which will be canceled. */
    public List<ScenarioEvent> canceledEvents { get; protected set; }
    /** Applies effect only if one of targeted cards is still being played. */
    public bool onlyIfCardActive { get; protected set; }
    /** Applies effect only if one of targeted cards isn't being played. */
    public bool onlyIfCardNotActive { get; protected set; }
    /** Applies effect only if one of targeted events is still active. */
    public bool onlyIfEventActive { get; protected set; }
    /** Applies effect only if one of targeted events isn't active anymore. */
    public bool onlyIfEventNotActive { get; protected set; }
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    /** Constructor.*/
    public CancelCardsEffect() : base()
    {
        // Both lists start null, so canBeAppliedImpl returns false until fromDictionaryImpl fills
        // at least one of them.
        canBeAppliedInBattle = true;
        canceledCards = null;
        canceledEvents = null;
        onlyIfCardNotActive = false;
        onlyIfCardActive = false;
        onlyIfEventNotActive = false;
        onlyIfEventActive = false;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (canceledCards == null && canceledEvents == null) return false;

        // Works on a copy so the configured list is left intact. Only the filtered copy ends up in
        // targets.
        var actualCards = canceledCards != null ? new List<Card>(canceledCards) : new List<Card>();
        if (onlyIfCardActive)
        {
            actualCards.RemoveAll(c => !c.IsActive);
        }
        // If both card flags are set, the two passes together remove every card.
        if (onlyIfCardNotActive)
        {
            actualCards.RemoveAll(c => c.IsActive);
        }
        // Drops the effect's own evt when it is one of the targets. Example: cards [A active, B
        // inactive, evt card C active] with onlyIfCardActive gives [A, C], and this step leaves
        // [A].
        if (actualCards.Contains(evt as Card))
        {
            actualCards.Remove(evt as Card);
        }

        var actualEvents = canceledEvents != null ? new List<ScenarioEvent>(canceledEvents) : new List<ScenarioEvent>();
        if (onlyIfEventActive)
        {
            actualEvents.RemoveAll(e => !e.IsActive);
        }
        if (onlyIfEventNotActive)
        {
            actualEvents.RemoveAll(e => e.IsActive);
        }
        if (actualEvents.Contains(evt as ScenarioEvent))
        {
            actualEvents.Remove(evt as ScenarioEvent);
        }

        // With nothing left after filtering, the effect is rejected and targets keeps its previous
        // value.
        if (actualCards.Count == 0 && actualEvents.Count == 0) return false;

        // targets is rebuilt on each check, and applyImpl reads it. canBeAppliedImpl must
        // therefore run before applyImpl.
        targets = new List<AbstractGameEvent>();
        foreach (Card c in actualCards) targets.Add(c);
        foreach (ScenarioEvent e in actualEvents) targets.Add(e);
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> feedbacks = new List<GEEFeedback>();
        List<Card> actualCards = new List<Card>();
        List<ScenarioEvent> actualEvents = new List<ScenarioEvent>();

        for(int i = 0; i < targets.Count; i++)
        {
            Card card = targets[i] as Card;
            if(card != null)
            {
                // The activity filters are checked again here, because a target's state may have
                // changed since canBeAppliedImpl built targets.
                if ( (onlyIfCardNotActive && card.IsActive)
                    || ( onlyIfCardActive &&  !card.IsActive) ) continue;

                // Only active cards are deactivated and reported in feedback. An inactive card
                // that passes the filters is only marked HasNoEffect.
                if (card.IsActive)
                {
                    actualCards.Add(card);

                    // If no player matches card.Side, the card is still reported and marked, but
                    // it is not deactivated.
                    var player = sc.Players.with(card.Side);
                    if(player != null)
                    {
                        // The second argument is true only for cards whose discardMode is
                        // DiscOneShot.
                        player.deactivateCard(card, card.discardMode == CardDiscardMode.DiscOneShot);
                        GameEventActivator.Instance.DeactivateEvent(card);
                    }
                }
                card.HasNoEffect = true;
            }

            ScenarioEvent evt = targets[i] as ScenarioEvent;
            if (evt != null)
            {
                if ((onlyIfEventNotActive && evt.IsActive)
                    || (onlyIfEventActive && !evt.IsActive)) continue;

                // An inactive event is not deactivated or reported. It is only flagged below.
                if (evt.IsActive)
                {
                    actualEvents.Add(evt);

                    GameEventActivator.Instance.DeactivateEvent(evt);
                }
                evt.HasNoEffect = true;
            }
        }

        if(actualCards.Count > 0)
        {
            GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.CanceledCards, actualCards, this);
            feedbacks.Add(feedback);
        }

        if (actualEvents.Count > 0)
        {
            GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.CanceledEvents, actualEvents, this);
            feedbacks.Add(feedback);
        }
        
        // Runs once after all targets are handled. Its feedback is appended after the cancel
        // feedbacks.
        feedbacks.AddRange(GameEventActivator.Instance.DeactivateEffects(sc, bc));
            
        return feedbacks;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        // When loading a save nothing is read here, so the lists and flags keep their constructor
        // values.
        if(fromSave) return true;

        canceledCards = Util.createModelListFromDict<Card>(paramsDict, "cardIds", canceledCards);
        canceledEvents = Util.createModelListFromDict<ScenarioEvent>(paramsDict, "eventIds", canceledEvents);

        // The key names differ from the property names: "neverPlayed" sets onlyIfCardNotActive and
        // "alreadyPlayed" sets onlyIfCardActive.
        onlyIfCardNotActive = ParserUtil.GetBoolean(paramsDict, "neverPlayed", false);
        onlyIfCardActive = ParserUtil.GetBoolean(paramsDict, "alreadyPlayed", false);
        onlyIfEventNotActive = ParserUtil.GetBoolean(paramsDict, "eventNotActive", false);
        onlyIfEventActive = ParserUtil.GetBoolean(paramsDict, "eventActive", false);

        return true;
    }
	
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if(canceledCards != null)
        {
            // Replaces each parsed model with the scenario instance that has the same id. Entries
            // that resolve to null are removed afterwards.
            for (int i = 0; i < canceledCards.Count; i++)
                canceledCards[i] = sc.Cards[canceledCards[i].id];

            canceledCards.RemoveAll(e => e == null);
        }
        if (canceledEvents != null)
        {
            for (int i = 0; i < canceledEvents.Count; i++)
                canceledEvents[i] = sc.Events[canceledEvents[i].id];

            canceledEvents.RemoveAll(e => e == null);
        }
    }
    #endregion
}
