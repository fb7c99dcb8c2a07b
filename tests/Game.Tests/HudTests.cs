using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the player sees around the map: HUD, game log and messages, music and sound, in-game menu, statistics.</summary>
public class HudTests : GameTest
{
	/// <summary>
	/// The label is filled through its typeWriter, so it is read only after frames have run.
	/// </summary>
	static string phaseLabel(HUD hud) { return hud.phaseLabel.typeWriter.GetComponent<Text>().text; }

	/// <summary>Runs frames until the first phase's screen (an overlay on the game scene) has passed.</summary>
	bool untilNoOverlay() { return EngineLoop.RunUntil(() => !live<GameSceneManager>().HasOverlay, 300); }

	[Fact]
	public void J29_TheHUDShowsTurnDatePhaseSidesResourcesAndTensionOfTheGame()
	{
		Assert.True(startNewGame());
		EngineLoop.RunFrames(30);
		HUD hud = live<HUD>();
		Player blue = GM.currentPlayer, red = GM.sc.nextPlayer(false);
		// These values come from the shipped scenario: turn 1 of 6, its start date, a treasury of
		// 10 and tension 2.
		Assert.Equal("1/6", hud.timeInfos.turnText.text);
		Assert.Equal("1 April 1805", hud.timeInfos.dateText.text);
		Assert.Equal(L.str(GM.phases.current.name), phaseLabel(hud));
		Assert.Same(blue, hud.sidesInfos.currentSide.player);
		Assert.Same(red, hud.sidesInfos.enemySideA.player);
		Assert.Equal("10", hud.blockResources.treasuryText.text);
		Assert.Equal("2", hud.blockTension.tensionText.text);

		// A phase executed for the other player with other resources: the HUD follows the game state.
		GM.players.current = red;
		// The state is changed directly; the OnPhaseExecuted call below is what makes the HUD read
		// it again.
		red.treasury = 7;
		red.victoryPoints = 3;
		GM.sc.Current.tensionIndex = 4;
		GM.gameScene.OnPhaseExecuted();
		Assert.Same(red, hud.sidesInfos.currentSide.player);
		Assert.Same(blue, hud.sidesInfos.enemySideA.player);
		Assert.Equal("7", hud.blockResources.treasuryText.text);
		Assert.Equal("3", hud.blockResources.victoryPointsText.text);
		Assert.Equal("4", hud.blockTension.tensionText.text);

		// The next phase: its name on the phase label.
		GM.players.current = blue;
		// Blue is current again before the turn runs on; the phase type is kept so the test can
		// wait up to 300 frames for a different one.
		GamePhaseType first = GM.phases.current.type;
		Assert.True(EngineLoop.RunUntil(() => GM.phases.current.type != first, 300));
		EngineLoop.RunFrames(30);
		Assert.Equal(L.str(GM.phases.current.name), phaseLabel(hud));
	}

	[Fact]
	public void J30_TheGameLogRecordsAndInGameMessagesOpenAndClose()
	{
		Assert.True(startNewGame());
		GLV.log("Turn 1 begins");
		GLV.logError("No valid path found.");
		// true takes inactive entries too; they come in log order.
		GUIGameLog[] entries = MonoSingleton<GUIGameLogViewer>.Instance.root.GetComponentsInChildren<GUIGameLog>(true);
		Assert.Equal(new[] { "Turn 1 begins", "No valid path found." }, entries.Select(e => e.message.text));
		// An error entry is shown on red.
		Assert.Equal(Color.red, entries[1].background.color);

		// A message at a map position, as a refused drop shows it: it opens, then hides by itself.
		InGameMessageManager messages = MonoSingleton<InGameMessageManager>.Instance;
		messages.setColor(Color.red);
		messages.showDynamic("Unit_Drop_Already_Exists", Vector3.zero, true);
		InGameDynamicMessageWindow window = messages.dynamicMessageWindow;
		Assert.True(window.gameObject.activeSelf);
		Assert.Contains(L.str("Unit_Drop_Already_Exists"), window.text.text);
		// Seconds times 30 frames a second, plus 5 spare: for example, a 2 s delay and a 0.5 s
		// fade give 75 + 5 = 80 frames.
		EngineLoop.RunFrames((int)((window.hideTimeDelay + window.fadeOutTime) * 30) + 5);
		Assert.False(window.gameObject.activeSelf);
	}

	[Fact]
	public void J33_TheMusicPlaylistPlaysSongAfterSongAndSoundEffectsPlay()
	{
		Assert.True(startNewGame());
		SoundManager sound = MonoSingleton<SoundManager>.Instance;
		string[] playlist = PathGameData.EngineMusicPlaylist.Select(System.IO.Path.GetFileName).ToArray();
		Assert.True(sound.isPlaying(AudioType.SOUND_MUSIC));
		string first = sound.currentMusicClipName;
		Assert.Contains(first, playlist);
		// The (one second, silent) song ends; after the pause between songs another one of the playlist plays.
		Assert.True(EngineLoop.RunUntil(() => !sound.isPlaying(AudioType.SOUND_MUSIC), 100));
		// This wait is longer than the one for the end because it spans the pause between songs.
		Assert.True(EngineLoop.RunUntil(() => sound.isPlaying(AudioType.SOUND_MUSIC), 400));
		Assert.Contains(sound.currentMusicClipName, playlist);
		// This needs a playlist of at least two songs.
		Assert.NotEqual(first, sound.currentMusicClipName);

		// An effect the game loads by its path and plays (as a battle unit's cry): it plays and stays cached.
		Assert.False(sound.isPlaying(AudioType.SOUND_FX));
		SM.loadAudioClip(PathGameData.SoundBreakthroughStarts, string.Empty, AudioType.SOUND_FX, SM.play);
		// Two frames for the load's callback to play the clip.
		EngineLoop.RunFrames(2);
		Assert.True(sound.isPlaying(AudioType.SOUND_FX));
		// The clip stays cached under its path.
		Assert.NotNull(AM.getAudioClip(PathGameData.SoundBreakthroughStarts));
	}

	[Fact]
	public void J35_EscapeOrTheOptionButtonOpensTheInGameMenuAndClosingResumes()
	{
		Assert.True(startNewGame());
		GlobalManager gm = MonoSingleton<GlobalManager>.Instance;
		// While the phase's own screen is over the map, Escape is that screen's.
		Assert.True(EngineLoop.RunUntil(() => live<GameSceneManager>().HasOverlay, 100));
		act("key Escape");
		// The Escape went to the phase screen, not to the in-game menu.
		Assert.Null(live<InGameMenu>());
		Assert.True(untilNoOverlay());

		act("key Escape");
		Assert.NotNull(live<InGameMenu>());
		// inGame is false while the menu is open and true again once it closes.
		Assert.False(gm.inGame);
		act("key Escape");
		Assert.Null(live<InGameMenu>());
		Assert.True(gm.inGame);

		act("HUD.onOptionButton");
		Assert.NotNull(live<InGameMenu>());
		act("InGameMenu.onClose");
		Assert.Null(live<InGameMenu>());
		Assert.True(gm.inGame);
	}
}
