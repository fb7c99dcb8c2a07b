/*
 * Pops the receiver in by enlarging its scale 1.8 times and tweening back to the original, then
 * hands off to the base play. A missing receiver stops the effect at once.
 */
using DG.Tweening;
using UnityEngine;

public class VisualEffectScaleA : VisualEffect
{
    public override void init()
    {
        base.init();

        type = VisualFXType.Creation_Scale_A;
    }

    public override void play(VisualFXParams param)
    {
        if (receiverObject == null)
        {
            stop();
            return;
        }
        
        Transform t = receiverObject.transform;
        Vector3 targetScale = t.localScale;
        // For example, a scale of 1 jumps to 1.8 and tweens back to 1 over param.duration.
        t.localScale *= 1.8f;

        // In DOTween a loop count of -1 loops endlessly. Yoyo loops alternate between the two
        // scales.
        if (param.loop == -1 || param.loop > 1)
        {
            t.DOScale(targetScale, param.duration)
              .SetLoops(param.loop, LoopType.Yoyo);
        }
        else
        {
            t.DOScale(targetScale, param.duration);
        }

        base.play(param);
    }
}
