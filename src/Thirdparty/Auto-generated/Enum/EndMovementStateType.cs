/*
 * Bit flags for how a move ends; BattleAndFusion (5) is Battle plus Fusion combined.
 */
using System;

[Flags]
public enum EndMovementStateType
{
	None = 0,
	Battle = 1,
	ChangeNationality = 2,
	Fusion = 4,
	BattleAndFusion = 5,
	LoadInUnit = 8,
	LoadInStructure = 0x10,
	Overrun = 0x20,
	Blockade = 0x40,
	BreaksBlockade = 0x80
}
