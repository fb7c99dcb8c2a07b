/*
 * Component whose Start and Update are empty, so it has no behavior.
 */
using UnityEngine;

public class GUIMessageBoxStrings : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
