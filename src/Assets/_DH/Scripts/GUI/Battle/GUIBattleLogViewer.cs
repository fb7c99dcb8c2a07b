using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Scrolling battle log panel that can collapse down to its title bar. Entries are prefabs parented
/// under root.
/// </summary>
public class GUIBattleLogViewer : MonoBehaviour
{
    //Exposed elements.
    public RectTransform minimizableRect;
    public Transform root;
    public ScrollRect scrollRect;
    public Button minimizeRestore;
    public Image minimizeRestoreImage;

    //Private variables.
    protected readonly float titleBarHeight = 25f;

    //Add a phase-only battle log entry.
    public void logPhase(string phaseName)
    {
        addEntryPhase(phaseName);
    }

    //Add a battle log entry.
    public void log(string msg, BattleLogViewType type = BattleLogViewType.Simple)
    {
        addEntrySimple(type, msg, string.Empty);
    }

    //Add a battle log entry with a dice result.
    public void log(string msg, string diceResult)
    {
        // Color markup is only added to a non-empty result, so an empty string still leaves the
        // row without a dice result.
        if (!string.IsNullOrEmpty(diceResult))
            diceResult = TextUtil.toColor(diceResult, TextUtil.TextColorType.white);
        addEntrySimple(BattleLogViewType.Simple, msg, diceResult);
    }

    //Build a hit message for the battle log.
    protected string hitMsg(int nbHit, string desc, string unitName, string combatFactor)
    {
        // Format arguments: {0} unit, {1} count, {2} hit word (plural when above 1, so 1 uses
        // General_Hit and 2 uses General_Hit_Plural), {3} combat factor in parentheses or empty,
        // {4} description in parentheses or empty.
        return
            string.Format(
                L.str("Battle_Log_Hit"),
                L.str(unitName),
                nbHit,
                TextUtil.toColor(nbHit > 1 ? L.str("General_Hit_Plural") : L.str("General_Hit"), TextUtil.TextColorType.green),
                string.IsNullOrEmpty(combatFactor) ? string.Empty : string.Format("({0} {1})", L.str("CardsGUI_CF"), combatFactor),
                string.IsNullOrEmpty(desc) ? string.Empty : string.Format("({0})", desc)
            );
    }

    //Log the specified hit.
    public void logHit(int nbHit, string desc, string diceResult, string unitName ,string combatFactor)
    {
        if (!string.IsNullOrEmpty(diceResult))
            diceResult = TextUtil.toColor(diceResult, TextUtil.TextColorType.green);
        addEntrySimple(BattleLogViewType.Hit, hitMsg(nbHit, desc, unitName, combatFactor), diceResult);
    }

    //Build a miss message for the battle log.
    protected string missMsg(string desc, string unitName, string combatFactor)
    {
        // Like hitMsg but without a count: {0} unit, {1} missed word, {2} combat factor, {3}
        // description.
        return
            string.Format(
                L.str("Battle_Log_Miss"),
                L.str(unitName),
                TextUtil.toColor(L.str("General_Missed"), TextUtil.TextColorType.red),
                string.IsNullOrEmpty(combatFactor) ? string.Empty : string.Format("({0} {1})", L.str("CardsGUI_CF"), combatFactor),
                string.IsNullOrEmpty(desc) ? string.Empty : string.Format("({0})", desc)
            );
    }

    //Log the specified miss.
    public void logMiss(string desc, string diceResult, string unitName, string combatFactor)
    {
        if (!string.IsNullOrEmpty(diceResult))
            diceResult = TextUtil.toColor(diceResult, TextUtil.TextColorType.red);
        addEntrySimple(BattleLogViewType.Miss, missMsg(desc, unitName, combatFactor), diceResult);
    }

    //Log an entry about the number of avoided hits for the specified unit.
    public void logAvoidedHits(string unitName, string avoidedHits)
    {
        string msg = string.Format(L.str("Battle_Log_AvoidedHits"), L.str(unitName), avoidedHits);
        // Avoided hits use the Miss type, so they get the miss icon.
        addEntrySimple(BattleLogViewType.Miss, msg, string.Empty);
    }

