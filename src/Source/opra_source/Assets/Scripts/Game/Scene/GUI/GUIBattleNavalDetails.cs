/// <summary>
/// Battle details panel for sea battles: sets pDomain to Sea.
/// </summary>
public class GUIBattleNavalDetails : GUIBattleDetails
{
    public override void AwakeGui()
    {
        base.AwakeGui();
        pDomain = DomainType.Sea;
    }
}
