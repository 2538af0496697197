using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the social adapters that SocialManager holds. An adapter reports its sign-in through the
/// protected On* methods, which raise SocialManager's callbacks with its socialType.
/// </summary>
public abstract class ISocialAdapter
{
    public eSocialAdapter socialType;
    public FeatureMatrix featureMatrix;

    public abstract void Init();
    public abstract void Login();
    public abstract void Logout();
    public abstract void LoadFriends();
    public abstract SocialFriend GetMe();
    public abstract List<SocialFriend> GetFriends();
    public abstract void Share(Dictionary<string, string> pars);
    public abstract string GetID();
    public abstract bool IsLoggedIn();
    public abstract bool IsClientLoggedIn();
    public abstract bool IsFriendsLoaded();
    public abstract void SendNotification(List<SocialFriend> to, Dictionary<string, string> pars);

    protected void OnLoggedIn()
    {
        if (PluginManager.social.OnLoggedIn != null)
        {
            PluginManager.social.OnLoggedIn(socialType);
        }
    }

    protected void OnLoggedOut()
    {
    }

    protected void OnLogInFailed(string error)
    {
        Debug.Log("Social login failed (" + socialType + "): " + error);
    }
}
