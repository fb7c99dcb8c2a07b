/*
 * Binds a map marker to a RegionAnchor model and keeps the anchor's positions and its own
 * transform in step. It also hit-tests world points against a rectangular zone, fades through a
 * CanvasGroup and pulses with a looping scale tween. The owning region is never stored; it is read
 * from the parent transform's RegionView, so reparenting through setParentRegionView moves the
 * anchor between regions. show, fadeIn, fadeOut and onFadeOver share the fade flags and the single
 * fade sequence, so each one kills or replaces whatever the others started.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Sirenix.Serialization;


public class RegionAnchorView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Full width and height of the hit rectangle in world units; touched extends half of each to
	/// every side of transform.position, scaled by touchedRoot.
	/// </summary>
	public Vector2 zone = Vector2.one; 

    public CommonDelegates.RegionAnchorViewDelegate onPointerEnter;
	public CommonDelegates.RegionAnchorViewDelegate onPointerExit;
    public CanvasGroup rootCanvasGroup;
    public Transform animationRoot;
    public Transform touchedRoot;

    public bool destroyed {get; protected set;}


	
    /// <summary>
    /// A view stacked over this one; touched asks it first, so it wins any point both would accept.
    /// </summary>
    protected RegionAnchorView pAnchorAbove;
	protected RegionAnchor pAnchor;
	protected bool pIsSelectable;
    protected bool pInteractive = true;

    protected bool pFadedForDestroy;
    protected bool pFadingIn;
    protected bool pFadingOut;
    protected Tweener pAnimationTweener;
    protected Sequence pFadeSequence;

    /// <summary>
    /// Records the active state at the last hideGO(true), so hideGO(false) reactivates only views
    /// that were active when hidden.
    /// </summary>
    protected bool wasActiveBeforeHide = false;

    protected readonly Color pSelectableColor = SharedData.mapSelectableColor;
	protected readonly Color pSelectedColor = SharedData.mapSelectedColor;



    void Awake()
    {
        pInteractive = true;
        destroyed = false;
    }

    public bool visible
    {
        // A view that is active but faded to alpha 0 still reports false here; the setter does
        // nothing once the view is destroyed.
        get{return !destroyed && gameObject.activeSelf && isOpaque();}
        set{ if(!destroyed) { gameObject.SetActive(value); }  }
    }

    public RegionAnchorType   type { get { return (pAnchor == null) ? RegionAnchorType.Undefined : pAnchor.type; }}
    public Region   region
    {
        get
        {
            // Comparing this to null uses Unity's overloaded equality, which is true once the
            // object has been destroyed, so this returns null instead of touching a dead
            // transform.
            if (this == null || transform == null || transform.parent == null)
                return null;
            RegionView parentView = transform.parent.GetComponent<RegionView>();
            return parentView == null ? null : parentView.region;
        }
    }

    public RegionView   regionView  { get { return (this == null || transform == null || transform.parent == null) ? null : transform.parent.GetComponent<RegionView>();}}


    public virtual void setAnchor(RegionAnchor anchor)
    {
        pAnchor = anchor;
        // Marks the anchor as taken by a view.
        pAnchor.free = false;
        name = GetType() + "_"+pAnchor.type;
        transform.localPosition = anchor.regionPosition;
        // The world position is assigned last, so mapPosition decides where the view ends up,
        // overriding the local position set just before.
        transform.position = anchor.mapPosition;
    }
    public bool hasAnchorAbove { get { return pAnchorAbove != null; }}
    public RegionAnchorView anchorAbove { get { return pAnchorAbove; }}

    public virtual void setViewPos(Vector3 localPos)        { }
	public virtual void setColor  (Color  color)            { }

	public virtual Vector3 mapPosition {
		get { return pAnchor == null ? Vector3.zero : pAnchor.mapPosition; }
		set {
            if (pAnchor != null)
            {
                pAnchor.mapPosition = value;
                // The model is updated first, then the transform, with z read back from the
                // anchor.
                transform.position  = new Vector3(value.x, value.y, pAnchor.mapPosition.z);
            }
		}
	}

    public virtual Vector3 regionPosition {
        get { return pAnchor == null ? Vector3.zero : pAnchor.regionPosition; }
        set {
            if (pAnchor != null)
            {
                pAnchor.regionPosition   = value;
                transform.localPosition  = new Vector3(value.x, value.y, pAnchor.regionPosition.z);
            }
        }
    }

    public virtual float depth {
        get {return pAnchor.mapPosition.z;}
        set
        {
            // Routing through both setters gives the new z to the model and the transform in map
            // and region space alike.
            mapPosition = new Vector3(mapPosition.x, mapPosition.y, value);
            regionPosition = new Vector3(regionPosition.x, regionPosition.y, value);
        }
    }

    public virtual RegionAnchor getAnchor()
    {
        return pAnchor;
    }
	public virtual void UpdateView()
	{
	}



	public virtual void setSelected(bool selected = true) {
	}
	public virtual void setSelectable(bool selectable) {
		pIsSelectable = selectable;
	}


	/// <summary>
	/// The inverse of the regionPosition setter: after the transform has been moved directly, its
	/// local x and y are copied into the anchor while the anchor's own z is kept.
	/// </summary>
	public void updatePosFromView()
	{
		if (pAnchor == null)
			return;
		Vector3 tempPos = new Vector3(transform.localPosition.x, transform.localPosition.y, pAnchor.regionPosition.z);
		pAnchor.regionPosition = tempPos;
	}



    protected virtual void updateAnchor(string texturePath, Vector2 size)
    {
        var meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
            return;
        // Renderer.material gives this renderer its own material instance, so the texture change
        // does not reach other views that share the material; size sets the x and y scale and
        // keeps z.
        meshRenderer.material.mainTexture = MonoSingleton<AssetManager>.Instance.loadTexture(texturePath);
        transform.localScale = new Vector3(size[0], size[1], transform.localScale.z);
    }





    public virtual RegionAnchorView touched(Vector3 worldCoord)
	{
		float left;
		float right;
		float down;
		float up;
        if (pAnchorAbove != null)
        {
            var aboveGotTouched = pAnchorAbove.touched(worldCoord);
            if (aboveGotTouched != null)
                return aboveGotTouched;
        }
        // The absolute value keeps the extent positive when touchedRoot is mirrored, and its x
        // scale is applied to both axes. For example, zone (2,1), position (10,5) and scale x -0.5
        // give left 9.5, right 10.5, down 4.75, up 5.25; bounds are strict, so a point exactly on
        // an edge misses.
        float presetNegativeScale = touchedRoot == null ? 1f : Mathf.Abs(touchedRoot.localScale.x);
        left  = transform.position.x - this.zone.x/2f * presetNegativeScale;
		right = transform.position.x + this.zone.x/2f * presetNegativeScale;
		down  = transform.position.y - this.zone.y/2f * presetNegativeScale;
		up    = transform.position.y + this.zone.y/2f * presetNegativeScale;
        if (left < worldCoord.x && worldCoord.x < right && down < worldCoord.y && worldCoord.y < up)
            return this;
		else
            return null;
	}


    public void setParentRegionView(RegionView newRegionView, bool worldPosStays = false)
    {
        if (newRegionView == null)
            return;
        // The old RegionView is captured before SetParent, because after it the parent already
        // points at the new view.
        RegionView oldRegionView = null;
        if (transform.parent != null)
        {
            oldRegionView = transform.parent.GetComponent<RegionView>();
        }
        // With worldPosStays false the local position is kept and the world position changes, so
        // both anchor positions are refreshed from the transform afterwards.
        transform.SetParent(newRegionView.transform, worldPosStays);
        Region oldRegion = oldRegionView == null ? null : oldRegionView.region;

        if(oldRegion != null)
            oldRegion.removeAnchor(getAnchor());

        newRegionView.region.addAnchor(getAnchor());
        if(getAnchor() != null)
        {
            pAnchor.mapPosition = transform.position;
            pAnchor.regionPosition = transform.localPosition;
        }
    }

    public void clearAnchorAbove()
    {
        pAnchorAbove = null;
    }


    public void Destroy() 
	{
        DestroyView();
	}
    /// <summary>
    /// The destroyed flag makes repeat calls no-ops. The anchor is removed before destruction
    /// because region is derived from the live parent. Unity's Destroy takes effect at the end of
    /// the frame; DestroyViewImmediate uses DestroyImmediate instead.
    /// </summary>
    public void DestroyView(bool destroyAnchor = true)
    {
        if (destroyed)
            return;
        if (destroyAnchor && region != null)
            region.removeAnchor(getAnchor());
        destroyed = true;
        Destroy(gameObject);
    }

    public void DestroyViewImmediate(bool destroyAnchor = true)
    {
        if (destroyed)
            return;
        if (destroyAnchor && region != null)
            region.removeAnchor(getAnchor());
        destroyed = true;
        DestroyImmediate(gameObject);
    }

    public void setInteractive( bool state )
	{
	    pInteractive = state;
	}

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (onPointerEnter != null)
            onPointerEnter(this, eventData);
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (onPointerExit != null)
            onPointerExit(this, eventData); 
    }

    public static GameObject prefab(RegionAnchor anchor)
    {
        // Returns null for a missing or disabled anchor, so disabled anchors get no prefab.
        if(anchor == null || !anchor.enabled)
            return null;
        return prefab(anchor.type);
    }

    public static GameObject prefab(RegionAnchorType type)
    {
        // Types without their own branch fall back to the generic anchor prefab path.
        string path = string.Empty;
        if (type == RegionAnchorType.UnitsStack)
            path = PathGameData.PrefabsRegionAnchorUnitPath;
        else if (type == RegionAnchorType.Structure)
            path = PathGameData.PrefabsRegionAnchorStructurePath;
        else if (type == RegionAnchorType.Production)
            path = PathGameData.PrefabsRegionAnchorProductionPath;
        else if (type == RegionAnchorType.LootingPillage)
            path = PathGameData.PrefabsRegionAnchorLootingPath;
        else if (type == RegionAnchorType.SupplySource)
            path = PathGameData.PrefabsRegionAnchorSupplySourcePath;    
        else if (type == RegionAnchorType.NationFlag)
            path = PathGameData.PrefabsRegionAnchorNationFlagPath;  
        else if (type == RegionAnchorType.Information)
            path = PathGameData.PrefabsRegionAnchorInformationPath;
        else if (type == RegionAnchorType.Bombed)
            path = PathGameData.PrefabsRegionAnchorBombedPath;
        else if (type == RegionAnchorType.BattleSymbol)
            path = PathGameData.PrefabsRegionAnchorBattleSymbolPath;
        else
            path = PathGameData.PrefabsRegionAnchorPath;
        return MonoSingleton<AssetManager>.Instance.loadPrefab(path);
    }

    protected bool isOpaque()
    {
        // Without a canvas group the view always counts as opaque.
        return (rootCanvasGroup == null || rootCanvasGroup.alpha > 0f);
    }

    public void hideGO(bool hide)
    {
        if (hide)
        {
            wasActiveBeforeHide = gameObject.activeSelf;
            if(wasActiveBeforeHide)
                gameObject.SetActive(false);
        }
        else
        {
            if (wasActiveBeforeHide)
                gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With a fade, the alpha tweens; without one, any running fade is killed, both flags are
    /// cleared and alpha snaps to 1 or 0. Without a canvas group, neither branch changes anything.
    /// </summary>
    public virtual void show(bool state, bool withFade)
    {
        if (withFade)
        {
            if (state) { fadeIn(); }
            else       { fadeOut(); }
        }
        else
        {
            if (rootCanvasGroup != null) 
            {
                if (pFadeSequence.IsActiveAndPlaying()) 
                {
                    pFadeSequence.Kill();
                    pFadeSequence = null;
                    pFadingIn = false;
                    pFadingOut = false;
                }
                if (state) {rootCanvasGroup.alpha = 1f;}
                else       {rootCanvasGroup.alpha = 0f;}
            }
        }
    }

    /// <summary>
    /// Once set, this flag makes every later fadeIn and fadeOut return at once.
    /// </summary>
    public void fadeForDestroy() 
    {
        pFadedForDestroy = true;
        fadeOut();
    }

    protected virtual void fadeIn()
    {
        // A second call while already fading in does nothing. Otherwise it cancels any fade-out,
        // returns early if alpha is already 1, and else tweens alpha to 1 over the common GUI fade
        // time, with onFadeOver resetting the state when it ends.
        if (pFadedForDestroy || pFadingIn || rootCanvasGroup == null)
            return;

        pFadingOut = false;

        if (pFadeSequence.IsActiveAndPlaying()) 
        {
            pFadeSequence.Kill();
            pFadeSequence = null;
        }

        if (rootCanvasGroup.alpha == 1f)
        {
            pFadingIn = false;
            return;
        }

        pFadingIn = true;
        pFadeSequence = DOTween.Sequence();
        pFadeSequence.Append( rootCanvasGroup.DOFade(1f, SharedData.guiCommonFadeTime).OnComplete( onFadeOver ) );
    }

    protected virtual void fadeOut()
    {
        // Mirror of fadeIn, targeting alpha 0.
        if (pFadedForDestroy || pFadingOut || rootCanvasGroup == null )
            return;

        pFadingIn = false;
        
        if (pFadeSequence.IsActiveAndPlaying()) 
        {
            pFadeSequence.Kill();
            pFadeSequence = null;
        }

        if (rootCanvasGroup.alpha == 0f)
        {
            pFadingOut = false;
            return;
        }

        pFadingOut = true;
        pFadeSequence = DOTween.Sequence();
        pFadeSequence.Append( rootCanvasGroup.DOFade(0f,  SharedData.guiCommonFadeTime).OnComplete( onFadeOver ) );
    }

    /// <summary>
    /// Clears both flags and drops the sequence so the next fade in either direction starts fresh.
    /// </summary>
    protected void onFadeOver()
    {
        pFadingIn = false;
        pFadingOut = false;
        pFadeSequence = null;
    }

    public void animate(bool enabled)
    {
        // The IsActiveAndPlaying check keeps repeated enable calls from stacking tweens. The loop
        // scales animationRoot towards 1.15 over one second and back, forever (-1 loops, yoyo);
        // disabling kills it and resets the scale to one.
        if ( enabled && animationRoot != null && !pAnimationTweener.IsActiveAndPlaying() )
        {
            pAnimationTweener = animationRoot.DOScale(new Vector3(1.15f, 1.15f, 1.15f), 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }
        else if ( !enabled && pAnimationTweener.IsActiveAndPlaying() )
        {
            pAnimationTweener.Kill();
            pAnimationTweener = null;
            animationRoot.localScale = Vector3.one;
        }
    }

    public bool punchAnimPlaying
    {
        // Reports whether the pulse tween started by animate is running.
        get { return pAnimationTweener.IsActiveAndPlaying();}
    }
}
