/*
 * Shrinks the font of a legacy Text or a TextMeshPro label once, at start, when the screen counts
 * as small. A size of zero or less turns it off. A threshold below 1 defers to
 * SystemUtil.isSmallScreen; otherwise the diagonal in inches must be under the threshold. Legacy
 * Text takes precedence.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUITextSmallScreenAdapter : MonoBehaviour {
  public int smallScreenFontSize = -1;
  public int smallScreenThresholdOverride = -1;

  void Start() {
    if (smallScreenFontSize <= 0)
      return;
    bool fontMinimize = false;
    if (smallScreenThresholdOverride < 1)
      fontMinimize = SystemUtil.isSmallScreen;
    else
      fontMinimize = SystemUtil.screenDiagonalInchSize < smallScreenThresholdOverride;
    if (!fontMinimize)
      return;
    Text textUI = GetComponent<Text>();
    if (textUI != null) {
      textUI.fontSize = smallScreenFontSize;
      return;
    }
    TMPro.TextMeshProUGUI textTextMeshProContainer = GetComponent<TMPro.TextMeshProUGUI>();
    if (textTextMeshProContainer != null)
      textTextMeshProContainer.fontSize = smallScreenFontSize;
  }
}
