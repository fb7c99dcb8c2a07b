/*
 * A button that finds its child Text on first use, so SetText works even before Awake; a null text
 * is ignored.
 */
using UnityEngine.UI;

public class StandardTextButton : Button
{
	private Text text;
	private bool initialized;

	protected override void Awake()
	{
		base.Awake();
		if (!initialized)
			Init();
	}

	private void Init()
	{
		text = GetComponentInChildren<Text>();
		initialized = true;
	}

	public void SetText(string t)
	{
		if (!initialized)
			Init();
		if (text != null && t != null)
		{
			text.text = t;
		}
	}
}
