/*
 * A ValueView with an icon image. Each set overload assigns the sprite first and then formats the
 * value through the matching setValue, so a null string throws after the sprite has already
 * changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconValuePairView : ValueView
{
	#region inspector fields
	[SerializeField] private Image icon;
	#endregion

	#region public methods
	public void set(Sprite sprite, int v)
	{
		setSprite(sprite);
		setValue(v);
	}

	public void set(Sprite sprite, float v)
	{
		setSprite(sprite);
		setValue(v);
	}


	public void set(Sprite sprite, string v)
	{
		setSprite(sprite);
		setValue(v);
	}

	public void setSprite(Sprite sprite)
	{
		icon.sprite = sprite;
	}

	public void setSpriteColor(Color c)
	{
		icon.color = c;
	}
	#endregion
}
