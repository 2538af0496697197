using System;
using System.Collections.Generic;

/// <summary>
/// The game's side of social sign-in: PluginManager.social. It holds one adapter per service; a
/// service without an adapter (the game services) answers not signed in and records nothing.
/// </summary>
public class SocialManager
{
    public Action<eSocialAdapter> OnLoggedIn;
    public Action<eSocialAdapter> OnShared;
    public Action<eSocialAdapter, string> OnShareFailed;
    public Action<eSocialAdapter> OnLoadedFriends;
    public Action<eSocialAdapter, string> OnLoadFriendsFailed;

    private Dictionary<eSocialAdapter, ISocialAdapter> adapters;

    public SocialManager(Dictionary<eSocialAdapter, ISocialAdapter> adapters)
    {
        this.adapters = adapters;
    }

    public void Init()
    {
        foreach (ISocialAdapter adapter in adapters.Values)
        {
            adapter.Init();
        }
    }

    public void Login()
    {
        foreach (ISocialAdapter adapter in adapters.Values)
        {
            adapter.Login();
        }
    }

    public void Login(eSocialAdapter type)
    {
        ISocialAdapter adapter;
        if (adapters.TryGetValue(type, out adapter))
        {
            adapter.Login();
        }
    }

    public bool IsLoggedIn(eSocialAdapter type)
    {
        ISocialAdapter adapter;
        return adapters.TryGetValue(type, out adapter) && adapter.IsLoggedIn();
    }

    public bool IsClientLoggedIn(eSocialAdapter type)
    {
        ISocialAdapter adapter;
        return adapters.TryGetValue(type, out adapter) && adapter.IsClientLoggedIn();
    }

    public string GetID(eSocialAdapter type)
    {
        ISocialAdapter adapter;
        return adapters.TryGetValue(type, out adapter) ? adapter.GetID() : null;
    }

    /// <summary>
    /// The signed-in player of the first service that has one.
    /// </summary>
    public SocialFriend GetMe()
    {
        foreach (ISocialAdapter adapter in adapters.Values)
        {
            if (adapter.IsLoggedIn() && adapter.GetMe() != null)
            {
                return adapter.GetMe();
            }
        }
        return null;
    }

    public void Share(Dictionary<string, string> pars)
    {
        foreach (ISocialAdapter adapter in adapters.Values)
        {
            if (adapter.featureMatrix != null && adapter.featureMatrix.share)
            {
                adapter.Share(pars);
            }
        }
    }

    public void SubmitScore(eLeaderboard leaderboard, float score)
    {
    }

    public void LoadLeaderboards()
    {
    }

    public void ReportAchievement(eAchievement achievement, float currentValue, float maxValue)
    {
    }

    public void RevealAchievement(eAchievement achievement)
    {
    }

    /// <summary>
    /// The progress in percent that the game services hold; no service holds any.
    /// </summary>
    public float GetAchievementProgress(eAchievement achievement)
    {
        return 0f;
    }
}
