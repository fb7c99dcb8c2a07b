/*
 * Lists every scenario event from GM.events sorted by name, each with its playable state for GM.sc
 * and an active marker. The plain form prints one numbered line per event; "details <n>" prints
 * only the event at index n of that sorted order, with its activation turns, effects and
 * conditions, so the indices from the plain listing are the ones to pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class DebugCommandEvents
{
    public static DebugCommandDefs.CommandResult list(string[] parameters)
    {
        bool details = false;

        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        // The "?" help text is returned as LogType.Log, which makes its isOk true.
        if (parameters.Length >= 2 && parameters[1] == "?")
            return new DebugCommandDefs.CommandResult("listEvents [details <event number>]", LogType.Log);

        StringBuilder res = new StringBuilder();

        // get the event's name from the controller
        if (GM.events != null)
        {
            ScenarioEvent[] values = GM.events.ToArray;
            if (values == null)
                return new DebugCommandDefs.CommandResult("No events available", LogType.Error);

            // Sorting a copy keeps the array from ToArray in its own order; the comparison is
            // string.CompareTo on names, which is culture-sensitive.
            ScenarioEvent[] sortedValues = new ScenarioEvent[values.Length];
            values.CopyTo(sortedValues, 0);
            Array.Sort(sortedValues, delegate(ScenarioEvent r1, ScenarioEvent r2)
            {
                return r1.name.CompareTo(r2.name);
            });

            int num = -1;
            // Only three entries of the form "details <integer>" enable details; "listEvents
            // details 4" sets num to 4 and prints event (4) alone, while a number past the end
            // prints nothing.
            details = (parameters.Length == 3 && parameters[1].Equals("details") && int.TryParse(parameters[2], out num));
            int size = sortedValues.Length;
            for (int i = 0; i < size; i++)
            {
                var gc = GM.sc;
                var ev = sortedValues[i];

                // Playable state is refreshed for each event on every pass, whether or not that
                // event is printed.
                string played = (ev.UpdatePlayableState(gc) ? " Playable " : " Not Playable (" + ev.ReasonNotPlayable + ")");
                string active = (ev.IsActive ? " Active " : "");

                if (details)
                {
                    if (i == num)
                    {
                        // list played turns
                        StringBuilder playedOn = new StringBuilder();
                        if (ListUtil.isNotEmpty(ev.PlayTurns))
                        {
                            playedOn.Append("Activated on: ");
                            // PlayablePhases is indexed in step with PlayTurns, so it needs at
                            // least as many entries; each activation is written as
                            // T<turn>(<phase>) with no separator.
                            for (int j = 0; j < ev.PlayTurns.Count; j++)
                                playedOn.Append(string.Format("T{0}({1})", ev.PlayTurns[j], ev.PlayablePhases[j]));
                        }
                        else
                            playedOn.Append("Never activated!");

                        // print effects and cond
                        StringBuilder effectsDetails = new StringBuilder();
                        List<GameEventEffect> effects = ev.MainEffects;
                        if (effects != null)
                        {
                            for (int j = 0; j < effects.Count; j++)
                            {
                                effectsDetails.Append("\nEffect " + j.ToString() + "\n");
                                effectsDetails.Append(effects[j].ToString());
                            }
                        }

                        StringBuilder conditionDetails = new StringBuilder();
                        List<GameEventCondition> conditions = ev.Conditions;
                        if (conditions != null)
                        {
                            for (int j = 0; j < conditions.Count; j++)
                            {
                                conditionDetails.Append("\nCondition " + j.ToString() + "\n");
                                conditionDetails.Append(conditions[j].ToString());
                            }
                        }

                        // The activation history, argument 5, is printed just under the name line,
                        // before the effects and conditions blocks.
                        res.Append(string.Format("\n\n({0}) {1}{2}\n{5}\n* Effects *\n{3}\n\n* Conditions *\n{4}\n",
                                                  i, ev.name, played + active, effectsDetails, conditionDetails, playedOn));
                    }
                }
                else
                {
                    res.Append(string.Format("({0}) {1}{2}\n", i, sortedValues[i].name, played + active));
                }
            }
        }

        return new DebugCommandDefs.CommandResult("List events : ", LogType.Log, res.ToString());
    }
}
