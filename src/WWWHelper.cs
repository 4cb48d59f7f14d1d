/*
 * Routes file downloads, cached-file loads, JSON posts, image downloads and Resources loads
 * through coroutines started on the single WWWHelper instance that Awake records, so the static
 * entry points need that component alive in the scene. Results arrive through callbacks as an int
 * taken from Status plus the object or null. GetContent downloads into persistentDataPath only
 * when no cached copy exists, then always reads the file back through DoLoadFile, so fresh and
 * cached files produce the same result shape. Download and file-open progress is broadcast through
 * the static OnProcessChanged event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WWWHelper : MonoBehaviour
{
    /// <summary>
    /// Prefix added to this class's log lines.
    /// </summary>
    private static string TAG = "[WWWHelper] ";
    /// <summary>
    /// A later Awake replaces the reference, so only the most recently awakened component runs the
    /// coroutines.
    /// </summary>
    private static WWWHelper instance { get; set; }


    public delegate void ProcessChangedDelegate(Status status, float process);
    public static event ProcessChangedDelegate OnProcessChanged;
    public NetworkReachability network;
    /// <summary>
    /// Rewritten by IsConnected on each check: Success when a network is reachable, NoInternet
    /// otherwise.
    /// </summary>
    public Status status = Status.Connecting;
    private string networkType;
    public string noInternetNotice = "Please check your internet connection...";
    /// <summary>
    /// Last answer from IsConnected, shared by all callers.
    /// </summary>
    private static bool isConnected = false;


    /// <summary>
    /// Callbacks receive these values cast to int and compare them against Success.
    /// </summary>
    public enum Status
    {
        Connecting = 0,
        Success = 1,
        Opening = 2,
        Downloading = 400,
        NoInternet = 401,
        TimeOut = 402,
        Unauthorized = 403,
        FileNotFound = 404,
        PasserError = 405,
        UrlNotExit = 406,
        UnknowError = 407,
    }

    private void Awake()
    {
        instance = this;
    }

    public static void GetContent<T>(Action<int, T> result, string url, string fileName, bool autoRetry = true) where T : class
    {
        // The test uses Unity's object truth check, so a destroyed component also counts as
        // missing and the callback gets UnknowError at once.
        if (instance)
        {
            instance.StartCoroutine(DoGetContent<T>(result, url, fileName, autoRetry));
        }
        else
        {
            Debug.LogError(TAG + "is NULL");
            if (result != null)
            {
                result.Invoke((int)Status.UnknowError, null);
            }
        }
    }

    public static IEnumerator DoGetContent<T>(System.Action<int, T> result, string url, string fileName, bool autoRetry = true) where T : class
    {
        int status = -1;
        // The first attempt uses a 2.5 s stall limit. With autoRetry, the wrapper hides every
        // outcome except Success with data, so the caller hears only from a good first attempt or
        // from the retry.
        yield return DoGetContent(new Action<int, T>((s, o) =>
        {
            status = s;
            if(!autoRetry || (s == (int)Status.Success && o != null))
            {
                result.Invoke(s, o);
            }            
        }), url, fileName, 2.5f);
        // The countdown logs 3, 2 and 1 with a one-second wait after each, about 3 s in all. The
        // second attempt then uses a 5 s stall limit, and its result reaches the caller
        // unfiltered.
        if (status != (int)Status.Success && autoRetry)
        {
            float timeRetry = 3f;
            while (timeRetry > 0)
            {
                Debug.LogWarning(string.Format("[WWWHelper] Trying get {0} in {1}", fileName, timeRetry));
                timeRetry--;
                yield return new WaitForSeconds(1f);
            }
            yield return DoGetContent(result, url, fileName, 5f);
        }
        yield break;
    }

    private static IEnumerator DoGetContent<T>(System.Action<int, T> result, string url, string fileName, float timeOut) where T : class
    {
        float elapsedTime = 0f;
        float lastProcess = 0f;
        // Same path rule as Delete and IsExit, so IsExit(fileName) tells whether a call will skip
        // the download.
        string path = Application.persistentDataPath + "/" + fileName;
        // An existing cached file or an empty url skips the network entirely, so a cached file
        // still loads while offline.
        if (File.Exists(path) == false && string.IsNullOrEmpty(url) == false)
        {
            if (WWWHelper.IsConnected)
            {
                using (WWW www = new WWW(url))
                {
                    // elapsedTime grows only while progress stays unchanged and resets on every
                    // change, so timeOut limits a stall rather than the whole download. Progress
                    // stuck at 0.4 for 2.5 s with timeOut 2.5 ends in TimeOut.
                    while (!www.isDone || www.progress < 1f)
                    {
                        if (lastProcess == www.progress)
                        {
                            elapsedTime += Time.deltaTime;
                        }
                        else
                        {
                            elapsedTime = 0f;
                            lastProcess = www.progress;
                            OnProcessChanged?.Invoke(Status.Downloading, lastProcess);
                        }
                        if (elapsedTime >= timeOut)
                        {
                            UILog.LogError(TAG + "DoGetContent " + fileName + " TimeOut");
                            result.Invoke((int)Status.TimeOut, null);
                            yield break;
                        }
                        yield return null;
                    }

                    if (www.isDone && string.IsNullOrEmpty(www.error) == false)
                    {
                        UILog.LogError(TAG + "DoGetContent " + www.error);
                        // A host lookup failure is reported as NoInternet; any other WWW error
                        // becomes UrlNotExit.
                        if (www.error.Contains("Couldn't resolve host name"))
                        {
                            result.Invoke((int)Status.NoInternet, null);
                            yield break;
                        }
                        result.Invoke((int)Status.UrlNotExit, null);
                        yield break;
                    }
                    else if (www.isDone && string.IsNullOrEmpty(www.error) && www.bytes.Length > 0)
                    {
                        // Reached only with no error and a non-empty body. An empty body writes
                        // nothing, and the DoLoadFile call below then reports FileNotFound.
                        byte[] bytes = www.bytes;
                        if (File.Exists(path))
                        {
                            UILog.Log(TAG + "DoGetContentOverride: " + fileName + "\n" + path, false);
                            using (FileStream fs = File.Open(path, FileMode.OpenOrCreate))
                            {
                                fs.Write(bytes, 0, bytes.Length);
                                fs.Close();
                                fs.Dispose();
                            }
                        }
                        else
                        {
                            UILog.Log(TAG + "DoGetContentCreate: " + fileName + "\n" + path, false);
                            using (FileStream fs = File.Create(path))
                            {
                                fs.Write(bytes, 0, bytes.Length);
                                fs.Close();
                                fs.Dispose();
                            }
                        }

                        // Waits one frame when the written file is not yet visible before reading
                        // it back.
                        if(File.Exists(path) == false)
                        {
                            UILog.Log("[DoGetContent]: Wait create: " + fileName, false);
                            yield return null;
                        }

                    }
                    
                }
            }
            else
            {
                result.Invoke((int)Status.NoInternet, null);
                yield break;
            }
        }
        // With deleteIfError true, a cached file of a supported type that reads back empty or
        // fails to decode is removed, so the next GetContent downloads it again.
        yield return DoLoadFile(result, path, true);
        yield break;
    }

    public static void Post<T>(string url, byte[] bytesData, Dictionary<string, string> headersData, System.Action<int, T> result, float timeOut = 5f) where T : class
    {
        if(instance)
        {
            instance.StartCoroutine(DoPost<T>(url, bytesData, headersData, result, timeOut));
        }
        else
        {
            Debug.LogError("[WWWHelper] is NULL");
            if(result != null)
            {
                result.Invoke((int)Status.UnknowError, null);
            }
        }
    }

    public static IEnumerator DoPost<T>(string url, byte[] bytesData, Dictionary<string, string> headersData, System.Action<int, T> result, float timeOut) where T : class
    {
        // Reads reachability now; no request is made when no network is reachable.
        if (IsConnected)
        {
            float elapsedTime = 0f;
            using (WWW www = new WWW(url, bytesData, headersData))
            {
                while (!www.isDone || www.progress < 1f)
                {
                    // Unlike the download loop, this timer counts every frame regardless of
                    // progress, so timeOut caps the whole request.
                    elapsedTime += Time.deltaTime;
                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError("[Post]:" + "\nUrl: " + HideUrl(url) + "\nError: Time out");
                        result.Invoke((int)Status.TimeOut, null);
                        yield break;
                    }
                    yield return null;
                }

                if (www.isDone && string.IsNullOrEmpty(www.error) == false)
                {
                    UILog.LogError("[Post]:" + "\nUrl: " + HideUrl(url) + "\nError: " + www.error);
                    // Here a host lookup failure maps to UrlNotExit, while DoGetContent maps the
                    // same text to NoInternet. A 401 in the error text maps to Unauthorized.
                    if (www.error.Contains("Couldn't resolve host name"))
                    {
                        result.Invoke((int)Status.UrlNotExit, null);
                    }
                    else if (www.error.Contains("401 Unauthorized"))
                    {
                        result.Invoke((int)Status.Unauthorized, null);
                    }
                    else
                    {
                        result.Invoke((int)Status.UnknowError, null);
                    }
                    yield break;
                }
                else if (www.isDone && string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(www.text) == false)
                {
                    try
                    {
                        UILog.Log("[Post]:" + "\nUrl: " + HideUrl(url) + "\nResult: " + www.text, false);
                        // JsonUtility throws on malformed text, which the catch below reports as
                        // PasserError.
                        T data = JsonUtility.FromJson<T>(www.text);
                        if (data != null)
                        {
                            result.Invoke((int)Status.Success, data);
                            yield break;
                        }                       
                    }
                    catch (Exception e)
                    {
                        UILog.LogError("[Post]:" + "\nUrl: " + HideUrl(url) + "\nError: " + e.Message + "\n" + e.StackTrace);
                        result.Invoke((int)Status.PasserError, null);
                        yield break;
                    }
                }
                else
                {
                    UILog.LogError("[Post]:" + "\nUrl: " + HideUrl(url) + "\nUnkown");
                    result.Invoke((int)Status.UnknowError, null);
                    yield break;
                }
            }
        }
        else
        {
            UILog.LogError(TAG + "Post:" + "\nUrl: " + HideUrl(url) + "\nError: " + "NoInternet!");
            result.Invoke((int)Status.NoInternet, null);
        }
    }

    public static void DownloadImg(string url,Action<Sprite> result)
    {
        if (instance)
        {
            instance.StartCoroutine(DoDownloadSprite(url, result));
        }
        else
        {
            Debug.LogError(TAG + "is NULL");
            if (result != null)
            {
                result.Invoke(null);
            }
        }
    }

    public static IEnumerator DoDownloadSprite(string _url, Action<Sprite> result)
    {
        using (WWW www = new WWW(_url))
        {
            // No timeout here: the coroutine waits for as long as the request stays unfinished.
            while (!www.isDone)
            {
                yield return null;
            }

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // The 1x1 texture is a placeholder that LoadImageIntoTexture resizes to the
                    // image, so the sprite covers the full image with its pivot at the center.
                    Texture2D texture = new Texture2D(1, 1);
                    www.LoadImageIntoTexture(texture);
                    result.Invoke(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                }
                catch (Exception e)
                {
                    UILog.LogError(TAG + "DownloadImg: " + e.Message);
                    result.Invoke(null);
                }

            }
            else
            {
                result.Invoke(null);
            }
        }
    }

    public static IEnumerator DoLoadSprite(string path, Action<Sprite> result)
    {
        UILog.Log(TAG + "DoLoadFile " + path + "\n" + File.Exists(path), false);
        if (File.Exists(path))
        {
            using (WWW localWWW = new WWW("file://" + path))
            {
                while (!localWWW.isDone)
                {
                    yield return null;
                }                
                if (localWWW.isDone && string.IsNullOrEmpty(localWWW.error))
                {
                    try
                    {
                        Texture2D texture = new Texture2D(1, 1);
                        localWWW.LoadImageIntoTexture(texture);
                        result.Invoke(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                    }
                    catch (Exception e)
                    {
                        UILog.LogError(TAG + "DownloadImg: " + e.Message);
                        result.Invoke(null);
                    }
                }
                else
                {
                    result.Invoke(null);
                }
            }
        }
        else
        {
            result.Invoke(null);
        }
    }

    public static void LoadFile<T>(System.Action<int, T> result, string path, bool deleteIfError = false, float timeOut = 5f) where T : class
    {
        if (instance)
        { 
            // deleteIfError defaults to false here, so a failed load leaves the file in place.
            instance.StartCoroutine(DoLoadFile(result, path, deleteIfError, timeOut));
        }
        else
        {
            Debug.LogError(TAG + "is NULL");
            if (result != null)
            {
                result.Invoke((int)Status.UnknowError, null);
            }
        }
    }

    public static IEnumerator DoLoadFile<T>(System.Action<int, T> result, string path, bool deleteIfError = false, float timeOut = 5f) where T : class
    {
        UILog.Log(TAG + "DoLoadFile " + path + "\n" + File.Exists(path), false);
        float elapsedTime = 0f;
        float lastProcess = 0f;
        if (File.Exists(path))
        {
            using (WWW localWWW = new WWW("file://" + path))
            {
                // The stall timer resets when progress changes, as in DoGetContent.
                while (!localWWW.isDone || localWWW.progress < 1f)
                {
                    if(lastProcess == localWWW.progress)
                    {
                        elapsedTime += Time.deltaTime;
                    }
                    else
                    {
                        elapsedTime = 0f;
                        lastProcess = localWWW.progress;
                        OnProcessChanged?.Invoke(Status.Opening, lastProcess);
                    }

                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError(TAG + "DoLoadFile " + path + " TimeOut");
                        result.Invoke((int)Status.TimeOut, null);
                        yield break;
                    }
                    yield return null;
                }
                // An error from WWW never deletes the file, whatever deleteIfError says.
                if (string.IsNullOrEmpty(localWWW.error) == false)
                {
                    UILog.LogError(TAG + "DoLoadFile " + path + " " + localWWW.error);
                    result.Invoke((int)Status.UnknowError, null);
                    yield break;
                }
                else if (typeof(T) == typeof(AudioClip))
                {
                    // A clip of length 0 counts as a failed load, the same as a null clip.
                    AudioClip clip = localWWW.GetAudioClipCompressed();
                    if (clip != null && clip.length > 0)
                    {
                        result.Invoke((int)Status.Success, clip as T);
                        yield break;
                    }
                    else if (deleteIfError == true)
                    {
                        UILog.LogError(TAG + "DoLoadFile " + "Error Delete " + path + " ");
                        File.Delete(path);
                        result.Invoke((int)Status.UnknowError, null);
                        yield break;
                    }
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    // Zero bytes counts as a failed load.
                    byte[] bytes = localWWW.bytes;
                    if (bytes.Length > 0)
                    {
                        result.Invoke((int)Status.Success, bytes as T);
                        yield break;
                    }
                    else if (deleteIfError == true)
                    {
                        UILog.LogError(TAG + "DoLoadFile " + "Error Delete " + path + " ");
                        File.Delete(path);
                        result.Invoke((int)Status.UnknowError, null);
                        yield break;
                    }
                }
                else if (typeof(T) == typeof(string))
                {
                    string text = localWWW.text;
                    if (string.IsNullOrEmpty(text) == false)
                    {
                        result.Invoke((int)Status.Success, text as T);
                        yield break;
                    }
                    else if (deleteIfError == true)
                    {
                        UILog.LogError(TAG + "DoLoadFile " + "Delete " + path + " ");
                        File.Delete(path);
                        result.Invoke((int)Status.UnknowError, null);
                        yield break;
                    }
                }
                else if (typeof(T) == typeof(Texture2D))
                {
                    Texture2D texture = localWWW.texture;
                    if (texture != null)
                    {
                        result.Invoke((int)Status.Success, texture as T);
                        yield break;
                    }
                    else if (deleteIfError == true)
                    {
                        UILog.LogError(TAG + "DoLoadFile " + "Delete " + path + " ");
                        File.Delete(path);
                        result.Invoke((int)Status.UnknowError, null);
                        yield break;
                    }
                }
                // An empty or unreadable file kept (deleteIfError false), or an unsupported T.
                result.Invoke((int)Status.UnknowError, null);
            }
        }
        else
        {
            UILog.LogError(TAG + "DoLoadFile " + "NotFound " + path);
            result.Invoke((int)Status.FileNotFound, null);
        }
    }

    /// <summary>
    /// Supported T: TextAsset, AudioClip and byte[]. For byte[] the TextAsset is loaded and its
    /// bytes are passed. Any other T leaves request null.
    /// </summary>
    public static IEnumerator DoLoadResource<T>(Action<int, T> result, string fileName) where T : class
    {
        // request stays null for any type other than TextAsset, byte[] and AudioClip.
        ResourceRequest request = null;
        if(typeof(T) == typeof(TextAsset) || typeof(T) == typeof(byte[]))
        {
            request = Resources.LoadAsync<TextAsset>(fileName);
        }
        else if(typeof(T) == typeof(AudioClip))
        {
            request = Resources.LoadAsync<AudioClip>(fileName);
        }
        while (request != null && !request.isDone) yield return null;
        // The loop above yields one frame at a time until the background load finishes. A finished
        // request with no asset means nothing by that name was found.
        if(request.isDone && request.asset != null)
        {            
            Debug.Log(TAG + "DoLoadResource " + fileName + " Success");
            result.Invoke((int)Status.Success, typeof(T) == typeof(byte[]) ? ((TextAsset)request.asset).bytes as T : request.asset as T);
        }
        else
        {
            UILog.LogError(TAG + "There is no file with the name [" + fileName + "] in any of the Resources folders.\n"
                + " Check that the spelling of the fileName (without the extension) is correct or if the file exists in under a Resources folder");
            result.Invoke((int)Status.FileNotFound, null);
        }        
    }

    /// <summary>
    /// Synchronous load wrapped as a coroutine so callers can yield it like DoLoadResource. The
    /// byte[] case passes the TextAsset's bytes in the same way.
    /// </summary>
    public static IEnumerator DoLoadResourceSync<T>(Action<int, T> result, string fileName) where T : class
    {
        // Typed as object so either a TextAsset or an AudioClip fits. default(T) for a class type
        // is null, so unsupported types reach the FileNotFound branch.
        object response = default(T);
        if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(byte[]))
        {
            response = Resources.Load<TextAsset>(fileName);
        }
        else if (typeof(T) == typeof(AudioClip))
        {
            response = Resources.Load<AudioClip>(fileName);
        }
        if (response != null)
        {
            result.Invoke((int)Status.Success, typeof(T) == typeof(byte[]) ? ((TextAsset)response).bytes as T : response as T);
        }
        else
        {
            UILog.LogError(TAG + "There is no file with the name [" + fileName + "] in any of the Resources folders.\n"
                + " Check that the spelling of the fileName (without the extension) is correct or if the file exists in under a Resources folder");
            result.Invoke((int)Status.FileNotFound, null);
        }
        yield break;
    }

    public static void Delete(string fileName)
    {
        // Same persistentDataPath rule as DoGetContent, so deleting makes the next GetContent with
        // a url fetch the file again.
        string path = Application.persistentDataPath + "/" + fileName;
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public static bool IsExit(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        return File.Exists(path);
    }
           

    public static bool IsConnected
    {
        get
        {
            // Needs the instance, since the reading is stored on it as well as in the static flag.
            instance.network = Application.internetReachability;
            instance.status = Status.Connecting;
            switch (instance.network)
            {
                // Local area and carrier networks both count as connected.
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    instance.status = Status.Success;
                    isConnected = true;
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    instance.status = Status.Success;
                    isConnected = true;
                    break;
                default:
                    isConnected = false;
                    instance.status = Status.NoInternet;
                    break;
            }
            return isConnected;
        }
    }

    public static string GetNetworkType()
    {
        // Reads network as stored by the last IsConnected call rather than querying reachability
        // again.
        if (instance.network == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            instance.networkType = "3G";
        }
        else if (instance.network == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            instance.networkType = "Wifi";
        }
        else
        {
            instance.networkType = "Unknow";
        }
        return instance.networkType;
    }

    private static string HideUrl(string url)
    {
        string result = "";
        // Keeps only the last three slash-separated pieces for log lines. A url ending in
        // /api/v1/login logs as api/v1/login, and a url with fewer than three pieces logs as an
        // empty string.
        string[] splitArray = url.Split(char.Parse("/"));
        if (splitArray.Length >= 3)
            result = splitArray[splitArray.Length - 3] + "/" + splitArray[splitArray.Length - 2] + "/" + splitArray[splitArray.Length - 1];
        return result;
    }

}
