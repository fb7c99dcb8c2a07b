using UnityEngine;
using UnityEngine.UI;

public class GUISubMenuCommon : MonoBehaviour
{
    [SerializeField]
    protected GUITextConfigurator title;

    [SerializeField]
    protected RawImage background;

    [SerializeField]
    protected AspectRatioFitter backgroundAspect;

    [SerializeField]
    protected RectTransform backgroundRectTransform;

    public void SetTitle(string titleStr)
    {
        if(titleStr == null)
        {
            // A null key is rejected, but an empty string is still passed on to the configurator.
            throw new System.ArgumentNullException();
        }

        title.localizeKey = titleStr;
        title.update();
        
    }

    public void SetBackground(Texture2D texture)
    {
        if(texture == null)
        {
            // A null texture only hides the image. The previous texture and aspect settings stay
            // as they were.
            background.enabled = false;

            return;
        }
        else
        {
            background.enabled = true;
        }
        background.texture = texture;

        // Example: a 1920x1080 screen gives 1.78. A 1024x1024 texture gives 1.0, so width controls
        // height.
        float currentScreenRatio = (float)(Screen.width) / (float) (Screen.height);

        float backgroundTextureRatio = (float)(texture.width) / (float)(texture.height);

        // Fit horizontaly : currentScreenRatio is higher than texture.shape
        // Therefore reduce the vertical height to maintain the vertical bounds.
        if(currentScreenRatio > backgroundTextureRatio)
        {
            backgroundAspect.aspectMode     = AspectRatioFitter.AspectMode.WidthControlsHeight;
        }
        // Fit verticaly : texture.shape is higher than currentScreenRatio.
        // Therefore keep the vertical height and increase the horizontal width to fit screen width.
        else
        {
            backgroundAspect.aspectMode     = AspectRatioFitter.AspectMode.HeightControlsWidth;
        }

        // Reset size to texture's original size. Default behaviour uses component size when init.
        // In essence this mode needs some space to keep the aspectRatio.
        // When using it we computed then we need to reset the size.
        backgroundRectTransform.sizeDelta   = Vector2.zero;
        // The ratio is set after sizeDelta is zeroed, so the fitter sizes from the texture's
        // proportions.
        backgroundAspect.aspectRatio        = ((float)texture.width) / ((float)texture.height);
    }

    /// <summary>
    /// Show this menu.
    /// </summary>
    public void show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide this menu.
    /// </summary>
    public void hide()
    {
        gameObject.SetActive(false);
    }
}
