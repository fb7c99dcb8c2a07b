/*
 * Starts a new game of the shipped scenario and waits for the draw-card phase with two cards in
 * hand. It then loads a one-event card file that gives Blue control of a Red region holding units
 * enemy to Blue. After the next phase starts, it checks that the effect applied, the region is
 * Blue's, and no enemy units remain there.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Control of regions given by card effects, on a new game of the shipped scenario.</summary>
public class ControlTests : GameTest
{
	const string blueId = "00000000-0000-0000-0001-000000000001", redId = "00000000-0000-0000-0001-000000000002";

	[Fact]
	public void J66_AControlEffectTakesARegionWithDefendersAndTheyLeave()
	{
		Assert.True(startNewGame());
		EngineLoop.RunUntil(() => GM.sc.Phases.currentPhaseType == GamePhaseType.DrawCard && GM.sc.Players.current.cardsInHand.count == 2, 600);
		EngineLoop.RunFrames(30);
		// Return collects the drawn cards, as in the base class's answer.
		act("key Return");
		NationSide blue = GM.sc.NationSides[new Guid(blueId)];
		// First throws if no Red region holds units enemy to Blue, so the scenario must start with
		// one.
		Region held = GM.sc.Regions.toList.First(r => r.nationSide.id.ToString() == redId && !Util.isNullOrEmpty(r.unitsEnemy(blue)));
		string tmp = Path.Combine(userDir, "control.json");
		File.WriteAllText(tmp, "{\"events\": [{\"id\": \"00000000-0000-0000-00e0-0000000c0001\", \"name\": \"T_Take\", \"sideId\": \"" + blueId
			+ "\", \"target\": \"Both\", \"playablePhases\": [\"DrawCard\"], \"conditionsOp\": \"AllConditions\", \"effects\": [{\"id\": \"00000000-0000-0000-00e1-0000000c0001\", "
			+ "\"type\": \"CE_SetLocationControl\", \"effectParameters\": {\"targetType\": \"RegionsOrStructures\", \"sideId\": \"" + blueId + "\", \"targetChoice\": {\"choiceType\": \"NoChoice\"}, "
			+ "\"location\": {\"locationType\": \"Regions\", \"zone\": {\"zoneType\": \"Regions\", \"regions\": [\"" + held.id + "\"]}}}}]}]}");
		Assert.True(GM.events.fromDictionary(ParserUtil.Load(tmp), false));
		GM.events.updateIdModels(GM.sc, false);
		bool done = false;
		GM.events.OnNewPhaseStarted(() => done = true);
		// The wait's result is not asserted, so a missed phase shows up in the asserts below.
		EngineLoop.RunUntil(() => done, 120);
		EngineLoop.RunFrames(60);
		Assert.True(GM.events[new Guid("00000000-0000-0000-00e0-0000000c0001")].MainEffects[0].applied);
		Assert.Equal(blueId, held.nationSide.id.ToString());
		Assert.True(Util.isNullOrEmpty(held.unitsEnemy(blue)));
	}
}
