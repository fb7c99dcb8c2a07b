using UnityEngine;
using UnityEngine.UI;

public class LoadGameStrings : MonoBehaviour {

  /// <summary>
  /// Only holds a title reference; Start does nothing.
  /// </summary>
  public Text title;

  // Use this for initialization
  void Start()
  {

  }
}
