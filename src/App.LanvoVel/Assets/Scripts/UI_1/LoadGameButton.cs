using UnityEngine;
using PELSARAEngine;

/// <summary>
/// Controls the load game button to enable or disable the pbem notification icon
/// </summary>
public class LoadGameButton : MonoBehaviour
{
    public GameObject pbemNotificationIcon;

    private void Start()
    {
        update();
    }

    public void update()
    {
        if(pbemNotificationIcon != null)
        {
            // The icon shows only when GM.sc exists and reports new saves. update is public so
            // callers can refresh it later.
            pbemNotificationIcon.SetActive(GM.sc != null && GM.sc.HasNewPbemSaves);
        }
    }
}
