/*
 * Component whose four methods, updateInfos included, have empty bodies.
 */
using UnityEngine;


public class HUDRegionInfos : MonoBehaviour
{
    void Start()
    {

    }

    public void updateInfos()
    {

    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
