/*
 * Console command that lists structures from GM.structures, sorted by name, one line each with id,
 * fortification flag, base fortification level, owning side, size, unit count and kind labels. As
 * with the region commands, it takes the tokenised command line and returns a
 * DebugCommandDefs.CommandResult, and it gives an error only when the registry exists but is
 * empty.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// <para>Description: Debug OGUI Command Structures</para>
/// <para>Responsibility: Holds all methods callable through the DebugInGameConsole for Structures operations</para>
/// </summary>

public static class DebugCommandStructures
{
	#region List Commands
    public static DebugCommandDefs.CommandResult listStructures(string[] parameters)
    {
        if (parameters == null)
        {
            return new DebugCommandDefs.CommandResult("No command", LogType.Error, string.Empty);
        }

        StringBuilder message = new StringBuilder();
        if (GM.structures != null)
        {
            Structure[] structures = GM.structures.toList.ToArray();
            if (structures.Length == 0)
            {
                return new DebugCommandDefs.CommandResult("No structures available", LogType.Error, string.Empty);
            }

            Structure[] structuresSorted = new Structure[structures.Length];
            structures.CopyTo(structuresSorted, 0);
            // Sorts a copy by name, so the registry's order is kept.
            Array.Sort(structuresSorted, (r1, r2) => r1.name.CompareTo(r2.name));

            StringBuilder sb = new StringBuilder();

            int count = structuresSorted.Length;

            Structure struc = null;

            NationSide nationSide = null;

            for (int i = 0; i < count; ++i)
            {
                // A single builder is reused for the labels and cleared for each structure, so
                // labels from one structure do not carry into the next.
                sb.Remove(0, sb.Length);

                struc = structuresSorted[i];

                // Structure kind
                if (struc.IsAirport)
                    sb.Append("Airport ");
                if (struc.IsPort)
                    sb.Append("Port ");
                if (struc.StructureSize == StructureSizeType.Big)
                    sb.Append("City ");
                if (struc.StructureSize == StructureSizeType.Small)
                    sb.Append("Colony ");
                if (struc.IsFortification)
                    sb.Append("Fortification ");
                if (struc.StructureSize == StructureSizeType.Medium)
                    sb.Append("Town ");

                // Structure owner
                nationSide = GM.nationSides[struc.Nation];

                message.Append(string.Format("\n{0} - ID {1} - Fort {2} - Max Def Pts {3} - {4} - Cat. {5} - Unit Nb {6} - {7}", struc.name, struc.id, struc.IsFortification, struc.BaseFortificationLevel, nationSide == null ? "No Side ??" : nationSide.DisplayName, struc.StructureSize.ToString(), struc.UnitCount, sb.ToString()));
            }
        }

        return new DebugCommandDefs.CommandResult("List Structures : ", LogType.Log, message.ToString());
    }
	#endregion
}
