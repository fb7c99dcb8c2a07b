public class PhaseDrawCard: Phase
{
	private int numCardsToDraw;
	private bool cardsDrawn;

	public override void resetImpl(bool loading = false)
	{
		this.showNextPhaseButton = true;
		this.type = GamePhaseType.DrawCard;
		this.name = SharedData.phaseNames[this.type];
		this.numCardsToDraw = 0;
		this.cardsDrawn = false;
	}

	public override bool canExecute(ScenarioController sController)
	{
		if (!base.canExecute(sController))
			return false;

		// With no controller the last value is kept, which is 0 after a reset, so the phase does
		// not run.
		if (sController != null) numCardsToDraw = sController.Current.normalCardDrawnPerTurn;
		if (numCardsToDraw < 1) return false;

		return true;
	}

	public override bool applyMapModification(Map map)
	{
		if (!base.applyMapModification(map))
			return false;

		// Tutorial card display
		if (GM.currentScenario != null && GM.currentScenario.tutorial && GM.players.currentIsFirst() && GM.currentScenario.currentTurn == 1)
			GSM.hud.showInfoWindow(true);

		// The first call draws. Any later call before a reset starts the discard instead, so cards
		// are drawn only once per phase.
		if (!cardsDrawn)
		{
			// Draw the cards
			GSM.guiCards.drawCards(numCardsToDraw);
			cardsDrawn = true;
		}
		else
		{
			// Go on to the next phase (the auto discard)
			GSM.guiCards.onStartDiscard();
		}

		return true;
	}

	#region IJSON Implementation
	/// <summary>
	/// Returns a Dictionary with all the Phase state information.
	/// </summary>
	/// <returns>A Dictionary with all all the Phase state information.</returns>
	public override System.Collections.Generic.Dictionary<string, System.Object> toDictionary()
	{
		System.Collections.Generic.Dictionary<string, System.Object> objs = base.toDictionary();
		
		// Base state
		if (DictionaryUtil.isNullOrEmpty(objs))
			objs = new System.Collections.Generic.Dictionary<string, System.Object>();

		// Saved so that a reload mid-phase goes to the discard instead of drawing again.
		objs.Add("cardsDrawn", cardsDrawn);

		return objs;
	}

	/// <summary>
	/// Given a dictionary, this parses the segment and updates the Phase accordingly.
	/// </summary>
	/// <param name="parser">The JSON segment pertaining to the Card.</param>
	/// <returns>True if successful, false if not.</returns>
	public override bool fromDictionary(System.Collections.Generic.Dictionary<string, System.Object> parser, bool fromSave)
	{
		// An empty dictionary fails before the base class parses anything.
		if ( DictionaryUtil.isNullOrEmpty(parser) )
			return false;

		cardsDrawn = ParserUtil.GetBoolean(parser, "cardsDrawn", cardsDrawn);
		return base.fromDictionary(parser, fromSave);
	}
	#endregion
}