    //Log the result of a panic test.
    public void logPanicDebug(bool panicked, string unitName, string dice)
    {
        // These texts are not localized, and the dice string is passed without color.
        if (panicked)
            addEntrySimple(BattleLogViewType.Panic, "[Panic Test] " + unitName + " panicked", dice);
        else
            addEntrySimple(BattleLogViewType.Panic, "[Panic Test] " + unitName + " did not panic", dice);
    }

    //Build the specified friendly fire message.
    protected string friendlyFireMsg(int nbFriendlyFire, string desc, string unitName)
    {
        // {0} unit, {1} count, {2} friendly fire word (plural when above 1), {3} description in
        // parentheses or empty.
        return
            string.Format(
                L.str("Battle_Log_Friendly_Fire"),
                L.str(unitName),
                nbFriendlyFire,
                TextUtil.toColor(nbFriendlyFire > 1 ? L.str("General_Friendly_Fire_Plural") : L.str("General_Friendly_Fire"), TextUtil.TextColorType.red),
                string.IsNullOrEmpty(desc) ? string.Empty : string.Format("({0})", desc)
            );
    }

    //Log the specified friendlity fire.
    public void logFriendlyFire(int nbFriendlyFire, string desc, string unitName)
    {
        // With no dice result, the row shows neither a dice result nor a dice icon.
        addEntrySimple(BattleLogViewType.FriendlyFire, friendlyFireMsg(nbFriendlyFire, desc, unitName), string.Empty);
    }
    public void logFriendlyFire(int nbFriendlyFire, string desc, string diceResult, string unitName)
    {
        if (!string.IsNullOrEmpty(diceResult))
            diceResult = TextUtil.toColor(diceResult, TextUtil.TextColorType.red);
        addEntrySimple(BattleLogViewType.FriendlyFire, friendlyFireMsg(nbFriendlyFire, desc, unitName), diceResult);
    }

    //Log the use of the specified reaction card.
    public void logCardPlayed(string cardName, string sideName)
    {
        string msg = string.Format(L.str("Battle_Log_Has_Played_Card"), L.str(sideName), TextUtil.toColor(L.str(cardName), TextUtil.TextColorType.yellow));
        addEntrySimple(BattleLogViewType.Simple, msg.ToString(), string.Empty);
    }

    //Show or hide the viewer.
    public void show(bool state)
    {
        if (state)
            restore();
        else
            minimize();
    }

    //Restore the battle log viewer.
    public void restore()
    {
        // Full height is the viewer's own height minus the 25-unit title bar. For example, a
        // height of 300 restores to 275.
        float height = GetComponent<RectTransform>().rect.height - titleBarHeight;
        minimizeRestoreImage.sprite = UIM.theme.verticalRestoreWindowButton;
        // Already at full height: the button is only rebound to minimize, with no tween and no
        // profile save.
        if (minimizableRect.sizeDelta.y == height)
        {
            minimizeRestore.onClick.RemoveAllListeners();
            minimizeRestore.onClick.AddListener(delegate
            {
                minimize();
            });
        }
        else
        {
            // The button stays disabled during the 0.3s tween so it cannot start an opposing
            // tween. onRestored re-enables it and binds it to minimize.
            minimizeRestore.enabled = false;
            minimizableRect.DOSizeDelta(new Vector2(minimizableRect.sizeDelta.x, height), 0.3f).OnComplete(onRestored);
            // Visibility is saved to the profile at once, before the tween ends.
            GM.userProfile.displayBattleLog = true;
            GM.saveUserProfile();
        }
    }

    //Minimize the battle log viewer.
    public void minimize()
    {
        minimizeRestoreImage.sprite = UIM.theme.verticalMinimizeWindowButton;
        // Already collapsed: the button is only rebound to restore.
        if (minimizableRect.sizeDelta.y == 0f)
        {
            minimizeRestore.onClick.RemoveAllListeners();
            minimizeRestore.onClick.AddListener(delegate
            {
                restore();
            });
        }
        else
        {
            minimizeRestore.enabled = false;
            minimizableRect.DOSizeDelta(new Vector2(minimizableRect.sizeDelta.x, 0f), 0.3f).OnComplete(onMinimized);
            GM.userProfile.displayBattleLog = false;
            GM.saveUserProfile();
        }
    }

