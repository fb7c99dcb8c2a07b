/*
 * Shows a full-screen loading image for a scenario, then fades it out and destroys itself. show
 * activates the object, makes the CanvasGroup fully opaque and loads the scenario's loading-screen
 * texture. setLoadLabel can replace the text while loading goes on. hide starts a DOTween fade to
 * zero alpha, and its completion callback drops the texture and destroys the GameObject, so an
 * instance serves a single loading and cannot be shown again after hide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class GameSceneLoadingScreen : MonoBehaviour
{
    public RawImage loadingScreen;
    public Text loadingText;

    protected CanvasGroup canvasGroup;
    /// <summary>
    /// Fade duration in seconds used by hide.
    /// </summary>
    protected readonly float fadeTime = 0.1f;

    public void show(ScenarioModel s, PlayerController pc)
    {
        // With any reference missing, nothing changes: the object keeps its current active state
        // and gets no texture.
        if (loadingScreen == null || s == null || pc == null)
        {
            return;
        }

        this.gameObject.SetActive(true);

        this.canvasGroup = this.GetComponent<CanvasGroup>();
        this.canvasGroup.alpha = 1f;

        // The tint starts black so that a failed load leaves a solid black screen instead of a
        // plain white RawImage; it turns white only when a texture arrived, so the image shows its
        // own colors.
        loadingScreen.color = Color.black;
        loadingScreen.texture = MonoSingleton<AssetManager>.Instance.loadTexture(s.pathToScenarioGraphx(s.loadingScreen), false, false, false, true, false);
        if (loadingScreen.texture != null)
        {
            loadingScreen.color = Color.white;
        }

        if (loadingText != null)
        {
            loadingText.text = L.str("LoadingScreen_Label");
        }
    }

    public void setLoadLabel(string label)
    {
        if (loadingText != null)
        {
            loadingText.text = label;
        }
    }

    public void hide()
    {
        // hide can run without show having run first, so the CanvasGroup is fetched here when
        // needed.
        if (canvasGroup == null)
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
        }

        canvasGroup.DOFade(0f, fadeTime)
                   .OnComplete(onHidden);
    }

    protected void onHidden()
    {
        if (loadingScreen != null)
        {
            loadingScreen.texture = null;
        }
        
        // The whole GameObject is destroyed, not just deactivated.
        Destroy(gameObject);
    }
}
