/*
 * Abstract base for controllers that supplies empty virtual hooks for scenario setup, reset, id
 * linking and load finalizing, plus dictionary serialization that writes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CoreController
{
    public CoreController()
    {
    }

    public virtual void init(ScenarioController sc)
    {

    }

    public virtual void reset()
    {

    }

    public virtual Dictionary<string, object> toDictionary()
    {
        return new Dictionary<string, object>();
    }

    /// <summary>
    /// Only a null dictionary fails, so overrides can call this first to reject null input.
    /// </summary>
    public virtual bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
        {
            return false;
        }

        return true;
    }

    protected static System.Guid idFromDictionary(Dictionary<string, object> parser) { return CoreModel.idFromDictionary(parser); }

    public virtual void updateIdModels(ScenarioController sc, bool fromSave)
    {
    }

    public virtual void finalizeLoading(ScenarioController sc)
    {
        
    }
}
