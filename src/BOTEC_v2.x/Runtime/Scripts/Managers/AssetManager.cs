using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using PELSARAEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AssetManager : MonoSingleton<AssetManager>
{
    protected Dictionary<string, Texture2D> pTextures;
    protected Dictionary<string, AudioClip> pSounds;
    protected Dictionary<string, UnityEngine.Object> pPrefabs;
    public string errorMsg { get; protected set; }

    #region Error
    public bool hadError { get { return (!string.IsNullOrEmpty(errorMsg)); } }
    #endregion

    #region Texture Stats
    protected Dictionary<string, int> pTextureAccessCounter;
    #endregion

    public CommonDelegates.VoidDelegate onNewTextureLoaded;

    public AssetManager() : base()
    {
        Application.lowMemory += new Application.LowMemoryCallback(onLowMemory);
    }

    public void onLowMemory()
    {
        Debug.Log("Low Memory Warning caught");
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    [ContextMenu("Unload Unused Assets")]
    public void unloadAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    [ContextMenu("GC.Collect")]
    public void gcCollect()
    {
        GC.Collect();
    }

    [ContextMenu("Show Texture access stats")]
    public void showTextureStats()
    {
        if (pTextureAccessCounter == null)
        {
            Debug.Log("No Texture stats available.");
            return;
        }

        var builder = new System.Text.StringBuilder();

        foreach (string path in pTextureAccessCounter.Keys)
        {
            if (pTextureAccessCounter[path] <= 1)
                continue;

            builder.AppendLine(string.Format("{0}: {1}", path, pTextureAccessCounter[path]));
        }

        Debug.Log(builder.ToString());
    }

    [ContextMenu("List Textures")]
    public void listTextures()
    {
        if (DictionaryUtil.isNullOrEmpty(pTextures))
        {
            Debug.LogFormat("No Texture in AssetManager");
            return;
        }

        var builder = new System.Text.StringBuilder();

        foreach (string path in pTextures.Keys)
        {
            builder.AppendFormat("{0}: {1}\n", path, pTextures[path]);
        }

        Debug.Log(builder.ToString());
    }

    public bool hasTexture(string path)
    {
        return (!TextUtil.isNullOrEmpty(path) &&
                !DictionaryUtil.isNullOrEmpty(pTextures) &&
                pTextures.ContainsKey(PathGameData.ConvertPath(path)));
    }

    public Texture2D loadTexture(string basePath, bool forceLoadFromFile = false, bool cache = true, bool compressed = false, bool mipChain = true, bool clamped = false)
    {
        errorMsg = string.Empty;

        if (string.IsNullOrEmpty(basePath))
        {
            errorMsg = string.Format("[loadTexture] Texture path is empty.");
            return null;
        }

        string path = PathGameData.ConvertPath(basePath);

        // debug texture loading
        if (pTextureAccessCounter == null)
            pTextureAccessCounter = new Dictionary<string, int>();

        if (pTextureAccessCounter.ContainsKey(path))
            pTextureAccessCounter[path]++;
        else
            pTextureAccessCounter[path] = 1;

        if (!forceLoadFromFile &&
            pTextures != null &&
            pTextures.ContainsKey(path))
        {
            return pTextures[path];
        }

        if (pTextures == null)
            pTextures = new Dictionary<string, Texture2D>();

        Texture2D tex = null;

        errorMsg = string.Empty;

        string texPath = path;
 
        int dotIndex = path.LastIndexOf('.');
        string pathWithoutExt;
        if (dotIndex != -1)
            pathWithoutExt = path.Remove(dotIndex);
        else
            pathWithoutExt = path;

        if (!SystemUtil.fileExists(texPath))
            texPath = pathWithoutExt + ".jpg";

        if (!SystemUtil.fileExists(texPath))
            texPath = pathWithoutExt + ".jpeg";

        if (!SystemUtil.fileExists(texPath))
            texPath = pathWithoutExt + ".pvr";
            
        if (!SystemUtil.fileExists(texPath))
        {
            errorMsg = "[loadTexture] Texture Not Found : " + texPath;
            return null;
        }

        TextureFormat textureFormat = TextureFormat.RGBA32;

        if (texPath.EndsWith(".pvr") || texPath.EndsWith(".PVR"))
        {
            byte[] fileData = File.ReadAllBytes(texPath);
            const int pvrHeaderSize = 52;
            int headerSizeIndex = pvrHeaderSize - sizeof(uint); // Metadata field is the last in the header
            int metadataLength = (int)BitConverter.ToUInt32(fileData, headerSizeIndex); // Cast to int is safe as pvr files store 32b values
            int startOfTextureData = pvrHeaderSize + metadataLength;
            int dataLength = fileData.Length - startOfTextureData;
            byte[] finalTextureData = new byte[dataLength];
            System.Buffer.BlockCopy(fileData, startOfTextureData, finalTextureData, 0, dataLength);

            //we'll assume the file is a square texture, got to find a better way to do this \ get more pvr info
            int dimension = (int)Mathf.Sqrt(dataLength * 2);

            tex = new Texture2D(dimension, dimension, TextureFormat.PVRTC_RGBA4, false);

            try
            {
                tex.LoadRawTextureData(finalTextureData);
                tex.Apply(false, true);
            }
            catch (Exception e)
            {
                Debugger.Log("Cannot load texture " + texPath + " : "+e.ToString());
            }
        }
        else
        {
            tex = new Texture2D(2, 2, textureFormat, mipChain);
            if (clamped)
                tex.wrapMode = TextureWrapMode.Clamp;

            tex.LoadImage(File.ReadAllBytes(texPath), true);
        }

        var fileInfo = new FileInfo(texPath);
        tex.name = Path.Combine(fileInfo.Directory.Name, fileInfo.Name);

        if (cache)
            pTextures[path] = tex;

        return tex;
    }

    [ContextMenu("Clear Textures")]
    public void clearTextures()
    {
        pTextures = null;
    }

    public void clearAudioClips()
    {
        pSounds = null;
    }

    public Sprite loadSprite(string basePath, bool forceLoadFromFile = false)
    {
        if (string.IsNullOrEmpty(basePath))
        {
            errorMsg = string.Format("[loadSprite] Texture path is empty.");
            return null;
        }

        string path = PathGameData.ConvertPath(basePath);

        Texture2D tex = loadTexture(path, forceLoadFromFile, true, false, true, false);
        if (this.hadError == true)
        {
            return null;
        }

        Sprite sprt = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        return sprt;
    }

    public GameObject loadPrefab(string basePath, bool forceLoadFromFile = false)
    {
        errorMsg = string.Empty;
        if (string.IsNullOrEmpty(basePath))
        {
            errorMsg = string.Format("[loadPrefab] Prefab path is empty");
            return null;
        }

        string path = PathGameData.ConvertPath(basePath);
        UnityEngine.Object ressource = null;

        if (!forceLoadFromFile &&
            pPrefabs != null &&
            pPrefabs.ContainsKey(path))
        {
            ressource = pPrefabs[path];
        }

        if (pPrefabs == null)
            pPrefabs = new Dictionary<string, UnityEngine.Object>();

        if (ressource == null)
            ressource = Resources.Load(path);

        errorMsg = string.Empty;
        if (ressource == null)
        {
            errorMsg = string.Format("[loadPrefab] Prefab path invalid : {0}", path);
            return null;
        }

        GameObject instance = (Instantiate(ressource) as GameObject);
        if (instance == null)
        {
            errorMsg = string.Format("[loadPrefab] Error while instiating prefab ({0}).", path);
            return null;
        }

        if(!pPrefabs.ContainsKey(path))
            pPrefabs.Add(path, ressource);

        return instance;
    }

    public T loadPrefab<T>(string path, bool forceLoadFromFile = false)
    {
        GameObject go = loadPrefab(path, forceLoadFromFile);

        if (go == null)
            return default(T);
        else
            return go.GetComponent<T>();
    }

    public void downloadFile(string url, string savePath, CommonDelegates.String2Delegate callback, int timeout = 5)
    {
        StartCoroutine(downloadFileCoroutine(url, savePath, callback, timeout));
    }

    private static System.Collections.IEnumerator downloadFileCoroutine(string url, string savePath, CommonDelegates.String2Delegate callback, int timeout = 5)
    {
        if (TextUtil.isNullOrEmpty(url) || savePath == null)
        {
            if (callback != null)
                callback(url, null);

            yield break;
        }

        UnityWebRequest loader = UnityWebRequest.Get(url);
        loader.timeout = timeout;

        yield return loader.SendWebRequest();

        if (!loader.isDone || !string.IsNullOrEmpty(loader.error))
        {
            Debugger.LogError("Downloading failed (" + loader.error + ") for file " + url);

            if (callback != null)
                callback(url, null);
            yield break;
        }

        string savedFile = null;

        try
        {
            string finalPath = SystemUtil.combinePath(Application.persistentDataPath, savePath);
            if (!Directory.Exists(finalPath)) Directory.CreateDirectory(finalPath);
            savedFile = SystemUtil.combinePath(finalPath, Path.GetFileName(url));
            File.WriteAllBytes(savedFile, loader.downloadHandler.data);
        }
        catch (Exception ex)
        {
            Debugger.LogError(ex.Message);

            if (callback != null)
                callback(url, null);
            yield break;
        }

        if (callback != null)
            callback(url, savedFile);
    }

    public void addAudioClip(string basePath, AudioClip clip)
    {
        if (TextUtil.isNullOrEmpty(basePath) || clip == null)
            return;

        string path = PathGameData.ConvertPath(basePath);

        if (pSounds == null)
            pSounds = new Dictionary<string, AudioClip>();

        pSounds[path] = clip;
    }

    public AudioClip getAudioClip(string basePath)
    {
        if (string.IsNullOrEmpty(basePath))
            return null;

        string path = PathGameData.ConvertPath(basePath);

        if (pSounds != null && pSounds.ContainsKey(path))
        {
            return pSounds[path];
        }

        if (pSounds == null)
            pSounds = new Dictionary<string, AudioClip>();

        return null;
    }
}
