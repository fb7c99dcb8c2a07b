/*
 * Models a pending request for the player to pick game items (cards, units, regions, unit stacks
 * or structures) from a list of allowed ones. The abstract UserSelectionRequest base holds the
 * allowed list, the chosen selection and the min and max counts, which fixMinAndMax clamps to the
 * list size. Each subclass fills these in its constructor and supplies type-checked selectItem,
 * unselectItem and isSelected. The stack and unit requests can narrow their allowed list to items
 * inside given regions or structures. The unit request can also be written to and read back from a
 * dictionary, after which updateIdModels swaps the stored models for those held by the
 * ScenarioController.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class CardSelectionRequest: UserSelectionRequest {
	public CardSelectionRequest(GameEventEffect _originEffect, List<Card> list, NationSide side, int min, int max, string _title) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Cards;
		minSelectedItems = min;
		maxSelectedItems = max;
		selectableItems = list;
		selectingSide = side;
		selection = new List<Card>();
		// A null title leaves the base default, an empty string, in place.
		if (_title != null)
			title = _title;
		// Runs after selectableItems is set because the clamp reads its size; a null list forces
		// both counts to zero.
		fixMinAndMax();
	}

	/// <summary>
	/// Refuses the item when the selection already holds max items, when it is not a Card, when it
	/// lies outside a non-null allowed list, or when it is already chosen; a null allowed list
	/// accepts any card.
	/// </summary>
	public override bool selectItem (object item) {
		Card card = item as Card;
		if (isFull) return false;
		if (card == null) return false;
		if (selectableItems != null && selectableItems.Contains(card) == false) return false;
		if (selection.Contains(card)) return false;
		selection.Add(card);
		return true;
	}

	/// <summary>
	/// Unselecting does not check isFull, so it works on a full selection; it fails for items
	/// outside the allowed list or not currently chosen.
	/// </summary>
	public override bool unselectItem (object item) {
		Card card = item as Card;
		if (card == null) return false;
		if (selectableItems != null && selectableItems.Contains(card) == false) return false;
		if (selection.Contains(card) == false) return false;
		selection.Remove(card);
		return true;
	}

	public override bool isSelected (object o) {
		Card item = o as Card;
		if (item == null || selection.Contains(item) == false)
			return false;
		return true;
	}
}

/// <summary>
/// Same select and unselect rules as the card request, applied to Unit items and reported as the
/// EngagedUnits type.
/// </summary>
public class EngagedUnitSelectionRequest: UserSelectionRequest {
	public EngagedUnitSelectionRequest(GameEventEffect _originEffect, List<Unit> list, NationSide side, int min, int max, string _title) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.EngagedUnits;
		minSelectedItems = min;
		maxSelectedItems = max;
		selectableItems = list;
		selectingSide = side;
		selection = new List<Unit>();
		if (_title != null)
			title = _title;
		fixMinAndMax();
	}

	public override bool selectItem (object item) {
		Unit unit = item as Unit;
		if (isFull) return false;
		if (unit == null) return false;
		if (selectableItems != null && selectableItems.Contains(unit) == false) return false;
		if (selection.Contains(unit)) return false;
		selection.Add(unit);
		return true;
	}

	public override bool unselectItem (object item) {
		Unit unit = item as Unit;
		if (unit == null) return false;
		if (selectableItems != null && selectableItems.Contains(unit) == false) return false;
		if (selection.Contains(unit) == false) return false;
		selection.Remove(unit);
		return true;
	}

	public override bool isSelected (object o) {
		Unit item = o as Unit;
		if (item == null || selection.Contains(item) == false)
			return false;
		return true;
	}
}

public class RegionSelectionRequest: UserSelectionRequest {
	public RegionSelectionRequest(GameEventEffect _originEffect, RegionList list, NationSide side, int min, int max, string _title) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Regions;
		minSelectedItems = min;
		maxSelectedItems = max;
		// Regions arrive as a RegionList and are stored as the list returned by its toList
		// property.
		selectableItems = list.toList;
		selectingSide = side;
		selection = new List<Region>();
		if (_title != null)
			title = _title;
		fixMinAndMax();
	}

	public override bool selectItem (object item) {
		Region region = item as Region;
		if (isFull) return false;
		if (region == null) return false;
		if (selectableItems != null && selectableItems.Contains(region) == false) return false;
		if (selection.Contains(region)) return false;
		selection.Add(region);
		return true;
	}

	public override bool unselectItem (object item) {
		Region region = item as Region;
		if (region == null) return false;
		if (selectableItems != null && selectableItems.Contains(region) == false) return false;
		if (selection.Contains(region) == false) return false;
		selection.Remove(region);
		return true;
	}

	public override bool isSelected (object o) {
		Region item = o as Region;
		if (item == null || selection.Contains(item) == false)
			return false;
		return true;
	}
}

/// <summary>
/// Unlike the other requests, stacks are matched by content: two UnitStackList items count as the
/// same when their ToUnitStack() results compare equal with ==, rather than by Contains on the
/// list.
/// </summary>
public class StackSelectionRequest: UserSelectionRequest {
	public StackSelectionRequest(GameEventEffect _originEffect, List<UnitStackList> list, NationSide side, int min, int max, string _title, bool filter = false) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Stacks;
		minSelectedItems = min;
		maxSelectedItems = max;
		selectableItems = list;
		selectingSide = side;
		selection = new List<UnitStackList>();
		if (_title != null)
			title = _title;
		fixMinAndMax();
		// Set after fixMinAndMax; filterSelectableUnits does nothing unless this is true.
		filterWithPrevSelection = filter;
	}

	public override bool selectItem (object item) {
		if (isFull) return false;
		UnitStackList stackList = item as UnitStackList;
		if (stackList == null) return false;
		if (selectableItems != null && listContainsStack(selectableItems, stackList) == false) return false;
		if (stackSelected (stackList))
			return false;
		selection.Add(stackList);
		return true;
	}

	public override bool unselectItem (object item) {
		UnitStackList stackList = item as UnitStackList;
		if (stackList == null) return false;
		if (selectableItems != null && listContainsStack(selectableItems, stackList) == false) return false;
		if (stackSelected (stackList) == false)
			return false;
		selection.Remove(stackList);
		return true;
	}

	private bool stackSelected(UnitStackList stackList) {
		return listContainsStack (selection, stackList);
	}

	/// <summary>
	/// Returns false when either the stack or the list is null or empty; otherwise it converts the
	/// wanted stack once and compares it with each list item that is a UnitStackList.
	/// </summary>
	private bool listContainsStack(IList list, UnitStackList stackList) {
		if(Util.isNullOrEmpty(stackList) || ListUtil.isNullOrEmpty(list))
			return false;

		UnitStack clone = stackList.ToUnitStack ();
		for (int i = 0; i < list.Count; ++i) {
			UnitStackList item = list [i] as UnitStackList;
			if (item != null && item.ToUnitStack () == clone) {
				return true;
			}
		}
		return false;
	}

	public override bool isSelected (object o) {
		UnitStackList item = o as UnitStackList;
		if (item == null || listContainsStack(selection, item) == false)
			return false;
		return true;
	}

	/// <summary>
	/// Narrows the allowed stacks to those found in at least one of the given regions or
	/// structures, then refits min and max. The item type of the filter list picks the test; a list
	/// of any other type keeps every stack but still swaps in a copy. Example: stacks A, B and C
	/// with only B inside a given region leave [B], and a max of 3 is clamped to 1.
	/// </summary>
	public override void filterSelectableUnits(IList filterList) {
		if (!filterWithPrevSelection || ListUtil.isNullOrEmpty (filterList))
			return;
		List<UnitStackList> newList = new List<UnitStackList> (selectableItems as List<UnitStackList>);
		// The loops run over this snapshot, so stacks can be removed from newList without shifting
		// the index being walked.
		UnitStackList[] stacks = newList.ToArray ();
		if (ListUtil.itemType (filterList) == typeof(Region)) {
			var regionList = filterList as List<Region>;
			for (int i = 0; i < stacks.Length; ++i) {
				var stack = stacks [i];
				if (stack == null)
					continue;
				var unitStack = stack.ToUnitStack ();
				bool inRegion = false;
				for (int j = 0; j < regionList.Count; ++j) {
					var region = regionList [j];
					if (region == null)
						continue;
					if (region.contains (unitStack, true, false)) {
						inRegion = true;
						break;
					}
				}
				if (!inRegion) {
					newList.Remove (stack);
				}
			}
		} else if (ListUtil.itemType (filterList) == typeof(Structure)) {
			var structureList = filterList as List<Structure>;
			for (int i = 0; i < stacks.Length; ++i) {
				var stack = stacks [i];
				if (stack == null)
					continue;
				var unitStack = stack.ToUnitStack ();
				bool inStructure = false;
				for (int j = 0; j < structureList.Count; ++j) {
					var structure= structureList [j];
					// Structures with no Stacks never match.
					if (structure.Stacks != null && structure.Stacks.contains (unitStack , false)) {
						inStructure = true;
						break;
					} 
				}
				if (!inStructure){
					newList.Remove(stack);
				}
			}
		}
		// The selection is not touched here, so items already chosen stay chosen even if the
		// filter dropped them.
		selectableItems = newList;

		fixMinAndMax ();

	}
}

public class StructureSelectionRequest: UserSelectionRequest {
	/// <summary>
	/// Same rules as the card request for Structure items, with the allowed list taken from the
	/// StructureList's toList.
	/// </summary>
	public StructureSelectionRequest(GameEventEffect _originEffect, StructureList list, NationSide side, int min, int max, string _title) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Structures;
		minSelectedItems = min;
		maxSelectedItems = max;
		selectableItems = list.toList;
		selectingSide = side;
		selection = new List<Structure>();
		if (_title != null)
			title = _title;
		fixMinAndMax();
	}

	public override bool selectItem (object item) {
		Structure structure = item as Structure;
		if (isFull) return false;
		if (structure == null) return false;
		if (selectableItems != null && selectableItems.Contains(structure) == false) return false;
		if (selection.Contains(structure)) return false;
		selection.Add(structure);
		return true;
	}

	public override bool unselectItem (object item) {
		Structure structure = item as Structure;
		if (structure == null) return false;
		if (selectableItems != null && selectableItems.Contains(structure) == false) return false;
		if (selection.Contains(structure) == false) return false;
		selection.Remove(structure);
		return true;
	}

	public override bool isSelected (object o) {
		Structure item = o as Structure;
		if (item == null || selection.Contains(item) == false)
			return false;
		return true;
	}
}

public class UnitSelectionRequest: UserSelectionRequest {
	/// <summary>
	/// Empty request with no allowed list, no side, zero counts and no filtering; fixMinAndMax is
	/// not called, but for a null list it would give the same zeros.
	/// </summary>
	public UnitSelectionRequest(GameEventEffect _originEffect) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Units;
		minSelectedItems = 0;
		maxSelectedItems = 0;
		selectableItems = null;
		selectingSide = null;
		selection = new List<Unit>();
		title = string.Empty;
		filterWithPrevSelection = false;
	}

	public UnitSelectionRequest(GameEventEffect _originEffect, List<Unit> list, NationSide side, int min, int max, string _title, bool filter = false) : base() {
		originEffect = _originEffect;
		type = SelectionRequestType.Units;
		minSelectedItems = min;
		maxSelectedItems = max;
		selectableItems = list;
		selectingSide = side;
		selection = new List<Unit>();
		if (_title != null)
			title = _title;
		fixMinAndMax();
		filterWithPrevSelection = filter;
	}

	public override bool selectItem (object item) {
		Unit unit = item as Unit;
		if (isFull) return false;
		if (unit == null) return false;
		if (selectableItems != null && selectableItems.Contains(unit) == false) return false;
		if (selection.Contains(unit)) return false;
		selection.Add(unit);
		return true;
	}

	public override bool unselectItem (object item) {
		Unit unit = item as Unit;
		if (unit == null) return false;
		if (selectableItems != null && selectableItems.Contains(unit) == false) return false;
		if (selection.Contains(unit) == false) return false;
		selection.Remove(unit);
		return true;
	}

	/// <summary>
	/// Same narrowing as the stack request, but each unit is tested directly instead of through
	/// ToUnitStack; a null or empty filter list does nothing.
	/// </summary>
	public override void filterSelectableUnits(IList filterList) {
		if (!filterWithPrevSelection || filterList == null || filterList.Count == 0)
			return;
		List<Unit> newList = new List<Unit> (selectableItems as List<Unit>);
		Unit[] units = newList.ToArray ();
		if (ListUtil.itemType (filterList) == typeof(Region)) {
			var regionList = filterList as List<Region>;
			for (int i = 0; i < units.Length; ++i) {
				var unit = units [i];
				bool inRegion = false;
				for (int j = 0; j < regionList.Count; ++j) {
					var region = regionList [j];
					if (region == null)
						continue;
					if (region.contains (unit, true, false)) {
						inRegion = true;
						break;
					}
				}
				if (!inRegion) {
					newList.Remove (unit);
				}
			}
		} else if (ListUtil.itemType (filterList) == typeof(Structure)) {
			var structureList = filterList as List<Structure>;
			for (int i = 0; i < units.Length; ++i) {
				var unit = units [i];
				bool inStructure = false;
				for (int j = 0; j < structureList.Count; ++j) {
					var structure= structureList [j];
					if (structure.Stacks != null && structure.Stacks.contains (unit , false)) {
						inStructure = true;
						break;
					} 
				}
				if (!inStructure){
					newList.Remove(unit);
				}
			}
		}
		selectableItems = newList;

		fixMinAndMax ();

	}

	public override bool isSelected (object o) {
		Unit item = o as Unit;
		if (item == null || selection.Contains(item) == false)
			return false;
		return true;
	}

	/// <summary>
	/// Adds the ids of the non-null allowed units under "items" to the base entries; the key is
	/// left out when there are none, and fromDictionary then reports failure.
	/// </summary>
	public override Dictionary<string, object> toDictionary () {
		var dict = base.toDictionary ();
		if (dict == null)
			dict = new Dictionary<string, object> ();
		var units = selectableItems as List<Unit>;
		if (!ListUtil.isNullOrEmpty (units)) {
			List<Guid> unitIds = new List<Guid> ();
			for (int i = 0; i < units.Count; ++i) {
				if (units [i] == null)
					continue;
				unitIds.Add (units [i].id);
			}
			if (unitIds.Count > 0) {
				dict.Add ("items", unitIds);
			}
		}
		return dict;
	}

	/// <summary>
	/// Succeeds only when the base fields parse and "items" yields a non-empty list;
	/// selectableItems is replaced even when that list turns out empty.
	/// </summary>
	public override bool fromDictionary (Dictionary<string, object> dict) {
		if (!base.fromDictionary (dict))
			return false;
		if (dict.ContainsKey ("items")) {
			selectableItems = Util.createModelListFromDict<Unit>(dict, "items");
			if (ListUtil.isNullOrEmpty (selectableItems))
				return false;
			return true;
		} 
		return false;
	}

	/// <summary>
	/// Rebuilds the allowed list from sc.Units by id, dropping ids that give null; when the list is
	/// empty or holds something other than Unit, the allowed list becomes null.
	/// </summary>
	public override void updateIdModels (ScenarioController sc) {
		base.updateIdModels (sc);
		if (!ListUtil.isNullOrEmpty (selectableItems) && ListUtil.itemType (selectableItems) == typeof(Unit)) {
			List<Unit> tmp = new List<Unit> ();
			for(int i = 0; i < selectableItems.Count; ++i) {
				Unit unit = sc.Units [(selectableItems [i] as Unit).id];
				if (unit != null) {
					tmp.Add (unit);
				}
			}
			selectableItems = tmp;
		} else {
			selectableItems = null;
		}
	}
}

/// <summary>
/// Subclass constructors each set selection to a typed list, and selectAllItems and
/// selectRandomItems use it without a null check.
/// </summary>
public abstract class UserSelectionRequest {
	//===============
	// PUBLIC  
	//===============
	public string title = "";
	/// <summary>
	/// Typed as IList so each subclass can hold its own item type; isSelectable,
	/// removeSelectableItem and addSelectableItem compare against the item type of this list.
	/// </summary>
	public IList selectableItems;
	/// <summary>
	/// Units shown alongside the request; in this code it is only saved, restored and relinked,
	/// never selected from.
	/// </summary>
	public UnitStack unitsToShow;
	public Action onSelectionOverCallback;

	//===============
	// PROPERTIES  
	//===============
	protected IList selection { get; set; }
	public GameEventEffect originEffect { get; protected set; }
	public SelectionRequestType type { get; protected set; }
	public int minSelectedItems { get; protected set; }
	public int maxSelectedItems { get; protected set; }
	public NationSide selectingSide { get; protected set; }
	public bool filterWithPrevSelection { get; protected set; }

	//===============
	// PUBLIC METHODS 
	//===============
	public abstract bool selectItem (object item); 
	public abstract bool unselectItem (object item); 
	public abstract bool isSelected (object o);

	public bool selectFirstItem() {
		// Goes through the subclass selectItem, so all its checks apply; an empty list gives
		// false.
		return selectableItems.Count > 0 && selectItem (selectableItems [0]);
	}

	public bool hasEnoughItems {
		get {
			// Selecting every allowed item always passes, even below min (for example 2 chosen of
			// 2 allowed with min 3); otherwise the count must lie between min and max inclusive.
			var numSelected = (selection == null) ? 0 : selection.Count;
			if (selectableItems != null && numSelected == selectableItems.Count)
				return true;
			else if (numSelected < minSelectedItems || numSelected > maxSelectedItems)
				return false;
			return true;
		}
	}

	public bool isFull {
		get {
			// With max at zero an empty selection already counts as full, so selectItem accepts
			// nothing.
			return selection != null && selection.Count == maxSelectedItems;
		}
	}

	public int numSelected {
		get {
			if (selection != null)
				return selection.Count;
			return 0;
		}
	}

	public int numSelectable {
		get {
			return selectableItems.Count;
		}
	}

	public IList getSelection() {
		return selection;
	}

	public IList getSelectableItems() {
		return selectableItems;
	}

	public bool isSelectable(object item) {
		// The item's exact runtime type must equal the list's item type before Contains is tried.
		if (ListUtil.itemType (selectableItems) != item.GetType())
			return false;
		return selectableItems.Contains (item);
	}

	public bool removeSelectableItem(object item) {
		// Uses the same exact-type check; removal neither refits min and max nor touches the
		// current selection.
		if (ListUtil.itemType (selectableItems) != item.GetType())
			return false;
		if (selectableItems.Contains (item)) {
			selectableItems.Remove (item);
			return true;
		}
		return false;
	}

	public bool addSelectableItem(object item) {
		// Adds only a missing item of the exact list type; like removal, it leaves min and max
		// unchanged, so fixMinAndMax may be needed afterwards.
		if (ListUtil.itemType (selectableItems) != item.GetType())
			return false;
		if (!selectableItems.Contains (item)) {
			selectableItems.Add (item);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clamps the counts so that 1 ≤ min ≤ max ≤ list size, or sets both to zero for a null or
	/// empty list. Example with 3 items: min 0 and max 5 become 1 and 3; min 5 and max 2 become 3
	/// and 3.
	/// </summary>
	public void fixMinAndMax() {
		if (selectableItems != null) {
			if (selectableItems.Count == 0) {
				minSelectedItems = 0;
				maxSelectedItems = 0;
				return;
			}
			if (minSelectedItems < 1)
				minSelectedItems = 1;
			if (minSelectedItems > selectableItems.Count)
				minSelectedItems = selectableItems.Count;
			if (maxSelectedItems < minSelectedItems)
				maxSelectedItems = minSelectedItems;
			if (maxSelectedItems > selectableItems.Count)
				maxSelectedItems = selectableItems.Count;
		} else {
			minSelectedItems = 0;
			maxSelectedItems = 0;
		}
	}

	public void selectAllItems() {
		// Copies every allowed item into the selection, ignoring max and the subclass checks.
		selection.Clear ();
		for (int i = 0; i < selectableItems.Count; ++i) {
			selection.Add(selectableItems[i]);
		}
	}

	public void selectRandomItems(int number) {
		// Adds up to number distinct random items without passing max. Example: 5 allowed, max 3,
		// 1 already chosen, number 4: the cap goes from 4 to 3, then to 3 - 1 = 2, so two new
		// items are drawn.
		if (number < 1 || isFull || selectableItems == null || selectableItems.Count == 0)
			return;
		int maxToSelect = Math.Min (selectableItems.Count, number);
		maxToSelect = Math.Min (maxSelectedItems, maxToSelect);
		if (selection.Count + maxToSelect > maxSelectedItems) {
			maxToSelect = maxSelectedItems - selection.Count;
		}
		int numSelected = 0;
		// Draws repeat until enough new items are found; picks already in the selection are simply
		// retried.
		while (numSelected < maxToSelect) {
			int randomIdx = SystemUtil.randomRange (0, selectableItems.Count - 1);
			object item = selectableItems [randomIdx];
			if (!selection.Contains (item)) {
				selection.Add (item);
				numSelected++;
			}
		}
	}

	//============================
	// VIRTUAL & HELPER METHODS    
	//============================
	public virtual void filterSelectableUnits(IList filterList) {
		// The base version only refits min and max; the stack and unit requests override it to
		// narrow the allowed list first.
		fixMinAndMax ();
	}

	public override string ToString () {
		return string.Format ("[UserSelectionRequest: type={0}, minSelectedItems={1}, maxSelectedItems={2}, selectingSide={3}, filterWithPrevSelection={4}, hasEnoughItems={5}, isFull={6}, numSelected={7}, numSelectable={8}]", type, minSelectedItems, maxSelectedItems, selectingSide, filterWithPrevSelection, hasEnoughItems, isFull, numSelected, numSelectable);
	}

	public virtual Dictionary<string, object> toDictionary() {
		// Writes the shared fields under fixed keys, and selectingSide must be set because its id
		// is read. The selection itself is not written, and unitsToShow goes in as a list of ids
		// when it is not empty.
		var dict = new Dictionary<string, object> ();

		dict.Add ("filter", filterWithPrevSelection);
		dict.Add ("side", selectingSide.id);
		dict.Add ("type", type);
		dict.Add ("max", maxSelectedItems);
		dict.Add ("min", minSelectedItems);
		dict.Add ("title", title);
		if (Util.isNotEmpty (unitsToShow)) {
			dict.Add ("unitsToShow", Util.coreModelsToGuidList(unitsToShow.ToList()));
		}
		return dict;
	}

	public virtual bool fromDictionary(Dictionary<string, object> dict) {
		// Returns false only for a null or empty dictionary. Otherwise it reads the same keys
		// back, rebuilds selectingSide from its id alone, and falls back to None for an unknown
		// type.
		if (DictionaryUtil.isNullOrEmpty (dict))
			return false;
		filterWithPrevSelection = ParserUtil.GetBoolean (dict, "filter");
		selectingSide = new NationSide(ParserUtil.GetGuid (dict, "side"));
		type = EnumTypes.str2EnumType<SelectionRequestType> (ParserUtil.GetString (dict, "type"), SelectionRequestType.None);
		minSelectedItems = ParserUtil.GetInt32 (dict, "min");
		maxSelectedItems = ParserUtil.GetInt32 (dict, "max");
		title = ParserUtil.GetString (dict, "title");
		if (dict.ContainsKey ("unitsToShow")) {
			List<object> units = dict ["unitsToShow"] as List<object>;
			if (ListUtil.isNotEmpty (units)) {
				unitsToShow = new UnitStack ();
				unitsToShow.fromList (units);
			}
		}
		return true;
	}

	public virtual void updateIdModels(ScenarioController sc) {
		// Replaces the side built from an id, and the units to show, with the instances held by
		// sc; a null sc leaves everything as it is.
		if (sc == null)
			return;
		if (selectingSide != null) {
			selectingSide = sc.NationSides[selectingSide.id];
		}
		if (Util.isNotEmpty (unitsToShow)) {
			unitsToShow.updateIdModels (sc);
		}
	}

	public static string getRequestMessage(string titleKey, string msgKey, string complKey = null) {
		// Returns "ERROR" for a missing message key. The message text gets the complement in
		// parentheses when one is given. A title key adds a title line above it with every
		// asterisk removed and one trailing space dropped; for example, a title text of "Ambush *"
		// becomes "Ambush".
		if (string.IsNullOrEmpty (msgKey))
			return "ERROR";
		string content;
		if (complKey != null) {
			content = string.Format("{0} ({1})", L.str(msgKey), L.str(complKey));
		} else {
			content = L.str(msgKey);
		}
		string message;
		if (titleKey != null) {
			string effectName = L.str(titleKey).Replace("*", "");
			if (effectName.EndsWith(" ")) {
				effectName = TextUtil.removeLastCharacters(effectName, 1);
			}
			message = formatRequestMessage(effectName, content);
		} else {
			message = content;
		}
		return message;
	}

	public static string formatRequestMessage(string title, string content) {
		// Throws when either part is null; otherwise puts the title, coloured light blue, on the
		// first line and the content on the next.
		if (title == null || content == null)
			throw new ArgumentNullException ("title and content cannot be null");
		string formattedTitle = TextUtil.toColor(title, TextUtil.TextColorType.lightblue);
		string message = string.Format("{0}\n{1}",  formattedTitle, content);
		return message;
	}
}
