// Stand-in for the video ad networks (PluginManager.ads): no ad service, so no video is ever cached.
using System;

/// <summary>
/// Stand-in for the video ad networks behind PluginManager.ads: no ad service is reached, so no
/// video is ever cached and a video asked for anyway ends as cancelled.
/// </summary>
public class AdManager
{
    /// <summary>
    /// Turned off once the player has bought anything.
    /// </summary>
    public static bool AdsEnabled = true;

    public Action<eAdNetwork> OnVideoStart;
    public Action<eAdNetwork> OnVideoFinished;
    public Action<eAdNetwork> OnVideoCancelled;
    public Action<eAdNetwork, int> OnVirtualCurrencyEarned;

    public void CacheRewardedVideo()
    {
    }

    public bool HasCachedRewardedVideo(bool ignoreLimit = false)
    {
        return false;
    }

    public void ShowRewardedVideo(bool ignoreLimit = false)
    {
        if (OnVideoCancelled != null)
        {
            OnVideoCancelled(eAdNetwork.Editor);
        }
    }

    public bool NeedToShowVideoInterstitial()
    {
        return AdsEnabled && HasCachedRewardedVideo();
    }

    public void ShowVideoInterstitial()
    {
    }
}
