using UnityEngine;

/// <summary>
/// The right panel which describes the entity we clicked with all details
/// </summary>
public class InfoWindowCanvas : MonoBehaviour 
{
    public InfoWindow infoWindow; 

    /// <summary>
    /// The window is forwarded only if assigned, but the HUD is notified either way.
    /// </summary>
    public void show(bool state)
    {
		if (infoWindow != null)
			infoWindow.Show (state);
		
        if (state)
        {
            GSM.hud.OnInfoWindowDisplayed();
        }
        else
        {
            GSM.hud.OnInfoWindowClosed();
        }
    }
}
