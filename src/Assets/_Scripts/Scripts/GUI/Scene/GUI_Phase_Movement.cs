/*
 * Plays the movement-phase intro overlay. Awake fills the title and description from the current
 * phase, hides the canvas and turns map interaction off. Start fades the canvas in while sliding
 * the title root into place, then fades it out 1.5 seconds later. When the fade-out finishes, map
 * interaction is restored and, unless the phase shows a next-phase button, the scene is popped and
 * the phase's onAutoPass callback runs; onNextPhaseButton does the same pop and callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent ( typeof( CanvasGroup )) ]
public class GUIPhaseMovement : MonoBehaviour {
    public Text movePhaseTitle;
    public Text movePhaseDesc;
    public GameObject titleRoot;
    public CanvasGroup canvaGroup;
    public float moveTitleTimeDelay    = 1.0f;
    public float fadeOutSceneTimeDelay = 0.75f;
    public float fadeInSceneTimeDelay  = 1.0f;
    public Vector3 endTitlePos   = new Vector3 (600f, 390f, 0f);
    public Vector3 beginRootTitlePos = new Vector3 (1150f, 78f, 0f);
    public Vector3 endRootTitlePos       = new Vector3 (121, 78, 0f);
    private Phase  pPhase { get; set;}

    public void Awake() {
        canvaGroup.alpha = 0;

        if ( movePhaseTitle != null ) {
            if ( ! string.IsNullOrEmpty ( GM.currentPhase.name ) ) movePhaseTitle.text = string.Format ( "PHASE {0}" , GM.currentPhase.name );
            else movePhaseTitle.text    = string.Empty;
        }

        if ( movePhaseDesc != null ) {
            if ( ! string.IsNullOrEmpty ( GM.currentPhase.description ) ) movePhaseDesc.text = GM.currentPhase.description;
            else movePhaseDesc.text  = string.Empty;
        }

        if ( titleRoot != null )
            titleRoot.transform.localPosition = this.beginRootTitlePos;

        pPhase = GM.currentPhase;
        GM.gameScene.map.setUserInteractions ( false , true );
    }

    public void Start() {
        this.titlePhaseBeginAnimation();
        // Invoke finds the method by its name string, so renaming titlePhaseEndAnimation stops the
        // fade-out. With the default values, the 1.0 s fade-in has finished before this runs at
        // 1.5 s.
        this.Invoke ( "titlePhaseEndAnimation" , 1.5f );
    }

    // BUTTON ACTION
    public void onNextPhaseButton() {
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();

        if ( GM.sc.Phases.current.onAutoPass != null) {
            GM.sc.Phases.current.onAutoPass ();
        }
    }

    // PROTECTED ==============================================
    protected void titlePhaseBeginAnimation() {
        Sequence s = DOTween.Sequence();
        s.Append ( DOTweenModuleUI.DOFade ( this.canvaGroup , 1.0f , this.fadeInSceneTimeDelay ) );

        // The title slides only when the phase has a name to show. The tween is inserted at time
        // 0, so it runs alongside the fade-in.
        if ( movePhaseTitle != null && ! string.IsNullOrEmpty ( GM.currentPhase.name ) )
            s.Insert ( 0f , this.titleRoot.transform.DOLocalMove (this.endRootTitlePos , this.moveTitleTimeDelay).SetEase(Ease.OutExpo));
    }

    protected void titlePhaseEndAnimation() {
        DOTweenModuleUI.DOFade ( this.canvaGroup , 0f , this.fadeOutSceneTimeDelay ).OnComplete(this.closeScene);
    }

    protected void closeScene() {
        GM.gameScene.map.setUserInteractions( true , true );
        if ( ! pPhase.showNextPhaseButton ) {
            MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();

            if ( GM.sc.Phases.current.onAutoPass != null) {
                GM.sc.Phases.current.onAutoPass ();
            }
        }
    }

}
