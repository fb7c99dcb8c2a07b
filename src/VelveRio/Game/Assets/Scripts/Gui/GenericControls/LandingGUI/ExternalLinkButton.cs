/*
 * Wires the assigned button so each click opens the serialized url through Application.OpenURL.
 * The listener is added once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExternalLinkButton : MonoBehaviour {
  [SerializeField] private string url;
  [SerializeField] private Button button;

  // ----------------------------------------------------------------------
  //
  private void Awake() {
    button.onClick.AddListener(OnClick);
  }

  // ----------------------------------------------------------------------
  //
  private void OnClick() {
    Application.OpenURL(url);
  }
}
