/*
 * Runs the login screen. It waits for APIConfig to finish loading. If PlayerPrefs holds saved
 * credentials, it replays them; otherwise it waits for the user to type a name and password. A
 * login POSTs the credentials as JSON, and the success handler stores the returned token and
 * profile fields, swaps the login panel for the header panel and fetches events with the token as
 * a bearer header. The events reply goes to SubscriptionManager and fills Allevents. LogOut
 * overwrites the saved credentials and reloads the scene, which runs the same startup check again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;


/// <summary>
/// This class manages the user login and logout operations in the Unity application.
/// It sends the user credentials to the login service, stores the returned token, and handles the display of user interface elements 
/// after successful login or failed attempts. This class also integrates functionality to handle user sessions using stored credentials.
/// </summary>
public class LoginManager : Singleton<LoginManager>
{
    /// <summary>
    /// Set true in OnLoginSuccess once the login reply has been parsed.
    /// </summary>
    public static bool s_loggedIn;


    public TMP_InputField username, password;

    [SerializeField] private GameObject loadingMessage, wrongLogin;
    [HideInInspector]
    public static string token = "";
    public string UserName;
    public string UserNickname;
    public string UserEmail;
    private string JWTtoken;

    // Show or Hide Password
    [SerializeField] private Image _hideShowIcon;
    [SerializeField] private Sprite _eyeOpen;
    [SerializeField] private Sprite _eyeClose;

    public UserEvents Userevents;

    public GameObject LoginPanel, HeaderPanel;
    public Button loginButton;


    public List<UserEvent> Allevents = new List<UserEvent>();

    /// <summary>
    /// Decides when wrongLogin appears: a failure shows it only if this count is already above zero
    /// (see Start and OnLoginError).
    /// </summary>
    private int _InvalidLoginCount = 0;

    [SerializeField] private GameObject _splashImage;
    protected override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// The splash stays visible from here until a login reply or error arrives, or until Start
    /// finds no saved session.
    /// </summary>
    private IEnumerator Start()
    {
        _splashImage.SetActive(true);
        // Polled once per frame; nothing below runs until APIConfig reports it has loaded.
        yield return new WaitUntil(() => APIConfig.Instance.IsLoaded);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        /*Check For existing Sessiion */
        if (PlayerPrefs.GetString("userName") != "")
        {
            // A saved name means an earlier attempt, so both fields are refilled from PlayerPrefs
            // and the login is sent without user input.
            username.text = PlayerPrefs.GetString("userName");
            password.text = PlayerPrefs.GetString("userPass");
            UserLogin();
        }
        else
        {
            _splashImage.SetActive(false);
            // Starting the count at 1 makes the first failed manual login show wrongLogin. A
            // failed automatic replay leaves the count at 0, so that failure stays silent.
            _InvalidLoginCount++;
        }
    }

    private void Update()
    {
        // Runs every frame, so button state and key handling always follow the current field
        // contents.
        Logic_buttons_login();
    }
    /// <summary>
    /// Keeps the login button interactable only while both fields hold text. While the panel is
    /// shown, Tab moves focus from username to password to the button, and Enter submits.
    /// </summary>
    void Logic_buttons_login()
    {
        // RETURN ERROR
        if (username == null)
            return;


        // ACTIVAR BOTON

        if (username.text != "" && password.text != "")
        {
            loginButton.interactable = true;
        }
        else
        {
            loginButton.interactable = false;
        }

        //NEXT
        if (LoginPanel.activeInHierarchy)
        {
            // Tab only moves forward from the two fields; when the button is focused, Tab does
            // nothing here.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (username.isFocused)
                {
                    password.Select();
                }
                else if (password.isFocused)
                {
                    loginButton.Select();
                }
            }

            // ENTRAR CON ENTER
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {

                // Enter does not go through the button, so the same non-empty check is repeated
                // before calling UserLogin.
                if (username.text != "" && password.text != "")
                {
                    UserLogin();
                }
            }
        }
    }

    /// <summary>
    /// Used to call UserLoginAPI 
    /// </summary>
    /// 

    public void UserLogin()
    {
        // Serialised with JsonUtility, so the request body keys are the field names "username" and
        // "password".
        UserLoginData data = new UserLoginData
        {
            username = username.text,
            password = password.text
        };

        // Saved before the reply is known, so Start replays the most recent attempt even if that
        // attempt failed.
        PlayerPrefs.SetString("userName", username.text);
        PlayerPrefs.SetString("userPass", password.text);

        string json = JsonUtility.ToJson(data);
        loadingMessage.SetActive(true);
        Dictionary<string,string> headers = new Dictionary<string, string>()
            { { "Content-Type", "application/json" } };
        // Asynchronous: the result arrives later through OnLoginSuccess or OnLoginError.
        APIManager.Instance.PostRequest("login", json,headers,OnLoginSuccess,OnLoginError);
    }
    void OnLoginSuccess(string response)
    {
        _splashImage.SetActive(false);
        loadingMessage.SetActive(false);
        // Keys missing from the reply leave the matching Response fields null.
        Response userData = JsonUtility.FromJson<Response>(response);
        token = userData.token;
        UserName = userData.user_display_name;
        UserNickname = userData.user_nicename;
        UserEmail = userData.user_email;
        s_loggedIn = true;
        // Runs after the token is stored, because GetEvents sends it.
        ProceedToNextState();
    }

    void OnLoginError(string error)
    {
        loadingMessage.SetActive(false);
        _splashImage.SetActive(false);
        Debug.LogError($"Exception: {error}. Calling GenerateAndUseFakeToken.");
        if (_InvalidLoginCount > 0)
        {
            wrongLogin.SetActive(true);
        }
        _InvalidLoginCount++;
    }
    /// <summary>
    /// Hides the login panel, shows the header and starts the events request.
    /// </summary>
    void ProceedToNextState()
    {
        LoginPanel.SetActive(false);
        HeaderPanel.SetActive(true);
        GetEvents();
    }

    void GenerateAndUseFakeToken()
    {
        loadingMessage.SetActive(false);
        token = GenerateFakeJwtToken();
        s_loggedIn = true;
        TokenDatabaseManager.StoreToken(token);
        ProceedToNextState();
    }


    private string GenerateFakeJwtToken()
    {
        var payload = new Dictionary<string, object>
        {
            { "sub", "1234567890" },
            { "name", "John Doe" },
            { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
            { "exp", DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }
        };

        var header = new Dictionary<string, object> { { "alg", "HS256" }, { "typ", "JWT" } };
        string headerString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(header)));
        string payloadString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(payload)));
        string signature = "fake_signature";

        return $"{headerString}.{payloadString}.{signature}";
    }

    #region ----------EVENTS ----------
    /// <summary>
    /// Needs token to be set, since it is sent in the Authorization header.
    /// </summary>
    public void GetEvents()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>
            { { "Authorization", $"Bearer {token}"},
                { "Accept", "application/json" },
                { "Content-Type", "application/json; charset=utf-8" }
            };

        APIManager.Instance.GetRequest("events", headers, HandleGetEventsSuccess, HandleGetEventsError);

    }

    void HandleGetEventsSuccess(byte[] data)
    {
        string jsonText = System.Text.Encoding.UTF8.GetString(data);

        Userevents = JsonConvert.DeserializeObject<UserEvents>(jsonText);
        // Only the first subscription is passed on. A missing or empty list passes null, the same
        // value the error handler sends.
        Subscription subscription = Userevents.subscription != null && Userevents.subscription.Count > 0 ? Userevents.subscription[0] : null;
        SubscriptionManager.Instance.CheckSubscription(subscription, UserNickname);

        // Cleared and refilled, so repeated calls replace Allevents rather than appending to it.
        Allevents.Clear();

        foreach (var singleEvent in Userevents.events)
        {
            Allevents.Add(singleEvent);
        }
    }

    void HandleGetEventsError(string error)
    {
        // The subscription check still runs on failure, with no subscription.
        SubscriptionManager.Instance.CheckSubscription(null, UserNickname);
        Debug.LogError("Failed to get events: " + error);
    }
    #endregion
    public void OpenURl(string url)
    {
        Application.OpenURL(url);
    }

    public void LogOut()
    {
        // Reloading the active scene rebuilds the login screen, and its Start reads these two
        // prefs again.
        PlayerPrefs.SetString("userName", null);
        PlayerPrefs.SetString("userPass", null);

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void HideShowPassword()
    {
        // Toggles between masked and plain text and sets the eye icon to match the new state.
        if (password.contentType == TMP_InputField.ContentType.Password)
        {
            _hideShowIcon.sprite = _eyeOpen;
            password.contentType = TMP_InputField.ContentType.Standard;
        }
        else
        {
            _hideShowIcon.sprite = _eyeClose;
            password.contentType = TMP_InputField.ContentType.Password;
        }
        password.ForceLabelUpdate();
        // Together with ForceLabelUpdate, reassigning the same text makes the field redraw its
        // contents under the new content type.
        password.text = password.text;
    }

}

/// <summary>
/// Shape of the login reply that OnLoginSuccess reads with JsonUtility.
/// </summary>
[Serializable]
public class Response
{
    public string token;
    public string user_nicename;
    public string user_display_name;
    public string user_email;
}

[Serializable]
public class UserLoginData
{
    public string username;
    public string password;
}

[Serializable]
public class UserEvent
{
    public int event_id;
    public string event_title;
    public string event_content;
    public string event_slug;
    public string event_author;
    public DateTime scheduled_time;
    public string event_alhub;
    public string event_type;
    public string event_game;
    public string event_description;
    public string event_host;
    public string event_players;
    public string event_status;
    public string event_token;
    public List<string> event_participant;
    public bool invite_for_event;
}

/// <summary>
/// Parsed with Newtonsoft in HandleGetEventsSuccess. events starts as an empty list.
/// </summary>
[Serializable]
public class UserEvents
{
    public List<Subscription> subscription;
    public List<UserEvent> events = new List<UserEvent>();

}
