/*
 * Fills one row of the structure list. The background is tinted from the structure's nation colour
 * through Colors.toAlphaColor with 0.25, or from black when there is no nation. The port, airport,
 * fortress and strategic markers are toggled from the structure's flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowStructureListEntry : InfoWindowListEntry {
	[SerializeField] private RawImage structureIcon;
	[SerializeField] private RawImage portIcon;
	[SerializeField] private RawImage airportIcon;
	[SerializeField] private RawImage fortressIcon;

	void Awake() {
		// The port and airport textures come from the scenario, not the structure, so they are
		// loaded once in Awake.
		this.portIcon.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconStructurePort));
		this.airportIcon.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconStructureAirport));
	}

	public override void Init(CoreModel m, InfoWindowList list) {
		base.Init(m, list);

		Structure structure = m as Structure;
		if(structure != null) {
			if(structure.Nation == null) this.background.color = Colors.toAlphaColor(Color.black, 0.25f);
			else this.background.color = Colors.toAlphaColor(structure.Nation.nationColor, 0.25f);

			// structureIcon is optional here, while the marker images are used without a null
			// check.
			if(this.structureIcon != null) this.structureIcon.texture = AM.LoadTexture(GM.currentScenario.pathToStructuresGraphx(structure.CityIcon));

			this.portIcon.gameObject.SetActive(structure.IsPort);
			this.airportIcon.gameObject.SetActive(structure.IsAirport);
			this.fortressIcon.gameObject.SetActive(structure.IsFortification);
			this.vpIcon.gameObject.SetActive(structure.IsStrategic);
		}
	}
}
