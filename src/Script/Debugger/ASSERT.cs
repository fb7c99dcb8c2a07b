using UnityEngine;

/// <summary>
/// Development checks: a failed check is logged as an error with the caller's stack.
/// </summary>
public static class ASSERT
{
	public static bool NOTNULL(object o, string what = null)
	{
		if (o == null)
		{
			Debug.LogError("ASSERT.NOTNULL failed" + (string.IsNullOrEmpty(what) ? "" : ": " + what) + "\n" + System.Environment.StackTrace);
			return false;
		}
		return true;
	}
}
