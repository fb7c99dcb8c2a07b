/*
 * Builds the end-of-game results window from the scenario controller. Start colors and titles it
 * by the outcome type. setContent then plays a sole winner's nation victory theme and adds one
 * entry per winner and one per loser. The victory-level label comes from getVictoryLevel, which
 * finds the winning condition listing the player's side. For score conditions, that label grades
 * the player's victory-point lead against the nation's winning score through
 * getLabelOnVictoryRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameResultWindow : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private MeshGradient titleGradient;
    [SerializeField]
    private GameObject contentRootLine1;
    [SerializeField]
    private GameObject contentRootLine2;

    private Color victoryColor = Color.green;
    private Color drawColor = Color.yellow;
    private Color allLostColor = Color.red;

    private void Start()
    {
        ScenarioController scenarioController = GM.sc;

        //handle title
        if (title != null && titleGradient != null)
        {
            // Outcome types not listed in the switch leave the title text unchanged and the
            // gradient white.
            Color c = Color.white;

            switch (scenarioController.Current.outcomeType)
            {
                case GameOutcomeType.Won:
                case GameOutcomeType.WonLastSurvivor:
                    c = victoryColor;
                    title.text = L.str("EndGamePanel_Victory");
                    break;
                case GameOutcomeType.AllPlayersLost:
                    c = allLostColor;
                    title.text = L.str("EndGamePanel_AllPlayersLost");
                    break;
                case GameOutcomeType.Draw:
                    c = drawColor;
                    title.text = L.str("EndGamePanel_Draw");
                    break;
                default:
                    break;
            }

            // The gradient runs from the full outcome color to the same color at half opacity.
            titleGradient.startColor = c;
            c.a = 0.5f;
            titleGradient.endColor = c;
        }

        setContent();
    }

    private void setContent()
    {
        // Both content rows must be assigned; otherwise no entries are built and no victory theme
        // is played.
        if (contentRootLine1 == null || contentRootLine2 == null)
            return;

        ScenarioController sc = GM.sc;
        Player[] winners = sc.Players.winners;

        //handle victory theme
        if (winners.Length == 1)
        {
            // The theme plays only with exactly one winner, and the current music is stopped and
            // replaced only when that theme is not already playing.
            Player winningPlayer = winners[0];
            if (winningPlayer != null)
            {
                string nationVictoryTheme = winningPlayer.nationSide?.victoryTheme;
                if (TextUtil.isNotEmpty(nationVictoryTheme))
                {
                    if (!MonoSingleton<SoundManager>.Instance.isPlayingMusic(nationVictoryTheme))
                    {
                        SM.stop(AudioType.SOUND_MUSIC, true);
                        // The clip path is the scenario music folder plus the theme name, with an
                        // .ogg extension, and SM.play is passed as the callback.
                        SM.loadAudioClip(SystemUtil.combinePath(PathGameData.PathToScenarioMusic(GM.currentScenario), nationVictoryTheme), ".ogg", AudioType.SOUND_MUSIC, SM.play);
                    }
                }
            }
        }

        // A draw uses the draw entry prefab for the winners' row; every other outcome uses the win
        // entry prefab.
        string prefabToLoad = sc.Current.outcomeType == GameOutcomeType.Draw ?
            PathGameData.PrefabsEndGameDrawEntry : PathGameData.PrefabsEndGameWinEntry;

        for (int i = 0; i < winners.Length; i++)
        {
            Player player = winners[i];

            GameObject entryPrefab = MonoSingleton<AssetManager>.Instance.loadPrefab(prefabToLoad);

            // A missing prefab or component returns from setContent, so later winners and all
            // losers get no entry.
            if (entryPrefab == null)
                return;

            EndGameWinEntry entry = entryPrefab.GetComponent<EndGameWinEntry>();
            if (entry == null)
                return;

            entry.setVPScore(player.victoryPoints);
            entry.setFlag(player.nationSide.flag);
            // The victory level appears only with a single winner; with several it is blanked.
            if (winners.Length == 1)
                entry.setVictoryLevel(getVictoryLevel(sc, winners[0]));
            else
                entry.hideVictoryLevel();

            entry.transform.SetParent(contentRootLine1.transform, false);
        }

        foreach (Player player in sc.Players.loosers)
        {
            GameObject entryPrefab = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsEndGameLossEntry);

            if (entryPrefab == null)
                return;

            EndGameLossEntry entry = entryPrefab.GetComponent<EndGameLossEntry>();
            if (entry == null)
                return;

            entry.setVPScore(player.victoryPoints);
            entry.setFlag(player.nationSide.flag);

            // When all players lost, losers go on the first row; otherwise on the second.
            if (sc.Current.outcomeType == GameOutcomeType.AllPlayersLost)
                entry.transform.SetParent(contentRootLine1.transform, false);
            else
                entry.transform.SetParent(contentRootLine2.transform, false);
        }
    }

    /// <summary>
    /// Returns a localization key for last-survivor wins and an already localized label for other
    /// wins. It returns empty for non-winning outcomes or when no winning condition lists a side
    /// belonging to the player.
    /// </summary>
    private string getVictoryLevel(ScenarioController sc, Player player)
    {
        if (sc == null || player == null)
            return string.Empty;

        if (sc.Current.outcomeType == GameOutcomeType.WonLastSurvivor)
            return "EndGamePanel_LastSurvivor";

        if (sc.Current.outcomeType != GameOutcomeType.Won)
            return string.Empty;

        VictoryCondition vcWon = null;
        // The break leaves only the inner loop, so if several conditions list the player's side,
        // the last one in the list is kept.
        foreach (VictoryCondition vc in sc.Current.winningConditions)
        {
            foreach (NationSide ns in vc.sides)
            {
                if (sc.Players.with(ns) == player)
                {
                    vcWon = vc;
                    break;
                }
            }
        }

        if (vcWon == null)
            return string.Empty;

        //compute victory type
        string victoryRankLabelKey = string.Empty;
        Player[] sortedPlayers = sc.Players.playerSortedByHigherScore(false);
        // The code treats the first sorted entry as the top scorer. A victory is Pyrrhic when the
        // winner is not that entry, and the lead is then measured against it, giving zero or a
        // negative difference.
        bool bPyrrhicVictory = sortedPlayers[0] != player;

        //points difference
        int vpDiff;
        if (bPyrrhicVictory)
            vpDiff = player.victoryPoints - sortedPlayers[0].victoryPoints;
        else
            vpDiff = player.victoryPoints - sortedPlayers[1].victoryPoints;

        // Example: winner 60 VP, runner-up 45, winningScore 50 gives vpDiff 15 and ratio 0.3,
        // shown as a whole percentage (30%) and graded Minor for score conditions.
        float ratio = (float)vpDiff / (float)player.nationSide.winningScore;

        // ForcedDraw and any unlisted type give an empty label.
        switch (vcWon.type)
        {
            case VictoryConditionType.OccupiedZone:
            case VictoryConditionType.EliminatedUnits:
                victoryRankLabelKey = L.str("EndGamePanel_Strategic");
                if (bPyrrhicVictory)
                    victoryRankLabelKey += $" ({ratio:P0} - {L.str("EndGamePanel_Pyrrhic")})";
                else
                    victoryRankLabelKey += $" ({ratio:P0})";
                break;
            case VictoryConditionType.HighestVP:
            case VictoryConditionType.GoalVP:
                victoryRankLabelKey = $"{getLabelOnVictoryRatio(ratio)} ({ratio:P0})";
                break;
            case VictoryConditionType.TensionIndex:
                victoryRankLabelKey = L.str("EndGamePanel_DiploPoli");
                if (!string.IsNullOrEmpty(sc.Current.tensionIndexName))
                    victoryRankLabelKey += $" ({L.str(sc.Current.tensionIndexName)} {sc.Current.tensionIndex})";
                break;
            case VictoryConditionType.ForcedDraw:
                victoryRankLabelKey = string.Empty;
                break;
        }

        return victoryRankLabelKey;
    }

    /// <summary>
    /// Each threshold is an inclusive upper bound. For example, 0.25 is Marginal, 0.3 Minor, 0.75
    /// Major and anything above is Decisive. Negative ratios also fall to Marginal.
    /// </summary>
    private string getLabelOnVictoryRatio(float ratio)//0 to 1
    {
        if (ratio <= 0.25f)
            return L.str("EndGamePanel_Marginal");
        else if (ratio <= 0.50f)
            return L.str("EndGamePanel_Minor");
        else if (ratio <= 0.75f)
            return L.str("EndGamePanel_Major");
        else
            return L.str("EndGamePanel_Decisive");
    }
}
