/// <summary>
/// Battle details panel for land battles: sets pDomain to Land.
/// </summary>
public class GUIBattleGroundDetails : GUIBattleDetails
{
    public override void AwakeGui()
    {
        base.AwakeGui();
        pDomain = DomainType.Land;
    }
}
