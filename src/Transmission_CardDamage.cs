/*
 * Describes damage a card deals, either to one unit or to a stack split by a loss distribution.
 * Each struct has two constructors. Without a dice value, withDiceRoll is false and diceValue is
 * -1; with one, withDiceRoll is true and the roll is stored.
 */
using System;

public struct CardUnitDamage
{
	public Guid cardId;
	public Unit unit;
	public int damages;
	public bool withDiceRoll;
	public int diceValue;

	public CardUnitDamage(Guid cardId, Unit unit, int damages)
	{
		this.cardId = cardId;
		this.unit = unit;
		this.damages = damages;
		this.withDiceRoll = false;
		this.diceValue = -1;
	}

	public CardUnitDamage(Guid cardId, Unit unit, int damages, int dice)
	{
		this.cardId = cardId;
		this.unit = unit;
		this.damages = damages;
		this.withDiceRoll = true;
		this.diceValue = dice;
	}
}

public struct CardStackDamage
{
	public Guid cardId;
	public UnitStackList stack;
	public int totalDamages;
	public bool withDiceRoll;
	public int diceValue;
	public LossDistribution lossDistrib;

	public CardStackDamage(Guid cardId, UnitStackList stack, int damages, LossDistribution lossDistrib)
	{
		this.cardId = cardId;
		this.stack = stack;
		this.totalDamages = damages;
		this.withDiceRoll = false;
		this.diceValue = -1;
		this.lossDistrib = lossDistrib;
	}

	public CardStackDamage(Guid cardId, UnitStackList stack, int damages, LossDistribution lossDistrib, int dice)
	{
		this.cardId = cardId;
		this.stack = stack;
		this.totalDamages = damages;
		this.withDiceRoll = true;
		this.diceValue = dice;
		this.lossDistrib = lossDistrib;
	}
}
