/*
 * Keeps the button visible only while GM.sc reports at least one scenario, rechecked on Start and
 * on each update call.
 */
using UnityEngine;

public class NewGameButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.update();
	}

	public void update() {

		if (GM.sc.CountScenarios > 0) {
			this.gameObject.SetActive(true);
		} else {
			this.gameObject.SetActive(false);
		}

	}

}
