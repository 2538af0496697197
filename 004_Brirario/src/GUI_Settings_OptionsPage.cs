/*
 * Settings tab page that turns the player's options and consent state into on/off icons, selection
 * markers and a sensitivity bar. It also turns taps on its buttons into changes to that state.
 * Update matches the tapped transform against the button fields, plays a click and calls one
 * handler. Each handler changes the user data and then calls Refresh, which redraws the page from
 * that data. The chosen quality is only held in a private field while the page is open, and
 * OnDestroy writes it back, applies it and saves the user data.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using P31RestKit;
using USR;
using UnityEngine.SceneManagement;

/// <summary>
/// Options page of settings
/// </summary>
public class GUI_Settings_OptionsPage : GUI_TabPage
{
    /// <summary>
    /// Each Transform button below is matched by reference against GUI_2D.Instance.tappedObject in
    /// Update, so the scene object assigned here must be the one that receives the tap.
    /// </summary>
    [Header("General")]
    public Transform btn_music;
    public Transform btn_sound;
    public Transform btn_noti;
    public Transform btn_goremode;
    public Transform btn_facebook;
    public Transform btn_optIn;
    public Transform btn_optOut;
    public Transform btn_getPrivateData;
    /// <summary>
    /// The on/off objects come in pairs that Refresh always sets to opposite states from the same
    /// User flag, so exactly one of each pair is visible.
    /// </summary>
    public GameObject music_off;
    public GameObject music_on;
    public GameObject sound_off;
    public GameObject sound_on;
    public GameObject noti_off;
    public GameObject noti_on;
	public GameObject gore_off;
	public GameObject gore_on;

    [Header("Control settings")]
    public Transform btn_control_touch_1;
    public Transform btn_control_touch_2;
    public Transform btn_control_tilt;
    public Transform btn_tilt_sensitivity_plus;
    public Transform btn_tilt_sensitivity_minus;
    /// <summary>
    /// The label and progress bar both show User.Me.TiltSensitivity, which
    /// OnControl_TiltSensitivity keeps between 0.1 and 1.
    /// </summary>
    public TextMesh lbl_tilt_sensitivity;
    public Progressbar pb_tilt_sensitivity;
    /// <summary>
    /// Marker moved by Refresh onto the button of the current control scheme.
    /// </summary>
    public Transform control_selection;

    [Header("Quality settings")]
    public Transform btn_quality_low;
    public Transform btn_quality_med;
    public Transform btn_quality_high;
    public Transform btn_quality_ultra;
    /// <summary>
    /// Marker moved by Refresh onto the button of the pending quality held in _openQuality, not the
    /// applied User.Quality.
    /// </summary>
    public Transform quality_selection;

    [Header("Buttons")]
    public Transform btn_restore;
    public Transform btn_privacy;
    public Transform btn_tos;
    public Transform btn_intro;
    public Transform btn_support;

    // -----------------------------------------------------------
    // Protected and Private
    // -----------------------------------------------------------
    private eQuality _openQuality;

    /// <summary>
    /// Disables input before the page becomes visible, so Update ignores taps while showing. It
    /// registers OnClose as the close handler and copies User.Quality into _openQuality as the
    /// pending choice, then draws once before the base show runs. After the base show, players aged
    /// 13 or younger lose the gore button; Refresh applies the same age rule on later redraws.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        inputEnabled = false;

        OnCloseAction = OnClose;
        _openQuality = User.Quality;

        Refresh();
        yield return base.Show(values);

        if(User.Me.Age <= 13)
        {
            btn_goremode.gameObject.SetActive(false);   
        }
        
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.more);
    }
    
    /// <summary>
    /// Runs each frame and dispatches at most one button per frame through the else-if chain.
    /// Nothing happens unless a tap was registered and inputEnabled is true.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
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
                OnControl_TiltSensitivity(1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_tilt_sensitivity_minus)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnControl_TiltSensitivity(-1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_facebook)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnFacebook();
            }
            else if (GUI_2D.Instance.tappedObject == btn_restore)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Restore is a coroutine that may wait on a popup, so it is started on
                // GUI_2D.Instance rather than on this page.
                GUI_2D.Instance.StartCoroutine(OnRestorePurchase());
            }
            else if (GUI_2D.Instance.tappedObject == btn_privacy)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnPrivacy();
            }
            else if (GUI_2D.Instance.tappedObject == btn_tos)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnTOS();
            }
            else if (GUI_2D.Instance.tappedObject == btn_intro)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnIntro();
            }
            else if (GUI_2D.Instance.tappedObject == btn_support)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnSupport();
            }
            else if (GUI_2D.Instance.tappedObject == btn_optIn)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnOptIn();
            }
            else if (GUI_2D.Instance.tappedObject == btn_optOut)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnOptOut();
            }
            else if (GUI_2D.Instance.tappedObject == btn_getPrivateData)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnGetPrivateData();
            }
        }

        // Pressing J builds a UserInfo for the current User.ID and loads it from the embedded JSON
        // string. It then shows the logged-in screen with that user, whatever the real account
        // data is.
        if(Input.GetKeyDown(KeyCode.J))
        {
            string testJson = "{\"sost\":\"636432482651035140\", \"Name\":\"demo_player\", \"tw0\":\"6\", \"tw1\":\"5\", \"tw2\":\"1\", \"IFE0\":\"1\", \"IFE1\":\"0\", \"IFE2\":\"0\", \"mP1101\":\"0\", \"ach\":[{\"current\":\"357\", \"claimed\":\"True\", \"type\":\"0\"}, {\"current\":\"3020\", \"claimed\":\"True\", \"type\":\"1\"}, {\"current\":\"15021\", \"claimed\":\"True\", \"type\":\"2\"}, {\"current\":\"186\", \"type\":\"3\"}, {\"current\":\"727\", \"claimed\":\"True\", \"type\":\"4\"}, {\"current\":\"4001\", \"claimed\":\"True\", \"type\":\"5\"}, {\"current\":\"10\", \"claimed\":\"True\", \"type\":\"6\"}, {\"current\":\"14\", \"type\":\"7\"}, {\"current\":\"30\", \"claimed\":\"True\", \"type\":\"9\"}, {\"current\":\"50\", \"claimed\":\"True\", \"type\":\"10\"}, {\"current\":\"100\", \"claimed\":\"True\", \"type\":\"11\"}, {\"current\":\"3\", \"type\":\"12\"}, {\"current\":\"51\", \"claimed\":\"True\", \"type\":\"13\"}, {\"current\":\"28\", \"type\":\"14\"}, {\"current\":\"2\", \"type\":\"15\"}, {\"current\":\"102\", \"claimed\":\"True\", \"type\":\"18\"}, {\"current\":\"281\", \"type\":\"19\"}, {\"current\":\"1405\", \"type\":\"20\"}, {\"current\":\"52\", \"claimed\":\"True\", \"type\":\"21\"}, {\"current\":\"285\", \"type\":\"22\"}, {\"current\":\"702\", \"claimed\":\"True\", \"type\":\"23\"}, {\"current\":\"2\", \"type\":\"24\"}, {\"current\":\"15\", \"type\":\"27\"}, {\"current\":\"200\", \"claimed\":\"True\", \"type\":\"28\"}, {\"current\":\"466\", \"type\":\"29\"}, {\"current\":\"1\", \"type\":\"30\"}, {\"current\":\"53\", \"claimed\":\"True\", \"type\":\"33\"}, {\"current\":\"301\", \"claimed\":\"True\", \"type\":\"34\"}, {\"current\":\"504\", \"type\":\"35\"}, {\"current\":\"81\", \"claimed\":\"True\", \"type\":\"36\"}, {\"current\":\"134\", \"type\":\"37\"}, {\"current\":\"701\", \"claimed\":\"True\", \"type\":\"38\"}, {\"current\":\"51\", \"claimed\":\"True\", \"type\":\"39\"}, {\"current\":\"127\", \"type\":\"40\"}, {\"current\":\"501\", \"claimed\":\"True\", \"type\":\"41\"}, {\"current\":\"30\", \"claimed\":\"True\", \"type\":\"42\"}, {\"current\":\"100\", \"claimed\":\"True\", \"type\":\"43\"}, {\"current\":\"390\", \"type\":\"44\"}, {\"current\":\"5\", \"claimed\":\"True\", \"type\":\"45\"}, {\"current\":\"13\", \"type\":\"46\"}, {\"current\":\"44\", \"type\":\"47\"}, {\"current\":\"5\", \"claimed\":\"True\", \"type\":\"48\"}, {\"current\":\"28\", \"type\":\"49\"}, {\"current\":\"8\", \"type\":\"50\"}, {\"current\":\"5\", \"claimed\":\"True\", \"type\":\"51\"}, {\"current\":\"22\", \"type\":\"52\"}, {\"current\":\"97\", \"type\":\"53\"}, {\"current\":\"17\", \"type\":\"54\"}, {\"current\":\"202\", \"claimed\":\"True\", \"type\":\"55\"}, {\"current\":\"70\", \"type\":\"56\"}, {\"current\":\"1\", \"type\":\"57\"}, {\"current\":\"52\", \"claimed\":\"True\", \"type\":\"60\"}, {\"current\":\"307\", \"claimed\":\"True\", \"type\":\"61\"}, {\"current\":\"639\", \"type\":\"62\"}, {\"current\":\"21\", \"claimed\":\"True\", \"type\":\"72\"}, {\"current\":\"100\", \"claimed\":\"True\", \"type\":\"73\"}, {\"current\":\"57\", \"type\":\"74\"}, {\"current\":\"7\", \"claimed\":\"True\", \"type\":\"63\"}, {\"current\":\"1\", \"type\":\"64\"}, {\"current\":\"20\", \"claimed\":\"True\", \"type\":\"66\"}, {\"current\":\"1\", \"type\":\"67\"}, {\"current\":\"3\", \"claimed\":\"True\", \"type\":\"69\"}, {\"current\":\"20\", \"claimed\":\"True\", \"type\":\"70\"}, {\"current\":\"8\", \"type\":\"71\"}], \"UTE\":\"0\", \"SumWTB\":\"180\", \"EnT\":\"0\", \"SumWTG\":\"1\", \"ml101\":\"20006\", \"ml102\":\"10001\", \"ml103\":\"30001\", \"ml104\":\"1\", \"ml105\":\"40002\", \"ml106\":\"1\", \"ml107\":\"1\", \"PC\":\"125\", \"SAV\":\"7\", \"SumWTS\":\"34\", \"TKI\":\"7014\", \"SumWUTB\":\"460\", \"HDC\":\"0\", \"SumWUTG\":\"3\", \"twu0\":\"106\", \"twu1\":\"24\", \"twu2\":\"3\", \"UEE\":\"0\", \"SumWUTS\":\"35\", \"bsk1\":\"87\", \"bsk2\":\"0\", \"SumVTB\":\"338\", \"C\":\"723561\", \"missionParam2\":\"0\", \"IPTI\":\"7648.314\", \"pp\":\"0\", \"SumVTG\":\"0\", \"mP2101\":\"0\", \"MBS\":[], \"mP2103\":\"0\", \"TDI\":\"471769.9\", \"AE\":\"21\", \"G\":\"1859\", \"SumVTS\":\"19\", \"T\":\"0\", \"SumVPTB\":\"858\", \"SumVPTG\":\"1\", \"iAS\":\"1\", \"tvu0\":\"203\", \"tvu1\":\"33\", \"tvu2\":\"3\", \"mP13\":\"0\", \"mP14\":\"0\", \"TSDS\":[{\"i\":\"0\", \"e\":\"636432489162999140\", \" is\":\"1\", \"i2\":\"0\", \"t\":\"12\", \"ep\":\"0\", \"m\":\"600\"}, {\"i\":\"4\", \"e\":\"636448101932724590\", \" is\":\"1\", \"i2\":\"0\", \"t\":\"17\", \"ep\":\"0\", \"m\":\"900\"}, {\"i\":\"104\", \"e\":\"636448104000000000\", \" is\":\"1\", \"i2\":\"0\", \"t\":\"18\", \"ep\":\"0\", \"m\":\"1106.727\"}], \"SumVPTS\":\"8\", \"BC\":\"47\", \"BD\":\"5304.829\", \"HHPC\":\"0\", \"mP0102\":\"0\", \"BK\":\"133\", \"missionParam1\":\"30\", \"HIAP\":\"1\", \"BS\":\"221197\", \"SumVUTB\":\"657\", \"SumVUTG\":\"3\", \"QWST\":[{\"id\":\"311\", \"c\":\"49\", \"ic\":\"False\"}], \"mP23\":\"1\", \"soID\":\"1\", \"MSP\":\"0\", \"SumVUTS\":\"66\", \"HNA\":\"0\", \"missionParam0\":\"0\", \"LST\":\"101\", \"ADBD\":\"0\", \"LVer\":\"10\", \"RMYC\":\"22\", \"UPE\":\"0\", \"IABC\":\"1\", \"mP1102\":\"0\", \"mP1103\":\"0\", \"mP1105\":\"0\", \"WSD\":[{\"D\":{\"eL\":\"3\", \"daL\":\"0\", \"coL\":\"0\"}, \"ID\":\"2001\"}, {\"D\":{\"eL\":\"0\", \"daL\":\"0\", \"coL\":\"0\"}, \"ID\":\"2011\"}, {\"D\":{\"eL\":\"3\", \"daL\":\"0\", \"coL\":\"0\"}, \"ID\":\"2002\"}], \"tsnsy\":\"0.5\", \"Rate\":\"1\", \"tt0\":\"0\", \"tt1\":\"0\", \"tt2\":\"0\", \"tt3\":\"0\", \"LDBS\":\"636433349116240420\", \"mP12\":\"1\", \"mP02\":\"2\", \"AMM\":[{\"C\":\"1\", \"A\":\"25\"}, {\"C\":\"5\", \"A\":\"1\"}, {\"C\":\"3\", \"A\":\"1\"}], \"CMTT\":[\"1\", \"2\", \"3\", \"4\", \"6\", \"7\", \"9\", \"10\", \"11\", \"12\", \"27\", \"13\", \"25\", \"17\", \"30\", \"24\", \"16\", \"18\", \"23\", \"29\", \"19\", \"28\", \"20\", \"15\"], \"LLV\":[{\"T\":\"1\", \"V\":\"2\"}, {\"T\":\"2\", \"V\":\"13\"}, {\"T\":\"3\", \"V\":\"8\"}, {\"T\":\"4\", \"V\":\"13\"}], \"mP2102\":\"0\", \"mP2105\":\"0\", \"AVA\":[], \"tvp0\":\"805\", \"tvp1\":\"3\", \"tvp2\":\"1\", \"BCASH\":\"2024\", \"LMI\":\"20006\", \"VSD\":[{\"D\":{\"aL\":\"0\", \"fL\":\"4\", \"eL\":\"4\", \"pL\":[\"1011\", \"1814\", \"12\", \"401\", \"1216\", \"810\", \"1623\"], \"oL\":[\"10\", \"1019\", \"819\", \"1216\", \"1623\", \"401\", \"1814\", \"810\", \"12\", \"1011\"]}, \"ID\":\"2\"}, {\"D\":{\"aL\":\"0\", \"fL\":\"5\", \"eL\":\"3\", \"pL\":[\"1224\", \"42\", \"1621\", \"405\", \"1814\", \"1028\", \"829\"], \"oL\":[\"18\", \"1019\", \"819\", \"1224\", \"1623\", \"401\", \"1814\", \"829\", \"1028\", \"42\", \"405\", \"1621\"]}, \"ID\":\"5\"}, {\"D\":{\"aL\":\"0\", \"fL\":\"5\", \"eL\":\"2\", \"pL\":[\"72\", \"1019\", \"401\", \"1216\", \"1623\", \"819\", \"1814\"], \"oL\":[\"72\", \"1019\", \"819\", \"1216\", \"1623\", \"401\", \"1814\"]}, \"ID\":\"10\"}, {\"D\":{\"aL\":\"0\", \"fL\":\"0\", \"eL\":\"0\", \"pL\":[\"68\", \"1267\", \"405\", \"1046\", \"1646\", \"1844\", \"847\"], \"oL\":[\"847\", \"1267\", \"1046\", \"1844\", \"68\", \"1646\", \"405\", \"66\", \"1019\", \"819\", \"1216\", \"1623\", \"401\", \"1814\"]}, \"ID\":\"8\"}], \"mP22\":\"16\", \"SWE\":\"2002\", \"mP24\":\"0\", \"PSD\":[{\"D\":{\"sr\":\"1\", \"rw\":\"1\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"3\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"3\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"0\", \"p\":\"1\", \"r\":\"3\", \"s\":\"4236\", \"i\":\"4\", \"v\":\"5\", \"w\":\"0.97\"}, \"ID\":\"4\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"1\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"5\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"5\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"1\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"6\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"6\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"1\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"7\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"7\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"0\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"8\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"8\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"0\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"9\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"9\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"0\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"10\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"10\"}, {\"D\":{\"sr\":\"1\", \"rw\":\"0\", \"p\":\"0\", \"r\":\"1\", \"s\":\"0\", \"i\":\"11\", \"v\":\"13\", \"w\":\"0.5\"}, \"ID\":\"11\"}], \"Ctr\":\"0\", \"SWN\":[\"2\", \"3\", \"4\", \"5\", \"7\", \"8\", \"6\"], \"ml0\":\"1\", \"CHCP\":[{\"ALS\":\"3\", \"ID\":\"10001\"}, {\"ALS\":\"3\", \"ID\":\"10002\"}], \"ml2\":\"4\", \"ml3\":\"2\", \"ml4\":\"1\", \"ml5\":\"1\", \"ml6\":\"1\", \"tv0\":\"205\", \"tv1\":\"1\", \"tv2\":\"0\", \"PCT\":\"1\", \"mP0101\":\"0\", \"BDWR\":\"2500\", \"mP0103\":\"0\", \"mP0105\":\"0\", \"SV\":\"8\", \"missionLevel\":\"12\", \"PTI\":\"16016.23\", \"USE\":\"0\", \"VIPP\":\"48855\", \"mP03\":\"0\", \"mP04\":\"0\", \"UCE\":\"0\"}";

            UserInfo user = new UserInfo(User.ID);
            user.LoadFromString(testJson);
            GUI_2D.Instance.Show<GUI_FBLoggedIn>(user);
        }
    }

    /// <summary>
    /// Redraws every control from current user data and holds no state of its own besides
    /// _openQuality. Every handler calls it last, so the order of steps inside it only matters for
    /// the two marker placements.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        music_off.SetActive(!User.IsMusicEnabled);
        sound_off.SetActive(!User.IsSoundEnabled);
        noti_off.SetActive(!User.IsNotificationEnabled);
		gore_off.SetActive(!User.IsGoreModeEnabled);

        music_on.SetActive(User.IsMusicEnabled);
        sound_on.SetActive(User.IsSoundEnabled);
        noti_on.SetActive(User.IsNotificationEnabled);
		gore_on.SetActive(User.IsGoreModeEnabled);

        // A GDPR_consent of 1 counts as opted in and shows the opt-out and data-request buttons.
        // Any other value, including the 2 that OptOut stores, shows only the opt-in button.
        btn_optIn.gameObject.SetActive(User.Me.GDPR_consent != 1);
        btn_optOut.gameObject.SetActive(User.Me.GDPR_consent == 1);
        btn_getPrivateData.gameObject.SetActive(User.Me.GDPR_consent == 1);

        // The default lies far below the view, so if the value matches no case the marker is moved
        // out of sight instead of staying on a stale button.
        Vector3 selectionPos = Vector3.down * 10000f;
        switch (_openQuality)
        {
            case eQuality.low:
                selectionPos = btn_quality_low.position;
                break;
            case eQuality.medium:
                selectionPos = btn_quality_med.position;
                break;
            case eQuality.high:
                selectionPos = btn_quality_high.position;
                break;
            case eQuality.ultra:
                selectionPos = btn_quality_ultra.position;
                break;
        }
        // The marker sits 0.1 back on z from the chosen button, shifted by (-2, 4). A button at
        // (10, 0, 5) puts the marker at (8, 4, 4.9).
        quality_selection.position = selectionPos + Vector3.back * 0.1f + new Vector3(-2, 4, 0);

        Vector3 selectionPos2 = Vector3.down * 10000f;
        switch (User.Me.Control)
        {
            case eControl.touch:
                selectionPos2 = btn_control_touch_1.position;
                break;
            case eControl.touch2:
                selectionPos2 = btn_control_touch_2.position;
                break;
            case eControl.tilt:
                selectionPos2 = btn_control_tilt.position;
                break;
        }
        // Same placement rule as the quality marker but with a (-4, 5) shift. A tilt button at (0,
        // 0, 0) gives (-4, 5, -0.1).
        control_selection.position = selectionPos2 + Vector3.back * 0.1f + new Vector3(-4, 5, 0);

        // The value is formatted with one decimal, so 0.5 shows as "0.5" and 1 shows as "1.0".
        lbl_tilt_sensitivity.SetText(User.Me.TiltSensitivity.ToString("0.0"), eFont.Font1);
        pb_tilt_sensitivity.SetProgress(User.Me.TiltSensitivity);

        btn_goremode.gameObject.SetActive(User.Me.Age > 13);
    }

    /// <summary>
    /// Closing the page is where pending options take effect. The quality is written to
    /// User.Quality and applied through QualitySetting.Set only if it differs from the current
    /// value. LUTs are reloaded when a GameLogic instance exists. User data is saved on every
    /// destroy, which persists the toggles changed while the page was open.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_openQuality != User.Quality)
        {
            User.Quality = _openQuality;
            QualitySetting.Set(_openQuality);
        }

        if (GameLogic.Instance != null)
        {
            GameLogic.Instance.LoadLUTs();
        }
        
        User.SaveData();

    }

    /// <summary>
    /// Called when the page becomes active again. It re-marks the top bar, when one exists, and
    /// redraws so changes made elsewhere meanwhile are shown.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();
        
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.more);
        }

        Refresh();
    }
    
    // ##################### BUTTON FUNCTIONS #######################
    public void OnSounds()
    {
        // Toggles only the stored flag; the page redraw follows and nothing else is called here.
        User.IsSoundEnabled = !User.IsSoundEnabled;
        Refresh();
    }
    
    public void OnMusic()
    {
        // Music also starts or stops the menu music right away with the new flag value.
        User.IsMusicEnabled = !User.IsMusicEnabled;
        SoundManager.Instance.PlayMenuMusic(User.IsMusicEnabled);
        
        Refresh();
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
    /// After switching language, the settings GUI is closed at once and shown again, so the whole
    /// page is rebuilt with the new texts. The top bar's texts are refreshed separately because it
    /// is not part of that GUI.
    /// </summary>
    public void OnLanguage(Language.eLanguage lang)
    {
        Localization.ResetFont();
        Localization.Instance.SetLanguage(lang);
        Refresh();
        
        GUI_2D.Instance.CloseImmediate<GUI_Settings>();
        GUI_2D.Instance.Show<GUI_Settings>();

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshLocalizations();
        }
    }

    /// <summary>
    /// The three control handlers work the same way. Each sends a ControlSelection analytics event
    /// with the placement, the scheme name and the last selected level and tier. It then stores the
    /// scheme, adds the options to the bulk data with AddOptionsToBulk, and redraws so the control
    /// marker moves.
    /// </summary>
    public void OnControl_Touch_1()
    {
        Dictionary<string, object> param = new Dictionary<string, object>() {
            { "Placement", "Options" },
            { "Type", "Touch1" },
            { "LevelID", User.LastSelectedLevelId },
            { "Tier", User.LastSelectedTier }
        };
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, param);

        User.Me.Control = eControl.touch;
        User.Me.AddOptionsToBulk();
        Refresh();
    }

    public void OnControl_Touch_2()
    {
        Dictionary<string, object> param = new Dictionary<string, object>() {
            { "Placement", "Options" },
            { "Type", "Touch2" },
            { "LevelID", User.LastSelectedLevelId },
            { "Tier", User.LastSelectedTier }
        };
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, param);

        User.Me.Control = eControl.touch2;
        User.Me.AddOptionsToBulk();
        Refresh();
    }

    public void OnControl_Tilt()
    {
        Dictionary<string, object> param = new Dictionary<string, object>() {
            { "Placement", "Options" },
            { "Type", "Tilt" },
            { "LevelID", User.LastSelectedLevelId },
            { "Tier", User.LastSelectedTier }
        };
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, param);

        User.Me.Control = eControl.tilt;
        User.Me.AddOptionsToBulk();
        Refresh();
    }

    /// <summary>
    /// Steps the sensitivity by 0.1 per tap in the direction of sign, then clamps it to 0.1..1. At
    /// 0.95, a plus tap gives 1.05, clamped to 1. At 0.1, a minus tap gives 0, clamped back to 0.1.
    /// </summary>
    public void OnControl_TiltSensitivity(int sign)
    {
        User.Me.TiltSensitivity += 0.1f * sign;
        User.Me.TiltSensitivity = Mathf.Clamp(User.Me.TiltSensitivity, 0.1f, 1);
        Refresh();
    }

    /// <summary>
    /// Tracks the choice in analytics, then changes only the pending _openQuality so the marker
    /// moves. The game quality itself is applied in OnDestroy.
    /// </summary>
    public void OnQuality(eQuality q)
    {
        Dictionary<string, object> param = new Dictionary<string, object>() {
            { "Placement", "Options" },
            { "Quality", q.ToString() }
        };
        PluginManager.analytics.TrackEvent(eEvent.SetQuality, param);

        _openQuality = q;
        Refresh();
    }

    public void OnIntro()
    {
        // Started on CGame.Instance so the coroutine is not tied to this page while the scene
        // changes.
        CGame.Instance.StartCoroutine(IE_OnIntro());
    }

    /// <summary>
    /// Waits for the loading screen to show and for the garage music to mute, then loads the scene
    /// with build index 3.
    /// </summary>
    IEnumerator IE_OnIntro()
    {
        yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
        Debug.Log("mutemusic");
        yield return Garage3D.instance.MuteMusic();

        SceneManager.LoadScene(3);
    }

    /// <summary>
    /// Does nothing if the internet check fails, and does nothing if Facebook is already logged in;
    /// otherwise it starts a Facebook login.
    /// </summary>
    void OnFacebook()
    {
        if (GUI_2D.Instance.CheckInternet() == false)
        {
            return;
        }

        if (PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook) == false)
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
        // update meta data
        string appVersion = "v" + Application.version + " (" + ServerCommunication.CLIENT_VERSION + "." + ServerCommunication.PLATFORM_ID + "." + ServerCommunication.BALANCE_VERSION_ID + ")";
        
        // The support metadata carries the user ID and the version values. It also carries the
        // last ad provider from PlayerPrefs, which is "None" if that key was never set.
        Dictionary<string, object> meta = new Dictionary<string, object> {
            { "UserID",         User.ID },
            { "App Version",    Application.version },
            { "Client Version", ServerCommunication.CLIENT_VERSION },
            { "Platform ID",    ServerCommunication.PLATFORM_ID },
            { "Balance Version", ServerCommunication.BALANCE_VERSION_ID },
            { "Last Ad Provider", PlayerPrefs.GetString("LastAdProvider", "None") }
        };
        PluginManager.Support.updateMetaData(meta);

        // The support screen opens on the FAQs, with the "enableContactUs" option set to
        // "after_viewing_faqs".
        Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.Ordinal) {
            { "enableContactUs", "after_viewing_faqs" }
        };

        PluginManager.Support.showFAQs(properties);
    }
    
    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }

    /// <summary>
    /// Players aged 13 or younger get a localized popup and no restore call. Everyone else triggers
    /// the IAP restore directly.
    /// </summary>
    IEnumerator OnRestorePurchase()
    {
        if (User.Me.Age <= 13)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("PURCHASE_locked"), RC4.Localize("PURCHASE_locked_desc"));
            yield break;
        }
        PluginManager.iap.RestorePurchase();
    }

    /// <summary>
    /// The inputEnabled check, cleared at once, makes repeated close requests do nothing. After the
    /// cross-fade and closing the settings GUI, the map opens only if no GUI is left and no main
    /// menu exists. The top bar is marked as map in both cases.
    /// </summary>
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Settings>();

            if (GUI_2D.Instance.GetGUICount() == 0 && GUI_2D.Instance.Get<GUI_MainMenu>() == null)
            {
                yield return GUI_2D.Instance.OnMap();
            }

            GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.map);
        }
    }

    /// <summary>
    /// Stores consent value 1, informs the plugin manager and redraws, which swaps the opt-in
    /// button for the opt-out and data buttons.
    /// </summary>
    void OnOptIn()
    {
        User.SetConsent(1);

        PluginManager.Instance.OptIn();

        Refresh();
    }

    void OnOptOut()
    {
        // Opting out only runs through the OptOut action passed to the confirmation popup; this
        // handler itself changes nothing.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_OkCancelPopup>(
            "Opting out from data collection", 
            "Are you sure you want to opt out from collecting and using your personal information?\nYou will be also disconnected from Facebook and your game data can't be synced back any more.", 
            null, new Action(OptOut), "No", "Yes"));
    }

    /// <summary>
    /// Stores consent value 2, informs the plugin manager and redraws, which brings back the opt-in
    /// button.
    /// </summary>
    void OptOut()
    {
        User.SetConsent(2);
        PluginManager.Instance.OptOut();

        Refresh();
    }

    /// <summary>
    /// Requests the player's tracked data through User and does not change what the page shows.
    /// </summary>
    void OnGetPrivateData()
    {
        User.GetTrackedData();
    }
}
