/*
 * Removes listed cards from the game, optionally limited to cards already in play or to cards
 * never played. canBeAppliedImpl works on a copy of canceledCards and drops cards already removed,
 * cards failing the activity filter, and the event's own card. What remains becomes targets, and
 * setting both filters rejects the effect. applyImpl re-checks each target and marks it removed.
 * It then takes the card out of the owner's hand or deck, or deactivates it, and appends whatever
 * the event activator reports from deactivating effects.
 */
using System.Collections.Generic;
using System.Linq;

public class RemoveCardsEffect : GameEventEffect
{
    public List<Card> canceledCards { get; protected set; }
    public bool onlyIfActive { get; protected set; }
    public bool onlyIfNotActive { get; protected set; }

    public RemoveCardsEffect()
    {
        canBeAppliedInBattle = true;
        canceledCards = null;
        onlyIfActive = false;
        onlyIfNotActive = false;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (canceledCards == null)
        {
            return false;
        }
        if (onlyIfNotActive && onlyIfActive)
        {
            return false;
        }
        // The copy leaves canceledCards itself unchanged. Example: with A active, B inactive, C
        // already removed and onlyIfActive set, targets end up holding only A.
        List<Card> cards = new List<Card>(canceledCards);
        cards.RemoveAll(c => c.isRemovedFromGame);
        if (onlyIfNotActive)
        {
            cards.RemoveAll(c => c.IsActive);
        }
        else if (onlyIfActive)
        {
            cards.RemoveAll(c => !c.IsActive);
        }
        // if the game event is a card, remove it from the targets, because it will be removed when the game event is removed
        if (cards.Contains(evt as Card))
        {
            cards.Remove(evt as Card);
        }
        if (cards.Count == 0)
        {
            return false;
        }
        targets = cards;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> fbs = new List<GEEFeedback>();
        List<Card> removedCards = new List<Card>();
        // The filters run again, so a card that was removed or changed activity since
        // canBeAppliedImpl is skipped.
        for (int i = 0; i < targets.Count; i++)
        {
            Card card = targets[i] as Card;
            if (card == null || card.isRemovedFromGame)
            {
                continue;
            }
            if (onlyIfNotActive && card.IsActive)
            {
                continue;
            }
            if (onlyIfActive && !card.IsActive)
            {
                continue;
            }
            removedCards.Add(card);
            card.isRemovedFromGame = true;
            Player p = sc.Players.with(card.Side);
            if (p != null)
            {
                // An inactive card is taken from the hand first, or else from the deck. An active
                // card is deactivated both by its player and by the event activator.
                if (!card.IsActive)
                {
                    // move from hand or deck
                    if (p.cardsInHand.contains(card))
                    {
                        p.cardsInHand.removeCard(card);
                    }
                    else if (p.deck.contains(card))
                    {
                        p.deck.removeCard(card);
                    }
                }
                else
                {
                    p.deactivateCard(card, true);
                    GameEventActivator.Instance.DeactivateEvent(card);
                }
            }
        }
        if (removedCards.Count > 0)
        {
            GEEFeedback fb = new GEEFeedback(GEEFeedbackType.RemovedCards, removedCards, this);
            fbs.Add(fb);
        }
        fbs.AddRange(GameEventActivator.Instance.DeactivateEffects(sc, bc));
        return fbs;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        // The flags come from "neverPlayed" and "alreadyPlayed". Both default to false, which
        // means no activity filter.
        canceledCards = Util.createModelListFromDict<Card>(paramsDict, "cardIds", canceledCards);
        onlyIfNotActive = ParserUtil.GetBoolean(paramsDict, "neverPlayed", false);
        onlyIfActive = ParserUtil.GetBoolean(paramsDict, "alreadyPlayed", false);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (canceledCards != null)
        {
            for (int i = 0; i < canceledCards.Count; i++)
            {
                canceledCards[i] = sc.Cards[canceledCards[i].id];
            }
            // Cards whose ids no longer resolve are dropped after the lookup.
            canceledCards.RemoveAll(e => e == null);
        }
    }
}
