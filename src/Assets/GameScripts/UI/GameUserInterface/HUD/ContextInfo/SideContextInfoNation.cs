/*
 * Fills one nation entry in the side info window: the flag (hidden when the texture load fails),
 * the localized name, a background in the nation's color, the unit icon, and the number of that
 * nation's units on the map. Each widget is optional, and a null nation leaves the entry
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideContextInfoNation : MonoBehaviour
{
    [SerializeField] protected RawImage nationFlag;
    [SerializeField] protected Text nationName;
    [SerializeField] protected RawImage counterBackground;
    [SerializeField] protected RawImage unitIcon;
    [SerializeField] protected Text unitNumber;

    public void Init(Nation nation)
    {
        if (nation == null)
            return;

        if (nationFlag != null)
        {
            string path = GM.currentScenario.pathToNationsGraphx(nation.flagTexture);
            nationFlag.texture = AM.LoadTexture(path, false, true);
            nationFlag.gameObject.SetActive(!AM.hadError);
        }

        if (nationName != null)
        {
            nationName.text = L.str(nation.name);
        }

        if (counterBackground != null)
        {
            counterBackground.color = nation.nationColor;
        }

        if (unitIcon != null)
        {
            unitIcon.texture = AM.LoadTexture(GM.currentScenario.pathToNationsGraphx(nation.statsUnitIcon), false, true);
        }

        if (unitNumber != null)
        {
            // Counts only the nation's units whose status is On_Map, evaluated once when the entry
            // is built.
            unitNumber.text = GM.units.WithNation(nation).withStatus(UnitStatusType.On_Map).count.ToString();
        }
    }
}
