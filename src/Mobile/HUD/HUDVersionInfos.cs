/*
 * At Start, if the text is assigned, writes the build hash, build date and debug-mode flag as
 * three lines.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build and version information.
/// </summary>
public class HUDVersionInfos : MonoBehaviour {
    public Text versionGameText;


    protected void Start() {
        if (versionGameText != null) {
            versionGameText.text = $"Build {BuildInfo.hash}\nDate {BuildInfo.date}\nDebug {SharedData.debugMode}";
        }
    }
}
