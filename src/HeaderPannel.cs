/*
 * Drives the launcher header bar. On start it selects the explore tab and wires each button either
 * to a tab switch or to opening an endpoint in the browser. It then fills the user's name and
 * email from the scene's LoginManager and requests a profile picture, and one frame later shows
 * the version. SwitchTab keeps one of four tabs visible and remembers the highlighted button in
 * _lastPressedButton so the next switch can reset its color.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System;
using TMPro;
using Microsoft.MixedReality.WebView;
using System.Collections;

public class HeaderPannel : MonoBehaviour
{
    [SerializeField] Button _websiteBtn;
    [SerializeField] Button _exploreBtn;
    [SerializeField] Button _myGamesBtn;
    [SerializeField] Button _createEventsBtn;
    [SerializeField] Button _hybridClassroomBtn;
    [SerializeField] Button _helpButton;
    [SerializeField] GameObject _exploreTab;
    [SerializeField] GameObject _myGamesTab;
    [SerializeField] GameObject _createEventTab;
    [SerializeField] GameObject _hybridClassroomTab;
    [SerializeField] GameObject _profileTab;

    [SerializeField] Color _selectedColor;
    [SerializeField] Color _defaultColor;
    Button _lastPressedButton;

    [SerializeField] TextMeshProUGUI _userName;
    [SerializeField] TextMeshProUGUI _userEmail;
    [SerializeField] Image _profilePicture;
    [SerializeField] TextMeshProUGUI _version;

    LoginManager _loginManager;

    IEnumerator Start()
    {
        // This runs before the listeners are added, and since there is no previous button yet,
        // only the explore button gets the selected color.
        SwitchTab(_exploreTab, _exploreBtn);

        _websiteBtn.onClick.AddListener(OpenWebsite);
        _exploreBtn.onClick.AddListener(() => SwitchTab(_exploreTab, _exploreBtn));
        _myGamesBtn.onClick.AddListener(() => SwitchTab(_myGamesTab, _myGamesBtn));
        _createEventsBtn.onClick.AddListener(() => SwitchTab(_createEventTab, _createEventsBtn));
        _hybridClassroomBtn.onClick.AddListener(() => SwitchTab(_hybridClassroomTab, _hybridClassroomBtn));
        _helpButton.onClick.AddListener(OpenHelpTab);

        // The code assumes a LoginManager exists in the scene, because the next lines read from it
        // directly.
        _loginManager = FindObjectOfType<LoginManager>();

        _userName.text = _loginManager.UserName;
        _userEmail.text = _loginManager.UserEmail;

        string profilePictureUrl = "https://www.clipartkey.com/mpngs/m/199-1990726_funny-monkey-png-monkey-face-transparent.png";
        Singleton<APIManager>.Instance.GetRequest(profilePictureUrl, null,
            onSuccess: (data) =>
            {
                // The request completes asynchronously, so the picture can arrive after Start has
                // finished.
                _profilePicture.sprite = ImageLoader.OnImageDownloadSuccess(data);
            },
            onError: (error) =>
            {
                Debug.Log("Error is " + error);
            });

        // Start resumes on the next frame, so the version label is filled one frame after
        // everything else.
        yield return null;

        _version.SetText("Version: " + Singleton<LauncherAutoUpdater>.Instance.GetDownloadedVersion());
    }

    private void SwitchTab(GameObject tabToActivate, Button pressedButton)
    {
        // Pressing the tab that is already shown returns early, leaving tabs and button colors
        // unchanged.
        if (tabToActivate != null && tabToActivate.activeInHierarchy)
        {
            return;
        }
        // All four switchable tabs are hidden first, but the profile tab is not among them and
        // keeps its state.
        _exploreTab.SetActive(false);
        _myGamesTab.SetActive(false);
        _createEventTab.SetActive(false);
        _hybridClassroomTab.SetActive(false);

        // With a null target every tab stays hidden, yet the pressed button is still highlighted.
        if (tabToActivate != null)
        {
            tabToActivate.SetActive(true);
        }

        if (_lastPressedButton != null)
        {
            _lastPressedButton.image.color = _defaultColor;
        }

        pressedButton.image.color = _selectedColor;

        _lastPressedButton = pressedButton;
    }

    public void OpenWebsite()
    {
        string websiteURL = Singleton<APIConfig>.Instance.GetEndpoint("website");
        Application.OpenURL(websiteURL);
    }

    public void OpenEventTab()
    {
        string createEventURL = "https://connect.example/members/" + Singleton<LoginManager>.Instance.UserNickname + "/create-event/";

        Application.OpenURL(createEventURL);
    }

    public void OpenHelpTab()
    {
        string helpURL = Singleton<APIConfig>.Instance.GetEndpoint("help");

        Application.OpenURL(helpURL);
    }

    public void OpenProfileTab()
    {
        // This toggles independently of SwitchTab, so the profile panel can stay open over
        // whichever tab is shown.
        _profileTab.SetActive(!_profileTab.activeInHierarchy);
    }

    void OnImageDownloadSuccess(byte[] data)
    {
        // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
        // decoded image.
        Texture2D tex = new Texture2D(2, 2);
        if (tex.LoadImage(data))
        {
            // The rect covers the whole texture and the pivot sits at its center.
            Sprite newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            _profilePicture.sprite = newSprite;
        }
        else
        {
            Debug.LogError("Failed to load image.");
        }
    }

    string GetUsernameFromEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return string.Empty;
        }

        // Returns the text before the first '@', and a string with no '@' comes back whole.
        return email.Split('@')[0];
    }
}
