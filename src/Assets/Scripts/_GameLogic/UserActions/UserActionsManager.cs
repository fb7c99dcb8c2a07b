/// <summary>
/// Relays player actions to subscribers as a single event, passing a UserActionEventType and the
/// action's objects as arguments. Calls with an empty stack or a null region, card or unit are
/// dropped without raising the event.
/// </summary>
public class UserActionsManager : MonoSingleton<UserActionsManager> {

    public delegate void OnUserAction(UserActionEventType type, params object[] args);
    public event OnUserAction onUserActionEvent;

    public void onStackMoved(UnitStack stack, Region arrivalRegion) {
        if (Util.isNullOrEmpty(stack) || arrivalRegion == null)
            return;

        onUserActionEvent?.Invoke(UserActionEventType.UnitMoved, stack, arrivalRegion);
    }

    public void onCardPurchased() {
        onUserActionEvent?.Invoke(UserActionEventType.CardPurchased);
    }

    public void onCardPlayed(Card card) {
        if (card == null)
            return;
        onUserActionEvent?.Invoke(UserActionEventType.CardPlayed, card);
    }

    public void onReplacementPurchased() {
        onUserActionEvent?.Invoke(UserActionEventType.ReplacementPurchased);
    }

    public void onUnitPurchased(Unit unit) {
        if (unit == null)
            return;
        onUserActionEvent?.Invoke(UserActionEventType.UnitPurchased, unit);
    }

    /// <summary>
    /// Removes every subscriber at once, so anything listening must subscribe again afterward.
    /// </summary>
    public void reset() {
        onUserActionEvent = null;
    }
}
