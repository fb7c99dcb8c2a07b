/*
 * Context window listing the steps of a battle morale calculation. Init accepts a List<string>,
 * stores it, and UpdateGUI writes each string on its own line into the calculus text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text;

public class BattleMoraleContextInfo : ContextInfoWindow
{
	#region inspector properties fields

	[SerializeField] protected Text title;
	[SerializeField] protected Text calculus;

	#endregion

	#region protected members
	protected List<string> calculusStrings;
	#endregion

	#region Unity callbacks
	void Awake()
	{
		title.color = SharedData.moraleColor;
	}
	#endregion

	#region public methods
	public override void Init (object o)
	{
		// Anything other than a non-empty List<string>, null included, is ignored and leaves the
		// text as the prefab set it.
		if (!(o is List<string>))
		{
			return;
		}

		var list = o as List<string>;

		if (list.Count == 0)
		{
			return;
		}

		calculusStrings = list;
		UpdateGUI();
	}
	#endregion

	#region private protected methods
	protected void UpdateGUI()
	{
		if (ListUtil.isNullOrEmpty(calculusStrings))
		{
			calculus.text = string.Empty;
			return;
		}

		var stringb = new StringBuilder();

		for (int i = 0; i < calculusStrings.Count; i++)
		{
			// AppendLine also leaves a trailing newline after the last entry.
			stringb.AppendLine(calculusStrings[i]);
		}

		calculus.text = stringb.ToString();
	}
	#endregion
}
