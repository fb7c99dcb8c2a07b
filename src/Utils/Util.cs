using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Emptiness checks for the game's collections, and conversions between CoreModel lists and their ids.
/// A model read from a dictionary by id is a stub (new T(id)) that the controllers later replace by the
/// scenario's own instance (updateIdModels).
/// </summary>
public static class Util
{
	#region EMPTINESS

	public static bool isNullOrEmpty<T>(IEnumerable<T> items)
	{
		if (items == null)
		{
			return true;
		}
		using (IEnumerator<T> e = items.GetEnumerator())
		{
			return !e.MoveNext();
		}
	}

	public static bool isNullOrEmpty(this UnitStack stack)
	{
		return stack == null || stack.isEmpty;
	}

	public static bool isNullOrEmpty(this UnitStackList stacks)
	{
		return stacks == null || stacks.stackCount == 0;
	}

	public static bool isNullOrEmpty(this RegionList regions)
	{
		return regions == null || regions.Count == 0;
	}

	public static bool isNullOrEmpty(this StructureList structures)
	{
		return structures == null || structures.count == 0;
	}

	public static bool isNullOrEmpty(CardDeck deck)
	{
		return deck == null || deck.count == 0;
	}

	public static bool isNullOrEmpty(StackPath path)
	{
		return path == null || path.Count == 0;
	}

	public static bool isNullOrEmpty(StackPathList paths)
	{
		return paths == null || paths.count == 0;
	}

	/// <summary>A unit view without a live object or without units.</summary>
	public static bool isNullOrEmpty(GUIUnit view)
	{
		return view == null || isNullOrEmpty(view.stack);
	}

	public static bool isNullOrEmpty(GUIUnitStack view)
	{
		return view == null || view.count == 0;
	}

	public static bool isNullOrEmpty(GUIDraggedUnitStack view)
	{
		return view == null || view.count == 0;
	}

	public static bool isNotEmpty<T>(IEnumerable<T> items)
	{
		return !isNullOrEmpty(items);
	}

	public static bool isNotEmpty(CardDeck deck)
	{
		return !isNullOrEmpty(deck);
	}

	public static bool isNotEmpty(this UnitStack stack)
	{
		return !isNullOrEmpty(stack);
	}

	public static bool isNotEmpty(this UnitStackList stacks)
	{
		return !isNullOrEmpty(stacks);
	}

	public static bool isNotEmpty(this RegionList regions)
	{
		return !isNullOrEmpty(regions);
	}

	public static bool isNotEmpty(this StructureList structures)
	{
		return !isNullOrEmpty(structures);
	}

	public static bool isNotNullNorEmpty(this List<Guid> ids)
	{
		return ids != null && ids.Count > 0;
	}

	#endregion

	#region CORE MODELS

	/// <summary>The ids of the models, in order; null for a null list.</summary>
	public static List<Guid> coreModelsToGuidList<T>(this List<T> models) where T : CoreModel
	{
		if (models == null)
		{
			return null;
		}
		var ids = new List<Guid>(models.Count);
		foreach (T model in models)
		{
			if (model != null)
			{
				ids.Add(model.id);
			}
		}
		return ids;
	}

	/// <summary>The ids of the CoreModels of an untyped list; null for a null list.</summary>
	public static List<Guid> coreModelsToGuidList(IList models)
	{
		if (models == null)
		{
			return null;
		}
		var ids = new List<Guid>(models.Count);
		foreach (object model in models)
		{
			if (model is CoreModel m)
			{
				ids.Add(m.id);
			}
		}
		return ids;
	}

	/// <summary>The model of that id in the list, or null.</summary>
	public static T getCoreModelFromList<T>(Guid id, List<T> models) where T : CoreModel
	{
		if (models == null)
		{
			return null;
		}
		return models.Find(m => m != null && m.id == id);
	}

	/// <summary>A stub of type T carrying only the id, as the models' (Guid) constructors make it.</summary>
	private static T createModelFromGuid<T>(Guid id) where T : CoreModel
	{
		return (T)Activator.CreateInstance(typeof(T), id);
	}

	/// <summary>Fills list (a new one if null) with stubs for the ids, and returns it.</summary>
	public static List<T> createModelListFromGuids<T>(List<Guid> ids, List<T> list) where T : CoreModel
	{
		if (list == null)
		{
			list = new List<T>();
		}
		list.Clear();
		if (ids != null)
		{
			foreach (Guid id in ids)
			{
				list.Add(createModelFromGuid<T>(id));
			}
		}
		return list;
	}

	/// <summary>The stubs for the id list stored under key; defaultValue when the key is missing.</summary>
	public static List<T> createModelListFromDict<T>(Dictionary<string, object> dict, string key, List<T> defaultValue = null) where T : CoreModel
	{
		List<Guid> ids = ParserUtil.GetGuidList(dict, key, null);
		if (ids == null)
		{
			return defaultValue;
		}
		return createModelListFromGuids<T>(ids, new List<T>(ids.Count));
	}

	public static RegionList toRegionList(List<Region> regions)
	{
		return regions == null ? null : new RegionList(regions);
	}

	public static StructureList toStructureList(List<Structure> structures)
	{
		return structures == null ? null : new StructureList(structures);
	}

	#endregion
}
