using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text drawn with an outline: the outline effect sits on the same object.
/// </summary>
public class OutlinedText : Text
{
	protected Outline pOutline;

	public Outline outline
	{
		get
		{
			if (pOutline == null)
			{
				pOutline = GetComponent<Outline>();
				if (pOutline == null)
				{
					pOutline = gameObject.AddComponent<Outline>();
				}
			}
			return pOutline;
		}
	}
}
