/*
 * Maps a step's local progress in 0 to 1 onto the slice between MinProgress and MaxProgress, so
 * 0.5 in 0.2 to 0.6 gives 0.4, and reports it through Callback when one is set.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Steamworks;

public struct AIProgressMonitor
{
	public float MinProgress;
	public float MaxProgress;

	public Action<float, string> Callback;

	public float GetGlobalProgress (float localProgress)
	{
		return (MaxProgress - MinProgress) * localProgress + MinProgress;
	}

	public void SetGlobalProgress (float localProgress, string message)
	{
		var global = GetGlobalProgress(localProgress);
		if (Callback != null) Callback(global, message);
	}
}
