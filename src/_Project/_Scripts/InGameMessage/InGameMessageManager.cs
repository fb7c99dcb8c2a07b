/*
 * Forwards message calls to one of two UI targets: a dynamic window shown at a position, or a
 * static canvas that also has a title and card messages. When the target is not assigned, the call
 * does nothing. Methods that take a UIMessageType pick the target by it and default to Dynamic.
 * setColor, append and showDynamic act only on the window; setTitle and the card message methods
 * act only on the canvas.
 */
using UnityEngine;

public class InGameMessageManager : MonoSingleton<InGameMessageManager>
{
	public InGameDynamicMessageWindow dynamicMessageWindow;
	public InGameStaticMessageCanvas staticMessageCanvas;


	/// <summary>
	/// Drops both references without hiding anything, so later calls do nothing until new targets
	/// are assigned.
	/// </summary>
	public void reset()
	{
		dynamicMessageWindow = null;
		staticMessageCanvas = null;
	}

	public void showDynamic(Vector3 position, CommonDelegates.VoidDelegate callback = null, object sender = null)
	{
		if (dynamicMessageWindow == null)
		{
			return;
		}

		dynamicMessageWindow.show(position, callback, sender);
	}

	/// <summary>
	/// Hiding the static canvas also cancels the game scene highlight; hiding the dynamic window
	/// does not.
	/// </summary>
	public void hide(UIMessageType type = UIMessageType.Dynamic)
	{
		if (type == UIMessageType.Dynamic)
		{
			if (dynamicMessageWindow != null)
			{
				dynamicMessageWindow.hide();
			}
		}
		else
		{
			if (staticMessageCanvas != null)
			{
				staticMessageCanvas.hide();
				GM.gameScene.cancelHighlight();
			}
		}
	}

	public void setColor(Color color)
	{
		if (dynamicMessageWindow != null)
		{
			dynamicMessageWindow.setColor(color);
		}
	}

	/// <summary>
	/// The localize flag is passed through unchanged to whichever target is chosen.
	/// </summary>
	public void setText(string text, bool localize = true, UIMessageType type = UIMessageType.Dynamic)
	{
		if (type == UIMessageType.Dynamic)
		{
			if (dynamicMessageWindow != null)
			{
				dynamicMessageWindow.setText(text, localize);
			}
		}
		else
		{
			if (staticMessageCanvas != null)
			{
				staticMessageCanvas.setText(text, localize);
			}
		}
	}

	public void setTitle(string text, bool localize = true)
	{
		if (staticMessageCanvas != null)
		{
			staticMessageCanvas.setTitle(text, localize);
		}
	}

	public void appendText(string text, bool localize = true, UIMessageType type = UIMessageType.Dynamic)
	{
		if (type == UIMessageType.Dynamic)
		{
			if (dynamicMessageWindow != null)
			{
				dynamicMessageWindow.appendText(text, localize);
			}
		}
		else
		{
			if (staticMessageCanvas != null)
			{
				staticMessageCanvas.appendText(text, localize);
			}
		}
	}

	public void showDynamic(string text, Vector3 position, bool localize = true, bool blocking = false,
		CommonDelegates.VoidDelegate callback = null, object sender = null)
	{
		if (dynamicMessageWindow == null)
		{
			return;
		}

		dynamicMessageWindow.show(text, position, localize, callback, sender);
	}

	public void append(string text, bool localize = true)
	{
		if (dynamicMessageWindow == null)
		{
			return;
		}

		dynamicMessageWindow.appendText(text, localize);
	}

	/// <summary>
	/// Unlike the other members, this reads sender without a null check, so the requested target
	/// must be assigned.
	/// </summary>
	public object getSender(UIMessageType type = UIMessageType.Dynamic)
	{
		return type == UIMessageType.Dynamic ? dynamicMessageWindow.sender : staticMessageCanvas.sender;
	}

	/// <summary>
	/// If the canvas is missing, the call is skipped and the callback is never invoked.
	/// </summary>
	public void displayCardMessage(DisplayMessageEffect effect, CommonDelegates.VoidDelegate callback)
	{
		staticMessageCanvas?.displayCardMessage(effect, callback);
	}

	public void displayCardMessages(System.Collections.Generic.List<DisplayMessageEffect> effects, CommonDelegates.VoidDelegate callback)
	{
		staticMessageCanvas?.displayCardMessages(effects, callback);
	}
}
