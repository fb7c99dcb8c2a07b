/*
 * Lists every card known to GM.cards in name order, with whether it is playable for GM.sc and
 * whether it is active. Without arguments each card gets one numbered line; with "details <n>"
 * only the card at index n of the same sorted order is printed, adding its play history, effects
 * and conditions. The numbers shown by the plain listing are therefore the ones the details form
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class DebugCommandCards
{
    public static DebugCommandDefs.CommandResult list(string[] parameters)
    {
        bool details = false;

        if (parameters == null)
            return new DebugCommandDefs.CommandResult("No command", LogType.Error);

        // A "?" as entry 1 returns the syntax text with LogType.Log, so it is reported as ok.
        if (parameters.Length >= 2 && parameters[1] == "?")
            return new DebugCommandDefs.CommandResult("listCards [details <card number>]", LogType.Log);

        StringBuilder res = new StringBuilder();

        // get the card's name from the controller
        if (GM.cards != null)
        {
            Card[] values = GM.cards.toArray;
            if (values == null)
                return new DebugCommandDefs.CommandResult("No cards available", LogType.Error);

            // Sorting a copy leaves the array returned by toArray in its own order; names are
            // compared with string.CompareTo, which is culture-sensitive.
            Card[] sortedValues = new Card[values.Length];
            values.CopyTo(sortedValues, 0);
            Array.Sort(sortedValues, delegate(Card r1, Card r2)
            {
                return r1.name.CompareTo(r2.name);
            });

            int num = -1;
            // Details mode needs exactly three entries, the word "details" and an integer;
            // "listCards details 2" sets num to 2. An index outside the list matches no card and
            // yields empty text.
            details = (parameters.Length == 3 && parameters[1].Equals("details") && int.TryParse(parameters[2], out num));
            int size = sortedValues.Length;
            for (int i = 0; i < size; i++)
            {
                var gc = GM.sc;
                var card = sortedValues[i];
                // UpdatePlayableState is called for every card, including those skipped in details
                // mode, and its result picks the playable text.
                string playable = (card.UpdatePlayableState(gc) ? " Playable " : " Not Playable (" + card.ReasonNotPlayable + ")");
                string active = (card.IsActive ? " Active " : "");

                if (details)
                {
                    if (i == num)
                    {
                        // list played turns
                        StringBuilder playedOn = new StringBuilder();
                        if (ListUtil.isNotEmpty(card.PlayTurns))
                        {
                            playedOn.Append("Played on: ");
                            // PlayTurns and PlayablePhases are read with the same index, so
                            // PlayablePhases must hold at least as many entries as PlayTurns; each
                            // play appears as T<turn>(<phase>).
                            for (int j = 0; j < card.PlayTurns.Count; j++)
                                playedOn.Append(string.Format("T{0}({1})", card.PlayTurns[j], card.PlayablePhases[j]));
                        }
                        else
                            playedOn.Append("Never played!");

                        StringBuilder effectsDetails = new StringBuilder();
                        List<GameEventEffect> effects = card.MainEffects;
                        if (effects != null)
                        {
                            for (int j = 0; j < effects.Count; j++)
                            {
                                effectsDetails.Append("\nEffect " + j.ToString() + "\n");
                                effectsDetails.Append(effects[j].ToString());
                            }
                        }

                        StringBuilder conditionDetails = new StringBuilder();
                        List<GameEventCondition> conditions = card.Conditions;
                        if (conditions != null)
                        {
                            for (int j = 0; j < conditions.Count; j++)
                            {
                                conditionDetails.Append("\nCondition " + j.ToString() + "\n");
                                conditionDetails.Append(conditions[j].ToString());
                            }
                        }

                        // Argument 5, the play history, is placed right after the name line, ahead
                        // of the effects and conditions blocks.
                        res.Append(string.Format("\n\n({0}) {1}{2}\n{5}\n* Effects *\n{3}\n\n* Conditions *\n{4}\n",
                                                  i, card.name, playable + active, effectsDetails, conditionDetails, playedOn));
                    }
                }
                else
                {
                    res.Append(string.Format("({0}) {1}{2}\n", i, card.name, playable + active));
                }
            }
        }

        return new DebugCommandDefs.CommandResult("List cards : ", LogType.Log, res.ToString());
    }
}
