using UnityEngine;
using UnityEngine.UI;

public class SaveGameStrings : MonoBehaviour {
  /// <summary>
  /// Only holds label references; Start does nothing.
  /// </summary>
  public Text title;
  public Text newSaveLabel;

  // Use this for initialization
  void Start()
  {

  }
}
