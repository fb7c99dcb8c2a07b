/*
 * Fills the header of the structure window with the city stamp, fortification level, nation flag,
 * port and airport marks, and the VP, treasury and tension a conquest would give the current
 * player's side. GUIStructureInfos calls set with the shown structure. Each element is skipped
 * when its field is unassigned, and hidden when its asset fails to load or, for the conquest
 * values, when the value is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIStructureInfosHead : MonoBehaviour
{
    public RawImage cityStamp;
    public RawImage defenseValueIcon;
    public RawImage vpIcon;
    public RawImage treasuryIcon;
    public RawImage tensionIcon;
    public Image nationFlag;
    public RawImage portIcon;
    public RawImage airportIcon;

    public Text defenseValue;
    public Text vpValue;
    public Text treasuryValue;
    public Text tensionValue;

    /// <summary>
    /// A null structure leaves every element as it was.
    /// </summary>
    public void set(Structure structure)
    {
        if (structure == null)
            return;

        string texturePath = string.Empty;
        ScenarioModel scenario = GM.currentScenario;
        Nation nation = structure.Nation;
        // The conquest values below are computed against the current player's side, not the
        // structure owner's.
        NationSide playerSide = GM.currentPlayer.nationSide;

        if (this.cityStamp != null)
        {
            texturePath = GM.currentScenario.pathToStructuresGraphx(structure.Stamp);
            this.cityStamp.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            this.cityStamp.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        if (defenseValueIcon != null && defenseValue != null)
        {
            // The defense icon shows only for fortifications, while the level text is written for
            // every structure.
            defenseValueIcon.gameObject.SetActive(structure.IsFortification);
            defenseValue.text = GM.structures.fortificationLevel(structure).ToString();
        }

        if (vpIcon != null && nation != null)
        {
            texturePath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP);
            vpIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            // A value of 0 hides both icon and number. The number's visibility ignores load
            // errors: a value of 5 with a failed icon load hides the icon but still shows "5".
            int valueVp = structure.ConquestVp(playerSide);
            vpIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError && valueVp != 0);
            if (vpValue != null)
            {
                vpValue.text = valueVp.ToString();
                vpValue.gameObject.SetActive(valueVp != 0);
            }
        }

        // Without a nation the treasury icon is hidden, because its texture path comes from the
        // nation's graphics.
        if (treasuryIcon != null)
        {
            if (nation != null)
            {
                texturePath = GM.currentScenario.pathToNationsGraphx(nation.treasuryIcon);
                treasuryIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                int valueVp = structure.ConquestTreasury(playerSide);
                treasuryIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError && valueVp != 0);
                if (treasuryValue != null)
                {
                    treasuryValue.text = valueVp.ToString();
                    treasuryValue.gameObject.SetActive(valueVp != 0);
                }
            }
            else
                treasuryIcon.gameObject.SetActive(false);
        }

        if (tensionIcon != null)
        {
            // Tension uses the scenario's icon and is hidden when there is no current scenario.
            if (scenario != null)
            {
                texturePath = scenario.pathToScenarioGraphx(scenario.iconTension);
                tensionIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                int valueVp = structure.ConquestTension(playerSide);
                tensionIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError && valueVp != 0);
                if (tensionValue != null)
                {
                    tensionValue.text = valueVp.ToString();
                    tensionValue.gameObject.SetActive(valueVp != 0);
                }
            }
            else
                tensionIcon.gameObject.SetActive(false);
        }

        if (this.nationFlag != null)
        {
            if (nation != null)
            {
                texturePath = GM.currentScenario.pathToNationsGraphx(nation.mapFlagTexture);
                // nationFlag is an Image, so the flag is loaded as a sprite rather than a texture.
                this.nationFlag.sprite = MonoSingleton<AssetManager>.Instance.loadSprite(texturePath);
                this.nationFlag.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
                this.nationFlag.gameObject.SetActive(false);
        }

        // Port and airport marks show only when the structure has that facility and the icon
        // loaded without error.
        if (this.portIcon != null)
        {
            if (scenario != null && structure.IsPort)
            {
                texturePath = scenario.pathToScenarioGraphx(scenario.iconStructurePort);
                this.portIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                this.portIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
                this.portIcon.gameObject.SetActive(false);
        }

        if (this.airportIcon != null && scenario != null)
        {
            if (scenario != null && structure.IsAirport)
            {
                texturePath = scenario.pathToScenarioGraphx(scenario.iconStructureAirport);
                this.airportIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                this.airportIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
                this.airportIcon.gameObject.SetActive(false);
        }
    }
}
