/*
 * Lists every phase that is active for the current scenario, except AI computation phases, in the
 * order of GM.phases, and highlights the current phase. It also tints the background gradient's
 * start color with a darker variant of the current side's color, at the alpha bgndGradientAlpha.
 */
using UnityEngine;

public class PhaseContextInfo : ContextInfoWindow
{
    [SerializeField] protected RectTransform listRoot;

    [SerializeField] protected PhaseContextInfoEntry phasePrefab;

    [SerializeField] protected MeshGradient backgroundGradient;

    public override void Init(object o)
    {
        int phaseCount = GM.phases.count;
        Phase current = GM.currentPhase;

        for (int i = 0; i < phaseCount; i++)
        {
            var phase = GM.phases[i];
            if (phase.isActiveForScenario(GM.sc) && phase.type != GamePhaseType.AIComputation)
            {
                PhaseContextInfoEntry phaseEntry = Instantiate(phasePrefab);
                phaseEntry.Init(phase);
                phaseEntry.transform.SetParent(listRoot, false);

                // Phases are compared by reference, so only the exact current phase object is
                // highlighted.
                if (phase == current)
                    phaseEntry.SetAsCurrent();
            }
        }

        if (backgroundGradient != null)
        {
            Color sideColor = GM.currentSide.sideColor;
            Color gradColor = Colors.changeHSVValue(sideColor, -0.2f);
            backgroundGradient.startColor = Colors.toAlphaColor(gradColor, bgndGradientAlpha);
        }
    }
}
