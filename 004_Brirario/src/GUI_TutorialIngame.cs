/*
 * Shows an in-game tutorial panel over a running level and picks which sub-panel to reveal from
 * the tutorial ID passed to Show. Show mutes music, hides every sub-panel, then activates and
 * animates the one that matches the ID. After that it either eases time to a stop through
 * ScaleDown or freezes it at once, and it pauses vehicle sound. Update polls the tapped object
 * each frame: every OK button runs OnOk, which hides the visible sub-panels, restores time and
 * sound, records finished tutorials and closes the panel. The control buttons store the chosen
 * scheme instead and leave the panel open.
 */
using System.Collections;
using UnityEngine;

public class GUI_TutorialIngame : GUI_Base
{
    [Header("Arrow")]
    public GameObject go_arrow;

    [Header("Controls")]
    public Transform btn_ok;
    public GameObject go_select_control;
    public Transform btn_control_touch_1, btn_control_touch_2, btn_control_tilt;

    public Transform control_selection;
    public GameObject general_2_continue_text;
    
    [Header("Weapons")]
    public GameObject go_weapons;

    [Header("Beastmode")]
    public GameObject go_beastmode;
    public Transform btn_beastmode_ok;
    public GameObject go_beastmode_touch2;
    public Transform btn_beastmode_ok_touch_2;

    [Header("Beastmode2")]
    public GameObject go_beastmode2;
    public GameObject go_beastmode2_touch2;

    [Header("Jumper")]
    public GameObject go_jumper;
    public Transform btn_jumper_ok;

    [Header("Combo")]
    public GameObject go_combo;
    public Transform btn_combo_ok;

    [Header("Turret mode")]
    public GameObject go_turret;
    public Transform btn_turret_ok;

    [Header("FatZombie")]
    public GameObject go_fatzombie;
    public Transform btn_fatzombie_ok;

    /// <summary>
    /// Set from the first Show argument and read again by OnOk to choose the time restore and the
    /// tutorials to mark complete.
    /// </summary>
    IngameTutorial _ingameTutorial;   
    /// <summary>
    /// Physics step saved by ScaleDown before it scales fixedDeltaTime, and restored by ScaleUp; in
    /// this class ScaleUp only runs after ScaleDown was started, so the value has been filled in.
    /// </summary>
    public float lastFixedDeltaTime;
    /// <summary>
    /// Handle to a running ScaleDown, so OnOk can stop it before ScaleUp; if both ran, one would
    /// keep lowering timeScale while the other raises it.
    /// </summary>
    Coroutine _scaleDownRoutine;

