/*
 * Cards window for the battle summary: setCards replaces the children under cardsRoot with one
 * instantiated card front per non-null card, open shows the window, and close hides it and raises
 * OnClosedEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIBattleSummaryCards : MonoBehaviour
{
    public event CommonDelegates.VoidDelegate OnClosedEvent;

    public GUICardFront cardPrefab;
    public Transform cardsRoot;

    public void setCards(List<Card> deck)
    {
        // A null root or empty deck returns before clearing, so the previous cards stay.
        if (cardsRoot == null || ListUtil.isNullOrEmpty(deck))
            return;

        int cardCount = cardsRoot.childCount;
        for (int i = 0; i < cardCount; i++)
        {
            Destroy(cardsRoot.GetChild(i).gameObject);
        }

        cardCount = deck.Count;

        for (int i = 0; i < cardCount; i++)
        {
            Card card = deck[i];
            if (card != null)
            {
                GUICardFront c = Instantiate(cardPrefab);
                c.setCard(card);
                c.transform.SetParent(cardsRoot, false);
                c.gameObject.name = $"Card_{card.name}";
            }
        }
    }

    public void open()
    {
        gameObject.SetActive(true);
    }

    public void close()
    {
        gameObject.SetActive(false);
        OnClosedEvent?.Invoke();
    }
}
