using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GUIBattleNextPhaseButton : MonoBehaviour
{
    //Exposed elements.
    public Button nextPhaseButton;
    public Image glowImage;

    //Private variables.
    protected Tweener glowTweener;

    //Prepare GUIBattleNextPhaseButton for Awake.
    protected void Awake()
    {
        // Only alpha is zeroed, so the glow keeps its editor color and starts transparent.
        if (glowImage != null) glowImage.color = new UnityEngine.Color(glowImage.color.r, glowImage.color.g, glowImage.color.b, 0f);
    }

    //Show or hide the next phase button.
    public void show(bool state)
    {
        this.gameObject.SetActive(state);
    }

    //Determine whether or not this battle next phase button is visible.
    public bool isVisible
    {
        // activeSelf ignores parents, so this can be true while a parent is inactive.
        get { return gameObject.activeSelf; }
    }

    //Enable or disable the next phase button.
    public void setEnabled(bool state)
    {
        if (nextPhaseButton != null)
            nextPhaseButton.interactable = state;
    }

    //Glow if specified.
    public void glow(bool state)
    {
        if (glowImage == null) return;
        // On: an endless yoyo fade toward full alpha, 0.5s per leg. Off: the loop is killed before
        // the 0.4s fade-out, otherwise it would keep driving alpha.
        if (state)
            glowTweener = glowImage.DOFade(1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        else
        {
            UnityUtil.SecureKill(glowTweener, true);
            glowImage.DOFade(0f, 0.4f);
        }
    }

    //Determine whether or not this battle next phase button is shown.
    public bool shown()
    {
        return this.gameObject.activeSelf;
    }
}
