/*
 * Reads a JSON object of string keys to URL strings from the streaming assets folder during Awake
 * and serves lookups through GetEndpoint. IsLoaded turns true only when deserialization yields a
 * non-null dictionary, while a missing file or null result just logs an error, so callers needing
 * real URLs should check IsLoaded first.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Collections;

public class APIConfig : Singleton<APIConfig>
{
    public Dictionary<string, string> endpoints;

    public bool IsLoaded { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // Loading is synchronous here, so for objects present at scene load the dictionary is
        // filled before any Start method runs.
        LoadAPIConfig();
    }

    private void LoadAPIConfig()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, "api_endpoints.json");

        if (File.Exists(filePath))
        {
            string json = File.ReadAllText(filePath);
            DeserializeAPIEndpoints(json);
        }
        else
        {
            Debug.LogError("API configuration file not found on: " + filePath);
        }
    }

    private IEnumerator LoadAPIConfigAndroid(string path)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(path);
        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("Error loading API config on Android: " + webRequest.error);
        }
        else
        {
            string json = webRequest.downloadHandler.text;
            DeserializeAPIEndpoints(json);
        }
    }

    private void DeserializeAPIEndpoints(string json)
    {
        // Malformed JSON makes JsonConvert throw rather than reach the null branch; a JSON null
        // literal yields null.
        endpoints = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        if (endpoints != null)
        {
            IsLoaded = true;
        }
        else
        {
            Debug.LogError("Failed to deserialize API endpoints");
        }
    }

    /// <summary>
    /// Concatenates the stored URL with the optional suffix, e.g. a key mapped to "base/games/"
    /// with parameter "42" gives "base/games/42"; a null parameter leaves the URL unchanged.
    /// </summary>
    public string GetEndpoint(string key, string parameter = null)
    {
        if (endpoints != null && endpoints.TryGetValue(key, out string url))
        {
            return url + parameter;
        }
        else
        {
            // An unknown key or an unloaded table returns the key itself plus the parameter, never
            // null.
            return key + parameter;
        }
    }
}
