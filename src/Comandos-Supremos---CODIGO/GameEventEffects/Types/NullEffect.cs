/** An empty GameEventEffect that does absolutely nothing. */
public class NullEffect : GameEventEffect
{

    public NullEffect() : base()
    {
        // Allowed in battle as well, so it can occupy any effect slot.
        canBeAppliedInBattle = true;
    }

    /// <summary>
    /// Always applicable, and it adds no behaviour.
    /// </summary>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return true;
    }
}
