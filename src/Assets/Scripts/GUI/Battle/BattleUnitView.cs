/*
 * Drives one unit's counter on the battle screen. create builds it from a prefab, setUnit binds it
 * to a Unit, and the battle flow then positions, sizes and animates it. Most setters, animations
 * and state changes are repeated on an optional phantom view so the two stay in step, and clicks
 * on the phantom come back through onPhantomClicked. move, localMove and woundAnimation share one
 * tweener, and a new movement kills the running one first. A fire exchange is a chain of tween
 * callbacks: onBeginFire, then onFire or onFail, then onEndFire or onEndFail, ending in
 * terminateFire; along the way the view is reparented under the target and then returned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity adds a TooltipComponent whenever this component is added, so one is present on the same
/// object.
/// </summary>
[RequireComponent(typeof(TooltipComponent))]
public class BattleUnitView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    //-------------------------------------------------------------------------
    public Unit unit {
        // Only setUnit assigns this, and it ignores null, so once a unit is bound this class never
        // clears it.
        get;
        private set;
    }

    //-------------------------------------------------------------------------
    public BattleRole battleRole {
        // setUnit resets this to Attacker and setBattleRole changes it afterwards; onFire and
        // onFail read it to choose the punch direction.
        get;
        private set;
    }

    //-------------------------------------------------------------------------
    public bool Interactable {
        // Gates only the hover scaling and sibling reordering; OnPointerClick does not check it.
        get;
        set;
    }

    //-------------------------------------------------------------------------
    [SerializeField]
    private BattleUnitViewSpecialIcon specialIcon;

    [SerializeField]
    protected UnitCounterView counterView;

    public Image highlight;
    public BattleUnitViewDices dices;
    public Text antiAircraft;

    public bool sentToDeath;
    /// <summary>
    /// Second view that mirrors most calls made here; each forwarded call runs the phantom's own
    /// method, which forwards again to the phantom's own phantom.
    /// </summary>
    public BattleUnitView phantom;

    /// <summary>
    /// When true, playSound returns at once in both its branches, so a muted view neither starts
    /// nor stops sounds.
    /// </summary>
    public bool muteSounds;

    /// <summary>
    /// Seconds for each leg of the fire sequence, and for both the delay and the punch in onFire
    /// and onFail.
    /// </summary>
    private const float AttackMoveDuration = 0.2f;
    /// <summary>
    /// Length of the sideways punch played by woundAnimation.
    /// </summary>
    private const float WoundMoveDuration = 0.5f;
    /// <summary>
    /// Lifetime of the floating loss text shown by displayLoss.
    /// </summary>
    private const float lossFXDuration = 1.5f;

    //-------------------------------------------------------------------------
    protected void Awake() {
        // Built once and reused; displayLoss only overwrites its text. lossFXColor is a field
        // initializer, so it is already set when Awake runs.
        lossFXParams = new VisualFXParams() {
            duration = lossFXDuration,
            color = lossFXColor,
            destroyOnTerminate = true,
            layer = VisualEffectLayer.Front
        };

        // May be absent from the object; closeContextInfo checks for null before using it.
        contextInfoHandler = GetComponent<BattleUnitStackContextInfoHandler>();
    }

    //-------------------------------------------------------------------------
    public static BattleUnitView create(BattleRole role, Unit unit = null, RectTransform parent = null) {
        // Only Defender loads the defender prefab; Attacker and any other role load the attacker
        // one. The role is not stored here, and setUnit sets Attacker, so a defender needs
        // setBattleRole afterwards.
        var go = (role == BattleRole.Defender) ?
            MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleUnitPathDefender, false)
            :
            MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsBattleUnitPathAttacker, false);

        // Returns null when the prefab is missing or lacks this component, so callers must check
        // the result.
        if (go == null) {
            return null;
        }

        var unitView = go.GetComponent<BattleUnitView>();
        if (unitView == null) {
            return null;
        }

        // Without a unit the view comes back unbound, keeping the prefab's name and active state
        // until setUnit is called.
        if (unit != null) {
            unitView.setUnit(unit);
            go.name = unit.name;
        }

        // Goes through setParent with worldPositionStay false, so the prefab's local layout is
        // kept under the new parent.
        if (parent != null) {
            unitView.setParent(parent);
        }

        return unitView;
    }

    //-------------------------------------------------------------------------
    public void setUnit(Unit unit) {
        // A null unit is ignored, leaving any previous binding and state untouched.
        if (unit == null) {
            return;
        }

        this.unit = unit;
        // The role is reset to Attacker on every bind, so a defender's role must be set after this
        // call.
        battleRole = BattleRole.Attacker;

        setHighlight(false);

        Interactable = true;

        if (counterView != null) {
            counterView.SetUnit(this.unit);
        }
        if (specialIcon != null) {
            specialIcon.SetUnit(unit);
        }

        // Now that unit is set, update activates the view and refreshes the counter.
        update();
    }

    //-------------------------------------------------------------------------
    public void setName(string name) {
        if (name == null) {
            return;
        }

        gameObject.name = name;

        if (counterView != null) {
            counterView.gameObject.name = name;
        }
    }

    //-------------------------------------------------------------------------
    public void setBattleRole(BattleRole battleRole) {
        this.battleRole = battleRole;

        if (counterView != null) {
            counterView.setCFBattleRole(battleRole);
        }

        if (phantom != null) {
            phantom.setBattleRole(battleRole);
        }
    }

    //-------------------------------------------------------------------------
    public void setPosition(Vector3 pos) {
        // Also records originalPos. Unlike the other setters, it does not forward to the phantom.
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            return;
        }

        rt.anchoredPosition = pos;
        originalPos = pos;
    }

    //-------------------------------------------------------------------------
    public Tween dieAnimation(Vector3 pos, float duration) {
        // The phantom runs its own dieAnimation, which also plays the death sound unless its
        // muteSounds is set.
        playSound(UnitSoundType.Death);

        if (phantom != null) {
            phantom.dieAnimation(pos, duration);
        }
        // The returned tween is this view's move; the phantom's tween is not returned.
        return move(pos, duration);
    }

    //-------------------------------------------------------------------------
    public void displayLoss(int value) {
        // The value is shown negated: displayLoss(3) shows "-3", and a negative argument shows as
        // a positive number.
        lossFXParams.text = (-value).ToString();
        VisualEffectsManager.applyFX(gameObject, VisualFXType.MovingText, lossFXParams, null);
    }

    //-------------------------------------------------------------------------
    public Tween panicAnimation(Vector3 pos, float duration) {
        playSound(UnitSoundType.Panic);

        if (phantom != null) {
            phantom.panicAnimation(pos, duration);
        }
        return move(pos, duration);
    }

    //-------------------------------------------------------------------------
    public Tween woundAnimation() {
        playSound (UnitSoundType.Wound);

        // Kill(true) completes the running move before killing it, so the punch starts from the
        // move's end point rather than from midway.
        if (UnityUtil.IsActiveAndPlaying(pMoveTweener)) {
            pMoveTweener.Kill(true);
            pMoveTweener = null;
        }

        // Punches 6 units to the left with vibrato 20 and elasticity 0.8 for 0.5 s. It is stored
        // in pMoveTweener, so a later move replaces it and clicks are blocked while it plays.
        pMoveTweener = transform.DOPunchPosition(new Vector3(-6f, 0f, 0f), WoundMoveDuration, 20, 0.8f, false);

        if (phantom != null) {
            phantom.woundAnimation();
        }

        // Any open context info window is hidden because the view is moving.
        closeContextInfo();

        return pMoveTweener;
    }

    //-------------------------------------------------------------------------
    public Tweener move(Vector3 pos, float duration) {
        // Unlike woundAnimation, this kills without completing, so the new tween starts from
        // wherever the old one stopped.
        if (UnityUtil.IsActiveAndPlaying(pMoveTweener)) {
            pMoveTweener.Kill();
            pMoveTweener = null;
        }

        // The target is in world space, and the true argument snaps the tween to whole-number
        // positions.
        pMoveTweener = transform.DOMove(pos, duration, true);

        if (phantom != null) {
            phantom.move(pos, duration);
        }

        closeContextInfo();

        return pMoveTweener;
    }

    //-------------------------------------------------------------------------
    public Tweener localMove(Vector3 pos, float duration) {
        if (UnityUtil.IsActiveAndPlaying(pMoveTweener)) {
            pMoveTweener.Kill();
            pMoveTweener = null;
        }

        // Same as move, but the target is relative to the parent.
        pMoveTweener = transform.DOLocalMove(pos, duration, true);

        if (phantom != null) {
            phantom.localMove(pos, duration);
        }

        closeContextInfo();

        return pMoveTweener;
    }

    //-------------------------------------------------------------------------
    protected void closeContextInfo() {
        if (contextInfoHandler != null) {
            contextInfoHandler.HideWindow();
        }
    }

    //-------------------------------------------------------------------------
    public void setScale(Vector3 scale) {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            return;
        }

        rt.localScale = scale;

        if (phantom != null) {
            phantom.setScale(scale);
        }
    }

    //-------------------------------------------------------------------------
    public void setAnchor(float minX, float minY, float maxX, float maxY) {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            return;
        }

        rt.anchorMax = new Vector2(maxX, maxY);
        rt.anchorMin = new Vector2(minX, minY);

        if (phantom != null) {
            phantom.setAnchor(minX, minY, maxX, maxY);
        }
    }

    //-------------------------------------------------------------------------
    public void setPivot(float x, float y) {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            return;
        }

        rt.pivot = new Vector2(x, y);

        if (phantom != null) {
            phantom.setPivot(x, y);
        }
    }

    //-------------------------------------------------------------------------
    public void setParent(Transform parent, bool worldPositionStay = false) {
        transform.SetParent(parent, worldPositionStay);

        if (phantom != null) {
            phantom.setParent(parent, worldPositionStay);
        }
    }

    //-------------------------------------------------------------------------
    public void setSize(Vector2 size) {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            return;
        }
        //enforces square sizes
        if (size.x != size.y) {
            // Both sides take the smaller value: (80, 60) becomes (60, 60). After the first branch
            // the sides are equal, so the second branch cannot also run.
            if (size.x > size.y) {
                size.x = size.y;
            }
            if (size.y > size.x) {
                size.y = size.x;
            }
        }

        rt.sizeDelta = size;

        if (phantom != null) {
            phantom.setSize(size);
        }
    }

    //-------------------------------------------------------------------------
    public Vector2 size() {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) {
            // Returns zero when there is no RectTransform, so callers cannot tell that apart from
            // a zero-sized view.
            return Vector2.zero;
        }

        return rt.sizeDelta;
    }

    //-------------------------------------------------------------------------
    public void setHighlight(bool state, Color? color = null) {
        if (highlight == null) {
            return;
        }

        // The color is optional; when it is omitted, the previous highlight color is kept.
        highlight.gameObject.SetActive(state);

        if (color.HasValue) {
            highlight.color = color.Value;
        }

        if (phantom != null) {
            phantom.setHighlight(state, color);
        }
    }

    private readonly Color lossFXColor = Colors.Orange;

    //-------------------------------------------------------------------------
    public void update(bool dim = false) {
        // Without a unit the whole GameObject is deactivated, which also stops it from receiving
        // pointer events.
        if (unit == null) {
            visible = false;
            return;
        }
        if (!visible) {
            visible = true;
        }

        counterView.update();

        // Dimming works through the counter's CanvasGroup alpha: 0.5 when dim is true, 1
        // otherwise. With no CanvasGroup nothing is dimmed.
        CanvasGroup cg = counterView.GetComponent<CanvasGroup>();
        if (cg != null) {
            if (dim) {
                cg.alpha = 0.5f;
            } else {
                cg.alpha = 1f;
            }
        }

        // dim is not passed on, so the phantom is always refreshed at full alpha.
        if (phantom != null) {
            phantom.update();
        }
    }

    //-------------------------------------------------------------------------
    protected Color getUnitFactorTextColorInt(int normalValue, int modifiedValue, Color normalColor, bool higherIsBonus = true) {
        // Returns normalColor when the value is unchanged. Otherwise the direction decides: with
        // normal 4 and modified 3, higherIsBonus true gives the malus color and false gives the
        // bonus color.
        if (normalValue == modifiedValue) {
            return normalColor;
        } else {
            if (higherIsBonus) {
                if (modifiedValue > normalValue) {
                    return SharedData.bonusFactorColor;
                } else {
                    return SharedData.malusFactorColor;
                }
            } else {
                if (modifiedValue < normalValue) {
                    return SharedData.bonusFactorColor;
                } else {
                    return SharedData.malusFactorColor;
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    protected Color getUnitFactorTextColorDouble(double normalValue, double modifiedValue, Color normalColor, bool higherIsBonus = true) {
        // Same rule as the int version, but it compares with exact equality, so values that differ
        // only by rounding count as changed.
        if (normalValue == modifiedValue) {
            return normalColor;
        } else {
            if (higherIsBonus) {
                if (modifiedValue > normalValue) {
                    return SharedData.bonusFactorColor;
                } else {
                    return SharedData.malusFactorColor;
                }
            } else {
                if (modifiedValue < normalValue) {
                    return SharedData.bonusFactorColor;
                } else {
                    return SharedData.malusFactorColor;
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    public bool visible {
        get {
            // activeSelf reflects only this object's own flag, not whether its parents are active.
            return gameObject.activeSelf;
        }

        set {
            gameObject.SetActive(value);
        }
    }

    //-------------------------------------------------------------------------
    public void setOnPanic(bool state, bool ignorePanicForBattleMorale) {
        // Updates both the counter display and the Unit's own panic state. The phantom call
        // repeats both steps for the phantom's unit.
        counterView.setOnPanic(state);

        unit.setOnPanic(state, ignorePanicForBattleMorale);

        if (phantom != null) {
            phantom.setOnPanic(state, ignorePanicForBattleMorale);
        }
    }

    //-------------------------------------------------------------------------
    public void setWeakened(bool state) {
        counterView.setWeakened(state);

        if (phantom != null) {
            phantom.setWeakened(state);
        }
    }

    //-------------------------------------------------------------------------
    public void OnPointerEnter(PointerEventData eventData) {
        if (!Interactable) {
            return;
        }

        // Hovering grows the view to 1.1 in x and y over 0.1 s and moves it last among its
        // siblings so it draws on top. The old index is saved for OnPointerExit.
        transform.DOScale(new Vector3(1.1f, 1.1f, 1.0f), 0.1f);

        siblingIndex = transform.GetSiblingIndex();
        transform.SetAsLastSibling();
    }

    //-------------------------------------------------------------------------
    public void OnPointerExit(PointerEventData eventData) {
        if (!Interactable) {
            return;
        }

        // Restores unit scale and the sibling index saved on enter.
        transform.DOScale(Vector3.one, 0.1f);
        transform.SetSiblingIndex(siblingIndex);
    }

    //-------------------------------------------------------------------------
    public void OnPointerClick(PointerEventData eventData) {
        // Clicks are ignored while a movement tween is playing.
        if (UnityUtil.IsActiveAndPlaying(pMoveTweener)) {
            return;
        }

        if (onUnitClicked != null) {
            onUnitClicked(this);
        }
    }

    //-------------------------------------------------------------------------
    public void onPhantomClicked(BattleUnitView p) {
        // Only this view's own phantom is accepted, and not while this view is moving. The click
        // is then reported as a click on this view.
        if (phantom == null || phantom != p || UnityUtil.IsActiveAndPlaying(pMoveTweener)) {
            return;
        }

        if (onUnitClicked != null) {
            onUnitClicked(this);
        }
    }

    //-------------------------------------------------------------------------
    public void onHit() {
    }

    //-------------------------------------------------------------------------
    public void fire(RectTransform fromPos, AttackResultType resultType, bool friendly) {
        // The phantom runs the whole fire sequence itself, including its own sound.
        onBeginFire(fromPos, resultType, friendly);

        if (phantom != null) {
            phantom.fire(fromPos, resultType, friendly);
        }
    }

    //-------------------------------------------------------------------------
    protected void onBeginFire(RectTransform fromPos, AttackResultType resultType, bool friendly) {
        RectTransform rt = GetComponent<RectTransform>();
        friendlyFire = friendly;

        // The scale makes the view match the target's width while it sits over it: a 100-wide
        // target and a 50-wide view give 2. The value 1.2 is kept only when there is no
        // RectTransform.
        float scale = 1.2f;
        if (rt != null) {
            scale = fromPos.sizeDelta.x / rt.sizeDelta.x;

            // The world position and parent are saved so that onEndFire and onEndFail can return
            // the view after it is reparented.
            originalPos = rt.position;

            originalParent = rt.parent;
        }

        if (antiAircraft != null) {
            // The anti-aircraft text appears only when the domain last set through showDomain is
            // Air.
            if (domainToShow == DomainType.Air) {
                antiAircraft.gameObject.SetActive(true);
            } else {
                antiAircraft.gameObject.SetActive(false);
            }
        }

        playSound(UnitSoundType.Fire);

        // Reparenting keeps the world position, so the local move to zero then slides the view
        // onto the target's pivot.
        rt.SetParent(fromPos, true);

        // Only Hit and CriticalHit run the forward sequence. Any other result goes straight to
        // onFail while the view is still parented under the target.
        if (resultType == AttackResultType.Hit || resultType == AttackResultType.CriticalHit) {
            fireSequenceForward = DOTween.Sequence()
                .Append(rt.DOLocalMove(Vector3.zero, AttackMoveDuration, false))
                .Join(rt.DOScale(new Vector3(scale, scale, 1.0f), AttackMoveDuration))
                .OnComplete(onFire);
            // A friendly hit also flips the view 180° about Y on the way in; onEndFire turns it
            // back.
            if (friendly) {
                fireSequenceForward.Join(rt.DORotate(new Vector3(0, 180, 0), AttackMoveDuration, RotateMode.Fast));
            }
        } else {
            onFail();
        }
    }

    //-------------------------------------------------------------------------
    protected void onFire() {
        // Attackers punch 6 units left and other roles 6 units right, for 0.2 s after a 0.2 s
        // delay; then onEndFire runs.
        if (battleRole == BattleRole.Attacker) {
            transform
                .DOPunchPosition(new Vector3(-6.0f, 0, 0), AttackMoveDuration, 20, 0.8f, false)
                .SetDelay(AttackMoveDuration)
                .OnComplete(onEndFire);
        } else {
            transform
                .DOPunchPosition(new Vector3(6.0f, 0, 0), AttackMoveDuration, 20, 0.8f, false)
                .SetDelay(AttackMoveDuration)
                .OnComplete(onEndFire);
        }
    }

    //-------------------------------------------------------------------------
    protected void onEndFire() {
        RectTransform rt = GetComponent<RectTransform>();

        // Returns the view to its saved parent while keeping its world position, then tweens it
        // back to the saved world position at scale one.
        rt.SetParent(originalParent, true);

        fireSequenceBackward = DOTween.Sequence()
            .Append(rt.DOMove(originalPos, AttackMoveDuration, false))
            .Join(rt.DOScale(Vector3.one, AttackMoveDuration))
            .OnComplete(terminateFire);

        // Uses the flag stored by onBeginFire to undo the friendly flip.
        if (friendlyFire) {
            fireSequenceBackward.Join(rt.DORotate(new Vector3(0, 0, 0), AttackMoveDuration, RotateMode.Fast));
        }
    }

    //-------------------------------------------------------------------------
    protected void onFail() {
        // Same punch as onFire, but it ends in onEndFail, which has no return move because the
        // view never left its spot.
        if (battleRole == BattleRole.Attacker) {
            transform
                .DOPunchPosition(new Vector3(-6.0f, 0, 0), AttackMoveDuration, 20, 0.8f, false)
                .SetDelay(AttackMoveDuration)
                .OnComplete(onEndFail);
        } else {
            transform
                .DOPunchPosition(new Vector3(6.0f, 0, 0), AttackMoveDuration, 20, 0.8f, false)
                .SetDelay(AttackMoveDuration)
                .OnComplete(onEndFail);
        }
    }

    //-------------------------------------------------------------------------
    protected void onEndFail() {
        RectTransform rt = GetComponent<RectTransform>();

        rt.SetParent(originalParent, true);

        terminateFire();
    }

    //-------------------------------------------------------------------------
    protected void terminateFire() {
        // Signals the end of a fire exchange, on both the hit path and the miss path, when a
        // listener is set.
        if (onFireTerminated != null) {
            onFireTerminated();
        }
    }

    //-------------------------------------------------------------------------
    public void setDiceResult(DiceShot shot) {
        if (dices != null) {
            dices.addShotDice(shot);
        }

        if (phantom != null) {
            // The phantom receives the shot with its callback cleared, so the phantom's dice run
            // no callback.
            DiceShot s = shot;
            s.callback = null;
            phantom.setDiceResult(s);
        }
    }

    //-------------------------------------------------------------------------
    public void showDiceResult(bool show) {
        // Hiding also resets the dice row, clearing its values and index. The anti-aircraft text
        // is hidden in both cases.
        if (dices != null) {
            dices.gameObject.SetActive(show);
            if (!show) {
                dices.reset();
            }
        }

        if (antiAircraft != null) {
            antiAircraft.gameObject.SetActive(false);
        }

        if (phantom != null) {
            phantom.showDiceResult(show);
        }
    }

    //-------------------------------------------------------------------------
    public void showDomain(DomainType domain) {
        // Stored so that onBeginFire can decide whether to show the anti-aircraft text.
        domainToShow = domain;

        counterView.setCFDomain(domain);

        if (phantom != null) {
            phantom.showDomain(domain);
        }
    }

    //-------------------------------------------------------------------------
    protected string tooltipText() {
        return string.Empty;
    }

    //-------------------------------------------------------------------------
    public void playSound(UnitSoundType type, bool state = true) {
        if (muteSounds) {
            return;
        }
        // With state false, this stops the last path this view started, whatever type is passed.
        if (state) {
            string path = null;
            switch (type) {
                case UnitSoundType.Death: {
                        path = PathGameData.SoundUnitDeath;
                        break;
                    }
                case UnitSoundType.Fire: {
                        // Fire and Move sounds are picked at random from the unit's list; a null
                        // or empty list leaves path null, so nothing plays.
                        var fightSounds = PathGameData.LocateAudioFiles(GM.currentScenario, unit.FightSounds);
                        if (!ListUtil.isNullOrEmpty(fightSounds)) {
                            var i = SystemUtil.randomRange(0, fightSounds.Count - 1);

                            path = fightSounds[i];
                        }
                        break;
                    }
                case UnitSoundType.Move: {
                        var moveSounds = PathGameData.LocateAudioFiles(GM.currentScenario, unit.MoveSounds);
                        if (!ListUtil.isNullOrEmpty(moveSounds)) {
                            var i = SystemUtil.randomRange(0, moveSounds.Count - 1);

                            path = moveSounds[i];
                        }
                        break;
                    }
                case UnitSoundType.Panic: {
                        path = PathGameData.SoundUnitPanic;
                        break;
                    }
                case UnitSoundType.Wound: {
                        path = PathGameData.SoundUnitWound;
                        break;
                    }
                case UnitSoundType.None: {
                        return;
                    }
            }
            // The path is saved before loading so that a later playSound call with state false can
            // stop it.
            if (path != null) {
                lastPlayedSound = path;
                SM.loadAudioClip(path, ".ogg", AudioType.SOUND_FX, SM.play);
            }
        } else {
            MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_FX, false, false, lastPlayedSound);
        }
    }

    //-------------------------------------------------------------------------
    //Animation
    //-------------------------------------------------------------------------
    public Tweener moveTweener {
        get {
            // Lets callers wait on or inspect the current movement tween, which may be null or
            // already finished.
            return pMoveTweener;
        }
    }

    //-------------------------------------------------------------------------
    private DomainType domainToShow {
        get;
        set;
    }
    #region variables

    private CommonDelegates.VoidDelegate onFireTerminated;
    private CommonDelegates.UnitViewDelegate onUnitClicked;

    private bool friendlyFire;

    /// <summary>
    /// Shared by move, localMove and woundAnimation; OnPointerClick and onPhantomClicked also read
    /// it to block clicks during a move.
    /// </summary>
    private Tweener pMoveTweener;

    private Sequence fireSequenceForward;
    private Sequence fireSequenceBackward;

    Transform originalParent;
    /// <summary>
    /// Set by setPosition and again by onBeginFire as a world position, which onEndFire moves back
    /// to.
    /// </summary>
    Vector3 originalPos;

    private string lastPlayedSound;

    BattleUnitStackContextInfoHandler contextInfoHandler;

    VisualFXParams lossFXParams;

    /// <summary>
    /// Index saved by OnPointerEnter and restored by OnPointerExit.
    /// </summary>
    int siblingIndex;

    #endregion
}
