/*
 * Owns the one UserProfile instance. Load reads the profile and the optional debug parameters;
 * Save writes the profile. Save raises OnNatoOptionChanged only when useNatoIcons differs from the
 * value recorded at the previous Load or Save.
 */
using System;
using System.Collections.Generic;
using PELSARAEngine;

public class UserProfileManager
{
    public event System.Action OnNatoOptionChanged;

    public UserProfile UserProfile { get; }

    public UserProfileManager()
    {
        this.UserProfile = new UserProfile();
    }

    /// <summary>
    /// This is the baseline for change detection. It is false until Load sets it.
    /// </summary>
    private bool prevUseNatoIcons;

    public bool Load()
    {
        bool success = this.UserProfile.Load();
        this.prevUseNatoIcons = this.UserProfile.useNatoIcons;
        // Runs after the profile loads, so the phases listed in the debug file replace any
        // deactivated phases.
        this.LoadDebugParams();

        return success;
    }

    public void Save()
    {
        if (this.UserProfile.useNatoIcons != this.prevUseNatoIcons)
        {
            this.prevUseNatoIcons = this.UserProfile.useNatoIcons;
            // Listeners are notified before the profile is written, and only once per change.
            this.OnNatoOptionChanged?.Invoke();
        }

        this.UserProfile.Save();
    }

    protected bool LoadDebugParams()
    {
        Dictionary<string, object> parser = null;

        try
        {
            parser = ParserUtil.Load(PathGameData.GameDebugParamsFile);
        }
        catch
        {
            // A missing or unreadable debug file is normal and leaves SharedData untouched.
            return false; // not required
        }

        if (parser == null)
        {
            return false; // not required
        }

        // Without a "debugParams" key, the root dictionary itself is read.
        if (parser.ContainsKey("debugParams"))
        {
            parser = parser["debugParams"] as Dictionary<string, object>;
        }

        // State
        SharedData.debugMode = ParserUtil.GetBoolean(parser, "pelvabexDebugMode", false);

        // Logic
        SharedData.debugModeNoAirBattle = ParserUtil.GetBoolean(parser, "noAirBattle", SharedData.debugModeNoAirBattle);
        // Each flag falls back to its current SharedData value.
        SharedData.debugCardPlay = ParserUtil.GetBoolean(parser, "cardPlay", SharedData.debugCardPlay);
        SharedData.debugNoForcedCards = ParserUtil.GetBoolean(parser, "noForcedCards", SharedData.debugNoForcedCards);
        SharedData.debugNoRailroad = ParserUtil.GetBoolean(parser, "noRailroad", SharedData.debugNoRailroad);
        SharedData.checkScenarioHash = ParserUtil.GetBoolean(parser, "scenarioHashCheck", SharedData.checkScenarioHash);

        SharedData.mainTimeScale = ParserUtil.GetFloat(parser, "mainTimeScale", SharedData.mainTimeScale);

        // Phases
        GamePhaseType[] phaseTypes = EnumTypes.enum2ValuesArray<GamePhaseType>();

        int len = phaseTypes.Length;

        List<GamePhaseType> deactivatedPhases = new List<GamePhaseType>();

        for (int i = 0; i < len; ++i)
        {
            // Each phase is looked up by its enum name and defaults to enabled. None is never
            // deactivated.
            bool state = ParserUtil.GetBoolean(parser, phaseTypes[i].ToString(), true);

            if (!state && phaseTypes[i] != GamePhaseType.None)
            {
                deactivatedPhases.Add(phaseTypes[i]);
            }
        }

        // Replaces the profile's list outright, even with an empty one.
        this.UserProfile.SetDeactivatedPhases(deactivatedPhases);

        return true;
    }
}
