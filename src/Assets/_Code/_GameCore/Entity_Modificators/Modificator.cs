/*
 * Describes one game effect: its effect kind, category, duration, phase, a numeric value, an
 * optional origin object and optional lists of GUIDs and strings. Each constructed instance gets a
 * fresh Guid, and that Guid alone decides equality. The many constructor overloads turn bool, int
 * and float values into a double and end in one base constructor, which also records the
 * scenario's current turn. Static tables group effect types by battle role and combat domain, and
 * by movement, morale, side attack and side morale. Static helpers read those tables to list the
 * CF effect types for a role and domain, or to map effect types to and from a domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Being a struct, a Modificator is copied on assignment. Such copies keep the same id and share
/// the refIds and strings lists and the originObject reference. The copy constructor is different:
/// it issues a new id and new lists.
/// </summary>
[Serializable]
public struct Modificator
{
    /// <summary>
    /// Identity used by ==, !=, Equals and GetHashCode. Every constructor assigns Guid.NewGuid(),
    /// directly or through chaining, so only default(Modificator) carries Guid.Empty.
    /// </summary>
    public readonly Guid id;
    public readonly ModificatorDurationType duration;
    public readonly ModificatorEffectType effect;
    public readonly ModificatorType type;
    public readonly GamePhaseType phase;
    /// <summary>
    /// Not readonly, unlike the fields around it, so SetOriginObject can replace it after
    /// construction. It may be null, and originObjectId then yields Guid.Empty.
    /// </summary>
    public CoreModel originObject;
    /// <summary>
    /// Stored as a double whichever overload built it: bool becomes 1 or 0, and int and float are
    /// widened. The valueAs helpers read it back in other forms.
    /// </summary>
    public readonly double value;
    public readonly string description;
    /// <summary>
    /// Null unless a constructor that takes a Guid list receives a non-null one. Constructors copy
    /// the passed list, so later changes to the caller's list do not reach this field.
    /// </summary>
    public readonly List<Guid> refIds;
    /// <summary>
    /// Null unless a string list was passed. Like refIds, it is copied on construction, so the
    /// caller's list and this one are independent.
    /// </summary>
    public readonly List<string> strings;
    public readonly bool isInternal;

    // For units only: Can unit be removed before new turn?
    public bool removable;
    // For units only: At which turn does the modificator has been created?
    public int turn;

    /// <summary>
    /// Role, then domain, then list of effect types; read by cfModificatorEffectTypesFor and
    /// isCombatModificator. Both holds types that apply to either side, and Attacker and Defender
    /// add side-specific ones. Every role has keys for All, Air, Land, Sea and Space but none for
    /// None, and several domain lists are empty. AirToLandOrSeaCFModifier sits under both Both Land
    /// and Both Sea. SupplyDefenseCFPenalty sits under both Defender All and Defender Space.
    /// </summary>
    private static Dictionary<BattleRole, Dictionary<DomainType, List<ModificatorEffectType>>> combatModificators = new Dictionary<BattleRole, Dictionary<DomainType, List<ModificatorEffectType>>>()
    {
        { BattleRole.Both, new Dictionary<DomainType, List<ModificatorEffectType>>() {
            { DomainType.All, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.BoosterCFModifier,
                    ModificatorEffectType.CavalryCFModifier,
                    ModificatorEffectType.ConnectionCFModifier,
                    ModificatorEffectType.EntrenchmentCFModifier,
                    ModificatorEffectType.GradePenalty,
                    ModificatorEffectType.LeaderMoraleCFModifier,
                    ModificatorEffectType.MissileCFModifier,
                    ModificatorEffectType.MultiRegionCFModifier,
                    ModificatorEffectType.TacticalCFModifier,
                    ModificatorEffectType.TerrainCFModifier,
                    ModificatorEffectType.VoluntaryRetreatCFModifier
                }
            },
            { DomainType.Air, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.CardAirCFModifier,
                    ModificatorEffectType.CardAirCFModifierMainRound,
                    ModificatorEffectType.AACFModifier,
                    ModificatorEffectType.DogfightCFModifier,
                }
            },
            { DomainType.Land, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.AirToLandOrSeaCFModifier,
                    ModificatorEffectType.CardLandCFModifier,
                    ModificatorEffectType.CardLandCFModifierMainRound
                }
            },
            { DomainType.Sea, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.AirToLandOrSeaCFModifier,
                    ModificatorEffectType.CardSeaCFModifier,
                    ModificatorEffectType.CardSeaCFModifierMainRound
                }
            },
            { DomainType.Space, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.CardSpaceCFModifier,
                    ModificatorEffectType.CardSpaceCFModifierMainRound
                }
            }
        }},
        { BattleRole.Attacker, new Dictionary<DomainType, List<ModificatorEffectType>>() {
            { DomainType.All, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.AssaultAttackCFModifier,
                    ModificatorEffectType.SupplyAttackCFPenalty
                }
            },
            { DomainType.Air, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.BombingCFModifier,
                }
            },
            { DomainType.Land, new List<ModificatorEffectType>()
            },
            { DomainType.Sea, new List<ModificatorEffectType>()
            },
            { DomainType.Space, new List<ModificatorEffectType>()
            }
        }},
        { BattleRole.Defender, new Dictionary<DomainType, List<ModificatorEffectType>>() {
            { DomainType.All, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.AssaultDefenseCFModifier,
                    ModificatorEffectType.SupplyDefenseCFPenalty
                }
            },
            { DomainType.Air, new List<ModificatorEffectType>()
            },
            { DomainType.Land, new List<ModificatorEffectType>()
            },
            { DomainType.Sea, new List<ModificatorEffectType>()
            },
            { DomainType.Space, new List<ModificatorEffectType>()
                {
                    ModificatorEffectType.SupplyDefenseCFPenalty
                }
            }
        }},
    };

    /// <summary>
    /// Flat list of battle CF effect types, separate from combatModificators. Every entry here also
    /// appears somewhere in that table, but this list holds none of the Card...CFModifier types.
    /// readonly fixes only the reference, so the list contents can still be changed.
    /// </summary>
    public static readonly List<ModificatorEffectType> battleCFModificators = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.AssaultAttackCFModifier,
        ModificatorEffectType.AssaultDefenseCFModifier,
        ModificatorEffectType.TacticalCFModifier,
        ModificatorEffectType.LeaderMoraleCFModifier,
        ModificatorEffectType.CavalryCFModifier,
        ModificatorEffectType.MissileCFModifier,
        ModificatorEffectType.SupplyAttackCFPenalty,
        ModificatorEffectType.SupplyDefenseCFPenalty,
        ModificatorEffectType.GradePenalty,
        ModificatorEffectType.EntrenchmentCFModifier,
        ModificatorEffectType.BoosterCFModifier,
        ModificatorEffectType.BombingCFModifier,
        ModificatorEffectType.AACFModifier,
        ModificatorEffectType.DogfightCFModifier,
        ModificatorEffectType.ConnectionCFModifier,
        ModificatorEffectType.MultiRegionCFModifier,
        ModificatorEffectType.TerrainCFModifier,
        ModificatorEffectType.AirToLandOrSeaCFModifier,
        ModificatorEffectType.VoluntaryRetreatCFModifier
    };

    /// <summary>
    /// Effect types that alter unit movement. The supply movement penalty appears in two forms, one
    /// that changes the value and one that sets it.
    /// </summary>
    public static readonly List<ModificatorEffectType> unitMoveModificators = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.GenericMoveModifier,
        ModificatorEffectType.LockMoveModifier,
        ModificatorEffectType.MoveBoost,
        ModificatorEffectType.MoveModifier,
        ModificatorEffectType.SupplyMovementPenaltyChangeValue,
        ModificatorEffectType.SupplyMovementPenaltySetValue,
        ModificatorEffectType.UnlimitedMove
    };

    /// <summary>
    /// Effect types that bear on unit morale. GradePenalty is also in the combat table, so one
    /// effect counts under both groupings. Unlike the two lists above, this field is not readonly,
    /// so the reference itself can be reassigned.
    /// </summary>
    public static List<ModificatorEffectType> unitMoraleModificators = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.GradePenalty,
        ModificatorEffectType.SupplyMoralePenalty,
        ModificatorEffectType.MoraleModifier,
        ModificatorEffectType.BoosterMoraleModifier
    };

    /// <summary>
    /// Side attack types that count for the attacker: the four domain-generic changes plus the four
    /// Attacker-specific forms. The generic four are also in sideAttackModificatorsDefender, so
    /// they apply to either side.
    /// </summary>
    public static List<ModificatorEffectType> sideAttackModificatorsAttacker = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.SideAirAttackChange,
        ModificatorEffectType.SideLandAttackChange,
        ModificatorEffectType.SideSeaAttackChange,
        ModificatorEffectType.SideSpaceAttackChange,
        ModificatorEffectType.SideAirAttackChangeAttacker,
        ModificatorEffectType.SideLandAttackChangeAttacker,
        ModificatorEffectType.SideSeaAttackChangeAttacker,
        ModificatorEffectType.SideSpaceAttackChangeAttacker
    };

    /// <summary>
    /// The generic SideMoraleChange plus its Attacker form. The defender list below pairs the same
    /// generic type with the Defender form.
    /// </summary>
    public static List<ModificatorEffectType> sideMoraleModificatorsAttacker = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.SideMoraleChange,
        ModificatorEffectType.SideMoraleChangeAttacker
    };

    public static List<ModificatorEffectType> sideMoraleModificatorsDefender = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.SideMoraleChange,
        ModificatorEffectType.SideMoraleChangeDefender
    };

    /// <summary>
    /// Defender counterpart of sideAttackModificatorsAttacker. getDomainForEffect maps each of
    /// these eight types to its domain.
    /// </summary>
    public static List<ModificatorEffectType> sideAttackModificatorsDefender = new List<ModificatorEffectType>()
    {
        ModificatorEffectType.SideAirAttackChange,
        ModificatorEffectType.SideLandAttackChange,
        ModificatorEffectType.SideSeaAttackChange,
        ModificatorEffectType.SideSpaceAttackChange,
        ModificatorEffectType.SideAirAttackChangeDefender,
        ModificatorEffectType.SideLandAttackChangeDefender,
        ModificatorEffectType.SideSeaAttackChangeDefender,
        ModificatorEffectType.SideSpaceAttackChangeDefender
    };

    public Guid originObjectId
    {
        // Gives Guid.Empty when no origin object is set, so callers can compare ids without a null
        // check.
        get { return originObject?.id ?? Guid.Empty; }
    }

    /// <summary>
    /// Clones the data but gives the result a new id, so the copy never compares equal to its
    /// source. refIds and strings are copied into new lists, while originObject is shared by
    /// reference. removable and turn are carried over, unlike the value constructors, which set
    /// them to true and the current turn.
    /// </summary>
    public Modificator(Modificator mod)
    {
        id = Guid.NewGuid();
        type = mod.type;
        phase = mod.phase;
        refIds = mod.refIds != null ? new List<Guid>(mod.refIds) : null;
        originObject = mod.originObject;
        strings = mod.strings != null ? new List<string>(mod.strings) : null;
        effect = mod.effect;
        description = mod.description;
        duration = mod.duration;
        value = mod.value;
        isInternal = mod.isInternal;

        removable = mod.removable;
        turn = mod.turn;
    }

    /// <summary>
    /// Copy with a replaced value. value is readonly but may still be assigned here because this is
    /// a constructor body that runs after : this(mod) has filled every field. Example: copying a
    /// mod with value 2.5 and newValue 3 gives value 3.0 and a fresh id.
    /// </summary>
    public Modificator(Modificator mod, int newValue)
        : this(mod)
    {
        this.value = newValue;
    }

    /// <summary>
    /// Base constructor that the scalar overloads chain into. It sets removable to true, leaves
    /// refIds and strings null, and stamps turn with the current scenario turn.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, double value, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
    {
        effect = effectType;
        this.value = value;
        this.type = type;
        this.description = description;
        this.phase = phaseType;
        this.originObject = originObject;
        this.duration = duration;
        this.id = Guid.NewGuid();
        refIds = null;
        this.isInternal = isInternal;
        removable = true;
        strings = null;

        // The null-conditional chain yields -1 when GM.currentScenario is null instead of
        // throwing.
        turn = GM.currentScenario?.currentTurn ?? -1;
    }

    /// <summary>
    /// Same as the base constructor, but it also takes refIds: a null list stays null, otherwise it
    /// is copied.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, double value, GamePhaseType phaseType, CoreModel originObject, List<Guid> refIds, bool isInternal = false)
    {
        effect = effectType;
        this.value = value;
        this.type = type;
        this.description = description;
        this.phase = phaseType;
        this.originObject = originObject;
        this.duration = duration;
        this.id = Guid.NewGuid();
        this.refIds = refIds != null ? new List<Guid>(refIds) : null;
        this.isInternal = isInternal;
        removable = true;
        strings = null;

        turn = GM.currentScenario?.currentTurn ?? -1;
    }

    /// <summary>
    /// Takes a string list, the enums parameter, as well as refIds. Each is copied when non-null
    /// and left null otherwise.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, double value, GamePhaseType phaseType, CoreModel originObject, List<Guid> refIds, List<string> enums, bool isInternal = false)
    {
        effect = effectType;
        this.value = value;
        this.type = type;
        this.description = description;
        this.phase = phaseType;
        this.originObject = originObject;
        this.duration = duration;
        this.id = Guid.NewGuid();
        this.refIds = refIds != null ? new List<Guid>(refIds) : null;
        this.isInternal = isInternal;
        removable = true;
        strings = enums != null ? new List<string>(enums) : null;

        turn = GM.currentScenario?.currentTurn ?? -1;
    }

    /// <summary>
    /// true is stored as 1 and false as 0. valueAsBool maps these back because it tests value &gt;
    /// 0.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, bool value, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, value ? 1 : 0, phaseType, originObject, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, phaseType, originObject, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, float value, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, phaseType, originObject, isInternal) { }

    /// <summary>
    /// Overloads without an originObject pass null, so originObjectId reports Guid.Empty for the
    /// result.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, bool value, GamePhaseType phaseType, bool isInternal = false)
        : this(effectType, type, duration, description, value ? 1 : 0, phaseType, null, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value, GamePhaseType phaseType, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, phaseType, null, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, float value, GamePhaseType phaseType, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, phaseType, null, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, double value, GamePhaseType phaseType, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, phaseType, null, isInternal) { }

    /// <summary>
    /// Overloads without a phase use GamePhaseType.None and a null origin.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, bool value, bool isInternal = false)
        : this(effectType, type, duration, description, value ? 1 : 0, GamePhaseType.None, null, isInternal) { }

    /// <summary>
    /// value defaults to 0 here, so a call with only effect, type, duration and description
    /// resolves to this overload.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value = 0, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, GamePhaseType.None, null, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, float value, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, GamePhaseType.None, null, isInternal) { }

    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, double value, bool isInternal = false)
        : this(effectType, type, duration, description, (double)value, GamePhaseType.None, null, isInternal) { }

    /// <summary>
    /// Value-less overload: 0f chains through the float overload to a value of 0. A non-null refIds
    /// then replaces the null that the base constructor set.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, List<Guid> refIds, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, 0f, phaseType, originObject, isInternal)
    {
        if (refIds != null)
        {
            this.refIds = new List<Guid>(refIds);
        }
    }

    /// <summary>
    /// Same pattern for a string list: value 0, and the list is copied only when non-null.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, List<string> strings, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, 0f, phaseType, originObject, isInternal)
    {
        if (strings != null)
        {
            this.strings = new List<string>(strings);
        }
    }

    /// <summary>
    /// Sets both lists on top of a zero value. Either argument may be null, and that field then
    /// stays null.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, List<Guid> refIds, List<string> strings, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, 0f, phaseType, originObject, isInternal)
    {
        if (refIds != null)
        {
            this.refIds = new List<Guid>(refIds);
        }

        if (strings != null)
        {
            this.strings = new List<string>(strings);
        }
    }

    /// <summary>
    /// Chains to the int overload, which widens value to double, then copies refIds when non-null.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value, List<Guid> refIds, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, value, phaseType, originObject, isInternal)
    {
        if (refIds != null)
        {
            this.refIds = new List<Guid>(refIds);
        }
    }

    /// <summary>
    /// Int value plus a string list, copied when non-null; refIds stays null.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value, List<string> strings, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, value, phaseType, originObject, isInternal)
    {
        if (strings != null)
        {
            this.strings = new List<string>(strings);
        }
    }

    /// <summary>
    /// Int value with both lists. Each list is copied independently when non-null.
    /// </summary>
    public Modificator(ModificatorEffectType effectType, ModificatorType type, ModificatorDurationType duration, string description, int value, List<Guid> refIds, List<string> strings, GamePhaseType phaseType, CoreModel originObject, bool isInternal = false)
        : this(effectType, type, duration, description, value, phaseType, originObject, isInternal)
    {
        if (refIds != null)
        {
            this.refIds = new List<Guid>(refIds);
        }

        if (strings != null)
        {
            this.strings = new List<string>(strings);
        }
    }

    /// <summary>
    /// Changes this instance only. Because Modificator is a struct, calling this on a copy, such as
    /// a value read out of a List&lt;Modificator&gt;, leaves the stored element unchanged.
    /// </summary>
    public void SetOriginObject(CoreModel originObject)
    {
        this.originObject = originObject;
    }

    #region Utility Functions

    /// <summary>
    /// The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
    /// </summary>
    public int valueAsInt()
    {
        var doubleValue = value;
        return (int)doubleValue;
    }

    /// <summary>
    /// Any positive value is true. 0 and negatives are false, so 0.5 reads as true and -1 as false.
    /// </summary>
    public bool valueAsBool()
    {
        var value1 = value;
        return value1 > 0;
    }

    /// <summary>
    /// Narrowing to float can lose precision for values with many significant digits.
    /// </summary>
    public float valueAsFloat()
    {
        var doubleValue = value;
        return (float)doubleValue;
    }

    public double valueAsDouble()
    {
        return value;
    }
    #endregion
    #region Comparison Overrides

    /// <summary>
    /// Compares only id. Two modificators built separately with identical data are unequal, while a
    /// struct copy made by assignment equals its source.
    /// </summary>
    public static bool operator ==(Modificator mA, Modificator mB)
    {
        return mA.id == mB.id;
    }

    public static bool operator !=(Modificator mA, Modificator mB)
    {
        return !(mA == mB);
    }

    /// <summary>
    /// Also compares by id after casting the argument to Modificator; a null argument returns
    /// false.
    /// </summary>
    public override bool Equals(object u)
    {
        return u != null && id == ((Modificator)u).id;
    }

    /// <summary>
    /// Hash taken from id, matching Equals, so dictionaries and hash sets treat modificators by
    /// identity.
    /// </summary>
    public override int GetHashCode()
    {
        return id.GetHashCode();
    }
    #endregion
    #region Util Functions
    public void Sort()
    {
        
    }

    /// <summary>
    /// Human-readable dump. A null or empty description prints as None, and a null origin prints as
    /// &lt;No origin object&gt;.
    /// </summary>
    public string toString()
    {
        return string.Format("Effect {0} - Value {1} - Type {2} - Phase {3} - Desc {4} - Duration {5} - RefObj {6}", effect.ToString(), value, type.ToString(), phase.ToString(), String.IsNullOrEmpty(description) ? "None" : description, duration.ToString(),
            (originObject != null ? originObject.ToString() : "<No origin object>"));
    }

    #region Strings

    /// <summary>
    /// True when strings holds at least one item, judged by ListUtil.isNullOrEmpty.
    /// </summary>
    public bool hasStrings()
    {
        return !ListUtil.isNullOrEmpty(strings);
    }

    /// <summary>
    /// Zero when strings is null.
    /// </summary>
    public int countStrings => strings?.Count ?? 0;

    /// <summary>
    /// Exact-count check. Count 0 matches a null or empty list; any other count needs a list of
    /// exactly that many items. Example: with strings a and b, hasStrings(2) is true and
    /// hasStrings(1) is false.
    /// </summary>
    public bool hasStrings(uint count)
    {
        if (count == 0)
            return strings == null || strings.Count == 0;
        return !ListUtil.isNullOrEmpty(strings) && strings.Count == count;
    }

    /// <summary>
    /// Throws a plain Exception when there are no strings. Throws ArgumentOutOfRangeException when
    /// index is outside 0 to Count-1; with two strings, index 2 throws.
    /// </summary>
    public string getString(int index)
    {
        if (ListUtil.isNullOrEmpty(strings))
            throw new Exception("No strings in modificator.");
        if (index < 0 || index >= strings.Count)
            throw new ArgumentOutOfRangeException();
        return strings[index];
    }

    /// <summary>
    /// Returns the stored list itself, possibly null. Changes made through it affect this
    /// modificator and any struct copy that shares the list.
    /// </summary>
    public List<string> getStrings() => strings;
    #endregion
    #endregion


    #region Modificator Handling Functions

    /// <summary>
    /// Builds the CF effect types for a role and domain; BattleRole.None returns an empty list. For
    /// other roles, the Both list is looked up by exact domain key only. So domain All yields just
    /// the Both All list, and Air, Land, Sea or Space yield only their own Both list without Both
    /// All. The Attacker table is then added unless the role is Defender, and the Defender table
    /// unless the role is Attacker, so role Both gets all three.
    /// </summary>
    public static List<ModificatorEffectType> cfModificatorEffectTypesFor(BattleRole role, DomainType domain)
    {
        var list = new List<ModificatorEffectType>();
        switch (role)
        {
            case BattleRole.None:
                break;
            default:
                {
                    // Indexing combatModificators directly cannot miss, because Both, Attacker and
                    // Defender are all keys of the static table.
                    if (combatModificators[BattleRole.Both].TryGetValue(domain, out var listBoth))
                        list.AddRange(listBoth);
                    if (role is not BattleRole.Defender)
                    {
                        // Example for Attacker and Air: the four Both Air types come first, then
                        // the Attacker All types, then BombingCFModifier.
                        var listAttacker = Modificator.cfModificatorEffectTypesFor(combatModificators[BattleRole.Attacker], domain);
                        ListUtil.AddRangeUnique(list, listAttacker);
                    }
                    if (role is not BattleRole.Attacker)
                    {
                        var listDefender = Modificator.cfModificatorEffectTypesFor(combatModificators[BattleRole.Defender], domain);
                        ListUtil.AddRangeUnique(list, listDefender);
                    }

                    break;
                }
        }
        return list;
    }

    /// <summary>
    /// Expands one role's table for a domain. Domain None gives an empty list. Otherwise the All
    /// list is always included, then the matching domain list, or all four domain lists when the
    /// domain is All. Example: Defender and Space gives AssaultDefenseCFModifier and
    /// SupplyDefenseCFPenalty from All, then the Space list, which also names
    /// SupplyDefenseCFPenalty.
    /// </summary>
    private static List<ModificatorEffectType> cfModificatorEffectTypesFor(Dictionary<DomainType, List<ModificatorEffectType>> dict, DomainType domain)
    {
        var list = new List<ModificatorEffectType>();
        if (dict == null || domain == DomainType.None)
            return list;

        if (dict.TryGetValue(DomainType.All, out var listAll))
            list.AddRange(listAll);
        if (domain is DomainType.All or DomainType.Air)
        {
            if (dict.TryGetValue(DomainType.Air, out var listAir))
                ListUtil.AddRangeUnique(list, listAir);
        }
        if (domain is DomainType.All or DomainType.Land)
        {
            if (dict.TryGetValue(DomainType.Land, out var listLand))
                ListUtil.AddRangeUnique(list, listLand);
        }
        if (domain is DomainType.All or DomainType.Sea)
        {
            if (dict.TryGetValue(DomainType.Sea, out var listSea))
                ListUtil.AddRangeUnique(list, listSea);
        }
        if (domain is DomainType.All or DomainType.Space)
        {
            if (dict.TryGetValue(DomainType.Space, out var listSpace))
                ListUtil.AddRangeUnique(list, listSpace);
        }

        return list;
    }

    /// <summary>
    /// Scans every list of every role and domain. A type listed in only one place still counts, for
    /// example BombingCFModifier, which appears only under Attacker Air.
    /// </summary>
    public static bool isCombatModificator(ModificatorEffectType type)
    {
        return combatModificators.Any(dR => dR.Value.Any(dD => dD.Value.Contains(type)));
    }

    /// <summary>
    /// Maps domain-tied effects to their domain: the card CF types, the no-move types, and the side
    /// attack changes in generic, Attacker and Defender forms. Everything else, including
    /// AirToLandOrSeaCFModifier and the All-domain CF types, gives DomainType.None.
    /// </summary>
    public static DomainType getDomainForEffect(ModificatorEffectType modType)
    {
        switch (modType)
        {
            case ModificatorEffectType.CardAirCFModifier:
            case ModificatorEffectType.CardAirCFModifierMainRound:
            case ModificatorEffectType.NoAirMove:
            case ModificatorEffectType.SideAirAttackChange:
            case ModificatorEffectType.SideAirAttackChangeAttacker:
            case ModificatorEffectType.SideAirAttackChangeDefender:
                return DomainType.Air;
            case ModificatorEffectType.CardLandCFModifier:
            case ModificatorEffectType.CardLandCFModifierMainRound:
            case ModificatorEffectType.NoLandMove:
            case ModificatorEffectType.SideLandAttackChange:
            case ModificatorEffectType.SideLandAttackChangeAttacker:
            case ModificatorEffectType.SideLandAttackChangeDefender:
                return DomainType.Land;
            case ModificatorEffectType.CardSeaCFModifier:
            case ModificatorEffectType.CardSeaCFModifierMainRound:
            case ModificatorEffectType.NoSeaMove:
            case ModificatorEffectType.SideSeaAttackChange:
            case ModificatorEffectType.SideSeaAttackChangeAttacker:
            case ModificatorEffectType.SideSeaAttackChangeDefender:
                return DomainType.Sea;
            case ModificatorEffectType.CardSpaceCFModifier:
            case ModificatorEffectType.CardSpaceCFModifierMainRound:
            case ModificatorEffectType.NoSpaceMove:
            case ModificatorEffectType.SideSpaceAttackChange:
            case ModificatorEffectType.SideSpaceAttackChangeAttacker:
            case ModificatorEffectType.SideSpaceAttackChangeDefender:
                return DomainType.Space;
            default:
                return DomainType.None;
        }
    }

    /// <summary>
    /// Reverses getDomainForEffect for the four non-main-round card CF types; for example, Air
    /// gives CardAirCFModifier, which maps back to Air. All, None and any other domain give
    /// ModificatorEffectType.None.
    /// </summary>
    public static ModificatorEffectType getUnitEffectForCombatDomain(DomainType domain)
    {
        switch (domain)
        {
            case DomainType.Air:
                return ModificatorEffectType.CardAirCFModifier;
            case DomainType.Land:
                return ModificatorEffectType.CardLandCFModifier;
            case DomainType.Sea:
                return ModificatorEffectType.CardSeaCFModifier;
            case DomainType.Space:
                return ModificatorEffectType.CardSpaceCFModifier;
            default:
                return ModificatorEffectType.None;
        }
    }

    /// <summary>
    /// Picks the no-move effect for a domain; getDomainForEffect maps each result back to the same
    /// domain. All and None give ModificatorEffectType.None.
    /// </summary>
    public static ModificatorEffectType getConnectionNoMoveEffectForDomain(DomainType domain)
    {
        switch (domain)
        {
            case DomainType.Air:
                return ModificatorEffectType.NoAirMove;
            case DomainType.Land:
                return ModificatorEffectType.NoLandMove;
            case DomainType.Sea:
                return ModificatorEffectType.NoSeaMove;
            case DomainType.Space:
                return ModificatorEffectType.NoSpaceMove;
            default:
                return ModificatorEffectType.None;
        }
    }
    #endregion
}
