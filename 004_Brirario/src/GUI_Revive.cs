/*
 * Runs the revive offer shown when a run ends: a MAX_TIME countdown during which the player can
 * watch a rewarded video or pay gold to continue, or take a free tutorial revive. Update handles
 * both button taps and the countdown; when the time reaches zero, CheckAndClose closes the popup
 * and ends the game. isVideoPlaying works as a busy flag for the video and the gold purchase
 * alike, pausing both taps and the countdown. needToRestartTimer decides whether OnReactivate
 * gives back the full time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUI_Revive : GUI_Base
{
    #region TYPES
    /// <summary>
    /// Holds the objects of one offer panel (video, gold or tutorial): its root, button, labels and
    /// the overlay shown when it cannot be afforded.
    /// </summary>
    [Serializable]
    public class ReviveComp
    {        
        public GameObject go;
        public Transform btn;
        public TextMesh lbl_price;
        public TextMesh lbl_add_fuel;
        public TextMesh lbl_add_armor;
        public GameObject goDisabled;
    }
    #endregion

    #region PUBLIC_VARS
    public Transform btn_bgr;

    public ReviveComp compVideo;
    public ReviveComp compGold;
    public ReviveComp compTut;

    public TextMesh lbl_time;

    public GameObject go_pbHolder;
    public MeshRenderer pb_revive;
    #endregion

    #region PRIVATE_VARS
    /// <summary>
    /// Revive price taken from values[1]; 0 selects the free tutorial panel.
    /// </summary>
    int _gold;
    /// <summary>
    /// Run state taken from values[2] and handed back to GameLogic.Revive.
    /// </summary>
    GameLogic.eState _state;
    #endregion

    #region ANIM_VARS
    public Animation anim;
    public ParticleSystem psHighlight;
    #endregion

    /// <summary>
    /// Also set during a gold purchase, so it pauses taps and the countdown until the success or
    /// failure callback clears it.
    /// </summary>
    bool isVideoPlaying = false;
    const float MAX_TIME = 6f; //secs

    /// <summary>
    /// Seconds remaining; it decreases in Update and closes the popup once it is at or below zero.
    /// </summary>
    float _actualTime = MAX_TIME;
    /// <summary>
    /// Last whole second shown, so the label and the particle burst update only when the rounded
    /// value changes.
    /// </summary>
    int lastTime = -1;

    /// <summary>
    /// Cleared when no video is cached, so the next OnReactivate keeps the remaining time instead
    /// of resetting it.
    /// </summary>
    bool needToRestartTimer = true;

    #region PUBLIC_METHODS

    public override IEnumerator Show(params object[] values)
    {
        // mute music
        GameLogic.Instance.vehicle.vehicleSound.MuteMusic();

        this.gameObject.SetActive(true);
        OnCloseAction = OnClose;

        if (GameLogic.Instance.hud != null) GameLogic.Instance.hud.HideEndOfGameComponents(true);

        _gold = (int)values[1];
        _state = (GameLogic.eState)values[2];

        // A player who has not finished the revive tutorial gets a price of 0, which selects the
        // tutorial panel below.
        if (!User.Me.IsCompletedTutorial(MenuTutorial.eID.revive))
        {
            _gold = 0;
        }

        lbl_time.SetText(string.Empty + MAX_TIME);

        bool isTutorial = _gold == 0 ? true : false;

        // Video and gold panels appear only outside the tutorial; the tutorial panel uses the same
        // tier-2 fuel and armor as gold.
        compVideo.go.SetActive(!isTutorial);
        compVideo.lbl_add_fuel.SetText("+" + GameDatas.REVIVE_FUEL_1);
        compVideo.lbl_add_armor.SetText("+" + GameDatas.REVIVE_ARMOR_1);

        compGold.go.SetActive(!isTutorial);
        compGold.lbl_add_fuel.SetText("+" + GameDatas.REVIVE_FUEL_2);
        compGold.lbl_add_armor.SetText("+" + GameDatas.REVIVE_ARMOR_2);
        compGold.lbl_price.SetText(_gold.ToString());
        // The overlay shows when the balance is below the price; for example, price 50 with 30
        // gold shows it.
        compGold.goDisabled.SetActive(User.Me.Inventory.Get(eItemID.gold) < _gold);

        compTut.go.SetActive(isTutorial);
        compTut.lbl_add_fuel.SetText("+" + GameDatas.REVIVE_FUEL_2);
        compTut.lbl_add_armor.SetText("+" + GameDatas.REVIVE_ARMOR_2);
        compTut.lbl_price.SetText(_gold.ToString());

        inputEnabled = false;

        yield return base.Show();

        inputEnabled = true;

        // The tutorial is reset and started only after input is enabled, so its first step can be
        // tapped.
        if (isTutorial)
        {
            User.Me.RemoveTutorial(MenuTutorial.eID.revive);
            User.Me.ActualTutorialId = MenuTutorial.eID.revive;
            MenuTutorial.ActualTutorialIdx = 0;
            MenuTutorial.Show(MenuTutorial.eID.revive);
        }
    }


    /// <summary>
    /// Plays the clip and waits its length; a missing clip skips the wait. PlayHideAnim works the
    /// same way.
    /// </summary>
    public override IEnumerator PlayShowAnim()
    {
        AnimationClip ac = anim.GetClip("Revive_Show");
        if (ac != null)
        {
            anim.Play(ac.name);
            yield return new WaitForSeconds(ac.length);
        }
    }

    public override IEnumerator PlayHideAnim()
    {
        AnimationClip ac = anim.GetClip("Revive_Hide");
        if (ac != null)
        {
            anim.Play(ac.name);
            yield return new WaitForSeconds(ac.length);
        }
    }
    #endregion

    #region MONOBEHAVIOUR_METHODS

    protected override void Update()
    {
        base.Update();

        // The tutorial and gold buttons both go through OnContinueGold; a price of 0 gives the
        // free path.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled && !isVideoPlaying)
        {
            if (GUI_2D.Instance.tappedObject == btn_bgr)
            {
                GUI_2D.Instance.StartCoroutine(OnBgr());
            }

            else if (GUI_2D.Instance.tappedObject == compTut.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnContinueGold());
            }

            else if (GUI_2D.Instance.tappedObject == compGold.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnContinueGold());
            }

            else if (GUI_2D.Instance.tappedObject == compVideo.btn)
            {
                OnContinueVideo();
            }

        }

        // Counts down only while input is enabled, nothing is in progress, time remains and no
        // GUI_MenuHighlight is open, so an open highlight pauses the timer.
        if (inputEnabled && !isVideoPlaying && _actualTime > 0 && GUI_2D.Instance.Get<GUI_MenuHighlight>() == null)
        {                        
            // Progress bar alpha goes from 0 to 1 as time runs out; with 4.5 s left it is 1 -
            // 4.5/6 = 0.25.
            pb_revive.material.SetFloat(ShProperties._Alpha, 1f - _actualTime / MAX_TIME);

            // Rounds to the nearest whole second, so 5.4 shows "5" and 5.6 shows "6".
            int actualTime = Mathf.RoundToInt(_actualTime);

            if (lastTime != actualTime)
            {
                lbl_time.SetText(actualTime.ToString());
                lastTime = actualTime;
                psHighlight.Play();
            }

            _actualTime -= Time.deltaTime;

            // Started on every counting frame, but it only acts once the time is at or below zero,
            // and then this block stops running.
            GUI_2D.Instance.StartCoroutine(CheckAndClose());
        }
    }

    /// <summary>
    /// Stops the music, fills the bar, closes the popup and then ends the game.
    /// </summary>
    IEnumerator CheckAndClose()
    {
        if (_actualTime <= 0)
        {
            GameLogic.Instance.vehicle.vehicleSound.StopMusic();
            pb_revive.material.SetFloat(ShProperties._Alpha, 1);
            yield return GUI_2D.Instance.CloseIE<GUI_Revive>();
            GameLogic.Instance.OnEndGame();
        }
    }

    /// <summary>
    /// Gives back the full time unless a missing video cleared the flag, then re-arms the flag for
    /// the next reactivation.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();
        if (needToRestartTimer) 
        {
            _actualTime = MAX_TIME;
        }

        needToRestartTimer = true;

        if(GameLogic.Instance.hud)
            GameLogic.Instance.hud.gameObject.SetActive(true);
    }

    /// <summary>
    /// A price of 0 revives at once. Otherwise, with enough gold, it shows the validating screen
    /// and consumes the gold; with too little gold it does nothing. Both paths set the busy flag
    /// first.
    /// </summary>
    public IEnumerator OnContinueGold()
    {
        if (_actualTime > 0)
        {
            if (_gold == 0)
            {
                isVideoPlaying = true;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return OnContinueGoldSuccess(_gold);
            }

            // consume gold
            else if (User.Me.Inventory.Get(eItemID.gold) >= _gold)
            {
                isVideoPlaying = true;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

                User.Me.Inventory.ConsumeItem(
                           new DReward(new Dictionary<DItem, int>()
                           {
                            { new DItem(eItemID.gold), _gold },
                           }),
                           new ResponseMsg.dOnSuccess(OnContinueGoldSuccess),
                           new Action<string>(OnContinueGoldFailed), "Revive", _gold);
            }
        }
    }

    /// <summary>
    /// Closes the validating screen, which the free path never opened, completes the revive
    /// tutorial and revives with tier-2 fuel and armor.
    /// </summary>
    IEnumerator OnContinueGoldSuccess(params object[] p)
    {
        // close valiadtion
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        isVideoPlaying = false;

        // update params on gui
        User.Me.Inventory.OnParamChanged();

        MenuTutorial.Complete(MenuTutorial.eID.revive);

        GUI_2D.Instance.StartCoroutine(GameLogic.Instance.Revive(_state, GameDatas.REVIVE_FUEL_2, GameDatas.REVIVE_ARMOR_2));
    }

    /// <summary>
    /// Clearing the busy flag lets the countdown and taps resume with the remaining time.
    /// </summary>
    void OnContinueGoldFailed(string message)
    {
        isVideoPlaying = false;

        // close valiadtion
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    /// <summary>
    /// Requires time left and an internet connection. With a cached video it registers the end and
    /// failure callbacks on CGame before showing the video and logs the placement; without one it
    /// shows a warning and keeps the remaining time.
    /// </summary>
    public void OnContinueVideo()
    {
        if (_actualTime > 0)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            if (GUI_2D.Instance.CheckInternet())
            {
                if (PluginManager.ads.HasCachedRewardedVideo())
                {
                    isVideoPlaying = true;
                    CGame.LastVideoAction = OnVideoEnded;
                    CGame.LastVideoFailedAction = OnVideoFailed;

                    PluginManager.ads.ShowRewardedVideo();

                    Dictionary<string, object> ev = new Dictionary<string, object>()
                        {
                            { "Placement", "Revive" },
                            { "LevelID", User.LastSelectedLevelId },
                            { "Tier", (int)User.LastSelectedTier },
                        };

                    PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, ev);
                }

                else
                {
                    needToRestartTimer = false;

                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());
                }
            }
        }
    }

    /// <summary>
    /// Grants VIP points for the video, then revives with tier-1 fuel and armor.
    /// </summary>
    IEnumerator OnVideoEnded()
    {
        isVideoPlaying = false;

        // add vip points
        User.AddVipPoint(VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);

        yield return GameLogic.Instance.Revive(_state, GameDatas.REVIVE_FUEL_1, GameDatas.REVIVE_ARMOR_1);
    }

    /// <summary>
    /// Clears the busy flag, so the countdown resumes from where it paused.
    /// </summary>
    IEnumerator OnVideoFailed()
    {
        isVideoPlaying = false;

        yield return 0;
    }

    /// <summary>
    /// Leaves 0.05 s, so the countdown reaches zero within a few counting frames and the normal
    /// close path ends the game.
    /// </summary>
    public IEnumerator OnClose()
    {
        _actualTime = 0.05f;
        yield return 0;
    }

    /// <summary>
    /// Each tap removes one second and closes only if that reaches zero; for example, 0.8 s left
    /// gives -0.2 and closes.
    /// </summary>
    public IEnumerator OnBgr()
    {
        _actualTime -= 1f;
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        yield return CheckAndClose();
    }
    #endregion
}
