/*
 * Tension-index badge. Start loads the scenario's tension icon and hides the badge when there is
 * no scenario or the load reported an error. set hides it whatever structure is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowTension : MonoBehaviour {
	public RawImage icon;
	public Text value;
	// Use this for initialization
	protected void Start() {
		ScenarioModel scenario = GM.sc.Current;
		if(scenario == null) {
			show(false);
			return;
		}
		if(this.icon != null) {
			string textureName = scenario.pathToScenarioGraphx(scenario.tensionIndexIcon);
			this.icon.texture = AssetManager.Instance.loadTexture(textureName);
		}
		if(AssetManager.Instance.hadError) {
			show(false);
			return;
		}
	}

	public void set(Structure structure) {
		show(false);
	}

	public void show(bool state) { this.gameObject.SetActive(state); }
}
