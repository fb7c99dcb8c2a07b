using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Ordered collection of Modificator entries. An entry whose removable flag is false is kept by
/// every remove method unless the caller passes force.
/// </summary>
public class ModificatorList : IEnumerable<Modificator>
{
    /// <summary>
  /// Basic list of modificator
  /// </summary>
    protected List<Modificator> pList { get; set; }
    /// <summary>
    /// Returns the inner list itself, not a copy, so changes made through it skip the removable
    /// checks.
    /// </summary>
    public List<Modificator> list
    {
        get
        {
            return pList;
        }
    }

    /// <summary>
  /// The number of modificator in the list
  /// </summary>
    public int count
    {
        get
        {
            // pList has a protected setter and may be null; count then reads 0, so every loop
            // below does nothing.
            if (pList != null)
                return pList.Count;
            return 0;
        }
    }

    /// <summary>
  /// Default constructor
  /// </summary>
    public ModificatorList()
    {
        pList = new List<Modificator>();
    }

    /// <summary>
  /// Copy constructor
  /// </summary>
  /// <param name="list">A ModificatorList</param>
    public ModificatorList(ModificatorList list)
    {
        if (list == null)
        {
            pList = new List<Modificator>();
            return;
        }
        // Shallow copy: a new list holding the same entries, so later adds or removals on one list
        // do not affect the other.
        pList = new List<Modificator>(list.list);
    }

    /// <summary>
  /// Constructor that use a list of modificator as parameter
  /// </summary>
  /// <param name="list">A List of Modificator object</param>
    public ModificatorList(List<Modificator> list)
    {
        if (list == null)
        {
            pList = new List<Modificator>();
            return;
        }
        pList = new List<Modificator>(list);
    }

    /// <summary>
  /// Add a modificator in the list
  /// </summary>
  /// <param name="mod">The modificator to be added</param>
    public void Add(Modificator mod)
    {
        pList.Add(mod);
    }

    #region Indexer
    public Modificator this[int index]
    {
        get {
            // An index out of range returns default(Modificator) instead of throwing.
            if (index < 0 || index >= count)
                return default(Modificator);
            return pList[index];
        }
    }
    #endregion

    /// <summary>
  /// Add a list of modificator to the current list
  /// </summary>
  /// <param name="mod">A ModificatorList</param>
    public void add(ModificatorList mod)
    {
        if(mod == null)
        {
            return;
        }

        // The bound is read once before the loop. If mod is this same list, Add grows it while
        // iterating, but only the original entries are appended, once each.
        for(int i = 0, imax = mod.count; i < imax; i++)
        {
            Add(mod[i]);
        }
    }

    /// <summary>
    ///  Replace a modificator by another
    /// </summary>
    /// <param name="oldMod"></param>
    /// <param name="newMod"></param>
    /// <returns></returns>
    public bool replace(Modificator oldMod, Modificator newMod)
    {
        for (int i = 0, imax = count; i < imax; i++)
        {
            // Matches on id and replaces only the first hit. Returns false when no entry has
            // oldMod's id.
            if (this[i].id == oldMod.id)
            {
                pList[i] = newMod;
                return true;
            }
        }
        return false;
    }

    /// <summary>
  /// Remove a modificator at the specified index
  /// </summary>
  /// <param name="index">The position of the modificator to be removed</param>
  /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void removeAt(int index, bool force = false)
    {
        if(index < 0 || index >= count)
            return;
        if(!pList[index].removable && !force)
            return;
        pList.RemoveAt(index);
    }

    /// <summary>
    /// Remove a modificator object from the list
    /// </summary>
    /// <param name="bonus">The modificator to be removed</param>
    /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(Modificator bonus, bool force = false)
    {
        // removable is checked on the argument here and again on the stored entry inside removeAt.
        if (!bonus.removable && !force)
            return;

        // indexOf matches on effect, phase and origin object reference, not on id. The first entry
        // sharing those three is the one removed.
        int index = indexOf(bonus);
        if (index == -1)
            return;
        removeAt(index, force);
    }

