/*
 * Shows which cards each player played this phase. One toggle button is made per player, the
 * current player's first and the rest in GM.players order, each labelled with that player's
 * played-card count. Picking a button clears cardsRoot and rebuilds it with that player's cards.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUISummaryCards : GUISummaryComponent
{
    public Transform sidesRoot;
    public Transform cardsRoot;
    public GUICardFront cardPrefab;
    public SummaryPlayerButtonCards playerButtonPrefab;
    public ToggleGroup playersToggleGroup;

    /// <summary>
    /// The player whose cards are shown; onPlayerSelected ignores a repeat selection of it.
    /// </summary>
    private Player pSelectedPlayer;

    protected override void initImpl()
    {
        if (sidesRoot != null
            && playerButtonPrefab != null)
        {
            int i, count = GM.players.count;

            Player player = GM.currentPlayer;
            SummaryPlayerButtonCards instance = Instantiate<SummaryPlayerButtonCards>(playerButtonPrefab);
            SummaryPlayerButtonCards firstInstance = instance;
            instance.init(player, playersToggleGroup, true, onPlayerSelected);
            instance.setCardsCount(pPhase.numPlayedCards(player));
            instance.transform.SetParent(sidesRoot, false);

            for (i = 0; i < count; i++)
            {
                player = GM.players[i];
                // Skips the current player, whose button was already made first.
                if (player != GM.currentPlayer)
                {
                    instance = Instantiate<SummaryPlayerButtonCards>(playerButtonPrefab);
                    instance.init(player, playersToggleGroup, false, onPlayerSelected);
                    instance.setCardsCount(pPhase.numPlayedCards(player));
                    instance.transform.SetParent(sidesRoot, false);
                }
            }

            // Selects the current player's button in the shared toggle group.
            firstInstance.select();
        }
    }

    void onPlayerSelected(Player player)
    {
        if (player == null || player == pSelectedPlayer)
            return;

        pSelectedPlayer = player;
        List<Card> cards = null;
        // A player with no entry gets an empty list, which clears the cards shown.
        if (pPhase.playedCards.ContainsKey(pSelectedPlayer))
        {
            cards = pPhase.playedCards[pSelectedPlayer];
        }

        if (cards == null)
            cards = new List<Card>();
        
        if (cardsRoot != null)
        {
            int i, count = cardsRoot.childCount;
            // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild(i)
            // stay valid throughout this loop.
            for (i = 0; i < count; i++)
            {
                Destroy(cardsRoot.GetChild(i).gameObject);
            }

            count = cards.Count;
            Card card;
            for (i = 0; i < count; i++)
            {
                card = cards[i];
                if (card != null)
                {
                    GUICardFront cardFront = Instantiate<GUICardFront>(cardPrefab);
                    cardFront.setCard(card);
                    cardFront.transform.SetParent(cardsRoot, false);
                    cardFront.gameObject.name = string.Format("Card_{0}", card.name);
                }
            }
        }
    }
}
