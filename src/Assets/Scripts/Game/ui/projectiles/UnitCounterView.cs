/*
 * Draws one unit's counter on screen: picture, nation background and flag, status icons, life
 * steps, rate-of-fire pips, and morale, movement and combat values, with colors marking changes
 * from base values. SetUnit stores a non-null unit and calls update, which redraws every widget
 * that is assigned. updateCombatFactor redraws only the attack and defense values; setCFDomain and
 * setCFBattleRole change the domain and role they use and call it again. Awake gathers the life
 * icons and subscribes to the NATO option event, and OnDestroy unsubscribes. Selection pulses the
 * background with a looping DOTween color tween.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>Displays combat unit informations.</summary>
public class UnitCounterView : MonoBehaviour
{
    private const float greyedTextAlpha = 0.5f;
    public RawImage unitFace;
    public RawImage unitBack;
    /// <summary>
    /// Parent whose RawImage children become the life step icons, gathered once in Awake.
    /// </summary>
    public GameObject lifeGO;
    /// <summary>
    /// Attack rate-of-fire pips; update activates as many leading pips as the unit's attack rate of
    /// fire in pCFDomain, and only for combat units.
    /// </summary>
    public GameObject[] rofAttack;
    public GameObject[] rofDefense;
    public Image moveTypeIcon;
    public RawImage suppliedIcon;
    public RawImage roleIconBack;
    public RawImage roleIcon;
    public RawImage unitInfoIcon;
    public RawImage suicideIcon;
    public RawImage productionIcon;
    public RawImage hiddenIcon;
    /// <summary>
    /// Shown by update for altered units, and also toggled directly by setWeakened.
    /// </summary>
    public RawImage weakened;
    public RawImage transportedLeaderIcon;
    public RawImage nationFlag;
    public RawImage atkCombatFactorBackground;
    public RawImage defCombatFactorBackground;
    public RawImage moraleFactorBackground;
    public RawImage garrisonIcon;
    public Image deadImage;
    public Image panicImage;
    public Image stackingValueIcon;

    public Text moraleFactor;
    public Text atkCombatFactor;
    public Text defCombatFactor;
    public Text moveFactor;
	public Text unitName;
	public Text powerIndex;
	public Text stackingValue;
	public Outline nameOutline;
	public GameObject moraleFactorGO;

    // display transported units as dead when they are out of map (for leader, support, or carried combat units if any)
    public bool showOutOfMapAsDead;

    // State
    public bool selected { get; protected set; }

    /// <summary>
    /// Null until SetUnit receives a non-null unit; update and updateCombatFactor return at once
    /// while it is null.
    /// </summary>
    protected Unit unit;
    /// <summary>
    /// Role whose point of view colors the combat values; it starts at the enum's default and
    /// changes only through setCFBattleRole.
    /// </summary>
    protected BattleRole pCFBattleRole;
    /// <summary>
    /// Domain used for combat values and rates of fire; update fills it only while it is None, so a
    /// value picked for one unit is kept when SetUnit later gives another unit.
    /// </summary>
    protected DomainType pCFDomain;
    /// <summary>
    /// Endless color tween on unitBack while selected; setSelected kills any running one before
    /// starting a new one.
    /// </summary>
    protected Tweener selectTweener;
    protected RawImage[] life;

    void Awake()
    {
        selected = false;
        // Sorting by sibling index makes life[i] the i-th icon in the hierarchy, which UpdateLife
        // relies on when it compares i with step counts.
        life = lifeGO.GetComponentsInChildren<RawImage>().OrderBy(item => item.transform.GetSiblingIndex()).ToArray();
        // Reloads the face picture whenever the NATO display option changes; OnDestroy removes
        // this handler.
        MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged += OnNatoOptionChanged;
    }

    void OnDestroy()
    {
        // The null-conditional guard skips the unsubscription when the singleton instance or its
        // profile manager is null.
        if (MonoSingleton<GlobalManager>.Instance?.UserProfileManager != null)
        {
            MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged -= OnNatoOptionChanged;
        }
    }

    /// <summary>
    /// Reloads only the face picture, not the rest of the counter.
    /// </summary>
    void OnNatoOptionChanged()
    {
        UpdateUnitFace();
    }

    /// <summary>
    /// A null argument is ignored, so the previous unit and display stay as they were.
    /// </summary>
    public void SetUnit(Unit u)
    {
        if (u != null)
        {
            unit = u;
            update();
        }
    }

    /// <summary>
    /// Rebuilds the whole counter from the current unit state; each widget is optional and its
    /// block is skipped when the reference is null.
    /// </summary>
    public void update()
    {
        if (unit == null)
        {
            return;
        }

        gameObject.name = unit.name;
        setName();

        string path;

        // The power index is computed for the unit's main move domain, as attacker when the
        // current side contains the unit's nation and as defender otherwise.
        if (powerIndex != null && SharedData.debugMode)
        {
            if (SharedData.debugMode)
            {
                powerIndex.gameObject.SetActive(true);
                var battleRole = GM.currentSide.contains(unit.Nation) ? BattleRole.Attacker : BattleRole.Defender;
                powerIndex.text = unit.PowerIndex(unit.MainMoveDomain, battleRole, 0).ToString();
            }
            else
            {
                powerIndex.gameObject.SetActive(false);
            }
        }


        if (pCFDomain == DomainType.None)
        {
            // Example: a leader that cannot fight in its main move domain still gets that domain,
            // while a non-leader in the same case gets the first domain it can fight in.
            pCFDomain = (unit.CanFightInDomain(unit.MainMoveDomain) || unit.Category == UnitCategoryType.Leader) ? unit.MainMoveDomain : unit.FirstCanFightCombatDomain();
        }

        UpdateUnitFace();
        // Booster units use the nation's booster background when one is defined; all other units
        // use the regular unit background.
        if (unit.IsBooster && TextUtil.isNotEmpty(unit.Nation.boosterUnitBackground))
        {
            path = GM.currentScenario.pathToNationsGraphx(unit.Nation.boosterUnitBackground);
        }
        else
        {
            path = GM.currentScenario.pathToNationsGraphx(unit.Nation.unitBackground);
        }
        if (unitBack != null)
        {
            unitBack.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            if (unitBack.texture == null)
            {
                // Disables only the image component, not its GameObject, so child widgets under
                // the background keep rendering.
                unitBack.enabled = false;
            }
        }

        if (nationFlag != null)
        {
            path = GM.currentScenario.pathToNationsGraphx(unit.Nation.flagTexture);
            nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            // The same pattern recurs below: load a texture, then show the widget only if the
            // asset manager's hadError is false after that load.
            nationFlag.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        if (moveTypeIcon != null)
        {
            // The movement icon appears only for motorized, immobile or move-point booster units,
            // and is hidden again if no sprite is found for the unit.
            if (!unit.IsMotorized && !unit.IsImmobile && !unit.IsMovePointsBooster)
            {
                moveTypeIcon.gameObject.SetActive(false);
            }
            else
            {
                moveTypeIcon.sprite = MonoSingleton<UIManager>.Instance.getMovementTypeIconForUnit(unit);
                if (moveTypeIcon.sprite == null)
                {
                    moveTypeIcon.gameObject.SetActive(false);
                }
                else
                {
                    if (unit.IsMovePointsBooster)
                    {
                        // A negative boost gets the malus background; a boost of 0 or more gets
                        // the bonus one.
                        moveTypeIcon.color = (unit.MovePointsBoost < 0) ? SharedData.CounterBoosterMalusBackgroundColor : SharedData.CounterBoosterBonusBackgroundColor;
                    }
                    else
                    {
                        moveTypeIcon.color = valueBgndColor(unit.IsBooster);
                    }
                    moveTypeIcon.gameObject.SetActive(true);
                }
            }
        }

        if (unit.IsGarrison)
        {
            // setGarrison writes to moveFactor and garrisonIcon without null checks, so both must
            // be assigned on counters that show garrison units.
            setGarrison();
        }

        if (weakened != null)
        {
            if (unit.IsAltered)
            {
                path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconUnitWeakened);
                weakened.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                weakened.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                weakened.gameObject.SetActive(false);
            }
        }

        // Life icons depend on step counts and on showOutOfMapAsDead; see UpdateLife.
        UpdateLife();

        if (ListUtil.isNotEmpty(rofAttack))
        {
            // Example: a rate of fire of 2 with three pips lights pips 0 and 1; a rate above the
            // pip count lights all of them.
            int actualRoF = unit.RateOfFire(pCFDomain, BattleRole.Attacker);
            for (int i = 0; i < rofAttack.Length; i++)
            {
                rofAttack[i].SetActive(unit.IsCombat && (i < actualRoF));
            }
        }

        if (ListUtil.isNotEmpty(rofDefense))
        {
            int actualRoF = unit.RateOfFire(pCFDomain, BattleRole.Defender);
            for (int i = 0; i < rofDefense.Length; i++)
            {
                rofDefense[i].SetActive(unit.IsCombat && (i < actualRoF));
            }
        }

        if (suppliedIcon != null)
        {
            // The unsupplied marker is loaded and shown only when the unit is not supplied.
            if (!unit.IsSupplied())
            {
                path = GM.currentScenario.pathToUnitsGraphx(GM.currentScenario.iconUnsuppliedUnit);
                suppliedIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                suppliedIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                suppliedIcon.gameObject.SetActive(false);
            }
        }

        if (roleIcon != null)
        {
            if (!string.IsNullOrEmpty(unit.UnitRoleIcon))
            {
                path = GM.currentScenario.pathToUnitsGraphx(unit.UnitRoleIcon);
                roleIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                roleIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                roleIcon.gameObject.SetActive(false);
            }
        }

        if (stackingValueIcon != null)
        {
            stackingValueIcon.sprite = UIM.theme.stackingValueIcon;
        }

        if (stackingValue != null)
        {
            stackingValue.text = unit.StackingValue.ToString();
        }

        if (roleIconBack != null)
        {
            // Shown only for transports that carry something: the full icon when the carried cost
            // equals capacity, the half icon for any smaller load. Example: capacity 4 carrying 2
            // gives half, carrying 4 gives full.
            if (unit.IsTransport && unit.ActualTransportedCost > 0)
            {
                var iconTexture = (unit.ActualTransportedCost == unit.TransportCapacity) ? GM.currentScenario.iconTransportFullUnit : GM.currentScenario.iconTransportHalfUnit;
                path = GM.currentScenario.pathToScenarioGraphx(iconTexture);
                roleIconBack.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                roleIconBack.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                roleIconBack.gameObject.SetActive(false);
            }
        }

        if (unitInfoIcon != null)
        {
            if (!string.IsNullOrEmpty(unit.UnitInfoIcon))
            {
                path = GM.currentScenario.pathToUnitsGraphx(unit.UnitInfoIcon);
                unitInfoIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                unitInfoIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                unitInfoIcon.gameObject.SetActive(false);
            }
        }

        if (productionIcon != null)
        {
            TriStateBool overrideDisplayUnitInfoIcon = unit.IsInProduction ? TriStateBool.True : TriStateBool.False;
            if (overrideDisplayUnitInfoIcon == TriStateBool.True || overrideDisplayUnitInfoIcon == TriStateBool.Maybe)
            {
                path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconUnitProduction);
                productionIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                productionIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else if (overrideDisplayUnitInfoIcon == TriStateBool.False)
            {
                // Units not in production get the RawImage component disabled rather than its
                // GameObject.
                productionIcon.enabled = false;
            }
        }

        // This block runs only while the suicide icon's component is enabled; it shows the icon
        // for units that are destroyed after attacking and define a suicide icon.
        if (suicideIcon != null && suicideIcon.enabled)
        {
            if (unit.DestroyAfterAttack && !string.IsNullOrEmpty(unit.UnitSuicideIcon))
            {
                path = GM.currentScenario.pathToUnitsGraphx(unit.UnitSuicideIcon);
                suicideIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                suicideIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
            {
                suicideIcon.gameObject.SetActive(false);
            }
        }


        if (hiddenIcon != null)
        {
            // The hidden marker can appear only during the battle phase and only for hidden units;
            // it is hidden in every other phase.
            if (GM.currentPhase.type == GamePhaseType.Battle)
            {
                if (unit.Hidden)
                {
                    path = GM.currentScenario.pathToNationsGraphx(unit.Nation.hiddenUnitsTexture);
                    hiddenIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
                    hiddenIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
                }
                else
                {
                    hiddenIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                hiddenIcon.gameObject.SetActive(false);
            }
        }


        // Support units skip this block, so their morale text keeps its previous content.
        if (moraleFactor != null && !unit.IsSupport)
        {
            moraleFactor.gameObject.SetActive(true);
            if (unit.IsWeakened && unit.IsLeader)
            {
                moraleFactor.color = Color.white;
                moraleFactor.text = SharedData.unitNoValueSymbol;
            }
            else
            {
                // Morale(true) is the value shown, and Morale(false) is passed as the base that
                // the color compares against.
                int baseMoraleFactor = unit.Morale(false);
                int moraleFactorValue = unit.Morale(true);
                moraleFactor.text = moraleFactorValue.ToString();
                moraleFactor.color = TextUtil.colorForVariationInt(baseMoraleFactor, moraleFactorValue, SharedData.normalMoraleFactorColor, Color.gray);
            }
        }

        if (moraleFactorGO != null)
        {
            // Support units cannot have morale, unless they have a modificator
            moraleFactorGO.SetActive(!unit.IsSupport || unit.IsMoraleBooster);
        }

        // Combat values share their routine with setCFDomain and setCFBattleRole.
        updateCombatFactor();

        if (moveFactor != null)
        {
            // Branch order matters: immobile, then locked at zero points, then infinite, then
            // already moved, then unmoved. The immobile branch changes only the text and keeps the
            // previous color.
            double remainingMove = unit.MovePointsLeft;
            if (unit.IsImmobile)
            {
                moveFactor.text = SharedData.unitNoValueSymbol;
            }
            else if ((unit.MovePointsLeft == 0) && unit.GetModifiers().hasEffect(ModificatorEffectType.LockMoveModifier))
            {
                moveFactor.text = SharedData.unitNoValueSymbol;
                moveFactor.color = Color.red;
            }
            else if (unit.InfiniteMovement || unit.MovePointsLeft > SharedData.unitInfiniteMovementValue)
            {
                moveFactor.text = SharedData.InfiniteSymbol;
                moveFactor.color = SharedData.normalMoveFactorColor;
            }
            else if (unit.HasMoved)
            {
                if (remainingMove == 0)
                {
                    moveFactor.text = "0";
                    moveFactor.color = SharedData.emptiedMoveFactorColor;
                }
                else
                {
                    // Points are floored for display; example: 2.7 points left after moving shows
                    // "2" in the remaining color.
                    moveFactor.text = Mathf.FloorToInt((float)remainingMove).ToString();
                    moveFactor.color = SharedData.remainingMoveFactorColor;
                }
            }
            else
            {
                double noAdjacentBaseMove = unit.BaseMoveRange;
                // An unmoved unit shows its floored points, colored by comparing them with
                // BaseMoveRange.
                moveFactor.text = Mathf.FloorToInt((float)remainingMove).ToString();
                moveFactor.color = TextUtil.colorForVariationDouble(noAdjacentBaseMove, remainingMove, SharedData.normalMoveFactorColor);
            }
        }

        if (transportedLeaderIcon != null)
        {
            // The icon is shown when the transported units include a leader.
            if (unit.TransportedUnits != null && unit.TransportedUnits.hasLeader())
            {
                path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageNoLeader);
                transportedLeaderIcon.texture = AM.LoadTexture(path);
                transportedLeaderIcon.gameObject.SetActive(!AM.hadError);
            }
            else
            {
                transportedLeaderIcon.gameObject.SetActive(false);
            }
        }

        if (atkCombatFactorBackground != null)
        {
            if (unit.IsAttackCfBooster)
            {
                // A boost above 0 gets the bonus background; a boost of 0 or less gets the malus
                // one.
                atkCombatFactorBackground.color = (unit.AtkCombatFactorBoost > 0) ? SharedData.CounterBoosterBonusBackgroundColor : SharedData.CounterBoosterMalusBackgroundColor;
            }
            else
            {
                atkCombatFactorBackground.color = valueBgndColor(unit.IsBooster);
            }
        }

        if (defCombatFactorBackground != null)
        {
            if (unit.IsDefenseCfBooster)
            {
                defCombatFactorBackground.color = (unit.DefCombatFactorBoost > 0) ? SharedData.CounterBoosterBonusBackgroundColor : SharedData.CounterBoosterMalusBackgroundColor;
            }
            else
            {
                defCombatFactorBackground.color = valueBgndColor(unit.IsBooster);
            }
        }

        if (moraleFactorBackground != null)
        {
            if (unit.IsMoraleBooster)
            {
                moraleFactorBackground.color = (unit.MoraleFactorBoost > 0) ? SharedData.CounterBoosterBonusBackgroundColor : SharedData.CounterBoosterMalusBackgroundColor;
            }
            else
            {
                // Non-booster morale always uses the normal morale background, whatever IsBooster
                // is, unlike the combat value backgrounds above.
                moraleFactorBackground.color = SharedData.CounterNormalMoraleBackgroundColor;
            }
        }

        if (deadImage != null)
        {

            // Dead units get the marker; with showOutOfMapAsDead, so does any unit whose pool
            // status is not On_Map.
            deadImage.gameObject.SetActive(unit.IsDead || (showOutOfMapAsDead && unit.PoolStatus != UnitStatusType.On_Map));
        }
        if (panicImage != null)
        {
            panicImage.gameObject.SetActive(unit.IsInPanic);
        }
    }

    /// <summary>
    /// Pictures narrower than SharedData.unitPicturePixelSize are scaled down in proportion to
    /// their width; for a size of 128, a 64-pixel picture gets scale 0.5. Wider pictures and
    /// missing textures keep scale 1.
    /// </summary>
    private void UpdateUnitFace()
    {
        if (unitFace != null)
        {
            var path = GM.currentScenario.pathToUnitsGraphx(unit.MainPicture);
            unitFace.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            if (unitFace.texture != null && unitFace.texture.width < SharedData.unitPicturePixelSize)
                unitFace.transform.localScale = Vector3.one * (unitFace.texture.width / (float)SharedData.unitPicturePixelSize);
            else
                unitFace.transform.localScale = Vector3.one;

            unitFace.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }
    }

    /// <summary>
    /// Colors each life icon by its index. Icons from StepsMax on, and all icons of non-combat
    /// units, are hidden. The others are gray when the unit is out of map with showOutOfMapAsDead,
    /// white below StepsCurrent, green for the next GetStepsFromReplacements slots, and gray after
    /// that.
    /// </summary>
    private void UpdateLife()
    {
        if (ListUtil.isNullOrEmpty(life))
        {
            return;
        }
        bool isCombatUnit = unit.IsCategory(UnitCategoryType.Combat);
        RawImage item;
        // display outOfMap dead for some transported units
        bool unitIsOutOfMapAndShouldShowDead = showOutOfMapAsDead && unit.PoolStatus != UnitStatusType.On_Map;
        Color deadColor = new Color(0.45f, 0.45f, 0.45f);
        int removedSteps = unit.GetStepsFromReplacements();
        // Example: StepsMax 4, StepsCurrent 2, one replacement step and five icons give white,
        // white, green, gray, hidden.
        for (int i = 0; i < life.Length; i++)
        {
            item = life[i];
            if (item == null)
            {
                continue;
            }

            // Hide unused life icons
            if (!isCombatUnit || i >= unit.StepsMax)
            {
                item.gameObject.SetActive(false);
                continue;
            }

            item.gameObject.SetActive(true);
            // Display available steps in white. Display steps removed from replacements in green
            if (unitIsOutOfMapAndShouldShowDead)
            {
                item.color = deadColor;
            }
            else if (i < unit.StepsCurrent)
            {
                item.color = Color.white;
            }
            else if (i < unit.StepsCurrent + removedSteps)
            {
                item.color = Color.green;
            }
            else
            {
                item.color = deadColor;
            }

            item.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Neutral value background, using the booster variant for booster units.
    /// </summary>
    private Color valueBgndColor(bool isBoosterUnit)
    {
        return isBoosterUnit ? SharedData.CounterBoosterNeutralBackgroundColor : SharedData.CounterNeutralBackgroundColor;
    }

    /// <summary>
    /// Sets visibility first, then values. Values show for non-support units and for support units
    /// with at least one domain in CombatDomains(true). Garrison units hide the attack value but
    /// keep defense. Booster backgrounds stay visible even when their value is hidden.
    /// </summary>
    public void updateCombatFactor()
    {
        if (unit == null)
        {
            return;
        }

        // hack, used to force CF view to be hidden, before implementting a more flexible 
        // value show/hide settings which could be done thru a config mechanism
        bool showCF = (unit.Category != UnitCategoryType.Support || unit.CombatDomains(true).Count > 0);
        bool showCF_WithoutGarrison = showCF && !unit.IsGarrison;

        if (atkCombatFactor != null)
        {
            atkCombatFactor.gameObject.SetActive(showCF_WithoutGarrison);
        }

        if (atkCombatFactorBackground != null)
        {
            atkCombatFactorBackground.gameObject.SetActive(showCF_WithoutGarrison || unit.IsAttackCfBooster /* force shown for boosters, particularly support units*/);
        }

        if (defCombatFactor != null)
        {
            defCombatFactor.gameObject.SetActive(showCF);
        }
        if (defCombatFactorBackground != null)
        {
            defCombatFactorBackground.gameObject.SetActive(showCF || unit.IsDefenseCfBooster);
        }

        // When values are hidden, their text and color are left as they were.
        if (!showCF)
        {
            return;
        }

        if (atkCombatFactor != null && showCF_WithoutGarrison)
        {
            // Values are drawn when the unit fights in pCFDomain, or when it is an unweakened
            // leader in that domain. Otherwise the no-value symbol is shown, plus the
            // several-domains marker for units with more than one combat domain.
            if (unit.CanFightInDomain(pCFDomain) || (unit.IsLeader && unit.IsLeaderInDomain(pCFDomain) && !unit.IsWeakened))
            {
                int unweakenedCF = unit.CombatFactor(pCFDomain, BattleRole.Attacker, false);
                int cf = unit.CombatFactor(pCFDomain, BattleRole.Attacker, true);
                atkCombatFactor.text = cf.ToString() + (unit.HasSeveralCombatDomains() ? SharedData.unitSeveralCombatDomainsSymbol : string.Empty);
                // checking if cf < unweakedcf is not sufficient to determine if unit is a dark combat unit
                // when it is weakened because weakened value could be > unWeakenedCF .. use dice max value used in battles
                if (cf < unweakenedCF && cf >= GM.currentScenario.diceMaxValue)
                {
                    // Example: base 8 weakened to 6 with a dice max of 6 falls here; the attack
                    // value turns dark only when the view's role is Defender.
                    atkCombatFactor.color = pCFBattleRole == BattleRole.Defender ? SharedData.normalCombatFactorColorDark : SharedData.normalCombatFactorColor;
                }
                else
                {
                    // Otherwise the color comes from comparing the base value with the modified
                    // value; the last flag is the same opposite-role test.
                    atkCombatFactor.color = TextUtil.colorForVariationInt(unweakenedCF, cf, SharedData.normalCombatFactorColor, SharedData.normalCombatFactorColorDark, true, pCFBattleRole == BattleRole.Defender);
                }
                // Hidden while no domain is set, except for leaders.
                atkCombatFactor.gameObject.SetActive(pCFDomain != DomainType.None || unit.Category == UnitCategoryType.Leader);
            }
            else
            {
                atkCombatFactor.color = Color.white;
                atkCombatFactor.text = SharedData.unitNoValueSymbol + (unit.HasSeveralCombatDomains() ? SharedData.unitSeveralCombatDomainsSymbol : string.Empty);
                atkCombatFactor.gameObject.SetActive(true);
            }
        }

        if (defCombatFactor != null)
        {
            // Mirrors the attack block with the roles swapped, and is not gated by garrison
            // status.
            if (unit.CanFightInDomain(pCFDomain) || (unit.IsLeader && unit.IsLeaderInDomain(pCFDomain) && !unit.IsWeakened))
            {
                int unweakenedCF = unit.CombatFactor(pCFDomain, BattleRole.Defender, false);
                int cf = unit.CombatFactor(pCFDomain, BattleRole.Defender, true);
                defCombatFactor.text = cf.ToString() + (unit.HasSeveralCombatDomains() ? SharedData.unitSeveralCombatDomainsSymbol : string.Empty);
                if (cf < unweakenedCF && cf >= GM.currentScenario.diceMaxValue)
                {
                    // The defense value turns dark only when the view's role is Attacker.
                    defCombatFactor.color = pCFBattleRole == BattleRole.Attacker ? SharedData.normalCombatFactorColorDark : SharedData.normalCombatFactorColor;
                }
                else
                {
                    defCombatFactor.color = TextUtil.colorForVariationInt(unweakenedCF, cf, SharedData.normalCombatFactorColor, SharedData.normalCombatFactorColorDark, true, pCFBattleRole == BattleRole.Attacker);
                }
                defCombatFactor.gameObject.SetActive(pCFDomain != DomainType.None || unit.Category == UnitCategoryType.Leader);
            }
            else
            {
                defCombatFactor.color = Color.white;
                defCombatFactor.text = SharedData.unitNoValueSymbol + (unit.HasSeveralCombatDomains() ? SharedData.unitSeveralCombatDomainsSymbol : string.Empty);
                defCombatFactor.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// All, None and the current domain are ignored, so only a real change triggers a redraw. Once
    /// set here, update no longer picks a domain on its own.
    /// </summary>
    public void setCFDomain(DomainType domain)
    {
        if (domain == DomainType.All || domain == DomainType.None || domain == pCFDomain)
        {
            return;
        }
        pCFDomain = domain;
        updateCombatFactor();
    }

    /// <summary>
    /// Both, NotSet and the current role are ignored, so only a real change triggers a redraw.
    /// </summary>
    public void setCFBattleRole(BattleRole battleRole)
    {
        if (battleRole == BattleRole.Both || battleRole == BattleRole.NotSet || battleRole == pCFBattleRole)
        {
            return;
        }
        pCFBattleRole = battleRole;
        updateCombatFactor();
    }

    /// <summary>
    /// Kills any running pulse and resets the background to white before starting a new one, so
    /// pulses never stack. Selecting starts an endless yoyo toward gray at 0.5 s per leg.
    /// </summary>
    public void setSelected(bool state)
    {
        selected = state;
        if (unitBack == null)
        {
            return;
        }
        if (selectTweener.IsActiveAndPlaying())
        {
            // On deselect the tween is completed as it is killed; either way the color is then
            // reset to white.
            selectTweener.Kill(!state);
            unitBack.color = Color.white;
        }
        if (state)
        {
            selectTweener = unitBack.DOColor(Color.gray, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Direct toggle that lasts only until the next update, which recomputes it from IsInPanic, as
    /// it recomputes the weakened marker from IsAltered.
    /// </summary>
    public void setOnPanic(bool state)
    {
        if (panicImage != null)
        {
            panicImage.gameObject.SetActive(state);
        }
    }

    public void setWeakened(bool state)
    {
        if (weakened != null)
        {
            weakened.gameObject.SetActive(state);
        }
    }

    /// <summary> Used to changed the unit background color. Ex: to change garrison unit background when there is enought steps to hold.  </summary>
    public void setBackgroundColor(Color c)
    {
        if (unitBack != null)
        {
            unitBack.color = c;
        }
    }

    /// <summary>
    /// Both widgets are used without null checks.
    /// </summary>
    protected void setGarrison()
    {
        moveFactor.text = "-";
        garrisonIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Name color shows what the unit's fate is worth. Killed losses with a survival gain give
    /// orange, killed losses alone give red with a yellow outline, a survival gain gives lime, and
    /// killer-side gains give maroon with a yellow outline. Example: a gold loss of 5 with no
    /// survival gain gives red.
    /// </summary>
    protected void setName()
    {
        if (unit == null || unitName == null)
        {
            return;
        }

        var hasSurvivalVpGain = unit.OnSurvivalVpGain != 0;
        var hasKilledVpLoss = (unit.OnKilledVpLoss != 0 || unit.OnKilledGoldLoss != 0);
        var killedsideHasGain = !ListUtil.isNullOrEmpty(unit.KillerSideGains);
        TextUtil.TextColorType textColor;
        Color outlineColor;

        if (hasKilledVpLoss && hasSurvivalVpGain) { textColor = TextUtil.TextColorType.orange; outlineColor = Color.black; }
        else if (hasKilledVpLoss) { textColor = TextUtil.TextColorType.red; outlineColor = Color.yellow; }
        else if (hasSurvivalVpGain) { textColor = TextUtil.TextColorType.lime; outlineColor = Color.black; }
        else if (killedsideHasGain) { textColor = TextUtil.TextColorType.maroon; outlineColor = Color.yellow; }
        else { textColor = TextUtil.TextColorType.white; outlineColor = Color.black; }

        // The short name goes through L.str and is then wrapped in the chosen color by
        // TextUtil.toColor.
        unitName.text = TextUtil.toColor(L.str(unit.ShortName), textColor);
        if (nameOutline != null)
        {
            // The outline uses the chosen color at 0.8 alpha.
            nameOutline.effectColor = Colors.toAlphaColor(outlineColor, 0.8f);
        }
    }
}
