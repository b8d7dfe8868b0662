/*
 * Downloads run as coroutines on the singleton instance. Callers go through Download or
 * DownloadSprite, which start DownloadContent, and it shares one WWW per URL through _cachedServer
 * and passes it to the callback when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches one WWW per URL so repeat requests reuse the same download instead of fetching again;
/// a failed download is dropped so a later request fetches again.
/// </summary>
public class DownloadManager : Singleton<DownloadManager>
{
    private Dictionary<string, WWW> _cachedServer = new Dictionary<string, WWW>();
    public static void Download(string url, System.Action<WWW> callBack)
    {
        // An empty URL returns without calling the callback, whereas DownloadSprite reports null.
        if (string.IsNullOrEmpty(url)) return;
        DownloadManager.Instance.DownloadInternal(url, callBack);
    }

    public  static void DownloadSprite(string url, System.Action<Sprite> callBack)
    {
        if (string.IsNullOrEmpty(url)) {
            callBack(null);
            return;
        }
        
        DownloadManager.Instance.DownloadInternal(url,
                (www) =>
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.Log(www.error);
                        callBack(null);
                        return;
                    }

                    Texture2D tex = www.texture;
                    Rect rect = new Rect(0, 0, tex.width, tex.height);
                    Sprite s = Sprite.Create(tex, rect, rect.center);
                    callBack?.Invoke(s);
                });
    }

    void DownloadInternal(string url, System.Action<WWW> callBack)
    {
        StartCoroutine(DownloadContent(url, callBack));
    }

    IEnumerator DownloadContent(string url, System.Action<WWW> callBack)
    {
        if (_cachedServer.ContainsKey(url))
        {
        var w = _cachedServer[url];
            // Yielding an in-flight WWW waits until it finishes, so a second request for the same
            // URL never starts a new download.
            yield return w;
            callBack(w);
            yield break;
        }

        var www = new WWW(url);

        // Cached before yielding so that concurrent requests for this URL find it and share it.
        _cachedServer.Add(url, www);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) _cachedServer.Remove(url);
        callBack(www);
    }
}
