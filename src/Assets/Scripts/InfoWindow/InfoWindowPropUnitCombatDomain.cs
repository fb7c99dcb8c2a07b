/*
 * One combat-domain row: localized label, attack and defense text, and the domain's icon from
 * UIManager.
 */
using UnityEngine.UI;


public class InfoWindowPropUnitCombatDomain : InfoWindowProp
{


    public Text attackValue;
    public Text defenseValue;
    public Image domainIcon;


    public void set(string name, string atkValue, string defValue, DomainType domain)
    {
        if (propName != null) { propName.text = L.str(name); }
        if (attackValue != null) { attackValue.text = atkValue; }
        if (defenseValue != null) { defenseValue.text = defValue; }
        if (domainIcon != null) { domainIcon.sprite = UIManager.Instance.getDomainIcon(domain); }
        // All fields are written first. The row then hides if the name or either value is empty,
        // or if the domain is None.
        gameObject.SetActive(!TextUtil.isNullOrEmpty(name) && !TextUtil.isNullOrEmpty(atkValue) && !TextUtil.isNullOrEmpty(defValue) && domain != DomainType.None);
    }
}
