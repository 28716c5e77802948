/*
 * Shows the detail page for one game. Setup fills the text, loads the cover image through
 * APIManager, tints the select button by selection state and starts the media carousel. Pressing
 * select checks the free subscription slots in SubscriptionManager. After the user confirms, it
 * either toggles the explore item or asks DownloadController to add the game. Floating messages
 * explain an already-selected game or a full subscription.
 */
using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleGamepage : MonoBehaviour
{
    private Content _content;

    private ImageLoader _imageLoader;
    private ExploreItem _exploreItem;
    [SerializeField] private Button _selectButton;
    [SerializeField] private Image _gameImage;
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private TextMeshProUGUI _gameDescription;
    [SerializeField] private TextMeshProUGUI _systemRequirementDescription;
    [SerializeField] private PopUpText _popUpText;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;
    [SerializeField] private MediaCarouselExample _mediaCarouselExample;

    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _disableColor;

    private void Start()
    {
        _imageLoader = new ImageLoader();
    }

    public void Setup(Content content, ExploreItem item = null)
    {
        _content = content;
        _gameName.text = _content.GameName;
        _gameDescription.text = _content.Description;
        _exploreItem = item;
        // The request is asynchronous, so the sprite is set later by the success callback;
        // failures are only logged.
        APIManager.Instance.GetRequest(_content.ImageURL, null,
            data => { _gameImage.sprite = ImageLoader.OnImageDownloadSuccess(data); },
            error => { Debug.Log("Error is " + error); });
        _selectButton.image.color = _content.IsSelected ? _disableColor : _defaultColor;
        // Listeners are cleared first so repeated Setup calls on the same page don't register
        // OnSelectPressed several times.
        _selectButton.onClick.RemoveAllListeners();
        _selectButton.onClick.AddListener(OnSelectPressed);
        gameObject.SetActive(true);
        StartCoroutine(_mediaCarouselExample.FillMediaItemsRandomly(content.ImageURL, content));
    }

    public void ClosePage()
    {
        gameObject.SetActive(false);
    }

    public void OnSelectPressed()
    {
        if (_content.IsSelected)
        {
            ShowPopupMessage("The game is already in your subscription");
            Debug.Log("This game is already selected");
            return;
        }

        // A slot is free only while the count is below the maximum; with MaxSelectedItems at 0 (no
        // active plan), every attempt goes to the upgrade message.
        if (SubscriptionManager.Instance.SelectedItemsCount <
            SubscriptionManager.Instance.MaxSelectedItems)
        {
            ShowConfirmationPopup("Do you want to add " + _content.GameName + " to your subscription?.",
                "Note: Games can't be changed until the subscription renews.", () =>
                {
                    // With an explore item, selection goes through its toggle; otherwise the game
                    // is added to the DownloadController directly.
                    if (_exploreItem != null)
                        _exploreItem.ForceToggleOn();
                    else
                        DownloadController.Instance.AddSelectedGame(_content);
                    Debug.Log("Add selected game");
                    _selectButton.image.color = _disableColor;
                },
                () => { _selectButton.image.color = _defaultColor; });
        }
        else
        {
            ShowPopupMessage("To select more games please upgrade your subscription");
            Debug.LogWarning("Cannot select more items. Maximum limit reached.");
        }
    }

    private void ShowConfirmationPopup(string message1, string message2, System.Action onConfirm,
        System.Action onCancel)
    {
        var popup = Instantiate(_confirmationPopupPrefab);
        popup.Show(message1, message2, onConfirm, onCancel);
    }

    private void ShowPopupMessage(string message)
    {
        var popupText = Instantiate(_popUpText, transform);
        // The popup is parented to this page and placed 350 units below its local origin.
        popupText.Show(message, -350f);
    }
}
