/*
 * Runs one rewarded-video tile in the store. Set fills the child labels, which it finds by name. A
 * tap seen in Update starts OnIAP. If an ad is cached, OnIAP registers this tile's end and failure
 * callbacks with CGame, shows the ad and blocks input. When the ad ends, the video reward is added
 * through the inventory. Both reward callbacks and the ad-failure callback release input.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game;
using UnityEngine;

public class GUI_Store_Video_Pack : MonoBehaviour
{
    public DVideo.eType type;
    private GameObject go;
    private Transform btn;
    private TextMesh lblTitle;
    private TextMesh lblValueCash;
    private TextMesh lblValueGold;
    private TextMesh lblBonus;
    private TextMesh lblPrice;
    private GameObject activeBadge;
    private TextMesh lblDuration;
    private DVideo video;
    /// <summary>
    /// Goes false while an ad or its reward request is pending, so repeated taps cannot queue more
    /// ads.
    /// </summary>
    private bool inputEnabled = true;

    /// <summary>
    /// Each label is optional. A missing child is skipped.
    /// </summary>
    public void Set(DVideo video, bool isActive)
    {
        this.video = video;
        this.btn = this.transform;
        this.go = this.gameObject;
        Transform transform;
        if ((Object) (transform = this.go.transform.Find("lbl_title")) != (Object) null)
        {
            transform.GetComponent<TextMesh>().SetText(video.Name(), eFont.Font1, true, true);
        }

        if ((Object) (transform = this.go.transform.Find("lbl_bonus")) != (Object) null)
        {
            transform.GetComponent<TextMesh>().SetText(string.Empty, eFont.Font1, true, true);
        }

        if ((Object) (transform = this.go.transform.Find("lbl_pricedrop")) != (Object) null)
        {
            transform.GetComponent<TextMesh>().SetText(string.Format(Localization.Localize("IAP_bundle_bonus"), (object)string.Empty), eFont.Font1, true, true);
        }

        if ((Object) (transform = this.go.transform.Find("lbl_value_cash")) != (Object) null)
        {
            var pair = video.Reward.GetItem(eItemID.coin);
            // The cash and gold values show only positive amounts. A reward without a coin or gold
            // entry leaves the label blank.
            transform.GetComponent<TextMesh>().SetText(pair.Value > 0 ? Util.FormatCash(pair.Value, false) : string.Empty, eFont.Font1, true, true);
        }

        if ((Object) (transform = this.go.transform.Find("lbl_value_gold")) != (Object) null)
        {
            var pair = video.Reward.GetItem(eItemID.gold);
            transform.GetComponent<TextMesh>().SetText(pair.Value > 0 ? Util.FormatCash(pair.Value, false) : string.Empty, eFont.Font1, true, true);
        }

        if ((Object) (transform = this.go.transform.Find("goBadge")) != (Object) null)
        {
            transform.gameObject.SetActive(isActive);
        }

        this.Refresh();
    }

    /// <summary>
    /// Relies on go, which Set assigns, so Set must come first.
    /// </summary>
    public void SetFree()
    {
        Transform transform;
        if ((Object) (transform = this.go.transform.Find("lbl_price")) != (Object) null)
        {
            transform.GetComponent<TextMesh>().SetText(RC4.Localize("LBL_free"), eFont.Font1, true, true);
        }
    }

    public void Refresh()
    {
    }

    public void OnUpdate()
    {
        GUI_2D.Instance.StartCoroutine(this.OnIAP());
    }

    /// <summary>
    /// btn stays null until Set runs, so taps before binding are ignored.
    /// </summary>
    protected void Update()
    {
        if ((Object)this.btn != (Object)null && (Object)GUI_2D.Instance.tappedObject == (Object)this.btn)
            this.OnUpdate();
    }

    /// <summary>
    /// Without a cached ad, it shows the video warning instead, and input stays enabled.
    /// </summary>
    public IEnumerator OnIAP()
    {
        if (!inputEnabled) yield break;
        if (GUI_2D.Instance.CheckInternet(true))
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                // The placement name is built from the video type: gold gives Store_Gold and any
                // other type gives Store_Coin. The same name is sent to analytics.
                CGame.lastVideoAdLocation = "Store_" + ((this.video.Type == DVideo.eType.gold) ? "Gold" : "Coin");
                CGame.LastVideoAction = new dOnIEnumerator(this.OnVideoEnded);
                CGame.LastVideoFailedAction = new dOnIEnumerator(this.OnVideoFailed);
                PluginManager.ads.ShowRewardedVideo();
                // Input is released only by OnVideoFailed, OnVideoRewardSuccess or
                // OnVideoRewardFailed.
                inputEnabled = false;
                var data = new Dictionary<string, object>()
                    {
                        { "Placement", "Store_" + ((this.video.Type == DVideo.eType.gold) ? "Gold" : "Coin")},
                        { "LevelID",  User.LastSelectedLevelId},
                        { "Tier",  (int)User.LastSelectedTier}
                    };
                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data, false);
            }
            else
            {
                yield return GUI_2D.Instance.ShowVideoWarning();
            }
        }
    }

    private IEnumerator OnVideoEnded()
    {
        if (this.video == null)
            yield break;
        // Adds the reward together with the rewarded-video VIP points. The reward is also passed
        // on as a callback argument.
        User.Me.Inventory.AddReward(this.video.Reward, (int) VIPSystem.VIP_POINTS_REWARDED_VIDEO, 0, new ResponseMsg.dOnSuccess(this.OnVideoRewardSuccess), new System.Action<string>(this.OnVideoRewardFailed), eRewardType.VideoReward, new object[] { this.video.Reward });
    }

    /// <summary>
    /// The ad failed, so no reward is added and input is released.
    /// </summary>
    private IEnumerator OnVideoFailed()
    {
        inputEnabled = true;
        yield return 0;
    }

    /// <summary>
    /// Closes the validating screen before releasing input.
    /// </summary>
    private IEnumerator OnVideoRewardSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        inputEnabled = true;
    }

    /// <summary>
    /// Input is released first, then the validating screen closes in a coroutine on GUI_2D.
    /// </summary>
    private void OnVideoRewardFailed(string message)
    {
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
}
