using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Holds the loaded theaters. Lookups are linear, and the first match is returned.
/// </summary>
public class TheaterController : CoreController
{
    #region variables

    /// <summary>
    /// Created in the constructor and only cleared afterwards.
    /// </summary>
    protected List<Theater> pTheaters;    

    #endregion
    #region Constructors

    /// <summary>
    /// Constructs an instance of TheaterController.
    /// </summary>
    public TheaterController()
    {
        pTheaters = new List<Theater>();
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the list of loaded Theaters as List.
    /// </summary>
    public List<Theater> toList
    {
        get { return pTheaters; }
    }

    /// <summary>
    /// Gets the number of loaded theaters.
    /// </summary>
    public int count
    {
        get
        {
            if (pTheaters != null)
                return pTheaters.Count;
            return 0;
        }
    }

    /// <summary>
    /// Gets the Theater at the specified index.
    /// </summary>
    /// <param name="index">Index of Theater to get.</param>
    public Theater this[int index]
    {
        get
        {
            if (pTheaters == null || index < 0 || index >= count)
                return null;
            return pTheaters[index];
        }
    }

    /// <summary>
    /// Gets the Theater with the specified id.
    /// </summary>
    /// <param name="id">Id of Theater to get.</param>
    public Theater this[Guid id]
    {
        get
        {
            if (pTheaters == null)
                return null;
            
            int limit = count;
            int lcv;
            for (lcv = 0; lcv < limit; lcv++)
            {
                // Null entries are skipped.
                if (pTheaters[lcv] != null &&
                    pTheaters[lcv].id == id)
                    return pTheaters[lcv];
            }
            return null;
        }
    }

    /// <summary>
    /// Gets the Theater with the specified name.
    /// </summary>
    public Theater this[string name]
    {
        get
        {
            if (pTheaters == null)
                return null;

            int limit = count;
            int lcv;
            for (lcv = 0; lcv < limit; lcv++)
            {
                // The name comparison is case-sensitive.
                if (pTheaters[lcv] != null &&
                    pTheaters[lcv].name == name)
                    return pTheaters[lcv];
            }
            return null;
        }
    }

    /// <summary>
    /// Gets all the theaters that contain the specified parameters.
    /// </summary>
    /// <param name="region">Filter for Theaters that contain the given Region.</param>
    /// <returns>List of all theaters that contain the specified parameters.</returns>
    public List<Theater> this[Region region]
    {
        get
        {
            // A region can belong to several theaters; the result is empty when none contain it.
            int limit = count;
            List<Theater> list = new List<Theater>();
            for (int lcv = 0; lcv < limit; lcv++)
            {
                Theater theater = pTheaters[lcv];
                if (theater != null &&
                    theater.contains(region))
                    list.Add(theater);
            }
            return list;
        }
    }
    #endregion

    #region Management Functions

    /// <summary>
    /// Add a theater to the list of theaters
    /// </summary>
    /// <param name="theater">The theater to add</param>
    public void addTheater(Theater theater)
    {
        if (theater == null)
        {
            return;
        }

        pTheaters.Add(theater);
    }

    /// <summary>
    /// Remove all the loaded theaters.
    /// </summary>
    public override void reset()
    {
        pTheaters.Clear();
    }
    #endregion

    #region Serialization Functions

    /// <summary>
    /// Parses the given dictionary for values to load.
    /// </summary>
    /// <param name="parser">Dictionary to parse for values to
    /// load.</param>
    /// <returns>True if any values are loaded, false otherwise.</returns>
    public override bool fromDictionary(
        Dictionary<string, object> parser,
        bool fromSave)
    {
        if (parser == null)
            return false;
        // The key is spelled "theatres". A missing key returns false and leaves the theaters
        // unchanged.
        List<object> theaters = ParserUtil.GetGeneric<List<object>>(
            parser,
            "theatres",
            null);

        if (theaters == null)
            return false;

        Theater theater = null;
        
        //Usual loading work
        foreach (Dictionary<string, object> dict in theaters)
        {
            // Each entry is cast to a dictionary, so any other type throws. Entries without an id
            // are skipped.
            System.Guid id = idFromDictionary(dict);
            if (id == System.Guid.Empty)
                continue;
            // An existing theater is updated in place. A new one is added only after it has been
            // parsed.
            theater = this[id];
            bool newTheater = (this[id] == null);
            if (theater == null)
            {
                theater = new Theater(id);
            }
            theater.fromDictionary(dict, fromSave);
            if (newTheater)
                addTheater(theater);
        }

        theaters = null;
        theater = null;
        return true;
    }
    #endregion

    #region CallBack Functions

    /// <summary>
    /// Updates references from ids on load.
    /// </summary>    
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        if (toList != null)
        {
            // This must run after regions are loaded, since each theater resolves its region ids
            // through sc.
            for (int lcv = 0; lcv < count; lcv++)
                this[lcv].updateIdModels(sc);
        }
    }

    /// <summary>
    /// Clean the list of theaters
    /// </summary>
    public void clear()
    {
        // Same effect as reset().
        toList.Clear();
    }
    #endregion
}
