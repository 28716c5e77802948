using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends the launcher's web requests. Each url is an endpoint key of APIConfig or a full URL, and
/// each callback runs on the main thread once the request is done.
/// </summary>
public class APIManager : Singleton<APIManager>
{
    public void GetRequest(string url, Dictionary<string, string> headers, Action<byte[]> onSuccess, Action<string> onError = null)
    {
        UnityWebRequest request = UnityWebRequest.Get(APIConfig.Instance.GetEndpoint(url));
        StartCoroutine(SendRequest(request, headers, () => onSuccess?.Invoke(request.downloadHandler.data), onError));
    }

    public void PostRequest(string url, string json, Dictionary<string, string> headers, Action<string> onSuccess, Action<string> onError)
    {
        UnityWebRequest request = new UnityWebRequest(APIConfig.Instance.GetEndpoint(url), "POST",
            new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(json)));
        StartCoroutine(SendRequest(request, headers, () => onSuccess?.Invoke(request.downloadHandler.text), onError));
    }

    /// <summary>
    /// Asks for the headers only; the size is the Content-Length the server reports.
    /// </summary>
    public void GetFileSize(string url, Action<long> onSuccess, Action<string> onError = null)
    {
        UnityWebRequest request = UnityWebRequest.Head(APIConfig.Instance.GetEndpoint(url));
        StartCoroutine(SendRequest(request, null,
            () => onSuccess?.Invoke(long.Parse(request.GetResponseHeader("Content-Length"))), onError));
    }

    /// <summary>
    /// Writes the body to savePath, creating its folder, and reports progress from 0 to 1 to the
    /// caller while it runs.
    /// </summary>
    public void DownloadFile(string url, string savePath, Action<string> onSuccess, Action<string> onError, IItem caller)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(savePath));
        UnityWebRequest request = new UnityWebRequest(APIConfig.Instance.GetEndpoint(url), "GET",
            new DownloadHandlerFile(savePath));
        StartCoroutine(SendRequest(request, null, () => onSuccess?.Invoke(savePath), onError, caller));
    }

    private IEnumerator SendRequest(UnityWebRequest request, Dictionary<string, string> headers, Action onSuccess,
        Action<string> onError, IItem caller = null)
    {
        using (request)
        {
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }

            var operation = request.SendWebRequest();
            while (!operation.isDone)
            {
                caller?.UpdateProgress(request.downloadProgress);
                yield return null;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                caller?.UpdateProgress(1f);
                onSuccess();
            }
            else
            {
                onError?.Invoke(request.error);
            }
        }
    }
}
