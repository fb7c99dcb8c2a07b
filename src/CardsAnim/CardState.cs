/*
 * Runs a per-card input state machine. CardState wraps each lifecycle and pointer event in a
 * public method that calls a protected virtual hook, and each subclass overrides only the hooks it
 * needs, forwarding them to callbacks on the card's Owner. Callers drive the current state through
 * onEnterState, update, the pointer methods, onDrop and onExitState. State is shared through
 * target: its Dragged flag, its notifier state, the owner's hoveredCardReorder, ranks and phantom
 * card. The two drag states set Dragged and call onCardStartDrag when a drag begins, and they
 * clear it with onCardStopDrag on release or exit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardsAnim
{
	public class CardState
	{
		/// <summary>
		/// The card this state acts on; every subclass reaches the hand, placer and phantom card
		/// through target.Owner.
		/// </summary>
		public CardView target;

		/// <summary>
		/// In seconds, compared against Time.time differences. If a press starts at 10.0 and is
		/// released at 10.3, the 0.3 gap is not above 0.5, so it is treated as a click rather than
		/// a drop.
		/// </summary>
		protected const float MAX_CLICK_DURATION = 0.5f;

		public CardState(CardView c)
		{
			target = c;
		}

		/// <summary>
		/// The body is empty, so messages are discarded, but string concatenation at call sites is
		/// still evaluated.
		/// </summary>
		protected void CSDebugLog(string msg)
		{
		}

		/// <summary>
		/// Every public event method follows the same pattern: an optional log line, then the
		/// matching virtual hook.
		/// </summary>
		public void onEnterState()
		{
			CSDebugLog("CardState.onEnterState");
			onEnterStateImpl();
		}

		protected virtual void onEnterStateImpl()
		{
		}

		public void onExitState()
		{
			CSDebugLog("CardState.onExitState");
			onExitStateImpl();
		}

		protected virtual void onExitStateImpl()
		{
		}

		public void update(PointerEventData eventData)
		{
			updateImpl(eventData);
		}

		protected virtual void updateImpl(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Before the state-specific hook runs, a reorderable hand records the hovered card
		/// whatever state it is in; the drag states read hoveredCardReorder to pick the card to
		/// swap ranks with.
		/// </summary>
		public void onPointerEnter(PointerEventData eventData)
		{
			CSDebugLog("CardState.onPointerEnter");

			// track 'reorderable' cards
			if (target.Owner.reorderable)
			{
				target.Owner.hoveredCardReorder = target;
			}

			onPointerEnterImpl(eventData);
		}

		protected virtual void onPointerEnterImpl(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Clears the hovered card so an active drag stops reordering against it once the pointer
		/// leaves.
		/// </summary>
		public void onPointerExit(PointerEventData eventData)
		{
			CSDebugLog("CardState.onPointerExit");

			// track 'reorderable' cards
			if (target.Owner.reorderable)
			{
				target.Owner.hoveredCardReorder = null;
			}

			onPointerExitImpl(eventData);
		}

		protected virtual void onPointerExitImpl(PointerEventData eventData)
		{
		}

		public void onPointerDown(PointerEventData eventData)
		{
			CSDebugLog("CardState.onPointerDown");
			onPointerDownImpl(eventData);
		}

		protected virtual void onPointerDownImpl(PointerEventData eventData)
		{
		}

		public void onPointerUp(PointerEventData eventData)
		{
			CSDebugLog("CardState.onPointerUp");
			onPointerUpImpl(eventData);
		}

		protected virtual void onPointerUpImpl(PointerEventData eventData)
		{
		}

		public void onMouseDrag(PointerEventData eventData)
		{
			CSDebugLog("CardState.onMouseDrag");
			onMouseDragImpl(eventData);
		}

		protected virtual void onMouseDragImpl(PointerEventData eventData)
		{
		}

		public void onPointerClick(PointerEventData eventData)
		{
			CSDebugLog("CardState.onPointerClick");
			onPointerClickImpl(eventData);
		}

		protected virtual void onPointerClickImpl(PointerEventData eventData)
		{
		}

		public void onDrop()
		{
			CSDebugLog("CardState.onDrop");
			onDropImpl();
		}

		protected virtual void onDropImpl()
		{
		}
		
		/// <summary>
		/// Casts a ray from the main camera through the mouse onto the z = 0 plane and returns the
		/// hit point. If the ray is parallel to the plane, Raycast reports a distance of 0 and the
		/// ray origin is returned.
		/// </summary>
		protected Vector3 getInputWorldPos()
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Plane plane = new Plane(Vector3.back, Vector3.zero);
			float distance;
			plane.Raycast(ray, out distance);
			return ray.GetPoint(distance);
		}

		/// <summary>
		/// Returns pixels; the drag states add this value directly to target.transform.position.
		/// </summary>
		protected Vector3 getInputScreenPos()
		{
			return Input.mousePosition;
		}
		
		/// <summary>
		/// True only in Android and iPhone players; the editor and desktop builds take the mouse
		/// branches.
		/// </summary>
		protected bool isMobile { get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; } }
	}

	/// <summary>
	/// Grays the card while inactive and restores its colour on exit. CSSelected only reorders
	/// against hovered cards in this state.
	/// </summary>
	public class CSInactive : CardState
	{
		public CSInactive(CardView c) : base(c)
		{
		}

		protected override void onEnterStateImpl()
		{
			target.ChangeColor(Color.gray);
		}

		protected override void onExitStateImpl()
		{
			target.RestoreColor();
		}
	}

	/// <summary>
	/// Resting state for cards in the hand: hovering highlights them, and a press or tap selects
	/// them, shows a hidden hand, or drags the card up to select it.
	/// </summary>
	public class CSNormalHoverable : CardState
	{
		/// <summary>
		/// Zero means no press has been recorded; it is set only by a mobile pointer down and reset
		/// on every release.
		/// </summary>
		private float timePointerDown;

		public CSNormalHoverable(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			// A hidden hand does not highlight cards; with hoverToUnhide set, hovering reveals the
			// hand instead.
			if (!target.Owner.IsHidden)
			{
				if (isMobile)
				{
					// via scrolling, touch could bubble up to this event - update the objects for the state machine
					eventData.pointerPress = target.gameObject;
					eventData.pointerDrag = target.gameObject;
					eventData.selectedObject = target.gameObject;            
				}
				target.Owner.onCardMouseEnter(target);
			}
			else if (target.Owner.hoverToUnhide)
			{
				target.Owner.onShowHand(target);
			}
		}

		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			if (!target.Owner.IsHidden)
			{
				// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. The value
				// named bottom therefore takes the y of the two top corners, so the test below
				// holds when the pointer leaves at or above the card's top edge, within its left
				// and right x bounds.
				Vector3[] cardCorners = new Vector3[4];
				target.Rect.GetWorldCorners(cardCorners);
				float left = Mathf.Min(cardCorners[0].x, cardCorners[1].x);
				float right = Mathf.Min(cardCorners[2].x, cardCorners[3].x);
				float bottom = Mathf.Min(cardCorners[1].y, cardCorners[2].y);

				// With mobileDragUpToSelect on, sliding a finger up out of the card selects it;
				// leaving any other way, or on desktop, just ends the hover.
				if (isMobile && target.Owner.mobileDragUpToSelect)
				{
					if (eventData.position.x >= left && eventData.position.x <= right && eventData.position.y >= bottom)
					{
						target.Owner.onSelectCardDraggingUp(target);
					}
					else
					{
						target.Owner.onCardMouseExit(target);
					}
				}
				else
				{
					target.Owner.onCardMouseExit(target);
				}
			}
		}

		/// <summary>
		/// On mobile a press only hovers and starts the timer, and selection is decided on release.
		/// On desktop a press reveals a hidden hand or selects the card at once.
		/// </summary>
		protected override void onPointerDownImpl(PointerEventData eventData)
		{
			if (isMobile)
			{
				target.Owner.onCardMouseEnter(target);
				timePointerDown = Time.time;
			}
			else if (target.Owner.IsHidden)
			{
				target.Owner.onShowHand(target);
			}
			else
			{
				target.Owner.onSelectCard(target);
			}
		}

		/// <summary>
		/// On mobile, if the press started at 4.0 and ends at 4.7, the 0.7 gap exceeds 0.5 and the
		/// hover ends. At 4.3 the card is selected instead. With no recorded press (timer 0), the
		/// release is treated as long. A desktop release on a visible hand only resets the timer.
		/// </summary>
		protected override void onPointerUpImpl(PointerEventData eventData)
		{
			if (target.Owner.IsHidden)
			{
				target.Owner.onShowHand(target);
			}
			else if (isMobile)
			{
                if (timePointerDown == 0 || Time.time - timePointerDown > MAX_CLICK_DURATION)
                {
                    target.Owner.onCardMouseExit(target);
                }
                else
                {
                    target.Owner.onSelectCard(target);
                }
            }

			timePointerDown = 0;
		}
	}

	/// <summary>
	/// The card has been picked from the hand. It either sits in the selected slot or follows the
	/// pointer, snapping to the play zone when playable, reordering among inactive cards, and being
	/// played, returned or deselected on release.
	/// </summary>
	public class CSSelected : CardState
	{
		float timePointerDown;

		/// <summary>
		/// The default of 75 is replaced on entry by the placer's value; it is the threshold for
		/// both play-zone and select-zone distances.
		/// </summary>
		float snapDistance = 75;
		/// <summary>
		/// Captured on entry and reapplied while following the pointer, which undoes any scale from
		/// a play-zone snap.
		/// </summary>
		Vector3 baseScale = Vector3.one;
		Vector3 dragOffset = Vector3.zero;

		public CSSelected(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}

		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onEnterStateImpl()
		{
			snapDistance = target.Owner.Placer.SnapDistance;
			baseScale = target.transform.localScale;
			// A mobile card that is not already being dragged animates to the selected slot and is
			// brought to the top. Any other entry starts a drag immediately.
			if (isMobile && !target.Dragged)
			{
				Vector3 pos;
				Vector3 scale;
				Quaternion rot;
				target.Owner.Placer.getCardSelectedPosition(out pos, out scale, out rot);
				target.SetDestination(pos, scale, rot);
				target.Owner.replaceSiblingIndexWithOnTop(target);
			}
			else
			{
				// The desktop offset keeps the card from jumping to the cursor. On mobile the
				// offset is zero, so the card sits directly under the finger.
				if (isMobile)
					dragOffset = Vector3.zero;
				else
					dragOffset = (target.transform.position - getInputScreenPos());

				timePointerDown = Time.time;
				target.SetDragged(true);
				target.Owner.onCardStartDrag(target);
			}
		}

		/// <summary>
		/// Runs even if no drag was started, so the owner may get onCardStopDrag without a matching
		/// start.
		/// </summary>
		protected override void onExitStateImpl()
		{
			target.SetDragged(false);
			target.Owner.onCardStopDrag(target);
		}

		protected override void updateImpl(PointerEventData eventData)
		{
			// While the pointer is within snapDistance of the play zone and the card is
			// HIGHLIGHTED or PLAYABLE_FORCED, the card and phantom animate to the play slot and
			// reordering is skipped.
			if (target.Dragged)
			{
				Vector3 pos;
				Vector3 scale;
				Quaternion rot;
				Vector3 mousePos = getInputScreenPos();
				if (target.Placer.getDistanceFromPlayZone(mousePos) < snapDistance)
				{
                    if (target.NotifierState == CardNotifierState.HIGHLIGHTED || target.NotifierState == CardNotifierState.PLAYABLE_FORCED)
                    {
                        target.Owner.Placer.getPlayZonePosition(out pos, out scale, out rot);
                        target.SetDestination(pos, scale, rot);
                        target.Owner.movePhantomCard(pos, scale, rot);
                        return;
                    }
                }

                // Cancels any running destination motion so the card stays pinned to the pointer.
                target.StopMotion();
				target.transform.position = mousePos + dragOffset;
				target.transform.localScale = baseScale;
                target.Owner.movePhantomCard(mousePos + dragOffset, baseScale);

				int rank = target.Owner.getRank(target);
				if (target.Owner.reorderable)
				{
					if (target.Owner.hoveredCardReorder != null)
					{
						CardView card = target.Owner.hoveredCardReorder;
						// The hovered card must be a different card in the same hand and in
						// CSInactive. With rank 5, a hovered rank 2 gives setRank 3 and a hovered
						// rank 7 gives setRank 7. A hovered rank 4 or 5 leaves the rank unchanged,
						// yet onCardOrderChanged is still called.
						if (card != target && card.Owner == target.Owner && card.CurrentState.GetType() == typeof(CSInactive))
						{
							int otherRank = target.Owner.getRank(card);
							if (otherRank < rank - 1)
								target.Owner.setRank(target, otherRank + 1);
							else if (otherRank > rank)
								target.Owner.setRank(target, otherRank);

							target.Owner.onCardOrderChanged(target);
						}
					}
				}
            }
		}

		/// <summary>
		/// Pressing an already selected card restarts the drag and the click timer, and recomputes
		/// the offset from the screen position, on mobile too.
		/// </summary>
		protected override void onPointerDownImpl(PointerEventData eventData)
		{
			timePointerDown = Time.time;
			target.SetDragged(true);
			target.Owner.onCardStartDrag(target);

			dragOffset = (target.transform.position - getInputScreenPos());
		}

		protected override void onPointerUpImpl(PointerEventData eventData)
		{
			CSDebugLog("CSSelected::onPointerUpImpl " + (Time.time - timePointerDown).ToString());

			// Uses the card's own position, not the pointer's. A playable card released near the
			// play zone is played at once.
			if (target.Owner.Placer.getDistanceFromPlayZone(target.transform.position) < snapDistance)
			{
                if (target.NotifierState == CardNotifierState.HIGHLIGHTED || target.NotifierState == CardNotifierState.PLAYABLE_FORCED)
                {
                    target.SetDragged(false);
                    target.Owner.onCardStopDrag(target);
                    target.Owner.OnCardPlay(target);
                    return;
                }
			}

			// A press held from 2.0 to 2.8 exceeds 0.5 and is handled as a drop; a shorter press
			// is handled as a click.
			if ((Time.time - timePointerDown) > MAX_CLICK_DURATION)
				onDropImpl();
			else
				onPointerClickImpl(eventData);
		}

		/// <summary>
		/// A click near the select zone deselects the card; anywhere else it returns to the
		/// selected slot on top. In both cases transparency is cleared and the phantom hidden.
		/// </summary>
		protected override void onPointerClickImpl(PointerEventData eventData)
		{
			CSDebugLog("CSSelected::onPointerClickImpl distance=" + target.Owner.Placer.getDistanceFromSelectZone(target.transform.position).ToString());
            target.SetDragged(false);
            target.Owner.onCardStopDrag(target);

			if (target.Owner.Placer.getDistanceFromSelectZone(target.transform.position) < snapDistance)
			{
				target.Owner.onDeselectCard(target);
			}
			else
			{
				Vector3 pos;
				Vector3 scale;
				Quaternion rot;
				target.Owner.Placer.getCardSelectedPosition(out pos, out scale, out rot);
				target.SetDestination(pos, scale, rot);
				target.Owner.replaceSiblingIndexWithOnTop(target);
			}
			target.SetTransparent(false);
            target.Owner.hidePhantomCard();
        }

		/// <summary>
		/// Plays a playable card lying within snapDistance of the play zone; any other drop
		/// deselects it.
		/// </summary>
		protected override void onDropImpl()
		{
			CSDebugLog("CSSelected::onDropImpl distance=" + target.Owner.Placer.getDistanceFromSelectZone(target.transform.position).ToString());
			target.SetDragged(false);
			target.Owner.onCardStopDrag(target);

			if (target.Owner.Placer.getDistanceFromPlayZone(target.transform.position) < snapDistance)
			{
                if (target.NotifierState == CardNotifierState.HIGHLIGHTED || target.NotifierState == CardNotifierState.PLAYABLE_FORCED)
                {
                    target.Owner.OnCardPlay(target);
                    return;
                }
			}
            target.Owner.onDeselectCard(target);
		}
	}

	/// <summary>
	/// While waiting to be collected, hover is forwarded and a click collects the card.
	/// </summary>
	public class CSWaitForCollect : CardState
	{
		public CSWaitForCollect(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}
		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onPointerClickImpl(PointerEventData eventData)
		{
			target.Owner.onCollectCard(target);
		}
	}
    /// <summary>
    /// A click marks the card for discard; the second argument is passed as null.
    /// </summary>
    public class CSWaitForDiscardChoose : CardState
    {
        public CSWaitForDiscardChoose(CardView c) : base(c)
        {
        }

        protected override void onPointerEnterImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseEnter(target);
        }
        protected override void onPointerExitImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseExit(target);
        }

        protected override void onPointerClickImpl(PointerEventData eventData)
        {
			target.Owner.onCardChoosenForDiscard(target, null);
        }
    }
    /// <summary>
    /// Drags an examined card under the pointer and reorders it among other CSExamined cards.
    /// Unlike CSSelected, it has no play-zone snap and no same-owner check.
    /// </summary>
    public class CSDragged : CardState
    {
		/// <summary>
		/// Holds the Time.time at state entry, not at a pointer down; the release test measures
		/// from entry.
		/// </summary>
		float timeSinceDown;

		Vector3 baseScale = Vector3.one;
		Vector3 dragOffset = Vector3.zero;

		public CSDragged(CardView c) : base(c)
		{
		}

		protected override void onEnterStateImpl()
		{
			dragOffset = (target.transform.position - getInputScreenPos());
			timeSinceDown = Time.time;
			target.SetDragged(true);
			baseScale = target.transform.localScale;
			target.Owner.onCardStartDrag(target);
			// Brought to the top so the dragged card draws above the other examined cards.
			target.Owner.replaceSiblingIndexWithOnTop(target);
        }

        protected override void onExitStateImpl()
        {
            target.SetDragged(false);
            target.Owner.onCardStopDrag(target);
        }

        protected override void updateImpl(PointerEventData eventData)
		{
			if (target.Dragged)
			{
                Vector3 mousePos = getInputScreenPos();
				target.StopMotion();
				target.transform.position = mousePos + dragOffset;
				target.transform.localScale = baseScale;

				int rank = target.Owner.getRank(target);
				if (target.Owner.reorderable)
				{
					if (target.Owner.hoveredCardReorder != null)
					{
						CardView card = target.Owner.hoveredCardReorder;
						if (card != target && card.CurrentState.GetType() == typeof(CSExamined))
						{
							int otherRank = target.Owner.getRank(card);
							// Same rank rule as CSSelected: with rank 3, a hovered rank 0 gives
							// setRank 1, and a hovered rank 2 or 3 changes nothing.
							if (otherRank < rank - 1)
								target.Owner.setRank(target, otherRank + 1);
							else if (otherRank > rank)
								target.Owner.setRank(target, otherRank);

							target.Owner.onCardOrderChanged<CSExamined>(target);
						}
					}
				}
			}
        }

		/// <summary>
		/// Only a release more than 0.5 seconds after entry drops the card through
		/// onDropExaminedCard; a quicker release only ends the drag.
		/// </summary>
		protected override void onPointerUpImpl(PointerEventData eventData)
		{
			if ((Time.time - timeSinceDown) > MAX_CLICK_DURATION)
				onDropAfterDrag();
			target.SetDragged(false);
			target.Owner.onCardStopDrag(target);
		}

		private void onDropAfterDrag()
		{
			target.SetDragged(false);
			target.Owner.onCardStopDrag(target);
			target.Owner.onDropExaminedCard(target);
		}
	}

	/// <summary>
	/// An examined card forwards hover, and a press asks the owner to begin dragging it.
	/// </summary>
	public class CSExamined : CardState
	{
		public CSExamined(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}
		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onPointerDownImpl(PointerEventData eventData)
		{
			target.Owner.onDragExaminedCard(target);
		}
	}

    /// <summary>
    /// Clicking a card already chosen for discard asks the owner to unchoose it, the counterpart of
    /// CSWaitForDiscardChoose.
    /// </summary>
    public class CSChosenForDiscard : CardState
    {
        public CSChosenForDiscard(CardView c) : base(c)
        {
        }

        protected override void onPointerEnterImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseEnter(target);
        }
        protected override void onPointerExitImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseExit(target);
        }

        protected override void onPointerClickImpl(PointerEventData eventData)
        {
            target.Owner.onCardUnchooseForDiscard(target);
        }
    }

    /// <summary>
    /// Clicking asks the owner to choose this card for drawing.
    /// </summary>
    public class CSWaitForDrawChoose : CardState
    {
        public CSWaitForDrawChoose(CardView c) : base(c)
        {
        }

        protected override void onPointerEnterImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseEnter(target);
        }
        protected override void onPointerExitImpl(PointerEventData eventData)
        {
            target.Owner.onCardMouseExit(target);
        }

        protected override void onPointerClickImpl(PointerEventData eventData)
        {
            target.Owner.onCardChooseForDraw(target);
        }
    }

	/// <summary>
	/// Clicking a card chosen for drawing asks the owner to unchoose it.
	/// </summary>
	public class CSChosenForDraw : CardState
	{
		public CSChosenForDraw(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}
		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onPointerClickImpl(PointerEventData eventData)
		{
			target.Owner.onCardUnchooseForDraw(target);
		}
	}

	/// <summary>
	/// Clicking an examined card asks the owner to choose it for reordering.
	/// </summary>
	public class CSExaminedWaitForReorder : CardState
	{
		public CSExaminedWaitForReorder(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}
		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onPointerClickImpl(PointerEventData eventData)
		{
			target.Owner.onCardChooseForReorder(target);
		}
	}

	/// <summary>
	/// Clicking a card chosen for reordering asks the owner to release that choice.
	/// </summary>
	public class CSExaminedChosenForReorder : CardState
	{
		public CSExaminedChosenForReorder(CardView c) : base(c)
		{
		}

		protected override void onPointerEnterImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseEnter(target);
		}
		protected override void onPointerExitImpl(PointerEventData eventData)
		{
			target.Owner.onCardMouseExit(target);
		}

		protected override void onPointerClickImpl(PointerEventData eventData)
		{
			target.Owner.onCardUnchooseForReorder(target);
		}
	}
}
