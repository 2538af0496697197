/*
 * Shows how many coins the player is short and offers two ways out: watch a rewarded video or open
 * the store. Show reads the shortfall from its first argument into _needCoins, which Refresh
 * writes into the title. Update sends taps to coroutine handlers only while inputEnabled is set. A
 * finished video credits the reward, subtracts its coin amount and closes the popup once the
 * shortfall is zero or below, so OnClose can then run OnCustomAction. The store path closes the
 * popup through OnCloseAction before opening the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_NotEnoughCashPopup : GUI_Base {

	public GameObject go_anim;

	public TextMesh lbl_title;

	public Transform btn_close;
    [Header("Video")]
    public Transform btn_video;
    public TextMesh lbl_video_reward_coin;
    [Header("Store")]
	public Transform btn_store;

	/// <summary>
	/// Coins still missing; drops to zero or below once video rewards cover it, and only then does
	/// OnClose run OnCustomAction.
	/// </summary>
	int _needCoins;
	
	public override IEnumerator Show(params object[] values) {
		gameObject.SetActive(true);
		OnCloseAction = OnClose;
		inputEnabled = false;
		
		// values[0] must be a boxed int: another type throws InvalidCastException on the unboxing
		// cast, and an empty array throws IndexOutOfRangeException.
		_needCoins = (int)values[0];
		
		Refresh(_needCoins);
		
		yield return GUI_2D.Instance.StartCoroutine(base.Show());
	}

	protected override void Update() {
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled) {
			if (GUI_2D.Instance.tappedObject == btn_close) {
				// Goes through OnCloseAction rather than OnClose directly, so OnVideoEnded and
				// OnStore share the same close path.
				GUI_2D.Instance.StartCoroutine(OnCloseAction());
			} else if (GUI_2D.Instance.tappedObject == btn_video) {
				GUI_2D.Instance.StartCoroutine(OnVideo());
            } else if (GUI_2D.Instance.tappedObject == btn_store) {
				GUI_2D.Instance.StartCoroutine(OnStore());
            }
		}
	}

	public override void PrepareShowAnim() {
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim() {
		yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(go_anim));
	}

	public override IEnumerator PlayHideAnim() {
		yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_TOP(go_anim));
	}
	
	void Refresh(int newNeededCoins) {
		_needCoins = newNeededCoins;
		// Mathf.Max keeps the title from going negative after an overshoot: needing 50 and earning
		// 80 leaves _needCoins at -30, but the title shows 0.
		lbl_title.SetText(string.Format(Localization.Localize("NEEDCASH_title").ToUpper(), Util.Colorize(Util.FormatCash(Mathf.Max(0, _needCoins)), 4)));
		lbl_video_reward_coin.SetText(string.Empty + Util.FormatCash(GameDatas.GetIAPData(eIAP.watch_video_coin).GetCash()));
	}

	IEnumerator OnClose() {
		if (inputEnabled) {
			inputEnabled = false;
			yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_NotEnoughCashPopup>());
			
			// The follow-up runs only when the shortfall was covered; closing while coins are
			// still missing skips it.
			if (_needCoins <= 0 && OnCustomAction != null) {
				GUI_2D.Instance.StartCoroutine(OnCustomAction());
			}
		}
	}


	IEnumerator OnVideo() {
			if(GUI_2D.Instance.CheckInternet(true)) {
				if(PluginManager.ads.HasCachedRewardedVideo()) {
					// OnVideoEnded is stored in CGame.LastVideoAction before the ad starts, so
					// whatever handles the finished video can credit the reward back to this
					// popup.
					CGame.LastVideoAction = OnVideoEnded;
					
					PluginManager.ads.ShowRewardedVideo();
					
					Dictionary<string, object> eventValues = new Dictionary<string, object>();
					eventValues.Add("Placement", "NotEnoughCash");
					eventValues.Add("LevelID", User.LastSelectedLevelId);
					eventValues.Add("Tier", (int)User.LastSelectedTier);
					PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, eventValues);
				} else {
					yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());	
				}				
			}
	}

	IEnumerator OnVideoEnded() {
		var reward = GameDatas.GetIAPData(eIAP.watch_video_coin).Convert();
		
		User.AddReward(reward);
		
		// The dictionary indexer throws KeyNotFoundException if the converted reward has no coin
		// entry.
		_needCoins -= reward[RewardType.coin];
		
		Refresh(_needCoins);
		
		yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward2D(reward, false));
		
		// Closes automatically once rewards cover the shortfall; otherwise the popup stays open
		// and shows the reduced amount.
		if (_needCoins <= 0) {
			yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());
		}
	}

	IEnumerator OnStore() {
		if (GarageSounds.instance != null) {
			GarageSounds.instance.Mute_Sounds(true);
		}
		
		// Closing goes through OnClose, whose inputEnabled check decides whether the popup
		// actually closes; with the shortfall covered it also starts OnCustomAction.
		yield return GUI_2D.Instance.StartCoroutine(OnCloseAction());

		yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowStore(2, RewardType.none));
		
		// The store's back button is hidden only in the garage level.
		GUI_2D.Instance.Get<GUI_Store>().SetBackButtonVisible(CGame.Level != eLevel.Garage);
	}
}
