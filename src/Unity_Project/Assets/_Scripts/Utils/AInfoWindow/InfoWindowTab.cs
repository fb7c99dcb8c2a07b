/*
 * Base tab that shows or hides its own GameObject; subclasses may override show.
 */
using UnityEngine;

public class InfoWindowTab : MonoBehaviour {

	public virtual void show(bool show) {
		this.gameObject.SetActive(show);
	}
}
