/*
 * Fills the info window's title row for a unit, region or structure: flag, stack counter, unit
 * picture and name. Each set overload hides everything on null, marks the info as set, and shows
 * each image only if its texture loaded without error. Only set(Unit) keeps its subject in unit.
 * The region and structure overloads clear it, so OnNatoOptionChanged refreshes the unit picture
 * only while a unit is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowTitle : MonoBehaviour {
	public RawImage flag;
	public RawImage stackCounter;
	public RawImage unitStamp;
	public Text title;
	public GUITextAnimation textAnimation;

	// infoSet tells if the info window was set or not
	protected bool infoSet;
	private Unit unit;

	void Awake() {
		GlobalManager.Instance.UserProfileManager.OnNatoOptionChanged += OnNatoOptionChanged;
	}
	void Start() {
		// With no info set yet, the title is shown with empty text.
		if(title != null && !this.infoSet) {
			this.title.gameObject.SetActive(true);
			this.title.text = "";
		}
	}
	private void OnDestroy() {
		if (GlobalManager.Instance != null) {
			GlobalManager.Instance.UserProfileManager.OnNatoOptionChanged -= OnNatoOptionChanged;
		}
	}

	private void OnNatoOptionChanged() {
        if (unit != null) {
			UpdateUnitStamp();
        }
    }

    public void set(Unit u) {
		unit = u;

		if(unit == null) { 
			this.hideAll();
			return;
		}

		this.infoSet = true;

		if(this.flag != null) {
			// The flag belongs to the main nation of the unit's side, while the stack counter
			// below uses the unit's own nation.
			Nation nation = GM.sc.NationSides.sideFor(unit.Nation).mainNation;
			if(nation != null) {
				string flagTextureName = GM.currentScenario.pathToNationsGraphx(nation.flagTexture);
				flag.texture = AssetManager.Instance.loadTexture(flagTextureName);
				flag.gameObject.SetActive(!AssetManager.Instance.hadError);
			} else {
				flag.gameObject.SetActive(false);
			}
		}

		if(this.stackCounter != null) { 
			if(unit.Nation != null) { 
				string stackCounterTextureName = GM.currentScenario.pathToNationsGraphx(unit.Nation.unitBackground);
				stackCounter.texture = AssetManager.Instance.loadTexture(stackCounterTextureName);
				stackCounter.gameObject.SetActive(!AssetManager.Instance.hadError);
			} else { 
				stackCounter.gameObject.SetActive(false); 
			}
		}

		// UpdateUnitStamp reads the unit field, so that field has to be assigned first, which
		// happens at the top of this method.
		this.UpdateUnitStamp();

		if(this.title != null) { 
			this.title.gameObject.SetActive(true);
			this.title.text = L.str(unit.name); 
		}
	}

	private void UpdateUnitStamp() {
		if (unitStamp == null) return;
		
		// Runs only with a non-null unit: set(Unit) calls it after its null check, and the option
		// handler checks first.
		string unitStampTextureName = GM.currentScenario.pathToUnitsGraphx(unit.MainPicture);
		unitStamp.texture = AssetManager.Instance.loadTexture(unitStampTextureName);
		unitStamp.gameObject.SetActive(!AssetManager.Instance.hadError);
	}

	public void set(Region region) {
		unit = null;

		if(region == null) { 
			this.hideAll();
			return;
		}

		this.infoSet = true;

		if(this.flag != null) {
			if(region.nationSide != null) {
				// A region's flag comes from its own nationSide. The unit picture and stack
				// counter apply only to units, so they are hidden.
				string flagTextureName = GM.currentScenario.pathToScenarioGraphx(region.nationSide.flag);
				flag.texture = AssetManager.Instance.loadTexture(flagTextureName);
				flag.gameObject.SetActive(!AssetManager.Instance.hadError);
			}

			else {
				flag.gameObject.SetActive(false);
			}
		}
		if(this.unitStamp != null) {
			unitStamp.gameObject.SetActive(false);
		}

		if(this.stackCounter != null) {
			stackCounter.gameObject.SetActive(false);
		}
		if(this.title != null) { 
			this.title.gameObject.SetActive(true);
			this.title.text = L.str(region.name); 
		}
	}

	public void set(Structure structure) {
		unit = null;

		if(structure == null) { 
			this.hideAll();
			return;
		}

		this.infoSet = true;

		if(this.flag != null) {
			// A structure whose nation maps to no side gets no flag.
			NationSide side = GM.sc.NationSides.sideFor(structure.Nation);
			if(side != null) {
				string flagTextureName = GM.currentScenario.pathToScenarioGraphx(side.flag);
				flag.texture = AssetManager.Instance.loadTexture(flagTextureName);
				flag.gameObject.SetActive(!AssetManager.Instance.hadError);
			} else {
				flag.gameObject.SetActive(false);
			}
		}

		if(this.unitStamp != null) { unitStamp.gameObject.SetActive(false); }
		if(this.stackCounter != null) { stackCounter.gameObject.SetActive(false); }

		if(this.title != null) { 
			this.title.gameObject.SetActive(true);
			this.title.text = L.str(structure.name); 
		}
	}

	/// <summary>
	/// Leaves infoSet unchanged, so a later Start will not reset the title.
	/// </summary>
	public void hideAll() {
		if(title != null)  title.gameObject.SetActive(false);
		if(flag != null)  flag.gameObject.SetActive(false);
		if(stackCounter != null)  stackCounter.gameObject.SetActive(false);
		if(unitStamp != null)  unitStamp.gameObject.SetActive(false);
	}

	public void animate() {
		if (textAnimation == null) return;

		textAnimation.animate();
	}
}
