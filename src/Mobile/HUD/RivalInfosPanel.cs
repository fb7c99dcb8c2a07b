using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

/// <summary>
/// Displays basic aspects of the rivals such as income and VP.
/// </summary>
public class RivalInfosPanel : MonoBehaviour, IPointerClickHandler {
    public CanvasGroup rivalPanel;
    public Text rivalIncomeValue;
    public Text rivalVictoryPointValue;
    public Text rivalCardNumber;

    public float rivalPanelDelayTime = 0.5f;
    public float rivalPanelShowTime = 0.3f;

    protected Tweener tweener;
    protected bool shown;

	public void Start(){
		if(rivalIncomeValue != null){
			rivalIncomeValue.text = "5";
		}
		if (rivalVictoryPointValue != null) {
			rivalVictoryPointValue.text = "15";
		}
		if(rivalCardNumber != null){
			rivalCardNumber.text = "0";
		}	
		// Starts fully transparent and ignores raycasts, so the hidden panel catches no clicks.
		if(rivalPanel != null){
			rivalPanel.alpha = 0.0f;
			rivalPanel.interactable = false;
			rivalPanel.blocksRaycasts = false;
		}
	}

	/// <summary>
    /// toggles whether to show or hide the panel.
    /// </summary>
    /// <param name="data">Data.</param>
    public void OnPointerClick(PointerEventData data)
    {
		// The shown flag flips even when rivalPanel is missing.
		shown = !shown;
		if (shown) 
			show();
		else
			hide ();
    }

	/// <summary>
    /// Displays the panel
    /// </summary>
	protected void show()
    {
		if (rivalPanel == null)
			return;
		
		// Kills the running fade, so the new one starts from the current alpha and takes
		// rivalPanelShowTime (default 0.3 s).
		UnityUtil.SecureKill(tweener, false);
		tweener = rivalPanel.DOFade (1.0f, rivalPanelShowTime);
    }

	/// <summary>
    /// Hides the panel
    /// </summary>
	protected void hide()
    {
		if (rivalPanel == null)
			return;
		
		UnityUtil.SecureKill(tweener, false);
		tweener = rivalPanel.DOFade (0.0f, rivalPanelShowTime);
    }
}
