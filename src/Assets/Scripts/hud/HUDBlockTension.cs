/*
 * Shows the scenario's tension index, and hides the block when the scenario does not use it. The
 * number is animated when its text changes, and a sound plays when the value rises or falls since
 * the previous update.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBlockTension : MonoBehaviour
{
    public Text tensionText;
    public GUITextAnimation tensionAnim;
    public RawImage tensionIcon;
    public TooltipComponent tooltip;
    public AudioClip onIncreaseClip;
    public AudioClip onDecreaseClip;

    protected bool firstUpdate = true;
    protected int  previousValue;

    void Start()
    {        
        if(tooltip != null && GM.currentScenario != null)
            tooltip.SetText(string.Format(L.str("Tooltip_TI"), L.str (GM.currentScenario.tensionIndexName)));
    }

    public void update()
    {
        ScenarioModel scenar = GM.sc.Current;
        
        if (scenar == null)
            return;

        gameObject.SetActive(scenar.usesTensionIndex);

        if (tensionText != null)
        {
            string saveText = tensionText.text;
            tensionText.text = scenar.tensionIndex.ToString ();

            if (saveText != tensionText.text && tensionAnim != null)
                tensionAnim.animate();
        }

        if (tensionIcon != null)
        {
            string path = scenar.pathToScenarioGraphx(scenar.tensionIndexIcon);
            tensionIcon.texture = AM.loadTexture(path, false, true, false, true);
        }

        // The first update only records the value, so there is no sound on first display.
        // Afterwards, 3 to 5 plays the increase clip, 5 to 3 the decrease clip, and an equal value
        // plays nothing.
        if (firstUpdate)
            firstUpdate = false;
        else
        {
            if(previousValue < scenar.tensionIndex && onIncreaseClip != null)
                SM.playFX(onIncreaseClip);     
            else  if (previousValue > scenar.tensionIndex && onDecreaseClip != null)
                SM.playFX(onDecreaseClip);  
        }

        previousValue = scenar.tensionIndex;
    }
}
