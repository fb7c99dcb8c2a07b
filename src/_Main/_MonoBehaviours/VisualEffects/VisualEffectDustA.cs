/*
 * Drives a ParticleSystem on the same object as a dust effect. init stops the particles. play sets
 * looping only for infinite (-1) runs and starts playback. For counts above 1, loopPlay restarts
 * the particles every duration until the count is reached.
 */
using UnityEngine;

public class VisualEffectDustA : VisualEffect
{
    protected GameObject pEffect;
    protected ParticleSystem pParticle;
    protected int pLoopCount;

    public override void init()
    {
        base.init();

        type = VisualFXType.Dust_A;

        pParticle = GetComponent<ParticleSystem>();

        if(pParticle == null)
        {
            return;
        }

        pParticle.Stop();
    }

    public override void play(VisualFXParams param)
    {
        // With no ParticleSystem, the effect ends at once.
        if(pParticle == null)
        {
            stop();
            return;
        }

        var m = pParticle.main;
        if(param.loop == -1)
        {
            m.loop = true;
        }
        else
        {
            m.loop = false;
        }

        base.play(param);

        if(param.loop > 1)
        {
            Invoke("loopPlay", param.duration);
        }

        pParticle.Play();
    }

    protected void loopPlay()
    {
        pLoopCount += 1;

        // Example: loop 3 and duration 1 replays at 1s and 2s, then stops at 3s.
        if(pLoopCount == pFXParams.loop)
        {
            stop();
            return;
        }

        pParticle.Play();
        Invoke("loopPlay", pFXParams.duration);
    }

    protected override void onEndEffect()
    {
        base.onEndEffect();
        Destroy(pEffect);
    }
}
