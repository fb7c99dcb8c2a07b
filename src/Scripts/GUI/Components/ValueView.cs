/*
 * Shows a number or string in a Text field. When deltaValues is set, numbers go through TextUtil's
 * delta formatting with zeroIsPlus passed along; otherwise they use plain ToString. Icon and label
 * variants derive from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValueView : MonoBehaviour 
{
	#region inspector fields
	[SerializeField] private Text value;
	[SerializeField] private bool deltaValues;
	[SerializeField] private bool zeroIsPlus;
	#endregion

	#region public methods
	public void show(bool state)
	{
		gameObject.SetActive(state);
	}

	public void setValue(int v)
	{
		if (deltaValues)
		{
			value.text = TextUtil.intToDeltaString(v, zeroIsPlus);
		}
		else
		{
			value.text = v.ToString();
		}
	}

	public void setValue(float v)
	{
		if (deltaValues)
		{
			value.text = TextUtil.doubleToDeltaString(v, zeroIsPlus);
		}
		else
		{
			value.text = v.ToString();			
		}
	}

	public void setValue(string v)
	{
		// A null string throws instead of clearing the text; pass string.Empty to clear it.
		if (v == null)
		{
			throw new System.ArgumentNullException("v cannot be null");
		}

		value.text = v;
	}
	#endregion
}
