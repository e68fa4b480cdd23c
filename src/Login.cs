/*
 * Starts a Facebook or Google sign-in and passes the result on to PlayFabServer. Both entry points
 * return to the main menu, log an attempt, leave full screen, disconnect matchmaking and show the
 * waiting panel. The result handlers hide that panel and show it again only when a PlayFab login
 * starts. Facebook goes through the SDK; Google goes through a call to the hosting page, and its
 * answer arrives as a string.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class Login : MonoBehaviour
{
    private static Login sInstance;
    public static Login Get { get { return sInstance; } }

    /// <summary>
    /// Unlike the other singletons here, there is no duplicate check: the last component to wake
    /// becomes Get.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
    }

    public void FacebookConnect()
    {
        if (MenuManager.Get.CurrentMenu != MenuManager.MenuType.Main)
            MenuManager.Get.GoToMain();

        AnalyticsEvents.Get.LogTryConnectionEvent();

        Screen.fullScreen = false;

        Sound.Get.Play(SoundNames.UI_POPUP);
        Matchmaking.Get.Disconnect();
        MenuManager.Get.EnableWaitingPanel(true);

        // Uses the same three read permissions as OnMethodRouterCallback; HandleFBLoginResult
        // receives the outcome.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, HandleFBLoginResult);
    }

    public void GoogleConnect()
    {
        if (MenuManager.Get.CurrentMenu != MenuManager.MenuType.Main)
            MenuManager.Get.GoToMain();

        AnalyticsEvents.Get.LogTryConnectionEvent();

        Screen.fullScreen = false;

        Sound.Get.Play(SoundNames.UI_POPUP);
        Matchmaking.Get.Disconnect();
        MenuManager.Get.EnableWaitingPanel(true);

        // Only calls the page function. The waiting panel stays on until one of the Google
        // handlers below hides it.
        Application.ExternalCall("clickLoginGoogle");
    }

    /// <summary>
    /// Only "LoginWithFacebook" is handled, and other names are ignored. This path skips the menu,
    /// disconnect and waiting-panel steps of FacebookConnect.
    /// </summary>
    public void OnMethodRouterCallback(string aMethod)
    {
        switch (aMethod)
        {
            case "LoginWithFacebook":
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, HandleFBLoginResult);
                break;
        }
    }

    /// <summary>
    /// Error, cancel and empty results are only logged, leaving the panel hidden and no login
    /// started. On success, the Graph API is asked for first_name, and the PlayFab Facebook login
    /// then starts with it.
    /// </summary>
    protected void HandleFBLoginResult(IResult result)
    {
        MenuManager.Get.EnableWaitingPanel(false);

        if (result == null)
        {
            Debug.Log("Null Response");
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("FBLogin error: " + result.Error);
        }
        else if (result.Cancelled)
        {
            Debug.Log("FBLogin cancel: " + result.RawResult);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("FBLogin success");
            FB.API("/me?fields=first_name", HttpMethod.GET, delegate (IGraphResult graphResult)
            {
                string lFirstName = string.Empty;

                if (!string.IsNullOrEmpty(graphResult.Error))
                {
                    Debug.Log("could not get email address: " + graphResult.Error);
                }

                // A missing first_name falls back to an empty string, so the PlayFab login still
                // runs.
                if (graphResult != null && !graphResult.ResultDictionary.TryGetValue("first_name", out lFirstName))
                {
                    lFirstName = string.Empty;
                }

                MenuManager.Get.EnableWaitingPanel(true);
                PlayFabServer.Get.LoginWithFacebook(lFirstName);
            });
        }
        else
        {
            Debug.Log("Empty Response");
        }
    }

    public void HandleGoogleLoginResult(string result)
    {
        MenuManager.Get.EnableWaitingPanel(false);

        if (result == null)
        {
            Debug.Log("Null Response");
            return;
        }

        // The string must hold at least three fields separated by '|'. With fewer, indexing throws
        // and no login starts.
        string[] results = result.Split('|');//id + '|' + email + '|' + id_token

        var resultId = results[0];
        var resultEmail = results[1];
        var resultIdToken = results[2];

        MenuManager.Get.EnableWaitingPanel(true);
        PlayFabServer.Get.LoginWithCustomId(resultId, resultEmail, resultIdToken);
    }

    /// <summary>
    /// Only hides the waiting panel; the error text is not used.
    /// </summary>
    public void HandleGoogleLoginError(string error)
    {
        MenuManager.Get.EnableWaitingPanel(false);
    }
}
