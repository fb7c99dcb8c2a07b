/*
 * Shows, one target at a time, the damage a card deals to a list of units or of unit stacks,
 * applying each loss through GM.units and counting hits. Both init overloads fill a queue, lay the
 * targets out in the stack container, reset shared state through commonInit, then start the first
 * target. Each displayNext call dequeues one target, highlights it, and then does one of two
 * things. It either applies the loss at once and schedules the next target after InterTargetDelay,
 * or it waits for a dice roll whose end (diceRollOver) applies the loss and refreshes the buttons.
 * When the queue runs dry the done button unlocks, and pressing it returns control through the
 * done callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class GUICardTargetWindow : MonoBehaviour
{
	[SerializeField] private DiceButton     diceButton;
	[SerializeField] private GlowButton 	launchButton;
	[SerializeField] private Text 			lossText;
	[SerializeField] private CanvasGroup 	lossTextCanvasGroup;
	[SerializeField] private Text 			targetNumberText;
	[SerializeField] private GUITextArrowButton doneButton;
	[SerializeField] private UnitStackContainerView stackContainer;
	[SerializeField] private CanvasGroup canvasGroup;

	private CommonDelegates.VoidDelegate onDoneCallback = null;
	private Queue<CardUnitDamage>	unitDamagesQueue = null;
	private Queue<CardStackDamage>	stackDamagesQueue = null;
	private CardUnitDamage			currentUnitDamage;
	private CardStackDamage			currentStackDamage;
	private int currentTargetNumber = 0;
	private int numTargets = 0;
	private int numHits = 0;
	private int damages = 0;
	private int diceValue = 0;
	/// <summary>
	/// Index of the highlighted container item; it is -1 before the first target, so the first
	/// displayNext call lands on 0.
	/// </summary>
	private int currentItemIndex = -1;
	/// <summary>
	/// After either init exactly one of these flags is set; they choose which queue the shared
	/// methods read.
	/// </summary>
	private bool isUnitDamages = false;
	private bool isStackDamages = false;
	private bool attackerIsAI = false;
	/// <summary>
	/// Seconds between targets when no player input is awaited, meaning targets without dice and
	/// the rolls of an AI attacker.
	/// </summary>
	private const float InterTargetDelay = 0.85f;

	/// <summary>
	/// A missing reference makes displayNext treat the list as finished rather than touch a null
	/// field.
	/// </summary>
	private bool configured
	{
		get {
			return diceButton != null 
				&& launchButton != null 
				&& doneButton != null 
				&& stackContainer != null
				&& lossText != null
				&& targetNumberText != null;
		}
	}

	/// <summary>
	/// Returns false and does nothing on an empty list or a missing callback. Entries with a null
	/// unit are dropped and the rest are drawn as one combined stack, so numTargets counts only the
	/// kept entries.
	/// </summary>
	public bool init(List<CardUnitDamage> unitDamages, bool attackerIsAI, CommonDelegates.VoidDelegate onDoneCallback, AbstractGameEvent evt)
	{
		if (ListUtil.isNullOrEmpty (unitDamages) || onDoneCallback == null)
			return false;

		isUnitDamages = true;
		isStackDamages = false;
		unitDamagesQueue = new Queue<CardUnitDamage>();
		stackDamagesQueue = null;
		this.attackerIsAI = attackerIsAI;

		UnitStack stack = new UnitStack();

		for (int i = 0; i < unitDamages.Count; i++)
		{
			Unit unit = unitDamages [i].unit;
			if (unit == null)
				continue;
			stack.addUnit (unit);			
			unitDamagesQueue.Enqueue (unitDamages[i]);
		}

		numTargets = unitDamagesQueue.Count;
		// Shows target 1 of numTargets with 0 hits before anything has been dequeued.
		targetNumberText.text = string.Format (L.str("CardsGUI_TargetNumber"), 1, numTargets, 0);


		stackContainer.reset ();
		stackContainer.AddStack (stack, false, null, null);

		commonInit (onDoneCallback, evt);

		// Set after commonInit, which blanks both current damages; the head is only peeked here
		// and is dequeued by the first displayNextUnitDamage call.
		currentUnitDamage = unitDamagesQueue.Peek ();
		updateButtons ();

		// A head without dice is shown at once; with dice, an AI attacker rolls immediately and a
		// human player is given a glowing launch button.
		if (!currentUnitDamage.withDiceRoll)
			displayNextUnitDamage ();
		else if (this.attackerIsAI)
			rollDice ();
		else
			launchButton.glow (true, 0.7f);

		return true;
	}

	/// <summary>
	/// Unlike the unit overload, each stack becomes its own container item, and stacks that are
	/// empty but not null are still queued and drawn.
	/// </summary>
	public bool init(List<CardStackDamage> stackDamages, bool attackerIsAI, CommonDelegates.VoidDelegate onDoneCallback, AbstractGameEvent evt)
	{
		if (ListUtil.isNullOrEmpty (stackDamages) || onDoneCallback == null)
			return false;

		isUnitDamages = false;
		isStackDamages = true;
		stackDamagesQueue = new Queue<CardStackDamage>();
		unitDamagesQueue = null;
		this.attackerIsAI = attackerIsAI;

		stackContainer.reset ();

		for (int i = 0; i < stackDamages.Count; i++)
		{
			UnitStackList stack = stackDamages [i].stack;
			if (stack == null)
				continue;
			
			stackDamagesQueue.Enqueue (stackDamages [i]);

			stackContainer.addStack (stack.ToUnitStack(), true);
		}

		numTargets = stackDamagesQueue.Count;
		targetNumberText.text = string.Format (L.str("CardsGUI_TargetNumber"), 1, numTargets, 0);

		commonInit (onDoneCallback, evt);

		currentStackDamage = stackDamagesQueue.Peek ();
		updateButtons ();

		if (!currentStackDamage.withDiceRoll)
			displayNextStackDamage ();
		else if (this.attackerIsAI)
			rollDice ();
		else
			launchButton.glow (true, 0.7f);
			
		return true;
	}

	protected void commonInit(CommonDelegates.VoidDelegate onDoneCallback, AbstractGameEvent evt)
	{
		if (lossTextCanvasGroup != null)
			lossTextCanvasGroup.alpha = 0f;

		// Blanking both damages stops updateLoss, which prefers HitUnit whenever
		// currentUnitDamage.unit is set, from reusing a unit left over from an earlier unit-mode
		// run.
		currentUnitDamage = new CardUnitDamage();
		currentStackDamage = new CardStackDamage();

		// Done button.
		string doneMessage;
		if (evt == null)
			doneMessage = L.str("CardsGUI_Done");
		else
			doneMessage = UserSelectionRequest.formatRequestMessage (L.str (evt.name), L.str ("CardsGUI_Done"));
		doneButton.setText (doneMessage);
		doneButton.removeAllListeners ();
		doneButton.addListener(onDone);
		// Done stays locked until every target has been shown.
		doneButton.setInteractable (false, true);

		// Dice button.
		diceButton.onLaunchTerminated = diceRollOver;
		// Every finished dice animation reports to diceRollOver, which applies the loss of the
		// target just rolled.
		diceButton.setEnabled (false);

		this.onDoneCallback = onDoneCallback;
		currentTargetNumber = 0;
		numHits = 0;
		damages = 0;
		diceValue = 0;
		currentItemIndex = -1;

		// Stack container.
		stackContainer.show (true);
		stackContainer.highlightItem (0, true);
	}

	/// <summary>
	/// Configures the dice and launch buttons for the queue head, which is the next target to show;
	/// an empty queue unlocks done instead. Launch stays non-interactive for an AI attacker, whose
	/// rolls are scheduled by displayNext.
	/// </summary>
	protected void updateButtons()
	{
		bool withDice = false;

		if (isUnitDamages)
		{
			if (unitDamagesQueue.Count == 0)
			{
				onAllDamagesDisplayed ();
				return;
			}
			withDice = unitDamagesQueue.Peek ().withDiceRoll;
		}
		else if (isStackDamages)
		{
			if (stackDamagesQueue.Count == 0)
			{
				onAllDamagesDisplayed ();
				return;
			}
			withDice = stackDamagesQueue.Peek ().withDiceRoll;
		}

		if (withDice) {
			launchButton.gameObject.SetActive (true);
			diceButton.gameObject.SetActive (true);
			launchButton.glow (true, 0.7f);
			if (attackerIsAI) launchButton.setInteractable (false);
			else launchButton.setInteractable (true);
		}
		else {
			launchButton.setInteractable (false);
			launchButton.gameObject.SetActive (false);
			diceButton.setEnabled (false);
			diceButton.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The next target is dequeued and shown first, so diceValue already holds its predetermined
	/// result when the dice animation is launched with it.
	/// </summary>
	public void rollDice()
	{
		if (isUnitDamages)
			displayNextUnitDamage ();
		else if (isStackDamages)
			displayNextStackDamage ();
		else
		{
			onDone ();
			return;
		}

		diceButton.gameObject.SetActive (true);
		launchButton.setInteractable (false);
		diceButton.launch (0.2f, true, true, diceValue);
	}

	protected void displayNextStackDamage()
	{
		// Counted even when the item is skipped below, which keeps currentItemIndex aligned with
		// the container slots that init added one per queued stack.
		currentItemIndex++;

		if (stackDamagesQueue == null || stackDamagesQueue.Count == 0 || !configured)
		{
			onAllDamagesDisplayed ();
			return;
		}

		CardStackDamage cardDamage = stackDamagesQueue.Dequeue ();
		// Empty stacks were drawn in init but carry no damage, so they are passed over
		// recursively.
		if (Util.isNullOrEmpty (cardDamage.stack))
		{
			displayNextStackDamage ();
			return;
		}

		currentStackDamage = cardDamage;
		++currentTargetNumber;

		damages = cardDamage.totalDamages;
		StartCoroutine (scrollCoroutine ());
		stackContainer.highlightItem(currentItemIndex - 1, false, true);
		stackContainer.highlightItem(currentItemIndex, true, true);

		if (cardDamage.withDiceRoll) {
			diceValue = cardDamage.diceValue;
			diceButton.setEnabled (true);
			diceButton.gameObject.SetActive (true);
			launchButton.gameObject.SetActive (true);
			launchButton.setInteractable (true);
			launchButton.glow (true, 0.7f);

			// For an AI attacker the next roll is scheduled only while targets remain; the end of
			// the last roll is handled by diceRollOver alone.
			if (attackerIsAI && stackDamagesQueue.Count > 0)
			{
				launchButton.setInteractable (false);
				Invoke ("rollDice", InterTargetDelay);
			}
		}
		else {
			// Without dice the loss lands immediately. For example, totalDamages 2 counts a hit
			// and shows -2, and the next target follows 0.85 s later.
			if (damages > 0)
				numHits++;
			updateLoss ();
			Invoke ("displayNextStackDamage", InterTargetDelay);
		}

		updateTargetNumberText ();
	}

	protected void displayNextUnitDamage()
	{
		// Same flow as displayNextStackDamage, but each target is one unit taking its own damages
		// value.
		currentItemIndex++;

		if (unitDamagesQueue == null || unitDamagesQueue.Count == 0 || !configured)
		{
			onAllDamagesDisplayed ();
			return;
		}

		CardUnitDamage cardDamage = unitDamagesQueue.Dequeue ();
		if (cardDamage.unit == null)
		{
			displayNextUnitDamage ();
			return;
		}

		currentUnitDamage = cardDamage;
		++currentTargetNumber;

		damages = cardDamage.damages;
		StartCoroutine (scrollCoroutine ());
		stackContainer.highlightItem(currentItemIndex - 1, false, true);
		stackContainer.highlightItem(currentItemIndex, true, true);

		if (cardDamage.withDiceRoll) {
			diceValue = cardDamage.diceValue;
			diceButton.setEnabled (true);
			diceButton.gameObject.SetActive (true);
			launchButton.gameObject.SetActive (true);
			launchButton.glow (true, 0.7f);

			if (attackerIsAI && unitDamagesQueue.Count > 0) {
				launchButton.setInteractable (false);
				Invoke ("rollDice", InterTargetDelay);
			}
		} else
		{
			if (damages > 0)
				numHits++;			
			updateLoss ();
			Invoke ("displayNextUnitDamage", InterTargetDelay);
		}

		updateTargetNumberText ();
	}

	/// <summary>
	/// Hits on dice targets are counted here rather than in displayNext, after the loss is applied;
	/// the buttons then move on to the next queue head.
	/// </summary>
	public void diceRollOver()
	{
		lossText.gameObject.SetActive (true);
		updateLoss ();
		if (damages > 0)
		{
			numHits++;			
			updateTargetNumberText ();
		}
		
		updateButtons ();
	}

	protected void onAllDamagesDisplayed()
	{
		doneButton.setInteractable (true, true);
		launchButton.setInteractable (false);
	}

	public void onDone()
	{
		// With the queues cleared, a still-pending invoked displayNext call stops at its
		// empty-queue check.
		stackDamagesQueue = null;
		unitDamagesQueue = null;
		currentItemIndex = -1;
		currentTargetNumber = -1;

		if (onDoneCallback != null)
			onDoneCallback ();
	}

	protected IEnumerator scrollCoroutine()
	{
		// Waits one frame before scrolling to the item that was highlighted in the same call.
		yield return null;
		stackContainer.scrollTo (currentItemIndex);
	}

	protected void updateTargetNumberText()
	{
		targetNumberText.text = string.Format (L.str("CardsGUI_TargetNumber"), currentTargetNumber, numTargets, numHits);
	}

	protected void updateLoss()
	{
		if (damages > 0)
		{
			// Shown as a negative number; for example, 3 damages reads -3.
			lossText.text = string.Format ("{0}", -damages);
			lossText.color = Color.red;

			// Unit mode hits the single unit, while stack mode spreads totalDamages over the whole
			// stack using lossDistrib.
			if (currentUnitDamage.unit != null)
				GM.units.HitUnit (currentUnitDamage.unit, UnitDamageCause.Card, currentUnitDamage.cardId, damages, false);
			else if (currentStackDamage.stack != null)
				GM.units.DistributeHits (currentStackDamage.stack.ToUnitStack(), UnitDamageCause.Card, currentStackDamage.cardId, currentStackDamage.totalDamages, currentStackDamage.lossDistrib);
		} else
		{
			lossText.color = Color.green;
			lossText.text = L.str ("CardsGUI_Missed");
		}

		stackContainer.updateStackViews ();
		displayLossText ();
	}

	protected void displayLossText()
	{
		if (lossText == null)
			return;

		if (lossTextCanvasGroup != null)
		{
			// Snaps to opaque in 0.01 s, holds for 0.75 s by fading from 1 to 1, then fades out
			// over 1 s.
			Sequence anim = DOTween.Sequence ();
			anim.Append (lossTextCanvasGroup.DOFade (1, 0.01f));
			anim.Append (lossTextCanvasGroup.DOFade (1, 0.75f));
			anim.Append (lossTextCanvasGroup.DOFade (0, 1f));
		}
	}

	public void show(bool state)
	{
		gameObject.SetActive (state);

		if (state)
			canvasGroup.DOFade (1, 0.25f);
		else
			canvasGroup.DOFade (0, 0.25f);

		// Input follows visibility, so a hidden window neither takes clicks nor blocks raycasts.
		canvasGroup.interactable = state;
		canvasGroup.blocksRaycasts = state;
	}
}
