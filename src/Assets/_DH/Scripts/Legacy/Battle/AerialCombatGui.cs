/// <summary>
/// Runs the base AwakeGui, then sets pDomain to DomainType.Air, so Air overrides anything the base
/// call set.
/// </summary>
public class GUIBattleAerialDetails : GUIBattleDetails
{
    public override void AwakeGui()
    {
        base.AwakeGui();
        pDomain = DomainType.Air;
    }
}
