/*
 * Blinks the emission colour of the nearest Renderer on this object or a parent by tweening
 * "_ColorEmission" with DOTween, then resets it to black when the tween completes or the effect
 * stops. End timing and callbacks come from the base class.
 */
using DG.Tweening;
using UnityEngine;

public class VisualEffectBlink : VisualEffect
{
    protected Tweener pTween;

    public override void init()
    {
        base.init();

        type = VisualFXType.Blink_A;
    }
    public override void play(VisualFXParams param)
    {
        var Renderer = gameObject.GetComponentInParent<Renderer>();
        if (Renderer != null && Renderer.material != null)
        {
            // Make sure keyword is enabled on this material
            if (!Renderer.material.IsKeywordEnabled("_ColorEmission"))
            {
                Renderer.material.EnableKeyword("_ColorEmission");
            }
            // Yoyo loops alternate direction, so a loop count of 2 goes to the colour and back. In
            // DOTween a count of -1 loops forever.
            pTween = Renderer.material.DOColor(param.color, "_ColorEmission", param.duration).SetLoops(param.loop, LoopType.Yoyo)
                .OnComplete(() => { if (Renderer != null) Renderer.material.SetColor("_ColorEmission", Color.black); });
        }

        base.play(param);
    }

    public override void stop()
    {
        // The tween is killed first so it cannot overwrite the black reset below.
        UnityUtil.SecureKill(pTween);

        var Renderer = gameObject.GetComponentInParent<Renderer>();
        if (Renderer != null && Renderer.material != null)
        {
            // Make sure keyword is enabled on this material
            if (!Renderer.material.IsKeywordEnabled("_ColorEmission"))
            {
                Renderer.material.EnableKeyword("_ColorEmission");
            }
            Renderer.material.SetColor("_ColorEmission", Color.black);
        }

        base.stop();
    }
}
