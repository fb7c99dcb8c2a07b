/*
 * Sets the attached RawImage to the current player's nation-side flag texture from the scenario
 * graphics, and does nothing when there is no player side.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class GUIPelvabexNationFlag : MonoBehaviour {
  void Start() {
    NationSide curNationSide = GM.currentPlayer?.nationSide;
    if (curNationSide == null) return;

    GetComponent<RawImage>().texture = MonoSingleton<AssetManager>.Instance.loadTexture(GM.currentScenario?.pathToScenarioGraphx(curNationSide.flag));
  }
}
