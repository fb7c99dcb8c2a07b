/*
 * Plays game audio from one singleton object that owns a music source, an ambient source and
 * round-robin pools of three effect and three UI sources. Clips are loaded asynchronously by
 * loadClip from Resources or from disk, cached through AM, appended to the clip list for their
 * channel and announced through a callback; onClipLoaded then picks a clip with next and starts it
 * through play. A playlist keeps only the current and the next song in pMusicClips and reschedules
 * itself with Invoke. Fade-outs for music, ambient and effects share one coroutine driven by the
 * isFadingOut flags, and stored channel volumes come from squaring a slider value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PELSARAEngine;
using UnityEngine;

public class SoundManager : MonoSingleton<SoundManager> {

	// Properties

	public bool playOnFirstLoaded { get; set; }

	/// <summary>
	/// These flags make next pick a uniformly random clip instead of walking the list in order; the
	/// playRandom* methods set them to true and nothing here resets them.
	/// </summary>
	public bool randomFX { get; set; }
	public bool randomMusic { get; set; }
	public bool randomAmbientSnd { get; set; }

	/// <summary>
	/// Copied onto the source's loop property in play(AudioType) each time a clip starts, so a
	/// change takes effect on the next start only.
	/// </summary>
	public bool loopFX { get; set; }
	public bool loopMusic { get; set; }
	public bool loopAmbientSnd { get; set; }

	/// <summary>
	/// Stored as already squared and multiplied values (see onVolumeSliderChanged), in the 0 to 1
	/// range scaled by the channel multiplier. They are 0 until the slider handler first runs for
	/// that channel.
	/// </summary>
	public float musicVolume { get; protected set; }
	public float fxVolume { get; protected set; }
	public float ambientSndVolume { get; protected set; }

	/// <summary>
	/// Returns null instead of throwing when the pool is null or the index is out of range.
	/// </summary>
	protected AudioSource currentFxSource {
		get {
			try {
				return pFxSources[pCurrentFxSourceIndex];
			} catch {
				return null;
			}
		}
	}

	protected AudioSource currentUISndSource {
		get {
			try {
				return pUISndSources[pCurrentUISndSourceIndex];
			} catch {
				return null;
			}
		}
	}

	/// <summary>
	/// Empty when music is stopped, so isPlayingMusic is false for any name while nothing plays.
	/// The name is the file name set in loadClip, extension included.
	/// </summary>
	public string currentMusicClipName {
		get { return pMusicSource != null && pMusicSource.isPlaying ? pMusicSource.clip?.name : String.Empty; }
	}

	/// <summary>
	/// Seconds a full-volume fade takes; every channel fades by its stored volume divided by this
	/// per second.
	/// </summary>
	public float fadeOutDuration = 1f;

	public bool isFadingOutMusic { get; protected set; }
	public bool isFadingOutAmbientSnd { get; protected set; }
	/// <summary>
	/// Effect fading has no flag of its own: it lasts as long as fxFadingSource holds any source
	/// index.
	/// </summary>
	public bool isFadingOutFX { get { return !ListUtil.isNullOrEmpty(fxFadingSource); } }

	// Variables

	protected const float interSongSilence = 10f;
	protected const float pMusicVolumeMultiplier = 1f;
	/// <summary>
	/// Ambient sound is stored at three quarters of the slider-derived volume; volume() divides it
	/// back out.
	/// </summary>
	protected const float pAmbientSndVolumeMultiplier = 0.75f;
	protected const float pFxVolumeMultiplier = 1f;
	/// <summary>
	/// Pool sizes: up to three effects and three UI sounds can overlap before a playing source is
	/// reused.
	/// </summary>
	protected const int numFxSources = 3;
	protected const int numUISndSources = 3;
	/// <summary>
	/// Used both to validate a requested extension and to strip extensions from Resources paths in
	/// loadClip.
	/// </summary>
	protected string[] pValidExt;

	protected AudioSource pMusicSource;
	protected AudioSource pAmbientSndSource;

	protected List<AudioSource> pFxSources;
	protected List<AudioSource> pUISndSources;
	protected int pCurrentFxSourceIndex;
	protected int pCurrentUISndSourceIndex;

	protected List<AudioClip> pFxClips;
	protected List<AudioClip> pMusicClips;
	protected List<AudioClip> pAmbientSndClips;

	/// <summary>
	/// pPlaylistPaths is the full playlist; pPlaylistNotPlayedPaths is what remains before the next
	/// refill from it. playlistClipLoading stops a second song load from starting while one is in
	/// flight.
	/// </summary>
	protected List<string> pPlaylistPaths;
	protected List<string> pPlaylistNotPlayedPaths;
	protected bool playlistClipLoading;

	/// <summary>
	/// Sequential cursors used by next when the random flags are off; each wraps to 0 at the end of
	/// its list.
	/// </summary>
	protected int pLastFxIndex;
	protected int pLastMusicIndex;
	protected int pLastAmbientSndIndex;

	protected System.Random rng;

	/// <summary>
	/// Indices into pFxSources that fadeOutCoroutine is currently lowering; an index is removed
	/// when its source reaches zero or is reused by play.
	/// </summary>
	public List<int> fxFadingSource = new List<int>();
	/// <summary>
	/// Set by stop when a fade is requested, and applied when the fade finishes so the clip list is
	/// cleared only after the sound has died out.
	/// </summary>
	protected bool clearLoadedMusicAfterFade;
	protected bool clearLoadedAmbientSndAfterFade;
	protected bool clearLoadedFXAfterFade;

	// Singleton functions

	protected override void OnSingletonAwake() {
		// Eight AudioSources in total are added to this GameObject: music, ambient, three effects
		// and three UI sources.
		base.OnSingletonAwake();

		rng = new System.Random();

		// The audio sources are part of the singleton object
		pMusicSource = gameObject.AddComponent<AudioSource>();
		pAmbientSndSource = gameObject.AddComponent<AudioSource>();

		pFxSources = new List<AudioSource>();
		for(int i = 0; i < numFxSources; i++) {
			pFxSources.Add(gameObject.AddComponent<AudioSource>());
		}

		pUISndSources = new List<AudioSource>();
		for(int i = 0; i < numUISndSources; i++) {
			pUISndSources.Add(gameObject.AddComponent<AudioSource>());
			// UI sources never loop; play(AudioType) does not set loop for them, so this setting
			// is the only one.
			pUISndSources[i].loop = false;
		}

		pValidExt = new string[] { ".ogg", ".wav" };

		// loadClip adds the loaded clips to these lists
		pFxClips = new List<AudioClip>();
		pMusicClips = new List<AudioClip>();
		pAmbientSndClips = new List<AudioClip>();
	}

	// Functions

	public void play(AudioClip clip, AudioType type) {
		// Nothing happens for a null clip, so a failed load that reaches here is silently ignored.
		if(clip == null) {
			return;
		}

		if(type == AudioType.SOUND_AMBIENT && pAmbientSndSource != null) {
			pAmbientSndSource.clip = clip;
		} else if(type == AudioType.SOUND_MUSIC && pMusicSource != null) {
			pMusicSource.clip = clip;
		} else if(type == AudioType.SOUND_FX && pFxSources != null) {
			// Effects and UI sounds take the next source in their pool, so a new sound does not
			// cut the one just started unless all sources are busy.
			AudioSource source = nextFxSource();
			if(source != null) {
				source.clip = clip;
			}
		} else if(type == AudioType.SOUND_UI && pUISndSources != null) {
			AudioSource source = nextUISndSource();
			if(source != null) {
				source.clip = clip;
			}
		}

		// The source is started even when no branch above matched; play(AudioType) then replays
		// whatever clip that source already has.
		play(type);
	}

	protected void play(AudioType type) {
		if(type == AudioType.SOUND_AMBIENT && pAmbientSndSource != null) {
			pAmbientSndSource.loop = loopAmbientSnd;
			pAmbientSndSource.volume = ambientSndVolume;
			pAmbientSndSource.Play();
		} else if(type == AudioType.SOUND_MUSIC && pMusicSource != null) {
			pMusicSource.loop = loopMusic;
			pMusicSource.volume = musicVolume;
			pMusicSource.Play();
		} else if(type == AudioType.SOUND_FX && pFxSources != null) {
			// The source about to be reused may still be in a fade from an earlier stop; dropping
			// its index keeps the coroutine from fading the new sound.
			if(fxFadingSource.Contains(pCurrentFxSourceIndex)) {
				fxFadingSource.Remove(pCurrentFxSourceIndex);
			}

			AudioSource source = currentFxSource;
			if(source != null) {
				// Loop and volume are written on every start, which also restores a volume left
				// low by a fade or by mute.
				source.loop = loopFX;
				source.volume = fxVolume;
				source.Play();
			}
		} else if(type == AudioType.SOUND_UI && pUISndSources != null) {
			AudioSource source = currentUISndSource;
			if(source != null) {
				source.volume = fxVolume;
				source.Play();
			}
		}
	}

	protected AudioSource nextFxSource() {
		if(ListUtil.isNullOrEmpty(pFxSources)) {
			return null;
		}

		for(int i = pCurrentFxSourceIndex; i != pCurrentFxSourceIndex; i++) {
			if(i >= pFxSources.Count) {
				i = 0;
			}

			if(pFxSources[i] != null && !pFxSources[i].isPlaying) {
				pCurrentFxSourceIndex = i;
				return pFxSources[pCurrentFxSourceIndex];
			}
		}

		// Round-robin advance: with three sources and index 2, the index becomes 3, wraps to 0,
		// and source 0 is returned even if it is still playing.
		pCurrentFxSourceIndex++;
		if(pCurrentFxSourceIndex >= pFxSources.Count) {
			pCurrentFxSourceIndex = 0;
		}

		return pFxSources[pCurrentFxSourceIndex];
	}

	protected AudioSource nextUISndSource() {
		if(ListUtil.isNullOrEmpty(pUISndSources)) {
			return null;
		}

		for(int i = pCurrentUISndSourceIndex; i != pCurrentUISndSourceIndex; i++) {
			if(i >= pUISndSources.Count) {
				i = 0;
			}

			if(pUISndSources[i] != null && !pUISndSources[i].isPlaying) {
				pCurrentUISndSourceIndex = i;
				return pUISndSources[pCurrentUISndSourceIndex];
			}
		}

		pCurrentUISndSourceIndex++;
		if(pCurrentUISndSourceIndex >= pUISndSources.Count) {
			pCurrentUISndSourceIndex = 0;
		}

		return pUISndSources[pCurrentUISndSourceIndex];
	}

	// Stop playing sound
	public void stop(AudioType type, bool clearLoaded = false, bool fadeout = false, string fxClipPath = null) {
		// A music stop is ignored while a music fade is running; the coroutine itself calls stop
		// again with fadeout false when the volume reaches zero.
		if(type == AudioType.SOUND_MUSIC && pMusicSource != null) {
			if(isFadingOutMusic) {
				return;
			}
			if(fadeout) {
				fadeOut(type);
				// The clearLoaded request is recorded after the fade is started and read by
				// fadeOutCoroutine when the volume hits zero.
				clearLoadedMusicAfterFade = clearLoaded;
				return;
			}
			pMusicSource.Stop();
			pLastMusicIndex = 0;
			// A hard music stop also cancels the pending next-song Invoke and forgets the
			// playlist, so a stopped playlist does not restart itself.
			CancelInvoke("playNextSongInPlaylist");
			pPlaylistPaths = null;
			pPlaylistNotPlayedPaths = null;
			if(clearLoaded && !ListUtil.isNullOrEmpty(pMusicClips)) {
				pMusicClips.Clear();
			}
		} else if(type == AudioType.SOUND_AMBIENT && pAmbientSndSource != null) {
			if(isFadingOutAmbientSnd) {
				return;
			}
			if(fadeout) {
				fadeOut(type);
				clearLoadedAmbientSndAfterFade = clearLoaded;
				return;
			}
			pAmbientSndSource.Stop();
			if(clearLoaded && !ListUtil.isNullOrEmpty(pAmbientSndClips)) {
				pAmbientSndClips.Clear();
			}
		} else if(type == AudioType.SOUND_FX && pFxSources != null) {
			// Effects have no early return on an ongoing fade, so further sources, or a specific
			// clip by path, can join a fade that is already running.
			if(fadeout) {
				fadeOut(type, fxClipPath);
				clearLoadedFXAfterFade = clearLoaded;
				return;
			}
			for(int i = 0; i < pFxSources.Count; i++) {
				if(pFxSources[i] != null) {
					pFxSources[i].Stop();
				}
			}
			if(clearLoaded && !ListUtil.isNullOrEmpty(pFxClips)) {
				pFxClips.Clear();
			}
		} else if(type == AudioType.SOUND_UI && pUISndSources != null) {
			for(int i = 0; i < pUISndSources.Count; i++) {
				if(pUISndSources[i] != null) {
					pUISndSources[i].Stop();
				}
			}
		}
	}

	/// <summary>
	/// Marks what should fade and starts the shared coroutine only when no other channel is fading,
	/// since a running coroutine already loops over all three flags and picks up the new one.
	/// </summary>
	protected void fadeOut(AudioType type, string fxClipPath = null) {
		switch(type) {
			case AudioType.SOUND_FX:
				if(ListUtil.isNullOrEmpty(pFxSources)) {
					return;
				}
				bool bStateChanged = false;
				if(!TextUtil.isNullOrEmpty(fxClipPath)) {
					// Matching uses the file name because loadClip names each clip after its file,
					// extension included. Only the first playing source with that name and not
					// already fading is faded.
					string fileName = System.IO.Path.GetFileName(fxClipPath);
					for(int i = 0; i < numFxSources; i++) {
						if(pFxSources[i].isPlaying) {
							AudioClip clip = pFxSources[i].clip;
							if(clip != null && clip.name == fileName && !fxFadingSource.Contains(i)) {
								fxFadingSource.Add(i);
								bStateChanged = true;
								break;
							}
						}
					}
				} else {
					// Without a path every effect source is queued, whether or not it is playing.
					bStateChanged = true;
					for(int i = 0; i < numFxSources; i++) {
						if(!fxFadingSource.Contains(i)) {
							fxFadingSource.Add(i);
						}
					}
				}
				if(bStateChanged && !isFadingOutMusic && !isFadingOutAmbientSnd) {
					StartCoroutine(fadeOutCoroutine());
				}
				break;
			case AudioType.SOUND_UI:
				break;
			case AudioType.SOUND_MUSIC:
				if(isFadingOutMusic || pMusicSource == null) {
					return;
				}
				isFadingOutMusic = true;
				if(!isFadingOutAmbientSnd && !isFadingOutFX) {
					StartCoroutine(fadeOutCoroutine());
				}
				break;
			case AudioType.SOUND_AMBIENT:
				if(isFadingOutAmbientSnd || pAmbientSndSource == null) {
					return;
				}
				isFadingOutAmbientSnd = true;
				if(!isFadingOutMusic && !isFadingOutFX) {
					StartCoroutine(fadeOutCoroutine());
				}
				break;
		}
	}

	/// <summary>
	/// Runs once per frame until no channel is fading. Each frame lowers a channel by deltaTime
	/// times its stored volume over fadeOutDuration, so a fade from full stored volume takes
	/// fadeOutDuration seconds. Example: musicVolume 0.64, duration 1, 60 frames per second: about
	/// 0.0107 per frame, zero after about 60 frames.
	/// </summary>
	protected IEnumerator fadeOutCoroutine() {
		while(isFadingOutMusic || isFadingOutAmbientSnd || isFadingOutFX) {
			if(isFadingOutMusic) {
				float currentVolume = pMusicSource.volume;
				currentVolume -= Time.deltaTime * musicVolume / fadeOutDuration;
				if(currentVolume <= 0f) {
					// The flag is cleared before calling stop, so stop passes its fading check and
					// performs the hard stop and any pending clear.
					isFadingOutMusic = false;
					stop(AudioType.SOUND_MUSIC, clearLoadedMusicAfterFade);
				} else {
					pMusicSource.volume = currentVolume;
				}
			}

			if(isFadingOutAmbientSnd) {
				float currentVolume = pAmbientSndSource.volume;
				currentVolume -= Time.deltaTime * ambientSndVolume / fadeOutDuration;
				if(currentVolume <= 0f) {
					currentVolume = 0f;
					isFadingOutAmbientSnd = false;
					stop(AudioType.SOUND_AMBIENT, clearLoadedAmbientSndAfterFade);
				} else {
					pAmbientSndSource.volume = currentVolume;
				}
			}

			if(isFadingOutFX) {
				for(int i = 0; i < numFxSources; i++) {
					if(fxFadingSource.Contains(i)) {
						float currentVolume = pFxSources[i].volume;
						currentVolume -= Time.deltaTime * fxVolume / fadeOutDuration;
						if(currentVolume <= 0f) {
							fxFadingSource.Remove(i);
							// The source is stopped and its volume set back to fxVolume, so its
							// next use in play is audible.
							pFxSources[i].Stop();
							pFxSources[i].volume = fxVolume;
							// With a clear requested, the effect clip list is emptied each time
							// any fading source finishes, not once for the whole fade.
							if(clearLoadedFXAfterFade && pFxClips != null) {
								pFxClips.Clear();
							}
						} else {
							pFxSources[i].volume = currentVolume;
						}
					}
				}
			}

			yield return null;
		}
	}

	// Play random sound
	public void playRandomFX() {
		// With no loaded clips this does nothing; the list overloads instead load clips and let
		// onClipLoaded start playback.
		if(ListUtil.isNullOrEmpty(pFxSources) || ListUtil.isNullOrEmpty(pFxClips)) {
			return;
		}
		randomFX = true;
		play(next(AudioType.SOUND_FX), AudioType.SOUND_FX);
	}

	public void playRandomFX(List<string> clipPath) {
		if(clipPath == null) {
			return;
		}
		randomFX = true;
		// Loading replaces earlier effect clips, because preLoad defaults clearPrevious to true.
		preLoad(AudioType.SOUND_FX, clipPath);
	}

	public void playRandomFX(List<string> clipName, string fromDir) {
		if(clipName == null) {
			return;
		}
		randomFX = true;
		preLoad(AudioType.SOUND_FX, clipName, fromDir);
	}

	public void playRandomFX(List<string> clipName, string fromDir, string ext) {
		if(clipName == null) {
			return;
		}
		randomFX = true;
		preLoad(AudioType.SOUND_FX, clipName, fromDir, ext);
	}

	/// <summary>
	/// Playlist songs are loaded one at a time from disk paths; only the path list is kept for the
	/// whole playlist.
	/// </summary>
	public void playPlaylist(List<string> clipPaths) {
		if(pMusicSource == null || ListUtil.isNullOrEmpty(clipPaths)) {
			return;
		}
		if(pMusicSource.isPlaying) {
			pMusicSource.Stop();
		}

		// The caller's list is copied twice: one copy is the full playlist used for refills, the
		// other is consumed as songs are picked.
		pPlaylistPaths = new List<string>(clipPaths);
		pPlaylistNotPlayedPaths = new List<string>(clipPaths);

		if(pMusicClips == null) {
			pMusicClips = new List<AudioClip>();
		} else {
			pMusicClips.Clear();
		}
		// The playlist keeps at most two clips here, the one playing and the next one loaded.
		pMusicClips.Capacity = 2;

		playNextSongInPlaylist();
	}

	// Callback called when a song from a playlist finished loading
	public void onNextPlaylistSongLoaded(AudioClip clip, AudioType type) {
		// Also reached with a null clip when a load fails; the path was then dropped from the
		// playlist, and the call below starts loading another one.
		playlistClipLoading = false;
		if(!pMusicSource.isPlaying) {
			// the loop of playNextSongInPlaylist probably broke when it tried to access pMusicClips[1] because we weren't done loading
			CancelInvoke("playNextSongInPlaylist");
			playNextSongInPlaylist();
		}
	}

	public void playNextSongInPlaylist() {
		// Returns while a song is still playing; the scheduled call after the song's length plus
		// the silence normally finds the source stopped.
		if(ListUtil.isNullOrEmpty(pPlaylistPaths) || pMusicSource.isPlaying) {
			return;
		}

		AudioClip nextSong = null;
		// One clip means the first song has just loaded. With two, the second is played and the
		// finished one dropped, so the list returns to one current song while the next is loaded.
		if(pMusicClips.Count == 1) {
			nextSong = pMusicClips[0];
		} else if(pMusicClips.Count == 2) {
			nextSong = pMusicClips[1];
			pMusicClips.RemoveAt(0);
		}

		// Play the next song if we have one loaded
		if(nextSong != null) {
			play(nextSong, AudioType.SOUND_MUSIC);
			// Schedules the next step after the song's length plus interSongSilence seconds; stop
			// cancels this Invoke.
			Invoke("playNextSongInPlaylist", nextSong.length + interSongSilence);
		}

		// Load the other song if we don't have one
		if(!playlistClipLoading) {
			if(ListUtil.isNullOrEmpty(pPlaylistNotPlayedPaths)) {
				pPlaylistNotPlayedPaths = new List<string>(pPlaylistPaths);
			}
			// In random mode any remaining path is picked; otherwise the earliest remaining path.
			// Removing it means each path plays once before the refill.
			int idx = (randomMusic) ? rng.Next(0, pPlaylistNotPlayedPaths.Count) : 0;
			string clipPath = pPlaylistNotPlayedPaths[idx];
			pPlaylistNotPlayedPaths.RemoveAt(idx);

			playlistClipLoading = true;
			// The clip is added to pMusicClips when it finishes, and the callback may start it if
			// nothing is playing.
			StartCoroutine(loadClip(clipPath, ".ogg", AudioType.SOUND_MUSIC, onNextPlaylistSongLoaded, true));
		}
	}

	public void playRandomMusic() {
		if(pMusicSource == null || ListUtil.isNullOrEmpty(pMusicClips)) {
			return;
		}
		randomMusic = true;
		play(next(AudioType.SOUND_MUSIC), AudioType.SOUND_MUSIC);
	}

	public void playRandomMusic(List<string> clipPath) {
		if(clipPath == null) {
			return;
		}
		randomMusic = true;
		preLoad(AudioType.SOUND_MUSIC, clipPath);
	}

	public void playRandomMusic(List<string> clipName, string fromDir) {
		if(clipName == null) {
			return;
		}
		randomMusic = true;
		preLoad(AudioType.SOUND_MUSIC, clipName, fromDir);
	}

	public void playRandomMusic(List<string> clipName, string fromDir, string ext) {
		if(clipName == null) {
			return;
		}
		randomMusic = true;
		preLoad(AudioType.SOUND_MUSIC, clipName, fromDir, ext);
	}

	public void playRandomAmbientSnd() {
		if(pAmbientSndSource == null || ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			return;
		}
		randomAmbientSnd = true;

		// next needs a non-empty list, which the guard above ensures.
		AudioClip clip = next(AudioType.SOUND_AMBIENT);
		play(clip, AudioType.SOUND_AMBIENT);
	}

	public void playRandomAmbientSnd(List<string> clipPath) {
		if(clipPath == null) {
			return;
		}
		randomAmbientSnd = true;
		preLoad(AudioType.SOUND_AMBIENT, clipPath);
	}

	public void playRandomAmbientSnd(List<string> clipName, string fromDir) {
		if(clipName == null) {
			return;
		}
		randomAmbientSnd = true;
		preLoad(AudioType.SOUND_AMBIENT, clipName, fromDir);
	}

	public void playRandomAmbientSnd(List<string> clipName, string fromDir, string ext) {
		if(clipName == null) {
			return;
		}
		randomAmbientSnd = true;
		preLoad(AudioType.SOUND_AMBIENT, clipName, fromDir, ext);
	}

	// Get activity
	public bool isPlaying(AudioType type) {
		if(type == AudioType.SOUND_FX) {
			if(ListUtil.isNullOrEmpty(pFxSources)) {
				return false;
			}
			for(int i = 0; i < pFxSources.Count; i++) {
				if(pFxSources[i] != null && pFxSources[i].isPlaying) {
					return true;
				}
			}
			return false;
		} else if(type == AudioType.SOUND_UI) {
			if(ListUtil.isNullOrEmpty(pUISndSources)) {
				return false;
			}
			for(int i = 0; i < pUISndSources.Count; i++) {
				if(pUISndSources[i] != null && pUISndSources[i].isPlaying) {
					return true;
				}
			}
			return false;
		} else if(type == AudioType.SOUND_MUSIC) {
			return (pMusicSource != null && pMusicSource.isPlaying);
		} else {
			return (pAmbientSndSource != null && pAmbientSndSource.isPlaying);
		}
	}

	public bool isPlayingMusic(string clipName) {
		// Requires a non-empty name, so an empty name never matches the empty current name
		// returned while stopped.
		return (TextUtil.isNotEmpty(clipName) && clipName == currentMusicClipName);
	}

	/// <summary>
	/// Callers must ensure the list for the type is not empty. Random mode draws an index from 0 up
	/// to Count minus 1. Sequential example with three clips and cursor 2: returns clip 2, the
	/// cursor becomes 3, equals Count, and wraps to 0.
	/// </summary>
	protected AudioClip next(AudioType type) {
		AudioClip ret = null;

		if(type == AudioType.SOUND_FX) {
			if(randomFX) {
				return pFxClips[rng.Next(0, pFxClips.Count)];
			}
			// Protects against a cursor left past the end when the list has shrunk since the last
			// call.
			if(pLastFxIndex >= pFxClips.Count) {
				pLastFxIndex = 0;
			}
			ret = pFxClips[pLastFxIndex];
			pLastFxIndex++;
			if(pLastFxIndex == pFxClips.Count) {
				pLastFxIndex = 0;
			}
		} else if(type == AudioType.SOUND_MUSIC) {
			if(randomMusic) {
				return pMusicClips[rng.Next(0, pMusicClips.Count)];
			}
			if(pLastMusicIndex >= pMusicClips.Count) {
				pLastMusicIndex = 0;
			}
			ret = pMusicClips[pLastMusicIndex];
			pLastMusicIndex++;
			if(pLastMusicIndex == pMusicClips.Count) {
				pLastMusicIndex = 0;
			}
		} else {
			if(randomAmbientSnd) {
				return pAmbientSndClips[rng.Next(0, pAmbientSndClips.Count)];
			}
			if(pLastAmbientSndIndex >= pAmbientSndClips.Count) {
				pLastAmbientSndIndex = 0;
			}
			ret = pAmbientSndClips[pLastAmbientSndIndex];
			pLastAmbientSndIndex++;
			if(pLastAmbientSndIndex == pAmbientSndClips.Count) {
				pLastAmbientSndIndex = 0;
			}
		}

		return ret;
	}

	/// <summary>
	/// The slider value is squared, clamped to 0 to 1, then scaled for its channel. Example: slider
	/// 0.8 gives 0.64; ambient stores 0.64 times 0.75, so 0.48. UI has no stored volume and uses
	/// fxVolume.
	/// </summary>
	public void onVolumeSliderChanged(float slider, AudioType type) {
		float volume = sliderToVolume(slider);
		volume = Mathf.Max(0f, Mathf.Min(1f, volume));

		if(type == AudioType.SOUND_FX && !ListUtil.isNullOrEmpty(pFxSources)) {
			volume *= pFxVolumeMultiplier;
			fxVolume = volume;
		} else if(type == AudioType.SOUND_MUSIC && pMusicSource != null) {
			volume *= pMusicVolumeMultiplier;
			musicVolume = volume;
		} else if(type == AudioType.SOUND_AMBIENT && pAmbientSndSource != null) {
			volume *= pAmbientSndVolumeMultiplier;
			ambientSndVolume = volume;
		}

		// Pushes the new stored volume to the channel's sources at once, including ones already
		// playing.
		updateSourceVolume(type);
	}

	protected void updateSourceVolume(AudioType type, float volume = -1f) {
		// Minus one is the marker for using the stored channel volume; any other value, such as 0
		// from mute, is applied as is without being stored.
		bool updateToSavvedVolume = (volume == -1f);

		// Effects and UI share fxVolume, so a change to either updates both pools.
		if(type == AudioType.SOUND_FX || type == AudioType.SOUND_UI) {
			float vol = updateToSavvedVolume ? fxVolume : volume;
			for(int i = 0; i < pFxSources.Count; i++) {
				if(pFxSources[i] == null) {
					continue;
				}
				pFxSources[i].volume = vol;
			}
			for(int i = 0; i < pUISndSources.Count; i++) {
				if(pUISndSources[i] == null) {
					continue;
				}
				pUISndSources[i].volume = vol;
			}
		} else if(type == AudioType.SOUND_MUSIC) {
			if(updateToSavvedVolume) {
				pMusicSource.volume = musicVolume;
			} else {
				pMusicSource.volume = volume;
			}
		} else if(type == AudioType.SOUND_AMBIENT) {
			if(updateToSavvedVolume) {
				pAmbientSndSource.volume = ambientSndVolume;
			} else {
				pAmbientSndSource.volume = volume;
			}
		}
	}

	/// <summary>
	/// Inverse of onVolumeSliderChanged. Example: ambient stored 0.48, divided by 0.75 gives 0.64,
	/// square root gives slider 0.8.
	/// </summary>
	public float volume(AudioType type) {
		if(type == AudioType.SOUND_FX || type == AudioType.SOUND_UI) {
			return volumeToSlider(fxVolume / pFxVolumeMultiplier);
		} else if(type == AudioType.SOUND_MUSIC) {
			return volumeToSlider(musicVolume / pMusicVolumeMultiplier);
		} else if(type == AudioType.SOUND_AMBIENT) {
			return volumeToSlider(ambientSndVolume / pAmbientSndVolumeMultiplier);
		}
		return 0f;
	}

	public float sliderToVolume(float slider) {
		return slider * slider;
	}

	public float volumeToSlider(float volume) {
		return Mathf.Sqrt(volume);
	}

	/// <summary>
	/// Sets the sources' volume to 0 only; the stored volumes stay, and play writes the stored
	/// volume again on the next start.
	/// </summary>
	public void mute(AudioType type) {
		updateSourceVolume(type, 0f);
	}

	public void unmute(AudioType type) {
		updateSourceVolume(type, -1f);
	}


	// Pre Load

	public void preLoadMusic(List<string> clipName, string fromDir, string ext, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("Music list to play Empty.");
			return;
		}
		if(!isValidFileType(ext)) {
			Debugger.LogWarning("Sound extension " + ext + " not supported on this platform.");
			return;
		}
		// An empty list is replaced with a new one here, so the clear below only runs for a list
		// that already held clips.
		if(ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			// Formatting with an empty second argument leaves the combined path unchanged; the
			// extension is passed separately and appended in loadClip.
			StartCoroutine(loadClip(string.Format("{0}{1}", SystemUtil.combinePath(fromDir, clipName[i]), ""),
				ext, AudioType.SOUND_MUSIC, onClipLoaded));
		}
	}
	public void preLoadMusic(List<string> clipName, string fromDir, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("Music list to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(SystemUtil.combinePath(fromDir, clipName[i]),
				string.Empty, AudioType.SOUND_MUSIC, onClipLoaded));
		}
	}
	/// <summary>
	/// Each path is used as given, with no directory and no extension added.
	/// </summary>
	public void preLoadMusic(List<string> clipPath, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipPath)) {
			Debugger.LogWarning("Music list to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips = new List<AudioClip>();
		}
		int clipNum = clipPath.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pMusicClips)) {
			pMusicClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(clipPath[i], string.Empty, AudioType.SOUND_MUSIC, onClipLoaded));
		}
	}

	public void preLoadFX(List<string> clipName, string fromDir, string ext, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("FX Sounds to play Empty.");
			return;
		}
		if(!isValidFileType(ext)) {
			Debugger.LogWarning("Sound extension " + ext + " not supported on this platform.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(string.Format("{0}{1}", SystemUtil.combinePath(fromDir, clipName[i]), ""),
				ext, AudioType.SOUND_FX, onClipLoaded));
		}
	}

	public void preLoadFX(List<string> clipName, string fromDir, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("FX Sounds to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(SystemUtil.combinePath(fromDir, clipName[i]),
				string.Empty, AudioType.SOUND_FX, onClipLoaded));
		}
	}

	public void preLoadFX(List<string> clipName, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("FX Sounds to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pFxClips)) {
			pFxClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(clipName[i], string.Empty, AudioType.SOUND_FX, onClipLoaded));
		}
	}

	public void preLoadAmbientSnd(List<string> clipName, string fromDir, string ext, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("Ambient sounds to play Empty.");
			return;
		}
		if(!isValidFileType(ext)) {
			Debugger.LogWarning("Sound extension " + ext + " not supported on this platform.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(string.Format("{0}{1}", SystemUtil.combinePath(fromDir, clipName[i]), ""),
				ext, AudioType.SOUND_AMBIENT, onClipLoaded));
		}
	}

	public void preLoadAmbientSnd(List<string> clipName, string fromDir, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("Ambient sounds to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(SystemUtil.combinePath(fromDir, clipName[i]),
				string.Empty, AudioType.SOUND_AMBIENT, onClipLoaded));
		}
	}
	public void preLoadAmbientSnd(List<string> clipName, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning("Ambient sounds to play Empty.");
			return;
		}
		if(ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips = new List<AudioClip>();
		}
		int clipNum = clipName.Count;
		if(clearPrevious && !ListUtil.isNullOrEmpty(pAmbientSndClips)) {
			pAmbientSndClips.Clear();
		}

		for(int i = 0; i < clipNum; i++) {
			StartCoroutine(loadClip(clipName[i], string.Empty, AudioType.SOUND_AMBIENT, onClipLoaded));
		}
	}

	/// <summary>
	/// Both shorter overloads pass empty strings, which the main overload treats as no directory
	/// and no extension.
	/// </summary>
	public void preLoad(AudioType type, List<string> clipName, bool clearPrevious = true) {
		preLoad(type, clipName, string.Empty, string.Empty, clearPrevious);
	}
	public void preLoad(AudioType type, List<string> clipName, string fromDir, bool clearPrevious = true) {
		preLoad(type, clipName, fromDir, string.Empty, clearPrevious);
	}
	public void preLoad(AudioType type, List<string> clipName, string fromDir, string ext, bool clearPrevious = true) {
		if(ListUtil.isNullOrEmpty(clipName)) {
			Debugger.LogWarning(type.ToString() + " to play Empty.");
			return;
		}
		// An empty extension skips validation; loadClip then uses the path as it is.
		if(!TextUtil.isNullOrEmpty(ext) && !isValidFileType(ext)) {
			Debugger.LogWarning("Sound extension " + ext + " not supported on this platform.");
			return;
		}
		if(type == AudioType.SOUND_AMBIENT) {
			if(pAmbientSndClips == null) {
				pAmbientSndClips = new List<AudioClip>();
			} else if(clearPrevious && !ListUtil.isNullOrEmpty(pAmbientSndClips)) {
				pAmbientSndClips.Clear();
			}
			// Capacity is set to the clips kept plus the clips requested, so percentLoaded reaches
			// 100 when the batch is complete. Example: no clips kept and four requested give
			// capacity 4, and 50 percent after two loads.
			pAmbientSndClips.Capacity = pAmbientSndClips.Count + clipName.Count;
		} else if(type == AudioType.SOUND_FX) {
			if(pFxClips == null) {
				pFxClips = new List<AudioClip>();
			} else if(clearPrevious && !ListUtil.isNullOrEmpty(pFxClips)) {
				pFxClips.Clear();
			}
			pFxClips.Capacity = pFxClips.Count + clipName.Count;
		} else if(type == AudioType.SOUND_MUSIC) {
			if(pMusicClips == null) {
				pMusicClips = new List<AudioClip>();
			} else if(clearPrevious && !ListUtil.isNullOrEmpty(pMusicClips)) {
				pMusicClips.Clear();
			}
			pMusicClips.Capacity = pMusicClips.Count + clipName.Count;
		} else {
			// Any other type, such as UI, returns before loading anything.
			return;
		}

		int clipNum = clipName.Count;
		for(int i = 0; i < clipNum; i++) {
			// The four branches choose whether the directory is joined to the name and whether the
			// extension is passed on.
			if(TextUtil.isNullOrEmpty(fromDir) && TextUtil.isNullOrEmpty(ext)) {
				StartCoroutine(loadClip(clipName[i],
					string.Empty, type, onClipLoaded));
			} else if(TextUtil.isNullOrEmpty(ext)) {
				StartCoroutine(loadClip(SystemUtil.combinePath(fromDir, clipName[i]),
					string.Empty, type, onClipLoaded));
			} else if(TextUtil.isNullOrEmpty(fromDir)) {
				StartCoroutine(loadClip(clipName[i],
					ext, type, onClipLoaded));
			} else {
				StartCoroutine(loadClip(SystemUtil.combinePath(fromDir, clipName[i]),
					ext, type, onClipLoaded));
			}
		}
	}


	// Load

	public void loadAudioClip(string path, string ext, AudioType type, CommonDelegates.AudioClipDelegate onLoadedCallback, bool addToClips = true) {
		// addToClips false lets a caller load and cache a clip without adding it to a channel
		// list.
		StartCoroutine(loadClip(path, ext, type, onLoadedCallback, addToClips));
	}

	protected IEnumerator loadClip(string originalPath, string ext,
		AudioType type, CommonDelegates.AudioClipDelegate onLoadedCallback, bool addToClips = true) {
		// UI clips are not loaded here and no callback is made for them.
		if(type == AudioType.SOUND_UI) {
			yield break;
		}

		string path = originalPath;
		// Paths under Resources are kept as they are; any other path is converted before loading,
		// and that converted path is also the cache key used below.
		bool inResources = PathGameData.ClipInResources(path);
		if(!inResources) {
			path = PathGameData.ConvertPath(path);	// converts the path from PC to relative UNITY path (on devices)
		}

		// A clip already in the AM cache is used directly and keeps the name it was given when
		// first loaded.
		AudioClip clip = AM.getAudioClip(path);
		if(clip == null) {
			if(inResources) {
				if(!ListUtil.isNullOrEmpty(pValidExt)) {
					for(int i = 0, cnt = pValidExt.Length; i < cnt; i++) {
						// Resources.LoadAsync expects a path without file extension, so each known
						// extension is removed.
						path = path.Replace(pValidExt[i], "");
					}
				}

				ResourceRequest request = Resources.LoadAsync<AudioClip>(path);
				while(!request.isDone) {
					// Waits a frame at a time until the asynchronous Resources load completes.
					yield return 0;
				}
				clip = request.asset as AudioClip;
				if(clip == null) {
					Debugger.LogWarning("Error retrieving audio clip from Resources " + path + ".");
					onLoadingClipFailed(path, type, onLoadedCallback);
					yield break;
				}
			} else {
				// The extension is appended only if the path does not already end with it, so
				// "a.ogg" with ".ogg" stays "a.ogg".
				if(!TextUtil.isNullOrEmpty(ext) && !path.EndsWith(ext, StringComparison.Ordinal)) {
					path = string.Format("{0}{1}", path, ext);
				}

				if(!SystemUtil.fileExists(path)) {
					onLoadingClipFailed(originalPath, type, onLoadedCallback);
					yield break;
				}

				WWW www = new WWW("file://" + path);
				clip = www.GetAudioClip(false);
				if(clip == null) {
					Debugger.LogWarning("Error retrieving audio clip from file " + path + ".");
					onLoadingClipFailed(originalPath, type, onLoadedCallback);
					yield break;
				}
				if(!string.IsNullOrEmpty(www.error)) {
					Debugger.LogWarning("Error loading file " + path + ", Error : " + www.error);
					onLoadingClipFailed(originalPath, type, onLoadedCallback);
					yield break;
				}
				// The clip object exists before its data is read; this waits until the data leaves
				// the loading or unloaded state.
				while(clip.loadState == AudioDataLoadState.Loading || clip.loadState == AudioDataLoadState.Unloaded) {
					yield return www;
				}

				if(clip.loadState == AudioDataLoadState.Failed) {
					Debugger.LogWarning("Error after loading file " + path + ", Error : " + www.error);
					onLoadingClipFailed(originalPath, type, onLoadedCallback);
					yield break;
				}

				www.Dispose();
				www = null;
			}

			// Naming the clip after its file lets fadeOut and currentMusicClipName match clips by
			// file name.
			clip.name = Path.GetFileName(path);
		}

		if(addToClips) {
			if(type == AudioType.SOUND_FX) {
				pFxClips.Add(clip);
			} else if(type == AudioType.SOUND_MUSIC) {
				pMusicClips.Add(clip);
			} else {
				// Any type other than FX and music goes to the ambient list.
				pAmbientSndClips.Add(clip);
			}
		}

		// Every successful load is cached under the path it was loaded from.
		AM.addAudioClip(path, clip);
		if(onLoadedCallback != null) {
			onLoadedCallback(clip, type);
		}
	}

	protected void onLoadingClipFailed(string path, AudioType type, CommonDelegates.AudioClipDelegate callback) {
		// Removing a failed path from the playlist means later refills of the not-played list skip
		// it. Callers still receive the callback with a null clip.
		if(!ListUtil.isNullOrEmpty(pPlaylistPaths) && pPlaylistPaths.Contains(path)) {
			pPlaylistPaths.Remove(path);
		}
		if(callback != null) {
			callback(null, type);
		}
	}

	/// <summary>
	/// Compares loaded clips with the capacity set when a batch was requested, so the result is
	/// only meaningful after preLoad or playPlaylist set that capacity.
	/// </summary>
	public float percentLoaded(AudioType type) {
		if(type == AudioType.SOUND_FX) {
			return ((float)pFxClips.Count / (float)pFxClips.Capacity) * 100f;
		} else if(type == AudioType.SOUND_MUSIC) {
			return ((float)pMusicClips.Count / (float)pMusicClips.Capacity) * 100f;
		} else if(type == AudioType.SOUND_AMBIENT) {
			return ((float)pAmbientSndClips.Count / (float)pAmbientSndClips.Capacity) * 100f;
		}
		return 0f;
	}

	// Callback called when a clip from a preload list finished loading

	protected void onClipLoaded(AudioClip clip, AudioType type) {
		if(clip == null) {
			return;
		}
		// Effects and UI always pass this check; music and ambient start only when their source is
		// silent.
		if(!isPlaying(type) || type == AudioType.SOUND_UI || type == AudioType.SOUND_FX) {
			// Example with playOnFirstLoaded off and four requested clips: nothing plays until the
			// fourth arrives and percentLoaded reaches 100.
			if(playOnFirstLoaded || percentLoaded(type) == 100f) {
				play(next(type), type);
			}
		}
	}


	// Utility functions

	protected bool isValidFileType(string fileName) {
		// Compares the extension, dot included, with the supported list using an exact match.
		return (Array.IndexOf(pValidExt, Path.GetExtension(fileName)) != -1);
	}

	/// <summary>
	/// Returns null for a null or missing directory, otherwise the full paths of files whose
	/// extension is exactly ".ogg", possibly none.
	/// </summary>
	public static List<string> getMusicFilesFromDir(string dirPath) {
		if(dirPath == null || !SystemUtil.dirExists(dirPath)) {
			return null;
		}
		List<string> ret = new List<string>();
		FileInfo[] files = SystemUtil.getAllFilesNameFromPath(dirPath, false);
		if(!ListUtil.isNullOrEmpty(files)) {
			foreach(FileInfo file in files) {
				if(file.Extension == ".ogg") {
					ret.Add(file.FullName);
				}
			}
		}
		return ret;
	}
}
