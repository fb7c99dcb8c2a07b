/*
 * Presents a dice roll for a card or scenario event, using data that GM.gameScene.diceWindowData
 * supplies when the scene starts. A card shows its face; a scenario event shows the scenario's
 * event icon and the event name. The roll result is fixed in advance, and a computer player's dice
 * launch automatically. When the animation ends, onDiceDone reveals the message, unlocks the done
 * button and fires the result callback. Done runs the close callback and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CardsAnim;

public class GUIDiceWindow : GUIScene 
{
	[SerializeField] protected GUIBattleDiceButton diceButton;
	[SerializeField] protected Text title;
	[SerializeField] protected Text scenarioEventName;
	[SerializeField] protected Text message;
	[SerializeField] protected NextPhaseButton doneButton;
	[SerializeField] protected CanvasGroup canvasGroup;
	[SerializeField] protected CardsAnim.CardView card;
	[SerializeField] protected RawImage scenarioEventImage;

	protected int diceResult = 0;
	protected CommonDelegates.VoidDelegate onDiceResultCallback = null;
	protected CommonDelegates.VoidDelegate onCloseCallback = null;
	protected string messageStr = null;

	private bool configured { get {
			return diceButton != null 
			&& title != null
			&& doneButton != null
			&& message != null
			&& card != null
			&& canvasGroup != null;
		} }

	public override void AwakeGui ()
	{
		isPhaseScene = false;
		card.DisableBack ();
		base.AwakeGui ();
	}

	protected override void start ()
	{
		base.start ();

		AbstractGameEvent evt = GM.gameScene.diceWindowData.evt;
		// Returns before any text, result or callback is wired, including the done button's
		// handler.
		if (evt == null || GM.gameScene.diceWindowData.title == null || !configured)
			return;

		if (evt is Card)
		{
			card.gameObject.SetActive (true);
			GUICardFront face = card.GetComponentInChildren<GUICardFront> (true);
			if (face != null)
				face.setCard (GM.gameScene.diceWindowData.evt as Card);
			card.SetNotifier (CardNotifierState.DEFAULT);
			scenarioEventImage.gameObject.SetActive (false);
			scenarioEventName.gameObject.SetActive (false);
		}
		else if (evt is ScenarioEvent)
		{
			Texture2D texture = AM.LoadTexture (GM.currentScenario.pathToScenarioGraphx (GM.currentScenario.iconEvents));
			if (texture == null)
				scenarioEventImage.gameObject.SetActive (false);
			else {
				scenarioEventImage.texture = texture;
				scenarioEventImage.gameObject.SetActive (true);
			}
			card.gameObject.SetActive (false);
			scenarioEventName.text = L.str (evt.name);
			scenarioEventName.gameObject.SetActive (true);
		}

		title.text = GM.gameScene.diceWindowData.title;
		// The message stays blank until onDiceDone reveals the stored text after the roll.
		message.text = "";
		messageStr = GM.gameScene.diceWindowData.message;
		// The result comes from the window data, so the animation lands on a value decided before
		// the window opened.
		diceResult = GM.gameScene.diceWindowData.diceValue;
		onCloseCallback = GM.gameScene.diceWindowData.onWindowClosed;
		onDiceResultCallback = GM.gameScene.diceWindowData.onResultDisplayed;

		doneButton.onClick = onClose;
		doneButton.enable (false);
		diceButton.onLaunchTerminated = onDiceDone;

		if (GM.currentPlayer.isComputer)
		{
			launchDice ();
			// The button is disabled after the automatic launch so the player cannot roll again.
			diceButton.setEnabled (false, false);
		}
		else {
			diceButton.setEnabled (true, false);
			diceButton.glow (true);
		}
	}

	public void launchDice()
	{
		diceButton.launchDice (0.5f, true, true, diceResult);
	}

	protected void onDiceDone()
	{
		message.text = messageStr;
		doneButton.enable (true);
		doneButton.glow (true);

		if (onDiceResultCallback != null)
			onDiceResultCallback ();
	}

	protected void onClose()
	{
		// The close callback runs before close(), while the window is still open.
		if (onCloseCallback != null)
			onCloseCallback();

		close ();
	}
}
