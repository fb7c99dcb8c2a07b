/*
 * Component whose only method, Start, has an empty body.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LaunchLastGameButton : MonoBehaviour {

  // ----------------------------------------------------------------------
  //
  void Start () {
  }
}
