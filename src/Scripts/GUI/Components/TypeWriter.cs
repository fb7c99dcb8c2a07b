using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a text into the label of the same object one character at a time.
/// </summary>
[RequireComponent(typeof(Text))]
public class TypeWriter : MonoBehaviour
{
	[SerializeField] protected float pCharDelay = 0.03f;

	protected Text pLabel;
	protected Coroutine pTyping;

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

	/// <summary>Types the text character by character.</summary>
	public void type(string text)
	{
		stopTyping();
		if (string.IsNullOrEmpty(text) || !gameObject.activeInHierarchy)
		{
			setText(text);
			return;
		}
		pTyping = StartCoroutine(typeText(text));
	}

	/// <summary>Shows the whole text at once.</summary>
	public void setText(string text)
	{
		stopTyping();
		label.text = text ?? string.Empty;
	}

	protected void stopTyping()
	{
		if (pTyping != null)
		{
			StopCoroutine(pTyping);
			pTyping = null;
		}
	}

	protected IEnumerator typeText(string text)
	{
		for (int i = 1; i <= text.Length; ++i)
		{
			label.text = text.Substring(0, i);
			yield return new WaitForSeconds(pCharDelay);
		}
		pTyping = null;
	}
}
