/*
 * Base for main-menu panels that fade a required CanvasGroup in or out with DOTween. Input and
 * raycasts switch at once while alpha animates. Subclasses override show, onValidate and onCancel.
 * Awake must run before show, which uses the cached group.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class PELVABEXMenu : MonoBehaviour {
	public MenuButtonGroup menuButtonGroup;
	public string titleLocalizationKey;
	public Texture2D background;

    protected CanvasGroup pCG;
	protected bool isDisplayed;

	protected virtual void Awake () {
        pCG = GetComponent<CanvasGroup>();
	}

	public virtual void onValidate(){}
	public virtual void onCancel(){}

	public virtual void show(bool state = true){
		// isDisplayed starts false, so an early show(false) does nothing; repeating a state never
		// restarts the fade.
		if (state == isDisplayed) { return; }

		if (state) {
            pCG.DOFade(1f, SharedData.guiMainMenuMenuFadeInTime);
            if (menuButtonGroup != null) { menuButtonGroup.onMenuShown(); }
        } else {
            pCG.DOFade(0f, SharedData.guiMainMenuMenuFadeOutTime);
        }

        pCG.interactable = state;
        pCG.blocksRaycasts = state;
        isDisplayed = state;
	}
	public virtual void hide(){
		show(false);
	}
}
