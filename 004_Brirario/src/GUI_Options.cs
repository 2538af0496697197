/*
 * Drives an options panel with four tabbed pages (general toggles, control scheme, graphics
 * quality, language) and a separate credits page. Each frame, Update matches the tapped transform
 * against the panel's buttons and routes it to a handler. Handlers change User or Localization
 * state and then call Refresh, which redraws every on/off icon and moves each selection marker
 * from that state. The graphics quality choice is only staged in _openQuality while the panel is
 * open. OnDestroy applies it if it differs from User.Quality, reloads LUTs when a GameLogic
 * instance exists, and saves user data.
 */
using System.Collections;
using System.Collections.Generic;
using Stores;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GUI_Options : GUI_Base
{
    /// <summary>
    /// Page identifiers for SetMenu, numbered from 0 in declaration order; credits replaces the
    /// whole main panel rather than being one of the tabs.
    /// </summary>
    private enum eMenu
    {
        general = 0,
        controls,
        quality,
        languages,
        credits
    };

    /// <summary>
    /// Tab buttons across the top; btn_menu_selected is the highlight bar moved under the active
    /// tab, and btn_menu_language_lock is resized to the same tab width in Show.
    /// </summary>
    [Header("Menu")]
    public GameObject go_main;
    public Transform btn_close;
    public Transform btn_menu_general;
    public Transform btn_menu_controls;
    public Transform btn_menu_quality;
    public Transform btn_menu_language;
    public Transform btn_menu_language_lock;
    public Transform btn_menu_selected;
    public Transform btn_back;

    [Header("General")]
    public GameObject go_general;
    public Transform btn_music;
    public Transform btn_sound;
    public Transform btn_noti;
    public Transform btn_goremode;
    public Transform btn_facebook;
    public GameObject music_off;
    public GameObject music_on;
    public GameObject sound_off;
    public GameObject sound_on;
    public GameObject noti_off;
    public GameObject noti_on;
    public GameObject gore_off;
    public GameObject gore_on;

    [Header("Control settings")]
    public GameObject go_controls;
    public Transform btn_control_touch_1;
    public Transform btn_control_touch_2;
    public Transform btn_control_tilt;
    public Transform btn_tilt_sensitivity_plus;
    public Transform btn_tilt_sensitivity_minus;
    public TextMesh lbl_tilt_sensitivity;
    public Progressbar pb_tilt_sensitivity;
    public Transform control_selection;

    [Header("Quality settings")]
    public GameObject go_quality;
    public Transform btn_quality_low;
    public Transform btn_quality_med;
    public Transform btn_quality_high;
    public Transform btn_quality_ultra;
    public Transform quality_selection;

    [Header("Language settings")]
    public GameObject go_languages;
    public Transform btn_lang_en;
    public Transform btn_lang_ge;
    public Transform btn_lang_sp;
    public Transform btn_lang_po;
    public Transform btn_lang_ru;
    public Transform btn_lang_cn;
    public Transform btn_lang_jp;
    public Transform btn_lang_ko;
    public Transform btn_lang_th;
    public Transform btn_lang_hu;
    public Transform lang_selection;

    [Header("Credits")]
    public GameObject go_credits;
    public Transform btn_credits_close;
    public Transform btn_credits;

    [Header("Others")]
    public Transform btn_intro;
    public Transform btn_tos;
    public Transform btn_privacy;
    public Transform btn_support;
    public Transform btn_restore;

    /// <summary>
    /// Quality picked in this panel but not yet applied; it starts as User.Quality in Show and is
    /// written back only in OnDestroy.
    /// </summary>
    private eQuality _openQuality;

    /// <summary>
    /// Exactly one page object is active after this call. Credits also hides go_main, so the
    /// credits page stands alone until btn_credits_close calls this again with general.
    /// </summary>
    private void SetMenu(eMenu m)
    {
        go_general.SetActive(m == eMenu.general);
        go_controls.SetActive(m == eMenu.controls);
        go_quality.SetActive(m == eMenu.quality);
        go_languages.SetActive(m == eMenu.languages);

        go_credits.SetActive(m == eMenu.credits);
        go_main.SetActive(m != eMenu.credits);

        // Only the four tab pages have a highlight position; for credits the bar is left where it
        // was, hidden along with go_main.
        switch (m)
        {
            // The 0.05 shift along negative z keeps the highlight off the button's own depth; x
            // and y match the tab exactly.
            case eMenu.general: btn_menu_selected.transform.position = btn_menu_general.transform.position + Vector3.back * 0.05f; break;
            case eMenu.controls: btn_menu_selected.transform.position = btn_menu_controls.transform.position + Vector3.back * 0.05f; break;
            case eMenu.quality: btn_menu_selected.transform.position = btn_menu_quality.transform.position + Vector3.back * 0.05f; break;
            case eMenu.languages: btn_menu_selected.transform.position = btn_menu_language.transform.position + Vector3.back * 0.05f; break;
        }
    }

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        // Taps are ignored by Update and OnClose while inputEnabled is false, so nothing can be
        // pressed during setup and the base show.
        inputEnabled = false;
        // Registers OnClose, the cross-faded close, as the panel's close action.
        OnCloseAction = OnClose;

        // Copies the live quality so Refresh can place the quality marker and OnDestroy can tell
        // whether it changed.
        _openQuality = User.Quality;

        SetMenu(eMenu.general);
        // Refresh comes after SetMenu so the markers are placed from current state before the
        // panel is shown.
        Refresh();

        var btnSubMenus = new List<Transform>
        {
            btn_menu_general,
            btn_menu_controls,
            btn_menu_quality,
            btn_menu_language
        };
        // Splits the screen width evenly across the four tabs; for example a width of 20 gives
        // each tab 5 units, and that 5 becomes the x scale of the highlight and lock overlay and
        // the x size of every tab collider.
        float menuBtnWidth = CGame.GetScreenWidth(true) / btnSubMenus.Count;
        var scale = btn_menu_selected.transform.localScale;
        scale.x = menuBtnWidth;
        btn_menu_selected.transform.localScale = scale;

        var scaleLock = btn_menu_language_lock.transform.localScale;
        scaleLock.x = menuBtnWidth;
        btn_menu_language_lock.transform.localScale = scaleLock;

        // Collider widths are set to the same width so each tab's tap area matches its visible
        // share of the bar.
        for (int i = 0; i < btnSubMenus.Count; i++)
        {
            var colliderSize = btnSubMenus[i].GetComponent<BoxCollider2D>().size;
            colliderSize.x = menuBtnWidth;
            btnSubMenus[i].GetComponent<BoxCollider2D>().size = colliderSize;
        }

        // The top bar selection is updated only after the base show has finished.
        yield return base.Show(values);

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.more);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Handlers run only when something was tapped this frame and input is enabled.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_back)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Close and page-switch coroutines run on GUI_2D rather than this panel, so they
                // keep running when this panel is disabled or destroyed partway through.
                GUI_2D.Instance.StartCoroutine(OnClose());
            }

            // These first checks are separate ifs, not part of the else-if chain below, but a
            // single tapped object can match only one button.
            if (GUI_2D.Instance.tappedObject == btn_menu_general)
            {
                GUI_2D.Instance.StartCoroutine(OnSubMenu(eMenu.general));
            }
            if (GUI_2D.Instance.tappedObject == btn_menu_controls)
            {
                GUI_2D.Instance.StartCoroutine(OnSubMenu(eMenu.controls));
            }
            if (GUI_2D.Instance.tappedObject == btn_menu_language) {}
            if (GUI_2D.Instance.tappedObject == btn_menu_quality)
            {
                GUI_2D.Instance.StartCoroutine(OnSubMenu(eMenu.quality));
            }

            if (GUI_2D.Instance.tappedObject == btn_credits)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Credits opens without a cross-fade, unlike the tabs, which go through OnSubMenu.
                SetMenu(eMenu.credits);
            }
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // btn_close closes through GUI_2D directly, skipping the inputEnabled guard and
                // cross-fade that OnClose uses for btn_back.
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Options>());
            }
            if (GUI_2D.Instance.tappedObject == btn_credits_close)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SetMenu(eMenu.general);
            }

            // From here a single else-if chain covers every setting button, and each one plays the
            // same click sound before calling its handler.
            if (GUI_2D.Instance.tappedObject == btn_music)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnMusic();
            }
            else if (GUI_2D.Instance.tappedObject == btn_sound)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSounds();
            }
            else if (GUI_2D.Instance.tappedObject == btn_noti)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnNotifications();
            }
            else if (GUI_2D.Instance.tappedObject == btn_goremode)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnGoremode();
            }
            else if (GUI_2D.Instance.tappedObject == btn_quality_low)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnQuality(eQuality.low);
            }
            else if (GUI_2D.Instance.tappedObject == btn_quality_med)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnQuality(eQuality.medium);
            }
            else if (GUI_2D.Instance.tappedObject == btn_quality_high)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnQuality(eQuality.high);
            }
            else if (GUI_2D.Instance.tappedObject == btn_quality_ultra)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnQuality(eQuality.ultra);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_en)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.USA);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_ge)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.German);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_po)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Portugal);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_sp)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Spanish);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_ru)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Russian);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_cn)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Chinese);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_jp)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Japanese);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_ko)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Korean);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_th)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Thai);
            }
            else if (GUI_2D.Instance.tappedObject == btn_lang_hu)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLanguage(Language.eLanguage.Hungarian);
            }
            else if (GUI_2D.Instance.tappedObject == btn_control_touch_1)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnControl_Touch_1();
            }
            else if (GUI_2D.Instance.tappedObject == btn_control_touch_2)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnControl_Touch_2();
            }
            else if (GUI_2D.Instance.tappedObject == btn_control_tilt)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnControl_Tilt();
            }
            else if (GUI_2D.Instance.tappedObject == btn_tilt_sensitivity_plus)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // The sign is scaled to a 0.1 step inside OnControl_TiltSensitivity.
                OnControl_TiltSensitivity(1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tilt_sensitivity_minus)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnControl_TiltSensitivity(-1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_intro)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnIntro();
            }
            else if (GUI_2D.Instance.tappedObject == btn_facebook)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnFacebook();
            }
            else if (GUI_2D.Instance.tappedObject == btn_restore)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnRestorePurchase();
            }
            else if (GUI_2D.Instance.tappedObject == btn_privacy)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnPrivacy();
            }
            else if (GUI_2D.Instance.tappedObject == btn_support)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSupport();
            }
            else if (GUI_2D.Instance.tappedObject == btn_tos)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnTOS();
            }
        }

        // Checked on every frame regardless of taps or inputEnabled. Pressing J rebuilds a
        // UserInfo for User.ID from the "PlayerData" string in PlayerPrefs (empty if missing) and
        // shows GUI_FBLoggedIn with it.
        if (Input.GetKeyDown(KeyCode.J)) {
            var buf = PlayerPrefs.GetString("PlayerData", string.Empty);
            var me = new UserInfo(User.ID);
            me.LoadFromString(buf);
            GUI_2D.Instance.Show<GUI_FBLoggedIn>(me);
        }
    }

    /// <summary>
    /// Rebuilds the whole visible state from User, Localization and the social plugin, so it is
    /// safe to call after any single change. Each on/off pair is set from the same flag, so exactly
    /// one icon of each pair is active.
    /// </summary>
    public void Refresh()
    {
        music_off.SetActive(!User.IsMusicEnabled);
        sound_off.SetActive(!User.IsSoundEnabled);
        noti_off.SetActive(!User.IsNotificationEnabled);
        gore_off.SetActive(!User.IsGoreModeEnabled);

        music_on.SetActive(User.IsMusicEnabled);
        sound_on.SetActive(User.IsSoundEnabled);
        noti_on.SetActive(User.IsNotificationEnabled);
        gore_on.SetActive(User.IsGoreModeEnabled);

        // Start value if _openQuality matches none of the cases: the marker is parked 10000 units
        // below.
        var positionTarget = Vector3.down * 10000;
        // Reads the staged _openQuality, not User.Quality, so the marker follows taps before the
        // quality is applied.
        switch (_openQuality)
        {
            case eQuality.low: positionTarget = btn_quality_low.position; break;
            case eQuality.medium: positionTarget = btn_quality_med.position; break;
            case eQuality.high: positionTarget = btn_quality_high.position; break;
            case eQuality.ultra: positionTarget = btn_quality_ultra.position; break;
        }

        // The marker sits 0.1 along negative z, 2 units left and 4 units up from the chosen
        // button; the control marker below uses 5 units up instead of 4.
        quality_selection.position = positionTarget + Vector3.back * 0.1f + new Vector3(-2, 4, 0);

        positionTarget = Vector3.down * 10000;
        switch (User.Me.Control)
        {
            case eControl.touch: positionTarget = btn_control_touch_1.position; break;
            case eControl.touch2: positionTarget = btn_control_touch_2.position; break;
            case eControl.tilt: positionTarget = btn_control_tilt.position; break;
        }
        control_selection.position = positionTarget + Vector3.back * 0.1f + new Vector3(-2, 5, 0);

        // Sensitivity is shown with one decimal, so a value of 0.30000001 after repeated 0.1 steps
        // displays as "0.3".
        lbl_tilt_sensitivity.SetText(User.Me.TiltSensitivity.ToString("0.0"));
        // The raw sensitivity, kept between 0.1 and 1.0 by OnControl_TiltSensitivity, is passed
        // straight to the progress bar.
        pb_tilt_sensitivity.SetProgress(User.Me.TiltSensitivity);

        positionTarget = Vector3.down * 10000;
        // A language with no case here leaves the marker parked 10000 units below.
        switch (Localization.Instance.CurrentLanguageId)
        {
            case Language.eLanguage.USA: positionTarget = btn_lang_en.position; break;
            case Language.eLanguage.German: positionTarget = btn_lang_ge.position; break;
            case Language.eLanguage.Portugal: positionTarget = btn_lang_po.position; break;
            case Language.eLanguage.Spanish: positionTarget = btn_lang_sp.position; break;
            case Language.eLanguage.Russian: positionTarget = btn_lang_ru.position; break;
            case Language.eLanguage.Chinese: positionTarget = btn_lang_cn.position; break;
            case Language.eLanguage.Japanese: positionTarget = btn_lang_jp.position; break;
            case Language.eLanguage.Korean: positionTarget = btn_lang_ko.position; break;
            case Language.eLanguage.Hungarian: positionTarget = btn_lang_hu.position; break;
            case Language.eLanguage.Thai: positionTarget = btn_lang_th.position; break;
        }
        lang_selection.position = positionTarget + Vector3.back * 0.1f + new Vector3(-2, 4, 0);

        // The Facebook button shows only while not logged in to Facebook, matching the check in
        // OnFacebook.
        btn_facebook.gameObject.SetActive(!PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook));
    }

    /// <summary>
    /// Staged changes take effect here, when the panel is destroyed, not when they are tapped.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The quality is written, added to the options bulk and applied through QualitySetting
        // only if it changed, so reopening and closing without a pick does no quality work.
        if (_openQuality != User.Quality)
        {
            User.Quality = _openQuality;

            User.Me.AddOptionsToBulk();
            QualitySetting.Set(_openQuality);
        }

        // GameLogic may not exist, for example when the options are opened outside gameplay, hence
        // the null check before reloading LUTs.
        if (GameLogic.Instance != null)
            GameLogic.Instance.LoadLUTs();

        // Saved on every close, so toggles set directly on User by the handlers are persisted here
        // even when the quality is unchanged.
        User.SaveData();
    }

    /// <summary>
    /// Restores the top bar's selection when this panel becomes active again.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.more);
        }
    }



    /// <summary>
    /// The page swap happens after the cross-fade is fully shown, so the change is hidden; Hide is
    /// started without waiting for it.
    /// </summary>
    IEnumerator OnSubMenu(eMenu idx)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_CrossFader.Show();

        SetMenu(idx);
        GUI_CrossFader.Hide();
    }

    public void OnSounds()
    {
        User.IsSoundEnabled = !User.IsSoundEnabled;
        Refresh();
    }

    /// <summary>
    /// Music playback is switched to the new setting right away; the other toggles only flip their
    /// flag and redraw.
    /// </summary>
    public void OnMusic()
    {
        User.IsMusicEnabled = !User.IsMusicEnabled;
        Refresh();
        SoundManager.Instance.PlayMenuMusic(User.IsMusicEnabled);
    }

    public void OnNotifications()
    {
        User.IsNotificationEnabled = !User.IsNotificationEnabled;
        Refresh();
    }

    public void OnGoremode()
    {
        User.IsGoreModeEnabled = !User.IsGoreModeEnabled;
        Refresh();
    }

    /// <summary>
    /// The font is reset before the language is set. The panel is then closed at once and a new one
    /// shown with eMenu.languages as its show value, and the top bar, if present, re-reads its
    /// localized texts.
    /// </summary>
    public void OnLanguage(Language.eLanguage lang)
    {
        Localization.ResetFont();
        Localization.Instance.SetLanguage(lang);
        Refresh();

        GUI_2D.Instance.CloseImmediate<GUI_Options>();
        GUI_2D.Instance.Show<GUI_Options>(eMenu.languages);

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshLocalizations();
        }
    }

    public void OnControl_Touch_1()
    {
        // The analytics event records where and which scheme was picked plus the last selected
        // level and tier before the control is changed; the two methods below follow the same
        // order.
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new Dictionary<string, object>
        {
            {"Placement", "Options"},
            {"Type", "Touch1"},
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier},
        });

        User.Me.Control = eControl.touch;
        // Each control choice is added to the options bulk right away, unlike quality, which waits
        // for OnDestroy.
        User.Me.AddOptionsToBulk();
        Refresh();
    }
    public void OnControl_Touch_2()
    {
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new Dictionary<string, object>
        {
            {"Placement", "Options"},
            {"Type", "Touch2"},
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier},
        });

        User.Me.Control = eControl.touch2;
        User.Me.AddOptionsToBulk();
        Refresh();
    }
    public void OnControl_Tilt()
    {
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new Dictionary<string, object>
        {
            {"Placement", "Options"},
            {"Type", "Tilt"},
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier},
        });

        User.Me.Control = eControl.tilt;
        User.Me.AddOptionsToBulk();
        Refresh();
    }
    /// <summary>
    /// Steps by 0.1 and clamps to [0.1, 1.0]: at 1.0, +1 gives 1.1, clamped back to 1.0; at 0.1, −1
    /// gives 0.0, clamped up to 0.1.
    /// </summary>
    public void OnControl_TiltSensitivity(int sign)
    {
        User.Me.TiltSensitivity += 0.1f * sign;
        User.Me.TiltSensitivity = Mathf.Clamp(User.Me.TiltSensitivity, 0.1f, 1.0f);
        Refresh();
    }

    /// <summary>
    /// Only records analytics and stages the choice; User.Quality and QualitySetting are left alone
    /// until OnDestroy.
    /// </summary>
    public void OnQuality(eQuality q)
    {
        PluginManager.analytics.TrackEvent(eEvent.SetQuality, new Dictionary<string, object>
        {
            {"Placement", "Options"},
            {"Quality", q.ToString()},
        });

        _openQuality = q;
        Refresh();
    }

    public void OnIntro()
    {
        // Runs on CGame's instance so the coroutine keeps going after this panel is torn down by
        // the scene load.
        CGame.Instance.StartCoroutine(IE_OnIntro());
    }

    /// <summary>
    /// Shows the loading screen and waits for the garage music to mute before loading the scene at
    /// build index 3; LoadScene is not additive, so the current scene is replaced.
    /// </summary>
    IEnumerator IE_OnIntro()
    {
        yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
        Debug.Log("mutemusic");
        yield return Garage3D.instance.MuteMusic();
            
        SceneManager.LoadScene(3);
    }

    void OnFacebook()
    {
        // Login is attempted only when GUI_2D reports an internet connection and Facebook is not
        // already logged in; otherwise the tap does nothing.
        if (GUI_2D.Instance.CheckInternet() && !PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook))
        {
            PluginManager.social.Login(eSocialAdapter.Facebook);
        }
    }

    void OnPrivacy()
    {
        CGame.OpenPrivacy();
    }

    void OnTOS()
    {
        CGame.OpenTOS();
    }

    void OnSupport()
    {
        // Metadata is pushed to the support plugin before the FAQ view opens, so it carries the
        // user ID, version identifiers, platform and the stored "LastAdProvider" value, or "None"
        // when that key is missing.
        var meta = new Dictionary<string, object>
        {
            { "UserID", User.ID },
            { "App Version", Application.version },
            { "Client Version", ServerCommunication.CLIENT_VERSION },
            { "Platform ID", ServerCommunication.PLATFORM_ID },
            { "Balance Version", ServerCommunication.BALANCE_VERSION_ID },
            { "Last Ad Provider", PlayerPrefs.GetString("LastAdProvider", "None") },
        };
        PluginManager.Support.updateMetaData(meta);

        // The contact option is configured to appear only after the user has viewed the FAQs.
        var config = new Dictionary<string, object>()
        {
            { "enableContactUs", "after_viewing_faqs" }
        };
        PluginManager.Support.showFAQs(config);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    void OnRestorePurchase() 
    {
        PluginManager.iap.RestorePurchase();
    }

    /// <summary>
    /// The inputEnabled check makes repeated taps or close requests run the close only once: the
    /// first call clears the flag, fades out and closes; later calls find it false and do nothing.
    /// </summary>
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Options>();
        }
    }
}
