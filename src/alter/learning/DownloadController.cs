/*
 * Loads the game catalogue from the API once a subscription check finishes, restores each user's
 * saved selections from a per-user JSON file, and fills the Explore, My Games and Hybrid Classroom
 * pages. Start subscribes FetchData to SubscriptionChecked, and FetchData requests
 * "downloadGameData". OnSuccess deserializes the catalogue, merges the saved IsSelected flags into
 * it, counts the selected games and then spawns UI items per game. AddSelectedGame and
 * RemoveSelectedGame change the shared SelectedItemsCount, and every selection change is written
 * back to the file. Selection changes need _localDataDict, so OnSuccess must have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace alter.learning
{
    public class DownloadController : Singleton<DownloadController>
    {
        /// <summary>
        /// Holds the deserialized API response; its AlterGames Content objects are the same
        /// instances handed to the pages and the directory manager.
        /// </summary>
        [SerializeField] private ContentMetadata _metadata; // Filled at runtime
        [SerializeField] private ExplorePage _explorePage; // Filled at runtime
        [SerializeField] private MyGamesPage _myGamesPage; // Filled at runtime
        
        [SerializeField] private HybridClassroomPage _hybridClassroomPage; // Filled at runtime

        /// <summary>
        /// Starts as a bare file name; FetchData replaces it with the full per-user path.
        /// </summary>
        [SerializeField] private string LocalDataPath = "localContentData.json";
        
        /// <summary>
        /// Mirror of the JSON file keyed by GameName; it stays null until OnSuccess loads it.
        /// </summary>
        [SerializeField] private Dictionary<string ,LocalContentData> _localDataDict;

        /// <summary>
        /// Not looked up in Start, so it must be assigned before OnSuccess calls
        /// FeedGameDirectoryInfo.
        /// </summary>
        [SerializeField] private PlatformDirectoryManager _gameDirectoryManager; // Injected
        
        
        
        public string RootPath;
        
        string userIdentifier;
        /// <summary>
        /// Passing true to FindObjectOfType includes inactive objects, so pages are found even
        /// while hidden.
        /// </summary>
        void Start()
        {
            _explorePage = FindObjectOfType<ExplorePage>(true);
            _myGamesPage = FindObjectOfType<MyGamesPage>(true);
            _hybridClassroomPage = FindObjectOfType<HybridClassroomPage>(true);

            SubscriptionManager.Instance.SubscriptionChecked += FetchData;
        }

        /// <summary>
        /// userIdentifier is set before GetLocalDataFullPath because the path is built from it.
        /// </summary>
        void FetchData(bool active , string nickname)
        {
            userIdentifier = nickname;
            RootPath = Application.persistentDataPath;
            LocalDataPath = GetLocalDataFullPath();
            
            // An inactive subscription deletes the saved selections so they are not merged back
            // in, but the catalogue request below is still made.
            if (!active)
            {
                if (File.Exists(LocalDataPath))
                {
                    File.Delete(LocalDataPath);
                }
                
                _explorePage.UpdateInformation("Your subscription is not active. Please renew your subscription");
            }
            
            APIManager.Instance.GetRequest("downloadGameData", null,OnSuccess, OnError);
        }

        /// <summary>
        /// Builds an HTTP Basic header value from ISO-8859-1 bytes: user "a" and password "b" give
        /// "a:b", which becomes "Basic YTpi".
        /// </summary>
        private string Authenticate(string username, string password)
        {
            string text = username + ":" + password;
            text = Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(text));
            text = "Basic " + text;
            return text;
        }

        void OnSuccess(byte[] response)
        {
            var text =  System.Text.Encoding.UTF8.GetString(response);
            _metadata = JsonConvert.DeserializeObject<ContentMetadata>(text);
            LauncherAutoUpdater.Instance.SetUp(_metadata);
            
            // The merge must run before the count below, because the count reads the IsSelected
            // flags it restores.
            _localDataDict = LoadLocalData();

            // Merge local data with metadata
            MergeLocalDataWithMetadata(_localDataDict);
            
            // HYBRID CLASSROOM is left out so it never uses up one of the subscription's selection
            // slots.
            SubscriptionManager.Instance.SelectedItemsCount = _metadata.AlterGames.Count(c => c.IsSelected && c.GameName != "HYBRID CLASSROOM");

            // Update UI display
            if (SubscriptionManager.Instance.MaxSelectedItems != 0)
            {
                // Skipped when MaxSelectedItems is 0, so no count is shown then.
                _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,
                    SubscriptionManager.Instance.SelectedItemsCount);
            }
            
            _gameDirectoryManager.FeedGameDirectoryInfo(_metadata.AlterGames);
            
            ProcessContent();
        }

        void OnError(string error)
        {
            Debug.LogError("Request failed: " + error);
        }

        // Called when the user selects a content item
        public void AddSelectedGame(Content content)
        {
            // Prevent selection if max items already reached
            if (SubscriptionManager.Instance.SelectedItemsCount >= SubscriptionManager.Instance.MaxSelectedItems)
            {
                Debug.LogWarning("Cannot select more items. Maximum limit reached.");
                return; // Exit the method if the limit is reached
            }

            
            if (content.IsSelected)
            {
                Debug.LogWarning(content.GameName + " is already selected");
                return;
            }

            // The count is raised before the selection is persisted and before the Explore page
            // text is refreshed.
            SubscriptionManager.Instance.SelectedItemsCount++;

            UpdateContentSelection(content, true);

            ExploreItem exploreItem = _explorePage.GetExploreItem(content);
            
            _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,  SubscriptionManager.Instance.SelectedItemsCount);

            // Downloaded games are left out here because ProcessContent already places them in My
            // Games.
            if (!content.IsDownloaded)
            {
                // Spawn in MyGamesPage 
                _myGamesPage.AddGame(content, exploreItem);
            }
            
            
        }

        // Called when the user unselects a content item
        public void RemoveSelectedGame(Content content)
        {
            // An unselected game leaves the count unchanged, but an undownloaded one is still
            // removed from My Games.
            if (!content.IsSelected )
            {
                if (!content.IsDownloaded)
                {
                    _myGamesPage.RemoveGame(content);
                }
                
                Debug.LogWarning(content.GameName + " is already Unselected");
                return;
            }
            
            // Only a selected game reaches this point, so each decrement matches an earlier
            // increment or a restored selection.
            SubscriptionManager.Instance.SelectedItemsCount -= 1;

            UpdateContentSelection(content, false);
            

            _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,  SubscriptionManager.Instance.SelectedItemsCount);
            
            // Handle in MyGamesPage
            _myGamesPage.RemoveGame(content);
        }

        #region PRINTING

        private Dictionary<string, LocalContentData> LoadLocalData()
        {
            
            // A missing file yields an empty dictionary, and a duplicate GameName in the file
            // makes ToDictionary throw.
            if (File.Exists(LocalDataPath))
            {
                var localDataList = JsonConvert.DeserializeObject<LocalContentDataList>(File.ReadAllText(LocalDataPath));
                return localDataList.LocalContents.ToDictionary(c => c.GameName, c => c);
            }
            return new Dictionary<string, LocalContentData>();
        }
        
        private void MergeLocalDataWithMetadata(Dictionary<string, LocalContentData> localDataDict)
        {
            foreach (var content in _metadata.AlterGames)
            {
                // Only games found in the saved file have IsSelected overwritten; the rest keep
                // the value from the API.
                if (localDataDict.TryGetValue(content.GameName, out var localData))
                {
                    content.IsSelected = localData.IsSelected;
                }
            }
        }

        // Executed on the games sorted by name
        private void ProcessContent()
        {
            // The catalogue is sorted first, and the page lists are sorted again inside each
            // callback so the display stays ordered by name.
            _metadata.SortGamesByName();
            
            foreach (var content in _metadata.AlterGames)
            {
                // Skip empty download URLs
                if (String.IsNullOrEmpty(GetDownloadUrl(content))) continue;
                
                APIManager.Instance.GetFileSize(GetDownloadUrl(content), (size) =>
                {
                    content.downloadSize = size.ToString();
                    
                    // An empty Category keeps a game off the Explore page. Only the one named
                    // HYBRID CLASSROOM goes to the hybrid page, and its forced IsSelected is kept
                    // in memory only, not written to the file.
                    if (String.IsNullOrEmpty(content.Category)) // Hybrid classroom
                    {
                        if (content.GameName == "HYBRID CLASSROOM")
                        {
                            content.IsSelected = true; // To cache it in memory 
                            _hybridClassroomPage.AddGame(content,null);
                        }
                        return;
                    }
                    
                    
                    // Create explore item in ExplorePage
                    bool isSelected = content.IsSelected;
                    
                    var item = _explorePage.SpawnItems(content,isSelected);

                    // Games that are selected or already downloaded both appear in My Games.
                    if (isSelected || content.IsDownloaded)
                    {
                        _myGamesPage.AddGame(content,item);

                        _myGamesPage.SortGameItems();
                    }

                    _explorePage.SortExploreItems();

                });
                
                  
            }
        }

        private string GetDownloadUrl(Content content)
        {
            return content.WindowsDownloadUrl;
        }
        
        /// <summary>
        /// Sets the flag and then persists it; this throws if _localDataDict has not yet been
        /// loaded by OnSuccess.
        /// </summary>
        public void UpdateContentSelection(Content content, bool isSelected)
        {
            content.IsSelected = isSelected;
            UpdateLocalData(content);
        }
        
        public void ResetAllSelections()
        {
            // Clear selections from all ExploreItems
            _explorePage.ClearAllExploreItemSelections();
        }
        
        
        /// <summary>
        /// Logs and clears the Explore item selections; it leaves SelectedItemsCount and the saved
        /// file unchanged.
        /// </summary>
        public void ResetEveryThing()
        {
            foreach (var content in _metadata.AlterGames)
            {
            }
           
            
            Debug.Log("Reset Everything");

            ResetAllSelections();
        }
        
        private void UpdateLocalData(Content content)
        {
            // Updates the existing entry in place, or adds a new entry for a game not yet in the
            // file, and then rewrites the whole file.
            if (_localDataDict.ContainsKey(content.GameName))
            {
                _localDataDict[content.GameName].IsSelected = content.IsSelected;
                
            }
            else
            {
                _localDataDict[content.GameName] = new LocalContentData
                {
                    GameName = content.GameName,
                    IsSelected = content.IsSelected
                };
            }
            SaveLocalData();
        }
        
        private void SaveLocalData()
        {
            var localDataList = new LocalContentDataList
            {
                LocalContents = _localDataDict.Values.ToList()
            };
            string json = JsonConvert.SerializeObject(localDataList);
            // WriteAllText replaces the file, so every call rewrites all entries, not just the one
            // that changed.
            File.WriteAllText(LocalDataPath, json);
        }

        string GetLocalDataFullPath()
        {
            // With nickname "sam" and the default name, the file is
            // persistentDataPath/sam_localContentData.json.
            string uniqueFileName = userIdentifier + "_" + LocalDataPath;
            
            return Path.Combine(Application.persistentDataPath, uniqueFileName);
        }

        private void OnDestroy()
        {
            // The null check covers the case where the SubscriptionManager is gone first;
            // unsubscribing stops FetchData from being called on a destroyed controller.
            if (SubscriptionManager.Instance != null) 
                SubscriptionManager.Instance.SubscriptionChecked -= FetchData;
        }

        #endregion
        
  
        
    }
}
