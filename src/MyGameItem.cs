/*
 * One entry in the game list, bound to a Content record and an ExploreItem through Setup. Button
 * colours reflect the download and update flags; the buttons stay clickable, and each handler
 * checks the flags itself. Download, update and uninstall each ask for confirmation first, then
 * call AlLauncher with callbacks. Those callbacks hide the progress bar, restore the shrunken
 * download button, update the flags and colours, and show a popup message. UpdateProgress sets the
 * bar's fill. Play checks that the game is downloaded, in the subscription and has no pending
 * update, then locates the executable through PlatformDirectoryManager and launches it.
 */
using alter.learning;
using Crosstales.FB;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MyGameItem : MonoBehaviour, IItem
{
    [SerializeField] private Button _downloadButton;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _deleteButton;
    [SerializeField] private GameObject _updateIndicator;
    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _disableColor;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;
    [SerializeField] private PopUpText _popupTextPrefab;
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private Image _progressbar;
    [SerializeField] private Image _gameImage;
    [SerializeField] private Content _content;
    private ExploreItem _exploreItem;
    private SingleGamepage _singleGamepage;

    /// <summary>
    /// Searches inactive objects too (true), so OpenSingleGamePage works even when the page starts
    /// hidden.
    /// </summary>
    void Start()
    {
        _singleGamepage = FindObjectOfType<SingleGamepage>(true);
    }
    /// <summary>
    /// InitializeButtons resets the colours to the not-downloaded look, then UpdateButtonStates
    /// applies the content's flags on top.
    /// </summary>
    public void Setup(Content content, ExploreItem exploreItem)
    {
        _gameName.text = content.GameName;
        _exploreItem = exploreItem;
        _content = content;
        InitializeButtons();
        UpdateButtonStates();
    }

    public void SetImage(Sprite sprite)
    {
        _gameImage.sprite = sprite;
    }


    public void DownloadBtn()
    {
        if(_content.IsDownloaded)
        {
            ShowPopupMessage("Game Already Installed");
            return;
        }
        string message = $"Do you want to download {_content.GameName}?\nFile Size: {_content.downloadSize}";

        ShowConfirmationPopup(message, () =>
            {
                // The bar's parent is toggled so the whole bar container shows. The download
                // button shrinks to 0.8 as an in-progress cue and is restored on both outcomes.
                _progressbar.transform.parent.gameObject.SetActive(true);
                _downloadButton.transform.localScale = Vector3.one * 0.8f;
                AlLauncher.Instance.DownloadAndInstallGame(_content, (message) => 
                {
                    _progressbar.transform.parent.gameObject.SetActive(false);
                    // Setting the flag here lets UpdateButtonStates switch Play and Delete to the
                    // default colour.
                    _content.IsDownloaded = true;
                    _downloadButton.image.color = _disableColor;
                    UpdateButtonStates();
                    ShowPopupMessage($"{_content.GameName} is sucessfully downloaded");
                    _downloadButton.transform.localScale = Vector3.one;
                }, (error) =>
                {
                    _progressbar.transform.parent.gameObject.SetActive(false);
                    ShowPopupMessage($"Couldn't download {_content.GameName}");
                    Debug.LogError($"Couldn't download {_content.GameName} {error}");
                    _downloadButton.transform.localScale = Vector3.one;

                }, this);
            });

    }

    public void PlayBtn()
    {

        // Checks run in order: downloaded, then in subscription (IsSelected), then update pending.
        // A pending update turns Play into the update prompt.
        if (!_content.IsDownloaded)
        {
            ShowPopupMessage("First download to play");
            return;
        }

        if (!_content.IsSelected)
        {

            ShowPopupMessage("The game is not in your subscription");
            return;
        }
        if (_content.IsUpdateAvailable)
        {
            UpdateGame();
            return;
        }

        else
        {
            // Looked up on every click. Each launch attempt shows the found path as a popup first;
            // a null or empty path counts as not found.
            string executablePath = FindObjectOfType<PlatformDirectoryManager>().SearchForExecutableFile(_content);
            ShowPopupMessage($"exe={executablePath}");
            if (executablePath == null || executablePath == "")
            {
                ShowPopupMessage($"{_content.GameName} file not found.");
                return;
            }
            ShowPopupMessage($"Opening {_content.GameName}");
            AlLauncher.Instance.LaunchGame(executablePath);
        }

    }

    public void UpdateGame()
    {
        string message = $"An update is available for \n{_content.GameName}.\n Do you want to update?";
        ShowConfirmationPopup(message, () =>
        {
            _progressbar.transform.parent.gameObject.SetActive(true);
            _downloadButton.transform.localScale = Vector3.one * 0.8f;
            AlLauncher.Instance.UpdateGame(_content, (message) =>
            {
                _progressbar.transform.parent.gameObject.SetActive(false);
                // Clearing the flag lets UpdateButtonStates re-enable the Play colour and hide the
                // update indicator.
                _content.IsUpdateAvailable = false;
                UpdateButtonStates();
                ShowPopupMessage($"{_content.GameName} is sucessfully updated");
                _downloadButton.transform.localScale = Vector3.one;
            }, (error) =>
            {
                _progressbar.transform.parent.gameObject.SetActive(false);
                ShowPopupMessage($"Couldn't update {_content.GameName}");
                Debug.LogError($"Couldn't update {_content.GameName} {error}");
                _downloadButton.transform.localScale = Vector3.one;

            }, this);
        });
    }

    public void RemoveBtn()
    {
        if (!_content.IsDownloaded)
        {
            ShowPopupMessage("The game is not downloaded");
            return;
        }
        string message = $"Are you sure you want to uninstall \n{_content.GameName}?";
        
        ShowConfirmationPopup(message, () =>
        {

            // Receives the uninstall outcome from AlLauncher.
            void RemoveCallback(bool result)
            {
                if(result)
                {
                    
                    // A game outside the subscription is also removed from DownloadController's
                    // selected games.
                    if(!_content.IsSelected)
                    {
                        DownloadController.Instance.RemoveSelectedGame(_content);
                    }
                    // Resets the colours to the not-downloaded look.
                    InitializeButtons();
                    ShowPopupMessage($"{_content.GameName} is sucessfully removed.");
                }
                else
                {
                    ShowPopupMessage($"{_content.GameName} is not removed.");
                }
            }
            AlLauncher.Instance.UninstallGame(_content,RemoveCallback);
        });
    }

    /// <summary>
    /// Only colours and the update indicator change; interactable state is left as it is.
    /// </summary>
    private void InitializeButtons()
    {
        _downloadButton.image.color = _defaultColor;
        _playButton.image.color = _disableColor;
        _updateIndicator.SetActive(false);
        _deleteButton.image.color = _disableColor;
    }

    /// <summary>
    /// Does nothing when the game is not downloaded, leaving whatever colours are already set. A
    /// pending update greys Play and shows the indicator.
    /// </summary>
    private void UpdateButtonStates()
    {
        if (_content.IsDownloaded)
        {
            _playButton.image.color = _defaultColor;
            _deleteButton.image.color = _defaultColor;
            _downloadButton.image.color = _disableColor;
            if (_content.IsUpdateAvailable)
            {
                _playButton.image.color = _disableColor;
                _updateIndicator.SetActive(true);
            }
            else
            {
                _updateIndicator.SetActive(false);
            }

        }
    }

    private void ShowConfirmationPopup(string message, System.Action onConfirm)
    {
        // A new popup is instantiated on each call; null is passed as its third argument.
        Instantiate(_confirmationPopupPrefab).Show(message, onConfirm, null);
    }

    private void ShowPopupMessage(string message)
    {
        // The popup is placed under the root of this item's hierarchy rather than under the item
        // itself.
        Transform topParent = GetTopParent(transform);
        var popup = Instantiate(_popupTextPrefab, topParent);
        popup.Show(message, -350);
    }
    /// <summary>
    /// Finds the root or top-most parent of a given GameObject in the Unity hierarchy.
    /// This method traverses up the hierarchy from the child GameObject until it finds the top-most parent.
    /// </summary>
    /// <param name="child">The child GameObject for which to find the top-most parent.</param>
    /// <returns>The top-most parent Transform of the given child GameObject.</returns>

    public Transform GetTopParent(Transform child)
    {
        // Walks parent links until one is null; a transform with no parent returns itself.
        Transform topParent = child;
        while (topParent.parent != null)
        {
            topParent = topParent.parent;
        }

        return topParent;
    }
    /// <summary>
    /// Updates the progress of the download by setting the 'fillAmount' of the '_progressbar' UI Image component 
    /// to the specified value.
    /// </summary>
    /// <param name="progress">The new value for the 'fillAmount' property, which should be between 0 and 1.</param>

    public void UpdateProgress(float progress)
    {
        // fillAmount is read as a fraction from 0 to 1.
        _progressbar.fillAmount = progress;
    }

    #region Switching to Singlegame Page
    /// <summary>
    /// This method is accessible from editor, attached to button component
    /// </summary>
    public void OpenSingleGamePage()
    {
        // Relies on Start having already found the page.
        _singleGamepage.Setup(_content, _exploreItem);
    }

    #endregion
    public bool IsDownloaded()
    {
        return _content.IsDownloaded;
    }

}
