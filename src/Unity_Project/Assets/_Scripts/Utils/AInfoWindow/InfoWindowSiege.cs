/*
 * Shows a siege marker. Start loads the scenario's siege texture and hides the object if the icon,
 * scenario or texture is missing. set shows the marker only for a non-null structure whose
 * HasSiege is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowSiege : MonoBehaviour {
	public RawImage icon;
	// Use this for initialization
	protected void Start() {
		ScenarioModel currentScenario = GM.currentScenario;
		if(this.icon == null || currentScenario == null) {
			show(false);
			return;
		}
		string textureName = currentScenario.pathToScenarioGraphx(currentScenario.iconStructureSiege);
		this.icon.texture = AssetManager.Instance.loadTexture(textureName);
		if(AssetManager.Instance.hadError) {
			show(false);
			return;
		}
		show(true);
	}
	public void set(Structure structure) {
		if(structure == null) { 
			show(false);
			return;
		}
		show(structure.HasSiege());
	}
	public void show(bool state) { this.gameObject.SetActive(state); }
}
