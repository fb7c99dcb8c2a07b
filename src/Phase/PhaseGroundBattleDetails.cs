/// <summary>The details of the turn's ground battles: the naval details' work, on the land domain.</summary>
public class PhaseGroundBattleDetails : PhaseNavalBattleDetails
{
    public override void resetImpl(bool loading = false)
    {
        base.resetImpl(loading);
        type = GamePhaseType.BattleGroundDetails;
        name = SharedData.phaseNames[type];
        pDomain = DomainType.Land;
    }
}
