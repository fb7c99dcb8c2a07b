using System;

namespace CardsAnim
{
	/// <summary>
	/// Parameters of the effects applied on the cards of a hand.
	/// </summary>
	[Serializable]
	public class EffectParam
	{
		public bool animCardInHand = true;		//!< spread the other cards around a hovered card
		public int punchForce = 10;				//!< strength (and vibrato) of the punch when a card is refused
		public float timeBeforeHidding = 2f;	//!< seconds without interaction before the hand folds
		public float timeTransition = 0.25f;	//!< seconds a card takes to reach its destination
	}
}
