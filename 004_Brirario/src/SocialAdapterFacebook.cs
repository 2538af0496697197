/*
 * Wraps the Facebook SDK as the game's social adapter for login, logout and the player's Facebook
 * id. Init waits for a network connection and then starts the SDK. Once the SDK is ready,
 * OnInitComplete refreshes the stored access token, so a returning player is logged in without a
 * dialog. The token refresh and an explicit Login end in the same handling: failures call
 * OnLogInFailed, and success stores the user id and the logged-in flag in PlayerPrefs and calls
 * OnLoggedIn.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialAdapterFacebook : ISocialAdapter
{
    /// <summary>
    /// Stored under "FBLoggedin", so IsClientLoggedIn can report an earlier login before the SDK
    /// has finished starting.
    /// </summary>
    bool loggedIn
    {
        get
        {
            return PlayerPrefs.GetInt("FBLoggedin",0) == 0 ? false : true;
        }
        set
        {
            PlayerPrefs.SetInt("FBLoggedin", value ? 1 : 0);
        }
    }

    string id
    {
        get
        {
            // Returns the stored value, or null if it was never set. The setter writes an empty
            // string for null, so a cleared id reads back as empty.
            return PlayerPrefs.GetString("zz_fi", null);
        }
        set
        {
            PlayerPrefs.SetString("zz_fi", value == null ? string.Empty : value);
        }
    }

    SocialFriend me;
    List<SocialFriend> friends;
    int friendPicCounter;

    public SocialAdapterFacebook() : base()
    {

    }

    private bool initied;

    public override void Init()
    {
        // When offline or already initialized, the method subscribes itself to OnConnectionOpened
        // so it runs again when a connection opens. The path that starts the SDK removes that
        // subscription.
        if(Application.internetReachability == NetworkReachability.NotReachable || initied)
        {
            PluginManager.OnConnectionOpened += Init;
            return;
        }

        PluginManager.OnConnectionOpened -= Init;


        socialType = eSocialAdapter.Facebook;
        featureMatrix = new FeatureMatrix(false, false, false, true, true);

        Facebook.Unity.FB.Init("YOUR_FACEBOOK_APP_ID", null, true, true, true, false, true, null, "en_US", null, OnInitComplete);
        initied = true;
    }

    public override void Login()
    {
    
      
        Facebook.Unity.FB.LogInWithReadPermissions(new string[] { "user_friends" }, OnFacebookLoggingIn);
    }

    public override void Logout()
    {
        Facebook.Unity.FB.LogOut();

        loggedIn = false;
        OnLoggedOut();
    }

    public override void LoadFriends()
    {




    }

    public override SocialFriend GetMe()
    {
        return me;
    }

    public override List<SocialFriend> GetFriends()
    {
        return friends;
    }

    public override void Share(Dictionary<string, string> pars)
    {

  
    }

    public override string GetID()
    {
        return id;
    }

    public override bool IsLoggedIn()
    {
        // True when either the SDK has a live token or a login was recorded earlier.
        return Facebook.Unity.FB.IsLoggedIn || loggedIn;
    }

    public override bool IsClientLoggedIn()
    {
        return loggedIn;
    }

    public override bool IsFriendsLoaded()
    {
        return friends != null;
    }

    public override void SendNotification(List<SocialFriend> to, Dictionary<string, string> pars)
    {

    }

    private void OnInitComplete()
    {

        // The refresh result goes through OnAccessTokenChanged, which treats it like a login
        // result.
        Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken(OnAccessTokenChanged);

        Facebook.Unity.FB.ActivateApp();


        Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(null);




    }


    private void OnAccessTokenChanged(Facebook.Unity.IAccessTokenRefreshResult result)
    {

        if (result.Cancelled)
        {
            OnLogInFailed("Cancelled");
            return;
        }

        if (result.Error != null && result.Error != string.Empty)
        {
            OnLogInFailed(result.Error);
            return;
        }
        // A result with neither a token nor an error ends without any callback.
        if (result.AccessToken == null)
        {
            return;
        }

     
        id = result.AccessToken.UserId;

        // OnLoggedIn runs before the flag is written, so anything it triggers still sees the
        // previous IsClientLoggedIn value.
        OnLoggedIn();
        loggedIn = true;
       
    }

    private void OnFacebookLoggingIn(Facebook.Unity.ILoginResult result)
    {
        
        if (result.Cancelled)
        {
            OnLogInFailed("Cancelled");
            return;
        }

        if (result.Error != null && result.Error != string.Empty)
        {
            OnLogInFailed(result.Error);
            return;
        }
        if (result.AccessToken == null)
        {
            return;
        }

   

        id = result.AccessToken.UserId;

        OnLoggedIn();
        loggedIn = true;
    }
}
