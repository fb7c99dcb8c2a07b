/*
 * Holds a gold and victory point pair. Arithmetic operators build new instances, and the pair
 * converts to and from a string-keyed dictionary for saving.
 */
using System.Collections.Generic;
using System;

public class BasicResources
{
	#region Init
	public BasicResources()
	{
		gold = 0;
		victoryPoints = 0;
	}

	public BasicResources(int income, int victoryPoints)
	{
		gold = income;
		this.victoryPoints = victoryPoints;
	}

	/// <summary>
	/// A null original leaves both values at their default of 0.
	/// </summary>
	public BasicResources(BasicResources original) // copy constructor
	{
		if (original != null)
		{
			gold = original.gold;
			victoryPoints = original.victoryPoints;
		}
	}
	#endregion


	#region Properties
	public int gold
	{
		get;
		set;
	}

	public int victoryPoints
	{
		get;
		set;
	}

	public bool isEmpty
	{
		get { return gold == 0 && victoryPoints == 0; }
	}
	#endregion


	#region Operators
	/// <summary>
	/// Both operators throw on a null operand and return a fresh instance, leaving both arguments
	/// unchanged.
	/// </summary>
	public static BasicResources operator +(BasicResources b1, BasicResources b2)
	{
		if (b1 == null || b2 == null)
			throw new ArgumentNullException();

		return new BasicResources(b1.gold + b2.gold, b1.victoryPoints + b2.victoryPoints);
	}

	public static BasicResources operator -(BasicResources b1, BasicResources b2)
	{
		if (b1 == null || b2 == null)
			throw new ArgumentNullException();

		return new BasicResources(b1.gold - b2.gold, b1.victoryPoints - b2.victoryPoints);
	}
	#endregion


	#region Editor
	public override string ToString()
	{
		return string.Format("{0} $ - {1} VP", gold, victoryPoints);
	}
	#endregion


	#region Data serialization
	/// <summary>
	/// Gold is written under the "income" key, which is also the key fromDictionary reads it back
	/// from.
	/// </summary>
	public Dictionary<string, object> toDictionary()
	{
		return new Dictionary<string, object>
		{
			{"income", gold },
			{"victoryPoints", victoryPoints }
		};
	}

	public bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
			return false;
		
		// Each read passes the field's current value as its second argument. A null dictionary
		// returns false before any field is touched.
		gold = parser.GetInt32("income", gold);
		victoryPoints = parser.GetInt32("victoryPoints", victoryPoints);

		return true;
	}
	#endregion
}
