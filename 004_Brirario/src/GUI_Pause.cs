/*
 * Pause panel shown over a running match. Show silences the vehicle's sound and music, pauses any
 * Weapon under the vehicle and picks a hint. Update then sends taps on the two buttons to OnResume
 * or OnGarage. OnResume undoes each pause step of Show and puts GameLogic back into the inprogress
 * state, while OnGarage cancels the match, destroys GameLogic and loads the garage level. Both
 * handlers share inputEnabled as a one-shot latch, so whichever runs first blocks the other and
 * any repeated tap.
 */
using System.Collections;
using UnityEngine;

public class GUI_Pause : GUI_Base
{
    public GameObject go_anim_comp;
    public Transform btn_resume;
    public Transform btn_garage;

    public TextMesh lbl_hint;

    //init
    public override IEnumerator Show(params System.Object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

        gameObject.SetActive(true);

        // Setting OnResume as the close action gives the base class the same resume steps that the
        // resume button runs.
        OnCloseAction = OnResume;

        if (GameLogic.Instance != null
            && GameLogic.Instance.gameMode != null)
        {
            // Guild levels draw from the guildwar hints, and every other level mode draws from the
            // genreal ones.
            this.lbl_hint.SetText(HintDatas.GetRandomHint(GameLogic.Instance.gameMode.LevelMode == eLevelMode.guild ? HintDatas.Hint.eType.guildwar : HintDatas.Hint.eType.genreal));
        }

        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null)
        {
            GameLogic.Instance.vehicle.vehicleSound.Pause(true);
            GameLogic.Instance.vehicle.vehicleSound.MuteMusicFull();
            // The weapon is looked up among the vehicle's children only inside the vehicleSound
            // check, so a vehicle with no vehicleSound keeps its weapon running.
            Weapon weapon = GameLogic.Instance.vehicle.gameObject.GetComponentInChildren<Weapon>();
            if (weapon != null)
            {
                weapon.Pause(true);
            }
        }

        yield return base.Show(values);
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_resume)
            {
                GUI_2D.Instance.StartCoroutine(OnResume());
            }
            else if (GUI_2D.Instance.tappedObject == btn_garage)
            {
                GUI_2D.Instance.StartCoroutine(OnGarage());
            }
        }
    }

    //anim
    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim_comp);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim_comp);
    }

    //on button delegates
    public IEnumerator OnResume()
    {
        if (inputEnabled)
        {
            // The latch is cleared before the first yield, so a second tap, or a tap on the garage
            // button during the close animation, finds input already disabled.
            inputEnabled = false;
            //unpause timescale;
            Time.timeScale = 1f;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE<GUI_Pause>();
            GUI_2D.Instance.HideTopBar();
            GUI_2D.Instance.HideBackgrounds(false);

            if (GameLogic.Instance != null)
            {
                if (GameLogic.Instance.hud != null)
                {
                    GameLogic.Instance.hud.Resume();
                }
                // The HUD resumes before the state switch; the sound and weapon steps below mirror
                // the pause steps in Show one for one.
                GameLogic.Instance.ChangeState(GameLogic.eState.inprogress);

                if (GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null)
                {
                    GameLogic.Instance.vehicle.vehicleSound.Pause(false);
                    GameLogic.Instance.vehicle.vehicleSound.UnMuteMusic();
                    Weapon weapon = GameLogic.Instance.vehicle.gameObject.GetComponentInChildren<Weapon>();
                    if (weapon != null)
                    {
                        weapon.Pause(false);
                    }
                }
            }
        }
    }

    public IEnumerator OnGarage()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            //unpause timescale;
            Time.timeScale = 1f;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            MissionSystem.OnMatchCanceled();

            // Leaving a turret-mode level this way also forces the playAfterTurret tutorial step
            // complete.
            if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
            {
                User.Me.ForceCompleteTutorial(MenuTutorial.eID.playAfterTurret);
            }

            yield return GUI_2D.Instance.CloseIE<GUI_Pause>();

            // GameLogic is destroyed only after the panel has closed, and the loading screen is
            // fully shown before CGame.SetLevel switches to the garage, so the level change
            // happens behind the loading screen.
            CGame.Instance.DestroyGamelogic();

            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
            CGame.SetLevel(eLevel.Garage);
        }
    }
}
