/*
 * Manages a hand of CardView objects. The order of the cards list sets both each card's draw order
 * and the slot that a CardPlacer turns into position, scale and rotation, so most changes end in a
 * re-layout of the whole hand or of one state group. Pointer callbacks from the cards switch them
 * between CardState subclasses, and a reused phantom card mirrors the hovered card. Discard,
 * draw-choice and reorder flows start with a choose or examine call, collect capped picks through
 * choose and unchoose callbacks, and end with a validate call that returns the picks. Showing the
 * hand starts an auto-hide coroutine, and interactions stop it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace CardsAnim
{
    /// <summary>
    /// Low-level class to manage cards in hand. This class is in charge of handling and reacting to player's interactions with cards.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CardsHand : MonoBehaviour
    {
        /// <summary>
        /// Minimum value of a drawing order of a card in hand. This limit is enforced when dragging cards.
        /// </summary>
        public const int minOrder = 1;
        /// <summary>
        /// Maximum value of a drawing order of a card in hand. This limit is enforced when dragging cards.
        /// </summary>
        public const int maxOrder = 100;
        /// <summary>
        /// Logical order of the hand. Index i is both the slot passed to placer.getCardPosition and
        /// the value replaceSiblingIndex gives to SetOrder, so reordering this list changes both
        /// layout and draw order. It is serialized, so it can be filled in the inspector.
        /// </summary>
        [SerializeField]
        private List<CardView> cards = new List<CardView>();
        /// <summary>
        /// Computes position, scale and rotation for a card from its slot and the slot count, and
        /// holds the anchors. Start throws if it is null, and the anchors present there decide
        /// which interactions are enabled.
        /// </summary>
        [SerializeField]
        private CardPlacer placer = new CardPlacer();
        /// <summary>
        /// True if hand of card is hidden (by player's action), false otherwise.
        /// </summary>
        public bool isHidden
        {
            // Only this class and its subclasses change it. Start sets it true, show and
            // onShowHand clear it, and hide and hideCoroutine set it again.
            protected set;
            get;
        }
        /// <summary>
        /// True if the player can interact with cards (using mouse clicks or touch gestures), false otherwise.
        /// The value can be set using the function setInteractable().
        /// </summary>
        public bool isInteractable
        {
            get
            {
                return _isInteractable;
            }
            protected set
            {
                _isInteractable = value;
            }
        }

        /// <summary>
        /// Backing field for isInteractable. Awake sets it true and setInteractable changes it.
        /// setBaseState reads it to choose between CSInactive and CSNormalHoverable.
        /// </summary>
        private bool _isInteractable;
        /// <summary>
        /// Accessor on attribute isHidden.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return isHidden;
            }
        }
        /// <summary>
        /// True if the hand is automatically hidden when the player's last action is too far in time, false otherwise.
        /// </summary>
        public bool autoHide
        {
            // Set by show from its argument and by onShowHand to true. hideCoroutine and
            // notifyEndInteraction only run the hide timer when it is true.
            protected set;
            get;
        }
        /// <summary>
        /// Number of cards in hand, even if they are currently inactive.
        /// </summary>
        public int CardCount { get { return cards.Count; } }

        /// <summary>
        /// Capability flags computed once in Start from which placer anchors exist. Each one guards
        /// its family of interaction methods, which return without effect when it is false. All
        /// stay false until Start has run.
        /// </summary>
        private bool canSelect;
        private bool canDiscard;
        private bool canDraw;
        private bool canChooseDraw;
        private bool canPlay;
        /// <summary>
        /// Mode flags. Each is set by the method that starts a flow (chooseDiscardCards,
        /// chooseDrawnCards, examineCards) and cleared by the matching validate or stop method.
        /// While one is set, a second start call for that flow is refused.
        /// </summary>
        private bool isDiscardingCard;
        private bool isChoosingDrawnCards;
        private bool isExaminingCards;
        private bool isReordering;
        /// <summary>
        /// Requested count and current picks for the discard flow. cardsToDiscard never grows past
        /// numToDiscard, because a new pick at the limit evicts the oldest one.
        /// </summary>
        private int numToDiscard;
        private List<CardView> cardsToDiscard = new List<CardView>();
        /// <summary>
        /// Requested count and current picks for the draw-choice flow, kept under the same eviction
        /// rule as the discard picks.
        /// </summary>
        private int numToChooseForDraw;
        private List<CardView> cardsToDraw = new List<CardView>();
        /// <summary>
        /// Reorder picks in the order they were made. onCardChooseForReorder also writes that order
        /// into cards.
        /// </summary>
        private int numToReorder;
        private List<CardView> reorderedCards = new List<CardView>();
        /// <summary>
        /// Single card instance created on the first hover and reused afterwards. It is shown over
        /// the hovered card's slot while the real card is transparent, and hidePhantomCard hides it
        /// again.
        /// </summary>
        private CardView phantomCard;
        /// <summary>
        /// Callback passed to hide and run by onHideDone after the hiding placement. hideCoroutine
        /// clears it, so an auto-hide does not run a callback left over from an earlier hide call.
        /// </summary>
        private TweenCallback onHideDoneCallback;
        /// <summary>
        /// Parameters for effects applied on cards in hand.
        /// </summary>
        public EffectParam paramEffect = new EffectParam();
        /// <summary>
        /// Placer of cards.
        /// </summary>
        public CardPlacer Placer
        {
            get
            {
                return placer;
            }
            set
            {
                placer = value;
            }
        }

        #region ACCESSOR
        /// <summary>
        /// Returns the card which drawing order if the parameter is correct.
        /// </summary>
        /// <returns>The card with the specified index</returns>
        /// <param name="index">Index of the card wanted</param>
        public CardView getCard(int index)
        {
            // Out-of-range indexes give null instead of throwing, unlike the indexer this[int].
            // removeAllCards relies on index 0 while the list is not empty.
            if (index < 0 || index > cards.Count - 1)
                return null;
            return cards[index];
        }
        /// <summary>
        /// Returns the card with the specified index. Indexes are automatically assigned to cards during their instanciation.
        /// </summary>
        /// <returns>The card with the specified index</returns>
        /// <param name="index">Index of the card wanted</param>
        public CardView getBlankCard(int index)
        {
            // Matches by the GameObject name built by blankCardName, not by list position, so the
            // result does not change with reordering. For example, index 2 looks for a card named
            // card_2. instanciateCards numbers each batch from 0, so two batches can share names,
            // and the first match in list order wins.
            if(index < 0 || CardCount < 1)
                return null;

            for (int i = 0, C = CardCount; i < C; i++)
            {
                CardView cv = this[i];
                if (cv != null && cv.gameObject.name == blankCardName(index))
                    return cv;
            }
            return null;
        }
        /// <summary>
        /// Returns the drawing order (starting at 0) of a card which index is given. Notice that the drawing order can be changed during the game.
        /// </summary>
        /// <returns>The drawing order of the card given.</returns>
        /// <param name="cv">Index of the card.</param>
        public int indexOf(CardView cv)
        {
            // Returns the position in the cards list, which after replaceSiblingIndex is also the
            // card's slot and draw order. It is -1 for null or for a card not in this hand.
            if (cv == null)
                return -1;

            if (cards.Contains(cv))
                return cards.IndexOf(cv);

            return -1;
        }
        /// <summary>
        /// Returns the rank of the card in the hand. Ranks start at 0 and are always ordered.
        /// </summary>
        /// <returns>The rank of the card in the hand.</returns>
        /// <param name="c">Card.</param>
        public int getRank(CardView c)
        {
            // Gives -1 when the card is absent. removeCard, moveToRight and the placement helpers
            // treat -1 as not in this hand.
            if (cards.Contains(c))
                return cards.IndexOf(c);

            return -1;
        }
        /// <summary>
        /// Returns the rank of the card in cards' hand. Ranks start at 0 and are always ordered.
        /// When a card is not in state CSNormalHoverable, its rank amongst the other cards in the same state is returned.
        /// </summary>
        /// <returns>Rank of the card in cards.</returns>
        /// <param name="c">Card.</param>
        public int getRankInState(CardView c)
        {
            // Ranks a card among the cards that share its exact state type, in list order;
            // subclasses do not match. A null state is treated as CSNormalHoverable, which returns
            // the plain list rank.
            if (!cards.Contains(c))
                return -1;

            System.Type cardStateType;
            if (c.CurrentState == null)
                cardStateType = typeof(CSNormalHoverable);
            else
                cardStateType = c.CurrentState.GetType();

            if (cardStateType == typeof(CSNormalHoverable))
                return getRank(c);

            // The counter starts at -1 and grows on each same-type card up to and including c, so
            // c's own match brings it to its 0-based rank. For example, states [Chosen, Wait,
            // Chosen, Wait] with c at index 3 (Wait) give 1. Cards with a null state are not
            // counted.
            int rankInState = -1;
            for (int i = 0; i < cards.Count; i++)
            {
                CardState cs = cards[i].CurrentState;
                if (cs != null)
                {
                    System.Type csType = cs.GetType();
                    if (cardStateType == csType)
                        rankInState++;

                    if (cards[i] == c)
                        break;
                }
            }

            return rankInState;
        }
        /// <summary>
        /// Sets the new rank of a card in cards
        /// </summary>
        /// <param name="cv">Card to "move"</param>
        /// <param name="newRank">New rank of this card.</param>
        public void setRank(CardView cv, int newRank)
        {
            // Both checks throw ArgumentException. newRank is checked against the current count,
            // which is the same range after reinsertion because the list size does not change.
            if(newRank < 0 || newRank > cards.Count - 1)
                throw new System.ArgumentException("The rank must be between 0 (incl.) and the number of cards - 1 (incl.)");
            if (!cards.Contains(cv))
                throw new System.ArgumentException("The given CardView is not contained in this CardsHand");
            
            // Remove followed by Insert shifts the cards in between by one. For example, moving
            // index 1 to rank 3 in [A,B,C,D] gives [A,C,D,B]. Draw orders are refreshed, but no
            // positions are animated here.
            cards.Remove(cv);
            cards.Insert(newRank, cv);
            replaceSiblingIndex();
        }

        public bool IsWaitingForCollect
        {
            get
            {
                // Becomes true as soon as any card's current state is exactly CSWaitForCollect,
                // which onFlipHiddenCard sets.
                for (int i = 0; i < CardCount; i++)
                    if (this[i].CurrentState.GetType() == typeof(CSWaitForCollect))
                        return true;
                return false;
            }
        }

        public bool IsDiscarding { get { return isDiscardingCard; } }

        public bool IsChoosingDrawCards { get { return isChoosingDrawnCards; } }

        /// <summary>
        /// Unlike getCard, this throws for an out-of-range index.
        /// </summary>
        public CardView this[int index]
        {
            get
            {
                return cards[index];
            }
        }

        public List<CardView> toList()
        {
            // Returns a copy, so callers can iterate over it while cards are removed from the
            // hand.
            return new List<CardView>(cards);
        }

        /// <summary>
        /// Tests if the given card is in hand or not.
        /// </summary>
        /// <param name="cv">Card.</param>
        public bool contains(CardView cv)
        {
            if (cv == null)
                return false;

            return cards.Contains(cv);
        }

        /// <summary>
        /// Position of the anchor where the cards are placed when the hand is hidden.
        /// </summary>
        public Vector3 HiddenPosition
        {
            get
            {
                // Falls back to Vector3.zero when the placer or the anchor is missing, which looks
                // the same as a real anchor at the origin.
                if (placer != null && placer.anchors.hiddenAnchor != null)
                    return placer.anchors.hiddenAnchor.transform.position;
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Center of where the cards will be positionned, in screen space.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                if (placer != null && placer.anchors.handAnchor != null)
                    return placer.anchors.handAnchor.transform.position;
                return Vector3.zero;
            }
        }

        protected CanvasGroup canvasGroup
        {
            get
            {
                // Looked up on each access. RequireComponent makes sure the component exists on
                // this GameObject.
                return GetComponent<CanvasGroup>();
            }
        }
        #endregion ACCESSOR
        #region MONO BEHAVIOUR
        /// <summary>
        /// Awake runs before Start, so cards added before Start already get CSNormalHoverable from
        /// setBaseState rather than CSInactive.
        /// </summary>
        void Awake()
        {
            isInteractable = true;
        }

        void Start()
        {
            if (placer == null)
            {
                throw new System.Exception("Placer cannot be null");
            }

            // The hand starts hidden. Each can* flag depends on which anchors the placer provides;
            // for example, discarding needs both discardAnchor and discardSelectionAnchor.
            isHidden = true;
            canDiscard = placer.anchors.discardAnchor != null && placer.anchors.discardSelectionAnchor != null;
            canSelect = placer.anchors.selectAnchor != null;
            canPlay = placer.anchors.playAnchor != null;
            canDraw = placer.anchors.drawAnchor != null;
            canChooseDraw = placer.anchors.chooseDrawAnchor != null && placer.anchors.chooseDrawSelectionAnchor != null;
        }
        #endregion MONO BEHAVIOUR
        #region MANAGE CARDS

        /// <summary>
        /// Defines if this hand is active (ie. the cards can be interacted with) or not
        /// </summary>
        /// <param name="state">State</param>
        public void setInteractable(bool state)
        {
            // Changing the CanvasGroup turns raycasts and interaction for all cards on or off at
            // once. After that, only idle cards (CSInactive or CSNormalHoverable) are reset by
            // setBaseState, which maps the new flag to one of those two states. Cards in the
            // middle of a flow, such as those chosen for discard, keep their state.
            isInteractable = state;

            canvasGroup.blocksRaycasts = state;
            canvasGroup.interactable = state;

            for (int i = 0; i < CardCount; i++)
            {
                CardView cv = this[i];
                if(cv.CurrentState.GetType() == typeof(CSInactive) || cv.CurrentState.GetType() == typeof(CSNormalHoverable))
                    setBaseState(cv);
            }
        }
        public void setNotifiers(CardNotifierState state)
        {
            for (int i = 0, C = CardCount; i < C; i++)
                this[i].SetNotifier(state);
        }

        /// <summary>
        /// Disable all cards
        /// </summary>

        public void setAllCardsInactive()
        {
            // Passing null matches no card, so every card becomes CSInactive.
            setAllCardsInactiveExcept(null);
        }
        /// <summary>
        /// Public wrappers that let other components stop the auto-hide timer or restart it.
        /// </summary>
        public void notifyRecentInteractionExt()
        {
            notifyRecentInteraction();
        }
        public void notifyEndInteractionExt()
        {
            notifyEndInteraction();
        }
        /// <summary>
        /// Creates count new cards at the hidden anchor's transform, then animates the whole hand
        /// to its layout. instanciateCard has already registered each card, so each one ends up
        /// last in cards. Names are card_0 to card_(count-1) within each call, and getBlankCard
        /// looks cards up by those names.
        /// </summary>
        public void instanciateCards(int count, bool flipped)
        {
            for (int i = 0; i < count; i++)
            {
                CardView cv = instanciateCard();
                // Starting from the hidden anchor makes the placeAllCards call at the end animate
                // each card out from there.
                cv.transform.position = Placer.anchors.hiddenAnchor.position;
                cv.transform.localScale = Placer.anchors.hiddenAnchor.localScale;
                cv.transform.rotation = Placer.anchors.hiddenAnchor.rotation;
                setBaseState(cv);
                if (flipped)
                    cv.Flip();

                cv.gameObject.name = blankCardName(i);
            }
            placeAllCards();
        }

        public const string blankCardNamePrefix = "card_";
        protected string blankCardName(int index)
        {
            return string.Format("{0}{1}", blankCardNamePrefix, index);
        }
        /// <summary>
        /// Adds a card to the hand. If the hand is hidden, the card will be hidden as well.
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="pos">Position where the card is added. Default value -1 means last</param>
        public void addCard(CardView cv, int pos = -1, TweenCallback callback = null)
        {
            // Any negative pos appends, and a pos past the end is clamped by registerCard. The
            // card gets the base state, every card is re-placed, and callback is tied to the last
            // card's move.
            registerCard(cv, pos);
            setBaseState(cv);
            placeAllCards(callback);
        }
        /// <summary>
        /// Adds a card to the hand. While the card is not in a normal state, neither the player nor the game can interact with the card directly.
        /// The normal state is the state in which the card can be interacted with by the player.
        /// If the hand is hidden, the card will be hidden as well.
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="pos">Position where the card is added. Default value -1 means last</param>
        public void addCard<T>(CardView cv, int pos = -1, TweenCallback callback = null) where T : CardState
        {
            // Only the cards in state T are re-placed, so the new card is laid out among the other
            // cards in that state, using their count as the slot total. T is created by setState,
            // which needs a constructor that takes a CardView.
            if (cv == null)
                return;

            registerCard(cv, pos);
            setState<T>(cv);
            placeAllCardsInState<T>(callback);
        }
        public void removeAllCards(bool destroy)
        {
            // Always removes the first card without re-placing the others, so the loop ends when
            // the list is empty. With destroy true, each GameObject is destroyed.
            while (CardCount != 0)
                removeCard(getCard(0), destroy, false);
        }

        /// <summary>
        /// Removes a given card from the hand.
        /// </summary>
        /// <param name="cv">Card</param>
        /// <param name="destroyObject">If true, the card GameObject will be destroyed</param>
        public void removeCard(CardView cv, bool destroyObject, bool resetOtherPositions = true)
        {
            // The card's owner is cleared after removal, and the GameObject is destroyed last,
            // after placement. When resetOtherPositions is false, the remaining cards keep their
            // old positions until something calls placeAllCards.
            if (cv == null || !cards.Contains(cv))
                return;
            
            int index = getRank(cv);
            if (index < 0)
                return;

            cards.RemoveAt(index);
            cv.SetOwner(null);

            if(resetOtherPositions)
                placeAllCards();

            if(destroyObject)
                Destroy(cv.gameObject);
        }
        /// <summary>
        /// Takes the given card from the given hand and places it in this one
        /// </summary>
        /// <param name="source">Source hand</param>
        /// <param name="cv">Card to take from the source hand and place in this one</param>
        /// <param name="flip">Flip the card as it is taken if true (otherwise do not change the state of the card)</param>
        public bool TakeCard<T>(CardsHand source, CardView cv, bool flip = false, TweenCallback callback = null) where T : CardState
        {
            // On invalid input the callback still runs, so a caller waiting on it gets called
            // back, and false is returned.
            if (cv == null || source == null || !source.cards.Contains(cv))
            {
                if (callback != null)
                    callback();
                return false;
            }

            if (flip)
                cv.Flip();

            // The source removes the card and re-lays out its own remaining cards. This hand then
            // registers the card last, in state T.
            source.removeCard(cv, false);
            addCard<T>(cv, -1, callback);

            return true;
        }

        /// <summary>
        /// Player must choose when discarding
        /// </summary>
        /// <param name="num"></param>
        /// 
        public bool chooseDiscardCards(int num, TweenCallback callback = null)
        {
            // Refused while a discard is already running, for num below 1, or without the discard
            // anchors. Every card, whatever its state, moves to CSWaitForDiscardChoose and is laid
            // out over the whole list, with callback only on the last card's tween. With an empty
            // hand the callback never runs, but the flow still starts.
            if (isDiscardingCard || num < 1 || !canDiscard)
                return false;

            numToDiscard = num;
            notifyRecentInteraction();

            for (int i = 0; i < cards.Count; i++)
            {
                CardView cv = cards[i];
                cv.CurrentState = new CSWaitForDiscardChoose(cv);

                Vector3 pos, localScale;
                Quaternion rot;
                placer.getCardPosition(cv, i, cards.Count, false, out pos, out localScale, out rot);

                if (i != cards.Count - 1)
                    cv.SetDestination(pos, localScale, rot, true, null);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }

            isDiscardingCard = true;
            return true;
            
        }

        /// <summary>
        /// Player must choose among drawn cards when drawing.
        /// </summary>
        /// <param name="num">Number of card to keep.</param>
        /// <param name="drawPool">Cards drawn among which player must choose.</param>
        public bool chooseDrawnCards(int num, CardDeck drawPool = null)
        {
            // With a drawPool, only cards whose card, as returned by GUICards.getCard, is in the
            // pool become CSWaitForDrawChoose, and the others become CSInactive. Every card is
            // flipped in either case.
            if (isChoosingDrawnCards || num < 1 || !canChooseDraw)
                return false;

            numToChooseForDraw = num;
            notifyRecentInteraction();
            Vector3 pos;
            Quaternion rot;
            Vector3 localScale;
            // rank counts only eligible cards, so they fill slots 0, 1, 2 and so on. The slot
            // total is the pool's count when a pool is given, otherwise the hand size. For
            // example, with 5 cards and a pool holding the cards at indexes 1 and 3, those two get
            // slots 0 and 1.
            int rank = -1;

            for (int i = 0; i < cards.Count; i++)
            {
                CardView cv = cards[i];
                if (drawPool == null || drawPool.contains(GUICards.getCard(cv)))
                {
                    rank++;
                    cv.CurrentState = new CSWaitForDrawChoose(cv);
                    placer.getCardPosition(cv, rank, drawPool != null ? drawPool.count : cards.Count, false, out pos, out localScale, out rot);
                    cv.SetDestination(pos, localScale, rot, true);
                }
                else
                    cv.CurrentState = new CSInactive(cv);

                cv.Flip();
            }

            isChoosingDrawnCards = true;
            return true;
        }

        /// <summary>
        /// Examine cards. Different than "choose".
        /// </summary>
        /// <param name="num"></param>
        /// 
        public bool examineCards(int num, bool reorder)
        {
            // Uses canChooseDraw as its own capability check. It takes num cards from the end of
            // the list.
            if (isExaminingCards || num < 1 || !canChooseDraw)
                return false;

            notifyRecentInteraction();
            int cardCount = CardCount;
            for (int i = 0; i < num; i++)
            {
                //from last to first
                int index = cardCount - i - 1;
                // For example, with 5 cards, num 3 examines indexes 4, 3 and 2, while num 7 stops
                // after index 0.
                if (index < 0)
                    break;
                CardView cv = cards[index];

                if(reorder)
                    cv.CurrentState = new CSExaminedWaitForReorder(cv);
                else
                    cv.CurrentState = new CSExamined(cv);
                cv.Flip();
            }
            // In reorder mode, the pick list is cleared and its target count becomes num.
            // validateReorder then waits for that many picks.
            if(reorder)
            {
                placeAllCardsInState<CSExaminedWaitForReorder>();
                reorderedCards.Clear();
                numToReorder = num;
                isReordering = true;
            }
            else
                placeAllCardsInState<CSExamined>();

            // Cards still in the normal state are then laid out among themselves, so the examined
            // cards and the rest form two separate spreads.
            placeAllCardsInState<CSNormalHoverable>();

            isExaminingCards = true;
            return true;

        }

        public void stopExamineCards()
        {
            // Only clears the mode flag. Card states, isReordering and the reorder picks are left
            // as they are.
            isExaminingCards = false;
        }

        /// <summary>
        /// Validates the discarding of chosen cards by the player
        /// </summary>
        /// <returns>List<CardView></returns>
        /// <param name="verifyNumber">If true, the num to discard must be verified for validation to succeed</param>
        public List<CardView> validateDiscard(bool verifyNumber = true)
        {
            // Returns null when no discard is running, or when verifyNumber is true and fewer than
            // numToDiscard cards are picked; the flow then stays open. On success the picks are
            // copied before the list is cleared. Card states are not reset here, and the cards
            // stay in the hand.
            if (!isDiscardingCard || !canDiscard)
                return null;

            notifyRecentInteraction();

            if (verifyNumber && cardsToDiscard.Count < numToDiscard)
                return null;

            List<CardView> discardedCards = new List<CardView>(cardsToDiscard);
            isDiscardingCard = false;
            numToDiscard = 0;
            cardsToDiscard.Clear();

            return discardedCards;
        }
        /// <summary>
        /// Validates the choice of the player among drawn cards
        /// </summary>
        /// <returns>List<CardView></returns>
        public List<CardView> validateDrawChoice()
        {
            // Unlike discard, the chosen cards are removed from this hand, with their GameObjects
            // kept, and the rest are re-laid out. The returned copy is taken first, because
            // cardsToDraw is cleared afterwards.
            if (!isChoosingDrawnCards || !canChooseDraw || cardsToDraw.Count < numToChooseForDraw)
                return null;

            notifyRecentInteraction();
            List<CardView> drawnCards = new List<CardView>(cardsToDraw);

            for (int i = 0; i < cardsToDraw.Count; i++)
                removeCard(cardsToDraw[i], false, true);
            isChoosingDrawnCards = false;
            numToChooseForDraw = 0;
            cardsToDraw.Clear();

            return drawnCards;
        }

        public List<CardView> validateReorder()
        {
            // Returns the picks in the order made. cards was already rearranged on each pick, so
            // the hand itself needs no change here.
            if (!isReordering || !canChooseDraw || reorderedCards.Count < numToReorder)
                return null;

            notifyRecentInteraction();
            List<CardView> reorder = new List<CardView>(reorderedCards);

            isReordering = false;
            numToReorder = 0;
            reorderedCards.Clear();

            return reorder;
        }

        /// <summary>
        /// Gets the cards chosen by the player for discarding
        /// </summary>
        /// <returns>List<CardView></returns>
        public List<CardView> getChosenForDiscard()
        {
            // Returns the live list, not a copy. validateDiscard clears it, so callers must copy
            // it if the contents are needed after validation.
            return cardsToDiscard;
        }

        public int countChosenForDiscard()
        {
            return cardsToDiscard.Count;
        }
        public int countChosenForDraw()
        {
            return cardsToDraw.Count;
        }
        public int countChosenForReorder()
        {
            return reorderedCards.Count();
        }

        /// <summary>
        /// Gives every card except c consecutive orders starting at 0, closing the gap c leaves;
        /// c's own order is not set. For example, [A,c,B] gives A 0 and B 1.
        /// </summary>
        public void replaceSiblingIndexWithOnTop(CardView c)
        {
            int decal = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i] == c)
                    decal++;
                else
                    cards[i].SetOrder(i - decal);
            }
        }

        public void replaceSiblingIndex()
        {
            // Keeps each card's order equal to its list index. It is called after list changes
            // that affect layout.
            for (int i = 0; i < cards.Count; i++)
                cards[i].SetOrder(i);
        }

        public void moveToRight(CardView cv)
        {
            // Does nothing for a card that is absent or already last. Otherwise the card becomes
            // last and the whole hand animates.
            int index = getRank(cv);
            if (index == -1 || index == CardCount - 1) { return; }

            cards.RemoveAt(index);
            cards.Add(cv);

            placeAllCards();
        }
        #endregion MANAGE CARDS
        #region INTERACTIONS
        /// <summary>
        /// All outgoing notifications go through this one delegate. Nothing happens when no handler
        /// is assigned.
        /// </summary>
        private void sendEvent(CARD_EVENT _eventType, CardView targetCard)
        {
            if (OnCardEvent != null)
                OnCardEvent(_eventType, targetCard);
        }

        private CardView instanciateCard()
        {
            // The CardView returned by AM.loadPrefab is initialised and appended to the hand. Its
            // placement and state are left to the caller.
            CardView cv = AM.loadPrefab<CardView>(PathGameData.PrefabsCardPath, false);
            cv.Init();

            registerCard(cv);
            return cv;
        }

        private void registerCard(CardView newCard, int pos = -1)
        {
            // Ownership and parenting come before insertion. SetParent keeps the world position,
            // so the card animates from where it was. A pos past the end is clamped; for example,
            // pos 10 with 3 cards inserts at 3.
            newCard.SetOwner(this);
            newCard.transform.SetParent(placer.anchors.handAnchor, true);
            if (pos >= 0)
            {
                int index = System.Math.Min(pos, cards.Count);
                cards.Insert(index, newCard);
                return;
            }
            cards.Add(newCard);
        }

        private void setAllCardsInactiveExcept(CardView targetCard)
        {
            foreach (CardView c in cards)
            {
                if (c != targetCard)
                    c.CurrentState = new CSInactive(c);
            }
        }

        private void setAllCardsInactiveExceptInState(System.Type cardStateType)
        {
            // Compares exact types, so cards in any other state, subclasses of the given type
            // included, become CSInactive. Throws for a type not derived from CardState.
            if (cardStateType == null || !cardStateType.IsSubclassOf(typeof(CardState)))
                throw new System.ArgumentException("cardStateType is not a subclass of CardState");

            foreach (CardView c in cards)
            {
                if (c.CurrentState.GetType() != cardStateType)
                    c.CurrentState = new CSInactive(c);
            }
        }

        private void setAllCardsInactiveExceptInState(List<System.Type> cardStateTypes)
        {
            if (cardStateTypes == null)
                throw new System.ArgumentNullException();

            foreach (CardView c in cards)
            {
                // Hover uses this to keep both halves of a state pair, such as waiting and chosen,
                // active.
                if(!cardStateTypes.Contains(c.CurrentState.GetType()))
                    c.CurrentState = new CSInactive(c);
            }
        }

        /// <summary>
        /// Resets every card through setBaseState, which gives all cards CSInactive while the hand
        /// is not interactable.
        /// </summary>
        public void setAllCardsNormal()
        {
            foreach (CardView c in cards)
                setBaseState(c);
        }

        public void onShowHand(CardView targetCard)
        {
            // Sets autoHide to true whatever show was given earlier. If the card is in the normal
            // state, the others are laid out, skipping it when animCardInHand is on, and made
            // inactive, so only that card stays interactive. notifyEndInteraction then restarts
            // the hide timer.
            isHidden = false;
            autoHide = true;
            if (targetCard.CurrentState.GetType() == typeof(CSNormalHoverable))
            {
                if (paramEffect.animCardInHand)
                    placeAllCardsExcept(targetCard);
                else
                    placeAllCards();
                setAllCardsInactiveExcept(targetCard);
            }
            notifyEndInteraction();
            sendEvent(CARD_EVENT.UNFOLD, targetCard);
        }

        /// <summary>
        /// When the player is overing the card
        /// </summary>
        /// <param name="targetCard">Card: card clicked</param>
        public void onCardMouseEnter(CardView targetCard)
        {
            if (targetCard == null || targetCard.CurrentState == null)
                return;

            // Transform values are read before any re-layout, so the phantom starts exactly where
            // the real card was.
            Vector3 prevPos = targetCard.transform.position;
            Vector3 pos;
            Vector3 prevScale = targetCard.transform.localScale;
            Vector3 localScale;
            Quaternion prevRot = targetCard.transform.rotation;

            System.Type cardStateType = targetCard.CurrentState.GetType();

            Quaternion rot;
            int hoveredRank;
            int cardListLength;
            // Normal-hand case: a hidden hand ignores hover. The hovered card's rank and the full
            // hand size give the phantom's target slot. The other cards either close the gap
            // (animCardInHand) or move away from it by highlightSpacing slots.
            if (cardStateType == typeof(CSNormalHoverable))
            {
                if (isHidden)
                    return;

                hoveredRank = getRank(targetCard);
                cardListLength = cards.Count;

                if (paramEffect.animCardInHand)
                    placeAllCardsExcept(targetCard);
                else
                    placeAllCardsAround(targetCard, placer.handParam.highlightSpacing);
                setAllCardsInactiveExcept(targetCard);
            }
            else
            {
                // Other states: rank and count are taken among the cards in the same exact state.
                // The paired state, such as chosen and waiting for discard, stays active, so cards
                // can move between the two groups.
                hoveredRank = getRankInState(targetCard);
                cardListLength = cards.Where(c => c.CurrentState.GetType() == cardStateType).ToList().Count;
                
                System.Type complementaryCardStateType = getComplementaryCardStateType(cardStateType);
                if (complementaryCardStateType == null)
                    setAllCardsInactiveExceptInState(cardStateType);
                else
                    setAllCardsInactiveExceptInState(new List<System.Type> { cardStateType, complementaryCardStateType });

                placeAllCardsInStateAround(cardStateType, targetCard, placer.drawParam.highlightSpacing);
            }
            notifyRecentInteraction();

            sendEvent(CARD_EVENT.HOVER, targetCard);

            // The phantom is created once and reused on every later hover.
            if (phantomCard == null)
                phantomCard = AM.loadPrefab<CardView>(PathGameData.PrefabsCardPath, false);
            GUICardFront c = phantomCard.GetComponentInChildren<GUICardFront>(true);
            GUICardFront u = targetCard.GetComponentInChildren<GUICardFront>(true);
            if (c != null && u != null)
            {
                phantomCard.gameObject.SetActive(true);
                c.setCard(u.card);
            }
            phantomCard.SetBack(targetCard.BackTexture);
            targetCard.SetTransparent(true);

            Quaternion newPhantomQuat;
            // When the two cards show different faces, the phantom is flipped and its target
            // rotation is 180 degrees around Y; otherwise it is identity.
            if (targetCard.IsCardBackFace != phantomCard.IsCardBackFace)
            {
                phantomCard.Flip();
                newPhantomQuat = Quaternion.Euler(0f, 180f, 0f);
            }
            else
                newPhantomQuat = Quaternion.identity;
            
            phantomCard.gameObject.name = "Phantom " + targetCard.gameObject.name;
            phantomCard.SetOwner(this);
            phantomCard.SetAlpha(1f);
            phantomCard.transform.SetParent(placer.anchors.handAnchor, true);
            phantomCard.transform.position = prevPos;
            phantomCard.transform.localScale = prevScale;
            phantomCard.transform.rotation = prevRot;
            // getCardPosition is called with true here, unlike the layout calls. Only pos and
            // localScale are used, and the phantom's rotation comes from newPhantomQuat.
            placer.getCardPosition(targetCard, hoveredRank, cardListLength, true, out pos, out localScale, out rot);
            phantomCard.GotoSmooth(pos, localScale, newPhantomQuat);

            // Raycasts are turned off on the phantom, and it records the hovered card.
            // hidePhantomCard, shake and onClickOnForbiden read that card later.
            phantomCard.BlockRaycast(false);
            phantomCard.HoveredCard = targetCard;
            phantomCard.SetNotifier(targetCard.NotifierState);
        }

        private System.Type getComplementaryCardStateType(System.Type type)
        {
            // Maps each selection state to its partner: waiting and chosen for discard, draw and
            // reorder, and CSDragged with CSExamined. States with no partner, and types not
            // derived from CardState, give null, which makes hover keep only the one state active.
            if(type == null || !type.IsSubclassOf(typeof(CardState)))
                return null;

            if (type == typeof(CSInactive) || type == typeof(CSSelected) || type == typeof(CSNormalHoverable) || type == typeof(CSWaitForCollect))
                return null;
            if (type == typeof(CSDragged))
                return typeof(CSExamined);
            if (type == typeof(CSExamined))
                return typeof(CSDragged);

            if (type == typeof(CSChosenForDraw))
                return typeof(CSWaitForDrawChoose);
            if (type == typeof(CSChosenForDiscard))
                return typeof(CSWaitForDiscardChoose);
            if (type == typeof(CSExaminedChosenForReorder))
                return typeof(CSExaminedWaitForReorder);

            if (type == typeof(CSWaitForDrawChoose))
                return typeof(CSChosenForDraw);
            if (type == typeof(CSWaitForDiscardChoose))
                return typeof(CSChosenForDiscard);
            if (type == typeof(CSExaminedWaitForReorder))
                return typeof(CSExaminedChosenForReorder);

            return null;
        }

        /// <summary>
        /// When the player is leaving the card
        /// </summary>
        /// <param name="targetCard">CardClickable: card clicked</param>
        public void onCardMouseExit(CardView targetCard)
        {
            // While the card is being dragged, leaving it changes nothing.
            if (targetCard == null || targetCard.CurrentState == null || targetCard.Dragged)
                return;
            
            // For a normal card, all cards return to their base state at once, but the layout
            // waits one frame in a coroutine. If the pointer enters a neighbour within that frame,
            // onCardMouseEnter calls notifyRecentInteraction, which stops all coroutines and
            // cancels the pending layout.
            if (targetCard.CurrentState.GetType() == typeof(CSNormalHoverable))
            {
                notifyEndInteraction();

                setAllCardsNormal();
                StartCoroutine(placeAllCardsCo());
            }
            else
            {
                StartCoroutine(placeAllCardsInStateCo(targetCard.CurrentState.GetType()));
            }

            hidePhantomCard();
            sendEvent(CARD_EVENT.UNHOVER, targetCard);
        }

        /// <summary>
        /// When a player selects a card 
        /// </summary>
        /// <param name="targetCard">CardClickable: card clicked</param>
        public void onSelectCard(CardView targetCard)
        {
            // The selected card gets CSSelected and every other card becomes CSInactive. No
            // re-layout happens here.
            if (!canSelect)
                return;

            targetCard.CurrentState = new CSSelected(targetCard);

            setAllCardsInactiveExcept(targetCard);

            sendEvent(CARD_EVENT.SELECTED, targetCard);
        }

        public void onSelectCardDraggingUp(CardView targetCard)
        {
            if (!canSelect)
                return;

            // The card is marked as dragged before it is selected, and onCardMouseExit checks that
            // mark before resetting anything.
            targetCard.SetDragged(true);
            onSelectCard(targetCard);
        }

        public void onDragExaminedCard(CardView targetCard)
        {
            // Only has an effect when the public reorderable flag is set.
            if (targetCard == null || !reorderable)
                return;

            targetCard.CurrentState = new CSDragged(targetCard);
        }

        public void onDropExaminedCard(CardView targetCard)
        {
            if (targetCard == null)
                return;

            // Always returns the card to CSExamined, whatever state it had before the drag.
            targetCard.CurrentState = new CSExamined(targetCard);
        }

        /// <summary>
        /// When a player deselects a card 
        /// </summary>
        /// <param name="targetCard">CardClickable: card clicked</param>
        public void onDeselectCard(CardView targetCard)
        {
            if (!canSelect || targetCard == null)
                return;

            // All cards return to their base state, the target is set to CSNormalHoverable, and
            // the reset runs again, so if the hand is not interactable the target also ends as
            // CSInactive. Then the hand is re-laid out, the phantom is hidden and the hide timer
            // restarts.
            setAllCardsNormal();

            targetCard.CurrentState = new CSNormalHoverable(targetCard);

            setAllCardsNormal();
            placeAllCards();

            sendEvent(CARD_EVENT.UNSELECTED, targetCard);

            targetCard.SetTransparent(false);

            hidePhantomCard();
            notifyEndInteraction();
        }

        public void onFlipHiddenCard(CardView targetCard)
        {
            // Calls GotoBaseSmooth and sets CSWaitForCollect, which IsWaitingForCollect detects
            // until something resets the states.
            targetCard.GotoBaseSmooth();
            targetCard.CurrentState = new CSWaitForCollect(targetCard);
        }

        public void onCollectCard(CardView targetCard = null)
        {
            // targetCard may be null; the COLLECTED event is then sent with null.
            if (!canDraw)
                return;

            setAllCardsNormal();
            hidePhantomCard();

            if (targetCard != null)
                targetCard.SetTransparent(false);

            sendEvent(CARD_EVENT.COLLECTED, targetCard);
        }

        public void onCardChoosenForDiscard(CardView cv, TweenCallback callback = null)
        {
            // Acts only on a card waiting for the discard choice. Picks behave as a queue capped
            // at numToDiscard: at the cap, the oldest pick goes back to waiting. For example, with
            // numToDiscard 2, picking A, B and then C leaves [B, C] with A waiting. A card that is
            // already picked is ignored, and callback follows the chosen group's layout.
            if (cv == null || cv.CurrentState.GetType() != typeof(CSWaitForDiscardChoose) || !canDiscard || !contains(cv))
                return;

            if (!cardsToDiscard.Contains(cv))
            {
                if (cardsToDiscard.Count == numToDiscard)
                {
                    CardView oldChoice = cardsToDiscard[0];
                    oldChoice.CurrentState = new CSWaitForDiscardChoose(oldChoice);
                    cardsToDiscard.RemoveAt(0);
                }
                cv.CurrentState = new CSChosenForDiscard(cv);
                cardsToDiscard.Add(cv);
                placeAllCardsInState<CSWaitForDiscardChoose>();
                placeAllCardsInState<CSChosenForDiscard>(callback);
                sendEvent(CARD_EVENT.CHOOSE_FOR_DISCARD, cv);
            }
        }

        public void onCardChooseForDraw(CardView cv)
        {
            // Same queue rule as the discard choice, capped at numToChooseForDraw, and without a
            // callback.
            if (cv == null || cv.CurrentState.GetType() != typeof(CSWaitForDrawChoose) || !canChooseDraw || !contains(cv))
                return;

            if (!cardsToDraw.Contains(cv))
            {
                if (cardsToDraw.Count == numToChooseForDraw)
                {
                    CardView oldChoice = cardsToDraw[0];
                    oldChoice.CurrentState = new CSWaitForDrawChoose(oldChoice);
                    cardsToDraw.RemoveAt(0);
                }
                cv.CurrentState = new CSChosenForDraw(cv);
                cardsToDraw.Add(cv);
                placeAllCardsInState<CSWaitForDrawChoose>();
                placeAllCardsInState<CSChosenForDraw>();
                sendEvent(CARD_EVENT.CHOOSE_FOR_DRAW, cv);
            }
        }

        public void onCardChooseForReorder(CardView cv)
        {
            if (cv == null || cv.CurrentState.GetType() != typeof(CSExaminedWaitForReorder) || !canChooseDraw || !contains(cv))
                return;

            if (!reorderedCards.Contains(cv))
            {
                if (reorderedCards.Count == numToReorder)
                {
                    CardView oldChoice = reorderedCards[0];
                    oldChoice.CurrentState = new CSExaminedWaitForReorder(oldChoice);
                    reorderedCards.RemoveAt(0);
                }
                cv.CurrentState = new CSExaminedChosenForReorder(cv);
                reorderedCards.Add(cv);
                // Each pick moves into the tail block of the list in pick order. With 6 cards and
                // numToReorder 3, the first pick goes to index 3, the second to 4 and the third to
                // 5. After an eviction the count drops back by one, so the new pick lands on the
                // last tail slot.
                setRank(cv, cards.Count - numToReorder + reorderedCards.Count - 1);
                placeAllCardsInState<CSExaminedWaitForReorder>();
                placeAllCardsInState<CSExaminedChosenForReorder>();
                sendEvent(CARD_EVENT.CHOOSE_FOR_REORDER, cv);
            }
        }

        public void onCardUnchooseForDiscard(CardView cv)
        {
            // Only a picked card in CSChosenForDiscard leaves the selection, and the remaining
            // picks keep their order.
            if (cv == null || cv.CurrentState.GetType() != typeof(CSChosenForDiscard) || !canDiscard || !cardsToDiscard.Contains(cv))
                return;

            cv.CurrentState = new CSWaitForDiscardChoose(cv);
            cardsToDiscard.Remove(cv);
            placeAllCardsInState<CSWaitForDiscardChoose>();
            placeAllCardsInState<CSChosenForDiscard>();
            sendEvent(CARD_EVENT.UNCHOOSE_FOR_DISCARD, cv);
        }

        public void onCardUnchooseForDraw(CardView cv)
        {
            if (cv == null || cv.CurrentState.GetType() != typeof(CSChosenForDraw) || !canChooseDraw || !cardsToDraw.Contains(cv))
                return;

            cv.CurrentState = new CSWaitForDrawChoose(cv);
            cardsToDraw.Remove(cv);
            placeAllCardsInState<CSWaitForDrawChoose>();
            placeAllCardsInState<CSChosenForDraw>();
            sendEvent(CARD_EVENT.UNCHOOSE_FOR_DRAW, cv);
        }
        public void onCardUnchooseForReorder(CardView cv)
        {
            // The card goes back to waiting but keeps its current list position.
            if (cv == null || cv.CurrentState.GetType() != typeof(CSExaminedChosenForReorder) || !canChooseDraw || !reorderedCards.Contains(cv))
                return;

            cv.CurrentState = new CSExaminedWaitForReorder(cv);
            reorderedCards.Remove(cv);
            placeAllCardsInState<CSExaminedChosenForReorder>();
            placeAllCardsInState<CSExaminedWaitForReorder>();
            sendEvent(CARD_EVENT.UNCHOOSE_FOR_REORDER, cv);
        }

        public void onClickOnForbiden(CardView c)
        {
            if (c == null || !canSelect)
                return;

            // Feedback for a click that is not allowed. The phantom is punched as well when it
            // mirrors this card, because the real card is transparent at that point.
            c.Punch(Vector3.left);

            if (phantomCard != null && phantomCard.HoveredCard == c)
                phantomCard.Punch(Vector3.left);

            sendEvent(CARD_EVENT.FORBIDEN_CLICKED, c);
        }


        public void OnCardPlay(CardView c)
        {
            if (c == null || !canPlay)
                return;

            // The played card returns to the normal state and its notifier is cleared before all
            // cards are reset and the phantom is hidden. The card is not removed from cards here.
            c.CurrentState = new CSNormalHoverable(c);
            c.ClearNotifier();
            setAllCardsNormal();
            hidePhantomCard();
            sendEvent(CARD_EVENT.PLAYED, c);
        }

        public void onCardStartDrag(CardView c)
        {
            if (c == null)
                return;

            // Only relays the drag start as an event; no state changes.
            sendEvent(CARD_EVENT.START_DRAG, c);
        }

        public void onCardStopDrag(CardView c)
        {
            if (c == null)
                return;

            sendEvent(CARD_EVENT.STOP_DRAG, c);
        }

        public void onCardOrderChanged(CardView c)
        {
            if (c == null)
                return;

            // Re-lays out the hand around c's current rank, but with except set, c itself gets no
            // new destination.
            placeAllCardsAround(c, placer.handParam.highlightSpacing, null, true);
        }

        public void onCardOrderChanged<T>(CardView c) where T : CardState
        {
            if (c == null)
                return;
            // Same idea within state T, but placeAllCardsInStateAround has no skip, so c gets a
            // destination as well.
            placeAllCardsInStateAround(typeof(T), c, placer.handParam.highlightSpacing);
        }

        #endregion INTERACTIONS
        #region VISUAL PART
        private void notifyRecentInteraction()
        {
            // Stopping every coroutine cancels the pending auto-hide and any layout that
            // onCardMouseExit delayed by one frame.
            StopAllCoroutines();
        }
        /// <summary>
        /// Notify that recent mouse interaction has been released.
        /// </summary>
        private void notifyEndInteraction()
        {
            // Stops the previous coroutine first, so the hide timer restarts from zero and
            // repeated calls do not stack timers.
            StopAllCoroutines();
            if (autoHide)
                StartCoroutine(hideCoroutine());
        }

        /// <summary>
        /// Shows the hangd.
        /// </summary>
        public void show(bool _autoHide = true, TweenCallback callback = null)
        {
            // Reactivates the GameObject if onHideDone deactivated it, and sets isHidden before
            // laying out. callback follows the last card's tween, or runs at once for an empty
            // hand.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            autoHide = _autoHide;
            isHidden = false;
            StopAllCoroutines();

            if (autoHide)
                StartCoroutine(hideCoroutine());

            placeAllCards(callback);
        }

        /// <summary>
        /// Hides the hand.
        /// </summary>
        public void hide(TweenCallback callback = null)
        {
            // The callback is stored and run by onHideDone once the last card's tween ends. With
            // an empty hand, placeAllCards calls onHideDone at once.
            onHideDoneCallback = callback;

            StopAllCoroutines();
            isHidden = true;
            placeAllCards(onHideDone);
            hidePhantomCard();
        }

        void onHideDone()
        {
            // Deactivating here, after the tweens end, lets the hide animation finish first.
            if (deactivateOnHide)
            {
                gameObject.SetActive(false);
            }
            if (onHideDoneCallback != null)
                onHideDoneCallback();
        }

        public void flip()
        {
            for (int i = 0; i < cards.Count; i++)
                cards[i].Flip();
        }
        public void shake(CardView cv, TweenCallback callback = null)
        {
            if (cv == null || !cards.Contains(cv))
                return;

            // While the phantom mirrors this card, only the phantom shakes, so the callback comes
            // from its animation.
            if (phantomCard != null && phantomCard.HoveredCard == cv)
            {
                phantomCard.Shake(callback);
                return;
            }

            cv.Shake(callback);
        }

        public void reorderCards(List<int> newOrder, TweenCallback callback = null)
        {
            // newOrder is applied by ListUtil.reorder, and draw orders and positions are refreshed
            // afterwards.
            ListUtil.reorder(cards, newOrder);
            replaceSiblingIndex();
            placeAllCards(callback);
        }
        public void reorderCardsInState<T>(List<int> newOrder, TweenCallback callback = null) where T : CardState
        {
            // The whole list is reordered, but only the cards in state T are re-placed.
            ListUtil.reorder(cards, newOrder);
            replaceSiblingIndex();
            placeAllCardsInState<T>(callback);
        }
        private IEnumerator placeAllCardsInStateCo(System.Type cardStateType, TweenCallback callback = null)
        {
            // Waits one frame before placing. An invalid type is skipped here, so unlike the
            // direct call it does not throw.
            yield return null;

            if(cardStateType != null && cardStateType.IsSubclassOf(typeof(CardState)))
                placeAllCardsInState(cardStateType, callback);
        }

        private IEnumerator placeAllCardsInStateCo<T>(TweenCallback callback = null) where T : CardState
        {
            yield return null;

            placeAllCardsInState<T>(callback);
        }
        private IEnumerator placeAllCardsCo(TweenCallback callback = null)
        {
            yield return null;
            placeAllCards(callback);
        }
        public void placeAllCards(TweenCallback callback = null)
        {
            // Each card gets slot i out of CardCount. Only the last card's SetDestination carries
            // the callback, and with zero cards the callback runs immediately.
            replaceSiblingIndex();

            if(CardCount == 0)
            {
                if (callback != null)
                    callback();
                return;
            }

            for (int i = 0; i < cards.Count; i++)
            {
                CardView cv = cards[i];

                Vector3 pos;
                Quaternion rot;
                Vector3 localScale;
                placer.getCardPosition(cv, i, CardCount, false, out pos, out localScale, out rot);

                if (i != cards.Count - 1)
                    cv.SetDestination(pos, localScale, rot, true);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }
        }

        private void placeAllCardsAround(CardView c, float spacing, TweenCallback callback = null, bool except = false)
        {
            StopCoroutine(placeAllCardsCo());

            if (c == null)
            {
                placeAllCards();
                return;
            }

            int rank = getRank(c);
            // A card that is not in this hand falls back to the normal layout.
            if(rank == -1 || cards.Count == 0)
            {
                placeAllCards();
                if (callback != null)
                    callback();
                return;
            }

            Vector3 pos;
            Quaternion rot;
            Vector3 localScale;
            for (int i = 0; i < cards.Count; i++)
            {
                CardView cv = cards[i];
                if (except && cv == c)
                    continue;
                
                // Cards before the anchor card shift left by spacing slots, cards after it shift
                // right, and the card itself keeps its slot. For example, spacing 0.5 at rank 2 of
                // 5 gives slots -0.5, 0.5, 2, 3.5 and 4.5.
                float decal = 0;
                if (i < rank)
                    decal = -spacing;
                else if (i > rank)
                    decal = spacing;
                placer.getCardPosition(cv, i + decal, CardCount, false, out pos, out localScale, out rot);

                if (i != cards.Count - 1)
                    cv.SetDestination(pos, localScale, rot, true);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }
        }

        private void placeAllCardsExcept(CardView c, TweenCallback callback = null)
        {
            if (cards.Count == 0)
            {
                if (callback != null)
                    callback();
                return;
            }

            Vector3 pos;
            Quaternion rot;
            Vector3 localScale;
            for (int i = 0; i < cards.Count; i ++)
            {

                CardView cv = cards[i];
                if (cv == c)
                    continue;

                // Slots are computed as if c were removed: cards after it move back one and the
                // total is CardCount - 1, so the rest close the gap. For example, with 4 cards and
                // c at rank 1, the others get slots 0, 1 and 2 of 3.
                placer.getCardPosition(cv, i < getRank(c) ? i : i - 1, CardCount - 1, false, out pos, out localScale, out rot);

                if (i != cards.Count - 1)
                    cv.SetDestination(pos, localScale, rot, true);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }
        }

        private void placeAllCardsInState<T>(TweenCallback callback = null) where T : CardState
        {
            StopCoroutine(placeAllCardsInStateCo<T>());
            placeAllCardsInState(typeof(T), callback);
        }

        private void placeAllCardsInState(System.Type type, TweenCallback callback = null)
        {
            if(type == null || !type.IsSubclassOf(typeof(CardState)))
                throw new System.ArgumentException("The given type is not a subclass of CardState");
           
            StopCoroutine(placeAllCardsInStateCo(type));

            Vector3 pos;
            Quaternion rot;
            Vector3 localScale;
            // Matches the exact type, in list order, and uses slots 0 to n-1 of n, so each state
            // group is spread on its own.
            List<CardView> targetCards = cards.Where(c => c.CurrentState.GetType() == type).ToList();

            int numberOfCardsInState = targetCards.Count;
            if(numberOfCardsInState == 0)
            {
                if (callback != null)
                    callback();
                return;
            }

            for (int i = 0; i < numberOfCardsInState; i++)
            {
                CardView cv = targetCards[i];

                placer.getCardPosition(cv, i, numberOfCardsInState, false, out pos, out localScale, out rot);

                if (i != numberOfCardsInState - 1)
                    cv.SetDestination(pos, localScale, rot, true);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }
        }

        private void placeAllCardsInStateAround(System.Type cardStateType, CardView hightlightedCard, float spacing, TweenCallback callback = null)
        {
            if (cardStateType == null || !cardStateType.IsSubclassOf(typeof(CardState)))
                throw new System.ArgumentException("cardStateType is not a subclass of CardState");

            // Without a highlighted card, the whole hand is re-laid out, not just the state group.
            if (hightlightedCard == null)
            {
                placeAllCards();
                return;
            }

            Vector3 pos;
            Quaternion rot;
            Vector3 localScale;
            List<CardView> targetCards = cards.Where(c => c.CurrentState.GetType() == cardStateType).ToList();

            if(!targetCards.Contains(hightlightedCard))
                placeAllCardsInState(cardStateType, callback);

            // Applies the same left and right shift as placeAllCardsAround, but within the group
            // of cards in the given state.
            int rank = targetCards.IndexOf(hightlightedCard);

            int numberOfCardsInState = targetCards.Count;
            for (int i = 0; i < numberOfCardsInState; i++)
            {
                CardView cv = targetCards[i];

                float decal = 0;
                if (i < rank)
                    decal = -spacing;
                else if (i > rank)
                    decal = spacing;
                placer.getCardPosition(cv, i + decal, numberOfCardsInState, false, out pos, out localScale, out rot);

                if (i != cards.Count - 1)
                    cv.SetDestination(pos, localScale, rot, true);
                else
                    cv.SetDestination(pos, localScale, rot, true, callback);
            }
        }

        private void setState<T>(CardView cv) where T : CardState
        {
            if (cv == null)
                return;

            // Builds T by reflection with the card as the only constructor argument. Activator
            // throws if T has no matching constructor.
            cv.CurrentState = (CardState)System.Activator.CreateInstance(typeof(T), new System.Object[] { cv });
        }

        private void setBaseState(CardView cv)
        {
            if (cv == null)
                return;

            // A non-interactable hand keeps its idle cards in CSInactive; otherwise the base state
            // is CSNormalHoverable.
            if (!isInteractable)
            {
                cv.CurrentState = new CSInactive(cv);
                return;
            }
            cv.CurrentState = new CSNormalHoverable(cv);

        }

        public bool isMouseInCardHandPanel()
        {
            // Tests the pointer against the hand anchor's rectangle using Camera.main.
            // hideCoroutine uses it to delay auto-hide while the pointer is over the hand.
            return RectTransformUtility.RectangleContainsScreenPoint(Placer.anchors.handAnchor, Input.mousePosition, Camera.main);
        }

        public IEnumerator hideCoroutine()
        {
            if (autoHide)
            {
                // Waits timeBeforeHidding seconds, then keeps waiting in steps of the same length
                // while the pointer is over the hand. For example, with 2 seconds and the pointer
                // leaving at 3 seconds, the hand folds at 4 seconds.
                do
                {
                    yield return new WaitForSeconds(paramEffect.timeBeforeHidding);
                }
                while (isMouseInCardHandPanel());

                isHidden = true;
                setAllCardsNormal();
                // The stored hide callback is cleared before placing, so onHideDone only applies
                // deactivateOnHide. FOLD is then sent with a null card.
                onHideDoneCallback = null;
                placeAllCards(onHideDone);

                sendEvent(CARD_EVENT.FOLD, null);
            }
        }

        public void movePhantomCard(Vector3 pos, Vector3 scale, Quaternion rot)
        {
            // Does nothing before the first hover has created the phantom.
            if (phantomCard == null)
                return;
            phantomCard.transform.rotation = rot;
            movePhantomCard(pos, scale);
        }

        public void movePhantomCard(Vector3 pos, Vector3 scale)
        {
            if (phantomCard == null)
                return;
            phantomCard.transform.position = pos;
            phantomCard.transform.localScale = scale;
        }

        public void hidePhantomCard()
        {
            if (phantomCard != null)
            {
                phantomCard.gameObject.SetActive(false);
                if (phantomCard.HoveredCard != null)
                    phantomCard.HoveredCard.SetTransparent(false);
            }
        }
        #endregion VISUAL PART
        public override string ToString()
        {
            return string.Format("[CardsHand: IsHidden={0}, autoHide={1}, CardCount={2}, IsDiscardingCard={3}, IsChoosingDrawCards={4}]", IsHidden, autoHide, CardCount, IsDiscarding, IsChoosingDrawCards);
        }

        /// <summary>
        /// Signature of OnCardEvent. sendEvent passes the event kind and the card involved, which
        /// is null for FOLD and can be null for COLLECTED.
        /// </summary>
        public delegate void onCardEventDelegate(CARD_EVENT _type, CardView _card);
        public onCardEventDelegate OnCardEvent;

        public CardView hoveredCardReorder;
        /// <summary>
        /// Checked by onDragExaminedCard before a card may enter CSDragged.
        /// </summary>
        public bool reorderable = false;
        /// <summary>
        /// Read by onHideDone after either hide or auto-hide finishes.
        /// </summary>
        public bool deactivateOnHide = false;
        public bool hoverToUnhide = false;
        public bool mobileDragUpToSelect = false;
    }
}
