/*
 * Shows one map region on screen. It owns the region's mesh, its material colour and texture, and
 * the child GameObjects that display the region's anchors, such as unit stacks, structure, flag,
 * battle and bombing markers. The colour comes from the region's state and a base colour
 * (playability, side colour, fog of war); SharedData.colorForState combines them and setColor
 * writes the material's _Color and _ColorEmission properties. Anchor views are found by scanning
 * this transform's children for RegionAnchorView components and skipping those flagged destroyed,
 * so the child hierarchy acts as the list of views, with only the flag view cached. Drag-and-drop
 * handlers compute a move state for the hovered region and store it on the region. On drop that
 * stored state decides whether a purchased unit is placed or a stack is split off and moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using Sirenix.Serialization;

using UnityEngine.EventSystems;
using DG.Tweening.Plugins.Options;
using PELSARAEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The RegionView component is designed to contain the view for 1 region.
/// A RegionView must contain an unity Mesh with texture
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class RegionView : MonoBehaviour
{
	#region DEBUG
	/// <summary>
	/// Debug display flags. The grade and state displays exclude each other: each show method
	/// clears the other flag before calling showDebugInfos.
	/// </summary>
	protected bool pShowGrade = false;
	protected bool pShowState = false;
	#endregion

	#region NODES
	/// <summary>
	/// Holds infoText. Awake hides it, and only showDebugInfos or showStackingInfo make it visible
	/// again. Awake and showDebugInfos use it without a null check, so it has to be assigned on the
	/// component.
	/// </summary>
	public Canvas canvas = null;
	public Text infoText = null;
	#endregion

	#region DATA
	/// <summary>
	/// Written by setLODHidden, starting as true.
	/// </summary>
	protected bool pLODHidden = true;
	// Position where the mouse entered on the region
	protected Vector3 pEnterMovePosition = new Vector3(
		float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity
	);
	// Color used to display the region
	protected Color pBaseColor = Color.white;
	/// <summary>
	/// Reads and writes the region's fog flag. With no region the getter reports false and the
	/// setter does nothing, so applyFOW and removeFOW only change colours until setRegion has run.
	/// </summary>
	public bool isUnderFOW
	{
		get => region != null && region.isUnderFOW;

		set
		{
			if (region != null)
				region.setFOW(value);
		}
	}
	/// <summary>
	/// Filled from the generated mesh in createMesh and then recentred on the region position.
	/// setRegionPosition moves only its centre, so its size stays that of the mesh.
	/// </summary>
	public Bounds bounds;
	public CommonDelegates.UnitGUIStackEventDelegate canBeDroppedOverride;
	/// <summary>
	/// Text colours for stacking counts below their limit: dark blue for the air count and black
	/// for the ground count. A count at or above its limit is shown in red instead.
	/// </summary>
	protected readonly Color airStackingColor = new Color(0.1f, 0.1f, 0.3f);
	protected readonly Color stackingColor = Color.black;
	#endregion

    #region ShownStackingInfo
    /// <summary>
    /// Chooses which stacking count showStackingInfo displays. StackingAerial and StackingGround
    /// have the same underlying values as Aerial and Other, so any comparison treats each pair as
    /// one value.
    /// </summary>
    public enum ShownStackingInfo
    {
        None,
        Aerial,
        Other,
        StackingAerial = Aerial,
        StackingGround = Other
    }
    /// <summary>
    /// Last mode passed to showStackingInfo. updateStackingInfo reads it on every refresh to pick
    /// air or region-domain counts.
    /// </summary>
    private ShownStackingInfo currentShownStackingInfo = ShownStackingInfo.None;
    #endregion


    #region TEXTURE (PROCEDURAL)
    /// <summary>
    /// Name, including any variant suffix, of the texture last requested. It is set before the load
    /// is tried, and updateTexture returns early while the computed name stays the same.
    /// </summary>
    string currentTextureFilename;
	#endregion

	#region CONNECTION_VIEW
	/// <summary>
	/// Parent of the connection marker objects. Every connection method returns at once when it is
	/// null.
	/// </summary>
	public Transform connectionsViewRoot;
	/// <summary>
	/// When true, a playable region with a side takes that side's colour as its base colour. Start
	/// clears it and showSideColor sets it.
	/// </summary>
	public bool sideColorOn { get; protected set; }
	#endregion

	/// <summary>
	/// Optional listeners for pointer events on anchor views. updateAnchorCallbacks wires
	/// unit-stack and structure views to the relay methods, and the relays call these only when
	/// they are set.
	/// </summary>
	public CommonDelegates.RegionAnchorViewDelegate onPointerEnterUnitAnchor;
	public CommonDelegates.RegionAnchorViewDelegate onPointerExitUnitAnchor;
	public CommonDelegates.RegionAnchorViewDelegate onPointerEnterStructureAnchor;
	public CommonDelegates.RegionAnchorViewDelegate onPointerExitStructureAnchor;

	#region CONNECTION_VIEW
	/// <summary>
	/// When true, connection markers appear on pointer enter and hide on pointer exit. Set through
	/// setShowConnectionsView.
	/// </summary>
	protected bool pShowConnectionView = false;
	#endregion

	#region DATA
	/// <summary>
	/// Model region stored by setRegion. Most members reach it through the region property, and
	/// many use it without a null check.
	/// </summary>
	protected Region pRegion = null;
	Renderer pRenderer = null;
	/// <summary>
	/// Looping emission tween started by a blinking setColor. Each setColor kills it first, so at
	/// most one blink runs per view.
	/// </summary>
	Tweener blinkTweener = null;
	protected TooltipComponent pTooltip = null;
	#endregion

	#region DATA

	// Whether this region view is visible or not
	protected bool pVisibleRegion = false;

	/// <summary>
	/// Filled lazily by flagView on the first lookup that finds a flag view.
	/// </summary>
	protected RegionAnchorNationFlagView pFlagView = null;
	#endregion

	#region Awake,Start
	/// <summary>
	/// Caches the renderer used by every colour, texture and strip method;
	/// GetComponent&lt;Renderer&gt; finds the MeshRenderer that RequireComponent guarantees. It
	/// also hides the text canvas until debug or stacking info is shown.
	/// </summary>
	public void Awake()
	{
		pRenderer = GetComponent<Renderer>();
		pTooltip = GetComponent<TooltipComponent>();

		canvas.gameObject.SetActive(false);
	}

	/// <summary>
	/// If setRegion has not run before Start, the GameObject is named just "_View"; createMesh
	/// later renames it with the region name and domain. Connection markers are built only in debug
	/// mode and start hidden.
	/// </summary>
	public void Start()
	{
		name = string.Format("{0}_View", (pRegion == null ? string.Empty : pRegion.name));

		sideColorOn = false;
		if (SharedData.debugMode)
		{
			createConnectionsView();
			showConnectionsView(false);
		}
	}
	#endregion

	#region CALLBACKS
	/// <summary>
	/// Unity calls this when the renderer becomes visible to any camera. containsPoint and
	/// anchorsTouched report nothing while this flag is false.
	/// </summary>
	public void OnBecameVisible() { pVisibleRegion = true; }
	/// <summary>
	/// Only stores the reference; no colour, texture, mesh or anchor view is refreshed here.
	/// </summary>
	public void setRegion(Region r)
	{
		pRegion = r;
	}

	/// <summary>
	/// Switches the info text to the AI grade display. The text is recomputed first, so it is
	/// already filled when showDebugInfos makes it visible. Outside debug mode the text write and
	/// the visibility change are both skipped, but the grade is still computed.
	/// </summary>
	public void showAIGradeRegionDebugInfos()
	{
		pShowGrade = true;
		pShowState = false;
		updateAIGradeRegionDebugInfos();
		showDebugInfos(pShowGrade);
	}

	/// <summary>
	/// Clears only the grade flag and hides the text and canvas. In debug mode that also hides a
	/// state display if one is showing.
	/// </summary>
	public void hideAIGradeRegionDebugInfos()
	{
		pShowGrade = false;
		showDebugInfos(pShowGrade);
	}

	/// <summary>
	/// Flips each live unit view's own debug display on its own, so views already showing it get
	/// hidden. view&lt;T&gt; returns null when there are no such views, which ends the method
	/// early.
	/// </summary>
	public void showAIGradeUnitDebugInfos()
	{
		var unitViews = view<RegionAnchorUnitView>();
		if (ListUtil.isNullOrEmpty(unitViews))
			return;

		for (int i = unitViews.Count - 1; i >= 0; i--)
			unitViews[i].ShowDebugInfos(!unitViews[i].debugInfosVisible);
	}

	/// <summary>
	/// Toggles the state display, so a second call hides it. The text is written directly without
	/// the debug-mode check, but showDebugInfos still keeps it hidden outside debug mode. It needs
	/// a region and does nothing without infoText.
	/// </summary>
	public void showAIStateRegionDebugInfos()
	{
		if (infoText != null)
		{
			pShowState = !pShowState;
			pShowGrade = false;
			infoText.text = region.state.ToString();
			showDebugInfos(pShowState);
		}
	}
	#endregion

	#region DEBUG_INFOS

	/// <summary>
	/// show / hide debug infos text (score...)
	/// </summary>
	public void showDebugInfos(bool state)
	{
		// Outside debug mode visibility is never touched, so the canvas stays as Awake or
		// showStackingInfo left it.
		if (!SharedData.debugMode) return;

		if (infoText != null)
			infoText.gameObject.SetActive(state);

		// The canvas is toggled together with the text, so hiding debug infos also hides any
		// stacking info shown on it.
		canvas.gameObject.SetActive(state);
	}

	/// <summary>
	/// set the debug infos text of the region
	/// </summary>
	/// <param name="text">string of debug infos</param>
	public void setDebugInfos(string text)
	{
		// Same debug-mode gate as showDebugInfos, so in normal play the text stays as it was.
		if (!SharedData.debugMode) return;

		if (infoText != null)
			infoText.text = text;
	}

	/// <summary>
	/// Writes the text without the debug-mode check and without changing its visibility.
	/// </summary>
	public void showTextInfo(string text)
	{
		if (infoText != null)
			infoText.text = text;
	}

	/// <summary>
	/// Update the debug TextMesh on top of a region to show its score and grade computed in TDS algorithm.
	/// </summary>
	protected void updateAIGradeRegionDebugInfos()
	{
		string debugInfos;
		float grade;
		float totalMultiplier;

		// Asks the current player's AI strategy for this region's score. The grade and multiplier
		// form the header line and debugInfos supplies the detail lines.
		GM.currentPlayer.aiMind.strategy.getDebugScore(region, out debugInfos, out grade, out totalMultiplier);
		// Example: grade 0.75 with multiplier 2 gives "0.75 (x 2)". The ##0.### format keeps up to
		// three decimals and drops trailing zeros.
		var str = string.Format("{0:##0.###} (x {1})", grade, totalMultiplier);
		// The detail lines are added only while the cursor hovers the region, as recorded by
		// setHovered.
		if (isHovered)
			str += "\n" + debugInfos;
		// Colour bands: a grade of 1 or more is green, 0.5 up to 1 is blue, and 0 or less is gray.
		// Grades strictly between 0 and 0.5 keep the text's default colour.
		if (grade >= 1f)
			str = TextUtil.toColor(str, Color.green);
		else if (grade >= 0.5f)
			str = TextUtil.toColor(str, Color.blue);
		else if (grade <= 0f)
			str = TextUtil.toColor(str, Color.gray);

		setDebugInfos(str);
	}
	#endregion

	#region POSITION

	/// <summary>
	/// Puts back the infinity sentinel, so the next write to enterMovePos is accepted.
	/// </summary>
	public void resetEnterMovePos()
	{
		pEnterMovePosition = new Vector3(
			float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity
			);
	}

	/// <summary>
	/// Infinity in x means no value is recorded. The getter falls back to the view's local position
	/// until a value exists. The setter keeps only the first value after a reset and ignores later
	/// writes until resetEnterMovePos runs.
	/// </summary>
	public Vector3 enterMovePos { 
		get
		{
			if (pEnterMovePosition.x == float.PositiveInfinity)
				return position;
			return pEnterMovePosition;
		}
		set
		{
			if (pEnterMovePosition.x == float.PositiveInfinity)
				pEnterMovePosition = value;
		}
	}

	/// <summary>
	/// Takes x and y from the model and z from this transform's world position, so the point sits
	/// at the view's depth. Returns zero when there is no region.
	/// </summary>
	public Vector3 regionPosition =>
		region == null
			? Vector3.zero
			: new Vector3(
				region.position.x,
				region.position.y,
				transform.position.z
			);

	/// <summary>
	/// Returns None without a region, so state-based colouring and drop checks work on an unset
	/// view.
	/// </summary>
	public RegionState regionState => region == null ? RegionState.None : region.state;

	/// <summary>
	/// Highlights the side's unit stacks that can move in the given domain. Stacks without that
	/// domain are minimized and stop animating. The others are maximized, and they pulse only when
	/// they have the domain, are not all fixed, and the region is either not in battle or the stack
	/// is hidden. None and All skip the minimize test, but hasMoveDomain still decides whether a
	/// stack pulses.
	/// </summary>
	public void setAllowedMovingDomain(DomainType domain, NationSide side)
	{
		// A null side returns before any view is changed.
		if (side == null)
			return;

		RegionAnchorUnitView anchorView;
		UnitStack stack;
		bool animate;
		// The battle state is read once, before the loop.
		bool battleState = isInBattle;

		foreach (Transform child in transform)
		{
			anchorView = child.gameObject.GetComponent<RegionAnchorUnitView>();
			// Only direct children are checked. Views without stacks, empty stacks and stacks
			// whose nation is not in the side are skipped.
			if (
				anchorView != null
				&&
				anchorView.stacks != null
				&&
				anchorView.stacks.unitCount > 0
				&&
				side.contains(anchorView.stacks.getOneNation())
			)
			{
				stack = anchorView.stacks.ToUnitStack();
				if (domain != DomainType.None && domain != DomainType.All && !stack.hasMoveDomain(domain))
				{
					anchorView.Minimize();
					anchorView.animate(false);
				}
				else
				{
					anchorView.Maximize();
					// Example: in a region that is in battle, a visible stack with the domain
					// stays maximized but does not pulse, while a hidden one still pulses.
					if (stack.hasMoveDomain(domain) && (!battleState || stack.isHidden()))
					{
						animate = !stack.allFixed();
						anchorView.animate(animate);
						// The green blink runs only when the animation was started, never on its
						// own.
						if (animate)
							anchorView.Blink(Color.green, 5);
					}
					else
					{
						anchorView.animate(false);
					}
				}
				// Every processed view is refreshed, whichever branch was taken.
				anchorView.UpdateView();
			}
		}
	}

	/// <summary>
	/// Stops the animation on every unit view among the direct children, whatever side it belongs
	/// to.
	/// </summary>
	public void stopUnitPunchAnimations()
	{
		RegionAnchorUnitView anchorView;

		foreach (Transform child in transform)
		{
			anchorView = child.gameObject.GetComponent<RegionAnchorUnitView>();

			if (anchorView != null)
			{
				anchorView.animate(false);
			}
		}
	}

	/// <summary>
	/// The parameter can possibly contain a z. The z, is however ignored and instead the transform value is kept
	/// </summary>
	public void setRegionPosition(Vector3 pos)
	{
		// Both the local position and the bounds centre take pos exactly as given, z included. The
		// centre is therefore in parent space, while createMesh sets it from region.position.
		transform.localPosition = pos;

		bounds.center = pos;
	}
	#endregion

	#region COLOR
	/// <summary>
	/// Goes through Renderer.material, which in Unity gives this renderer its own material
	/// instance, so texture and colour changes stay on this region.
	/// </summary>
	private Texture mainTexture {
		get {
			return pRenderer.material.mainTexture;
		}
		set {
			pRenderer.material.mainTexture = value;
		}
	}

	/// <summary>
	/// Enables the _Color keyword before reading it, so even a read changes the material's keyword
	/// set.
	/// </summary>
	public Color getColor()
	{
		if (!pRenderer.material.IsKeywordEnabled("_Color"))
		{
			pRenderer.material.EnableKeyword("_Color");
		}

		return pRenderer.material.GetColor("_Color");
	}

	/// <summary>
	/// Each call first stops any running blink and then blacks out the emission, so a plain
	/// setColor also ends a hover glow.
	/// </summary>
	public void setColor(Color col, bool blinking = false)
	{
		if (blinkTweener != null)
			blinkTweener.Kill();

		// remove color emission
		pRenderer.material.SetColor("_ColorEmission", Color.black);

		if (!pRenderer.material.IsKeywordEnabled("_Color"))
		{
			pRenderer.material.EnableKeyword("_Color");
		}

		// Blinking keeps the base white and tweens the emission from its current black to col over
		// one second. The tween loops without end and goes back and forth (yoyo).
		if(blinking)
		{
			pRenderer.material.SetColor("_Color", Color.white);
			if (!pRenderer.material.IsKeywordEnabled("_ColorEmission"))
			{
				pRenderer.material.EnableKeyword("_ColorEmission");
			}
			blinkTweener = pRenderer.material.DOColor(col, "_ColorEmission", 1f).SetLoops(-1, LoopType.Yoyo);
		}
		else
		{
			// Without blinking the colour goes straight into _Color, and the emission stays black.
			pRenderer.material.SetColor("_Color", col);
		}
	}

	/// <summary>
	/// Set by setHovered. While true, updateAIGradeRegionDebugInfos adds the detail lines.
	/// </summary>
	bool isHovered;
	/// <summary>
	/// Add a small white color used when the cursor goes over the region
	/// </summary>
	public void setHovered(bool state = true)
	{
		// Hovering adds a fixed 0.2 grey emission to the region's colour. Passing false writes
		// black, which also clears any other static emission.
		isHovered = state;
		if (!pRenderer.material.IsKeywordEnabled  ("_ColorEmission"))
		{
			pRenderer.material.EnableKeyword("_ColorEmission");
		}
		pRenderer.material.SetColor("_ColorEmission", state
			? new Color(.2f, .2f, .2f)
			: Color.black
		);
	}
	#endregion

	#region STRIPS
	public void setStripParameters(StripParameters parameters)
    {
        // Applies all five strip properties in a fixed order. Each setter enables its keyword
        // first, so getStripParameters will then read the stored values.
        stripActive(parameters.active);
        stripAngle(parameters.angle);
        stripColor(parameters.color);
        stripWidth(parameters.width);
        stripTransparency(parameters.transparency);
    }

    public StripParameters getStripParameters()
    {
        // A property whose keyword was never enabled reads back as a default: inactive, angle 0,
        // black, width 10, transparency 0. Example: after only stripWidth(4), width reads 4 and
        // the other fields keep their defaults. active is true only when the stored float is
        // exactly 1.
        StripParameters parameters = new StripParameters();

        if (!pRenderer.material.IsKeywordEnabled("_StripActive"))
            parameters.active = false;
        else
            parameters.active = pRenderer.material.GetFloat("_StripActive") == 1 ? true : false;


        if (!pRenderer.material.IsKeywordEnabled("_StripAngle"))
            parameters.angle = 0;
        else
            parameters.angle = pRenderer.material.GetInt("_StripAngle");


        if (!pRenderer.material.IsKeywordEnabled("_StripColor"))
            parameters.color = Color.black;
        else
            parameters.color = pRenderer.material.GetColor("_StripColor");


        if (!pRenderer.material.IsKeywordEnabled("_StripWidth"))
            parameters.width = 10;
        else
            parameters.width = pRenderer.material.GetFloat("_StripWidth");


        if (!pRenderer.material.IsKeywordEnabled("_StripTransparency"))
            parameters.transparency = 0f;
        else
            parameters.transparency = pRenderer.material.GetFloat("_StripTransparency");


        return parameters;
    }

    public void stripActive(bool state)
    {
        // Enabling the keyword is what lets getStripParameters read this value back instead of its
        // default.
        if (!pRenderer.material.IsKeywordEnabled("_StripActive"))
        {
            pRenderer.material.EnableKeyword("_StripActive");
        }

        // Stored as the float 1 or 0 because the property is numeric. getStripParameters compares
        // it with 1.
        pRenderer.material.SetFloat("_StripActive", state == true ? 1f : 0f);
    }

    public void stripAngle(int angle)
    {
        if (!pRenderer.material.IsKeywordEnabled("_StripAngle"))
        {
            pRenderer.material.EnableKeyword("_StripAngle");
        }

        // Written with SetInt, and getStripParameters reads it back with GetInt.
        pRenderer.material.SetInt("_StripAngle", angle);
    }

    public void stripColor(Color color)
    {
        if (!pRenderer.material.IsKeywordEnabled("_StripColor"))
        {
            pRenderer.material.EnableKeyword("_StripColor");
        }

        // Read back by getStripParameters; before the first call there it reads as black.
        pRenderer.material.SetColor("_StripColor", color);
    }

    public void stripWidth(float width)
    {
        if (!pRenderer.material.IsKeywordEnabled("_StripWidth"))
        {
            pRenderer.material.EnableKeyword("_StripWidth");
        }
        // Before the first call, getStripParameters reports a width of 10 regardless of the
        // material.
        pRenderer.material.SetFloat("_StripWidth", width);
    }

    public void stripTransparency(float alpha)
    {
        if (!pRenderer.material.IsKeywordEnabled("_StripTransparency"))
        {
            pRenderer.material.EnableKeyword("_StripTransparency");
        }
        // Before the first call, getStripParameters reports a transparency of 0.
        pRenderer.material.SetFloat("_StripTransparency", alpha);
    }
    #endregion

    #region ADDITIONAL_METHODS
    /// <summary>
    /// Color of the region depending on whether it is playable, the side color option and the fog of war.
    /// </summary>
    protected Color baseColor
    {
        // Priority order: unplayable region first, then the side colour when that option is on and
        // a side exists, then the custom base colour unless fogged, and the fog colour last.
        // Example: a playable, fogged region with side colour on and a side shows the side colour,
        // because that test comes before the fog test.
        get
        {
            if (!playable)
            {
                // Unplayable regions use regionNotPlayableColor. Only a region that is disabled
                // and has notGreyedOut set gets regionNotEnabledNotGreyedOutColor.
                if (region.enabled || !region.notGreyedOut)
                    return SharedData.regionNotPlayableColor;
                return SharedData.regionNotEnabledNotGreyedOutColor;
            }
            if (sideColorOn && side != null)
                return side.sideColor;
            if (!isUnderFOW)
                return pBaseColor;
            return SharedData.regionFOWColor;
        }
    }

    /// <summary>
    /// Sets a base color for the region. This is what is displayed when the sideColor option is off.
    /// </summary>
    public void setBaseColor(Color col)
    {
        // Only stores the colour. It shows at the next updateColor, resetColor or
        // updateForCurrentState.
        this.pBaseColor = col;
    }

    public void resetBaseColor()
    {
		// White is the default base colour given in the field initializer.
		setBaseColor(Color.white);
    }

    public void showSideColor(bool state = true)
    {
        // Recolours at once, keeping the current region state's colouring.
        sideColorOn = state;
        updateColor();
    }

	public void showStackingInfo(NationSide side, ShownStackingInfo shown)
    {
        // Without infoText the method logs and returns before storing the mode. When a mode is
        // stored it needs a region, since region.playable is read without a check.
        if (infoText == null)
        {
            Debug.Log("No info text for " + name);
            return;
        }

        // The mode is stored before the playable test, so later updateStackingInfo calls use it
        // even while the text is hidden.
        currentShownStackingInfo = shown;

        if (currentShownStackingInfo != ShownStackingInfo.None && region.playable)
        {
            updateStackingInfo(side);
            infoText.gameObject.SetActive(true);
            canvas.gameObject.SetActive(true);
        }
        else
        {
            infoText.text = string.Empty;
            infoText.gameObject.SetActive(false);
            canvas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the text for the stacking info shown on the region.
    /// </summary>
    /// <param name="side">The side to show the stacking for</param>
    public void updateStackingInfo(NationSide side)
    {
        // Example: in Other mode with a ground count of 5 and a limit of 4, the text is a red
        // "5/4". A negative limit or int.MaxValue prints the infinity symbol instead of a number,
        // and a negative limit never turns red because that test needs a limit of 0 or more.
        if (region.playable && side != null)
        {
            // Aerial mode counts air units against the scenario's air limit for this region. Any
            // other mode counts the region's own domain against the region's own limit.
            var inAirInfoText = currentShownStackingInfo == ShownStackingInfo.Aerial;

            int stackingValue = inAirInfoText
                ? region.stackingValueFor(side, DomainType.Air)
                : region.stackingValueFor(side, region.domain);
            int stackingLimit = inAirInfoText
                ? GM.currentScenario.RegionAirStackingLimit(region)
                : region.GetStackingLimit;

            if (stackingValue >= stackingLimit && stackingLimit >= 0)
                infoText.color = Color.red;
            else
                infoText.color = inAirInfoText ? airStackingColor : stackingColor;

            if (stackingLimit >= 0 && stackingLimit < int.MaxValue)
                infoText.text = string.Format("{0}/{1}", stackingValue, stackingLimit);
            else
                infoText.text = string.Format("{0}/{1}", stackingValue, SharedData.InfiniteSymbol);
        }
        else
        {
            // Unplayable regions and a null side get empty text, but the visibility set by
            // showStackingInfo is left as it is.
            infoText.text = string.Empty;
        }
    }

	/// <summary>
	/// Updates the color of the region depending on its state.
	/// </summary>
    public void updateColor()
    {
        // The region state and the current baseColor are combined by SharedData.colorForState,
        // without blinking.
        setColor(SharedData.colorForState(regionState, baseColor));
    }
    /// <summary>
    /// Reset the current color to the baseColor.
    /// </summary>
    public void resetColor()
    {
        // Ignores the region state and shows only the base colour. The stored state is not
        // changed.
        setColor(baseColor);
    }

    /// <summary>
    /// Updates the color of the region depending on its state, optionally blinking.
    /// </summary>
    public void updateForCurrentState(bool blinking = false)
    {
        // Same as updateColor, plus the option to blink.
        setColor(SharedData.colorForState(regionState, baseColor), blinking);
    }

    /// <summary>
    /// Clears the region state if it is one of the given states.
    /// </summary>
    public void clearState(params RegionState[] states)
    {
        // Goes through the list until a match resets the state to None. The loop then stops
        // because regionState is None. A null or empty list does nothing.
        for (int i = states == null ? 0 : states.Length, j = 0; j < i && regionState != RegionState.None; j++)
        {
            if (regionState == states[j])
                clearState();
        }
    }

    public void clearState()
    {
        // Resets the stored state and recolours through setRegionState.
        setRegionState(RegionState.None);
    }

    public void clearRegionsMoveState()
    {
        // Clears the state only when it is one of the movement-related states listed. Any state
        // not in the list is kept.
        clearState(
            RegionState.MoveNotAuthorized,
            RegionState.MoveHighlighted,
            RegionState.MoveRetreatBattle,
            RegionState.MoveSelectedBattle,
            RegionState.MoveSelectedBattleAndOverstacking,
            RegionState.MoveSelectedSiege,
            RegionState.MoveSelectedBlockade,
            RegionState.MoveSelectedBreaksBlockade,
            RegionState.MoveSelectedConquer,
            RegionState.MoveSelectedCrush,
            RegionState.MoveSelectedCrushNoCombatUnit,
            RegionState.MoveSelectedFail,
            RegionState.MoveSelectedCrossedEnemy,
            RegionState.MoveSelectedNoLeader,
            RegionState.MoveSelectedIsolatedSeaLeaders,
            RegionState.MoveSelectedNoUnitCanFight,
            RegionState.MoveSelectedOverstacking,
            RegionState.MoveSelectedNoCombatUnit,
            RegionState.MoveSelectedRegionInBattle,
            RegionState.MoveSelectedNoMoveLeft,
            RegionState.MoveSelectedInvalidDomain,
            RegionState.MoveSelectedInvalidDisembark,
            RegionState.MoveSelectedInvalidEmbarkNoTransport,
            RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity,
            RegionState.MoveSelectedInvalidEmbarkNoValidConnection,
            RegionState.MoveSelectedIntercept,
            RegionState.MoveSelectedAntiAircraft,
            RegionState.MoveSelectedInterceptAndOverstacking,
            RegionState.MoveSelectedAntiAircraftAndOverstacking,
            RegionState.MoveSelectedPass,
            RegionState.MoveSelectedPassLoadInStructure,
            RegionState.MoveSelectedPassLoadInUnit,
            RegionState.MoveSelectedPassFromPort,
            RegionState.MoveSelectedPassToPort,
            RegionState.MoveSelectedPassEmbark,
            RegionState.MoveSelectedPassDisembark,
            RegionState.MoveSelectedInvalidConnection,
            RegionState.MoveNotPlayable,
            RegionState.MoveUnitIndigenousCannotLeave,
            RegionState.MoveUnitNotAccepted,
            RegionState.MoveUnitNotAcceptedDiplomacy
        );
    }

    /// <summary>
    /// Sets the region state to the refusal state if the region does not accept the stack.
    /// </summary>
    public void updateAcceptMoveState(UnitStack stack, NationSide movingSide)
    {
        // Anything other than MoveSelectedPass means a refusal state, and only that is written.
        // The modificator is stored on the region in every case, accepted or not.
        var acceptState = region.accept(stack, movingSide, false, out var modificator);
        region.acceptModificator = modificator;
        if (acceptState != RegionState.MoveSelectedPass)
            setRegionState(acceptState);
    }

    public bool playable
    {
        // False without a region, so baseColor then takes the unplayable branch.
        get { return region != null && region.playable; }
    }

    public DomainType domain
    {
        get { return region != null ? region.domain : DomainType.None; }
    }

    public Structure structure
    {
        get { return region != null ? region.structure : null; }
    }

    /// <summary>
    /// Does nothing when the region has no flag view.
    /// </summary>
    public void setUnsupplied(bool state)
    {
        if (flagView != null)
            flagView.setUnsupplied(state);
    }
	#endregion

	#region GETTERS

    /// <summary>
    /// Local position of the view. enterMovePos falls back to it when nothing is recorded.
    /// </summary>
    public Vector3 position
    {
        get { return transform.localPosition; }
    }

    public Region region
    {
        get { return pRegion; }
    }
    public NationSide side
    {
        get
        {
            // Null without a region. baseColor and the stacking methods treat null as having no
            // side.
            return region == null ? null : region.nationSide;
        }
    }

    #endregion

    #region REGION_TEXTURE
    public void updateTextureOnNextFrame()
	{
		// Defers the texture update by one frame through a coroutine. yield return 0 waits one
		// frame.
		StartCoroutine(updateTextureCo());
	}

	IEnumerator updateTextureCo()
	{
		yield return 0;
		updateTexture();
	}

	public void updateTexture()
	{
		// Uses the region's current variant. A missing variant file falls back to the main
		// texture.
		updateTexture(region.CurrentVariantNumber);
	}

	/// <summary>
	/// Sets the procedural texture of the Region accordingly to its filename.
	/// If variant is not 0, this method will attempt to load the variant texture, but fall back to the main region texture if not exists (renders a warning)
	/// </summary>
	void updateTexture(int variant)
	{
		// Example: a region named R with variant 2 looks for R_Variant2.png, then .jpg, then
		// .jpeg. Variant 0 looks for R.png, R.jpg and R.jpeg.
		string filename = region.name;
		if (variant != 0)
			filename += $"_Variant{variant}";

		// Nothing is reloaded while the computed name matches the last one requested.
		if (filename == currentTextureFilename)
			return;

		// Update filename
		currentTextureFilename = filename;

		string path = GM.currentScenario.pathToRegionsGraphx(filename + ".png");
		if (!SystemUtil.fileExists(path))
			path = GM.currentScenario.pathToRegionsGraphx(filename + ".jpg");
		if (!SystemUtil.fileExists(path))
			path = GM.currentScenario.pathToRegionsGraphx(filename + ".jpeg");
		// A missing variant falls back to variant 0 by calling itself again. When the main texture
		// is missing, the .jpeg path is still passed to loadTexture, and a null result only logs a
		// warning.
		if (!SystemUtil.fileExists(path) && variant != 0)
		{
			Debug.LogWarning("Cannot load region texture: " + filename + ". Falling back to variant 0.");
			updateTexture(0);
			return;
		}

		// The profile's reduced map quality setting selects a different set of loadTexture flags.
		if (GM.userProfile.reduceMapQuality)
			mainTexture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, false, true);
		else
			mainTexture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, false, false, true);

		if (mainTexture == null)
			Debug.LogWarning("Cannot load region texture: " + filename);
	}

	/// <summary>
	/// Creates the mesh for the region with region boundaries... 
	/// </summary>
	public void createMesh()
	{
		// Builds the mesh from the region's outline. Triangulator indexes the 2D points, the
		// vertices are placed at z 0, and the UVs map the outline's bounding box to 0..1, so the
		// texture stretches over the whole region. Example: points spanning x 10..30 give u 0 at x
		// 10, 0.5 at x 20 and 1 at x 30.
		if (region == null)
			return;

		// Returns early without a region or outline. Otherwise at least one point is needed, since
		// the extremes are seeded from the first point.
		Vector2[] vertices2D = region.points;
		if (vertices2D == null)
			return;
		int[] triangles = new Triangulator(vertices2D).Triangulate();

		// Gives the GameObject the region name and domain, replacing the name set in Start.
		name = $"{region.name}({region.domain.ToString()})";

		float xMin = vertices2D[0].x;
		float yMin = vertices2D[0].y;
		float xMax = vertices2D[0].x;
		float yMax = vertices2D[0].y;

		Vector3[] vertices = new Vector3[vertices2D.Length];
		for(int j = 0; j < vertices.Length; j ++)
		{
			vertices[j] = new Vector3(vertices2D[j].x, vertices2D[j].y, 0.0f);

			xMin = vertices2D[j].x < xMin ? vertices2D[j].x : xMin;
			yMin = vertices2D[j].y < yMin ? vertices2D[j].y : yMin;

			xMax = vertices2D[j].x > xMax ? vertices2D[j].x : xMax;
			yMax = vertices2D[j].y > yMax ? vertices2D[j].y : yMax;
		}

		var uv = new Vector2[vertices2D.Length];
		for(int i = 0; i < vertices2D.Length; i ++)
		{
			uv[i] = new Vector2( (vertices2D[i].x - xMin) / (xMax - xMin), (vertices2D[i].y - yMin) / (yMax - yMin));
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		// The bounds come from the local mesh, and their centre is then moved to the region
		// position below.
		bounds = mesh.bounds;
		(gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;

		// Placing the view at the region position makes the outline points local to it.
		// containsPoint relies on this through InverseTransformPoint.
		transform.position = region.position;
		bounds.center = region.position;
	}

	#endregion

	#region UPDATE
	public void update()
	{
		// Only recomputes the AI grade text. Outside debug mode the text write is skipped.
		updateAIGradeRegionDebugInfos();
	}
	#endregion

	#region COMMON_ANCHORS

	public void showAnchorsUnits(bool state)
	{
	}

	/// <summary>
	/// Creates the views of the region's existing anchors that are enabled.
	/// </summary>
	public void createExistingAnchorsView()
	{
		// For each anchor: structures without a nation get the side's main nation, flag and supply
		// anchors of unplayable regions are disabled, and disabled unit anchors get a map
		// position. Only anchors still enabled get a view, so the disabling step has to come
		// before that test.
		if (region == null) return;
		if (region.anchors == null) return;
		var regionTransform = transform;
		var total = region.anchors.count;
		RegionAnchor anchor = null;

		for (var i = 0; i < total; i ++)
		{
			anchor = region.anchors[i];

			if (anchor.type == RegionAnchorType.Structure)
			{
				var structure = ((RegionAnchorStructure)anchor).structure;
				if (structure != null && structure.Nation == null && region.nationSide != null)
					structure.Nation = region.nationSide.mainNation;
			}
			else if ((anchor.type == RegionAnchorType.NationFlag || anchor.type == RegionAnchorType.SupplySource)
			         && !region.playable)
			{
				anchor.enabled = false;
			}
			else if (anchor.type == RegionAnchorType.UnitsStack && !anchor.enabled)
			{
				// TransformPoint uses the current transform, so the result depends on the view
				// having been placed first, by createMesh or setRegionPosition.
				anchor.mapPosition = regionTransform.TransformPoint(anchor.regionPosition);
			}

			if (anchor.enabled)
				addAnchorView(anchor, false, false, VisualFXType.None, default);
		}
	}

	/// <summary>
	/// Creates a new RegionAnchor of the given type, then creates its view. This will add the added anchor to the object root.
	/// </summary>
	/// <returns>The RegionAnchorView of the created RegionAnchor</returns>
	public RegionAnchorView createNewAnchorView(RegionAnchor anchor, bool worldPosStay = false, VisualFXType withFX = VisualFXType.None, VisualFXParams fxParams = default)
	{
		// Default anchors are used as they are. Any other anchor is first added to the region, and
		// the instance it returns gets the view.
		RegionAnchor anAnchor = anchor.isDefaultAnchor ? anchor : region.addAnchor(anchor);

		return addAnchorView(anAnchor, worldPosStay, false, withFX, fxParams);
	}

	/// <summary>
	/// Creates the anchor's prefab, binds the anchor, parents the view here, caches its local and
	/// world positions and wires the hover relays. worldPosStay true keeps the prefab's world
	/// placement when parenting. With addAnchor set, the anchor is also added to the region. When
	/// no prefab exists the method returns null before the region is touched.
	/// </summary>
	public RegionAnchorView addAnchorView(RegionAnchor anchor, bool worldPosStay = false, bool addAnchor = false, VisualFXType withFX = VisualFXType.None, VisualFXParams fxParams = default)
	{
		// A disabled anchor still gets a view, created invisible because visible follows
		// anchor.enabled.
		if (!anchor.enabled)
		{
			Debugger.LogWarning("Added anchor (" + anchor.type + ") is NOT enabled.");
		}

		GameObject viewGO = RegionAnchorView.prefab(anchor);
		if (viewGO == null)
		{
			return null;
		}

		RegionAnchorView view = viewGO.GetComponent<RegionAnchorView>();
		if(view != null)
		{
			view.setAnchor(anchor);
			view.visible = anchor.enabled;

			// add it to the root transform
			view.transform.SetParent(transform, worldPosStay);
			// The positions are read after SetParent, so they match the new parent.
			view.regionPosition = view.transform.localPosition;
			view.mapPosition = view.transform.position;
			updateAnchorCallbacks(view);
			if (withFX != VisualFXType.None)
			{
				VisualEffectsManager.applyFX(view.gameObject, withFX, fxParams);
			}
		}

		if(addAnchor)
		{
			region.addAnchor(anchor);
		}

		return view;
	}


	public void removeStack(UnitStack stack)
	{
		// Updates the model first, then refreshes only the unit stack views so they reflect the
		// removal.
		region.removeStack(stack);
		updateAnchorsView(RegionAnchorType.UnitsStack);
	}

	/// <summary>
	/// Matches live child views by anchor id and keeps scanning after a match, so every matching
	/// view is removed, and with removeAnchor the model anchor is removed once per match. With an
	/// effect, the view is hidden and Destroy runs as the effect's callback; otherwise DestroyView
	/// runs at once.
	/// </summary>
	public void removeAnchorView(RegionAnchor anchor, bool removeAnchor = false, VisualFXType withFX = VisualFXType.None, VisualFXParams fxParams = default)
	{
		if (anchor == null) return;

		RegionAnchorView view = null;
		foreach(Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if(view != null && !view.destroyed)
			{
				if(view.getAnchor().id == anchor.id)
				{
					if (removeAnchor)
						region.removeAnchor(anchor);
					if (withFX != VisualFXType.None)
					{
						view.show(false, true);
						VisualEffectsManager.applyFX(view.gameObject, withFX, fxParams, view.Destroy);
					}
					else
					{
						view.DestroyView();
					}
				}
			}
		}
	}

	/// <summary>
	/// afterDeath switches each unit view to its post-removal update instead of a plain refresh.
	/// </summary>
	public void updateUnitAnchorsView(bool afterDeath = false)
	{
		RegionAnchorUnitView view = null;
		foreach(Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorUnitView>();
			if(view != null)
			{
				if (afterDeath)
					view.UpdateAfterRemovingUnits(true, true);
				else
					view.UpdateView();
			}
		}
	}

	public void updateAnchorsView(RegionAnchorType type, bool includeInactive = false)
	{
		RegionAnchorView view = null;
		// GetComponentsInChildren searches all descendants, not only direct children like the
		// other scans. includeInactive also picks up views on inactive objects.
		var views = GetComponentsInChildren<RegionAnchorView>(includeInactive);
		for (int i = views == null ? 0 : views.Length, j = 0; j < i; j++)
		{
			view = views[j];
			if (view != null && view.getAnchor().type == type && !view.destroyed)
			{
				view.UpdateView();
			}
		}
	}

	/// <summary>
	/// Updates all anchor views. with forceShowStacks, the stacks gameObjects will be reactivated if inactive
	/// </summary>
	public void updateAnchorsView(bool forceShowStacks = false)
	{
		// With forceShowStacks, unit views are shown again after their refresh.
		RegionAnchorView view = null;
		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if (view != null && !view.destroyed)
			{
				view.UpdateView();

				if (forceShowStacks)
					if (view is RegionAnchorUnitView)
						((RegionAnchorUnitView)view).show(true, false);
			}
		}
	}

	public void resetStacksZ()
	{
		// Moves only unit stack views back to the default stack depth through
		// SharedData.toDefaultStackZ.
		RegionAnchorView view2 = null;
		foreach (Transform child in transform)
		{
			view2 = child.gameObject.GetComponent<RegionAnchorView>();
			if (view2 != null && !view2.destroyed && view2.type == RegionAnchorType.UnitsStack)
				view2.transform.localPosition = SharedData.toDefaultStackZ(view2.transform.localPosition);
		}
	}

	/// <summary>
	/// Passes the flag on to each live unit view, which decides whether its anchor is destroyed.
	/// </summary>
	public void removeDeadAnchorUnitsView(bool destroyAnchorsIfNeeded = false)
	{
		RegionAnchorUnitView view = null;
		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorUnitView>();
			if (view != null && !view.destroyed)
			{
				view.RemoveDeadUnits(destroyAnchorsIfNeeded);
			}
		}
	}

	public void removeDeadUnitsInStructure()
	{
		var s = region.structure;

		// Does nothing when the region has no structure.
		if (s is null)
			return;

		var u = GM.units;

		s.RemoveDeadUnits(u);
	}

	/// <summary>
	/// Inactivates anchorViews of type, according to the present value
	/// </summary>
	public void showAnchorsView(RegionAnchorType[] type, bool show)
	{
		// Sets visibility on live views whose anchor type is in the list. Setting i to viewsCount
		// ends the inner loop at the first match. A null list changes nothing.
		var viewsCount = type == null ? 0 : type.Length;
		RegionAnchorView view = null;
		RegionAnchor anchor;

		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if(view != null && !view.destroyed)
			{
				anchor = view.getAnchor();
				if (anchor != null)
				{
					for (int i = 0; i < viewsCount; i++)
					{
						if (anchor.type == type[i])
						{
							view.visible = show;
							i = viewsCount;
						}
					}
				}
			}
		}
	}



	/// <summary>
	/// Inactivate a view of a given anchor type
	/// </summary>
	public void showAnchorsView(RegionAnchorType type, bool show)
	{
		// Same as the array overload but for one type, iterating child indices directly.
		RegionAnchorView view = null;
		RegionAnchor anchor;
		Transform transform1 = transform;
		var childCount = transform1.childCount;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).gameObject.GetComponent<RegionAnchorView>();
			if (view != null && !view.destroyed)
			{
				anchor = view.getAnchor();
				if (anchor != null && anchor.type == type)
				{
					view.visible = show;
				}
			}
		}
	}

	/// <summary>
	/// Inactivate all regionViews
	/// </summary>
	public void showAllAnchorsView(bool show)
	{
		// Skips views without an anchor as well as destroyed ones.
		RegionAnchorView view = null;
		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if (view != null && !view.destroyed && view.getAnchor() != null)
			{
				view.visible = show;
			}
		}
	}

	/// <summary>
	/// Compares references among the direct children only, and destroyed views also count.
	/// </summary>
	public bool contains(RegionAnchorView view)
	{
		RegionAnchorView regView = null;
		foreach (Transform child in transform)
		{
			regView = child.gameObject.GetComponent<RegionAnchorView>();
			if (regView != null && regView == view)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Matches by anchor id, not by reference, among live direct children. Returns null for a null
	/// anchor or no match.
	/// </summary>
	public RegionAnchorView viewFor(RegionAnchor anchor)
	{
		RegionAnchorView view = null;
		if(anchor == null)
		{
			return null;
		}
		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if (view != null)
			{
				if(!view.destroyed)
					if(view.getAnchor().id == anchor.id)
						return view;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike view&lt;T&gt; and viewsForType, this returns an empty list rather than null.
	/// </summary>
	public List<RegionAnchorView> views()
	{
		RegionAnchorView view = null;
		Transform transform1 = transform;
		var childCount = transform1.childCount;
		var ret = new List<RegionAnchorView>();
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorView>();
			if (view != null)
			{
				if(!view.destroyed)
					ret.Add(view);
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns null, not an empty list, when no live view of type T exists. Callers test the result
	/// with ListUtil.isNullOrEmpty.
	/// </summary>
	public List<T> view<T>() where T : RegionAnchorView
	{
		T view = null;
		Transform transform1 = transform;
		var childCount = transform1.childCount;
		List<T> ret = null;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<T>();
			if (view != null)
			{
				if(!view.destroyed)
				{
					if (ret == null)
						ret = new List<T>();
					ret.Add(view);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Also returns null when nothing matches. flagView, anchorsTouched, resetOnTop and setBombed
	/// all handle that null.
	/// </summary>
	public List<RegionAnchorView> viewsForType(RegionAnchorType regionAnchorType)
	{
		RegionAnchorView view = null;
		Transform transform1 = transform;
		var childCount = transform1.childCount;
		List<RegionAnchorView> ret = null;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorView>();
			if (view != null)
			{
				if(!view.destroyed)
				{
					if(view.getAnchor().type == regionAnchorType)
					{
						if (ret == null)
							ret = new List<RegionAnchorView>();
						ret.Add(view);
					}
				}
			}
		}
		return ret;
	}

	public RegionAnchorNationFlagView flagView
	{
		get
		{
			// Looks up the first NationFlag view only while the cache is empty, and keeps it once
			// found.
			if (pFlagView == null)
			{
				var anchors = viewsForType(RegionAnchorType.NationFlag);
				if (ListUtil.isNotEmpty(anchors))
				{
					pFlagView = anchors[0] as RegionAnchorNationFlagView;
				}
			}
			return pFlagView;
		}
	}

	/// <summary>
	/// DomainType.All matches every live unit view. Any other domain must equal the anchor's main
	/// move domain exactly.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewWithMainMoveDomain(DomainType domain)
	{
		RegionAnchorUnitView view = null;

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		List<RegionAnchorUnitView> ret = null;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if(!view.destroyed)
				{
					if(view.GetAnchorUnit().mainMoveDomain == domain || domain == DomainType.All)
					{
						if (ret == null)
							ret = new List<RegionAnchorUnitView>();
						ret.Add(view);
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Uses canMoveOn, so a unit view matches whenever its anchor can move in the domain, not only
	/// when it is the main domain.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewWithMoveDomain(DomainType domain)
	{
		RegionAnchorUnitView view = null;

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		List<RegionAnchorUnitView> ret = null;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if (!view.destroyed && view.GetAnchorUnit().canMoveOn(domain))
				{
					if (ret == null)
						ret = new List<RegionAnchorUnitView>();
					ret.Add(view);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Always returns a list, empty when the region has no live unit views.
	/// </summary>
	public List<RegionAnchorUnitView> UnitViews()
	{
		RegionAnchorUnitView view = null;
		var ret = new List<RegionAnchorUnitView>();

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if (!view.destroyed)
				{
					ret.Add(view);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Works on a copy of the stack and removes each unit once it is found, so a unit counts for
	/// the first view holding it. A view is added only once even if it holds several units.
	/// Example: a stack of A, B and C, with A and B in view 1 and C in view 2, returns view 1 and
	/// view 2.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewsFor(UnitStack stack)
	{
		RegionAnchorUnitView view = null;

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		List<RegionAnchorUnitView> ret = null;
		var s = new UnitStack(stack);
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if (!view.destroyed)
				{
					for(int j = s.count - 1; j >= 0; j --)
					{
						if(view.units.contains(s[j]))
						{
							if (ret == null)
								ret = new List<RegionAnchorUnitView>();
							if (!ret.Contains(view))
								ret.Add(view);
							s.remove(s[j]);
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// First live unit view whose units contain this unit; null if none does.
	/// </summary>
	public RegionAnchorUnitView unitViewFor(Unit unit)
	{
		RegionAnchorUnitView view = null;

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if(!view.destroyed)
				{
					if (view.units.contains(unit))
					{
						return view;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// First live unit view whose units contain the whole stack, as units.contains decides.
	/// </summary>
	public RegionAnchorUnitView unitViewFor(UnitStack stack)
	{
		RegionAnchorUnitView view = null;

		Transform transform1 = transform;
		var childCount = transform1.childCount;
		for (int i = 0; i < childCount; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if(!view.destroyed)
				{
					if (view.units.contains(stack))
					{
						return view;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by anchor id. Views without a unit view component are skipped and a null anchor
	/// returns null.
	/// </summary>
	public RegionAnchorUnitView unitViewFor(RegionAnchorUnit anchor)
	{
		if (anchor is null)
			return null;
		var total = transform.childCount;
		RegionAnchorUnitView unitView = null;

		Transform transform1 = transform;
		for (int i = 0; i < total; i ++)
		{
			unitView = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (unitView is null)
				continue;
			if (unitView.destroyed)
				continue;
			if (unitView.GetAnchorUnit().id == anchor.id)
				return unitView;
		}

		return null;
	}

	/// <summary>
	/// Returns the first live structure view among the children, or null.
	/// </summary>
	public RegionAnchorStructureView structureView()
	{
		var total = transform.childCount;
		RegionAnchorStructureView view = null;

		Transform transform1 = transform;
		for (int i = 0; i < total; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorStructureView>();
			if (view)
			{
				if(!view.destroyed)
				{
					return (RegionAnchorStructureView)view;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Compares sides by reference and returns null when no view belongs to that side.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewsForSide(NationSide side)
	{
		RegionAnchorUnitView view = null;
		var total = transform.childCount;
		List<RegionAnchorUnitView> ret = null;

		Transform transform1 = transform;
		for (int i = 0; i < total; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if (!view.destroyed)
				{
					if (view.nationSide == side)
					{
						if (ret == null)
							ret = new List<RegionAnchorUnitView>();
						ret.Add(view);
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Every live unit view whose side differs from the one given counts as an enemy. Returns null
	/// when there is none.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewsForEnemy(NationSide side)
	{
		RegionAnchorUnitView view = null;
		var total = transform.childCount;
		List<RegionAnchorUnitView> ret = null;

		Transform transform1 = transform;
		for (int i = 0; i < total; i ++)
		{
			view = transform1.GetChild(i).GetComponent<RegionAnchorUnitView>();
			if (view != null)
			{
				if (!view.destroyed)
				{
					if (view.nationSide != side)
					{
						if (ret == null)
							ret = new List<RegionAnchorUnitView>();
						ret.Add(view);
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns null when there are no unit views at all, but an empty list when some exist and none
	/// has an anchor above.
	/// </summary>
	public List<RegionAnchorUnitView> unitViewWithAnchorAbove()
	{
		var ret = UnitViews();
		if (ListUtil.isNullOrEmpty(ret))
			return null;
		for (var i = ret.Count - 1; i >= 0; i--)
			if (!ret[i].hasAnchorAbove)
				ret.RemoveAt(i);

		return ret;
	}

	public List<RegionAnchorUnitView> unitViewWithAnchorAbove(NationSide side)
	{
		var ret = unitViewsForSide(side);
		if (ListUtil.isNullOrEmpty(ret))
			return null;
		for (var i = ret.Count - 1; i >= 0; i--)
			if (!ret[i].hasAnchorAbove)
				ret.RemoveAt(i);

		return ret;
	}

	/// <summary>
	/// Returns the amount of RegionAnchorView of a type
	/// </summary>
	// The implementation of this method is a counter part of viewsForType(), if you modifiy anything here, modifiy in accordance with viewsForType
	public int countViewsFor(RegionAnchorType regionAnchorType)
	{
		RegionAnchorView view = null;
		int ret = 0;
		foreach (Transform child in transform)
		{
			view = child.gameObject.GetComponent<RegionAnchorView>();
			if (view != null && !view.destroyed)
			{
				if(view.getAnchor().type == regionAnchorType)
				{
					++ret;
				}
			}
		}
		return ret;
	}

	#endregion

	#region OTHER_QUERIES
	/// <summary>
	/// Converts the world point into this view's local space and tests it against the outline
	/// points. Returns false while the renderer is off-screen, even if the point is inside.
	/// </summary>
	public bool containsPoint(Vector3 worldCoord)
	{
		if (!pVisibleRegion)
			return false;

		return MeshUtil.containsPoint(
							transform.InverseTransformPoint(worldCoord),
							region.points
		);
	}

	/// <summary>
	/// Gathers live views of each requested type, skips those whose anchor is disabled and keeps
	/// whatever each view's touched returns. Returns null while off-screen, otherwise a list that
	/// may be empty.
	/// </summary>
	public List<RegionAnchorView> anchorsTouched(Vector3 worldCoord, RegionAnchorType[] type)
	{
		if (!pVisibleRegion)
			return null;
		var touchables = new List<RegionAnchorView>();
		List<RegionAnchorView> views = null;
		var anchorsTouched = new List<RegionAnchorView>();
		RegionAnchorView view = null;
		var length = type.Length;
		for (var i = 0; i < length; ++i)
		{
			views = viewsForType(type[i]);
			if (views != null)
				touchables.AddRange(views);
		}
		length = touchables.Count;
		for (var i = 0; i < length; ++i)
		{
			if (touchables[i] == null) continue;
			if (touchables[i].getAnchor() != null && !touchables[i].getAnchor().enabled) continue;
			if ((view = touchables[i].touched(worldCoord)) != null)
			{
				anchorsTouched.Add(view);
			}
		}

		return anchorsTouched;
	}
	#endregion

	#region ITooltip
	public string tooltipDescription()
	{
		// Requires a region; the tooltip shows only its name.
		return region.name;
	}

	public string tooltipAdvancedDescription()
	{
		return string.Empty;
	}
	/// <summary>
	/// With update set, every anchor view is refreshed right away.
	/// </summary>
	public void setLODHidden(bool hidden = true, bool update = true)
	{
		pLODHidden = hidden;
		if(update)
			updateAnchorsView();
	}
	#endregion

	#region merge stacks
	/// <summary>
	/// Merges the side's stacks that have the move domain and are outside structures into the first
	/// such stack. Each other one is flagged to be destroyed when its move ends and moved onto the
	/// first. Zero or one side view returns early.
	/// </summary>
	public void mergeAnchorUnitStacks(NationSide side, DomainType moveDomain)
	{
		var sideUnitViews = unitViewsForSide(side);

		if (ListUtil.isNullOrEmpty(sideUnitViews))
			return;
		if (sideUnitViews.Count == 1)
			return;

		RegionAnchorUnitView one = null;

		var total = sideUnitViews.Count;
		for(var i = 0; i < total; i ++)
		{
			if(sideUnitViews[i].HasMoveDomain(moveDomain))
			{
				if (sideUnitViews[i].insideStructure)
					continue;

				if(one == null)
				{
					one = sideUnitViews[i];
				}
				else
				{
					sideUnitViews[i].destroyOnEndMove = true;
					sideUnitViews[i].MoveGameObject(one);
				}
			}
		}
	}

	public void mergeAnchorUnitStacks(DomainType mainMoveDomain)
	{
		// Runs the per-side merge for each side found among the region's unit anchors.
		var sides = anchorsSide();
		if (ListUtil.isNullOrEmpty(sides))
			return;
		var total = sides.Count;
		for (var i = 0; i < total; i ++)
			mergeAnchorUnitStacks(sides[i], mainMoveDomain);
	}
	#endregion

	#region sides anchors
	public List<NationSide> anchorsSide()
	{
		// Works on the model's unit anchors, not on views. Returns null when there are none,
		// otherwise each side once, with null sides left out.
		var anchors = region.anchorType(RegionAnchorType.UnitsStack);

		if (ListUtil.isNullOrEmpty(anchors))
			return null;
		var ret = new List<NationSide>();

		RegionAnchorUnit r = null;
		var total = anchors.Count;
		for (var i = 0; i < total; i ++)
		{
			r = (RegionAnchorUnit)anchors[i];
			var ns = GM.sc.NationSides[r.nation];
			if(ns != null)
			{
				if (!ret.Contains(ns))
					ret.Add(ns);
			}
		}
		return ret;
	}

	#endregion

	#region DnD
	/// <summary>
	/// Updates the drag and drop status of the region when a dragged stack enters it
	/// </summary>
	public void onPointerEnter(GUIDraggedUnitStack stackView, PointerEventData data)
	{
		// A null stack only affects the connection markers; no drag-and-drop state is computed.
		if (pShowConnectionView)
			showConnectionsView(true);
		if (stackView != null)
			updateDnDStatus(stackView, true);
	}

	/// <summary>
	/// During purchase a MoveSelectedPass state survives leaving the region. Any other purchase
	/// state, and every state outside purchase, resets to None.
	/// </summary>
	public void onPointerExit(GUIDraggedUnitStack stackView, PointerEventData data)
	{
		if (pShowConnectionView)
			showConnectionsView(false);
		if (stackView == null)
		{
			return;
		}

		if (GM.currentPhase.type == GamePhaseType.Purchase)
		{
			setRegionState(regionState == RegionState.MoveSelectedPass ? RegionState.MoveSelectedPass : RegionState.None);
		}

		else
		{
			setRegionState(RegionState.None);
		}
	}

	public void setRegionState(RegionState state, bool updateView = true, bool blinking = false)
	{
		// Writes pRegion directly, so a region must be set. updateView false stores the state
		// without recolouring.
		pRegion.state = state;

		if (updateView)
		{
			updateForCurrentState(blinking);
		}
	}

	/// <summary>
	/// Unity calls this when no camera sees the renderer any more. Hit tests then report nothing.
	/// </summary>
	public void OnBecameInvisible() { pVisibleRegion = false; }

	public void onOkDrop() { }

	public void updateDnDStatus(GUIDraggedUnitStack stack, bool showMessage = false)
	{
		// A null stack sets the local state to MoveSelectedFail and leaves the region's stored
		// state as it was. Otherwise the purchase phase only chooses MoveStackSelected or
		// MoveNotAuthorized, and other phases use the detailed simulateAdjacentMove state.
		RegionState state = RegionState.None;
		if (stack == null)
			state = RegionState.MoveSelectedFail;

		if (state == RegionState.None && GM.currentPhase.type == GamePhaseType.Purchase)
		{
			var acceptable = (GM.currentPhase as PhasePurchase).CanBeDropped(this, stack);
			this.setRegionState(((acceptable) ? RegionState.MoveStackSelected : RegionState.MoveNotAuthorized));
		}
		else if (state == RegionState.None)
			this.setRegionState(this.simulateAdjacentMove(stack));

		// When an automove to this region is possible, the cursor shows the refused state.
		// Otherwise it shows the local state, which is None unless the stack was null.
		var auto = GSM.map.canAutomoveTo(this.region, out var refused);
		if (auto)
			SharedData.updateCursor(refused, true);
		else
			SharedData.updateCursor(state, false);
	}

	public bool onDrop(RegionAnchorUnitView fromAnchorUnitView, GUIDraggedUnitStack stackView, PointerEventData eventData)
	{
		bool purchasing = GM.currentPhase.type == GamePhaseType.Purchase;

		if (fromAnchorUnitView is null)
			Debugger.LogWarning("fromAnchorUnitView == null");
		// A drop needs a dragged stack and either a source view or the purchase phase. The state
		// stored during hover must also allow movement.
		if (stackView != null && (fromAnchorUnitView != null || purchasing))
		{
			if (MovementRules.MovementPossible(regionState) || MovementRules.MovementPossibleWithEvent(regionState))
			{
				// This region and the source region are both reset to None before the purchase or
				// move runs.
				setRegionState(RegionState.None);

				if (fromAnchorUnitView != null)
				{
					fromAnchorUnitView.regionView.setRegionState(RegionState.None);
				}

				if (purchasing)
				{
					var success = (GM.currentPhase as PhasePurchase).DropBoughtUnit(this, stackView);
					if (!success)
						MonoSingleton<AlertManager>.Instance.alertPurchaseCannotDropUnit(new SimpleMsBoxEvent(onOkDrop));
				}
				else
				{
					// Turns the pointer's screen position into a world point, which Move receives
					// as the drop position.
					var pos = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
					// Splits the dragged units off the source view and moves the new stack into
					// this region.
					fromAnchorUnitView
						.Split(stackView.stack, true)
						.Move(
					    new List<RegionView>() {this},
					    true,
					    pos
				    );
				}

				return true;
			}
		}
		// Any refused drop leaves the region with the None state.
		this.setRegionState(RegionState.None);
		return false;
	}

	protected RegionState simulateAdjacentMove(GUIDraggedUnitStack stack)
	{
		// First asks the region whether it accepts the stack, and returns any answer other than
		// MoveSelectedPass as it is. When the drag comes from another region, that source region's
		// state is updated too and becomes the movement's first step; it is recoloured only in the
		// aerial defense phase. This region's state then comes from the aerial-defense calculator
		// in that phase, or from MovementRules.CalculateMoveState otherwise.
		if (stack == null)
			return RegionState.DropRefused;

		var unitstack = stack.stack;
		var nation = GM.nationSides[unitstack];

		var acceptState = region.accept(unitstack, nation, false, out var mod);
		if (acceptState != RegionState.MoveSelectedPass)
			return acceptState;

		var sm = new StackMovement(unitstack, nation, unitstack.mainMoveDomain);

		if (stack.regionFrom != null && stack.regionFrom != this)
		{
			if (GM.currentPhase.type == GamePhaseType.AerialDefenseMovement)
				stack.regionFrom.setRegionState(PhaseAerialDefenseMovement.stateCalculatorAirDefense(stack.regionFrom.region, sm, GM.currentPlayer));
			else
				stack.regionFrom.setRegionState(MovementRules.CalculateMoveState(stack.regionFrom.region, sm, unitstack, 0, true), false);

			sm.Add(stack.regionFrom.region);
		}

		if (GM.currentPhase.type == GamePhaseType.AerialDefenseMovement)
			return PhaseAerialDefenseMovement.stateCalculatorAirDefense(region, sm, GM.currentPlayer);

		return MovementRules.CalculateMoveState(region, sm, unitstack, 0, true);
	}
	#endregion

	#region LOOT
	public RegionAnchorUnitView outOfStructure(DomainType domain = DomainType.All, bool excludeImmobile = false)
	{
		// Returns null when the region has no structure view.
		var structView = structureView();
		if (structView == null)
			return null;
		return structView.outOfStructure(domain, excludeImmobile);
	}

	/// <summary>
	/// Prefers a unit view already holding the stack. Only when there is none does it ask the
	/// structure view to take the stack out.
	/// </summary>
	public RegionAnchorUnitView outOfStructure(UnitStack stack, bool excludeImmobile = false)
	{
		var structView = structureView();
		if (structView == null)
			return null;
		var ret = unitViewFor(stack);
		ret = ret ? ret : structView.outOfStructure(stack, excludeImmobile);
		return ret;
	}

	/// <summary>
	/// Same order as the stack overload: an existing view for the unit first, then the structure
	/// view.
	/// </summary>
	public RegionAnchorUnitView outOfStructure(Unit unit, bool excludeImmobile)
	{
		var structView = structureView();
		if (structView == null)
			return null;
		var ret = unitViewFor(unit);
		ret = ret ? ret : structView.outOfStructure(unit, excludeImmobile);
		return ret;
	}
	#endregion

	/// <summary>
	/// Only the current player's side is used. The launched units of all its views are gathered
	/// into one stack, which stays empty for DomainType.None or when the side has no views.
	/// </summary>
	public UnitStack LaunchProjectiles(DomainType domain)
	{
		var total = new UnitStack();
		if (domain == DomainType.None)
			return total;
		var unitViews = unitViewsForSide(GM.currentPlayer.nationSide);

		if (unitViews is null)
			return total;

		var count = unitViews.Count;
		for (var i = 0; i < count; i ++)
		{
			var launched = unitViews[i].LaunchProjectiles(domain);
			total.AddStack(launched);
		}

		return total;
	}

	/// <summary>
	/// Views whose anchor is a projectile launch first return their unused projectiles and are then
	/// destroyed.
	/// </summary>
	public void RemoveUnusedProjectiles()
	{
		var unitViews = UnitViews();

		if (ListUtil.isNullOrEmpty(unitViews))
			return;
		for(int i = 0; i < unitViews.Count; i++)
		{
			var unitView = unitViews[i];
			var anchor = unitView.GetAnchorUnit();
            if (anchor.IsProjectileLaunch)
            {
                unitView.RemoveUnusedProjectiles();
                unitView.Destroy();
            }
        }
	}

	/// <summary>
	/// Takes the current player's units of the given domain out of their transports in this region
	/// </summary>
	/// <param name="domain"> </param>
	/// <param name="excludeImmobile"> </param>
	public void outOfTransport(DomainType domain, bool excludeImmobile = false)
	{
		// Only the current player's side views unload units in the domain. DomainType.None or a
		// side without views does nothing.
		if (domain == DomainType.None)
			return;

		var unitsViews = unitViewsForSide(GM.currentPlayer.nationSide);
		if (unitsViews == null)
			return;

		var length = unitsViews.Count;
		for (var i = 0; i < length; ++i)
		{
			unitsViews[i].OutOfTransport(domain, excludeImmobile);
		}
	}

	/// <summary>
	/// Unloads only the stack's units. For each of the owning side's views, the transported units
	/// that are also in the remaining copy are unloaded together and removed from the copy. The
	/// inner loop acts on the first non-empty common set and then breaks, so each view unloads at
	/// most once, and the outer loop stops when the copy is empty.
	/// </summary>
	public List<RegionAnchorUnitView> outOfTransport(UnitStack stack, bool excludeImmobile)
	{
		var ret = new List<RegionAnchorUnitView>();
		if (Util.isNullOrEmpty(stack))
			return ret;
		var n = GM.nationSides[stack];
		if (n is null)
			return ret;
		var unitViews = unitViewsForSide(n);
		if (unitViews == null)
			return ret;
		var size = unitViews.Count;

		RegionAnchorUnit unit = null;
		RegionAnchorUnitView view = null;
		var s = new UnitStack(stack);
		UnitStack transpts, transported;
		for (var i = 0; i < size; ++i)
		{
			unit = unitViews[i].GetAnchorUnit();
			if (unit == null)
				continue;
			transported = unit.toStack.transportedUnits();
			if (transported.count == 0)
				continue;

			for (var stackIndex = 0; stackIndex < s.count; ++stackIndex)
			{
				transpts = transported.commonUnits(s);
				if (Util.isNullOrEmpty(transpts))
					continue;
				view = unitViews[i].OutOfTransport(transpts, excludeImmobile);
				if (view != null)
					ret.Add(view);
				s.remove(transpts);
				break;
			}

			if (s.count == 0)
				break;
		}
		
		return ret;
	}

    /// <summary>
    /// Splits the stack, but if the split has crossed the whole stack, returns null
    /// </summary>
    public RegionAnchorUnitView split(UnitStack newStack, Vector3 positionDelta, bool keepPunchAnim = false)
    {
        // Finds the view holding the whole stack and splits from it. Split returning that same
        // view is reported as null.
        var fromView = unitViewFor(newStack);
        if (fromView is null)
            return null;

        var newStackView = fromView.Split(newStack, true, positionDelta);

        if (newStackView == fromView)
            return null;

        // The new stack is detached with removeFromHost and all anchor views are refreshed. The
        // animation carries over only when asked for and when the source view was playing it.
        newStackView.stacks.ToUnitStack().removeFromHost();
        updateAnchorsView();

        if (keepPunchAnim && fromView.punchAnimPlaying)
            newStackView.animate(true);

        return newStackView;
    }

	#region UI
	/// <summary>
	/// Clears the on-top unit of every unit stack view and refreshes it. inStructures first hides
	/// anchors that were taken out of the structure.
	/// </summary>
	public void resetOnTop(bool inStructures = false)
	{
		if (inStructures)
			hideAnchorOutOfStructure();

		List<RegionAnchorView> views = viewsForType(RegionAnchorType.UnitsStack);
		for (int i = views == null ? 0 : views.Count, j = 0; j < i; j++)
		{
			RegionAnchorUnitView view = (RegionAnchorUnitView)views[j];
			view.onTopUnit = null;
			view.UpdateView();
		}
    }

	public void hideAnchorOutOfStructure()
	{
		var structView = structureView();
		if (structView == null)
			return;
		structView.hideAnchorOutOfStructure();
	}

	/// <summary>
	/// For each chosen unit view, optionally filtered by domain, clears a structure or unit
	/// anchor-above link that points at it, then hides it if it was taken out of a structure or
	/// transport. The structure link is cleared at most once because structView is set to null, and
	/// each matched unit link leaves the candidate list.
	/// </summary>
	public void hideAnchorsOut(NationSide side = null, List<DomainType> domains = null)
	{
		List<RegionAnchorUnitView> views;
		List<RegionAnchorUnitView> unitviews;
		if(side == null)
		{
			views = UnitViews();
			unitviews = unitViewWithAnchorAbove();
		}else{
			views = unitViewsForSide(side);
			unitviews = unitViewWithAnchorAbove(side);
		}
		if (views == null)
			return;

		var structView = structureView();
		var total = views.Count;
		RegionAnchorUnitView unitView, u;
		for (var i = 0; i < total; i ++)
		{
			unitView = views[i];
			if (unitView == null)
				continue;
			if (!ListUtil.isNullOrEmpty(domains))
				if (!domains.Contains(unitView.mainMoveDomain))
					continue;
			if (structView != null && structView.anchorAbove == unitView)
			{
				structView.clearAnchorAbove();
				structView = null;
			}
			else if(!ListUtil.isNullOrEmpty(unitviews))
			{
				for(int j = 0; j < unitviews.Count; ++j)
				{
					u = unitviews[j];
					if(u.anchorAbove == unitView)
					{
						u.clearAnchorAbove();
						unitviews.Remove(u);
						break;
					}
				}
			}
			unitView.HideIfOutOfStructure();
			unitView.HideIfOutOfTransport();
		}
	}

	/// <summary>
	/// A null side returns early. Otherwise every unit view of another side is hidden, faded when
	/// asked.
	/// </summary>
	public void hideEnemyStacks(NationSide nationSide, bool withFade)
	{
		if (nationSide == null)
			return;

		var enemiesView = unitViewsForEnemy(nationSide);
		if (ListUtil.isNullOrEmpty(enemiesView))
			return;
		for (int i = 0; i < enemiesView.Count; i ++)
			enemiesView[i].show(false, withFade);
	}

	/// <summary>
	/// Goes through all live anchor views, whatever their type.
	/// </summary>
	public void hideAnchors(bool hide)
	{
		var anchorViews = views();
		if (ListUtil.isNullOrEmpty(anchorViews))
			return;
		var total = anchorViews.Count;
		for (var i = 0; i < total; ++i)
			anchorViews[i].hideGO(hide);
	}

	public void hideAnchorsOfType(bool hide, RegionAnchorType anchorType)
	{
		var views = viewsForType(anchorType);
		if (ListUtil.isNullOrEmpty(views))
			return;
		var total = views.Count;
		for (var i = 0; i < total; ++i)
			views[i].hideGO(hide);
    }

    /// <summary>
    /// Shows the unit views of every side, so it undoes hideEnemyStacks.
    /// </summary>
    public void showAllStacks(bool withFade)
    {
        List<RegionAnchorUnitView> views = UnitViews();
        if (!ListUtil.isNullOrEmpty(views))
        {
            for (int i = 0; i < views.Count; i++)
                views[i].show(true, withFade);
        }
    }

    public void applyFOW(NationSide currentSide, bool withFade)
    {
		// The fog flag is set before updateColor, so baseColor picks the fog colour. Example: a
		// playable region with side colour off turns regionFOWColor.
		isUnderFOW = true;
        hideEnemyStacks(currentSide, withFade);
        updateColor();
    }

    public void removeFOW(bool withFade)
    {
		// Clearing the flag first lets updateColor return to the side or base colour.
		isUnderFOW = false;
        showAllStacks(withFade);
        updateColor();
    }

    #endregion

    #region REGION_BATTLES
    public bool isInBattle
    {
        get { return region == null ? false : region.isInBattle; }
    }

    /// <summary>
    /// Entering battle creates the symbol view from the region's first battle symbol anchor when
    /// none exists, then shows and refreshes it. Leaving removes that view but keeps the model
    /// anchor.
    /// </summary>
    public void setInBattle(bool state)
    {
        region.setInBattle(state);

        // update view
        if (state)
        {
            if (countViewsFor(RegionAnchorType.BattleSymbol) == 0)
            {
                addAnchorView(region.anchorTypeFirstOccurence(RegionAnchorType.BattleSymbol));
            }
            showAnchorsView(RegionAnchorType.BattleSymbol, true);
            updateAnchorsView(RegionAnchorType.BattleSymbol, false);


        }
        else
        {
            removeAnchorView(region.anchorTypeFirstOccurence(RegionAnchorType.BattleSymbol));
        }
    }


    #endregion

    #region BOMBING
    public void setBombed(int count)
	{
		// A count of 0 removes the bombed view and zeroes the count. Otherwise the count is stored
		// and region.bombed is read again afterwards. When no view exists yet, one is created and
		// placed at the first looting view's position if there is one.
		var anchor = region.bombed;

        if (count == 0)
		{
			removeAnchorView(anchor);
			region.bombedCount = 0;
            return;
		}

		region.bombedCount = count;

		anchor = region.bombed;

		var view = (RegionAnchorBombedView)viewFor(anchor);

		if(view == null)
		{
			view = (RegionAnchorBombedView)addAnchorView(anchor);
			var views = viewsForType(RegionAnchorType.LootingPillage);
			if (views != null)
				view.regionPosition = views[0].regionPosition;
			view.UpdateView();
		}
	}
	#endregion

	#region CONNECTIONS_VIEW

	public void createConnectionsView()
	{
		// One marker per non-null connection, loaded from the connection prefab, parented under
		// connectionsViewRoot and placed halfway between this view's world position and the
		// neighbour at z 0. Example: this view at (0,0,5) and a neighbour at (10,4) put the marker
		// at (5,2,2.5).
		if (connectionsViewRoot == null)
			return;

		Region region = pRegion;
		if (region == null)
			return;

		var total = region.connectionsCount;
		RegionConnection rc = null;
		RegionConnectionView rcv = null;
		GameObject rcvo = null;

		for (int i = 0; i < total; i ++)
		{
			rc = region.connections[i];
			if (rc == null)
				continue;
			rcvo = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsConnectionViewPath);
			if (rcvo == null)
				continue;
			rcv = rcvo.GetComponent<RegionConnectionView>();
			if (rcv == null)
				continue;
			rcv.show(true);
			rcv.set(rc);
			rcv.setParent(connectionsViewRoot);
			rcv.setPos((this.transform.position + new Vector3(rc.connectedRegion(region).position.x, rc.connectedRegion(region).position.y, 0.0f))/2.0f);
		}
	}

	public void updateConnectionsView()
	{
		if (connectionsViewRoot == null)
		{
			return;
		}

		RegionConnectionView rcv = null;
		// Walks the children from last to first, then rebuilds. Rebuilt markers start shown
		// whatever pShowConnectionView is.
		for (int j = connectionsViewRoot.childCount - 1; j >= 0; --j)
		{
			rcv = connectionsViewRoot.GetChild(j).GetComponent<RegionConnectionView>();
			if (rcv == null)
			{
				continue;
			}
			rcv.destroy();
		}
		createConnectionsView();
	}

	public void setShowConnectionsView(bool state)
	{
		// Stores the flag used by the pointer handlers, then applies it at once.
		showConnectionsView(pShowConnectionView = state);
	}

	/// <summary>
	/// Changes visibility of existing markers only; it never creates or destroys them.
	/// </summary>
	protected void showConnectionsView(bool state)
	{
		if(connectionsViewRoot == null)
		{
			return;
		}

		RegionConnectionView rcv = null;
		var childCount = connectionsViewRoot.childCount;
		for(int i = 0; i < childCount; ++i)
		{
			rcv = connectionsViewRoot.GetChild(i).GetComponent<RegionConnectionView>();
			if(rcv == null)
			{
				continue;
			}
			rcv.show(state);
		}
	}
    #endregion

    #region CALLBACKS
    protected void updateAnchorCallbacks(RegionAnchorView anchor)
	{
		if (anchor == null)
			return;
		// Only unit stack and structure views get hover relays. Other anchor types keep whatever
		// callbacks they already had.
		if(anchor.type == RegionAnchorType.UnitsStack)
		{
			anchor.onPointerEnter = pointerEnterUnitAnchor;
			anchor.onPointerExit = pointerExitUnitAnchor;
		}
		else if(anchor.type == RegionAnchorType.Structure)
		{
			anchor.onPointerEnter = pointerEnterStructureAnchor;
			anchor.onPointerExit = pointerExitStructureAnchor;
		}
	}

	protected void pointerEnterUnitAnchor(RegionAnchorView anchor, PointerEventData data)
    {
        // Forwards to the public listener only when one is assigned.
        if (onPointerEnterUnitAnchor != null)
            onPointerEnterUnitAnchor(anchor, data);
	}

	protected void pointerExitUnitAnchor(RegionAnchorView anchor, PointerEventData data)
    {
        if (onPointerExitUnitAnchor != null)
            onPointerExitUnitAnchor(anchor, data);
	}

	protected void pointerEnterStructureAnchor(RegionAnchorView anchor, PointerEventData data)
    {
        if (onPointerEnterStructureAnchor != null)
            onPointerEnterStructureAnchor(anchor, data);
	}

	protected void pointerExitStructureAnchor(RegionAnchorView anchor, PointerEventData data)
    {
        if (onPointerExitStructureAnchor != null)
            onPointerExitStructureAnchor(anchor, data);
	}

	#endregion

	#region ITooltip
	/// <summary>
	/// Returns the GameObject name, which createMesh sets from the region name and domain.
	/// </summary>
	protected string tooltipText()
	{
		return this.name;
	}
	#endregion

	#region ToString
	/// <summary>
	/// The region name, followed by its units in parentheses when it has any; without a region, the
	/// default Unity object string.
	/// </summary>
	public override string ToString()
	{
		if(region != null)
		{
			string desc;
			if(!Util.isNullOrEmpty(region.units(true)))
			{
				desc = string.Format("{0} ({1})", region.name, region.units(true));
			}else{
				desc = region.name;
			}
			return desc;
		}
		return base.ToString();
	}
	#endregion

}
