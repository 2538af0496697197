/*
 * Popup selling extra challenge or endurance tickets through a rewarded video or two gold packs.
 * Show picks the reward tables, prices and icons for the mode passed in, Refresh writes them into
 * the labels, and Update routes button taps while input is enabled. Video rewards are granted
 * later in OnVideoEnded, once the ad reports back through CGame.LastVideoAction. Gold packs are
 * paid for and granted at once in OnBuyForGold. Both paths close through OnCloseAction and then
 * show the reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_GetMoreTokenPopup : GUI_Base
{

    public GameObject go_anim;
    public Transform btn_close;

    public List<GameObject> challenge_icons;
    public List<GameObject> endurance_icons;

    [Header("Video")]
    public Transform btn_video;
    public TextMesh lbl_video_reward;

    [Header("Gold1")]
    public Transform btn_buy_gold1;
    public TextMesh lbl_gold1_reward;
    public TextMesh lbl_gold1_price;

    [Header("Gold2")]
    public Transform btn_buy_gold2;
    public TextMesh lbl_gold2_reward;
    public TextMesh lbl_gold2_price;

    private eLevelMode LevelMode = eLevelMode.challenge;

    /// <summary>
    /// Reward tables for each offer, keyed by reward type; they start empty and Show replaces them
    /// only for challenge or endurance.
    /// </summary>
    private Dictionary<RewardType, int> reward_video = new Dictionary<RewardType, int>();
    private Dictionary<RewardType, int> reward_gold1 = new Dictionary<RewardType, int>();
    private Dictionary<RewardType, int> reward_gold2 = new Dictionary<RewardType, int>();

    private int gold_1_price = 0;    
    private int gold_2_price = 0;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        // values[0] must be an eLevelMode. For any other mode, all icons stay hidden and the
        // tables and prices keep their earlier values.
        LevelMode = (eLevelMode)values[0];

        challenge_icons.ForEach((icon)=> { icon.SetActive(false); });
        endurance_icons.ForEach((icon) => { icon.SetActive(false); });

        switch(LevelMode)
        {
            case eLevelMode.challenge:
                reward_video = GameDatas.GetIAPData(eIAP.watch_video_challenge_ticket).Convert();
                reward_gold1 = GameDatas.BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_1_REWARD;
                reward_gold2 = GameDatas.BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_2_REWARD;
                gold_1_price = GameDatas.BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_1_PRICE;
                gold_2_price = GameDatas.BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_2_PRICE;
                challenge_icons.ForEach((icon) => { icon.SetActive(true); });
                break;
            case eLevelMode.endurance:
                reward_video = GameDatas.GetIAPData(eIAP.watch_video_endurance_ticket).Convert();
                reward_gold1 = GameDatas.BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_1_REWARD;
                reward_gold2 = GameDatas.BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_2_REWARD;
                gold_1_price = GameDatas.BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_1_PRICE;
                gold_2_price = GameDatas.BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_2_PRICE;
                endurance_icons.ForEach((icon) => { icon.SetActive(true); });
                break;
        }

        // Update ignores taps until inputEnabled is set again.
        inputEnabled = false;

        Refresh();
        yield return GUI_2D.Instance.StartCoroutine(base.Show());
    }

    protected override void Update()
    {
        base.Update();
        if ((GUI_2D.Instance.tappedObject != null) && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            else if (GUI_2D.Instance.tappedObject == btn_video)
                GUI_2D.Instance.StartCoroutine(OnVideo());
            else if (GUI_2D.Instance.tappedObject == btn_buy_gold1)
                GUI_2D.Instance.StartCoroutine(OnBuyForGold(reward_gold1, gold_1_price));
            else if (GUI_2D.Instance.tappedObject == btn_buy_gold2)
                GUI_2D.Instance.StartCoroutine(OnBuyForGold(reward_gold2, gold_2_price));
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(go_anim));
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_TOP(go_anim));
    }

    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_GetMoreTokenPopup>());

            // After closing, an open StartGame screen is refreshed, then OnCustomAction runs if
            // one was set.
            if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
            {
                GUI_2D.Instance.Get<GUI_StartGame>().Refresh();
            }

            if (OnCustomAction != null)
                GUI_2D.Instance.StartCoroutine(OnCustomAction());
        }
    }

    private void Refresh()
    {
        switch (LevelMode)
        {
            case eLevelMode.challenge:
                // Each table must contain its mode's ticket key, or the dictionary lookup throws.
                lbl_video_reward.SetText("+" + Util.FormatCash(reward_video[RewardType.challengeTicket]));
                lbl_gold1_reward.SetText("+" + Util.FormatCash(reward_gold1[RewardType.challengeTicket]));
                lbl_gold1_price.SetText("" + Util.FormatCash(gold_1_price));
                lbl_gold2_reward.SetText("+" + Util.FormatCash(reward_gold2[RewardType.challengeTicket]));
                lbl_gold2_price.SetText("" + Util.FormatCash(gold_2_price));
                break;
            case eLevelMode.endurance:
                lbl_video_reward.SetText("+" + Util.FormatCash(reward_video[RewardType.enduranceTicket]));
                lbl_gold1_reward.SetText("+" + Util.FormatCash(reward_gold1[RewardType.enduranceTicket]));
                lbl_gold1_price.SetText("" + Util.FormatCash(gold_1_price));
                lbl_gold2_reward.SetText("+" + Util.FormatCash(reward_gold2[RewardType.enduranceTicket]));
                lbl_gold2_price.SetText("" + Util.FormatCash(gold_2_price));
                break;
        }
    }

    //--------------------------------------------------------------------------
    //  'GET TOKEN'
    //--------------------------------------------------------------------------

    private IEnumerator OnVideo()
    {
        // If CheckInternet fails, the coroutine ends without a video; with internet but no cached
        // video, a warning is shown instead.
        if (GUI_2D.Instance.CheckInternet())
        {
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                // The callback is stored before the video starts so the reward can be granted when
                // it ends. The analytics event records which ticket the video was for, plus the
                // last selected level and tier.
                CGame.LastVideoAction = OnVideoEnded;
                PluginManager.ads.ShowRewardedVideo();
                string placement = "EnduranceTicket";
                if (LevelMode == eLevelMode.challenge)
                    placement = "ChallengeTicket";
                var parameter = new Dictionary<string, object>
                    {
                        { "Placement", placement},
                        { "LevelID", User.LastSelectedLevelId },
                        { "Tier", (int)User.LastSelectedTier }
                    };

                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, parameter);
            }
            else
            {
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());
            }
        }
    }

    private IEnumerator OnVideoEnded()
    {
        // The reward is added before closing, so it is already in place when OnClose refreshes the
        // start screen.
        User.AddReward(reward_video, true);
        yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());
        yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward2D(reward_video));
    }

    private IEnumerator OnBuyForGold(Dictionary<RewardType, int> reward, int price)
    {
        // Gold equal to the price is enough: with 100 gold a pack priced 100 leaves 0, while a
        // price of 101 opens the store instead.
        if (price <= User.Params[RewardType.gold])
        {
            // Gold is taken, the reward added and the change announced before the popup closes, so
            // it is complete before OnClose refreshes the start screen.
            User.Params[RewardType.gold] -= price;
            User.AddReward(reward, true);
            User.OnParamChanged();
            yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward2D(reward));
        }
        else
        {
            // Too little gold opens the store with argument 3 and no reward type; this popup is
            // not closed here.
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowStore(3, RewardType.none));
        }
    }
}
