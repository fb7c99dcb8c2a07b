using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base model with a Guid id and a display name.
/// </summary>
public class CoreModel
{
	/// <summary> A generic unique id for all model. 
	/// </summary>
	public System.Guid id { get; protected set; }

	/// <summary>
	/// The name of the model
	/// </summary>
	public string name { get; set; }

	/// <summary> 
	/// Initializes a new instance of the <see cref="CoreModel"/> class.
	/// </summary>
	protected CoreModel()
	{
		// A fresh id per instance; the name defaults to the runtime type's full name.
		id = System.Guid.NewGuid();
		name = (GetType()).ToString();
	}

	/// <summary> Initializes a new instance of the <see cref="CoreModel" /> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public CoreModel(System.Guid id)
	{
		this.id = id;
		name = GetType().ToString();
	}

	/// <summary> Initializes a new instance of the <see cref="CoreModel" /> class, clone from an another CoreModel.
	/// </summary>
	/// <param name="c">CoreModel.</param>
	protected CoreModel(CoreModel c)
	{
		// The clone shares the source's id and name.
		id = c.id;
		name = c.name;
	}

	/// <summary>
	/// Performs a shallow copy on the given CoreModel
	/// </summary>
	/// <param name="baseModel">Base model.</param>
	/// <returns>The copy.</returns>
	/// <typeparam name="T">CoreModel</typeparam>
	public static T shallowCopy<T>(T baseModel) where T : CoreModel
	{
		if (baseModel == null)
		{
			return null;
		}

		// MemberwiseClone copies fields only, so reference-typed fields are shared with the
		// original, including the id.
		return (T)baseModel.MemberwiseClone();
	}

	public void setId(System.Guid id)
	{
		this.id = id;
	}

	public bool hasValidID()
	{
		// Guid.Empty counts as an invalid id.
		return id != System.Guid.Empty;
	}

	/// <summary>
	/// Serialize this CoreModel into a dictionary.
	/// Needed for Json serialization.
	/// </summary>
	/// <returns> The Dictionary.</returns>
	public virtual Dictionary<string, object> toDictionary()
	{
		return new Dictionary<string, object>
		{
			["id"] = id.ToString(),
		};
	}

	/// <summary>
	/// Deserialize an Dictionary into a CoreModel.
	/// Needed for Json deserialization.
	/// </summary>
	/// <param name="parser">The Dictionary.</param>
	/// <param name="fromSave">Custom parameter to determine the kind of deserialization (specific to the future usage of the produced CoreModel)</param>
	/// <returns>True if the CoreModel was deserialize successfully</returns>
	public virtual bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
	{
		if (parser == null)
		{
			return false;
		}

		// The current id and name are passed as defaults when their keys are read.
		id = ParserUtil.GetGuid(parser, "id", id);
		name = ParserUtil.GetString(parser, "name", name);
		return true;
	}

	/// <summary>
	/// Get the id of the model from the dictionary.
	/// </summary>
	/// <param name="parser">The Dictionary.</param>
	/// <returns>The id</returns>
	public static System.Guid idFromDictionary(Dictionary<string, object> parser)
	{
		return ParserUtil.GetGuid(parser, "id", System.Guid.Empty);
	}

	/// <summary>
	/// To the string.
	/// </summary>
	/// <returns>The string.</returns>
	public override string ToString()
	{
		return
			$"[Model {name} id={id} type={GetType()}";
	}

	/// <summary>
	/// The hashcode.
	/// </summary>
	/// <returns>The hash code.</returns>
	public override int GetHashCode()
	{
		// The hash depends on the id and the settable name, so a model stored as a key must not
		// change either while it is stored.
		return id.GetHashCode() ^ (base.GetHashCode() ^ name.GetHashCode());
	}
}
