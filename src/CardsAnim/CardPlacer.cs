using System;
using UnityEngine;

namespace CardsAnim
{
	/// <summary>
	/// Where the cards of a hand go: the anchors of the hand's zones and the fan layout of each zone.
	/// </summary>
	[Serializable]
	public class CardPlacer
	{
		#region Types
		/// <summary>Zones of the hand on screen.</summary>
		[Serializable]
		public class Anchors
		{
			public RectTransform handAnchor;					//!< centre of the fan of cards in hand
			public RectTransform hiddenAnchor;					//!< where the cards wait when the hand is folded
			public RectTransform playAnchor;					//!< zone a card is dropped on to be played
			public RectTransform selectAnchor;					//!< where a selected card is shown
			public RectTransform drawAnchor;					//!< where drawn cards come from
			public RectTransform discardAnchor;					//!< fan of the cards to choose from for discard
			public RectTransform discardSelectionAnchor;		//!< fan of the cards chosen for discard
			public RectTransform chooseDrawAnchor;				//!< fan of the drawn cards to choose from
			public RectTransform chooseDrawSelectionAnchor;		//!< fan of the drawn cards chosen
		}

		/// <summary>Fan layout of a zone.</summary>
		[Serializable]
		public class FanParam
		{
			public float spacing = 80f;				//!< distance between two neighbour cards
			public float scaleAngle = 4f;			//!< rotation between two neighbour cards, in degrees (its sign sets the fan's side)
			public float curve = 6f;				//!< how far a card drops per rank away from the centre, squared
			public float highlightSpacing = 0.5f;	//!< ranks the neighbours move away from a highlighted card
			public float highlightRise = 60f;		//!< how far a highlighted card rises
			public float highlightScale = 1.25f;	//!< scale of a highlighted card
		}
		#endregion

		public Anchors anchors = new Anchors();
		public FanParam handParam = new FanParam();
		public FanParam discardParam = new FanParam();
		public FanParam drawParam = new FanParam();

		[SerializeField] protected float pSnapDistance = 100f;

		/// <summary>Distance under which a dragged card snaps to a zone.</summary>
		public float SnapDistance
		{
			get { return pSnapDistance; }
		}

		#region Positions
		/// <summary>Position, scale and rotation of a card at the given rank among count cards of its zone.</summary>
		public void getCardPosition(CardView card, float rank, int count, bool highlighted, out Vector3 pos, out Vector3 scale, out Quaternion rot)
		{
			FanParam param = handParam;
			RectTransform anchor = anchors.handAnchor;
			// A null card, or a state not listed below, is placed in the hand's fan.
			CardState state = card != null ? card.CurrentState : null;
			if (state is CSWaitForDiscardChoose)
			{
				param = discardParam;
				anchor = anchors.discardAnchor;
			}
			else if (state is CSChosenForDiscard)
			{
				param = discardParam;
				anchor = anchors.discardSelectionAnchor;
			}
			else if (state is CSWaitForDrawChoose)
			{
				param = drawParam;
				anchor = anchors.chooseDrawAnchor;
			}
			else if (state is CSChosenForDraw)
			{
				param = drawParam;
				anchor = anchors.chooseDrawSelectionAnchor;
			}
			// A zone without its own anchor is laid out on the hand anchor, but still uses the
			// zone's FanParam.
			if (anchor == null)
			{
				anchor = anchors.handAnchor;
			}

			// Offset from the middle of the fan: with 5 cards, ranks 0..4 give -2..2, and with 4
			// cards they give -1.5..1.5. Fractional ranks are accepted, which is how neighbours
			// are pushed away from a highlighted card.
			float offset = rank - (count - 1) * 0.5f;
			Quaternion baseRot = anchor.rotation;
			Vector3 right = baseRot * Vector3.right;
			Vector3 up = baseRot * Vector3.up;
			// The drop grows with the square of the offset. At offset 2, with spacing 80 and curve
			// 6, the card sits 160 to the right of the anchor and 24 below it.
			pos = anchor.position + right * (offset * param.spacing) - up * (offset * offset * param.curve);
			scale = anchor.localScale;
			// Offset -2 with scaleAngle 4 turns the card +8 degrees about z, so the fan opens
			// outward on both sides of the middle.
			rot = baseRot * Quaternion.Euler(0f, 0f, -offset * param.scaleAngle);
			if (highlighted)
			{
				pos += up * param.highlightRise;
				scale *= param.highlightScale;
				// A highlighted card stands upright, at the anchor's own rotation, whatever its
				// place in the fan.
				rot = baseRot;
			}
		}

		/// <summary>Where a selected card is shown.</summary>
		public void getCardSelectedPosition(out Vector3 pos, out Vector3 scale, out Quaternion rot)
		{
			getAnchorPosition(anchors.selectAnchor, out pos, out scale, out rot);
		}

		/// <summary>Where a card is shown when it is about to be played.</summary>
		public void getPlayZonePosition(out Vector3 pos, out Vector3 scale, out Quaternion rot)
		{
			getAnchorPosition(anchors.playAnchor, out pos, out scale, out rot);
		}

		public float getDistanceFromPlayZone(Vector3 position)
		{
			return distanceFrom(anchors.playAnchor, position);
		}

		public float getDistanceFromSelectZone(Vector3 position)
		{
			return distanceFrom(anchors.selectAnchor, position);
		}

		/// <summary>Turns the fans to the other side (e.g. for a hand seen from the opponent's side) or back.</summary>
		public void invertAngles(bool inverted)
		{
			float sign = inverted ? -1f : 1f;
			// Math.Abs makes this idempotent: calling it twice with the same flag leaves the sign
			// unchanged.
			handParam.scaleAngle = sign * Math.Abs(handParam.scaleAngle);
			discardParam.scaleAngle = sign * Math.Abs(discardParam.scaleAngle);
			drawParam.scaleAngle = sign * Math.Abs(drawParam.scaleAngle);
		}
		#endregion

		#region Helpers
		protected void getAnchorPosition(RectTransform anchor, out Vector3 pos, out Vector3 scale, out Quaternion rot)
		{
			// Falls back to the hand anchor, so the hand anchor must always be set.
			if (anchor == null)
			{
				anchor = anchors.handAnchor;
			}
			pos = anchor.position;
			scale = anchor.localScale;
			rot = anchor.rotation;
		}

		protected float distanceFrom(RectTransform anchor, Vector3 position)
		{
			if (anchor == null)
			{
				// A zone with no anchor counts as infinitely far, so it is never within any finite
				// distance.
				return float.MaxValue;
			}
			return Vector3.Distance(anchor.position, position);
		}
		#endregion
	}
}
