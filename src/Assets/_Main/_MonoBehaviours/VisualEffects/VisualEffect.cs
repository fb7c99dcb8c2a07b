/*
 * Base of timed visual effects. play stores the parameters and schedules onEndEffect after a
 * duration based on the loop count. stop cancels that timer and ends the effect at once.
 * onEndEffect runs the end callback and can destroy the object.
 */
using UnityEngine;

public abstract class VisualEffect : MonoBehaviour
{
	public CommonDelegates.VoidDelegate onEndCallback { get; set; }
	public GameObject receiverObject { get; set; }
	public VisualFXType type;
	protected VisualFXParams pFXParams;

	/// <summary>
	/// Awake calls init, so subclass setup runs when the component is created.
	/// </summary>
	protected void Awake ()
	{
		init();
	}

	public virtual void init()
	{

	}

	public virtual void play(VisualFXParams param)
	{
        pFXParams = param;
		float duration = param.duration;
		// With loop -1 the timer never ends the effect. With 0 it ends after one duration.
		// Example: duration 0.5 with loop 4 gives 2 seconds.
		switch (param.loop)
		{
			case -1:
				duration = float.MaxValue;
				break;
			case 0:

				break;
			default: // Want to run duration sec before looping, that's different
				duration = param.duration * param.loop;
				break;
		}

		Invoke("onEndEffect", duration);
	}

	public virtual void stop()
	{
		CancelInvoke("onEndEffect");
		onEndEffect();
	}

	protected virtual void onEndEffect()
	{
		if (onEndCallback != null) 
		{
			onEndCallback();
		}

		if (pFXParams.destroyOnTerminate) 
		{
			Destroy(this.gameObject);
		}
	}
}
