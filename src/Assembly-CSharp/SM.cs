/*
 * Static shortcuts that forward each sound call to the single SoundManager instance reached
 * through MonoSingleton, so callers need no reference to it.
 */
using UnityEngine;

public static class SM
{
    public static void play(AudioClip clip, AudioType type)
    {
        MonoSingleton<SoundManager>.Instance.play(clip, type);
    }

    /// <summary>
    /// Same as play with the type fixed to SOUND_FX; playUI fixes SOUND_UI.
    /// </summary>
    public static void playFX(AudioClip clip)
    {
        MonoSingleton<SoundManager>.Instance.play(clip, AudioType.SOUND_FX);
    }

    public static void playUI(AudioClip clip)
    {
        MonoSingleton<SoundManager>.Instance.play(clip, AudioType.SOUND_UI);
    }

    /// <summary>
    /// The path, extension, type, callback and addToClips flag (true unless given) go through
    /// unchanged.
    /// </summary>
    public static void loadAudioClip(string path, string ext, AudioType type, CommonDelegates.AudioClipDelegate onLoadedCallback, bool addToClips = true)
    {
        MonoSingleton<SoundManager>.Instance.loadAudioClip(path, ext, type, onLoadedCallback, addToClips);
    }

    public static void unmute(AudioType type)
    {
        MonoSingleton<SoundManager>.Instance.unmute(type);
    }

    /// <summary>
    /// Clears loaded clips by default without fading, and always passes null as the final argument.
    /// </summary>
    public static void stop(AudioType type, bool clearLoaded = true, bool fadeout = false)
    {
        MonoSingleton<SoundManager>.Instance.stop(type, clearLoaded, fadeout, null);
    }
}
