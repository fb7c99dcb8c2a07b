/*
 * Disband-stack panel that fades in from alpha 0 to 1 over 0.3 seconds via DOTween, shows the
 * current turn and the player's flag, and on close pops the scene and then runs the current
 * phase's onAutoPass callback if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDisbandStack : MonoBehaviour
{
    public Text turnCount;
    public Text nationName;
    public RawImage nationFlag;

    public void Awake()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg != null)
        {
            // Alpha is zeroed in Awake so the fade started in Start begins from invisible.
            cg.alpha = 0.0f;
        }
        
        if (turnCount != null) {
            turnCount.text = string.Format("Turn {0}", GM.sc.CurrentTurn);
        }
        

        NationSide playerSide = GM.currentPlayer.nationSide;
        if (nationFlag != null && playerSide != null)
        {
            nationFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(playerSide.flag));
        }
    }

    public void Start()
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg != null)
        {
            DG.Tweening.DOTweenModuleUI.DOFade(cg, 1.0f, 0.3f);
        }
    }

    public void onCloseButton()
    {
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();

        if (GM.sc.Phases.current.onAutoPass != null)
        {
            GM.sc.Phases.current.onAutoPass();
        }
    }
}