    public override IEnumerator Show(params object[] values)
    {

        GameLogic.Instance.vehicle.vehicleSound.MuteMusic();
        this.gameObject.SetActive(true);
        go_arrow.SetActive(false);
                
        // The close action runs the same hide, time-restore and completion steps as the OK
        // buttons.
        OnCloseAction = new dOnIEnumerator(OnOk);

        // values[0] must be an IngameTutorial; with no arguments this throws
        // IndexOutOfRangeException, and with another type the cast throws InvalidCastException.
        _ingameTutorial = (IngameTutorial)values[0];       
      
        // Every sub-panel is hidden first so that only the one picked by the switch below ends up
        // visible.
        go_select_control.gameObject.SetActive(false);
        go_weapons.gameObject.SetActive(false);
        go_beastmode.gameObject.SetActive(false);
        go_beastmode_touch2.gameObject.SetActive(false);
        go_beastmode2.gameObject.SetActive(false);
        go_beastmode2_touch2.gameObject.SetActive(false);
        go_jumper.gameObject.SetActive(false);
        go_fatzombie.gameObject.SetActive(false);
        go_combo.gameObject.SetActive(false);
        go_turret.gameObject.SetActive(false);

        // Places the selection marker on the current control scheme before the panel is shown.
        RefreshControlLabels();

        yield return base.Show();

        // An ID not handled here leaves all sub-panels hidden, but the time and sound steps after
        // the switch still run.
        switch (_ingameTutorial.ID)
        {
            case IngameTutorial.eTutorialId.selectControl_and_killZombies:
                // Opens the how-to-play menu rather than go_select_control, and this coroutine
                // does not wait for it, so the time change below begins at once; OnOk closes that
                // menu with CloseIE.
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NewMenuTutorial>(GUI_NewMenuTutorial.eType.ingame_howtoplay));
                break;

            case IngameTutorial.eTutorialId.beastmode:
                
                go_beastmode.SetActive(true);
                GameLogic.Instance.hud.SetWeaponVisible(false);
                GameLogic.Instance.hud.SetBeastModeVisible(true);                
                // Turns beast mode on in the vehicle physics so the feature being explained can be
                // used while the panel is open.
                GameLogic.Instance.vehicle.vehiclePhysics.IsBeastModeEnabled = true;              
                go_arrow.SetActive(true);
                // The arrow is placed on the HUD's beast mode element to point at it.
                go_arrow.transform.position = GameLogic.Instance.hud.go_beastmode.transform.position;
                yield return GUIAnimation.PlayShowAnim_BOTTOM(go_beastmode);
                break;

            case IngameTutorial.eTutorialId.beastmode2:

                GameObject go;

                // The touch2 scheme has its own layout of this panel; every other scheme uses the
                // default one.
                if (User.Me.Control == eControl.touch2)
                    go = go_beastmode2_touch2;
                else
                    go = go_beastmode2;
                    
                go.SetActive(true);
                GameLogic.Instance.hud.SetBeastModeVisible(true);
                GameLogic.Instance.hud.SetWeaponVisible(false);
                GameLogic.Instance.vehicle.vehiclePhysics.IsBeastModeEnabled = true;
                // Fills the HUD meter from the vehicle's current beast mode progress instead of a
                // fixed value.
                GameLogic.Instance.hud.SetBeastModeProgress(GameLogic.Instance.vehicle.vehiclePhysics.BeastModeProgress, false, true);

                yield return GUIAnimation.PlayShowAnim_BOTTOM(go);

                break;

            case IngameTutorial.eTutorialId.jumper:

                go_jumper.SetActive(true);
                GameLogic.Instance.hud.SetWeaponVisible(false);
                GameLogic.Instance.hud.SetBeastModeVisible(false);  
                yield return GUIAnimation.PlayShowAnim_BOTTOM(go_jumper);
                break;


            case IngameTutorial.eTutorialId.fatZombie:
                
                go_fatzombie.SetActive(true);
                GameLogic.Instance.hud.SetWeaponVisible(false);
                GameLogic.Instance.hud.SetBeastModeVisible(false);
                yield return GUIAnimation.PlayShowAnim_BOTTOM(go_fatzombie);      

                break;

            case IngameTutorial.eTutorialId.combo:

                go_combo.SetActive(true);
                GameLogic.Instance.hud.SetWeaponVisible(false);
                GameLogic.Instance.hud.SetBeastModeVisible(false);    
                go_arrow.SetActive(true);
                go_arrow.transform.position = GameLogic.Instance.hud.go_combo.transform.position;
                yield return GUIAnimation.PlayShowAnim_BOTTOM(go_combo);

                break;

            case IngameTutorial.eTutorialId.turretMode:

                // The turret panel is only activated, with no show animation and no HUD changes.
                go_turret.SetActive(true);
                break;

            case IngameTutorial.eTutorialId.useWeapon:
                go_weapons.SetActive(true);                
                GameLogic.Instance.hud.SetWeaponVisible(true);

                Weapon wpn = GameLogic.Instance.vehicle.GetEquipedWeapon();    
                // Shows a full weapon bar with the equipped weapon's magazine count, or 0
                // magazines when nothing is equipped.
                GameLogic.Instance.hud.SetWeaponProgress(1, false, wpn != null ? wpn.magazines : 0, true);
                go_arrow.SetActive(true);
                go_arrow.transform.position = GameLogic.Instance.hud.go_weapon.transform.position;
                
                yield return GUIAnimation.PlayShowAnim_BOTTOM(go_weapons);                
                break;

        }


        // SlowDownTimeScale wins over NeedToStopGame; when both are false, time keeps running at
        // its current scale.
        if (_ingameTutorial.SlowDownTimeScale)
        {
            _scaleDownRoutine = StartCoroutine(ScaleDown());
        }
        else if (_ingameTutorial.NeedToStopGame)
        {
            Time.timeScale = 0;
        }
                        
