/*
 * A debug dialog in which the user picks a starting region, one of the current player's unit
 * stacks there, and a destination. It then runs PathFinding for that stack and writes each
 * region's resulting cost onto the map views. Each dropdown is backed by a dictionary keyed 0..n-1
 * in option order, so a dropdown's value looks its item up directly. The lists depend on each
 * other: stacks are read from the chosen from-region, and destinations from the chosen stack.
 * onValidate reads the choices and toggles, runs one of two path modes, labels the map and closes
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


public class GUIAIConfigPath : GUIScene
{
    /// <summary>
    /// Buttons whose on state adds their RegionState to the list of states the search avoids.
    /// </summary>
    [SerializeField]
    public List<ToggleStateToAvoid> statesToAvoid;

    public Dropdown regionFromChoice;

    public Dropdown regionToChoice;

    public Dropdown regionStackChoice;

    // other option.
    public Dropdown modeChoice;

    public Dropdown algoChoice;

    public InputField triesInput;

    public InputField countResultInput;

    public Toggle landToggle;

    public Toggle seaToggle;

    public Button executeButton;

    /// <summary>
    /// Simply keep the index - region map so we don't have to 
    /// iterate through all regions.
    /// </summary>
    protected Dictionary<int,Region> pFromRegions;
    /// <summary>
    /// Index-to-item maps for the destination and stack dropdowns, refilled whenever their options
    /// are rebuilt.
    /// </summary>
    protected Dictionary<int,Region> pToRegions;
    protected Dictionary<int,DomainType> pDomainRegions;
    protected Dictionary<int,RegionAnchorUnitView> pStackRegions;

    public override void AwakeGui()
    {
        isPhaseScene = false;

        base.AwakeGui();
    }

    void Start()
    {
        // The build order matters. If the from-list is empty, regionFrom is null, so the stack
        // list stays empty and the destination list ends empty too.
        updateRegionFromChoices();
        updateDomainChoices();
        updateStackChoices();
        updateRegionToChoices();
    }

    public void updateDomainChoices()
    {
         // no domain selection yet.
    }

    public void updateRegionFromChoices()
    {
        if(regionFromChoice == null)
        {
            return;
        }

        regionFromChoice.ClearOptions();

        int lCount = GM.sc.Regions.count;

        Region lActor = null;

        if(pFromRegions==null)
        {
            pFromRegions = new Dictionary<int,Region>();
        }
        else
        {
            pFromRegions.Clear();
        }

        List<string> lOpts = new List<string>();
        for(int i=0;i<lCount;++i)
        {
            lActor = GM.sc.Regions[i];

            // Only regions where the current player's side has units are offered as starting
            // points.
            if(lActor.hasUnits(GM.currentPlayer.nationSide,false,false))
            {
                // Using the current Count as the key numbers matches 0, 1, 2… in the same order as
                // lOpts. If only regions 1 and 3 qualify, key 0 maps to region 1 and key 1 to
                // region 3, matching dropdown values 0 and 1.
                pFromRegions[pFromRegions.Count] = lActor;
                lOpts.Add(lActor.name);
            }

        } // next region

        regionFromChoice.AddOptions(lOpts);

    }

    public void updateRegionToChoices()
    {
        if(regionToChoice == null)
        {
            return;
        }

        regionToChoice.ClearOptions();

        List<string> lOpts = new List<string>();
        int lCount = GM.sc.Regions.count;

        Region lActor = null;

        if(pToRegions==null)
        {
            pToRegions = new Dictionary<int,Region>();
        }
        else
        {
            pToRegions.Clear();
        }

        // The map has already been cleared here, so with no stack selected both the dropdown and
        // the map end empty.
        if(regionStack == null)
        {
            return;
        }

        // The side comes from the selected stack's units, not from the current player.
        NationSide lSide = GM.nationSides.sideFor(regionStack.units);

        Modificator? lModificator;

        for(int i=0;i<lCount;++i)
        {
            lActor = GM.sc.Regions[i];
            // A region is listed only if it is playable and its accept check for these units
            // returns MoveSelectedPass; the modifier output is ignored.
            if(lActor.playable && lActor.accept(regionStack.units,lSide,false,out lModificator,false) == RegionState.MoveSelectedPass)
            {
                pToRegions[pToRegions.Count] = lActor;
                lOpts.Add(lActor.name);
            }
        } // next region

        regionToChoice.AddOptions(lOpts);
    }

    public void updateStackChoices()
    {
        if(regionStackChoice == null)
        {
            return;
        }

        regionStackChoice.ClearOptions();

        Region lRFrom = regionFrom;

        if(lRFrom == null)
        {
            return;
        }

        // This is null when the from-region has no view or the view returns no list; in that case
        // the dropdown is left empty after being cleared.
        List<RegionAnchorUnitView> lUnitViews = GM.sc.Regions.viewForRegion(lRFrom)?.unitViewsForSide(GM.currentPlayer.nationSide);

        if(lUnitViews == null)
        {
            return;
        }

        int lCount = lUnitViews.Count;

        List<string> lOpts = new List<string>();

        if(pStackRegions == null)
        {
            pStackRegions = new Dictionary<int,RegionAnchorUnitView>();
        }
        else
        {
            pStackRegions.Clear();
        }

        for(int i=0;i<lCount;++i)
        {
            pStackRegions[pStackRegions.Count] = lUnitViews[i];
            // Reads back the entry just stored (key Count-1) to label the option with its stack's
            // name.
            lOpts.Add(pStackRegions[pStackRegions.Count-1].units.name);

        }
        regionStackChoice.AddOptions(lOpts);
    }

    /// <summary>
    /// Returns null rather than an empty list when the toggle list is missing or no toggle is on.
    /// </summary>
    protected List<RegionState> avoidSelectStateList()
    {
        if(statesToAvoid == null)
        {
            return null;
        }

        List<RegionState> lPossiblesStates = null;
        for(int i=0,lCount = statesToAvoid.Count;i<lCount;++i)
        {
            if(statesToAvoid[i].isOn)
            {
                if(lPossiblesStates == null)
                {
                    lPossiblesStates = new List<RegionState>();
                }
                lPossiblesStates.Add(statesToAvoid[i].state);
            }
        }
        return lPossiblesStates;
    }

    protected Region regionFrom
    {
        get{

            if(regionFromChoice == null || pFromRegions==null)
            {
                return null;
            }

            Region lRegion;
            // TryGetValue yields null for a value with no entry, for example when the dropdown has
            // no options.
            return pFromRegions.TryGetValue(regionFromChoice.value, out lRegion) ? lRegion : null;
        }
    }

    protected Region regionTo
    {
        get{

            if(regionToChoice == null || pToRegions == null)
            {
                return null;
            }

            Region lRegion;
            return pToRegions.TryGetValue(regionToChoice.value, out lRegion) ? lRegion : null;
        }
    }

    protected DomainType regionDomain
    {
        get{
            
            if(regionStack != null)
            {
                return regionStack.mainMoveDomain;
            }
            else
            {
                // With no stack selected, Land is the default domain.
                return DomainType.Land;
            }
        }
    }

    protected RegionAnchorUnitView regionStack
    {
        get{

            if(regionStackChoice == null || pStackRegions == null)
            {
                return null;
            }

            RegionAnchorUnitView lView;
            return pStackRegions.TryGetValue(regionStackChoice.value, out lView) ? lView : null;

        }
    }

    public void onValidate()
    {

        // fill the gathering of path configuration and see which path the AI take.

        Region lFrom = regionFrom;
        Region lTo = regionTo;
        DomainType lDomain = regionDomain;
        RegionAnchorUnitView lStack = regionStack;
        // Nothing runs without a stack; from and to may still be null and are passed on as they
        // are.
        if(lStack == null)
        {
            return;
        }
        List<RegionState> lAvoids = avoidSelectStateList();

        // A mode value of 0 runs the region-cost update below; any other value runs the
        // cheapest-path search.
        bool lSelectPath = modeChoice != null && modeChoice.value == 0;
        bool lUseCrossBorderCost = algoChoice != null && algoChoice.value == 1;

        List<DomainType> lDomains = new List<DomainType>();

        bool lSea = seaToggle != null && seaToggle.isOn;
        bool lLand = landToggle != null && landToggle.isOn;

        if(lSea)
        {
            lDomains.Add(DomainType.Sea);
        }

        if(lLand)
        {
            lDomains.Add(DomainType.Land);
        }

        if(executeButton != null)
        {
            // The execute button is turned green and disabled before the search starts.
            executeButton.GetComponent<Image>().color = Color.green;
            executeButton.enabled = false;

        }

        PathFinding lP = new PathFinding(lFrom,lStack.units,lStack.mainMoveDomain,lTo);

      
        // Parameters are set only when at least one avoid toggle is on; otherwise SetParameters is
        // not called.
        if(!ListUtil.isNullOrEmpty(lAvoids))
        {
            // force to avoid state list.
            lP.SetParameters(
                false, // Always validate (not used)
                false,
                lAvoids,
                null, // Note: when no states are set by avoids,  
                      // we assume that all directions are allowed,
                null, // Note: when no formation is allowed, stop path if max fatigue is reached
                float.MaxValue, // no limitations.
                true,
                false // do not force path accross allies territories
            );
        }

        if(!lSelectPath) // the algo to use
        {
            int lTries;
            // Falls back to 50 tries when the field is missing or its text does not parse, for
            // example when it is empty or reads "abc".
            lP.TriesPerPath = triesInput != null && int.TryParse(triesInput.text, out lTries) ? lTries : 50;

            if(lP.GetCheapestPath(false) == null)
            {
                GLV.logError("No valid path found.");
            }

            GLV.show(true);
        }
        else if(lUseCrossBorderCost) // the algo
        {
            // Both cost branches pass the same limit and differ only in the flag, which is true
            // when the algo dropdown is on its second entry (value 1).
            lP.UpdateRegionCosts(true,double.MaxValue);
        }
        else
        {
            lP.UpdateRegionCosts(false,double.MaxValue);
        }

        // set the result on the game show.
        List<RegionView> lRegionViews = GSM.map.regionViews;
        int lCount = lRegionViews.Count;
        string lS;
        for(int i=0;i<lCount;++i)
        {
            // An infinite cost prints as the ∞ sign; any other cost prints as its number.
            lS = lP.PathFindingCost(lRegionViews[i].region) == float.PositiveInfinity ? "∞" : lP.PathFindingCost(lRegionViews[i].region).ToString();
            lRegionViews[i].setDebugInfos(lS);
            lRegionViews[i].showDebugInfos(true);
        }

        // Hides the debug console and closes this dialog, while the cost labels stay shown on the
        // map.
        GM.gameScene.showDebugConsole(false);
        close();
    }

    public void onCancel()
    {
        close();
    }

}
