/*
 * Info strip of the battle summary showing per-side panic, hit, death and card counts, the
 * connection icon and two card buttons. Button clicks go through onAtkCardsClicked and
 * onDefCardsClicked, which light only the clicked side's glow and raise the matching event;
 * unselectCardButtons turns both glows off when the cards window closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleSummaryInfoLine : MonoBehaviour
{
    public event CommonDelegates.VoidDelegate OnAttackerCardsClickedEvent;
    public event CommonDelegates.VoidDelegate OnDefenderCardsClickedEvent;

    public Text atkPanicText;
    public Text atkHitsText;
    public Text atkDeathText;
    public Text atksCards;

    public Text defPanicText;
    public Text defHitsText;
    public Text defDeathText;
    public Text defCards;

    public Button atkCardsButton;
    public Button defCardsButton;

    public GameObject atkCardsButtonGlow;
    public GameObject defCardsButtonGlow;

    public RawImage connection;
    public RawImage atkCardsIcon;
    public RawImage defCardsIcon;

    public TooltipComponent connectionTT;

    private void Awake()
    {
        // Both sides use the same scenario card icon.
        atkCardsIcon.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconCards));
        defCardsIcon.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconCards));
    }

    /// <summary>
    /// Any role other than Attacker or Defender changes nothing; a side with zero cards gets a
    /// non-interactable card button.
    /// </summary>
    public void setPlayerInfo(BattleRole role, int numPanics, int numHits, int numDeaths, int numCards)
    {
        if (role == BattleRole.Attacker)
        {
            if (atkPanicText != null)
                atkPanicText.text = numPanics.ToString();

            if (atkHitsText != null)
                atkHitsText.text = numHits.ToString();

            if (atkDeathText != null)
                atkDeathText.text = numDeaths.ToString();

            if (atksCards != null)
                atksCards.text = numCards.ToString();

            if (atkCardsButton != null)
                atkCardsButton.interactable = numCards > 0;
        }
        else if (role == BattleRole.Defender)
        {
            if (defPanicText != null)
                defPanicText.text = numPanics.ToString();

            if (defHitsText != null)
                defHitsText.text = numHits.ToString();

            if (defDeathText != null)
                defDeathText.text = numDeaths.ToString();

            if (defCards != null)
                defCards.text = numCards.ToString();

            if (defCardsButton != null)
                defCardsButton.interactable = numCards > 0;
        }
    }

    public void setConnection(RegionConnection conn)
    {
        // The icon is made fully transparent when there is no connection, its type is NONE, or the
        // asset manager reports an error after loading.
        if (connection != null && conn != null && conn.naturalType != NaturalType.NONE)
        {
            connection.texture = MonoSingleton<AssetManager>.Instance.loadTexture(conn.iconPath);

            if (MonoSingleton<AssetManager>.Instance.hadError)
            {
                connection.color = new Color(0, 0, 0, 0);
            }
        }
        else if (connection != null)
        {
            connection.color = new Color(0, 0, 0, 0);
        }

        if (connectionTT != null && conn != null && conn.naturalType != NaturalType.NONE)
        {
            // The tooltip key is the shared prefix followed by the enum name of the natural type,
            // which is then localized and prefixed with the localized connection label.
            string nType = string.Format("{0}{1}", SharedData.locaNaturalTypePrefix, conn.naturalType);
            connectionTT.SetText(string.Format("{0}: {1}", L.str("General_Connection"), L.str(nType)));
        }
    }

    public void onAtkCardsClicked()
    {
        // The glow marks the selected side; the other side's glow is cleared before the event
        // fires.
        if (atkCardsButtonGlow != null)
        {
            atkCardsButtonGlow.SetActive(true);
        }

        if (defCardsButtonGlow != null)
        {
            defCardsButtonGlow.SetActive(false);
        }
        
        // GUIBattleSummary handles this by opening the cards the attacker played.
        OnAttackerCardsClickedEvent?.Invoke();
    }

    public void onDefCardsClicked()
    {
        if (atkCardsButtonGlow != null)
        {
            atkCardsButtonGlow.SetActive(false);
        }

        if (defCardsButtonGlow != null)
        {
            defCardsButtonGlow.SetActive(true);
        }
        
        OnDefenderCardsClickedEvent?.Invoke();
    }

    public void unselectCardButtons()
    {
        if (atkCardsButtonGlow != null)
        {
            atkCardsButtonGlow.SetActive(false);
        }

        if (defCardsButtonGlow != null)
        {
            defCardsButtonGlow.SetActive(false);
        }
    }
}
