using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One game on the explore page. Its toggle shows whether the game is picked; picking goes through
/// the game page, which calls ForceToggleOn once the user confirms.
/// </summary>
public class ExploreItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private Image _gameImage;
    [SerializeField] private Toggle _toggle;
    private Content _content;
    private SingleGamepage _singleGamepage;

    void Start()
    {
        _singleGamepage = FindObjectOfType<SingleGamepage>(true);
    }

    public void Setup(Content content, bool isSelected)
    {
        _content = content;
        _gameName.text = content.GameName;
        SetToggle(isSelected);
        APIManager.Instance.GetRequest(content.ImageIcon, null,
            data => { _gameImage.sprite = ImageLoader.OnImageDownloadSuccess(data); },
            error => { Debug.Log("Error is " + error); });
    }

    public void SetToggle(bool isOn)
    {
        _toggle.isOn = isOn;
    }

    public void ForceToggleOn()
    {
        SetToggle(true);
        DownloadController.Instance.AddSelectedGame(_content);
    }

    /// <summary>
    /// Attached to the item's button in the scene.
    /// </summary>
    public void OpenSingleGamePage()
    {
        _singleGamepage.Setup(_content, this);
    }
}
