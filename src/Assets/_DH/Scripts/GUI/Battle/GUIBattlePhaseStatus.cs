using UnityEngine;

/// <summary>
/// Shows the phase title and description through TypeWriter texts.
/// </summary>
public class GUIBattlePhaseStatus : MonoBehaviour
{
    //Exposed elements.
    public TypeWriter phaseTitle;
    public TypeWriter phaseDesc;

    //Prepare GUIBattlePhaseStatus for Awakes.
    protected void Awake()
    {
        // Both start empty, so text stored in the prefab is not shown before the first phase.
        if (phaseTitle != null) phaseTitle.type(string.Empty);
        if (phaseDesc != null) phaseDesc.type(string.Empty);
    }

    //Set phase title.
    public void setPhaseTitle(string title)
    {
        if (phaseTitle != null) phaseTitle.type(title);
    }

    //Set phase descrition.
    public void setPhaseDesc(string desc)
    {
        if (phaseDesc != null) phaseDesc.type(desc);
    }

    //Set both phase title and descrition at once.
    public void set(string title, string desc)
    {
        if (phaseTitle != null) phaseTitle.type(title);
        if (phaseDesc != null) phaseDesc.type(desc);
    }
}
