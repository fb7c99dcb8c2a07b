/*
 * Holds an ordered list of Card objects and builds filtered decks from it by effect, status, side,
 * playability and drawability. Each filter returns a new CardDeck filled through addCard and
 * leaves the source deck unchanged. addCard refuses a card whose id is already present, so decks
 * built that way hold each id once. Reads go through the indexer, which returns null for an index
 * out of range. The shuffle, reorder, remove and updateIdModels members change the backing list in
 * place, and updateIdModels swaps each card for the scenario's card with the same id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CardDeck : IEnumerable
{
	/// <summary>
	/// Backing list in deck order. Every constructor sets it to a non-null list, and updateIdModels
	/// replaces it with a new one.
	/// </summary>
	protected List<Card> pCards;

	public CardDeck()
	{
		this.pCards = new List<Card>();
	}

	/// <summary>
	/// Copies the list of references, so both decks share the same Card objects. A null deck, or
	/// one without a list, gives an empty deck.
	/// </summary>
	public CardDeck(CardDeck original)
	{
		if (original != null && original.pCards != null)
		{
			this.pCards = new List<Card>(original.pCards);
			return;
		}
		this.pCards = new List<Card>();
	}

	/// <summary>
	/// Copies the given list as it is, without the id check that addCard applies, so duplicate ids
	/// in it are kept.
	/// </summary>
	public CardDeck(List<Card> cards)
	{
		if (cards != null)
		{
			this.pCards = new List<Card>(cards);
			return;
		}
		this.pCards = new List<Card>();
	}

	public int count
	{
		get
		{
			if (this.pCards != null)
			{
				return this.pCards.Count;
			}
			return 0;
		}
	}

	public bool hasPlayableCards
	{
		get
		{
			if (this.pCards == null)
			{
				return false;
			}
			for (int i = 0; i < this.pCards.Count; i++)
			{
				if (this.pCards[i].IsPlayable)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Matches by id rather than by object, so a different Card object with the same id counts as
	/// present.
	/// </summary>
	public bool contains(Card card)
	{
		int total = this.count;
		for (int i = 0; i < total; i++)
		{
			if (card.id == this[i].id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null for an empty deck. Otherwise it returns the card at a random index, passing 0
	/// and count - 1 as the bounds to SystemUtil.randomRange.
	/// </summary>
	public Card getRandomCard()
	{
		if (ListUtil.isNullOrEmpty(this.pCards))
		{
			return null;
		}
		return this[SystemUtil.randomRange(0, this.count - 1)];
	}

	public void shuffle()
	{
		if (ListUtil.isNullOrEmpty(this.pCards))
		{
			return;
		}
		ListUtil.shuffle<Card>(this.pCards);
	}

	/// <summary>
	/// An empty deck is left alone. The reordering itself is done in place on the backing list by
	/// ListUtil, and the two reorder methods below follow the same pattern.
	/// </summary>
	public void shuffleEnd(int nLast)
	{
		if (ListUtil.isNullOrEmpty(this.pCards))
		{
			return;
		}
		ListUtil.shuffleEnd<Card>(this.pCards, nLast);
	}

	public void reorder(List<int> newOrder)
	{
		if (ListUtil.isNullOrEmpty(this.pCards))
		{
			return;
		}
		ListUtil.reorder<Card>(this.pCards, newOrder);
	}

	public void reorderEnd(List<int> newOrder)
	{
		if (ListUtil.isNullOrEmpty(this.pCards))
		{
			return;
		}
		ListUtil.reorderEnd<Card>(this.pCards, newOrder);
	}

	public List<Card> ToList()
	{
		return new List<Card>(this.pCards);
	}

	/// <summary>
	/// Adds each card as an AbstractGameEvent, in deck order.
	/// </summary>
	public List<AbstractGameEvent> ToGameEvents()
	{
		List<AbstractGameEvent> list = new List<AbstractGameEvent>();
		int total = this.count;
		for (int i = 0; i < total; i++)
		{
			list.Add(this[i]);
		}
		return list;
	}

	public Card[] ToArray()
	{
		return this.pCards.ToArray();
	}

	/// <summary>
	/// With onlyActive set, a card must be active and must also pass HasEffect with the same flag.
	/// With it clear, any card holding the effect is taken.
	/// </summary>
	public CardDeck withEffect(GameEventEffectType effectType, bool onlyActive = false)
	{
		CardDeck cardDeck = new CardDeck();
		for (int i = 0; i < this.pCards.Count; i++)
		{
			Card card = this.pCards[i];
			if ((!onlyActive || card.IsActive) && card.HasEffect(effectType, onlyActive))
			{
				cardDeck.addCard(card, -1);
			}
		}
		return cardDeck;
	}

	public CardDeck withoutEffect(GameEventEffectType effectType, bool onlyActive)
	{
		CardDeck cardDeck = new CardDeck();
		for (int i = 0; i < this.pCards.Count; i++)
		{
			Card card = this.pCards[i];
			if (card != null && card.HasNoEffectOfType(effectType, onlyActive))
			{
				cardDeck.addCard(card, -1);
			}
		}
		return cardDeck;
	}

	public CardDeck withoutTutorial()
	{
		CardDeck cardDeck = new CardDeck();
		for (int i = 0; i < this.pCards.Count; i++)
		{
			Card card = this.pCards[i];
			if (card != null && !card.Tutorial)
			{
				cardDeck.addCard(card, -1);
			}
		}
		return cardDeck;
	}

	/// <summary>
	/// Combines per-effect filters. An empty list gives an empty deck, and a null list throws.
	/// </summary>
	public CardDeck withEffects(List<GameEventEffectType> effectTypes, BinaryOperator op, bool onlyActive)
	{
		if (effectTypes == null)
		{
			throw new ArgumentNullException();
		}
		CardDeck cardDeck = new CardDeck();
		CardDeck excluded = new CardDeck();
		if (effectTypes.Count > 0)
		{
			cardDeck.addCards(this.withEffect(effectTypes[0], onlyActive));
			for (int i = 1; i < effectTypes.Count; i++)
			{
				switch (op)
				{
				// AND narrows the running result, so only cards with every listed effect remain.
				case BinaryOperator.AND:
					cardDeck = cardDeck.withEffect(effectTypes[i], onlyActive);
					break;

				// OR adds to the running result, and addCards skips ids already present, so a card
				// with two listed effects appears once.
				case BinaryOperator.OR:
					cardDeck.addCards(this.withEffect(effectTypes[i], onlyActive));
					break;

				// XOR keeps cards that have exactly one listed effect. For example, with effects
				// A, B and C, a card with A and C is kept through B, then excluded at C. A card
				// with only B is added at B and stays.
				case BinaryOperator.XOR:
				{
					CardDeck matching = this.withEffect(effectTypes[i], onlyActive);
					CardDeck previous = new CardDeck(cardDeck);
					cardDeck.clear();
					for (int j = 0; j < previous.count; j++)
					{
						Card item = previous[j];
						// A card in the running result that also has this effect leaves matching
						// and moves to excluded, so no later effect can add it back.
						if (!matching.contains(item) && !excluded.contains(item))
						{
							cardDeck.addCard(item, -1);
						}
						else if (matching.contains(item))
						{
							matching.removeCard(item);
							excluded.addCard(item, -1);
						}
					}
					// Cards with this effect that were neither in the running result nor excluded
					// join it.
					for (int k = 0; k < matching.count; k++)
					{
						Card item = matching[k];
						if (!excluded.contains(item))
						{
							cardDeck.addCard(item, -1);
						}
					}
					break;
				}
				}
			}
		}
		return cardDeck;
	}

	/// <summary>
	/// Applies withoutEffect once per type, so a card survives only if it lacks every listed
	/// effect. The loop stops as soon as nothing is left, and an empty list gives a copy of the
	/// whole deck.
	/// </summary>
	public CardDeck withoutEffects(List<GameEventEffectType> effectTypes, bool onlyActive)
	{
		if (effectTypes == null)
		{
			throw new ArgumentNullException();
		}
		CardDeck cardDeck = new CardDeck(this);
		for (int i = 0; i < effectTypes.Count; i++)
		{
			cardDeck = cardDeck.withoutEffect(effectTypes[i], onlyActive);
			if (cardDeck.count == 0)
			{
				break;
			}
		}
		return cardDeck;
	}

	/// <summary>
	/// None returns a copy with every card. Active and Inactive filter on IsActive and skip null
	/// entries.
	/// </summary>
	public CardDeck withStatus(CardStatus status)
	{
		if (status == CardStatus.None)
		{
			return new CardDeck(this);
		}
		CardDeck cardDeck = new CardDeck();
		for (int i = 0; i < this.pCards.Count; i++)
		{
			Card card = this.pCards[i];
			if (card != null)
			{
				if (status == CardStatus.Active && card.IsActive)
				{
					cardDeck.addCard(card, -1);
				}
				else if (status == CardStatus.Inactive && !card.IsActive)
				{
					cardDeck.addCard(card, -1);
				}
			}
		}
		return cardDeck;
	}

	/// <summary>
	/// A null side gives an empty deck. Otherwise cards are matched by comparing Side with ==.
	/// </summary>
	public CardDeck withSide(NationSide side)
	{
		CardDeck cardDeck = new CardDeck();
		if (side != null)
		{
			for (int i = 0; i < this.pCards.Count; i++)
			{
				Card card = this.pCards[i];
				if (card.Side == side)
				{
					cardDeck.addCard(card, -1);
				}
			}
		}
		return cardDeck;
	}

	/// <summary>
	/// A card qualifies only if it can be drawn, is not already in hand and is not active.
	/// </summary>
	public CardDeck drawable()
	{
		CardDeck cardDeck = new CardDeck();
		int total = this.count;
		for (int i = 0; i < total; i++)
		{
			Card card = this[i];
			if (card != null && card.canBeDrawn && !card.inHand && !card.IsActive)
			{
				cardDeck.addCard(card, -1);
			}
		}
		return cardDeck;
	}

	public CardDeck withoutSide(NationSide side)
	{
		CardDeck cardDeck = new CardDeck();
		if (side != null)
		{
			for (int i = 0; i < this.pCards.Count; i++)
			{
				Card card = this.pCards[i];
				if (card.Side != side)
				{
					cardDeck.addCard(card, -1);
				}
			}
		}
		return cardDeck;
	}

	public CardDeck withPlayability(bool playable)
	{
		CardDeck cardDeck = new CardDeck();
		for (int i = 0; i < this.pCards.Count; i++)
		{
			Card card = this.pCards[i];
			if (card.IsPlayable == playable)
			{
				cardDeck.addCard(card, -1);
			}
		}
		return cardDeck;
	}

	public bool hasForcedPlayCards
	{
		get
		{
			int total = this.count;
			for (int i = 0; i < total; i++)
			{
				Card card = this[i];
				if (card != null && card.IsPlayable && card.playedUponDrawRule)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// An empty deck gives false. Otherwise the result is true only when no non-null card has a
	/// LastPlayTurn of -1, so a deck holding only null entries counts as all played.
	/// </summary>
	public bool allPlayed
	{
		get
		{
			if (this.count == 0)
			{
				return false;
			}
			for (int i = 0; i < this.count; i++)
			{
				Card card = this[i];
				if (card != null)
				{
					if (card.LastPlayTurn == -1)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Collects the same cards that hasForcedPlayCards tests for: playable cards with
	/// playedUponDrawRule set.
	/// </summary>
	public CardDeck forcedPlayCards
	{
		get
		{
			CardDeck cardDeck = new CardDeck();
			int total = this.count;
			for (int i = 0; i < total; i++)
			{
				Card card = this[i];
				if (card != null)
				{
					if (card.IsPlayable)
					{
						if (card.playedUponDrawRule)
						{
							cardDeck.addCard(card, -1);
						}
					}
				}
			}
			return cardDeck;
		}
	}

	/// <summary>
	/// Collects drawable cards that also have forceDrawOnTurn set. Unlike drawable, hand and active
	/// state are not checked.
	/// </summary>
	public CardDeck forcedDrawCards
	{
		get
		{
			CardDeck cardDeck = new CardDeck();
			int total = this.count;
			for (int i = 0; i < total; i++)
			{
				Card card = this[i];
				if (card != null)
				{
					if (card.canBeDrawn)
					{
						if (card.forceDrawOnTurn)
						{
							cardDeck.addCard(card, -1);
						}
					}
				}
			}
			return cardDeck;
		}
	}

	/// <summary>
	/// Any index below 0 or at or past count gives null instead of an exception.
	/// </summary>
	public Card this[int index]
	{
		get
		{
			if (index < 0 || index >= this.count)
			{
				return null;
			}
			return this.pCards[index];
		}
	}

	/// <summary>
	/// Relies on the list's own equality for Card, not the id comparison used by contains. A result
	/// of -1 means the card is null or not found.
	/// </summary>
	public int indexOf(Card card)
	{
		if (card == null || !this.pCards.Contains(card))
		{
			return -1;
		}
		return this.pCards.IndexOf(card);
	}

	/// <summary>
	/// A card whose id is already present is ignored. A non-negative pos inserts at that index,
	/// clamped to the end, so pos 10 in a 3-card deck inserts at index 3. A negative pos appends.
	/// </summary>
	public void addCard(Card card, int pos = -1)
	{
		if (this.contains(card) || card == null)
		{
			return;
		}
		if (pos >= 0)
		{
			int index = Math.Min(pos, this.pCards.Count);
			this.pCards.Insert(index, card);
			return;
		}
		this.pCards.Add(card);
	}

	public void addCards(CardDeck cards)
	{
		if (cards == null)
		{
			return;
		}
		int total = cards.count;
		for (int i = 0; i < total; i++)
		{
			if (!this.contains(cards[i]))
			{
				this.addCard(cards[i], -1);
			}
		}
	}

	public void addCards(List<Card> cards)
	{
		if (cards == null)
		{
			return;
		}
		int count = cards.Count;
		for (int i = 0; i < count; i++)
		{
			if (!this.contains(cards[i]))
			{
				this.addCard(cards[i], -1);
			}
		}
	}

	public void removeAll(Predicate<Card> match)
	{
		if (ListUtil.isNotEmpty<Card>(this.pCards))
		{
			this.pCards.RemoveAll(match);
		}
	}

	/// <summary>
	/// Removes only the first card with a matching id. Setting total to i ends the loop right after
	/// RemoveAt, which also stops it from reading the shortened list.
	/// </summary>
	public void removeCard(Card card)
	{
		int total = this.count;
		for (int i = 0; i < total; i++)
		{
			if (card.id == this[i].id)
			{
				this.pCards.RemoveAt(i);
				total = i;
			}
		}
	}

	/// <summary>
	/// For each non-null card in cards, removes the first card here with the same id. A null or
	/// empty argument changes nothing.
	/// </summary>
	public void removeCards(CardDeck cards)
	{
		if (Util.isNullOrEmpty(cards))
		{
			return;
		}
		for (int i = 0; i < cards.count; i++)
		{
			Card cardContext = cards[i];
			if (cardContext != null)
			{
				if (this.contains(cardContext))
				{
					this.removeCard(cardContext);
				}
			}
		}
	}

	/// <summary>
	/// Copies this deck and drops every card whose id is absent from deck, so this deck's order is
	/// kept. A null or empty deck gives an empty result.
	/// </summary>
	public CardDeck commonCards(CardDeck deck)
	{
		CardDeck cardDeck;
		if (Util.isNotEmpty(deck))
		{
			cardDeck = new CardDeck(this);
			cardDeck.removeAll((Card c) => !deck.contains(c));
		}
		else
		{
			cardDeck = new CardDeck();
		}
		return cardDeck;
	}

	public void clear()
	{
		this.pCards.Clear();
	}

	/// <summary>
	/// Counts by canBeDrawn alone, so cards in hand or active are included, unlike in drawable.
	/// </summary>
	public int drawableCount
	{
		get
		{
			int total = this.count;
			int result = 0;
			for (int i = 0; i < total; i++)
			{
				if (this[i].canBeDrawn)
				{
					result++;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Counts cards with canBePurchased set, the same test purchasableCount uses.
	/// </summary>
	public int buyableCount
	{
		get
		{
			int total = this.count;
			int result = 0;
			for (int i = 0; i < total; i++)
			{
				if (this[i].canBePurchased)
				{
					result++;
				}
			}
			return result;
		}
	}

	public int purchasableCount
	{
		get
		{
			int total = this.count;
			int result = 0;
			for (int i = 0; i < total; i++)
			{
				if (this[i].canBePurchased)
				{
					result++;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Stores the Card objects themselves, in order, under the "cards" key, without converting
	/// them.
	/// </summary>
	public Dictionary<string, object> toDictionary()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		List<object> list = new List<object>();
		int total = this.count;
		for (int i = 0; i < total; i++)
		{
			list.Add(this.pCards[i]);
		}
		dictionary["cards"] = list;
		list = null;
		return dictionary;
	}

	/// <summary>
	/// Reads nothing and only reports whether a dictionary was given.
	/// </summary>
	public bool fromDictionary(Dictionary<string, object> parser)
	{
		return parser != null;
	}

	/// <summary>
	/// Rebuilds the list with the scenario's Card for each id. Null entries, and ids that the
	/// scenario lookup returns null for, are dropped. Nothing changes without a controller.
	/// </summary>
	public void updateIdModels(ScenarioController sc)
	{
		if (sc == null || this.pCards == null)
		{
			return;
		}
		int total = this.count;
		List<Card> list = new List<Card>();
		for (int i = 0; i < total; i++)
		{
			Card card = this[i];
			if (card != null)
			{
				card = sc.Cards[card.id];
				if (card != null)
				{
					list.Add(card);
				}
			}
		}
		this.pCards = list;
	}

	/// <summary>
	/// Cards named A and B give "[CardDeck: count=2 cards=A; B; ]". Null entries are counted but
	/// not named.
	/// </summary>
	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!ListUtil.isNullOrEmpty(this.pCards))
		{
			int count = this.pCards.Count;
			for (int i = 0; i < count; i++)
			{
				Card card = this.pCards[i];
				if (card != null)
				{
					stringBuilder.AppendFormat("{0}; ", card.name);
				}
			}
		}
		return string.Format("[CardDeck: count={0} cards={1}]", this.count, stringBuilder.ToString());
	}

	/// <summary>
	/// Enumerates the backing list directly, so changing the deck during a foreach makes the
	/// enumerator throw.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		return this.pCards.GetEnumerator();
	}
}
