using System.Collections.Generic;
using System.Linq;
using Crosstales.FB;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MyGamesPage : MonoBehaviour
{
    [SerializeField] private MyGameItem myGameItemPrefab;
    [SerializeField] private Transform contentParent;
    [SerializeField] private TextMeshProUGUI _folderLocation;
    private Dictionary<string, MyGameItem> _myGameItems = new Dictionary<string, MyGameItem>();
    private PlatformDirectoryManager _gameDirectoryManager;
    public void Start()
    {
        // OnDestroy unsubscribes again and checks the FileBrowser instance first, since it may
        // already be gone at shutdown.
        Crosstales.FB.FileBrowser.Instance.OnOpenFoldersComplete += onOpenFoldersComplete;
        _gameDirectoryManager = FindObjectOfType<PlatformDirectoryManager>();
        _folderLocation.text = _gameDirectoryManager.GetDefaultDownloadFolderPath();

    }
    /// <summary>
    /// Adds a game to the 'MyGamesPage' by instantiating a new 'MyGameItem' prefab, associating it with a 'Content' 
    /// and an 'ExploreItem'. The method also downloads the game's icon image and adds the item to a collection of 
    /// managed game items.
    /// </summary>
    /// <param name="content">The 'Content' object that contains details about the game, such as name and image URL.</param>
    /// <param name="exploreItem">The 'ExploreItem' associated with the game, used to initialize the 'MyGameItem'.</param>

    public void AddGame(Content content, ExploreItem exploreItem)
    {
        var myGameItem = Instantiate(myGameItemPrefab, contentParent);
        myGameItem.name = content.GameName;

        // The icon request starts before Setup. The callback only assigns a sprite, so its arrival
        // order does not matter.
        APIManager.Instance.GetRequest(content.ImageIcon, null, (data) =>
        {
            OnImageDownloadSuccess(data, myGameItem);
        });

        myGameItem.Setup(content, exploreItem);
        // Items are keyed by GameName. Adding the same name again replaces the entry, while the
        // earlier object stays in the hierarchy.
        _myGameItems[content.GameName] = myGameItem;
    }

    /// <summary>
    /// Removes a game from the 'MyGamesPage' by checking if the specified 'Content' exists in the '_myGameItems' 
    /// dictionary. If the content is not selected or downloaded, it is removed from both the dictionary and the 
    /// UI hierarchy.
    /// </summary>
    /// <param name="content">The 'Content' object representing the game to be removed.</param>
    
    public void RemoveGame(Content content)
    {
        MyGameItem myGame;
        if (content == null)
        {
            return;
        }
        Debug.Log("Remove game called from Mygames page"+ content.IsSelected.ToString()+ content.IsDownloaded.ToString());
        if (content == null || !_myGameItems.TryGetValue(content.GameName, out myGame))
        {
            return;
        }

        // An item is only removed once the game is neither in the subscription nor downloaded.
        if ( content.IsSelected == false && content.IsDownloaded == false)
        {
            Destroy(myGame.gameObject);
            _myGameItems.Remove(content.GameName);
        }
    }
    /// <summary>
    /// Handles the successful download of an image and assigns it to a 'MyGameItem'. The method loads the image 
    /// data into a Texture2D, creates a Sprite from the loaded Texture, and sets this Sprite as the image for 
    /// the specified 'MyGameItem'.
    /// </summary>
    /// <param name="data">The byte array containing the image data to be loaded.</param>
    /// <param name="item">The 'MyGameItem' to which the loaded image will be assigned.</param>

    private void OnImageDownloadSuccess(byte[] data, MyGameItem item)
    {
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(data))
        {
            // The sprite covers the whole texture, with a centred pivot and 100 pixels per unit.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
            item.SetImage(sprite);
        }
        else
        {
            Debug.LogError("Failed to load image.");
        }
    }

    public void SelectDownloadLocation()
    {
        // The call returns at once; the chosen folder arrives through onOpenFoldersComplete.
        FileBrowser.Instance.OpenSingleFolderAsync();
    }

    /// <summary>
    /// Sorts the game items in the UI by name in ascending order. This method retrieves all 'MyGameItem' 
    /// objects from the '_myGameItems' dictionary, sorts them alphabetically based on their names, 
    /// and then updates their sibling index in the hierarchy to reflect this new order.
    /// </summary>

    public void SortGameItems()
    {
        // Items sort by object name, which AddGame sets to GameName. Sibling index i then follows
        // that order.
        var sortedItems = _myGameItems.Values.OrderBy(item => item.gameObject.name).ToList();
        
        for (int i = 0; i < sortedItems.Count; i++)
        {
            sortedItems[i].transform.SetSiblingIndex(i);
        }
    }

    private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders)
    {
        Debug.Log("The path is " + singleFolder);
        // An empty folder, as when the dialog is cancelled, keeps the previous download path.
        if(!string.IsNullOrEmpty(singleFolder))
        {
            Debug.Log("Log from if block: "+singleFolder);
            _gameDirectoryManager.SetDefaultDownloadFolderPath(singleFolder);
            _folderLocation.text =  singleFolder;
        }
    }

    private void OnDestroy()
    {
        if(Crosstales.FB.FileBrowser.Instance != null)
        {
            Crosstales.FB.FileBrowser.Instance.OnOpenFoldersComplete -= onOpenFoldersComplete;
        }
    }



}
