using System;

using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Holds the AI roles loaded from scenario dictionaries, the roles CSV file and a built-in
/// "Default" role. The roles array keeps their order, and idToRoleDict gives lookup by id once it
/// exists.
/// </summary>
public class AIRolesController : CoreController
{
    #region Variables

    /// <summary>
    /// Contains all the Roles of the IA of Commands, base on a CSV file
    /// </summary>
    private AI_Role[] roles;

    /// <summary>
    /// Dictionary between guids and AIRoles.
    /// </summary>
    private Dictionary<System.Guid, AI_Role> idToRoleDict;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the number of roles in AIRoleController
    /// </summary>
    public int Count
    {
        // A null roles array counts as zero, so the indexers and Names also work after reset().
        get { return (roles != null) ? roles.Length : 0; }
    }

    /// <summary>
    /// Get the role with the given name
    /// </summary>
    /// <param name="name">The name of the requested role</param>
    /// <returns>A role object</returns>
    public AI_Role this[string name]
    {
        get
        {
            if (Count == 0)
                return null;
            else
            {
                for (int lcv = 0; lcv < Count; lcv++)
                {
                    // The name comparison is case-sensitive and the first match wins, so a later
                    // role with the same name can never be reached by name.
                    if (roles[lcv].name == name)
                        return roles[lcv];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Indexer function to get AI_Role at index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public AI_Role this[int index]
    {
        get
        {
            // An out-of-range index gives null instead of throwing.
            if (index >= 0 && index < Count)
                return roles[index];
            return null;
        }
    }

    /// <summary>
    /// Get the role with the given id
    /// </summary>
    /// <param name="id">The id of the requested role</param>
    /// <returns>A role object</returns>
    public AI_Role this[System.Guid id]
    {
        get
        {
            //we don't use the dictionnary for quick lookup here 
            //because it's null for these role
            if (idToRoleDict == null)
            {
                // Until fromDictionary creates the dictionary, lookup by id falls back to a linear
                // scan of roles.
                for (int lcv = 0; lcv < Count; ++lcv)
                {
                    if (roles[lcv].id == id)
                        return roles[lcv];
                }

                return null;
            }

            // Once the dictionary exists, only roles that were registered in it can be found by
            // id.
            if (idToRoleDict.ContainsKey(id))
            {
                return idToRoleDict[id];
            }
            return null;
        }
    }

    /// <summary>
    /// Return an array of all the role names
    /// </summary>
    public string[] Names
    {
        get 
        {
            string[] roleNamesArray = new string[Count];
            for (int i = 0; i < Count; i ++)
                roleNamesArray[i] = this[i].name;
            return roleNamesArray;
        }
    }

    #endregion

    #region Management Functions

    /// <summary>
    /// Deletes all loaded AI Roles.
    /// </summary>
    public override void reset()
    {
        // The dictionary is also set to null, so the id indexer goes back to scanning until the
        // next fromDictionary.
        roles = null;
        idToRoleDict = null;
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

        List<object> aiList = null;
        // The dictionary is created here, so every role appended below is registered in it.
        if (idToRoleDict == null)
            idToRoleDict = new Dictionary<System.Guid, AI_Role>();

        if (parser.ContainsKey("aiRoles"))
            aiList = parser["aiRoles"] as List<object>;

        if (ListUtil.isNotEmpty(aiList))
        {
            AI_Role aInfo = null;
            List<AI_Role> roleList = new List<AI_Role>();
            // Each entry is cast to a dictionary, so an entry of any other type throws
            // InvalidCastException.
            foreach (Dictionary<string, object> dict in aiList)
            {
                System.Guid gid = idFromDictionary(dict);
                // Entries without an id are skipped.
                if (gid == System.Guid.Empty)
                    continue;
                // A role that is already loaded is updated in place, so save data can overlay
                // scenario data without creating a second copy.
                aInfo = this[gid];
                bool isNewAiRole = (aInfo == null);
                if (aInfo == null)
                {
                    aInfo = new AI_Role();
                }
                aInfo.fromDictionary(dict, fromSave);
                // Only new roles are appended; existing ones are already in roles and the
                // dictionary.
                if (isNewAiRole)
                {
                    roleList.Add(aInfo);
                    idToRoleDict[gid] = aInfo;
                }
            }

            // Add to the standard scenario roles
            if (roleList.Count > 0)
            {
                // New roles go after the existing ones, so the indices of earlier roles do not
                // change.
                if (!ListUtil.isNullOrEmpty(roles))
                    roles = ListUtil.ConcatArrays<AI_Role>(roles, roleList.ToArray());
                else
                    roles = roleList.ToArray();
            }
        }

        // This returns true for any non-null parser, even when "aiRoles" is missing or empty.
        return true;
    }

    #endregion

    #region CallBack Functions

    public override void finalizeLoading(ScenarioController sc)
    {
        // The lookup is by name, so any loaded role called "Default" prevents this one from being
        // created.
        if (this["Default"] == null)
        {
            // Add default role

            AI_Role defaultRole = new AI_Role("Default");
            roles = ListUtil.ConcatArrays<AI_Role>(roles, new AI_Role[] { defaultRole });
            idToRoleDict.Add(defaultRole.id, defaultRole);
        }

        // Compute role parameters

        for (int i = 0; i < Count; i++)
            this[i].compute();
    }

    #endregion

    #region IA Roles

    /// <summary>
    /// Load the roles for the IA Commands based on a CSV file
    /// </summary>
    public void loadFromCSVFile()
    {
        // A missing file or a failed read leaves the loaded roles unchanged.
        string fileName = SystemUtil.combinePath(PathGameData.PathToGameAIDir,
                                                 PathGameData.AIRoleDataFilename);
        ByteReader br = null;

        if (!SystemUtil.fileExists(fileName))
            return;

        // Read errors are swallowed; br stays null and the method returns below.
        try
        {
            br = new ByteReader(SystemUtil.readAllBytesFromFile(fileName));
        }
        catch (Exception)
        {
        }
        if (br == null)
            return;

        // Create the object AI_Role (the first collumn is not use because its the name of the roles)
        List<AI_Role> roleList = new List<AI_Role>();
        // The header row gives one role per column after the first. For example,
        // "Param;Aggressive;Defensive" creates two roles.
        List<string> lineItemList = br.ReadCSV(';');

        for (int j = 1; j < lineItemList.Count; j++)
        {
            AI_Role role = new AI_Role(lineItemList[j]);
            roleList.Add(role);
        }

        // Add the parameters in the file CSV to the roles
        while (br.canRead)
        {
            // In each later row, column 0 is the parameter key and column k holds the value for
            // the k-th role.
            List<string> lineList = br.ReadCSV(';');
            if (lineList == null || lineList.Count == 0)
                break;   // end of file reached
            // Rows with an empty key, or a key containing "//", are treated as comments and
            // skipped.
            if (!String.IsNullOrEmpty(lineList[0]) && !lineList[0].Contains("//"))
            {
                string key = lineList[0];
                int i = 0;
                foreach (AI_Role r in roleList)
                {
                    // i is the column for the current role. A short row stops early: "speed;3"
                    // sets speed only on the first role.
                    i++;
                    if (i >= lineList.Count) break;
                    // An empty cell leaves that role's parameter unset.
                    if (!TextUtil.isNullOrEmpty(lineList[i]))
                        r.loadParameter(key, lineList[i]);
                }
            }
        }

        // Remove roles with same name as preceding roles
        roleList.RemoveAll((AI_Role r) => { return (this[r.name] != null); });

        // Do not forget adding role in our dictionary for fast access by id
        roleList.ForEach((AI_Role r) => { idToRoleDict.Add(r.id, r); });

        // Attach these role with the old ones
        roles = ListUtil.ConcatArrays<AI_Role>(roles, roleList.ToArray());
    }

    #endregion
}