    /// <summary>
  /// Remove all the modificator linked to an <seealso cref="ModificatorEffectType"/>
  /// </summary>
  /// <param name="effect">The effect type to be removed</param>
  /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(ModificatorEffectType effect, bool force = false)
    {
        // Walks from the end so that removals do not shift entries still to be visited.
        for(int i = count -1; i >= 0; i--)
        {
            Modificator mod = this[i];
            if(mod.effect == effect && (mod.removable || force))
                pList.Remove(mod);
        }
    }

    /// <summary>
  /// Remove all the modificator linked to multiple <seealso cref="ModificatorEffectType"/>
  /// </summary>
  /// <param name="effect">List of effect type to be removed</param>
  /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(List<ModificatorEffectType> effect, bool force = false)
    {
        if(effect == null)
            return;
        for (int i = 0, imax = effect.Count; i < imax; i++) {
            remove(effect[i], force);
        }
    }

    /// <summary>
  /// Remove all the modificator that had the game phase
  /// </summary>
  /// <param name="phase">The game phase</param>
  /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(GamePhaseType phase, bool force = false)
    {
        for(int i = count - 1; i >= 0; i--)
        {
            Modificator mod = this[i];
            if(mod.phase == phase && (mod.removable || force))
                pList.Remove(mod);
        }
    }

    /// <summary>
  /// Remove all the modificator linked to an <seealso cref="ModificatorDurationType"/>
  /// </summary>
  /// <param name="durationType">The duration type</param>
  /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(ModificatorDurationType durationType, bool force = false)
    {
        for (int i = count - 1; i >= 0; i--)
        {
            Modificator mod = this[i];
            if (mod.duration == durationType && (mod.removable || force))
                pList.Remove(mod);
        }
    }

    /// <summary>
    /// Remove all the modificator linked to an <seealso cref="CoreModel"/>
    /// </summary>
    /// <param name="originObject">The origin object</param>
    /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(CoreModel originObject, bool force = false)
    {
        if (originObject == null)
            return;
        for (int i = count - 1; i >= 0; i--) {
            Modificator mod = this[i];
            // Casting to object makes this a reference-identity test, not any equality CoreModel
            // may define.
            if ((object)mod.originObject == (object)originObject && (mod.removable || force))
                pList.Remove(mod);
        }
    }

    /// <summary>
    /// Remove a list of modificator
    /// </summary>
    /// <param name="modList">The modificator list to remove</param>
    /// <param name="force">Force to remove the modificator, <seealso cref="Modificator.removable"/></param>
    public void remove(ModificatorList modList, bool force = false)
    {
        if(modList == null)
            return;
        // Each entry goes through remove(Modificator), so the same effect, phase and origin
        // matching applies.
        for(int i = 0; i < modList.count; i++)
            remove(modList[i], force);
    }

