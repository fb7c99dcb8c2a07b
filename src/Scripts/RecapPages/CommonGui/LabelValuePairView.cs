/*
 * A ValueView with a text label. setLabel writes the label text and then, if a GUITextConfigurator
 * is assigned, calls its update; each set overload sets the label before the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelValuePairView : ValueView
{
	#region inspector fields
	[SerializeField] private Text label;
	[SerializeField] private GUITextConfigurator labelConfigurator;
	#endregion

	#region public methods
	public void set(string l, int v)
	{
		setLabel(l);
		setValue(v);
	}

	public void set(string l, float v)
	{
		setLabel(l);
		setValue(v);
	}

	public void setLabel(string l)
	{
		label.text = l;
		if (labelConfigurator != null) labelConfigurator.update();
	}
	#endregion
}
