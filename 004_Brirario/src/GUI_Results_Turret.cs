/*
 * Shows the results of a turret run. It silences the vehicle, clears road objects, and counts the
 * run as a success when any turret mission is finished; only on success does it grant the mode's
 * reward plus skulls and prestige. The chosen badge object (completed or failed) is stored in
 * go_score_anim during setup and is then slid in, shaken and followed by a one-by-one reveal of
 * the mission rows and the crate reward. Input is enabled only after all of this; the restart
 * button cross-fades out and restarts the game through CGame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GUI_Results_Turret : GUI_Base
{
    private const string ANIM_COMPLETED = "GUI_Results_Turret_Star_Complete";
    private const string ANIM_FAILED = "GUI_Results_Turret_Star_Failed";

    public Transform btn_restart;
    /// <summary>
    /// Points to goCompletedAnim or goFailedAnim according to the outcome, and is shared by setup
    /// and animation in Show.
    /// </summary>
    GameObject go_score_anim;

    [Space(10f)]
    public GameObject goFailed;
    public GameObject goFailedAnim;
    public Renderer avatar_failed;

    [Space(10f)]
    public GameObject goCompleted;
    public GameObject goCompletedAnim;
    public Renderer avatar_completed;

    [Header("Rewards")]
    public MissionElementTurret[] missions;

    [Header("Crate reward")]
    public GUI_Crate_Reward pCrateReward;
    GUI_Crate_Reward crateReward;

    GMTurret gmTurret;
    Result _results;

    public override IEnumerator Show(params object[] values)
    {
        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
            GameLogic.Instance.vehicle.vehiclePhysics.MuteSoundEffects();

        if (RoadObjectGenerator.Instance != null)
            RoadObjectGenerator.Instance.DeactivateAllObjects();

        // stop the music
        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null)
        {
            GameLogic.Instance.vehicle.vehicleSound.StopMusic();
            GameLogic.Instance.vehicle.vehicleSound.Pause(true);
        }

        this.gameObject.SetActive(true);

        // values[0] must be a Result whose GameMode is a GMTurret.
        _results = values[0] as Result;

        gmTurret = _results.GameMode as GMTurret;

        GUI_2D.Instance.ShowTopBar(transform, false);

        crateReward = Instantiate(pCrateReward, this.transform);
        crateReward.transform.localPosition = new Vector3(0, 0, -1f);
        crateReward.Init(4000, false);

        // Both outcome roots are hidden first, so only the one chosen below is visible.
        goFailed.SetActive(false);
        goCompleted.SetActive(false);

        // set avatars
        Texture2D tex = Resources.Load<Texture2D>("avatar" + User.Me.AvatarID + "_basic");
        avatar_failed.material.mainTexture =
            avatar_completed.material.mainTexture = tex;

        // One finished mission is enough; for example, with three missions and only the second
        // finished, the run counts as completed.
        bool isCompleted = false;
        for(int i=0;i<gmTurret.missionParams.Length;i++)
        {
            if (gmTurret.IsMissionFinished(i))
            {
                isCompleted = true;
                break;
            }
        }

        // Stays null on failure, so no inventory request is made and the crate reveal gets null.
        DReward rewards = null;

        // set background
        if (isCompleted)
        {
            goCompleted.SetActive(true);
            go_score_anim = goCompletedAnim;

            rewards = gmTurret.GetReward();
            if (rewards == null)
            {
                rewards = new DReward();
            }

            // Skulls and prestige are added to whatever GetReward returned, and the grant is sent
            // at once, before any animation runs.
            rewards.AddItem(new DItem((eItemID.bounty_skull_1)), gmTurret.GetSkullCount());
            rewards.AddItem(new DItem((eItemID.prestigePoint)), gmTurret.GetPrestigePointReward());

            User.Me.Inventory.AddReward(rewards, 0, 0,
                   new ResponseMsg.dOnSuccess(User.Me.Inventory.OnAddRewardSuccess),
                   new System.Action<string>(User.Me.Inventory.OnAddRewardFailed),
                   eRewardType.Turret);
        }
        else
        {
            goFailed.SetActive(true);
            go_score_anim = goFailedAnim;
        }

        // refresh
        RefreshMissions();

        // Kept hidden while base.Show runs, then shown again after it finishes.
        go_score_anim.SetActive(false);

        yield return base.Show(values);
        inputEnabled = false;

        go_score_anim.SetActive(true);
        Vector3 scorePos = go_score_anim.transform.position;
        // Only x and y are zeroed in world space; z is kept so the badge's depth is preserved
        // while it moves from the centre to its parent's position.
        scorePos.x = scorePos.y = 0;
        go_score_anim.transform.position = scorePos;
        yield return new WaitForSeconds(0.15f);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_02);        

        // animate score   
        yield return GUIAnimation.PlayAnim(go_score_anim, go_score_anim.transform.position, go_score_anim.transform.parent.position, 10f, Space.World);
        yield return GUIAnimation.PlayShake(go_score_anim, 5f, 10f);

        // animate missions
        yield return AnimateMissions();

        // spawn crate
        yield return crateReward.IE_ShowReward(rewards);
                
        // refresh topbar
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshParams();
        }

        // animate notification
        GUI_2D.Instance.guiNotification.ShowNotifications();

        // Input comes back only after the badge, mission and crate animations have all finished.
        inputEnabled = true;

        if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera())
            SoundManager.Instance.StopAll3D();
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_restart)
            {
                GUI_2D.Instance.StartCoroutine(OnRestart());
            }
        }
    }
    
    /// <summary>
    /// Sets each row's content and completion state, then hides the row so AnimateMissions can
    /// reveal it; it does nothing while gmTurret is null.
    /// </summary>
    public void RefreshMissions()
    {
        // update labels
        if (gmTurret != null)
        {
            for (int i = 0; i < missions.Length; i++)
            {

                missions[i].Refresh(gmTurret, i);
                missions[i].SetCompleted(gmTurret.IsMissionFinished(i));
                missions[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Waits 0.25 s before each row, so three rows take 0.75 s; each row plays the complete or
    /// failed clip according to its mission.
    /// </summary>
    public IEnumerator AnimateMissions()
    {
        // animate
        for (int i = 0; i < missions.Length; i++)
        {
            yield return new WaitForSeconds(0.25f);
            missions[i].gameObject.SetActive(true);
            missions[i].GetComponent<Animation>().Play(gmTurret.IsMissionFinished(i) ? ANIM_COMPLETED : ANIM_FAILED);
        }
    }

    /// <summary>
    /// Closes this screen, destroys the game logic, shows the loading screen and switches to the
    /// garage level; it only acts while input is enabled.
    /// </summary>
    public IEnumerator OnBackToMenu()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // animate notification
            GUI_2D.Instance.guiNotification.CloseNotification();

            // close
            yield return GUI_2D.Instance.CloseIE<GUI_Results_Turret>();

            CGame.Instance.DestroyGamelogic();

            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();

            CGame.SetLevel(eLevel.Garage);
        }
    }

    /// <summary>
    /// Clears input first so repeat taps are ignored, then cross-fades and closes. The restart
    /// coroutine runs on CGame, so it does not depend on this screen staying active.
    /// </summary>
    public IEnumerator OnRestart()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // animate notification
            GUI_2D.Instance.guiNotification.CloseNotification();

            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Results_Turret>();

            CGame.Instance.StartCoroutine(CGame.Instance.RestartGame());
        }
    }
}
