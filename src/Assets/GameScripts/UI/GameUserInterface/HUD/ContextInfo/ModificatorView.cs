/*
 * Fills one row that explains a modificator: a source icon and tooltip, a description, a signed
 * value, and a target icon and tooltip. Init first resolves a card, or failing that a scenario
 * event, that owns the modificator's effect, then colors the description and value. A block for
 * the combat-factor, morale or movement family then chooses icons and tooltips, and can overwrite
 * the source, value or tooltip set earlier. A row left without an identified source falls back to
 * the generic source icon at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModificatorView : MonoBehaviour
{
    [SerializeField] protected RawImage iconSource;
    [SerializeField] protected RawImage iconTarget;
    [SerializeField] protected Text description;
    [SerializeField] protected Text value;
    [SerializeField] protected TooltipComponent sourceTooltip;
    [SerializeField] protected TooltipComponent targetTooltip;
    
    /// <summary>
    /// Used both for neutral text and as the base color that colorForVariationDouble varies from.
    /// </summary>
    protected readonly Color normalTextColor = Color.white;

    public void Init(Modificator m, BattleRole role, ModificatorEffectFamily family)
    {
        // Set by each branch that assigns a specific source icon. If it is still false at the end
        // of Init, the generic icon is used.
        bool sourceFound = false;
        
        Card card = GM.cards.cardWithEffect(m.originObject as GameEventEffect);
        // The event lookup runs only when no card was found. The "as" cast yields null when the
        // origin is not a GameEventEffect.
        ScenarioEvent ev = card == null ? GM.events.EventWithEffect(m.originObject as GameEventEffect) : null;
        if (card != null)
        {
            sourceFound = true;
            // Every card source uses the scenario's single card icon, and the tooltip tells cards
            // apart by name.
            iconSource.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconCards), false, true);
            sourceTooltip.SetText(card.name);
        }
        else if (ev != null)
        {
            sourceFound = true;
            iconSource.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconEvents), false, true);
            sourceTooltip.SetText(ev.name);
        }
        else
        {
            // Clears any earlier tooltip. The family blocks below may still fill it in.
            sourceTooltip.SetText(string.Empty);
        }

        description.text = m.description;
        // A non-zero value is printed as a delta and colored by its variation from 0, with a plain
        // description. A zero value leaves the value empty and colors the description by type
        // instead: Alteration and Neutral use the normal color, Bonus uses the bonus color, and
        // every other type uses the malus color.
        if (m.value != 0)
        {
            value.text = TextUtil.doubleToDeltaString(m.value, false);
            value.color = TextUtil.colorForVariationDouble(0, m.value, normalTextColor, true);
            description.color = normalTextColor;
        }
        else
        {
            if (m.type == ModificatorType.Alteration || m.type == ModificatorType.Neutral)
                description.color = normalTextColor;
            else if (m.type == ModificatorType.Bonus)
                description.color = SharedData.bonusFactorColor;
            else
                description.color = SharedData.malusFactorColor;
            
            value.text = string.Empty;
        }

        if (family == ModificatorEffectFamily.CombatFactor && Modificator.isCombatModificator(m.effect))
        {
            // Only replace source tooltip if no card or event was found.
            if (card == null && ev == null)
            {
                // Assumed found up front. Only the default case resets it, for effects with no
                // dedicated icon.
                sourceFound = true;

                switch (m.effect)
                {
                    case ModificatorEffectType.TacticalCFModifier:
                        iconSource.texture = UIM.theme.leaderModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Tactical");
                        break;

                    case ModificatorEffectType.LeaderMoraleCFModifier:
                        iconSource.texture = UIM.theme.leaderModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_LeaderMorale");
                        break;

                    case ModificatorEffectType.GradePenalty:
                        iconSource.texture = UIM.theme.leaderModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_GradePenalty");
                        break;

                    case ModificatorEffectType.CavalryCFModifier:
                        iconSource.texture = UIM.theme.cavalryModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Cavalry");
                        break;

                    case ModificatorEffectType.MissileCFModifier:
                        iconSource.texture = UIM.theme.missileModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Missile");
                        break;

                    case ModificatorEffectType.AssaultAttackCFModifier:
                    case ModificatorEffectType.AssaultDefenseCFModifier:
                        iconSource.texture = UIM.theme.assaultModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Assault");
                        break;

                    case ModificatorEffectType.SupplyAttackCFPenalty:
                    case ModificatorEffectType.SupplyDefenseCFPenalty:
                        iconSource.texture = UIM.theme.supplyModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Supply");
                        break;

                    case ModificatorEffectType.EntrenchmentCFModifier:
                        iconSource.texture = UIM.theme.entrenchmentModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Entrenchment");
                        break;

                    case ModificatorEffectType.BoosterCFModifier:
                        iconSource.texture = UIM.theme.isBoostedModificatorIcon.texture;
                        // When the booster unit resolves, its name is appended to the description
                        // and the tooltip stays as set above. Only an unresolved unit gets the
                        // generic booster tooltip.
                        Unit u = GM.units[m.originObjectId];
                        if (u != null)
                            description.text += " (" + L.str(u.name) + ")";
                        else
                            sourceTooltip.SetText("Unit_ContextInfo_ModSource_Booster");
                        
                        break;

                    case ModificatorEffectType.ConnectionCFModifier:
                        // The icon comes from the connection's own graphic or falls back to a
                        // generic one. The tooltip is set only for connections with a natural
                        // type.
                        RegionConnection con = GM.connections[m.originObjectId];
                        if (con != null)
                            iconSource.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(con.iconPath), false, true);
                        else
                            iconSource.texture = UIM.theme.genericConnectionIcon.texture;
                        
                        if (con != null && con.naturalType != NaturalType.None)
                            sourceTooltip.SetText(LocalTypes.naturalTypeLocaString(con.naturalType));
                        
                        break;

                    case ModificatorEffectType.MultiRegionCFModifier:
                        iconSource.texture = UIM.theme.isBoostedModificatorIcon.texture;
                        // With role None, neither branch runs and the tooltip is left as it was.
                        if (role == BattleRole.Attacker)
                            sourceTooltip.SetText("Unit_ContextInfo_ModSource_MultiRegion");
                        else if (role == BattleRole.Defender)
                            sourceTooltip.SetText("Unit_ContextInfo_ModSource_Encirclement");
                        break;

                    case ModificatorEffectType.TerrainCFModifier:
                    case ModificatorEffectType.AirToLandOrSeaCFModifier:
                        iconSource.texture = UIM.theme.terrainModificatorIcon.texture;
                        // Names the specific terrain when originObjectId resolves to one,
                        // otherwise uses a generic terrain key.
                        Terrain t = GM.terrains[m.originObjectId];
                        if (t != null)
                            sourceTooltip.SetText(L.str(t.name));
                        else
                            sourceTooltip.SetText("Unit_ContextInfo_ModSource_Terrain");
                        break;

                    case ModificatorEffectType.VoluntaryRetreatCFModifier:
                        iconSource.texture = UIM.theme.voluntaryRetreatModificatorIcon.texture;
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_VoluntaryRetreat");
                        break;
                    
                    default:
                        sourceFound = false;
                        break;
                }
            }

            // Set Target Texture and tooltip
            // Supply has a special treatment
            if (m.effect == ModificatorEffectType.SupplyAttackCFPenalty)
            {
                iconTarget.texture = UIM.theme.attackIcon.texture;
                targetTooltip.SetText(L.str("Unit_Prop_Combat_Factor_Attack"));
            }
            else if (m.effect == ModificatorEffectType.SupplyDefenseCFPenalty)
            {
                iconTarget.texture = UIM.theme.defenseIcon.texture;
                targetTooltip.SetText(L.str("Unit_Prop_Combat_Factor_Defense"));
            }
            // else default behaviour on role
            else if (role == BattleRole.None)
            {
                iconTarget.texture = UIM.theme.attackDefenseIcon.texture;
                targetTooltip.SetText(L.str("Unit_Prop_Combat_Factor"));
            }
            else if (role == BattleRole.Attacker)
            {
                iconTarget.texture = UIM.theme.attackIcon.texture;
                targetTooltip.SetText(L.str("Unit_Prop_Combat_Factor_Attack"));
            }
            else
            {
                iconTarget.texture = UIM.theme.defenseIcon.texture;
                targetTooltip.SetText(L.str("Unit_Prop_Combat_Factor_Defense"));
            }
        }
        
        // Unlike the combat and movement blocks, this one does not check for a card or event, so a
        // booster or supply morale effect replaces the card or event icon set earlier.
        if (family == ModificatorEffectFamily.MoraleFactor && Modificator.unitMoraleModificators.Contains(m.effect))
        {
            switch (m.effect)
            {
                case ModificatorEffectType.BoosterMoraleModifier:
                    sourceFound = true;
                    iconSource.texture = UIM.theme.isBoostedModificatorIcon.texture;
                    Unit u = GM.units[m.originObjectId];
                    if (u != null)
                        description.text += " (" + L.str(u.name) + ")";
                    else
                        sourceTooltip.SetText("Unit_ContextInfo_ModSource_Booster");

                    break;
                
                case ModificatorEffectType.SupplyMoralePenalty:
                    sourceFound = true;
                    iconSource.texture = UIM.theme.supplyModificatorIcon.texture;
                    sourceTooltip.SetText("Unit_ContextInfo_ModSource_Supply");
                    break;
                
                default:
                    // Any other morale effect gets a terrain source only when originObjectId
                    // resolves to a terrain. Otherwise sourceFound keeps its earlier value.
                    Terrain t = GM.terrains[m.originObjectId];
                    if (t != null)
                    {
                        sourceFound = true;
                        iconSource.texture = UIM.theme.terrainModificatorIcon.texture;
                        sourceTooltip.SetText(L.str(t.name));
                    }
                    break;
            }
            
            iconTarget.texture = UIM.theme.moraleIcon.texture;
            // The target icon is tinted with the morale color here. No other branch in Init sets
            // iconTarget.color.
            iconTarget.color = SharedData.moraleColor;
            targetTooltip.SetText("Unit_Prop_Morale_Lvl");
        }

        if (family == ModificatorEffectFamily.MovementRange && Modificator.unitMoveModificators.Contains(m.effect))
        {
            // Source icons for movement effects are chosen only when no card or event claimed the
            // modificator.
            if (card == null && ev == null)
            {
                if (m.effect == ModificatorEffectType.SupplyMovementPenaltyChangeValue)
                {
                    sourceFound = true;
                    iconSource.texture = UIM.theme.supplyModificatorIcon.texture;
                }
                else if (m.effect == ModificatorEffectType.SupplyMovementPenaltySetValue)
                {
                    sourceFound = true;
                    iconSource.texture = UIM.theme.supplyModificatorIcon.texture;
                    // A set-value penalty shows the absolute value truncated to an int, replacing
                    // the delta text. For example, 2.7 is shown as 2, in the malus color.
                    value.text = ((int)m.value).ToString();
                    value.color = SharedData.malusFactorColor;
                }
                else
                {
                    iconSource.texture = UIM.theme.genericModificatorIcon.texture;
                }
            }

            // Applies whether or not a card or event was found. A true lock shows "-" in the malus
            // color, and a false one shows nothing.
            if (m.effect == ModificatorEffectType.LockMoveModifier)
            {
                if (m.valueAsBool())
                {
                    value.text = "-";
                    value.color = SharedData.malusFactorColor;
                }
                else
                {
                    value.text = string.Empty;
                }    
            }

            iconTarget.texture = UIM.theme.unitMoveIcon.texture;
            targetTooltip.SetText("Unit_Prop_Movement_Points");
        }
        
        if (family == ModificatorEffectFamily.Other)
        {
            // Rows of the Other family have no target, so the icon is hidden and its tooltip
            // cleared. Every other family turns the icon back on.
            iconTarget.enabled = false;
            targetTooltip.SetText(string.Empty);
        }
        else
        {
            iconTarget.enabled = true;
        }
        
        if (!sourceFound)
            iconSource.texture = UIM.theme.genericModificatorIcon.texture;
    }

    public void SetDescription(string text)
    {
        // Replaces the description Init set, including any unit name appended for boosters.
        description.text = text;
    }
}
