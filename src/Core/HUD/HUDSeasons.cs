/*
 * Start and setSeason have empty bodies, so the season is not used.
 */
using UnityEngine;

public class HUDSeasons : MonoBehaviour
{
    void Start()
    {
    }

    public void setSeason(SeasonType season)
    {
    }
}
