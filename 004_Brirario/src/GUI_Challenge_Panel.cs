/*
 * Fills one challenge card from a GMChallenge and starts that mode when the card is tapped.
 * Refresh sets the name, difficulty, lock state, live-ops countdown, restriction display, car
 * count, background and rewards. The restriction is shown either as a single car image, loaded
 * asynchronously into OnVehicleImageLoaded, or as a tier sprite. Update redraws the countdown each
 * frame, and OnStart opens car selection only for unlocked modes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirario.Game.VehicleManaging;

public class GUI_Challenge_Panel : MonoBehaviour
{
    /// <summary>
    /// Read by GUI_Challenge.ScrollToActual to find the card to scroll to.
    /// </summary>
    [System.NonSerialized]
    public  bool            IsActual;

    public int          LevelID
    {
        // Is -1 until Refresh assigns a game mode.
        get { return gameMode != null ? gameMode.levelID : -1; }
    }

    public Transform    btnBgr;
    public TextMesh     lblName;
    public TextMesh     lblLockInfo;
    public TextMesh     lbl_carcount;
    public TextMesh     lbl_diffuculty;
    public MeshRenderer bgr_image;
    public GameObject   goLocked;
    public GameObject   goDuration;
    public TextMesh     lblDuration;
    public  Animation   animUnlock;

    [Header("Rewards")]
    public List<TextMesh> reward_count;
    public List<ZZSprite> reward_sprite;
    public List<TextMesh> prestige_count;


    [Header("Restriction")]
    public GameObject goRestrictionTier;
    public ZZSprite   zz_cartier;
    public GameObject goLoading;
    public GameObject goRestrictionCar;
    public MeshRenderer msh_car;



    public  List<GameObject> stars  = new List<GameObject>();

    private GMChallenge     gameMode;
    private LiveOpsDatas    liveOpsData;

    /// <summary>
    /// First allowed car ID, or 0 when the mode has no car restriction.
    /// </summary>
    private int             onlyOneVehicleID;

    public void Refresh(GMChallenge gm, int idx, bool isJustUnlocked)
	{
        gameMode                    = gm;
        onlyOneVehicleID            = 0;

        // difficulty indexes both the name array and the color array, so it must be in range for
        // each of them.
        lbl_diffuculty.SetText(GMChallenge.levelNames[gm.difficulty], eFont .Font1);
        lbl_diffuculty.color        = CGame.Instance.storage.challengeDifficultyTextColors[gm.difficulty];
        // Numbering starts at 1, so idx 0 gives "1. " followed by the name.
        lblName.SetText((idx + 1) + ". " + gameMode.Name, eFont.Font1);

        // isJustUnlocked forces the locked look even when the mode is unlocked.
        bool locked = (gameMode.IsUnlocked () == false || isJustUnlocked);

        goLocked.SetActive (locked);

        if (lblLockInfo != null)
        {
            lblLockInfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage", (int)gameMode.RequiredTier, gameMode.RequiredLevel), eFont.Font1);
        }

        // The live-ops key is the level ID minus the game-mode offset.
        liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.challenge, gm.levelID - gm.LEVELID_GAMEMODE_OFFSET);
        // The countdown shows only on unlocked cards whose live-ops entry is active at server
        // time; the label text is set even when it is hidden.
        bool isTimedGamemode    = !locked && LiveOpsDatas.IsActiveNow(liveOpsData, ServerCommunication.Instance.GetServerTime());
        goDuration.SetActive(isTimedGamemode);
        lblDuration.SetText(LiveOpsDatas.GetDuration(liveOpsData, ServerCommunication.Instance.GetServerTime()), eFont.Font1);

        List<eTier>     availableTiers  = gameMode.GetAvailableTiers();
        List<int>       availableCars   = gameMode.GetAvailableCarIDs();


        // Any non-empty car list counts, and only its first car is shown.
        bool    hasOnlyOneCar = (availableCars != null && availableCars.Count > 0);

        if (hasOnlyOneCar)
        {
            onlyOneVehicleID            = availableCars[0];
            goRestrictionCar.SetActive(false);
            goRestrictionTier.SetActive(false);

            goLoading.SetActive(true);

            // Loads a 256 image of the car with no parts and no caching; the loading indicator
            // stays on until the callback runs.
            GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(onlyOneVehicleID, new List<DPart>(), 256, VehicleImageLoader.eVehicleSource.Opponent, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.None));


        }
        else
        {
            goLoading.SetActive(false);

            goRestrictionCar.SetActive(false);
            goRestrictionTier.SetActive(true);

            // This branch reads availableTiers[0], so the tier list must not be empty; the sprite
            // is set only when tier data is found.
            TierData        tierData   = CGame.Instance.storage.GetTierData(availableTiers[0]);

            if (tierData != null)
            {
                zz_cartier.Set(tierData.spriteId);
            }
        }

        // The count covers the user's cars in the available tiers, whichever restriction branch
        // ran.
        List<VehicleDatas>    vehicles    = User.Me.GetAvailableCarsForTier(availableTiers, true);
        lbl_carcount.SetText(string.Empty + vehicles.Count, eFont .Font1);

        bgr_image.material.mainTexture = Resources.Load<Texture2D>(gm.GetTexturePath());

        // Every star is hidden, and nothing in Refresh turns one back on.
        stars.ForEach(s => { s.gameObject.SetActive(false); });

        List<DReward>   rewards = gm.GetRewards();
        // Each reward index i reads reward_sprite, reward_count, prestige_count and prestigePoints
        // at the same position, so each of them needs at least as many entries as there are
        // rewards.
        for (int i = 0; i < rewards.Count; i++)
        {
            GUI_2D.Instance.SetRewardGUI(rewards[i].GetFirstItem().Key, rewards[i].GetFirstItem().Value, reward_sprite[i], reward_count[i]);
            prestige_count[i].SetText("+" + Util.FormatCash(gm.task.prestigePoints[i], false), eFont.Font1);
        }

	}

    private void OnVehicleImageLoaded(Sprite sp)
    {
        msh_car.material.shader         = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
        msh_car.material.mainTexture    = sp.GetTextureRGB();

        goLoading.SetActive(false);
        goRestrictionCar.SetActive(true);
    }

    void    Update()
    {
        // Redraws every frame once Refresh has found live-ops data.
        if (liveOpsData != null)
        {
            lblDuration.SetText(LiveOpsDatas.GetDuration(liveOpsData, ServerCommunication.Instance.GetServerTime()), eFont.Font1);
        }
    }
	
    public  IEnumerator PlayUnlockAnim()
    {
        if(animUnlock != null)
        {
            // Waiting for the clip's length lets a yielding caller resume after the animation has
            // played.
            float   len     = animUnlock.GetClip("GUI_Challenge_Unlock_Card").length;
            animUnlock.Play("GUI_Challenge_Unlock_Card");
            yield return new WaitForSeconds(len);
        }
    }

    public IEnumerator OnStart()
    {
        // Locked modes do nothing; otherwise the mission level is stored and the tiers added
        // before the popup opens with this mode.
        if (gameMode.IsUnlocked())
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            User.Me.SetActualMissionLevel(eTier.gm_challenge, gameMode.levelID, true);
            User.Me.AddTiersToBulk();

            yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode);
        }
    }
}
