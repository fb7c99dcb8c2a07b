/*
 * Shows the unsupplied-unit icon with a survival delay. Start loads the scenario's icon and hides
 * the object if the scenario, the icon or the texture load fails. setDelay writes the number into
 * both delayText and the tooltip, and hideDelay and showDelay toggle only the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowSupplied : MonoBehaviour {
	public RawImage icon;
	public Text delayText;
	public TooltipComponent tooltipComponent;
	// Use this for initialization
	protected void Start () {
		ScenarioModel currentScenario = GM.currentScenario;
		if(currentScenario == null || this.icon == null) {
			show(false);
			return;
		}
		string textureName = currentScenario.pathToScenarioGraphx(currentScenario.iconUnsuppliedUnit);
		this.icon.texture = AssetManager.Instance.loadTexture(textureName);
		if(AssetManager.Instance.hadError) {
			show(false);
			return;
		}
	}
	public void setDelay(int delay) {
		if(this.delayText != null) this.delayText.text = delay.ToString();
		if(this.tooltipComponent != null) this.tooltipComponent.SetText(string.Format(L.str("InfoWindow_UnsuppliedSurvival"), delay));
	}
	public void hideDelay() {
		if(this.delayText != null) this.delayText.gameObject.SetActive(false);
	}
	public void showDelay() {
		if(this.delayText != null) this.delayText.gameObject.SetActive(true);
	}
	public void show(bool state) { this.gameObject.SetActive(state); }
}
