using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does contain data required by the information window to display the airport icon of a selected structure on the battlefield.
/// </summary>
public class InfoWindowAirport : MonoBehaviour {
    public RawImage icon;

	/// <summary>
	/// The icon hides itself when there is no scenario, no icon field, or a load error.
	/// </summary>
	protected void Start () {
		ScenarioModel s = GM.currentScenario;

		if (s == null || icon == null) 
		{
			show(false);
			return;
		}

		string spritePath = s.pathToScenarioGraphx (s.iconStructureAirport);

		icon.texture = MonoSingleton<AssetManager>.Instance.loadTexture (spritePath, false, true, false, true, false);

		// hadError is read right after this loadTexture call, so nothing may be loaded in between.
		if (MonoSingleton<AssetManager>.Instance.hadError){
			//Something couldn't be loaded... Skipping this.
			show(false);
			return; 
		}
	}

    public void show(bool state){
        gameObject.SetActive(state);
    }
}