    /// <summary>
  /// Return a new modificator list with all the modificator linked to an <seealso cref="ModificatorEffectType"/>
  /// </summary>
  /// <param name="effectType"> The effect type to be filtered</param>
    public ModificatorList withEffect(ModificatorEffectType effectType)
    {
        ModificatorList effList = new ModificatorList();
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(pList[i].effect == effectType)
                effList.Add(pList[i]);
        }
        return effList;
    }

    /// <summary>
  /// Determines whether the list contains at least one modificator with the effect
  /// </summary>
  /// <param name="effectType">The type of effect to look for</param>
  /// <returns></returns>
    public bool hasEffect(ModificatorEffectType effectType)
    {
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(pList[i].effect == effectType)
                return true;
        }
        return false;
    }


    /// <summary>
    /// Determines whether the list contains at least one modificator with one of the effect
    /// </summary>
    /// <param name="effects">The types of effect to look for</param>
    /// <returns></returns>
    public bool hasEffect(params ModificatorEffectType[] effects)
    {
        // A null or empty effect set returns false.
        if (ListUtil.isNullOrEmpty(effects))
            return false;

        for (int i = 0, imax = count; i < imax; i++)
        {
            for (int j = 0; j < effects.Length; j++)
            {
                if (pList[i].effect == effects[j])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
  /// Return the modificator list that match the predicate
  /// </summary>
  /// <param name="predicate">the rule</param>
    public ModificatorList with(Predicate<Modificator> predicate)
    {
        ModificatorList list = new ModificatorList();
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(predicate(this[i]))
                list.Add(this[i]);
        }
        return list;
    }

    /// <summary>
  /// Remove all the modificator that match the predicate
  /// </summary>
  /// <param name="predicate">the rule</param>
    public void removeAll(Predicate<Modificator> predicate)
    {
        if (ListUtil.isNotEmpty(pList))
        {
            // Removes every match regardless of its removable flag.
            pList.RemoveAll(predicate);
        }        
    }

    /// <summary>
  /// Find the first value of the modificator that is linked to the effect
  /// </summary>
  /// <param name="effectType">The effect</param>
    public Modificator firstOccurence(ModificatorEffectType effectType)
    {
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(pList[i].effect == effectType)
                return pList[i];
        }
        return default(Modificator);
    }

    /// <summary>
  /// Return the modificator list that match the gamephase
  /// </summary>
  /// <param name="gamePhaseType">The game phase</param>
    public ModificatorList withGamePhase(GamePhaseType gamePhaseType)
    {
        ModificatorList list = null;
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(list == null)
                list = new ModificatorList();
            if(pList[i].phase == gamePhaseType)
                list.Add(pList[i]);
        }
        return list;
    }

    /// <summary>
  /// Gets the first modificator which is the first item of the list
  /// </summary>
    public Modificator first()
    {
        if (count == 0)
            return default(Modificator);
        return pList[0];
    }

    /// <summary>
  /// Gets the last modificator which is the last item of the list
  /// </summary>
    public Modificator last()
    {
        if (count == 0)
            return default(Modificator);
        return pList[count - 1];
    }

    /// <summary>
  /// Return the sum of the modificator of a type that are linked to an effect 
  /// </summary>
  /// <param name="effectType">The effect type to look for.</param>
  /// <param name="type">The type of modificator to include</param>
    public double addValues(ModificatorEffectType effectType, ModificatorType type)
    {
        // Sums only entries matching both effect and type, e.g. values 2 and 3 give 5.
        double val = 0;
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(pList[i].effect == effectType && pList[i].type == type)
                val += pList[i].value;
        }
        return val;
    }

    /// <summary>
  /// Return the sum of all the value of the modificators
  /// </summary>
    public double value()
    {
        double val = 0;
        for(int i = 0, imax = count; i < imax; i++)
            val += pList[i].value;
        return val;
    }

    /// <summary>
    /// Return the sum of all the value of the modificators that have the effect type
    /// </summary>
    public double value(ModificatorEffectType effect, bool onlyCardEffects = false)
    {
        double value = 0;
        for (int i = 0, imax = count; i < imax; i++)
        {
            Modificator mod = pList[i];
            if (effect == mod.effect)
            {
                // With onlyCardEffects set, an entry counts only when its origin, cast to
                // GameEventEffect, is found by GM.cards.cardWithEffect. An origin of another type
                // is passed as null.
                if(!onlyCardEffects || (mod.originObject != null && GM.cards.cardWithEffect(mod.originObject as GameEventEffect) != null))
                    value += pList[i].value;
            }  
                
        }
        return value;
    }
    /// <summary>
    /// Return the sum of all the value of the modificators that have the effect type
    /// </summary>
    public double value(List<ModificatorEffectType> effects, bool onlyCardEffects = false) {
        double value = 0;
        for (int i = 0, imax = count; i < imax; i++) {
            Modificator mod = pList[i];
            // effects must not be null. Contains is a linear scan, so the cost grows with entries
            // times effects.
            if (effects.Contains(mod.effect)) {
                if (!onlyCardEffects || (mod.originObject != null && GM.cards.cardWithEffect(mod.originObject as GameEventEffect) != null))
                    value += pList[i].value;
            }

        }
        return value;
    }

    /// <summary>
  /// Return the sum of the modificator of a certain type that are linked to an effect 
  /// </summary>
  /// <param name="effectType">The effect type to look for</param>
  /// <param name="type">The type of modificator to include</param>
    public double subValues(ModificatorEffectType effectType, ModificatorType type)
    {
        double val = 0;
        for(int i = 0, imax = count; i < imax; i++)
        {
            // Negated sum: entries with values 2 and 3 give -5.
            if(pList[i].effect == effectType && pList[i].type == type)
                val -= pList[i].value;
        }
        return val;
    }

    /// <summary>
  /// Return a modificator list containing all the modificator of a <see cref="ModificatorType"/>
  /// </summary>
  /// <param name="type">The type to look for</param>
    public ModificatorList withType(ModificatorType type)
    {
        ModificatorList list = new ModificatorList();
        for(int i = 0, imax = count; i< imax; i++)
        {
            if(pList[i].type == type)
                list.Add(pList[i]);
        }
        return list;
    }

    /// <summary>
  /// Return the index of a modificator matching the modificator's effect type and phase game
    /// </summary>
    public int indexOf(Modificator modificator)
    {
        for(int i = 0, imax = count; i < imax; i++)
        {
            Modificator mod = this[i];
            if (mod.effect == modificator.effect && mod.phase == modificator.phase && (object)mod.originObject == (object)modificator.originObject)
                return i;
        }
        return -1;
    }

    /// <summary>
  /// Determines whether  an modificator object with the same id is already in the list
  /// </summary>
  /// <param name="modificator">The modificator to look for</param>
    public bool contains(Modificator modificator)
    {
        for(int i = 0, imax = count; i < imax; i++)
        {
            if(this[i].id == modificator.id)
                return true;
        }
        return false;
    }

    /// <summary>
  /// Clear the modificator list
  /// </summary>
  /// <param name="force">Force the deletion of all the modificator</param>
    public void clear(bool force = false)
    {
        // Without force, entries whose removable flag is false stay in the list.
        if (force)
            pList.Clear();
        else
            pList.RemoveAll(mod => mod.removable);
    }

    #region Save
    public Dictionary<string, System.Object> toDictionary()
    {
        Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
        // An empty list produces a dictionary without "bonusList", and fromDictionary returns
        // false for it.
        if (pList == null || count == 0)
            return data;

        List<System.Object> values = new List<System.Object>(count);

        Dictionary<string, System.Object> modifDict;
        Modificator mod;
        for (int i = 0, imax = count; i < imax; i++)
        {
            modifDict = new Dictionary<string, System.Object>();
            mod = pList[i];
            // Fields equal to their defaults are left out. fromDictionary restores the same
            // defaults (0, None, Permanent, empty) when a key is missing.
            if (mod.value != 0)
                modifDict["value"] = mod.value;
            if (mod.type != ModificatorType.None)
                modifDict["type"] = mod.type.ToString();
            if (mod.phase != GamePhaseType.None)
                modifDict["phase"] = mod.phase.ToString();
            if (mod.originObject != null)
            {
                modifDict["refObj"] = mod.originObject.id;
                // Stores the full type name from GetType, which instantiateCoreModelWithType reads
                // back through Type.GetType.
                modifDict["refObjType"] = mod.originObject.GetType().ToString();
            }
            if (!string.IsNullOrEmpty(mod.description))
                modifDict["description"] = mod.description;
            if (mod.effect != ModificatorEffectType.None)
                modifDict["effectType"] = mod.effect.ToString();
            if (mod.duration != ModificatorDurationType.Permanent)
                modifDict["duration"] = mod.duration.ToString();
            if(mod.refIds != null)
                modifDict["refIds"] = mod.refIds;
            if(mod.getStrings() != null)
                modifDict["strings"] = mod.getStrings();
            // Written for every entry, because on reading these fall back to false, false and 0
            // rather than to the constructor's values.
            modifDict["isInternal"] = mod.isInternal;
            modifDict["removable"] = mod.removable;
            modifDict["turn"] = mod.turn;
            values.Add(modifDict);
        }

        data["bonusList"] = values;
        return data;
    }

    /// <summary>
  /// Initialize from a parsed file or from save
  /// </summary>
  /// <param name="parser">A dictionary containing all the data of a modificator list</param>
    public bool fromDictionary(Dictionary<string, System.Object> parser)
    {
        // Loaded entries are appended to what the list already holds; a caller that wants a
        // replacement must clear first.
        if (parser == null || !parser.ContainsKey("bonusList"))
            return false;

        List<System.Object> list = parser["bonusList"] as List<System.Object>;
        Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>();

        string desc = string.Empty;
        double val = 0;
        ModificatorEffectType effect = ModificatorEffectType.None;
        ModificatorType type = ModificatorType.None;
        ModificatorDurationType duration = ModificatorDurationType.Permanent;
        GamePhaseType phase = GamePhaseType.None;
        CoreModel origin;
        Guid objId = Guid.Empty;
        string objRefType = string.Empty;
        List<Guid> refIds = null;
        bool isInternal = true;
        bool removable = true;
        List<string> strings = null;
        int turn = -1;

        for (int i = 0, imax = list.Count; i < imax; i++)
        {
            dict = list[i] as Dictionary<string, System.Object>;

            effect = (ModificatorEffectType)EnumTypes.str2EnumType<ModificatorEffectType>(ParserUtil.GetString(dict, "effectType", ModificatorEffectType.None.ToString()), ModificatorEffectType.None);
            type = (ModificatorType)EnumTypes.str2EnumType<ModificatorType>(ParserUtil.GetString(dict, "type", ModificatorType.None.ToString()), ModificatorType.None);
            duration = (ModificatorDurationType)EnumTypes.str2EnumType<ModificatorDurationType>(ParserUtil.GetString(dict, "duration", ModificatorDurationType.Permanent.ToString()), ModificatorDurationType.Permanent);
            desc = ParserUtil.GetString(dict, "description", string.Empty);
            val = ParserUtil.GetDouble(dict, "value", 0);
            phase = (GamePhaseType)EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(dict, "phase", GamePhaseType.None.ToString()), GamePhaseType.None);
            objId = ParserUtil.GetGuid(dict, "refObj", default(Guid));
            objRefType = ParserUtil.GetString(dict, "refObjType", objRefType);
            if (objId != Guid.Empty && objRefType != string.Empty)
            {
                // The origin is rebuilt only as a stub carrying the id. updateIdModels later swaps
                // it for the live object.
                origin = instantiateCoreModelWithType(objId, objRefType);
            } else {
                origin = null;
            }
            refIds = ParserUtil.GetGuidList(dict, "refIds", null);
            isInternal = ParserUtil.GetBoolean(dict, "isInternal", false);
            removable = ParserUtil.GetBoolean(dict, "removable", false);
            strings = ParserUtil.GetStringList(dict, "strings", null);
            turn = ParserUtil.GetInt32(dict, "turn", 0);
            Modificator mod = new Modificator(effect, type, duration, desc, val, phase, origin, refIds, strings, isInternal) { removable = removable, turn = turn};
            Add(mod);
        }
        return true;
    }

    protected CoreModel instantiateCoreModelWithType(Guid id, string typeName)
    {
        Type t = Type.GetType(typeName);
        // Only CoreModel subclasses are created, and an unknown type name gives a null origin.
        // Activator.CreateInstance needs a public parameterless constructor.
        if (t == null || !t.IsSubclassOf(typeof(CoreModel)))
            return null;
        CoreModel cm = (CoreModel)Activator.CreateInstance(t);
        cm.setId(id);
        return cm;
    }

    public void updateIdModels(ScenarioController sc)
    {
        Modificator mod;
        for(int i = 0; i < count; i++)
        {
            mod = pList[i];
            if(mod.originObject != null)
            {
                mod.originObject = sc.GetCoreModelFromStub(mod.originObject);
                // mod holds the resolved origin; storing it back at i keeps that change in the
                // list.
                pList[i] = mod;
            }
        }
    }
    #endregion

    #region Modificator list methods
    public string toString()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0, imax = count; i < imax; i++)
        {
            builder.AppendFormat("Bonus : {0} - Effect {1} - Value {2:0.##} - Type : {3}\n", new System.Object[] { pList[i].description, pList[i].effect.ToString(), pList[i].value, pList[i].type.ToString() });
        }
        return builder.ToString();
    }

    public override string ToString()
    {
        return toString();
    }
    #endregion

    #region Enumerator
    public IEnumerator<Modificator> GetEnumerator() {
        // Enumerates the inner list directly, so changing the list inside a foreach throws
        // InvalidOperationException.
        return pList.GetEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
    #endregion
}

public static class ModificatorListUtil
{
    /// <summary>
    /// Convert IOrderedEnumerable into a ModificatorList
    /// </summary>
    /// <param name="enumerable"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static ModificatorList ToModificatorList(this IOrderedEnumerable<Modificator> enumerable) {
        // A null source throws rather than yielding an empty list.
        if (enumerable == null)
            throw new ArgumentNullException();

        return new ModificatorList(enumerable.ToList());
    }
}
