/*
 * Shows the current phase's display-message effects when the player acts or a phase scene loads.
 * init subscribes two handlers to the user-action and scene-loaded events, and reset removes them
 * and clears the phase. setPhase must be called before anything can appear, because
 * getMessageEffectsForEvent returns null without a phase. Each path gathers the phase's
 * PhaseDisplayMessage effects for one trigger type and narrows them by the event's arguments. It
 * then passes them to displayMessages, which strips their modifiers from the phase before
 * InGameMessageManager shows them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhaseMessageManager : MonoSingleton<PhaseMessageManager>
{
    private Phase currentPhase;

    /// <summary>
    /// Each call adds one more subscription per event, so a second init without reset makes every
    /// handler run twice; reset removes one subscription from each event.
    /// </summary>
    public void init()
    {
        //subscribe to game events 
        MonoSingleton<UserActionsManager>.Instance.onUserActionEvent += displayMessagesOnUserAction;
        MonoSingleton<GlobalManager>.Instance.onPhaseSceneLoadedEvent += displayMessageOnSceneLoaded;
    }

    public void reset()
    {
        MonoSingleton<UserActionsManager>.Instance.onUserActionEvent -= displayMessagesOnUserAction;
        MonoSingleton<GlobalManager>.Instance.onPhaseSceneLoadedEvent -= displayMessageOnSceneLoaded;
        currentPhase = null;
    }

    public void setPhase(Phase phase)
    {
        currentPhase = phase;
    }

    /// <summary>
    /// A loaded phase scene counts as an initialized phase, so effects flagged
    /// requiresPhaseInitialized are eligible here, and there is no callback to run afterwards.
    /// </summary>
    protected void displayMessageOnSceneLoaded()
    {
        displayMessagesOnStart(true, null);
    }

    #region user actions

    /// <summary>
    /// Dispatches by event type. The argument count must match exactly and each argument must cast
    /// to the expected type, otherwise the event is dropped silently. A null or empty args array
    /// counts as zero arguments, and None or any unlisted event type shows nothing.
    /// </summary>
    public void displayMessagesOnUserAction(UserActionEventType eventType, params object[] args)
    {
        int argsRemaining = ListUtil.isNullOrEmpty(args) ? 0 : args.Length;
        switch (eventType)
        {
            case UserActionEventType.None:
                return;
            case UserActionEventType.CardPlayed:
                {
                    if (argsRemaining != 1)
                    {
                        return;
                    }
                    Card card = args[0] as Card;
                    if (card == null)
                    {
                        return;
                    }
                    messageOnCardPlayed(card);
                    return;
                }
            case UserActionEventType.CardPurchased:
                messageOnCardPurchased();
                return;
            case UserActionEventType.ReplacementPurchased:
                onReplacementPurchased();
                return;
            case UserActionEventType.UnitMoved:
                {
                    if (argsRemaining != 2)
                    {
                        return;
                    }
                    UnitStack stack = args[0] as UnitStack;
                    Region arrivalRegion = args[1] as Region;
                    if (stack == null || arrivalRegion == null)
                    {
                        return;
                    }
                    messageOnUnitMoved(stack, arrivalRegion);
                    return;
                }
            case UserActionEventType.UnitPurchased:
                {
                    if (argsRemaining != 1)
                    {
                        return;
                    }
                    Unit unit = args[0] as Unit;
                    if (unit == null)
                    {
                        return;
                    }
                    messageOnUnitPurchased(unit);
                    return;
                }
        }
    }

    protected void messageOnCardPurchased()
    {
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.CardPurchased, true);
        displayMessages(effects, null);
    }

    protected void messageOnCardPlayed(Card card)
    {
        // Passing false excludes effects that require an initialized phase, unlike the other user
        // actions, which pass true.
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.CardPlayed, false);
        if (ListUtil.isNullOrEmpty(effects))
            return;
        // Keeps only effects whose triggerCards contain the played card, so an effect without
        // trigger cards never fires on a card play.
        effects.RemoveAll((DisplayMessageEffect e) => Util.isNullOrEmpty(e.triggerCards) || !e.triggerCards.contains(card));
        displayMessages(effects, null);
    }

    protected void onReplacementPurchased()
    {
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.ReplacementPurchased, true);
        displayMessages(effects, null);
    }

    protected void messageOnUnitMoved(UnitStack stack, Region arrivalRegion)
    {
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.UnitMoved, true);
        if (ListUtil.isNullOrEmpty(effects))
            return;
        // An effect survives when its triggerUnits share at least one unit with the moved stack
        // and, if it names an arrival region, that region is the one reached. Example:
        // triggerUnits {A, B} with region R; stack {B, C} arriving in R keeps it, while the same
        // stack arriving anywhere else drops it.
        effects.RemoveAll((DisplayMessageEffect e) => e.triggerUnits == null || Util.isNullOrEmpty(e.triggerUnits.commonUnits(stack, false))
            || (e.triggerUnitsArrivalRegion != null && e.triggerUnitsArrivalRegion != arrivalRegion));
        displayMessages(effects, null);
    }

    protected void messageOnUnitPurchased(Unit unit)
    {
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.UnitPurchased, true);
        if (ListUtil.isNullOrEmpty(effects))
            return;
        // Keeps only effects whose triggerUnits contain the purchased unit.
        effects.RemoveAll((DisplayMessageEffect e) => !e.triggerUnits.contains(unit, false));
        displayMessages(effects, null);
    }

    #endregion user actions

    #region game start and battle phase start
    /// <summary>
    /// In the battle phase this returns before reaching displayMessages, so the callback is not
    /// invoked on that path.
    /// </summary>
    public virtual void displayMessagesOnStart(bool phaseInitialized, CommonDelegates.VoidDelegate callback = null)
    {
        //ignore the message effect display at start of battle phase; displayMessagesOnBattlePhaseStart handles it.
        if (GM.currentPhase.type == GamePhaseType.Battle)
            return;

        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.None, phaseInitialized);
        displayMessages(effects, callback);
    }

    public void displayMessagesOnBattlePhaseStart(BattlePhaseType battlePhase, DomainType battleDomain, CommonDelegates.VoidDelegate callback)
    {
        // Both the battle domain and the battle phase must equal the ones given. The callback
        // still runs through displayMessages when no effect matches.
        List<DisplayMessageEffect> effects = getMessageEffectsForEvent(UserActionEventType.None, true);
        if (!ListUtil.isNullOrEmpty(effects))
        {
            effects.RemoveAll((DisplayMessageEffect e) => e.battleDomain != battleDomain || e.battlePhase != battlePhase);
        }
        displayMessages(effects, callback);
    }
    #endregion game start and battle phase start

    /// <summary>
    /// Returns null with no phase, and an empty list when the phase has no PhaseDisplayMessage
    /// modifiers. An effect is kept only when its modifier's originObject is a
    /// DisplayMessageEffect, its phase-initialized and phase-scene requirements are met, and both
    /// its trigger type and showPhase match.
    /// </summary>
    protected List<DisplayMessageEffect> getMessageEffectsForEvent(UserActionEventType triggerType, bool phaseInitialized)
    {
        if (currentPhase == null)
            return null;

        List<DisplayMessageEffect> effects = new List<DisplayMessageEffect>();

        ModificatorList modifiers = currentPhase.GetModifiers().withEffect(ModificatorEffectType.PhaseDisplayMessage);
        if (Util.isNullOrEmpty(modifiers))
            return effects;

        for (int i = 0, cnt = modifiers.count; i < cnt; i++)
        {
            DisplayMessageEffect displayMessageEffect = modifiers[i].originObject as DisplayMessageEffect;
            if (displayMessageEffect == null)
                continue;

            if (displayMessageEffect.requiresPhaseInitialized && !phaseInitialized)
                continue;

            if (displayMessageEffect.requiresPhaseScene && !MonoSingleton<GlobalManager>.Instance.phaseSceneLoaded)
                continue;

            if (displayMessageEffect.triggerType == triggerType && displayMessageEffect.showPhase == currentPhase.type)
                effects.Add(displayMessageEffect);

        }
        return effects;
    }

    protected void displayMessages(List<DisplayMessageEffect> effects, CommonDelegates.VoidDelegate callback)
    {
        // With nothing to show, the callback runs at once so that a caller waiting on it still
        // continues.
        if (ListUtil.isNullOrEmpty(effects) || currentPhase == null)
        {
            if (callback != null) callback();
            return;
        }
        //remove modifiers linked to effects otherwise they will be re-applied
        currentPhase.removeModificatorsFromEffects(effects, true);
        // The callback is handed on to the message manager together with the effects.
        MonoSingleton<InGameMessageManager>.Instance.displayCardMessages(effects, callback);
    }


}
