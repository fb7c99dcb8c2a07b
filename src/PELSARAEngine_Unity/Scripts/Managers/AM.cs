/*
 * Static shortcuts to the AssetManager singleton. Each member fetches
 * MonoSingleton<AssetManager>.Instance on every call and passes its arguments on unchanged, so all
 * caching, loading and download behaviour lives in AssetManager.
 */
using UnityEngine;

public static class AM
{
    /// <summary>
    /// Fixed to uncompressed, with a mip chain and not clamped, which are the same as the defaults
    /// of loadTexture below; use that overload to change these options.
    /// </summary>
    public static Texture2D LoadTexture(string path, bool forceLoadFromFile = false, bool cache = true)
    {
        return MonoSingleton<AssetManager>.Instance.loadTexture(path, forceLoadFromFile, cache, false, true, false);
    }
    public static Texture2D loadTexture(string path, bool forceLoadFromFile = false, bool cache = true, bool compressed = false, bool mipChain = true, bool clamped = false)
    {
        return MonoSingleton<AssetManager>.Instance.loadTexture(path, forceLoadFromFile, cache, compressed, mipChain, clamped);
    }
    public static Sprite loadSprite(string path, bool forceLoadFromFile = false)
    {
        return MonoSingleton<AssetManager>.Instance.loadSprite(path, forceLoadFromFile);
    }

    public static GameObject loadPrefab(string path, bool forceLoadFromFile = false)
    {
        return MonoSingleton<AssetManager>.Instance.loadPrefab(path, forceLoadFromFile);
    }
    public static T loadPrefab<T>(string path, bool forceLoadFromFile = false)
    {
        return MonoSingleton<AssetManager>.Instance.loadPrefab<T>(path, forceLoadFromFile);
    }

    public static void addAudioClip(string path, AudioClip clip)
    {
        MonoSingleton<AssetManager>.Instance.addAudioClip(path, clip);
    }
    public static AudioClip getAudioClip(string path)
    {
        return MonoSingleton<AssetManager>.Instance.getAudioClip(path);
    }

    /// <summary>
    /// The callback and the optional timeout, whose default is -1, are handed over as they are;
    /// when and how the callback fires is decided by AssetManager.
    /// </summary>
    public static void downloadFile(string url, string savePath, CommonDelegates.String2Delegate callback, int timeout=-1)
    {
        MonoSingleton<AssetManager>.Instance.downloadFile(url, savePath, callback, timeout);
    }

    /// <summary>
    /// Read from the singleton on each access, so it shows whatever AssetManager last recorded and
    /// is never a value captured here.
    /// </summary>
    public static bool hadError
    {
        get { return MonoSingleton<AssetManager>.Instance.hadError; }
    }
}
