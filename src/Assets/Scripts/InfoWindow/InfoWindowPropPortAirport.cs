/*
 * Shows how many units sit inside a port or an airport structure. The inspector flags isPort and
 * isAirport choose the mode, and isPort wins when both are set. Start picks the label by the same
 * precedence. set counts the units in the structure's stack whose main move domain matches the
 * mode: Sea for ports, Air for airports. It hides the row when the structure lacks that facility
 * or when neither flag is set.
 */
using UnityEngine.UI;


public class InfoWindowPropPortAirport : InfoWindowProp
{


    public Text value;
    public bool isPort;
    public bool isAirport;


    void Start()
    {
        if (propName != null)
        {
            if (isPort)
            {
                propName.text = L.str("Structure_Prop_Inside_Port");
                return;
            }
            if (isAirport)
            {
                propName.text = L.str("Structure_Prop_Inside_Airport");
            }
        }
    }


    public void set(Structure structure)
    {
        if (structure == null)
        {
            show(false);
            return;
        }

        if (isPort)
        {
            if (structure.IsPort)
            {
                GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconStructurePort);
                if (value != null)
                {
                    // Only units whose main move domain is Sea are counted, so a unit that can
                    // also move by sea but mainly moves elsewhere is left out.
                    value.text = structure.ToStack.withMainMoveDomain(DomainType.Sea).count.ToString();
                }
                show(true);
            }
            else
            {
                show(false);
            }
        }
        else if (isAirport)
        {
            if (structure.IsAirport)
            {
                GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconStructureAirport);
                if (value != null)
                {
                    // Counts only units whose main move domain is Air.
                    value.text = structure.ToStack.withMainMoveDomain(DomainType.Air).count.ToString();
                }
                show(true);
            }
            else
            {
                show(false);
            }
        }
        else
        {
            show(false);
        }
    }
}
