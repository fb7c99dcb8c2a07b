/*
 * Shows one phase name in the phase list. Init hides the entry for a null phase and clears the
 * current-phase indicator. SetAsCurrent then recolors the text and shows the indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhaseContextInfoEntry : MonoBehaviour
{
    [SerializeField] protected Text text;
    [SerializeField] protected GameObject currentIndicator;

    [SerializeField] protected Color currentPhaseColor;

    public void Init(Phase phase)
    {
        if (phase == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            text.text = L.str(phase.name);
        }
        // Reset on every Init, so only an explicit SetAsCurrent call marks an entry.
        currentIndicator?.SetActive(false);
    }

    public void SetAsCurrent()
    {
        text.color = currentPhaseColor;
        currentIndicator?.SetActive(true);
    }
}