         // Vehicle sound is paused for every tutorial ID, and OnOk unpauses it.
         GameLogic.Instance.vehicle.vehicleSound.Pause(true);
    }

    protected override void Update()
    {
        base.Update();
            
        // Only one branch runs per frame because of the else-if chain. The OK coroutines run on
        // GUI_2D, so they keep going when this panel's GameObject is deactivated by its own close
        // at the end of OnOk.
        if (GUI_2D.Instance.tappedObject == btn_ok)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_beastmode_ok || GUI_2D.Instance.tappedObject == btn_beastmode_ok_touch_2)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);            
        }      
        else if (GUI_2D.Instance.tappedObject == btn_jumper_ok)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());            
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_fatzombie_ok)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());           
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_combo_ok)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());        
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_turret_ok)
        {
            GUI_2D.Instance.StartCoroutine(OnOk());          
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_control_tilt)
        {
            // The control buttons apply the choice at once and do not close the panel.
            OnControl_Tilt();        
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_control_touch_1)
        {
            OnControl_Touch_1();          
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
        else if (GUI_2D.Instance.tappedObject == btn_control_touch_2)
        {
            OnControl_Touch_2();         
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        }
    }

    /// <summary>
    /// Moves the selection marker onto the button of the saved scheme. The 0.1 step along
    /// Vector3.back lowers z so the marker sits in front of the button. A control value other than
    /// the three listed leaves the marker where it was.
    /// </summary>
    void RefreshControlLabels()
    {
        if (User.Me.Control == eControl.touch)
            control_selection.transform.position = btn_control_touch_1.transform.position + Vector3.back * 0.1f;     

        if (User.Me.Control == eControl.touch2)
            control_selection.transform.position = btn_control_touch_2.transform.position + Vector3.back * 0.1f;
                    
        if (User.Me.Control == eControl.tilt)
            control_selection.transform.position = btn_control_tilt.transform.position + Vector3.back * 0.1f;
    }

    /// <summary>
    /// Lowers timeScale by 0.25 per real second, so going from 1 to 0 takes about 4 seconds. Real
    /// time is measured with realtimeSinceStartup because scaled time slows as the scale drops. For
    /// example, a 0.02 s real frame lowers the scale by 0.005.
    /// </summary>
    public IEnumerator ScaleDown()
    {
       
        float deltaTime = 0;
        float lastTime = Time.realtimeSinceStartup;

        lastFixedDeltaTime = Time.fixedDeltaTime;

        while (Time.timeScale > 0)
        {
            deltaTime = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;

            Time.timeScale = Mathf.Max(Time.timeScale - deltaTime * 0.25f, 0);
            // Scaling the physics step with timeScale keeps the number of physics steps per real
            // second steady while the game slows.
            Time.fixedDeltaTime = lastFixedDeltaTime * Time.timeScale;
            
            // Waits one frame. Coroutines resumed this way keep running while timeScale is near 0,
            // so the loop still advances.
            yield return 0;
        }
        // After the loop, timeScale and the physics step are set exactly to 0.
        Time.timeScale = 0;
        Time.fixedDeltaTime = lastFixedDeltaTime * 0;
    }

	/// <summary>
	/// Raises timeScale by 3 per real second, so going from 0 to 1 takes about a third of a second.
	/// The last frame can overshoot: at 0.95 with a 0.033 s frame it reaches 1.049, the loop exits,
	/// and the lines after it set exactly 1 and the saved step.
	/// </summary>
	public IEnumerator ScaleUp()
	{

		float deltaTime = 0;
		float lastTime = Time.realtimeSinceStartup;
      
		while (Time.timeScale < 1)
		{
			deltaTime = Time.realtimeSinceStartup - lastTime;
			lastTime = Time.realtimeSinceStartup;

			Time.timeScale += deltaTime * 3;
			Time.fixedDeltaTime = lastFixedDeltaTime * Time.timeScale;
          
			yield return 0;
		}
		Time.timeScale = 1;
		Time.fixedDeltaTime = lastFixedDeltaTime;
	}

    public IEnumerator OnOk()
    {
        // Each link is checked for null before use, unlike in Show.
        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null)
        {
            GameLogic.Instance.vehicle.vehicleSound.UnMuteMusic();
        }       

        // Visible sub-panels are hidden one after another, each animation awaited, in this order.
        if (go_weapons != null && go_weapons.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_weapons);            
        }    
        
        if (go_beastmode != null && go_beastmode.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_beastmode);
        }
       
        if (go_beastmode2 != null && go_beastmode2.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_beastmode2);
        }

        if (go_jumper != null && go_jumper.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_jumper);
        }

        if (go_combo != null && go_combo.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_combo);
        }

        if (go_fatzombie != null && go_fatzombie.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_fatzombie);
        }
        
      

        if (go_select_control != null && go_select_control.activeInHierarchy)
        {
            yield return GUIAnimation.PlayHideAnim_BOTTOM(go_select_control);      
        }

        // Closes the how-to-play menu opened for the selectControl tutorial.
        yield return GUI_2D.Instance.CloseIE<GUI_NewMenuTutorial>();

        // ScaleDown must be stopped before time is restored, or it would keep pulling timeScale
        // back toward 0.
        if (_scaleDownRoutine != null)
        {
            StopCoroutine(_scaleDownRoutine);
            _scaleDownRoutine = null;
        }

        // Time is eased back only when it was eased down. Otherwise it jumps to 1, which also ends
        // the freeze set for NeedToStopGame.
        if (_ingameTutorial != null && _ingameTutorial.SlowDownTimeScale)
        {
            yield return ScaleUp();
        }
        else
        {
            Time.timeScale = 1;
        }                    

        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null)
        {
            GameLogic.Instance.vehicle.vehicleSound.Pause(false);
        }


        // The controls tutorial is marked complete on every close, whatever the ID. Only the four
        // IDs below add a second entry; beastmode, beastmode2, useWeapon and selectControl add
        // none.
        MenuTutorial.Complete(MenuTutorial.eID.controls, true);

        if (_ingameTutorial != null)
        {
            if (_ingameTutorial.ID == IngameTutorial.eTutorialId.jumper)
            {
                MenuTutorial.Complete(MenuTutorial.eID.jumpeZombie, true);
            }
            else if (_ingameTutorial.ID == IngameTutorial.eTutorialId.fatZombie)
            {
                MenuTutorial.Complete(MenuTutorial.eID.fatZombie, true);
            }
            else if (_ingameTutorial.ID == IngameTutorial.eTutorialId.combo)
            {
                MenuTutorial.Complete(MenuTutorial.eID.combo, true);
            }
            else if (_ingameTutorial.ID == IngameTutorial.eTutorialId.turretMode)
            {
                MenuTutorial.Complete(MenuTutorial.eID.turretMode, true);
            }
        }

        if (GameLogic.Instance != null)
        {
            // Lets the game reset weapon and beast mode state after the tutorial changed their HUD
            // visibility and beast mode flag.
            GameLogic.Instance.RefreshWeaponAndBeastMode();
        }

        // The panel closes itself last, after time and sound are back.
        yield return GUI_2D.Instance.CloseIE<GUI_TutorialIngame>();
    }

    /// <summary>
    /// Touch1 in analytics corresponds to eControl.touch. The handler logs the choice with the last
    /// level and tier, stores and saves the setting, moves the marker and reinitialises the HUD
    /// controls so the new scheme takes effect at once.
    /// </summary>
    public void OnControl_Touch_1()
    {
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new System.Collections.Generic.Dictionary<string, object>
        {
            { "Placement", "Tutorial" },
            { "Type", "Touch1" },
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier}
        }, false);

        GameLogic.Instance.vehicle.vehicleSound.UnMuteMusic();

        User.Me.Control = eControl.touch;
        User.Me.AddOptionsToBulk();
        User.SaveData();
        RefreshControlLabels();

        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
        {
            GameLogic.Instance.hud.InitControls();
        }
    }

    /// <summary>
    /// Same steps as OnControl_Touch_1, but for the touch2 scheme.
    /// </summary>
    public void OnControl_Touch_2()
    {
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new System.Collections.Generic.Dictionary<string, object>
        {
            { "Placement", "Tutorial" },
            { "Type", "Touch2" },
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier}
        }, false);

        GameLogic.Instance.vehicle.vehicleSound.UnMuteMusic();

        User.Me.Control = eControl.touch2;
        User.Me.AddOptionsToBulk();
        User.SaveData();
        RefreshControlLabels();

        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
        {
            GameLogic.Instance.hud.InitControls();
        }
    }

    /// <summary>
    /// Same steps as OnControl_Touch_1, but for the tilt scheme.
    /// </summary>
    public void OnControl_Tilt()
    {
        PluginManager.analytics.TrackEvent(eEvent.ControlSelection, new System.Collections.Generic.Dictionary<string, object>
        {
            { "Placement", "Tutorial" },
            { "Type", "Tilt" },
            {"LevelID", User.LastSelectedLevelId},
            {"Tier", User.LastSelectedTier}
        }, false);

        GameLogic.Instance.vehicle.vehicleSound.UnMuteMusic();

        User.Me.Control = eControl.tilt;
        User.Me.AddOptionsToBulk();
        User.SaveData();
        RefreshControlLabels();

        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
        {
            GameLogic.Instance.hud.InitControls();
        }
    }
  
}
