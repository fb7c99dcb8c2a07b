/*
 * Holds the result of a game event effect as one feedback record: a feedback kind, the effect that
 * produced it, two integers and an optional list of target objects. Only the list-taking
 * constructor can set targetObjects. It checks the list's item type against the feedback kind and
 * keeps the list only if the check passes, so targetObjects is either null or a list that passed.
 * The overloads that add integers chain to a simpler constructor first and then overwrite value or
 * value2, so the list check always runs before the integers are set.
 */
using System.Collections;

public class GEEFeedback
{
	public GEEFeedbackType	type { get; protected set; }
	/// <summary>
	/// Null unless the list constructor accepted a list; the setter is protected, so outside code
	/// cannot replace it after construction.
	/// </summary>
	public IList			targetObjects { get; protected set; }
	/// <summary>
	/// Zero unless a constructor that takes a value was used.
	/// </summary>
	public int				value { get; protected set; }
	public int				value2 { get; protected set; }
	/// <summary>
	/// A public field rather than a protected-set property, so callers can reassign it after
	/// construction.
	/// </summary>
	public GameEventEffect  effect;


	public GEEFeedback(GEEFeedbackType type, GameEventEffect effect)
	{
		this.effect = effect;
		this.type			= type;
		this.targetObjects	= null;
		this.value			= 0;
		this.value2			= 0;
	}


	public GEEFeedback(GEEFeedbackType type, int value, GameEventEffect effect)
	{
		this.type		= type;
		targetObjects	= null;
		this.value		= value;
		value2			= 0;
		this.effect = effect;
	}


	/// <summary>
	/// Chains to the (type, value, effect) constructor and then sets value2; for example (type, 3,
	/// 5, e) yields value 3, value2 5 and no targets.
	/// </summary>
	public GEEFeedback(GEEFeedbackType type, int value, int value2, GameEventEffect effect)
		: this(type, value, effect)
	{
		this.value2 = value2;
	}


	public GEEFeedback(GEEFeedbackType type, IList objects, GameEventEffect effect)
	{
		this.type		= type;
		value			= 0;
		value2			= 0;
		targetObjects	= null;
		this.effect = effect;
		// A null list is not an error; the record is built with no targets.
		if (objects == null) return;

		System.Type itemType = ListUtil.itemType(objects);
		// When ListUtil reports no item type, the list is dropped and targetObjects stays null.
		if (itemType == null) return;

		// Each case either accepts any item type by breaking, or returns early on a mismatch,
		// which leaves targetObjects null. Kinds not listed here reach default and accept the list
		// as is.
		switch (type)
		{
			case GEEFeedbackType.None:
				break;

			case GEEFeedbackType.CreateAnchorUnitView:
				break;

			case GEEFeedbackType.CanceledCards:
				if (itemType != typeof(Card) )
					return;
				break;

			case GEEFeedbackType.CanceledEvents:
				if (itemType != typeof(ScenarioEvent))
					return;
				break;

			case GEEFeedbackType.ConvertedStructures:
				break;

			case GEEFeedbackType.ConvertedUnits:
				// Besides holding UnitStack items, the list must have exactly two entries; three
				// stacks or one stack are rejected.
				if (itemType != typeof(UnitStack) || objects.Count != 2)
					return;
				break;

			case GEEFeedbackType.CreateStructure:
				break;

			case GEEFeedbackType.DiscardOpponentCards:
				if (itemType != typeof(NationSide))
					return;
				break;

			case GEEFeedbackType.ExamineOpponentStacks:
				if (itemType != typeof(NationSide))
					return;
				break;

			case GEEFeedbackType.SeeOpponentsHand:
				if (itemType != typeof(NationSide))
					return;
				break;

			case GEEFeedbackType.RemovedCards:
				if (itemType != typeof(Card))
					return;
				break;

			case GEEFeedbackType.RemovedUnits:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.RemoveStructures:
				break;

			case GEEFeedbackType.ResourceChange:
				if (itemType != typeof(Player))
					return;
				break;

			case GEEFeedbackType.TeleportUnits:
				break;

			case GEEFeedbackType.UpdateRegionStacks:
				if (itemType != typeof(Region))
					return;
				break;

			case GEEFeedbackType.StructureCloseAccess:
				break;

			case GEEFeedbackType.TensionIndexChange:
				break;

			case GEEFeedbackType.DamagedUnits:
				if (itemType != typeof(CardUnitDamage))
					return;
				break;

			case GEEFeedbackType.DamagedStacks:
				if (itemType != typeof(CardStackDamage))
					return;
				break;

			case GEEFeedbackType.UnitsHealed:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.UnitCostChangedSet:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.UnitCostChangedAdd:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.UnitCostChangedPercent:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.AllowedRegions:
				if (itemType != typeof(Region))
					return;
				break;

			case GEEFeedbackType.ForbiddenRegions:
				if (itemType != typeof(Region))
					return;
				break;

			case GEEFeedbackType.UnitsMPChanged:
				break;

			case  GEEFeedbackType.SetLocomotionType:
				break;

			case  GEEFeedbackType.UnitsLocked:
				if (itemType != typeof(Unit))
					return;
				break;

			case GEEFeedbackType.DisplayMessage:
				break;

			case GEEFeedbackType.HideMessage:
				break;

			case GEEFeedbackType.ReplaceBattleLeader:
				break;

			case GEEFeedbackType.GameDurationChanged:
				break;

			case GEEFeedbackType.StopBattleCardPlay:
				break;

			case GEEFeedbackType.StopSiegeCardPlay:
				break;

			case GEEFeedbackType.FriendlyFire:
				break;

			case GEEFeedbackType.MultiStackAttack:
				if (itemType != typeof(Region))
					return;
				break;

			case GEEFeedbackType.OneWayDirection:
				break;

			case GEEFeedbackType.SideBlockPortSupply:
				break;

			default:
				break;
		}

		// Reached only when no case returned early.
		targetObjects = objects;
	}


	public GEEFeedback(GEEFeedbackType _type, IList objects, int value, GameEventEffect effect)
		: this(_type, objects, effect)
	{
		// Set after the chained list check, so value is kept even when the list was rejected.
		this.value = value;


	}


	public GEEFeedback(GEEFeedbackType _type, IList objects, int value, int value2, GameEventEffect effect)
		: this(_type, objects, value, effect)
	{
		// Chains through the single-value list constructor, so the list check and value are
		// applied before value2.
		this.value2 = value2;
	}
}
