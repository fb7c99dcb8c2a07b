/*
 * Player button variant that also shows a card count as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryPlayerButtonCards : SummaryPlayerButton
{
    public Text cardsText;

    public void setCardsCount(int number)
    {
        if(cardsText != null)
        {
            cardsText.text = number.ToString();
        }
    }
}
