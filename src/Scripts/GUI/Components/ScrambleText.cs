using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows random numbers in the label of the same object for a while, then the final value.
/// </summary>
[RequireComponent(typeof(Text))]
public class ScrambleText : MonoBehaviour
{
	[SerializeField] protected float pChangeDelay = 0.05f;

	protected static readonly System.Random pRandom = new System.Random();
	protected Text pLabel;

	public string text
	{
		get { return label.text; }
		set { label.text = value; }
	}

	protected Text label
	{
		get
		{
			if (pLabel == null)
			{
				pLabel = GetComponent<Text>();
			}
			return pLabel;
		}
	}

	/// <summary>Scrambles values in [min, max] during duration seconds, then shows result and calls onDone.</summary>
	public IEnumerator Scramble(int min, int max, int result, float duration, CommonDelegates.VoidDelegate onDone = null)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			text = pRandom.Next(min, max + 1).ToString();
			yield return new WaitForSeconds(pChangeDelay);
			elapsed += pChangeDelay;
		}
		text = result.ToString();
		if (onDone != null)
		{
			onDone();
		}
	}
}
