/*
 * Loads named groups of unit ids and expands group ids in a list into their member unit ids. The
 * controller merges repeated loads by id and keeps its id map current as sets arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitSet : CoreModel {
	private HashSet<Guid> unitIds;

	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
		if (parser == null || !base.fromDictionary(parser, fromSave)) return false;

		if (parser.ContainsKey("units")) {
			// When the key is missing, any ids loaded earlier are kept.
			unitIds = new HashSet<Guid>(ParserUtil.GetGuidList(parser, "units"));
		}
		return true;
	}

	public bool Contains(Guid id) {
		return unitIds != null && unitIds.Contains(id);
	}

	/// <summary>
	/// Adds each member id not already present in the list.
	/// </summary>
	public void AddUnitsTo(List<Guid> list) {
		if (ListUtil.isNullOrEmpty(unitIds) || list == null) return;

		ListUtil.AddRangeUnique(list, unitIds);
	}
}

public class UnitSetsController : CoreController, IEnumerable<UnitSet> {
	private UnitSet[] sets;
	private Dictionary<Guid, UnitSet> idToSetDict;

	public int Count {
		get { return sets != null ? sets.Length : 0; }
	}

	public UnitSet this[int index] {
		get {
			if (index < 0 || index >= Count) return null;
			return sets[index];
		}
	}

	public UnitSet this[Guid id] {
		get {
			if (idToSetDict == null) {
				for (int i = 0, count = Count; i < count; i++) {
					if (sets[i].id == id) return sets[i];
				}
				return null;
			} else {
				if (idToSetDict.ContainsKey(id)) return idToSetDict[id];
				return null;
			}
		}
	}

	public override void reset() {
		sets = null;
		idToSetDict = null;
	}

	/// <summary>
	/// With no sets loaded, the input list itself is returned. Otherwise a new deduplicated list is
	/// built in which each set id is replaced by its members. Example: [setA, u1] with setA = {u1,
	/// u2} gives u1 and u2 once each.
	/// </summary>
	public List<Guid> expand(List<Guid> list) {
		if (list == null) return null;
		List<Guid> res;
		if (Count > 0) {
			res = new List<Guid>();
			for (int i = 0; i < list.Count; i++) {
				var s = this[list[i]];
				if (s != null) s.AddUnitsTo(res);
				else ListUtil.AddUnique(res, list[i]);
			}
		} else {
			res = list;
		}
		return res;
	}

	/// <summary>
	/// Unlike UnitController, the id map is filled as each new set is added, so later lookups in
	/// the same pass find it.
	/// </summary>
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
		if (parser == null) return false;

		List<object> list = null;
		if (parser.ContainsKey("sets")) {
			list = parser["sets"] as List<object>;
		} else return false;

		UnitSet uSet = null;
		var l = new List<UnitSet>();
		if (idToSetDict == null) idToSetDict = new Dictionary<Guid, UnitSet>();
		// Each element is cast to a dictionary; an element of any other type throws
		// InvalidCastException.
		foreach (Dictionary<string, object> dict in list) {
			var id = CoreModel.idFromDictionary(dict);

			if (id != Guid.Empty) {
				uSet = this[id];
				bool newlyAdded = uSet == null;
				if (uSet == null) uSet = new UnitSet();
				uSet.fromDictionary(dict, fromSave);
				if (newlyAdded) {
					l.Add(uSet);
					idToSetDict[id] = uSet;
				}
			} else continue;
		}
		if (l.Count > 0) {
			if (!ListUtil.isNullOrEmpty(sets)) {
				sets = ListUtil.ConcatArrays(sets, l.ToArray());
			} else {
				sets = l.ToArray();
			}
		}
		l = null;
		list = null;
		uSet = null;

		return true;
	}

	// required by IEnumerable
	public IEnumerator<UnitSet> GetEnumerator() {
		return ((IEnumerable<UnitSet>)sets).GetEnumerator();
	}

	System.Collections.IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
