/// <summary>
/// Draws the cards bought during the purchase phase: PhasePurchase.endExecute stores the bought
/// count in cardsToBuy, and this phase runs only while that purchase phase is active and the count
/// is at least one.
/// </summary>
public class PhasePurchaseCards : Phase
{
	public int cardsToBuy;

	public override bool isActiveForScenario(ScenarioController sController)
	{
		if (!base.isActiveForScenario(sController))
		{
			return false;
		}
		PhasePurchase pPurchase = sController.Phases.getPhase(GamePhaseType.Purchase) as PhasePurchase;
		// A missing or inactive purchase phase can never set cardsToBuy, so this phase is skipped.
		if (pPurchase == null || !pPurchase.isActiveForScenario(sController))
		{
			return false;
		}
		return true;
	}

	public override void resetImpl(bool loading = false)
	{
		showNextPhaseButton = true; //we need a NextPhase Button.
		type = GamePhaseType.PurchaseCards;
		name = SharedData.phaseNames[type];
		cardsToBuy = 0;
		showTitle = false;
	}

	public override bool canExecute(ScenarioController sController)
	{
		if (!base.canExecute(sController))
		{
			return false;
		}
		if (cardsToBuy < 1)
		{
			return false;
		}
		return true;
	}

	public override bool Init(ScenarioController sController)
	{
		if (!base.Init(sController))
		{
			return false;
		}

		// Checked again here because Init can run without canExecute.
		if (cardsToBuy < 1)
		{
			return false;
		}

		GM.gameScene.guiCards.drawCards(cardsToBuy);

		return true;
	}
}
