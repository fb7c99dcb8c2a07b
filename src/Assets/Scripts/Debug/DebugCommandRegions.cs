/*
 * Console commands that report on regions held in the GM registries, and in a few cases change
 * them. Each method receives the tokenised command line, with parameters[0] as the command name
 * and later entries as its arguments, and returns a DebugCommandDefs.CommandResult holding a
 * headline, a log type and an optional detail text. Most follow one shape: reject a null array,
 * answer with a help warning when arguments are missing or the first is "?", look the region up,
 * then build the report in a StringBuilder. The calls that visibly write to game state are
 * setResources in regionIncome, GM.regions.changeNationality in changeNationality, and
 * setShowConnectionsView in showConnections.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// <para>Description: Debug OGUI Command Regions</para>
/// <para>Responsibility: Holds all methods callable through the DebugInGameConsole for Regions operations</para>
/// </summary>

public static class DebugCommandRegions
{
	#region List Commands

	/// <summary>
	/// Lists regions sorted by name, one line each with name and id. When GM.regions is null it
	/// still returns a success headline with empty detail, but an existing registry with no regions
	/// is reported as an error.
	/// </summary>
	public static DebugCommandDefs.CommandResult listRegions(string[] parameters)
	{
		// Every command rejects a null array first, because the help text and the lookups below
		// read parameters[0] and parameters[1].
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		StringBuilder message = new StringBuilder();
		if (GM.regions != null)
		{
			// Copies the registry into an array so that the length check and the sort work on a
			// snapshot.
			Region[] regions = GM.regions.toList.ToArray();
			if (regions.Length == 0)
			{
				return new DebugCommandDefs.CommandResult("No regions available", LogType.Error, string.Empty);
			}

			Region[] regionsSorted = new Region[regions.Length];
			regions.CopyTo(regionsSorted, 0);
			// Sorts a second copy, so the registry's own order is untouched; string.CompareTo is
			// culture-sensitive, so "Alaska" sorts before "Brazil".
			Array.Sort(regionsSorted, (r1, r2) => r1.name.CompareTo(r2.name));

			int count = regionsSorted.Length;
			for (int i = 0; i < count; ++i)
			{
			    // Each entry starts with a newline, so the detail text begins with a line break
			    // rather than ending with one.
			    message.Append(string.Format("\n{0} - ID : {1} - RawName : {2}", regionsSorted[i].name, regionsSorted[i].id, regionsSorted[i].name));
			}
		}

		return new DebugCommandDefs.CommandResult("List regions : ", LogType.Log, message.ToString());
	}

	/// <summary>
	/// Prints one line for each anchor of the named region, taking the region name as the first
	/// argument.
	/// </summary>
	public static DebugCommandDefs.CommandResult regionAnchors(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		// The help text echoes the command name exactly as the user typed it.
		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <RegionName>";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
		{
			return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
		}

		if (GM.regions == null)
		{
			return new DebugCommandDefs.CommandResult("Error no region available", LogType.Error, string.Empty);
		}

	    // Uses the registry's string indexer; the getter commands further down use regionWithName
	    // instead.
	    Region region = GM.regions[parameters[1]];
		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("No valid region found", LogType.Error, string.Empty);
		}

		StringBuilder message = new StringBuilder();
		// The loop is bounded by anchorCount(), not by the length of the anchors collection.
		int count = region.anchorCount();
		for (int i = 0; i < count; ++i)
		{
			message.Append(region.anchors[i].toString() + "\n");
		}

		return new DebugCommandDefs.CommandResult("List anchors for region : " + L.str(region.name), LogType.Log, message.ToString());
	}

	/// <summary>
	/// For each nation side, walks every region and lists that side's unit stacks in it, so the
	/// work is sides times regions: two sides and three regions give six stack lookups.
	/// </summary>
	public static DebugCommandDefs.CommandResult listRegionsUnits(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		StringBuilder message = new StringBuilder();

		var nationSides = GM.nationSides.toList;
		// A null side list counts as zero sides, so the loop is skipped and the detail text comes
		// back empty.
		int numNationSide = nationSides == null ? 0 : nationSides.Count;
		int regionCount = GM.regions.count;

		UnitStackList usl = null;
		int usc = 0;

		for (int sideIndex = 0; sideIndex < numNationSide; ++sideIndex)
		{
			message.AppendFormat("\n\n***** SIDE = {0}\n", nationSides[sideIndex].DisplayName);

			for (int i = 0; i < regionCount; ++i)
			{
				usl = GM.regions[i].unitsAlliedStackList(nationSides[sideIndex], true);
				// A null stack list counts as zero stacks, so no header is written and the inner
				// loop runs zero times.
				usc = usl == null ? 0 : usl.stackCount;
				if (usc != 0)
				{
					// A region gets a header line only when the side has at least one stack there.
					message.AppendFormat("\n\t{0} : {1}\n", GM.regions[i].name, usc);
				}

				for (int j = 0; j < usc; ++j)
				{
					// Stacks inside a structure are wrapped in brackets, for example "[ stack ]";
					// all other stacks print bare.
					message.AppendFormat("\t\t - {0}{1}{2}\n", usl[j].insideStructure ? "[ " : string.Empty, usl[j], usl[j].insideStructure ? " ]" : string.Empty);
				}
			}
		}

		return new DebugCommandDefs.CommandResult("List regions units : ", LogType.Log, message.ToString());
	}

	/// <summary>
	/// Reports an error only when the registry exists but holds no regions; otherwise the theaters
	/// list is joined with newlines into the detail text.
	/// </summary>
	public static DebugCommandDefs.CommandResult listTheaters(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        System.Collections.Generic.List<string> theaters = new System.Collections.Generic.List<string>();

        if (GM.regions != null)
        {
            Region[] regions = GM.regions.toList.ToArray();
            if (regions.Length == 0)
            {
                return new DebugCommandDefs.CommandResult("No regions available", LogType.Error, string.Empty);
            }
        }

        return new DebugCommandDefs.CommandResult("List theaters : \n", LogType.Log, string.Join("\n", theaters.ToArray()));
    }

    public static DebugCommandDefs.CommandResult listTheatersRegions(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        string helpMessage = DebugCommandDefs.helpMessage + parameters[0] + " <theaterName>";

        // Help is shown when only the command name is given, or when exactly one argument is "?";
        // with three or more tokens, "?" is not treated as a help request.
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpMessage, LogType.Warning, string.Empty);
        }

        StringBuilder message = new StringBuilder();
        return new DebugCommandDefs.CommandResult("Regions for theaters " + parameters[1] + ": \n", LogType.Log, message.ToString());
    }

    /// <summary>
    /// Lists each region in registry order (unsorted) with its name, id and the text of its
    /// modifiers.
    /// </summary>
    public static DebugCommandDefs.CommandResult listRegionBonus(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        StringBuilder message = new StringBuilder();
        if (GM.regions != null)
        {
            Region[] regions = GM.regions.toList.ToArray();
            if (regions.Length == 0)
            {
                return new DebugCommandDefs.CommandResult("No regions available", LogType.Error, string.Empty);
            }

            int count = regions.Length;
            for (int i = 0; i < count; ++i)
            {
                // The format puts no newline after the modifiers text, so consecutive entries run
                // together unless that text ends in one.
                message.AppendFormat("Region {0} ({1})\n\n{2}", regions[i].name, regions[i].id, regions[i].GetModifiers().toString());
            }
        }
        return new DebugCommandDefs.CommandResult("List Regions bonus : ", LogType.Log, message.ToString());
    }

    /// <summary>
    /// Lists each region in registry order with the name of its state value.
    /// </summary>
    public static DebugCommandDefs.CommandResult listRegionState(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        StringBuilder message = new StringBuilder();
        if (GM.regions != null)
        {
            Region[] regions = GM.regions.toList.ToArray();
            if (regions.Length == 0)
            {
                return new DebugCommandDefs.CommandResult("No regions available", LogType.Error, string.Empty);
            }

            int count = regions.Length;
            for (int i = 0; i < count; ++i)
            {
                message.AppendFormat("Region {0} : {1}\n", regions[i].name, regions[i].state.ToString());
            }
        }
        return new DebugCommandDefs.CommandResult("List Regions states : ", LogType.Log, message.ToString());
    }

	#endregion

    #region Getter/Setter Commands

	/// <summary>
	/// Looks a region up by its raw name and reports its victory points, income and side in the
	/// headline alone.
	/// </summary>
	public static DebugCommandDefs.CommandResult region(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		// Raw names use underscores for spaces, since the console splits arguments on whitespace,
		// as the help text shows.
		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <regionNameRaw> - For \"South Africa\" type \"South_Africa\"";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }
		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions.regionWithName(parameters[1]);
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning, string.Empty);
		}

		// The side's DisplayName is read without a null check, unlike regionNation, which uses ?.
		// for the same value.
		return new DebugCommandDefs.CommandResult("Region " + region.name + " has Victory Points : " + region.victoryPoints + " - Income : " + region.income + " - Side : " + region.nationSide.DisplayName, LogType.Log, string.Empty);
	}

	/// <summary>
	/// Without a third argument, reports the region's current victory points; with one, the parsed
	/// number is what gets reported.
	/// </summary>
	public static DebugCommandDefs.CommandResult regionVP(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <regionNameRaw> (<VP>) - For \"South Africa\" type \"South_Africa\"";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions.regionWithName(parameters[1]);
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning, string.Empty);
		}

		int vp = region.victoryPoints;
		if (parameters.Length > 2)
		{
			try
			{
				// Int32.Parse throws on text such as "abc" or on values beyond int range such as
				// "3000000000"; both cases land in the catch.
				vp = Int32.Parse(parameters[2]);
			}
			catch
			{
				return new DebugCommandDefs.CommandResult(DebugCommandDefs.wrongFormatError, LogType.Error, string.Empty);
			}
		}

		return new DebugCommandDefs.CommandResult("Region's victory points is " + vp, LogType.Log, string.Empty);
	}

	/// <summary>
	/// Without a third argument, reports the region's income; with one, sets it. For example,
	/// "regionIncome South_Africa 25" calls setResources(25, 0) and reports 25.
	/// </summary>
	public static DebugCommandDefs.CommandResult regionIncome(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <regionNameRaw> (<income>) - For \"South Africa\" type \"South_Africa\"";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions.regionWithName(parameters[1]);
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning, string.Empty);
		}

		int inc = region.income;
		if (parameters.Length > 2)
		{
			try
			{
				inc = Int32.Parse(parameters[2]);
			}
			catch
			{
				return new DebugCommandDefs.CommandResult(DebugCommandDefs.wrongFormatError, LogType.Error, string.Empty);
			}

			// Reached only after a successful parse, so a malformed number returns the format
			// error and leaves the region unchanged.
			region.setResources(inc, 0);
		}

		return new DebugCommandDefs.CommandResult("Region's income is " + inc, LogType.Log, string.Empty);
	}

	/// <summary>
	/// Validates the region name the same way as the other getters before building the reply.
	/// </summary>
	public static DebugCommandDefs.CommandResult regionTheater(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <regionNameRaw> (<theater>) - For \"South Africa\" type \"South_Africa\"";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions.regionWithName(parameters[1]);
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning, string.Empty);
		}

		string thr = string.Empty;

		return new DebugCommandDefs.CommandResult("Region's theater is " + thr, LogType.Log, string.Empty);
	}

	public static DebugCommandDefs.CommandResult regionNation(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <regionNameRaw> (<nationName>) - For \"South Africa\" type \"South_Africa\"";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions.regionWithName(parameters[1]);
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name is not valid", LogType.Warning, string.Empty);
		}

		// A third argument, when present, is echoed as the nation. Otherwise the region's side
		// name is used, and ?. makes a region with no side print nothing after "is ".
		return new DebugCommandDefs.CommandResult("Nation for region " + region.name + " is " + (parameters.Length > 2 ? parameters[2] : region.nationSide?.DisplayName), LogType.Log, string.Empty);
	}

	#endregion

	#region Infos Commands

	/// <summary>
	/// Returns the text of region.log() as the detail for the named region.
	/// </summary>
	public static DebugCommandDefs.CommandResult infosRegion(string[] parameters)
	{
		if (parameters == null)
		{
			return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
		}

		string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <RegionName>";

		if (parameters.Length < 2 || parameters[1].Equals("?"))
		{
			return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
		}

		Region region = null;
		if (GM.regions != null)
		{
			region = GM.regions[parameters[1]];
		}

		if (region == null)
		{
			return new DebugCommandDefs.CommandResult("Region name " + parameters[1] + " is not valid", LogType.Warning, string.Empty);
		}

		return new DebugCommandDefs.CommandResult("Infos Region : ", LogType.Log, region.log());
	}

    /// <summary>
    /// Present all the connections of the passed region
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult connections(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <RegionName>";

        if (parameters.Length < 2 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

        Region region = null;
        if (GM.regions != null)
        {
            region = GM.regions[parameters[1]];
        }

        if (region == null)
        {
            return new DebugCommandDefs.CommandResult("Region name " + parameters[1] + " is not valid", LogType.Warning, string.Empty);
        }

        // A null result from connectionsFor gives a warning; an empty list instead falls through
        // and returns an empty detail.
        var connections = GM.connections.connectionsFor(region);
        if (connections == null)
        {
            return new DebugCommandDefs.CommandResult("No connections found", LogType.Warning, string.Empty);
        }

        int count = connections.Count;
        // The count passed here is only the builder's initial character capacity, not a limit.
        var sb = new StringBuilder(count);

        Region connReg = null;
        for (int i = 0; i < count; ++i)
        {
            // Each connection is resolved against the queried region; a null result still writes a
            // placeholder line, so the output keeps one line per connection.
            connReg = connections[i].connectedRegion(region);

            if (connReg == null)
            {
                sb.AppendFormat("\n - No connected region");
            }
            else
            {
                // A connected region with no current terrain prints "No Terrain" instead of a
                // description.
                sb.AppendFormat("\n - Region {0} - Natural Type {1} - Transport Type {2} - Region Terrain {3}", connReg.name, connections[i].naturalType.ToString(), connections[i].BaseLocoType.ToString(), connReg.currentTerrain == null ? "No Terrain" : connReg.currentTerrain.description);
            }
        }

        return new DebugCommandDefs.CommandResult("Regions connected to region " + region.name + " : ", LogType.Log, sb.ToString());
    }

    /// <summary>
    /// Indicates wether the passed region allows supply distribution
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult allowSupply(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        // The flag comes before the region name, which is why three tokens are needed and the name
        // is read from parameters[2].
        string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <0/1> <RegionName>";

        if (parameters.Length < 3 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

        Region region = null;
        if (GM.regions != null)
        {
            // The region is resolved before the flag is parsed, so an unknown name is reported
            // even when the flag is also malformed.
            region = GM.regions[parameters[2]];
        }

        if (region == null)
        {
            return new DebugCommandDefs.CommandResult("Region name " + parameters[2] + " is not valid", LogType.Warning, string.Empty);
        }

        bool allow = false;
        try
        {
            // Any integer other than 1 counts as not allowed, so "2" gives false; only
            // non-integers reach the error reply.
            allow = int.Parse(parameters[1]) == 1;
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("Only 0 (not allowed) and 1 (allowed) are accepted as values.", LogType.Warning, string.Empty);
        }

        return new DebugCommandDefs.CommandResult("Regions " + region.name + (allow ? " allow supply" : " doesn't allow supply"), LogType.Log, string.Empty);
    }

    #endregion

    #region Edit Commands


    /// <summary>
    /// Changed the nationality of the passed regions to the passed nationSide
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult changeNationality(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        // The region name starts at parameters[2], and the loop below also treats every later
        // token as a region name.
        string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <NationSideIndex> <RegionName> - NationSideIndex = 0, 1, 2, ...";

        if (parameters.Length < 3 || parameters[1].Equals("?"))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

        int nationSideNumber = 0;
        if (GM.regions == null)
        {
            return new DebugCommandDefs.CommandResult("Error database not initialized", LogType.Warning, string.Empty);
        }
        try
        {
            // A non-integer index returns a warning before any region is touched.
            nationSideNumber = Int32.Parse(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("NationSideIndex has to be an integer.", LogType.Warning, string.Empty);
        }
        // Indexes the nation sides of GM.sc by the parsed number; a null entry is rejected just
        // below.
        NationSide nationSide = GM.sc.NationSides[nationSideNumber];
        if (nationSide == null)
        {
            return new DebugCommandDefs.CommandResult("No NationSide with given index exists", LogType.Warning, string.Empty);
        }

        Region region = null;

        RegionView regionView = null;
        // Every token from index 2 onward is treated as a region name, so one command can convert
        // several regions.
        for (int i = 2; i < parameters.Length; i++)
        {
            region = GM.regions[parameters[i]];

            // Unknown names are skipped silently, so the success message is returned even when no
            // name matched.
            if (region == null)
                continue;

            // The current scenario year is passed along with the change.
            GM.regions.changeNationality(GM.sc, region, nationSide, GM.currentScenario.currentDate.date.Year, false, true, null);

            regionView = GM.regions.viewForRegion(region);
            // Refreshes the region's view so the new owner shows on the map, and skips the refresh
            // when no view is returned.
            if (regionView)
                regionView.update();
        }

        return new DebugCommandDefs.CommandResult("Regions's nationality changed to " + nationSide.DisplayName, LogType.Log, string.Empty);
    }

    #endregion

    #region Display Commands

    /// <summary>
    /// Applies the same help rule as listTheatersRegions, then echoes the theater name in the
    /// headline.
    /// </summary>
    public static DebugCommandDefs.CommandResult theaterNations(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <theater> (<nation>) - For \"South Africa\" type \"South_Africa\"";

        if (parameters.Length < 2 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

        string theaterName = parameters[1];
        return new DebugCommandDefs.CommandResult("Theater " + theaterName + "'s nations in presence are : ", LogType.Log, string.Empty);
    }

    public static DebugCommandDefs.CommandResult showConnections(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        string hStr = DebugCommandDefs.helpMessage + parameters[0] + " <0/1>";

        if (parameters.Length < 2 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(hStr, LogType.Warning, string.Empty);
        }

		bool showConnections = false;
        try
        {
            // Unlike the other commands, a non-integer does not produce a format error here: it
            // falls back to hiding, so "yes" hides the connections.
            showConnections = (int.Parse(parameters[1]) == 1);
        }
        catch
        {
            showConnections = false;
        }

        // Applies the flag to every region view on GSM.map, so a single command switches all
        // connection views at once.
        var rvs = GSM.map.regionViews;
        int count = rvs.Count;
        for (int i = 0; i < count; ++i)
        {
            rvs[i].setShowConnectionsView(showConnections);
        }

        return new DebugCommandDefs.CommandResult((showConnections ? "Show" : "Hide") + " connections views", LogType.Log, string.Empty);
    }

    #endregion
}
