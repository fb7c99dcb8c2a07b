/*
 * Shows a structure's fortification level as text. It hides itself when the text field is
 * unassigned or the structure is not a fortification.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display the defense level for fortifications.
/// </summary>
public class InfoWindowDefense : MonoBehaviour {
    public Text value;

	public void set(Structure structure) {
		// A null structure leaves the current visibility unchanged.
		if (structure == null)
			return;

		if (value == null || !structure.IsFortification) {
			show(false);
			return;
		}

		value.text = GM.structures.fortificationLevel(structure).ToString();
        show(true);
	}

	public void show(bool state){
		this.gameObject.SetActive(state);
	}
}
