/*
 * Gold version of the shortfall popup. Show takes the missing gold as values[0] and an optional
 * revive flag as values[1], and Refresh writes the clamped shortfall into the title. Taps are
 * handled in Update while inputEnabled is true. Each finished video reduces _needGolds and closes
 * the popup once it reaches zero or below, which lets OnClose run OnCustomAction. The store path
 * clears input itself, closes this popup, the cash popup and the early-unlock screen, and closes
 * every other popup unless the popup came from a revive. It then opens the store and hides the
 * gameplay HUD when one exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_NotEnoughGoldPopup : GUI_Base {

    public GameObject go_anim;
    public Transform btn_close;
    public TextMesh lbl_title;
    [Header("Video")]
    public Transform btn_video;
    public TextMesh lbl_video_reward_gold;
    [Header("Store")]
    public Transform btn_store;

    /// <summary>
    /// Gold still missing; can go negative after a video reward overshoots it.
    /// </summary>
    int _needGolds;
    /// <summary>
    /// Assigned only when a second argument is passed, so otherwise it keeps the value from an
    /// earlier Show on this instance (false on first use).
    /// </summary>
    bool fromRevive;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;
        inputEnabled = false;

        // values[0] must be a boxed int, and values[1], when present, a boxed bool, or the
        // unboxing casts throw.
        _needGolds = (int)values[0];
        if (values.Length > 1)
        {
            fromRevive = (bool)values[1];
        }
        Refresh(_needGolds);

        yield return GUI_2D.Instance.StartCoroutine(base.Show());
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                // Uses the shared OnCloseAction so a manual close and an automatic close after a
                // video behave the same way.
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
            else if (GUI_2D.Instance.tappedObject == btn_video)
            {
                GUI_2D.Instance.StartCoroutine(OnVideo());
            }
            else if (GUI_2D.Instance.tappedObject == btn_store)
            {
                GUI_2D.Instance.StartCoroutine(OnStore());
            }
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

    void Refresh(int newNeededGold)
    {
        _needGolds = newNeededGold;
        // The clamp shows 0 instead of a negative amount: needing 20 and earning 25 leaves
        // _needGolds at -5, but the title reads 0.
        lbl_title.SetText(string.Format(Localization.Localize("NEEDGOLD_title").ToUpper(), Util.Colorize(Util.FormatCash(Mathf.Max(0, _needGolds)), 4)));
        lbl_video_reward_gold.SetText(string.Empty + Util.FormatCash(GameDatas.GetIAPData(eIAP.watch_video_gold).GetGold()));
    }

    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_NotEnoughGoldPopup>());

            // OnCustomAction runs only when the gold shortfall was fully covered before closing.
            if (_needGolds <= 0 && OnCustomAction != null)
            {
                GUI_2D.Instance.StartCoroutine(OnCustomAction());
            }
        }
    }


    IEnumerator OnVideo()
    {
        if (GUI_2D.Instance.CheckInternet(true))
        {
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                // The completion callback is stored before the ad plays, so the video handler can
                // credit this popup afterwards.
                CGame.LastVideoAction = OnVideoEnded;

                PluginManager.ads.ShowRewardedVideo();

                Dictionary<string, object> eventValues = new Dictionary<string, object>();
                eventValues.Add("Placement", "NotEnoughGold");
                eventValues.Add("LevelID", User.LastSelectedLevelId);
                eventValues.Add("Tier", (int)User.LastSelectedTier);
                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, eventValues);
            }
            else
            {
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());
            }
        }
    }

    IEnumerator OnVideoEnded()
    {
        var reward = GameDatas.GetIAPData(eIAP.watch_video_gold).Convert();

        User.AddReward(reward);

        // Throws KeyNotFoundException if the converted reward has no gold entry.
        _needGolds -= reward[RewardType.gold];

        Refresh(_needGolds);

        yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward2D(reward, false));

        // Closes automatically once the shortfall is covered; otherwise the reduced amount stays
        // on screen.
        if (_needGolds <= 0)
        {
            yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());
        }
    }

    IEnumerator OnStore()
    {
        // Clearing inputEnabled first turns repeated store taps into no-ops and stops Update from
        // sending further taps.
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_NotEnoughGoldPopup>());
            // The cash popup and the early-unlock screen are closed as well, so neither stays
            // stacked under the store.
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_NotEnoughCashPopup>());
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_EarlyUnlock>());
            // When the popup came from a revive, CloseAllPopup is skipped and the remaining popups
            // stay open under the store.
            if (!fromRevive)
            {
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseAllPopup());
            }

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowStore(3, RewardType.none));

            // Both null checks are needed because the store can open where GameLogic or its hud
            // does not exist.
            if(GameLogic.Instance != null && GameLogic.Instance.hud != null) {
				GameLogic.Instance.hud.gameObject.SetActive(false);
            }
		
            // The back button is shown everywhere except the garage level.
            GUI_2D.Instance.Get<GUI_Store>().SetBackButtonVisible(CGame.Level != eLevel.Garage);
        }
    }
}
