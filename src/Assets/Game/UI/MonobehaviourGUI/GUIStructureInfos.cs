/*
 * Shows one structure's details in a non-phase scene and lets the player drag unit stacks between
 * its land, sea and air containers. AwakeGui fixes each container's move domain. start then limits
 * what each container accepts, routes drag callbacks to addStack and removeStack, blocks map
 * interaction and fills the window from the currently selected structure through setStructure.
 * setStructure merges the structure's stacks with same-side garrison units, splits them by main
 * move domain and dims the icon of any section that is empty or absent. close reopens map
 * interaction and tells the structure anchor to leave structure mode for the active move domain.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUIStructureInfos : GUIScene
{
    public UnitStackContainerView landUnits;
    public UnitStackContainerView seaUnits;
    public UnitStackContainerView airUnits;
    public RawImage landIcon;
    public RawImage airportIcon;
    public RawImage portIcon;
    public RawImage titleFlag;
    public RawImage siege;
    public RawImage blockade;
    public Text title;
    public GUIStructureInfosHead headInfos;

    /// <summary>
    /// Anchor of the region view that holds the structure. setStructure assigns it, and addStack,
    /// removeStack and close act through it but do nothing with it while it is null.
    /// </summary>
    protected RegionAnchorStructureView structureAnchor;

    public override void AwakeGui()
    {
        this.isPhaseScene = false;
        base.AwakeGui();

        this.landUnits.setMoveDomain(DomainType.Land);
        this.seaUnits.setMoveDomain(DomainType.Sea);
        this.airUnits.setMoveDomain(DomainType.Air);
    }

    protected override void start()
    {
        base.start();

        // The separate info window canvas is hidden only off mobile, and only when both the HUD
        // and its canvas exist.
        if (!SystemUtil.isOnMobileDevice
            && GM.gameScene.hud != null
            && GM.gameScene.hud.infoWindowCanvas != null)
        {
            GM.gameScene.hud.infoWindowCanvas.show(false);
        }

        // Map interaction stays off while this window is open; close turns it back on after
        // base.close.
        GM.gameScene.setUserInteractions(false);

        if (this.landUnits != null)
        {
            // Each container accepts drops only of its own domain, but stacks of any domain may be
            // dragged out of it.
            this.landUnits.setDropDomain(new DomainType[] { DomainType.Land });
            this.landUnits.setDragDomain(new DomainType[] { DomainType.All });
            // Dragging a stack into or out of any container is written to the model structure
            // through addStack and removeStack.
            this.landUnits.onRemoveDraggedStack = removeStack;
            this.landUnits.onAddDraggedStack = addStack;
        }

        if (this.seaUnits != null)
        {
            this.seaUnits.setDropDomain(new DomainType[] { DomainType.Sea });
            this.seaUnits.setDragDomain(new DomainType[] { DomainType.All });
            this.seaUnits.onRemoveDraggedStack = removeStack;
            this.seaUnits.onAddDraggedStack = addStack;
        }

        if (this.airUnits != null)
        {
            this.airUnits.setDropDomain(new DomainType[] { DomainType.Air });
            this.airUnits.setDragDomain(new DomainType[] { DomainType.All });
            this.airUnits.onRemoveDraggedStack = removeStack;
            this.airUnits.onAddDraggedStack = addStack;
        }

        // Fills the view from GM.structures.currentSelected; a null selection returns at once and
        // leaves the window unfilled.
        setStructure(GM.structures.currentSelected);
    }

    protected override void close()
    {
        base.close();
        GM.gameScene.setUserInteractions(true);

        // The anchor leaves structure mode for the current move domain, except when no move domain
        // is active or a pre-phase card play is running.
        if (structureAnchor != null
            && GM.phases.currentMoveDomain != DomainType.None
            && !GSM.guiCards.prePhaseCardPlay)
        {
            this.structureAnchor.outOfStructure(GM.phases.currentMoveDomain);
        }
    }

    /// <summary>
    /// If the structure's region has no view, structureAnchor keeps whatever an earlier call
    /// assigned.
    /// </summary>
    public void setStructure(Structure structure)
    {
        if (structure == null)
            return;

        // find the region where the structure is located, and the structure anchor to activate it's target highlight
        Region region = GM.regions.withStructure(structure);
        RegionView regionView = GSM.map.viewFor(region);
        if (regionView != null)
            this.structureAnchor = regionView.structureView();

        // Pairs with the outOfStructure call in close, which restores the anchor when the window
        // shuts.
        if (structureAnchor != null)
            this.structureAnchor.hideAnchorOutOfStructure();

        ScenarioModel scenario = GM.sc.Current;
        string texturePath = string.Empty;
        // Each domain icon is loaded from the scenario graphics and hidden when no texture comes
        // back.
        if (this.landIcon != null)
        {
            texturePath = scenario.pathToScenarioGraphx(scenario.iconLandCombatUnit);
            this.landIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            if (this.landIcon.texture == null)
            {
                this.landIcon.gameObject.SetActive(false);
            }
        }

        if (this.airportIcon != null)
        {
            texturePath = scenario.pathToScenarioGraphx(scenario.iconAirCombatUnit);
            this.airportIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            if (this.airportIcon.texture == null)
            {
                this.airportIcon.gameObject.SetActive(false);
            }
        }

        if (this.portIcon != null)
        {
            texturePath = scenario.pathToScenarioGraphx(scenario.iconNavalCombatUnit);
            this.portIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            if (this.portIcon.texture == null)
            {
                this.portIcon.gameObject.SetActive(false);
            }
        }

        if (this.siege != null)
        {
            // Siege and blockade icons show only when the structure is in that state and the asset
            // manager reports no error; otherwise they are hidden.
            if (structure.HasSiege())
            {
                texturePath = scenario.pathToScenarioGraphx(scenario.iconSiege);
                this.siege.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                this.siege.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
                this.siege.gameObject.SetActive(false);
        }

        if (this.blockade != null)
        {
            if (structure.HasBlockade)
            {
                texturePath = scenario.pathToScenarioGraphx(scenario.iconStructureBlockade);
                this.blockade.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
                this.blockade.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
            }
            else
                this.blockade.gameObject.SetActive(false);
        }

        if (title != null)
        {
            // Falls back to ShortName when name is null or empty; either key goes through L.str
            // for localization.
            this.title.text = L.str(string.IsNullOrEmpty(structure.name) ? structure.ShortName : structure.name);
        }

        if (titleFlag != null && structure.Nation != null)
        {
            texturePath = scenario.pathToNationsGraphx(structure.Nation.flagTexture);
            this.titleFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath, false, true);
            if (this.titleFlag.texture == null)
            {
                this.titleFlag.gameObject.SetActive(false);
            }
        }

        if (headInfos != null)
            headInfos.set(structure);

        // Builds one stack from the structure's stacks, then adds garrison units. Each garrison
        // entry maps a unit id to a step count: an entry of 3 sets GM.units[id] to 3 steps and
        // adds it to the stack, while an entry of 0, or a unit whose nation is not on the
        // structure's side, is skipped.
        UnitStack structureStack = structure.Stacks.ToUnitStack();
        NationSide nationSide = GM.nationSides.sideFor(structure.Nation);
        if (DictionaryUtil.isNotEmpty<Guid, int>(structure.GarrisonUnits))
        {
            foreach (KeyValuePair<Guid, int> garrisonUnit in structure.GarrisonUnits)
            {
                if (garrisonUnit.Value > 0)
                {
                    Unit u = GM.units[garrisonUnit.Key];
                    if (u != null && nationSide.contains(u.Nation))
                    {
                        u.SetSteps(garrisonUnit.Value);
                        structureStack.addUnit(u);
                    }
                }
            }
        }

        UnitStack stack = null;

        if (landUnits != null)
        {
            landUnits.reset();
            landUnits.SetStructure(structure);
            // withMainMoveDomain keeps the units whose main domain is land; an empty result dims
            // the land icon instead of adding a stack.
            stack = structureStack.withMainMoveDomain(DomainType.Land);
            if (stack.count == 0)
            {
                disableLand();
            }
            else
            {
                landUnits.AddStack(stack);
            }
        }

        if (seaUnits != null)
        {
            // The sea container is shown only for ports. For a non-port it is hidden, and the port
            // icon is still dimmed.
            seaUnits.gameObject.SetActive(structure.IsPort);
            if (structure.IsPort)
            {
                seaUnits.reset();
                seaUnits.SetStructure(structure);
                stack = structureStack.withMainMoveDomain(DomainType.Sea);
                if (stack.count == 0)
                {
                    disablePort();
                }
                else
                {
                    seaUnits.AddStack(stack);
                }
            }
            else
            {
                disablePort();
            }
        }

        if (airUnits != null)
        {
            // Same rule as the sea section, keyed on IsAirport.
            airUnits.gameObject.SetActive(structure.IsAirport);
            if (structure.IsAirport)
            {
                airUnits.reset();
                airUnits.SetStructure(structure);
                stack = structureStack.withMainMoveDomain(DomainType.Air);
                if (stack.count == 0)
                {
                    disableAirport();
                }
                else
                {
                    airUnits.AddStack(stack);
                }
            }
            else
            {
                disableAirport();
            }
        }
    }

    /// <summary>
    /// Dims the airport icon to half alpha while keeping its RGB, so a colour of (1, 1, 1, 1)
    /// becomes (1, 1, 1, 0.5), then refreshes the air container's frame. It uses airUnits without a
    /// null check; setStructure calls it only inside its airUnits check.
    /// </summary>
    protected void disableAirport()
    {
        if (this.airportIcon != null)
        {
            this.airportIcon.color = new Color(this.airportIcon.color.r, this.airportIcon.color.g, this.airportIcon.color.b, 0.5f);
        }
        this.airUnits.updateFrame();
    }

    /// <summary>
    /// Same dimming for the land icon and land container.
    /// </summary>
    protected void disableLand()
    {
        if (this.landIcon != null)
        {
            this.landIcon.color = new Color(this.landIcon.color.r, this.landIcon.color.g, this.landIcon.color.b, 0.5f);
        }
        this.landUnits.updateFrame();
    }

    /// <summary>
    /// Same dimming for the port icon and sea container.
    /// </summary>
    protected void disablePort()
    {
        if (this.portIcon != null)
        {
            this.portIcon.color = new Color(this.portIcon.color.r, this.portIcon.color.g, this.portIcon.color.b, 0.5f);
        }
        this.seaUnits.updateFrame();
    }

    /// <summary>
    /// Drop callback from the containers: adds the stack to the anchor's structure using the
    /// GM.units registry. Does nothing when the stack, the anchor or its structure is null.
    /// </summary>
    protected void addStack(UnitStack stack)
    {
        if (stack == null || this.structureAnchor == null || this.structureAnchor.structure == null)
            return;

        this.structureAnchor.structure.AddStack(GM.units, stack);
    }

    /// <summary>
    /// Drag-out callback: removes the stack from the anchor's structure, with the same null guards
    /// as addStack.
    /// </summary>
    protected void removeStack(UnitStack stack)
    {
        if (stack == null || this.structureAnchor == null || this.structureAnchor.structure == null)
            return;

        this.structureAnchor.structure.RemoveStack(stack);
    }
}
