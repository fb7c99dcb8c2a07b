/*
 * These components fill the info window's widgets from a selected Unit, Region or Structure. Each
 * widget has set overloads that either fill it and show it or hide it. It has a show(bool) that
 * switches its GameObject on or off. Container classes (InfoWindowIcons, InfoWindowMiniature,
 * InfoWindowProperties and the property lists) pass the selected object to their optional child
 * widgets and hide the children that don't apply to that kind of object. Images come from
 * AssetManager, and a widget's visibility then follows the manager's hadError flag, read right
 * after the load. InfoWindowList feeds an EnhancedScroller from a model list built by its
 * subclasses, and its row views send clicks back to the list through OnEntryClicked.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;
#region WindowInfo 
/// <summary>
/// Shows the flag of the nation that owns a unit, structure or region, and gives that nation's name
/// as the tooltip.
/// </summary>
public class InfoWindowFlagNation : MonoBehaviour,ITooltipContentProvider
{
    public Image icon;
    /// <summary>
    /// Remembered so the tooltip can name the nation; it is set back to null whenever the flag is
    /// hidden, so the tooltip then returns null.
    /// </summary>
    protected Nation currentNation = null;
    /// <summary>
    /// Builds the flag path from the nation's mapFlagTexture through the current scenario and loads
    /// it as a sprite. A null sprite leaves the previous sprite in place. Visibility then depends
    /// on whether the load raised the AssetManager error flag.
    /// </summary>
    public void set(Unit unit)
    {
        if(unit == null || icon == null || unit.Nation == null)
        {
            show(false);
            currentNation = null;
            return;
        }
        currentNation = unit.Nation;
        string path = GM.currentScenario.pathToNationsGraphx(currentNation.mapFlagTexture);
        Sprite spr = MonoSingleton<AssetManager>.Instance.loadSprite(path);
        if(spr != null)
        {
            icon.sprite = spr;
        }
        // hadError is read straight after loadSprite, so nothing else may load an asset between
        // these two calls or the flag would follow the wrong load.
        show(!MonoSingleton<AssetManager>.Instance.hadError);
    }
    /// <summary>
    /// Same steps as the unit overload, with the nation taken from the structure.
    /// </summary>
    public void set(Structure structure)
    {
        if(structure == null || icon == null || structure.Nation == null)
        {
            show(false);
            currentNation = null;
            return;            
        }
        currentNation = structure.Nation;
        string path = GM.currentScenario.pathToNationsGraphx(currentNation.mapFlagTexture);
        Sprite spr = MonoSingleton<AssetManager>.Instance.loadSprite(path);
        if (spr != null)
        {
            icon.sprite = spr;
        }
        show(!MonoSingleton<AssetManager>.Instance.hadError);
    }
    /// <summary>
    /// Same steps again, with the nation taken from the region's lowercase nation field.
    /// </summary>
    public void set(Region region)
    {
        if(region == null || icon == null || region.nation == null)
        {
            show(false);
            currentNation = null;
            return;
        }
        currentNation = region.nation;
        string path = GM.currentScenario.pathToNationsGraphx(currentNation.mapFlagTexture);
        Sprite spr = MonoSingleton<AssetManager>.Instance.loadSprite(path);
        if (spr != null)
        {
            icon.sprite = spr;
        }
        show(!MonoSingleton<AssetManager>.Instance.hadError);
    }
    /// <summary>
    /// Sets the icon's active state as well as this object's. A child keeps its own activeSelf in
    /// Unity, so an icon hidden on its own would stay hidden when only this object was switched
    /// back on.
    /// </summary>
    public void show(bool state)
    {
        if(icon != null)
        {
            icon.gameObject.SetActive(state);
        }
        gameObject.SetActive(state);
    }
    #region ITooltipContentProvider implemetation
    /// <summary>
    /// This provider gives no advanced tooltip text.
    /// </summary>
    string ITooltipContentProvider.GetAdvancedTooltipText(GameObject o)
    {
        return null;
    }

    /// <summary>
    /// Returns the nation name while a flag is shown and null after a hide, because currentNation
    /// is cleared in those paths.
    /// </summary>
    string ITooltipContentProvider.GetTooltipText(GameObject o)
    {
        if (currentNation != null)
        {
            return currentNation.name;
        }
        else
        {
            return null;
        }

    }
    #endregion
}
/// <summary>
/// A row of small indicator icons. Each set overload decides which icons apply to that kind of
/// object and hides the rest. Every child field is null-checked, so a prefab may leave any of them
/// unassigned.
/// </summary>
public class InfoWindowIcons : MonoBehaviour
{
    public InfoWindowFlagNation flagNation;

    public InfoWindowAirport airport;
    public InfoWindowPort port;
    public InfoWindowVictoryPoint victoryPoint;
    public InfoWindowTreasury treasury;
    public InfoWindowTension tension;
    public InfoWindowSupplied supplied;

    public InfoWindowUnitHeavy unitHeavy;
    public InfoWindowUnitRole unitRole;
    public InfoWindowUnitInfo UnitInfo;
    public InfoWindowUnitLdrHierarchy unitLdrHierarchy;

    public Image background;

    public void set(Unit unit)
    {
        if (unit == null)
        {
            show(false);
            return;
        }
        show(true);
        if(background != null)
        {
            // The background takes the nation colour, or white when the unit has no nation.
            background.color = unit.Nation == null ? Color.white : unit.Nation.nationColor;
        }

        // Shared
        if(flagNation != null)
        {
            flagNation.set(unit);
        }
        // Victory point, airport, port, treasury and tension icons never apply to units, so they
        // are hidden.
        if(victoryPoint != null)
        {
            victoryPoint.show(false);
        }
        if(airport != null)
        {
            airport.show(false);
        }
        if(port != null)
        {
            port.show(false);
        }
        if(treasury != null)
        {
            treasury.show(false);
        }
        if(tension != null)
        {
            tension.show(false);
        }
        if (supplied != null)
        {
            // The supplied indicator is a warning: it is shown only when the unit is not supplied,
            // and only in that case is a delay value set and displayed.
            bool isSupplied = unit.IsSupplied();
            supplied.show(!isSupplied);
            if (!isSupplied)
            {
                supplied.setDelay(666);
                supplied.showDelay();
            }
        }

        // Unit Specific
        if(unitHeavy != null)
        {
            unitHeavy.setUnit(unit);
        }
        if(unitRole != null)
        {
            unitRole.setUnit(unit);
        }
        if(UnitInfo != null)
        {
            UnitInfo.setUnit(unit);
        }
        if (unitLdrHierarchy != null)
        {
            unitLdrHierarchy.setUnit(unit);
        }
    }
    
    public void set(Region region)
    {
        if(region == null)
        {
            show(false);
            return;
        }
        // Uses the region's own nationSide when it has one, and otherwise looks the side up from
        // the region's nation. If neither gives a side, the whole row is hidden.
        var nationSide = region.nationSide == null ? GM.nationSides[region.nation] : region.nationSide;
        if(nationSide == null)
        {
            show(false);
            return;
        }
        show(true);
        if (background != null)
        {
            // Colour priority is the nation colour first, then the side colour when the region
            // names a side directly, then white. For example, a region with no nation but an
            // explicit side gets that side's colour.
            background.color = region.nation == null ? (region.nationSide == null ? Color.white : nationSide.sideColor) : region.nation.nationColor;
        }
        // Shared
        if (flagNation != null)
        {
            flagNation.set(region);
        }
        if (victoryPoint != null)
        {
            victoryPoint.set(region,nationSide);
        }
        if (airport != null)
        {
            airport.show(false);
        }
        if (port != null)
        {
            port.show(false);
        }
        if (treasury != null)
        {
            treasury.set(region, nationSide);
        }
        if (tension != null)
        {
            tension.show(false);
        }
        if (supplied != null)
        {
            // The warning shows when the region does not supply the resolved side. The delay part
            // is hidden because it only applies to units.
            supplied.show(!GM.regions.supplies(region, nationSide));
            supplied.hideDelay();
        }
        // Unit Specific
        if (unitHeavy != null)
        {
            // The unit-only icons are hidden for regions.
            unitHeavy.show(false);
        }
        if (unitRole != null)
        {
            unitRole.show(false);
        }
        if (UnitInfo != null)
        {
            UnitInfo.show(false);
        }
        if (unitLdrHierarchy != null)
        {
            unitLdrHierarchy.show(false);
        }
    }
    
    public void set(Structure structure)
    {
        if (structure == null)
        {
            show(false);
            return;
        }
        // Unlike regions, a structure's side comes only from looking up its nation.
        var nationSide = GM.nationSides[structure.Nation];

        if (nationSide == null)
        {
            show(false);
            return;
        }
        show(true);
        if (background != null)
        {
            background.color = structure.Nation == null ? Color.white : structure.Nation.nationColor;
        }

        // Shared
        if (flagNation != null)
        {
            flagNation.set(structure);
        }
        if (victoryPoint != null)
        {
            victoryPoint.set(structure, nationSide);
        }
        if (airport != null)
        {
            // The airport and port icons follow the structure's own flags, and these are the only
            // two icons driven by booleans on the structure itself.
            airport.show(structure.IsAirport);
        }
        if (port != null)
        {
            port.show(structure.IsPort);
        }
        if (treasury != null)
        {
            treasury.set(structure, nationSide);
        }
        if (tension != null)
        {
            // Tension is filled only for structures; the unit and region views hide it.
            tension.set(structure);
        }
        if (supplied != null)
        {
            supplied.show(false);
        }
        // Unit Specific
        if (unitHeavy != null)
        {
            unitHeavy.show(false);
        }
        if (unitRole != null)
        {
            unitRole.show(false);
        }
        if (UnitInfo != null)
        {
            UnitInfo.show(false);
        }
        if (unitLdrHierarchy != null)
        {
            unitLdrHierarchy.show(false);
        }
    }

    /// <summary>
    /// Hides every child icon and resets the background to white, but leaves the row's own
    /// GameObject active.
    /// </summary>
    public void hideAll()
    {
        if (background != null)
        {
            background.color = Color.white;
        }

        // Shared
        if (flagNation != null)
        {
            flagNation.show(false);
        }
        if (victoryPoint != null)
        {
            victoryPoint.show(false);
        }
        if (airport != null)
        {
            airport.show(false);
        }
        if (port != null)
        {
            port.show(false);
        }
        if (treasury != null)
        {
            treasury.show(false);
        }
        if (tension != null)
        {
            tension.show(false);
        }
        if (supplied != null)
        {
            supplied.show(false);
        }

        // Unit Specific
        if (unitHeavy != null)
        {
            unitHeavy.show(false);
        }
        if (unitRole != null)
        {
            unitRole.show(false);
        }
        if (UnitInfo != null)
        {
            UnitInfo.show(false);
        }
        if (unitLdrHierarchy != null)
        {
            unitLdrHierarchy.show(false);
        }
    }
    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// Base for scrollable lists in the info window. A subclass builds `list` and pushes it to the
/// scroller in UpdateScroller, and reacts to a row click in OnEntryClicked. Rows are either side
/// headers or normal entries, told apart by the model's name.
/// </summary>
public abstract class InfoWindowList : InfoWindowTab,
        EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
{

    /// <summary>
    /// A model with this name is drawn with the side-header prefab instead of the entry prefab.
    /// </summary>
    protected const string sideFakeModelsName = "NameForSideFakeModels";

    [SerializeField] protected EnhancedUI.EnhancedScroller.EnhancedScroller scroller;

    /// <summary>
    /// Row heights handed to the scroller: 25 for entries and 28 for the other case chosen in
    /// GetCellViewSize.
    /// </summary>
    private const int entryHeight = 25;
    private const int sideEntryHeight = 28;

    /// <summary>
    /// May be null, and the scroller then reports zero cells.
    /// </summary>
    protected List<CoreModel> list;

    /// <summary>
    /// Kept in lower case. Filtering by it is left to the subclass's UpdateScroller.
    /// </summary>
    protected string searchString = "";

    [SerializeField] protected InfoWindowListSide sidePrefab;
    [SerializeField] protected InfoWindowListEntry modelPrefab;

    public abstract void OnEntryClicked(CoreModel model);
    protected abstract void UpdateScroller();

    /// <summary>
    /// The delegate is assigned before the first UpdateScroller, so the scroller has this object to
    /// ask for cell counts, sizes and views.
    /// </summary>
    protected void Start()
    {
        scroller.Delegate = this;
        UpdateScroller();
    }
    public void OnSearchStringChanged(string str)
    {
        // Every change of the search text rebuilds the list through the subclass.
        searchString = str.ToLower();
        UpdateScroller();
    }

    #region IEnhancedScrollerDelegate implementation
    /// <summary>
    /// Chooses the prefab by the marker name. The scroller hands back a pooled view for that
    /// prefab, so Init must rewrite everything the row shows. Entry rows also get this list, so
    /// their clicks come back to OnEntryClicked.
    /// </summary>
    EnhancedUI.EnhancedScroller.EnhancedScrollerCellView IEnhancedScrollerDelegate.GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller _scroller, int dataIndex, int cellIndex)
    {
        var model = list[dataIndex];
        if (model.name == sideFakeModelsName)
        {
            InfoWindowListSide sideCell = scroller.GetCellView(sidePrefab) as InfoWindowListSide;
            sideCell.Init(model);
            return sideCell;
        }
        else
        {
            InfoWindowListEntry cellView = scroller.GetCellView(modelPrefab) as InfoWindowListEntry;
            cellView.Init(model, this);
            return cellView;
        }
    }

    /// <summary>
    /// Returns 28 for a model whose name is exactly "0" and 25 for every other model.
    /// </summary>
    float IEnhancedScrollerDelegate.GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller _scroller, int dataIndex)
    {
        if(list[dataIndex].name == "0")
        {
            return sideEntryHeight;
        }
        else
        {
            return entryHeight;
        }
    }

    int IEnhancedScrollerDelegate.GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller _scroller)
    {
        if(list != null)
            return list.Count;
        return 0;
    }
    #endregion
}
/// <summary>
/// One clickable row of the list: it shows the localized model name and sends clicks to the owning
/// list with the model it was last set up with.
/// </summary>
public class InfoWindowListEntry : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    [SerializeField] protected Text nameText;
    [SerializeField] protected Button button;
    [SerializeField] protected RawImage background;
    [SerializeField] protected RawImage vpIcon;
    /// <summary>
    /// Set in Init; the list controller that receives this row's clicks.
    /// </summary>
    private InfoWindowList listController;
    /// <summary>
    /// The model passed back to the controller on click.
    /// </summary>
    private CoreModel model;

    protected virtual void Awake()
    {
        // Loads the victory point icon once for each row instance, from the current scenario's
        // iconVP graphic.
        vpIcon.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP));
    }

    /// <summary>
    /// A null model returns at once, leaving the row as it was. Otherwise the model's name is shown
    /// through the localization lookup L.str.
    /// </summary>
    public virtual void Init(CoreModel m, InfoWindowList list)
    {
        if (m == null)
            return;

        model = m;
        nameText.text = L.str(m.name);

        listController = list;
        if (button != null)
        {
            // Row views are reused by the scroller and Init runs on each reuse. Clearing the
            // listeners first keeps one OnClick per button; otherwise one click would report the
            // entry several times.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }
    }

    /// <summary>
    /// Sends the model stored by the latest Init to the list that set up this row.
    /// </summary>
    public void OnClick()
    {
        listController.OnEntryClicked(model);
    }

    /// <summary>
    /// Removes the listener added in Init when the row is destroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(OnClick);
        }
    }    
}
/// <summary>
/// Header row for a group of list entries, showing the side's name, its flag and a tinted
/// background.
/// </summary>
public class InfoWindowListSide : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    [SerializeField] protected RawImage sideFlag;
    [SerializeField] protected RawImage background;
    [SerializeField] protected Text sideName;
    
    /// <summary>
    /// Finds the side from the model's runtime type. A region uses its nationSide field directly,
    /// while structures and units go through their nation. Other model types, and null, leave the
    /// header unchanged.
    /// </summary>
    public void Init(CoreModel model)
    {
        if (model == null)
            return;

        if (model is Region)
        {
            Init((model as Region).nationSide);
        }
        if (model is Structure)
        {
            Init((model as Structure).Nation);
        }
        if (model is Unit)
        {
            Init((model as Unit).Nation);
        }
    }
    
    /// <summary>
    /// Looks the nation up in GM.nationSides and fills the header from the side it finds.
    /// </summary>
    public void Init(Nation nation)
    {
        var nationSide = GM.nationSides[nation];
        Init(nationSide);
    }

    /// <summary>
    /// A null side gets the "without side" label, a hidden flag and a black background at 0.4
    /// alpha. A real side gets its localized name, its flag and its colour at the same 0.4 alpha.
    /// </summary>
    public void Init(NationSide s)
    {
        if (s == null)
        {
            sideName.text = L.str("InfoWindow_WithoutSide");
            sideFlag.gameObject.SetActive(false);
            background.color = Colors.toAlphaColor(Color.black, 0.4f);
            return;
        }
        sideName.text = L.str(s.DisplayName);
        sideFlag.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(s.flag));
        // The flag is switched back on here because a reused header may have hidden it in the
        // null-side branch.
        sideFlag.gameObject.SetActive(true);
        background.color = Colors.toAlphaColor(s.sideColor, 0.4f);
    }
}
/// <summary>
/// The large picture of the selected terrain or structure, with its tooltip and the small value
/// badges that go with each kind.
/// </summary>
public class InfoWindowMiniature : MonoBehaviour
{
    public RawImage miniature;
    public InfoWindowDifficulty difficulty;
    public InfoWindowMoveCost moveCost;
    public InfoWindowSiege siege;
    public InfoWindowDefense defense;

    public TooltipComponent miniatureTT;

    /// <summary>
    /// Units have no miniature: every badge is hidden, the tooltip is cleared and the panel is
    /// hidden.
    /// </summary>
    public void set(Unit unit)
    {
        if (moveCost != null)
        {
            moveCost.show(false);
        }
        if (difficulty != null)
        {
            difficulty.show(false);
        }
        if (siege != null)
        {
            siege.show(false);
        }
        if (defense != null)
        {
            defense.show(false);
        }
        if (miniatureTT != null)
        {
            miniatureTT.SetText(string.Empty);
        }
        show(false);
    }

    public void set(Region region)
    {
        if (miniature == null || region == null || region.currentTerrain == null)
        {
            show(false);
            return;
        }
        // The terrain picture is found by the terrain's stamp in the scenario's terrain graphics.
        string path = GM.currentScenario.pathToTerrainsGraphx(region.currentTerrain.stamp);
        
        miniature.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        if (miniatureTT != null)
        {
            // The tooltip is the localized "General_Terrain" label, a colon, the localized terrain
            // name, then the description on the next line.
            miniatureTT.SetText(string.Format("{0} : {1}\n{2}", L.str("General_Terrain"), L.str(region.currentTerrain.name), L.str(region.currentTerrain.description)));
        }
        // Visibility is decided by the load error flag read right after loadTexture. The badges
        // below are still updated when the picture failed to load.
        show(!MonoSingleton<AssetManager>.Instance.hadError);


        // Regions show the move cost and difficulty badges; siege and defense apply only to
        // structures.
        if (moveCost != null)
        {
            moveCost.set(region);
        }
        if (difficulty != null)
        {
            difficulty.set(region);
        }
        if (siege != null)
        {
            siege.show(false);
        }
        if (defense != null)
        {
            defense.show(false);
        }
    }

    /// <summary>
    /// Loads the structure picture by its Stamp and clears the tooltip, because structures get no
    /// terrain text.
    /// </summary>
    public void set(Structure structure)
    {
        if (miniature == null || structure == null)
        {
            show(false);
            return;
        }
        string path = GM.currentScenario.pathToStructuresGraphx(structure.Stamp);
        miniature.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        if (miniatureTT != null)
        {
            miniatureTT.SetText(string.Empty);
        }
        show(!MonoSingleton<AssetManager>.Instance.hadError);

        if (moveCost != null)
        {
            moveCost.show(false);
        }
        if (difficulty != null)
        {
            difficulty.show(false);
        }
        if (siege != null)
        {
            siege.set(structure);
        }
        if (defense != null)
        {
            defense.set(structure);
        }
    }

    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// A badge showing the region's movement cost as plain text.
/// </summary>
public class InfoWindowMoveCost : MonoBehaviour
{
    public Text value;

    public void set(Region region)
    {
        if (region == null)
        {
            show(false);
            return;
        }
        if (value != null)
        {
            value.text = region.moveCost.ToString();
        }
        show(true);
    }

    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// Port icon whose texture comes from the scenario's port icon and is loaded once in Start. After
/// that, InfoWindowIcons decides whether it is visible.
/// </summary>
public class InfoWindowPort : MonoBehaviour
{
    public RawImage icon;


    /// <summary>
    /// Unity runs Start when the object is first active. A show(true) that first turns the icon on
    /// can therefore end here and be hidden again, when the scenario is missing or the load fails.
    /// </summary>
    protected void Start()
    {
        ScenarioModel scenario = GM.currentScenario;
        if (scenario == null || icon == null)
        {
            show(false);
            return;
        }
        string path = scenario.pathToScenarioGraphx(scenario.iconStructurePort);

        icon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
        if (MonoSingleton<AssetManager>.Instance.hadError)
        {
            show(false);
            return;
        }
    }

    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// Base for one labelled property row; propName holds the label text.
/// </summary>
public class InfoWindowProp : MonoBehaviour
{
    public Text propName;

    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// Shows the region property list or the structure property list, and hides the other one.
/// </summary>
public class InfoWindowProperties : MonoBehaviour
{
    public InfoWindowPropListRegion regionInfo;
    public InfoWindowPropListStructure structureInfo;

    public void set(Region region)
    {
        if (regionInfo != null)
        {
            regionInfo.set(region);
        }
        if (structureInfo != null)
        {
            structureInfo.show(false);
        }
    }

    public void set(Structure structure)
    {
        if (regionInfo != null)
        {
            regionInfo.show(false);
        }
        if (structureInfo != null)
        {
            structureInfo.set(structure);
        }
    }
}
/// <summary>
/// Row showing whether a structure is fortified, with an icon and the fortification level.
/// </summary>
public class InfoWindowPropFortified : InfoWindowProp
{
    public Text fortifiedValue;
    public RawImage fortifiedImg;
    public Text defenseValue;

    /// <summary>
    /// The localized label is set once, when the row first becomes active.
    /// </summary>
    void Start()
    {
        if (propName != null)
        {
            propName.text = L.str("Structure_Prop_Is_Fortified");
        }
    }

    /// <summary>
    /// A null structure hides the row. Otherwise the Yes/No text is always filled, and the icon and
    /// level appear only for fortifications.
    /// </summary>
    public void set(Structure structure)
    {
        show(structure != null);
        if (structure == null)
        {
            return;
        }

        if (fortifiedValue != null)
        {
            fortifiedValue.text = structure.IsFortification ? L.str("General_Yes") : L.str("General_No");
        }


        if (fortifiedImg != null)
        {
            // The fortified icon is loaded on every call and shown only when the structure is a
            // fortification and the load raised no error.
            string path = GM.currentScenario.pathToStructuresGraphx(GM.currentScenario.iconStructureFortified);
            fortifiedImg.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            fortifiedImg.gameObject.SetActive(structure.IsFortification && !MonoSingleton<AssetManager>.Instance.hadError);
        }
        if (defenseValue != null)
        {
            // The level text is written for every structure but is visible only when
            // IsFortification is true.
            defenseValue.text = GM.structures.fortificationLevel(structure).ToString();
            defenseValue.gameObject.SetActive(structure.IsFortification);
        }
    }
}
/// <summary>
/// Lists the terrain and region values of a region, one row each. Rows whose source data is missing
/// are hidden.
/// </summary>
public class InfoWindowPropListRegion : MonoBehaviour
{
    public InfoWindowPropSimple atkMod;
    public InfoWindowPropSimple defMod;
    public InfoWindowPropSimple pursuit;
    public InfoWindowPropSimple breakthrough;

    public InfoWindowPropSimple moveCost;
    public InfoWindowPropSimple allowSupply;
    public InfoWindowPropSimple forage;

    public InfoWindowPropRegionCapital capital;
    public InfoWindowPropSupply isSupply;

    public void set(Region region)
    {
        // The list is shown even for a null region. In that case every row below is hidden except
        // capital and isSupply, which are given null to handle themselves.
        show(true);
        // t is null both for a null region and for a region without a current terrain. The rows
        // that depend on the terrain check t.
        Terrain t = region == null ? null : region.currentTerrain;

        if (capital != null)
        {
            capital.set(region);
        }

        if (atkMod != null)
        {
            if (t != null)
            {
                atkMod.set("Region_Prop_Atk_Mod", t.attackModifier.ToString());
            }
            else
            {
                atkMod.show(false);
            }
        }
        if (defMod != null)
        {
            if (t != null)
            {
                defMod.set("Region_Prop_Def_Mod", t.defenseModifier.ToString());
            }
            else
            {
                defMod.show(false);
            }
        }
        if (pursuit != null)
        {
            if (t != null)
            {
                // The terrain stores a ban, so the text is inverted: forbidPursuit true is shown
                // as "No".
                pursuit.set("Region_Prop_Allow_Pursuit", t.forbidPursuit ? L.str("General_No") : L.str("General_Yes"));
            }
            else
            {

                pursuit.show(false);
            }
        }

        if (breakthrough != null)
        {
            if (t != null)
            {
                // The breakthrough row inverts forbidBreakthrough the same way.
                breakthrough.set("Region_Prop_Allow_Breakthrough", t.forbidBreakthrough ? L.str("General_No") : L.str("General_Yes"));
            }
            else
            {
                breakthrough.show(false);
            }
        }

        if (moveCost != null)
        {
            if(region != null)
            {
                // Move cost and allow supply come from the region itself, so they need only a
                // region and not a terrain.
                moveCost.set("Region_Prop_Move_Cost", region.moveCost.ToString());
            }
            else
            {
                moveCost.show(false);
            }            
        }

        if (allowSupply != null)
        {
            if (region != null)
            {
                allowSupply.set("Region_Prop_Allow_Supply", region.allowSupply ? L.str("General_Yes") : L.str("General_No"));
            }
            else
            {
                allowSupply.show(false);
            }
        }
        if (forage != null)
        {
            // Forage needs both the region and its terrain.
            if (region != null && region.currentTerrain != null)
            {
                forage.set("Unit_ContextInfo_Forage", region.currentTerrain.forage.ToString());
            }
            else
            {
                forage.show(false);
            }
        }

        if (isSupply != null)
        {
            isSupply.set(region);
        }
    }
    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
/// <summary>
/// Lists a structure's port, airport, supply and fortification values.
/// </summary>
public class InfoWindowPropListStructure : MonoBehaviour
{
    [SerializeField] private InfoWindowPropMainPort mainPort;
    [SerializeField] private InfoWindowPropPortAirport isPort;
    [SerializeField] private InfoWindowPropMainAirport mainAirport;
    [SerializeField] private InfoWindowPropPortAirport isAirport;

    [SerializeField] private InfoWindowPropSimple assaultAtkMod;
    [SerializeField] private InfoWindowPropSimple assaultDefMod;

    [SerializeField] private InfoWindowPropSimple minStepsToBesiege;

    [SerializeField] private InfoWindowPropSupply isSupply;

    public void set(Structure structure)
    {
        // The caller must pass a non-null structure, because IsFortification is read below without
        // a null check.
        show(true);
        GM.regions.withStructure(structure);
        if (isPort != null)
        {
            isPort.set(structure);
        }
        if (isAirport != null)
        {
            isAirport.set(structure);
        }
        if (mainPort != null)
        {
            mainPort.set(structure);
        }
        if (mainAirport != null)
        {
            mainAirport.set(structure);
        }
        if (isSupply != null)
        {
            isSupply.set(structure);
        }

        // The three fortification rows appear only for fortifications. The assault modifiers show
        // when they are non-zero, and the minimum steps row when its value is 0 or more. For
        // example, AssaultAtkCfMod 0 hides its row and MinStepsToBesiege -1 hides its row.
        if (structure.IsFortification)
        {
            assaultAtkMod.gameObject.SetActive(structure.AssaultAtkCfMod != 0);
            assaultDefMod.gameObject.SetActive(structure.AssaultDefCfMod != 0);
            minStepsToBesiege.gameObject.SetActive(structure.MinStepsToBesiege >= 0);
            // activeSelf is read back right after SetActive, so only rows just switched on get
            // their values written.
            if (assaultAtkMod.gameObject.activeSelf)
            {
                assaultAtkMod.set("Structure_Prop_Assault_Attack_CF_Modifier", structure.AssaultAtkCfMod);
            }
            if (assaultDefMod.gameObject.activeSelf)
            {
                assaultDefMod.set("Structure_Prop_Assault_Defense_CF_Modifier", structure.AssaultDefCfMod);
            }
            if (minStepsToBesiege.gameObject.activeSelf)
            {
                minStepsToBesiege.set("Structure_Prop_StrengthPointsToBesiege", structure.MinStepsToBesiege);
            }
        }
        else
        {
            // Non-fortified structures hide all three rows, so a reused list keeps no values from
            // an earlier fortification.
            assaultAtkMod.gameObject.SetActive(false);
            assaultDefMod.gameObject.SetActive(false);
            minStepsToBesiege.gameObject.SetActive(false);
        }
    }
    public void show(bool state)
    {
        gameObject.SetActive(state);
    }
}
#endregion
