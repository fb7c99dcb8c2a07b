/*
 * Debug-console handlers that report or change player state, each taking a string array whose
 * first entry is the command name and returning a CommandResult. They share one pattern: a null
 * array yields a default result, and a bare command or a lone "?" returns the help text as a
 * warning. Otherwise they find a player by name through GM.players.with, by number through the
 * GM.players indexer, or take GM.currentPlayer. They then read or change game state such as player
 * type, treasury, replacements or region ownership, and format a text report. Handlers that change
 * visible state also refresh the HUD or region views.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Commands to report/set player data
/// </summary>
public static class DebugCommandPlayers
{

    /// <summary>
    /// Get a list of Regions owned by a player
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult listPlayerRegions(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <playerName> (<y>) - Add 'y' display year of conquest.";
        // Help is shown only for the command alone or followed by exactly one "?"; "cmd ? y"
        // treats "?" as a player name.
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }

        string lPlayerName = parameters[1];
        Player lPlayer = GM.players.with(lPlayerName);
        if (lPlayer == null)
        {
            return new DebugCommandDefs.CommandResult("Player name is not valid");
        }
        RegionList lRegions = null;
        if (GM.regions != null)
        {
            if (lPlayer.nationSide == null)
            {
                return new DebugCommandDefs.CommandResult("Nation for Player is not valid");
            }
            // Regions are gathered by the player's nation side, which is why a player with no
            // nation side is rejected just above.
            lRegions = GM.regions.regionsFor(lPlayer.nationSide);
        }
        bool displayConquest = false; ;
        if (parameters.Length > 2)
        {
            // Only an exact lowercase "y" turns on the conquest year; "Y", "yes" or any other
            // value leaves it off.
            displayConquest = parameters[2].Equals("y");
        }
        StringBuilder lReturnString = new StringBuilder();
        // The explicit int conversion of RegionList supplies the bound for the indexer loop below.
        int lCount = (int)lRegions;
        Region lRegion = null;
        for (int c = 0; c < lCount; c++)
        {
            lRegion = lRegions[c];
            // Null slots in the region list are skipped, not reported.
            if (lRegion == null)
            {
                continue;
            }
            // Each region adds its own line with a leading newline, e.g. "\nNorth - Income 5 - VP
            // 2 - Conquest Year 12" when the flag is set.
            lReturnString.Append(string.Format("\n{0} - Income {1} - VP {2}{3}", lRegion.name, lRegion.income, lRegion.victoryPoints, displayConquest ? " - Conquest Year " + lRegion.yearConquest.ToString() : string.Empty));
        }

        // The header goes in the message, and the region lines go separately as the detail
        // argument.
        return new DebugCommandDefs.CommandResult("Regions for player " + lPlayer.DisplayName + " : ", LogType.Log, lReturnString.ToString());
    }

	/// <summary>
	/// Set and get player PlayerType
	/// </summary>
	/// <param name="parameters"></param>
	/// <returns></returns>
	public static DebugCommandDefs.CommandResult playerType(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <playerName> (<Disabled|Human|Computer>) ";
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        string lPlayerName = parameters[1];
        Player lPlayer = GM.players.with(lPlayerName);
        if (lPlayer == null)
        {
            return new DebugCommandDefs.CommandResult("Name " + parameters[1] + " is not valid");
        }
        // Starting from the current type lets a call without a third argument just report the type
        // unchanged.
        var lPlayerType = lPlayer.playerType;
        if (parameters.Length > 2)
        {
            try
            {
                // A parse that throws sends back the help text; Disabled is the fallback value
                // handed to the parser.
                lPlayerType = EnumTypes.str2EnumType<PlayerType>(parameters[2], PlayerType.Disabled);
            }
            catch
            {
                return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
            }
            // The player is changed only when a type argument was given.
            lPlayer.playerType = lPlayerType;
        }
        // The reply echoes the name as typed, not the player's DisplayName.
        return new DebugCommandDefs.CommandResult("Player " + parameters[1] + " Type is " + lPlayerType.ToString(), LogType.Log);
    }

	/// <summary>
	/// Get general informations on a player
	/// </summary>
	/// <param name="parameters"></param>
	/// <returns></returns>
	public static DebugCommandDefs.CommandResult playerInfos(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <playerIndex>";
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }

        int lPlayerIndex = 0;
        try
        {
            // The argument is a numeric index, not a name; non-numeric or out-of-range Int32 text
            // throws and is reported below.
            lPlayerIndex = Int32.Parse(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("Player Index " + parameters[1] + " should be an integer");
        }
        Player lPlayer = GM.players[lPlayerIndex];
        if (lPlayer == null)
        {
            return new DebugCommandDefs.CommandResult("Player Index " + parameters[1] + " is not valid");
        }
        // The body of the report comes from the player's own log() text.
        return new DebugCommandDefs.CommandResult("Player " + parameters[1] + " Infos : \n" + lPlayer.log(), LogType.Log);
    }

    /// <summary>
    /// Get the list of players
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult listPlayers(String[] parameters)
    {
        bool cardsInHands = false;
        bool cardsInDeck = false;
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        StringBuilder lReturnString = new StringBuilder();
        // If there is no player collection, the header is still returned with an empty list.
        if (GM.players != null)
        {
            List<Player> lPlayers = GM.players.players;
            if (lPlayers == null)
            {
                return new DebugCommandDefs.CommandResult("No players available");
            }
            // The card options are recognised only as the single argument and by exact match, so
            // at most one flag is set.
            if (parameters.Length == 2 && parameters[1].Equals("cardsHand"))
            {
                cardsInHands = true;
            }
            if (parameters.Length == 2 && parameters[1].Equals("cardsDeck"))
            {
                cardsInDeck = true;
            }
            int lCount = lPlayers.Count;
            for (int p = 0; p < lCount; p++)
            {
                lReturnString.Append(string.Format("\n{0} - Nation Side ID : {1} - Type : {2} - ID : {3} - Dead : {4}", lPlayers[p].DisplayName, lPlayers[p].nationSide, lPlayers[p].playerType.ToString(), lPlayers[p].id, lPlayers[p].eliminated ? "YES" : "NO"));
                // The hand listing takes precedence through else-if; the deck branch runs only
                // when the hand flag is off.
                if (cardsInHands)
                {
                    lReturnString.Append("\n   Cards: ");
                    int cardCount = lPlayers[p].cardsInHandCount;
                    // The first flag puts a comma only between names, e.g. "A, B, C" with no
                    // trailing separator.
                    bool first = true;
                    for (int c = 0; c < cardCount; c++)
                    {
                        if (!first)
                        {
                            lReturnString.Append(", ");
                        }
                        lReturnString.Append(lPlayers[p].cardsInHand[c].name);
                        first = false;
                    }
                }
                else if (cardsInDeck)
                {
                    lReturnString.Append("\n   Cards: ");
                    // totalCardsInDeckCount bounds the loop over the deck indexer.
                    int cardCount = lPlayers[p].totalCardsInDeckCount;
                    bool first = true;
                    for (int c = 0; c < cardCount; c++)
                    {
                        if (!first)
                        {
                            lReturnString.Append(", ");
                        }
                        lReturnString.Append(lPlayers[p].deck[c].name);
                        first = false;
                    }
                }
            }
        }

        return new DebugCommandDefs.CommandResult("List players : ", LogType.Log, lReturnString.ToString());
    }

    /// <summary>
    /// Eliminate a player
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult killPlayer(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <playerName>";
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        string lPlayerName = parameters[1];
        Player lPlayer = GM.players.with(lPlayerName);
        if (lPlayer == null)
        {
            return new DebugCommandDefs.CommandResult("ID " + parameters[1] + " is not valid");
        }

        // Elimination works by taking away every region the player's nation side holds.
        RegionList lRegions = GM.regions.regionsFor(lPlayer.nationSide);

        int lCount = (int)lRegions;


        Region lRegion = null;
        RegionView lRegionView = null;

        for (int r = 0; r < lCount; r++)
        {
            lRegion = lRegions[r];
            if (lRegion == null)
            {
                continue;
            }
            // Each region goes to a new default NationSide, stamped with the year of the
            // scenario's current date.
            GM.regions.changeNationality(GM.sc, lRegion, new NationSide(), GM.sc.Current.currentDate.date.Year, false, true, null);
            lRegionView = GM.regions.viewForRegion(lRegion);
            if (lRegionView == null)
            {
                continue;
            }
            // The region's view is refreshed so the map shows the new owner; regions without a
            // view are skipped.
            lRegionView.update();
        }
        return new DebugCommandDefs.CommandResult("Player eliminated : "+ parameters[1], LogType.Log);
    }

    /// <summary>
    /// Income
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult addIncome(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <Amount>";
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        // Income always goes to the current player; no player name is taken.
        Player lPlayer = GM.currentPlayer;
        if (lPlayer == null)
        {
            return new DebugCommandDefs.CommandResult("No valid player");
        }
        int lAmount = 0;
        try
        {
            // Convert.ToInt32 accepts negative text, so the command can also subtract; non-numeric
            // or overflowing text is reported as invalid.
            lAmount = Convert.ToInt32(parameters[1]);
        }
        catch
        {
            return new DebugCommandDefs.CommandResult("Invalid amount");
        }
        // For example, a treasury of 100 with the argument "-30" becomes 70.
        lPlayer.treasury += lAmount;
        // The HUD is refreshed so the new treasury shows at once.
        GSM.hud.updateHUDPlayerInfos();
        return new DebugCommandDefs.CommandResult("Added " + lAmount.ToString() + " to Player " + lPlayer.DisplayName, LogType.Log);
    }

    /// <summary>
    /// Set replacement
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static DebugCommandDefs.CommandResult setReplacement(String[] parameters)
    {
        DebugCommandDefs.CommandResult lResult = new DebugCommandDefs.CommandResult();
        if (parameters == null)
        {
            return lResult;
        }
        string helpString = DebugCommandDefs.helpMessage + parameters[0] + " <Count>";
        if (parameters.Length == 1 || (parameters.Length == 2 && parameters[1].Equals("?")))
        {
            return new DebugCommandDefs.CommandResult(helpString, LogType.Warning);
        }
        int lAmount = 0;
        // Whether a Replacement phase exists decides whether the current side is read and written.
        PhaseReplacement lPhase = GM.sc.Phases.getPhase(GamePhaseType.Replacement) as PhaseReplacement;
        if (lPhase != null)
        {
            // The starting value is the current side's count, or 0 when there is no Replacement
            // phase.
            lAmount = GM.currentSide.replacements;
        }
        try
        {
            // A parse failure is swallowed, leaving lAmount at its earlier value, which is then
            // reported.
            lAmount = Convert.ToInt32(parameters[1]);
            if (lPhase != null)
            {
                // The count is stored only when the Replacement phase exists.
                GM.currentSide.setReplacements(lAmount);
            }
        }
        catch
        {
        }
        // Without that phase the parsed number is still reported, e.g. "5" gives 5 although
        // nothing was set.
        return new DebugCommandDefs.CommandResult("Replacement count for player " + GM.currentPlayer.DisplayName + " : " + lAmount.ToString(), LogType.Log);
    }


}
