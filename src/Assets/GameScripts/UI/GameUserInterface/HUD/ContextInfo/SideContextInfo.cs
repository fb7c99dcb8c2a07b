/*
 * Fills the info window for one nation side. It shows an entry per nation, the side's name, flag
 * and a background tint, and the owning player's treasury, victory points, cards in hand and the
 * side's replacements. Init stores the side and builds everything in one UpdateGUI pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideContextInfo : ContextInfoWindow
{
    [SerializeField] protected RectTransform nationsRoot;

    [SerializeField] protected SideContextInfoNation nationPrefab;

    [SerializeField] protected Text sideName;
    [SerializeField] protected RawImage sideFlag;

    [SerializeField] protected MeshGradient backgroundGradient;

    [SerializeField] protected Text treasuryText;
    [SerializeField] protected Text victoryPointText;
    [SerializeField] protected Text cardNumberText;
    [SerializeField] protected Text replacementsText;

    [SerializeField] protected RawImage treasuryIcon;
    [SerializeField] protected RawImage victoryPointIcon;
    [SerializeField] protected RawImage replacementsIcon;

    protected NationSide side;
    
    public override void Init(object o)
    {
        // An argument that is not a NationSide leaves side null, so UpdateGUI returns without
        // building anything.
        side = o as NationSide;
        UpdateGUI();
    }

    protected void UpdateGUI()
    {
        string texture = string.Empty;
        
        // Without a nation list root, a nation prefab or a side, none of the fields are filled,
        // not even the ones that do not need the nation list.
        if (nationsRoot == null || nationPrefab == null || side == null)
            return;

        // Entries are appended and never removed, so calling UpdateGUI again would duplicate the
        // list.
        int nationCount = side.nations.Count;
        for (int i = 0; i < nationCount; i++)
        {
            SideContextInfoNation nationEntry = Instantiate(nationPrefab);
            nationEntry.Init(side.nations[i]);
            nationEntry.transform.SetParent(nationsRoot, false);
        }
        
        if (sideFlag != null)
        {
            texture = GM.currentScenario.pathToScenarioGraphx(side.flag);
            sideFlag.texture = AM.LoadTexture(texture, false, true);
            // The flag is hidden when the texture load reported an error.
            sideFlag.gameObject.SetActive(!AM.hadError);
        }

        if (sideName != null)
        {
            sideName.text = L.str(side.DisplayName);
        }

        if (backgroundGradient != null)
        {
            Color.RGBToHSV(side.sideColor, out float hue, out float saturation, out float brightness);
            // Darkens by lowering the HSV brightness. For example, a brightness of 0.9 becomes 0.7
            // with hue and saturation unchanged.
            brightness -= 0.2f;
            Color gradColor = Color.HSVToRGB(hue, saturation, brightness);
            backgroundGradient.startColor = Colors.toAlphaColor(gradColor, bgndGradientAlpha);
        }

        Player p = GM.players.with(side);
        // The text stats are filled only when a player controls the side. Otherwise they keep
        // their prefab values.
        if (p != null)
        {
            if (treasuryText != null)
            {
                // A hidden treasury hides the text rather than filling it.
                if (GM.currentScenario.hideTreasury)
                    treasuryText.gameObject.SetActive(false);
                else
                    treasuryText.text = p.treasury.ToString();
            }

            if (victoryPointText != null)
                victoryPointText.text = p.victoryPoints.ToString();

            if (cardNumberText != null)
                cardNumberText.text = p.cardsInHandCount.ToString();

            if (replacementsText != null)
                replacementsText.text = side.replacements.ToString();
        }

        if (treasuryIcon != null)
        {
            if (GM.currentScenario.hideTreasury)
            {
                treasuryIcon.gameObject.SetActive(false);
            }
            else
            {
                texture = GM.currentScenario.pathToNationsGraphx(side.mainNation.treasuryIcon);
                treasuryIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texture, false, true, false, true, false);
            }
        }

        if (victoryPointIcon != null)
        {
            texture = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
            victoryPointIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texture, false, true, false, true, false);
        }

        if (replacementsIcon != null)
        {
            texture = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconReplacement);
            // Falls back to the land combat unit icon when the replacement path comes back null.
            if (texture == null)
                texture = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
            replacementsIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texture, false, true, false, true, false);
        }
    }

}
