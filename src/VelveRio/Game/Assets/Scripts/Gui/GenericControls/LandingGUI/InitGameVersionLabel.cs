using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class InitGameVersionLabel : MonoBehaviour
{
    // Use this for initialization
    void Awake() {
      // Set in Awake so the label shows the version before any Start runs.
      GetComponent<Text>().text = SharedData.gameVersion;
    }

    // Update is called once per frame
    void Update () {

    }
}
