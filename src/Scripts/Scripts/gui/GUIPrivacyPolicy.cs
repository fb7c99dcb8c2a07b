/*
 * On the privacy screen both privacy panels start hidden, the buttons open the platform's privacy
 * page or a support email in external apps, and close pops this scene off the loader's stack.
 */
using UnityEngine;

public class GUIPrivacyPolicy : MonoBehaviour {
    public GameObject mobilePrivacy;
    public GameObject unityPrivacy;

    public void Awake() {
        if (unityPrivacy != null) {
            unityPrivacy.SetActive(false);
        }

        if (mobilePrivacy != null) {
            mobilePrivacy.SetActive(false);
        }
    }

    public void openUnityPrivacy() {
        Application.OpenURL("https://unity3d.com/legal/privacy-policy");
    }

    public void showContact() {
        Application.OpenURL("mailto:support@gamestudio.example");
    }

    public void close() {
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();
    }
}