    //Define the actions to execute once the battle log viewer has been restored.
    protected void onRestored()
    {
        // Runs as a tween callback. If the button is gone, the callback returns without rebinding.
        if (minimizeRestore == null) return;
        minimizeRestore.enabled = true;
        minimizeRestore.onClick.RemoveAllListeners();
        minimizeRestore.onClick.AddListener(delegate
        {
            minimize();
        });
    }

    //Define the actions to execute once the battle log viewer has been minimized.
    protected void onMinimized()
    {
        if (minimizeRestore == null) return;
        minimizeRestore.enabled = true;
        minimizeRestore.onClick.RemoveAllListeners();
        minimizeRestore.onClick.AddListener(delegate
        {
            restore();
        });
    }

    //Add a simple entry to the battle log.
    protected void addEntrySimple(BattleLogViewType type, string text, string diceResult)
    {
        // With no parent for the row, the entry is dropped.
        if (root == null) return;

        //Find our icons.
        string textureIconDie = PathGameData.IconDefaultBattleLogViewerDice;
        string textureIconResult;
        // Simple and any other type get an empty icon path, which GUIBattleLog hides.
        if (type == BattleLogViewType.FriendlyFire)
            textureIconResult = PathGameData.IconDefaultBattleLogViewerFriendlyFire;
        else if (type == BattleLogViewType.Hit)
            textureIconResult = PathGameData.IconDefaultBattleLogViewerHit;
        else if (type == BattleLogViewType.Miss)
            textureIconResult = PathGameData.IconDefaultBattleLogViewerMiss;
        else if (type == BattleLogViewType.Panic)
            textureIconResult = PathGameData.IconDefaultBattleLogViewerPanic;
        else
            textureIconResult = string.Empty;

        //Instantiate the battle log.
        GameObject battleLogGO = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleLogViewerSimpleDice, false);
        if (battleLogGO == null) return;

        //Set the battle log accordingly.
        GUIBattleLog battleLog = battleLogGO.GetComponent<GUIBattleLog>();
        if (battleLog == null) return;
        // The dice icon path is always passed. GUIBattleLog shows it only when diceResult is
        // non-empty.
        battleLog.set(text, textureIconResult, diceResult, textureIconDie);

        //Set the battle log's parent.
        battleLog.transform.SetParent(root, false);
        // A vertical normalized position of 0 is the bottom, so the newest entry stays in view.
        scrollRect.verticalNormalizedPosition = 0f;

        //Animate our battle log entry.
        Transform t = battleLog.transform;
        // Pops in from 120% to normal scale over 0.2s. Z stays at 1.
        t.localScale = new Vector3(1.2f, 1.2f, 1f);
        t.DOScale(Vector3.one, 0.2f);
    }

    //Add a phase-only entry to the battle log.
    protected void addEntryPhase(string text)
    {
        //Instantiate the battle log phase.
        GameObject battleLogPhaseGO = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleLogViewerPhase, false);
        // A failed prefab load or a missing component skips the entry without logging.
        if (battleLogPhaseGO == null) return;

        //Set the battle log phase message accordingly.
        GUIBattleLogPhase battleLogPhase = battleLogPhaseGO.GetComponent<GUIBattleLogPhase>();
        if (battleLogPhase == null) return;
        battleLogPhase.set(text);

        //Set the battle log phase's parent.
        battleLogPhase.transform.SetParent(root, false);
        scrollRect.verticalNormalizedPosition = 0f;

        //Animate our battle log phase.
        Transform t = battleLogPhase.transform;
        t.localScale = new Vector3(1.2f, 1.2f, 1f);
        t.DOScale(Vector3.one, 0.2f);
    }
}
