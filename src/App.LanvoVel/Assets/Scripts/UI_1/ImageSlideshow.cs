using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A simple image slideshow widget :
/// - gets the image source from local external storage (e.g documents directory).
/// - loads the images via <see cref="AssetManager"/>
/// - if there are only images in the given series, defines the have text field must be empty.
/// 
/// The images moves left and reset to the center while animating in the set duration.
/// 
/// The transition duration value and the display duration must not overlap or the transition will
/// be undefined.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class ImageSlideshow : MonoBehaviour
{
    #region Public fields

    /// <summary>
    /// The static width of an image.
    /// </summary>
    public int imageWidth = 400;

    /// <summary>
    /// Whether this slideshow automaticaly transitions/rotates between
    /// available images.    
    /// </summary>
    public bool autoRotate;

    /// <summary>
    /// The display duration of one image in the series.
    /// </summary>
    public float displayDuration    = 7.5f;

    /// <summary>
    /// The time taken to pass for one image to another.
    /// </summary>
    public float transitionDuration = 0.5f;

    /// <summary>
    /// The image 0 texture component.
    /// </summary>
    public RawImage image0;

    /// <summary>
    /// The image 1 texture component.
    /// </summary>
    public RawImage image1;

    /// <summary>
    /// The text component of this widget. Unused right now.
    /// </summary>
    public Text title;

    #region fallbackTestElements
    public Text imageSubstitute0;

    public Text imageSubstitute1;

    public GameObject nextGO;

    public GameObject previousGO;
    #endregion


    #endregion

    #region Protected fields

    /// <summary>
    /// Cached once, and always present because of RequireComponent.
    /// </summary>
    protected CanvasGroup pCG;

    /// <summary>
    /// True from startRotate until show(false). It stops a second rotation coroutine from starting.
    /// </summary>
    protected bool rotating;

    /// <summary>
    /// The index of the current image.
    /// </summary>
    protected int curIndex = -1;

    protected bool cacheImgInAssetManager;

    protected bool shown;

    /// <summary>
    /// The list of source image paths.
    /// </summary>
    protected List<string> srcImgPaths;

    /// <summary>
    /// The list of string to use in each image cell as fallback when no image is available from the given
    /// path.
    /// </summary>
    protected List<string> substTexts;

    /// <summary>
    /// Slot 0 drives image0 and imageSubstitute0, and slot 1 drives image1 and imageSubstitute1.
    /// After swapSlots it names the incoming slot.
    /// </summary>
    protected int curSlotIndex;    

    /// <summary>
    /// Built once in Awake. Changing imageWidth later moves the slot positions but not the tween
    /// distance.
    /// </summary>
    protected Vector3 translationVector;
    #endregion

    #region Private Fields

    /// <summary>
    /// The coroutine for images rotation.
    /// </summary>
    protected Coroutine coroutine;

    /// <summary>
    /// Kept so swapSlots can kill running slides before it repositions the slots.
    /// </summary>
    Tweener img1Tw, img0Tw, imgSubst0Tw, imgSubst1Tw;
    #endregion

    #region Public behaviour methods

    /// <summary>
    /// Fill in the slideshow with images given via this function arguments.
    /// </summary>
    public void init(List<string> imgPaths, List<string> substTexts, bool cacheImages = false)
    {
        // The lists are kept by reference, so addItem also grows the caller's lists.
        this.srcImgPaths    = imgPaths;
        this.substTexts     = substTexts;

        this.cacheImgInAssetManager = cacheImages;

        updateControls();
    }

    /// <summary>
    /// Appends an image source and its subst text to the series.
    /// 
    /// path : the path to the image resource.
    /// substText : the text shown when the image is not available.
    /// </summary>
    public void addItem(string path, string substText)
    {
        // Both lists grow together or not at all, which keeps path and substitute text at the same
        // index. init must run first.
        if (TextUtil.isNullOrEmpty(path) || substText == null)
        {
            return;
        }

        srcImgPaths.Add(path);
        this.substTexts.Add(substText);

        updateControls();
    }

    protected void updateControls()
    {
        // Next and previous stay visible once either list holds two or more entries.
        if(srcImgPaths.Count < 2 && substTexts.Count < 2)
        {
            if(nextGO != null)
            {
                nextGO.SetActive(false);
            }
            if(previousGO != null)
            {
                previousGO.SetActive(false);
            }
        }
        else
        {
            if (nextGO != null)
            {
                nextGO.SetActive(true);
            }
            if (previousGO != null)
            {
                previousGO.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resets the slideshow animation and components.
    /// - both image are centered and hidden,
    /// - image and subst text overwrite are put aside in their default positions.
    /// - slot index set to 0
    /// - images index set to -1 (invalid value).
    /// </summary>
    public void reset()
    {
        // After reset, slot 0 is next to receive an image, and curIndex -1 makes loadNextImage
        // land on index 0.
        curSlotIndex    = 0;
        curIndex        = -1;

        image0.enabled = false;
        image1.enabled = false;

        imageSubstitute0.enabled = false;
        imageSubstitute1.enabled = false;

        img0Tw = null;
        img1Tw = null;
        imgSubst0Tw = null;
        imgSubst1Tw = null;

        // Slot 0 starts centred and slot 1 waits off to the right at x = imageWidth.
        setPositionCenter(image0.transform);
        setPositionCenter(imageSubstitute0.transform);
        setPositionRight(image1.transform);
        setPositionRight(imageSubstitute1.transform);        
    }

    /// <summary>
    /// Transition to the next image in the series.
    /// </summary>
    public void onNextClicked()
    {        
        // With fewer than two paths nothing moves, even if substitute texts would allow it.
        if(srcImgPaths.Count < 2)
        {
            return;
        }
        // The swap comes first so curSlotIndex names the incoming slot. Its old texture is
        // destroyed before it is moved right and refilled.
        swapSlots();

        if (curSlotIndex == 0)
        {
            setPositionRight(image0.transform);
            setPositionRight(imageSubstitute0.transform);
        }
        else
        {
            setPositionRight(image1.transform);
            setPositionRight(imageSubstitute1.transform);
        }


        loadNextImage();
        // With imageWidth 400, the incoming slot slides from 400 to 0 and the outgoing one from 0
        // to -400.
        translateAll(-1);
    }

    public void onPreviousClicked()
    {
        if (srcImgPaths.Count < 2)
        {
            return;
        }
        swapSlots();

        if (curSlotIndex == 0)
        {
            setPositionLeft(image0.transform);
            setPositionLeft(imageSubstitute0.transform);
        }
        else
        {
            setPositionLeft(image1.transform);
            setPositionLeft(imageSubstitute1.transform);
        }

        
        loadPreviousImage();

        // Mirror of next: the incoming slot slides from -400 to 0 and the outgoing one from 0 to
        // 400.
        translateAll(1);
    }
    #endregion

    #region Behaviour methods

    /// <summary>
    /// Initialize member variables.
    /// </summary>
    void Awake()
    {
        pCG = GetComponent<CanvasGroup>();

        // With the default width this is (400, 0, 0).
        translationVector = new Vector3(imageWidth, 0, 0);
    }

    /// <summary>
    /// Destroys the attached texture from the active image component with given index
    /// </summary>
    /// <param name="slotIndex"></param>
    protected void destroyTexture(int slotIndex)
    {        
        Texture texture = null;
        // Any index other than 0 or 1 destroys nothing.
        if (slotIndex == 0)
        {
            texture = image0.texture;
            image0.texture = null;
        }
        else if (slotIndex == 1)
        {
            texture = image1.texture;
            image1.texture = null;
        }

        if(texture != null)
        {
            // The slot is cleared before DestroyImmediate, so the RawImage never holds a destroyed
            // texture.
            GameObject.DestroyImmediate(texture);
        }
    }

    /// <summary>
    /// Loads the current image.
    /// 
    /// Returns null if no file matches the current image index's path.
    /// </summary>
    /// <returns>The image loaded.</returns>
    protected Texture2D getCurrentImage()
    {
        // Prevent empty and overreach.
        if(ListUtil.isNullOrEmpty(srcImgPaths)
                                        || curIndex < 0 || curIndex >= srcImgPaths.Count)
        {
            // A null result makes loadCurrentImage show the substitute text instead.
            return null;
        }

        string path = srcImgPaths[curIndex];
        // A missing file yields null rather than a load attempt.
        if(SystemUtil.fileExists(path))
        {
            return AM.LoadTexture(path, false, cacheImgInAssetManager);
        }

        // Image file didn't exist.
        return null;
    }    

    /// <summary>
    /// Loads the current's image description if there are any.
    /// 
    /// Returns an empty string if the current image index is out of range.
    /// </summary>
    protected string getCurrentSubstText()
    {
        // Prevent empty and overreach.
        if (ListUtil.isNullOrEmpty(substTexts) 
                                        || curIndex < 0 || curIndex >= substTexts.Count)
        {
            // When substTexts is shorter than srcImgPaths, the substitute for a missing image is
            // blank.
            return string.Empty;
        }        

        return substTexts[curIndex];
    }

	/// <summary>
    /// Starts the rotation coroutine for the images of the series.
    /// </summary>
	protected void startRotate()
    {
        // An empty or null series never starts rotating.
        if(rotating || ListUtil.isNullOrEmpty(srcImgPaths))
        {
            return;
        }

        // Init slideshow controls

        curIndex    = 0;
        // The index is set directly to 0, not through loadNextImage, so the first image fills the
        // current slot, which is 0 after reset.
        rotating    = true;
        // Loads the first image right away.
        loadCurrentImage();
        // The coroutine waits a full displayDuration before the first slide.
        coroutine   = StartCoroutine(rotationCoroutine());
    }

    /// <summary>
    /// The coroutine method.
    /// 
    /// Image translation then load the next image.
    /// 
    /// Pauses for display duration
    /// </summary>
    protected IEnumerator rotationCoroutine()
    {
        // This first wait gives the opening image its full display time.
        yield return new WaitForSeconds(displayDuration);

        while (rotating)
        {            
            // A single-image series keeps looping but never slides. The loop ends when rotating is
            // cleared or the coroutine is stopped.
            if(srcImgPaths.Count > 1)
            {
                swapSlots();
                
                if (curSlotIndex == 0)
                {
                    setPositionRight(image0.transform);
                    setPositionRight(imageSubstitute0.transform);
                }
                else
                {
                    setPositionRight(image1.transform);
                    setPositionRight(imageSubstitute1.transform);
                }


                loadNextImage();
                translateAll(-1);
            }

            // The wait counts from the start of the slide. With 7.5 s display and 0.5 s
            // transition, each image rests about 7 s.
            yield return new WaitForSeconds(displayDuration);
        }
    }

    protected void swapSlots()
    {
        if (curSlotIndex == 0)
        {
            curSlotIndex = 1;
        }
        else
        {
            curSlotIndex = 0;
        }

        // Killing the tweens first stops an unfinished slide from overwriting the positions set
        // next.
        terminateTweeners();

        // Only the incoming slot loses its texture, so the outgoing image stays visible while it
        // slides away.
        destroyTexture(curSlotIndex);
    }

    /// <summary>
    /// Load the next image in the series.
    /// 
    /// if the index reaches the end of the series, reset to the first image.
    /// </summary>
    protected void loadNextImage()
    {
        curIndex++;
        // Wraps around: with 3 paths, index 2 goes back to 0.
        if(curIndex >= srcImgPaths.Count)
        {
            curIndex = 0;
        }

        loadCurrentImage();  

    }

    /// <summary>
    /// Loads the previous image in the series.
    /// 
    /// If the index is negative, reset to the last image.
    /// 
    /// </summary>
    protected void loadPreviousImage()
    {
        curIndex--;
        if (curIndex < 0)
        {
            // Wraps around: with 3 paths, index 0 goes to 2. An empty list gives -1, which
            // getCurrentImage answers with null.
            curIndex = srcImgPaths.Count - 1;
        }

        loadCurrentImage();
    }

    /// <summary>
    /// Loads the current Image in/substituted by the active texture of the slideshow.
    /// </summary>
    protected void loadCurrentImage()
    {
        // Only one of image and substitute is enabled in a slot at any time.
        Texture2D texture = getCurrentImage();

        if (curSlotIndex == 0)
        {
            if (texture != null)
            {
                image0.enabled = true;
                image0.texture = texture;

                imageSubstitute0.enabled = false;
            }
            else
            {
                image0.enabled = false;
                imageSubstitute0.text = getCurrentSubstText();
                imageSubstitute0.enabled = true;
            }            
        }
        else
        {
            if (texture != null)
            {
                image1.enabled = true;
                image1.texture = texture;

                imageSubstitute1.enabled = false;
            }
            else
            {
                image1.enabled = false;
                imageSubstitute1.text = getCurrentSubstText();
                imageSubstitute1.enabled = true;
            }            
        }
    }

    private void translateAll(int direction)
    {
        img0Tw          = translate(image0.transform,direction);
        img1Tw          = translate(image1.transform, direction);
        imgSubst0Tw     = translate(imageSubstitute0.transform, direction);
        imgSubst1Tw     = translate(imageSubstitute1.transform, direction);
    }

    private Tweener translate(Transform t, int direction)
    {
        // A null transform or zero direction produces no tween, and null is stored for that slot.
        if(t == null || direction == 0)
        {
            return null;
        }
        // If direction < 0 then transition to future item in the queue (i.e visible image evolves to left).
        // Else transition to a past item (i.e visible image evolves to right).
        if (direction > 0)
        {
            // Positive direction moves right by imageWidth and negative moves left, both relative
            // to the current local position.
            return t.DOLocalMove(t.localPosition + translationVector, transitionDuration);
        }
        else
        {
            return t.DOLocalMove(t.localPosition - translationVector, transitionDuration);
        }
    }

    private void terminateTweeners()
    {
        UnityUtil.SecureKill(img0Tw);
        UnityUtil.SecureKill(img1Tw);
        UnityUtil.SecureKill(imgSubst0Tw);
        UnityUtil.SecureKill(imgSubst1Tw);
    }

    protected void setPositionRight(Transform t)
    {
        if(t == null)
        {
            return;
        }
        
        // Every slot shares image0's y and z, so only x differs: -imageWidth, 0 or imageWidth.
        float ylevel = image0.transform.localPosition.y;
        float zlevel = image0.transform.localPosition.z;

        t.localPosition = new Vector3(imageWidth, ylevel, zlevel);
    }

    protected void setPositionCenter(Transform t)
    {
        if (t == null)
        {
            return;
        }

        float ylevel = image0.transform.localPosition.y;
        float zlevel = image0.transform.localPosition.z;

        t.localPosition = new Vector3(0, ylevel, zlevel);
    }

    protected void setPositionLeft(Transform t)
    {
        if (t == null)
        {
            return;
        }

        float ylevel = image0.transform.localPosition.y;
        float zlevel = image0.transform.localPosition.z;

        t.localPosition = new Vector3(-imageWidth, ylevel, zlevel);
    }

    /// <summary>
    /// Activate (or deactivate) components, reset the slideshow if needed to the first image
    /// and call startRotate() or loadNextImage() depending on the autoRotate field.
    /// </summary>
    public virtual void show(bool state = true)
    {
        // Repeated calls with the same state do nothing.
        if (shown == state)
        {
            return;
        }

        // show(true) with an empty or null series takes the hide branch, so shown stays false.
        if (state == true && !ListUtil.isNullOrEmpty(srcImgPaths))
        {
            shown = true;

            // The slots are reset before the fade, so they start from known positions.
            reset();
            pCG.DOFade(1, SharedData.guiMainMenuMenuFadeInTime);

            // Launch rotation if not already running and autoRotate is on.
            if (autoRotate && !rotating)
            {
                startRotate();
            }
            // If autoRotation is off then loads the first image in the queue by displaying the next image.
            else if(!autoRotate)
            {
                // Since curIndex is -1 after reset, this loads index 0 into slot 0.
                loadNextImage();
            }

            pCG.interactable    = true;
            pCG.blocksRaycasts  = true;
        }
        else
        {
            shown = false;
            // Hide component.
            pCG.DOFade(0, SharedData.guiMainMenuMenuFadeOutTime);
            // Unload the textures because we are unsure that they will be used in the short future.
            destroyTexture(0);
            // Both slots are emptied. A later show(true) reloads the images through reset and
            // load.
            destroyTexture(1);

            pCG.interactable    = false;
            pCG.blocksRaycasts  = false;

            // Clearing rotating lets a later show(true) start a new rotation.
            if (rotating)
            {
                rotating = false;
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
                coroutine = null;
            }
        }
    }
    #endregion
}
