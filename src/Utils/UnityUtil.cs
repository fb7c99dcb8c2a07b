using DG.Tweening;

/// <summary>
/// Null-safe helpers over tweens and engine objects.
/// </summary>
public static class UnityUtil
{
	/// <summary>True while the tween exists, is alive and is playing.</summary>
	public static bool IsActiveAndPlaying(this Tween tween)
	{
		return tween != null && tween.IsActive() && tween.IsPlaying();
	}

	/// <summary>Kills the tween if it is still alive (completing it first when complete is set).</summary>
	public static void SecureKill(this Tween tween, bool complete = false)
	{
		if (tween != null && tween.IsActive())
		{
			tween.Kill(complete);
		}
	}

	/// <summary>True for null and for a destroyed engine object.</summary>
	public static bool IsNullOrDestroyed(UnityEngine.Object o)
	{
		return ReferenceEquals(o, null) || o == null;
	}
}
