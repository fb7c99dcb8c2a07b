/*
 * Adds one capture view per captured unit to the list, pairing it with the unit at the same index
 * in the converted stack. It then makes the glowing button run the stored close callback. Null
 * stacks, or stacks of different counts, leave the window untouched.
 */
using UnityEngine;

public class GUIUnitCaptureWindow : MonoBehaviour {
  [SerializeField] protected Transform listRoot;
  [SerializeField] protected GUIUnitCaptureView capturePrefab;
  [SerializeField] protected NextPhaseButton button;

  protected CommonDelegates.VoidDelegate onCloseCallback;

  public void Init(UnitStack captured, UnitStack converted, CommonDelegates.VoidDelegate onCloseCallback) {
    if (captured == null || converted == null || captured.count != converted.count) return;
    this.onCloseCallback = onCloseCallback;
    for (int i = 0; i < captured.count; i++) {
      GUIUnitCaptureView view = Object.Instantiate(capturePrefab);
      view.Init(captured[i], converted[i]);
      view.transform.SetParent(listRoot, false);
    }
    button.glow(true);
    button.onClick = OnClose;
  }

  public void OnClose() { if (onCloseCallback != null) onCloseCallback(); }
}
