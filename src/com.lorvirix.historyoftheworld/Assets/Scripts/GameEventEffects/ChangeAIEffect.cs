/*
 * Applies AI profiles to nation sides when a game event fires. fromDictionaryImpl reads a "states"
 * list from scenario data and builds one ChangeAIProfile for each non-empty entry. Each entry
 * holds a side guid, an AI_Profile named after the owning event, and the unit guids that the
 * profile's loader reported. Save data adds nothing here. canBeAppliedImpl allows the effect only
 * when that list has at least one entry, and applyImpl hands each profile to the aiMind behaviour
 * of the player who holds that side.
 */
using System;
using System.Collections.Generic;

public class ChangeAIEffect : GameEventEffect
{
    /// <summary>
    /// One parsed entry: the profile to apply, the side whose player receives it, and the units the
    /// profile's loader reported as matching.
    /// </summary>
    protected struct ChangeAIProfile
    {
        public AI_Profile aiProfile;
        public Guid nationSideGuid;
        public List<Guid> matchingUnits;
    }

    protected List<ChangeAIProfile> changeAIProfiles;

    public ChangeAIEffect()
    {
        changeAIProfiles = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        return !ListUtil.isNullOrEmpty(changeAIProfiles);
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // An entry whose side or player cannot be found is skipped, and the rest still apply. No
        // feedback is produced either way.
        foreach (ChangeAIProfile profile in changeAIProfiles)
        {
            NationSide side = sc.NationSides[profile.nationSideGuid];
            if (side == null)
            {
                continue;
            }
            Player p = sc.Players.with(side);
            if (p == null)
            {
                continue;
            }
            p.aiMind.behaviour.applyAIProfileTo(profile.aiProfile, profile.matchingUnits);
        }
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (!base.fromDictionaryImpl(paramsDict, fromSave))
        {
            return false;
        }
        // Only scenario data rebuilds the list. If the "states" value comes back null, the new
        // list stays empty, so canBeAppliedImpl rejects the effect.
        if (!fromSave && paramsDict.ContainsKey("states"))
        {
            changeAIProfiles = new List<ChangeAIProfile>();
            List<object> statePlanningList = ParserUtil.GetGeneric<List<object>>(paramsDict, "states");
            if (statePlanningList != null)
            {
                foreach (Dictionary<string, object> planningDict in statePlanningList)
                {
                    if (DictionaryUtil.isNullOrEmpty(planningDict))
                    {
                        continue;
                    }
                    ChangeAIProfile profile = new ChangeAIProfile();
                    profile.nationSideGuid = ParserUtil.GetGuid(planningDict, "side");
                    if (profile.aiProfile == null)
                    {
                        profile.aiProfile = new AI_Profile(evt.name, evt.id);
                    }
                    List<Guid> matchingUnits = null;
                    profile.aiProfile.loadFromDictionary(planningDict, out matchingUnits);
                    profile.matchingUnits = matchingUnits;
                    changeAIProfiles.Add(profile);
                }
            }
        }
        return true;
    }

}
