/*
 * Shows a captured unit and the unit it became, each added to its own serialized GUIUnit view.
 */
using UnityEngine;
public class GUIUnitCaptureView : MonoBehaviour
{
    [SerializeField]
    protected GUIUnit capturedView;
    [SerializeField]
    protected GUIUnit convertedView;

    public void Init(Unit captured, Unit converted)
    {
        capturedView.addUnit(captured);
        convertedView.addUnit(converted);
    }
}
