/*
 * Base for the conditions attached to game events. Each subclass reads its settings in
 * fromDictionary, turns ids into scenario objects in updateIdModels, and answers evaluate for a
 * card's side, the scenario and, where relevant, a battle. The static table pairs each condition
 * type value with its implementing class. ToString lists a condition's public properties through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class GameEventCondition
{
	/// <summary>
	/// Filled once by the static constructor before the class is first used. NationsInBattle maps
	/// to NationsInStackCond and UnitInBattle maps to UnitsInBattleCond.
	/// </summary>
	public static readonly Dictionary<GameEventConditionType, Type> cardConditionsTypeMapping;

	public bool whileCardIsActive { get; set; }

	public abstract bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc);

	public virtual void OnTurnChanged()
	{
	}

	/// <summary>
	/// The default accepts any non-null dictionary and reads nothing. The subclasses shown call it
	/// first and then read their own keys.
	/// </summary>
	public virtual bool fromDictionary(Dictionary<string, object> parser)
	{
		return parser != null;
	}

	public virtual void updateIdModels(ScenarioController sc)
	{
	}

	/// <summary>
	/// Produces "Type = &lt;class&gt;" and then one "Name = value" line per public property, such
	/// as "anywhere = False". Unset references print "null", and value-type properties are read
	/// through GetValue twice.
	/// </summary>
	public override string ToString()
	{
		string text = "Type = " + ((base.GetType() != null) ? base.GetType().ToString() : null) + "\n";
		foreach (PropertyInfo propertyInfo in base.GetType().GetProperties())
		{
			if (propertyInfo.PropertyType.IsValueType)
			{
				text = text + propertyInfo.Name + " = " + ((propertyInfo.GetValue(this, null) != null) ? propertyInfo.GetValue(this, null).ToString() : null) + "\n";
			}
			else
			{
				object value = propertyInfo.GetValue(this, null);
				if (value != null)
				{
					text = text + propertyInfo.Name + " = " + value.ToString() + "\n";
				}
				else
				{
					text = text + propertyInfo.Name + " = null\n";
				}
			}
		}
		return text;
	}

	static GameEventCondition()
	{
		Dictionary<GameEventConditionType, Type> dictionary = new Dictionary<GameEventConditionType, Type>();
		dictionary.Add(GameEventConditionType.BattleInZone, typeof(BattleInZoneCond));
		dictionary.Add(GameEventConditionType.BesiegedStructure, typeof(BesiegedStructureCond));
		dictionary.Add(GameEventConditionType.MapControl, typeof(MapControlCond));
		dictionary.Add(GameEventConditionType.NationsInBattle, typeof(NationsInStackCond));
		dictionary.Add(GameEventConditionType.OccurredEvents, typeof(OccurredEventsCond));
		dictionary.Add(GameEventConditionType.OpponentIdentity, typeof(OpponentIdentityCond));
		dictionary.Add(GameEventConditionType.PlayedCards, typeof(PlayedCardsCond));
		dictionary.Add(GameEventConditionType.PlayerRole, typeof(PlayerRoleCond));
		dictionary.Add(GameEventConditionType.Random, typeof(RandomCond));
		dictionary.Add(GameEventConditionType.ResourceLevel, typeof(ResourceLevelCond));
		dictionary.Add(GameEventConditionType.StructureExistence, typeof(StructureExistenceCond));
		dictionary.Add(GameEventConditionType.TensionIndex, typeof(TensionIndexCond));
		dictionary.Add(GameEventConditionType.TurnList, typeof(TurnListCond));
		dictionary.Add(GameEventConditionType.TurnNumber, typeof(TurnNumberCond));
		dictionary.Add(GameEventConditionType.UnitExistence, typeof(UnitExistenceCond));
		dictionary.Add(GameEventConditionType.UnitInBattle, typeof(UnitsInBattleCond));
		dictionary.Add(GameEventConditionType.VPLevel, typeof(VPLevelCond));
		dictionary.Add(GameEventConditionType.Victory, typeof(VictoryCond));
		GameEventCondition.cardConditionsTypeMapping = dictionary;
	}
}
