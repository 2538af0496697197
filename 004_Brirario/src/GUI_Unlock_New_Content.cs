/*
 * Shows a pop-up that announces newly unlocked content. Show takes an item and an integer value,
 * picks the icon, title and description for that item kind, then runs the base show and an
 * optional unlock animation, and waits until the window is hidden. Vehicle and weapon images
 * arrive later through loader coroutines started on GUI_2D.Instance, and their callbacks set the
 * icon's material. Every kind except vehicle, weapon and bountyReward also registers the item
 * through GUI_MainMenu.AddJustUnlockedItem. Update polls the tapped object each frame and, once
 * Show has enabled input, starts OnOk or OnShowMe, which both close the window through GUI_2D.
 */
using Brirario.Game.VehicleManaging;
using Brirario.Game.WeaponManaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Unlock_New_Content : GUI_Base
{
    public Transform                btn_ok;
    public Transform                btn_show_me;
    public TextMesh                 lbl_title;
    public TextMesh                 lbl_desc;
    /// <summary>
    /// The go object of each entry is deactivated at the start of Show.
    /// </summary>
    public List<CompReward>         rewards;

    public Animation                animShow;
    public Animation                animUnlock;

    private Level                   _newLevel;

    /// <summary>
    /// Renderer-backed object that displays vehicle or weapon images. Its material shader and
    /// textures are replaced by the image-loaded callbacks.
    /// </summary>
    public GameObject               icon;
    /// <summary>
    /// Badge sprite used by the mode and feature branches. Each of those branches places it at z
    /// -0.1 and scales it to 200 by 200.
    /// </summary>
    public ZZSprite                 zzIcon;

    /// <summary>
    /// The first Show argument. Its ItemID selects the branch, and value is read differently per
    /// kind: as a vehicle id, a weapon id, a level id or a tier.
    /// </summary>
    private DItem                   item;
    private int                     value;

    /// <summary>
    /// Set to true by the branches that announce a new mode, by PVP and guild, and by a tier whose
    /// data was found.
    /// </summary>
    private bool                    needToAdd = false;

    public override IEnumerator Show(params object[] values)
    {
        // Kept inactive while the labels and icons are configured.
        gameObject.SetActive(false);

        // Routes the base close action through the same OnOk routine that the OK button uses.
        OnCloseAction = OnOk;
        // Input stays blocked until the show and unlock animations at the end of Show have
        // finished. Update and both button handlers check this flag.
        inputEnabled = false;


        // Each branch re-enables the labels after setting its text. The tier branch does so only
        // when its data is found, and bountyReward leaves them hidden.
        lbl_title.gameObject.SetActive(false);
        lbl_desc.gameObject.SetActive(false);

        // values must hold at least two entries, a DItem and then a boxed int. Any other types
        // make these casts throw.
        item                    = (DItem)values[0];
        value                   = (int)values[1];

        rewards.ForEach(comp => 
        {
            comp.go.SetActive(false);
        });

        // Both icon kinds start hidden, so only the one a branch turns on is shown. The vehicle
        // icon is turned on later by its load callback.
        icon.SetActive(false);
        zzIcon.gameObject.SetActive(false);
        switch (item.ItemID)
        {
            case eItemID.vehicle:
                // The image is requested at size 256 from the player source, with an empty part
                // list and disk-only caching. The coroutine runs on GUI_2D.Instance because this
                // GameObject is inactive at this point, and Unity cannot start coroutines on an
                // inactive object.
                GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(value, 
                                                                       new List<DPart>(), 
                                                                       256, 
                                                                       VehicleImageLoader.eVehicleSource.Player, 
                                                                       new Action<Sprite>(OnVehicleImageLoaded),
                                                                       VehicleImageLoader.eCacheMode.OnlyDisk));

                VehicleDatas data =
                    VehicleDatas.GetVehicleDatas(value);
                // When no vehicle data exists, the title keeps whatever text it already had.
                if (data != null)
                {
                    // The localized format receives the name, prefixed by two spaces, as its {0}
                    // argument.
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_vehicle_title"), 
                                                    "  " + data.Name()));
                }
                lbl_desc.SetText(Localization.Localize("NEWCONTENT_vehicle_desc"));

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.weapon:
                // The weapon icon is activated at once. The callback only swaps its material once
                // the image has loaded.
                icon.SetActive(true);
                GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(value, new Action<Sprite>(OnWeaponImageLoaded)));

                WeaponDatas data2 = 
                    WeaponDatas.GetDatas(value);
                if (data2 != null)
                {
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_weapon_title"), 
                                                    "  " + data2.Name()));
                }

                lbl_desc.SetText(Localization.Localize("NEWCONTENT_weapon_desc"));
                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.gameMode_challenge:
                // Registers the unlock with the main menu.
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_Challenge_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);


                // Because this flag is true, the generic new-mode title with the localized
                // challenge label is used and the description is set empty.
                var useNewModeTitle = true;
                GameMode challengerMode = MissionSystem.GetLevel(eTier.gm_challenge, value);

                if (useNewModeTitle)
                {
                    needToAdd = true;
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), 
                                                    "  " + Localization.Localize("LBL_challenge")));
                    lbl_desc.SetText(string.Empty);
                }
                else
                {
                    lbl_title.SetText(Localization.Localize("NEWCONTENT_challenge_title"));
                    if(challengerMode != null)
                    {
                        lbl_desc.SetText(challengerMode.Name);
                    }
                }

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.gameMode_endurance:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);              
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_Tournament_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                // The first unlocked endurance mode is compared with value. For example, if its
                // levelID is 3 and value is 3, the mode itself is new and gets the new-mode title.
                // If value is 5, the endurance title is shown instead, with level 5's name as the
                // description.
                GameMode lastEnduranceMode =
                    MissionSystem.GetFirstUnlockedGameMode(eLevelMode.endurance);
                // With no unlocked endurance mode, an error is logged and newm is false.
                if(lastEnduranceMode == null)
                {
                    Debug.LogError("Itt valami gond van... szolj Bencenek");
                }
                ;
                var newm = (lastEnduranceMode != null) &&
                           (lastEnduranceMode.levelID == value);
                GameMode mode = MissionSystem.GetLevel(eTier.gm_endurance, value);

                if (newm)
                {
                    needToAdd = true;
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), 
                                                    "  " + Localization.Localize("LBL_endurance")));
                    lbl_desc.SetText("" + mode.Name);
                }
                else
                {
                    lbl_title.SetText(Localization.Localize("NEWCONTENT_endurance_title"));
                    if(mode != null)
                        lbl_desc.SetText(mode.Name);
                }

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.gameMode_turret:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_turret_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                // Same comparison as the endurance branch, here against the first unlocked turret
                // mode.
                GameMode lastTurretMode =
                    MissionSystem.GetFirstUnlockedGameMode(eLevelMode.turret);
                if(lastTurretMode == null)
                {
                    Debug.LogError("Itt valami gond van... szolj Bencenek");
                }
                ;
                var newm2 = (lastTurretMode != null) &&
                            (lastTurretMode.levelID == value);
                GameMode mode2 = MissionSystem.GetLevel(eTier.gm_turret, value);

                if (newm2)
                {
                    needToAdd = true;
                    // Unlike the other mode branches, this title inserts the literal text TURRET
                    // instead of a localized label.
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), "  " + "TURRET"));
                    lbl_desc.SetText("" + mode2.Name);
                    
                }
                else
                {
                    lbl_title.SetText(Localization.Localize("NEWCONTENT_turret_title"));
                    if (mode2 != null)
                        lbl_desc.SetText(mode2.Name);
                }

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.gameMode_pvp:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_pvp_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);
              
                    // PVP is always treated as a brand-new mode, with no level comparison.
                    needToAdd = true;
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), "  " + "PVP"));
                    lbl_desc.SetText(string.Empty);

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.guild:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_turret_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                needToAdd = true;
                lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), "  " + "GUILD"));
                lbl_desc.SetText(string.Empty);

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.gameMode_explore:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_Scavenge_badge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                // Same first-unlocked comparison as endurance. A match means explore mode itself
                // has just been unlocked.
                var newm3 = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.explore).levelID == value;
                GameMode mode3 = MissionSystem.GetLevel(eTier.gm_explore, value);

                if (newm3)
                {
                    needToAdd = true;
                    lbl_title.SetText(string.Format(Localization.Localize("NEWCONTENT_newmode_title"), 
                                                    "  " + Localization.Localize("LBL_explore")));
                    lbl_desc.SetText("" + mode3.Name);
                }
                else
                {
                    lbl_title.SetText(Localization.Localize("NEWCONTENT_explore_title"));
                    if (mode3 != null)
                        lbl_desc.SetText(mode3.Name);
                }

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;
            case eItemID.tier:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);
                // value is cast to eTier to look up the tier's data.
                TierData data33                  = CGame.Instance.storage.GetTierData((eTier)value);
                // The title, description and sprite are set only when tier data exists. Otherwise
                // the labels stay hidden.
                if (data33 != null)
                {
                    needToAdd = true;
                    lbl_title.SetText(RC4.Localize("NEWCONTENT_chapter_title"));
                    // The tier value is formatted as the chapter number. For example, value 2
                    // gives LBL_chapter_short formatted with 2.
                    lbl_desc.SetText(RC4.LocalizeFormatted("LBL_chapter_short", value));
                    zzIcon.Set(data33.spriteId);

                    lbl_title.gameObject.SetActive(true);
                    lbl_desc.gameObject.SetActive(true);
                }

                break;
            case eItemID.forge:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_forge);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                lbl_title.SetText(Localization.Localize("NEWCONTENT_forge_title"));
                lbl_desc.SetText(Localization.Localize("NEWCONTENT_forge_desc"));

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;

            case eItemID.bountySystem:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_skull_6);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                lbl_title.SetText(RC4.Localize("NEWCONTENT_bounty_title"));
                lbl_desc.SetText(string.Empty);

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);
                break;

            case eItemID.car_series:
                GUI_MainMenu.AddJustUnlockedItem(item, value);

                zzIcon.gameObject.SetActive(true);
                zzIcon.Set(ZZSpriteData.eZZSprite.icon_car_category_muscle);
                zzIcon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                zzIcon.transform.localScale = new Vector3(200f, 200f, 1f);

                lbl_title.SetText("Car series");
                lbl_desc.SetText(string.Empty);

                lbl_title.gameObject.SetActive(true);
                lbl_desc.gameObject.SetActive(true);

                break;
            // Nothing is configured for this kind, so all labels and icons stay hidden.
            case eItemID.bountyReward:

                break;
        }

        gameObject.SetActive(false);

        // Waits 0.33 seconds before handing over to base.Show.
        yield return new WaitForSeconds(0.33f);
        yield return base.Show();

        // The unlock animation is optional. If the component or the GUI_NewFeture_Unlocked clip is
        // missing, input is enabled without waiting.
        if (animUnlock != null)
        {
            AnimationClip clip = animUnlock.GetClip("GUI_NewFeture_Unlocked");

            if (clip != null)
            {
                animUnlock.Play(clip.name);
                // Waits the clip's full length so input opens only after it has played.
                yield return new WaitForSeconds(clip.length);
            }
        }

        inputEnabled = true;

        // Keeps this coroutine alive until the window is hidden, so a caller yielding on Show
        // waits for the pop-up to close.
        while (isShown)
            yield return 0;
    }

    /// <summary>
    /// Positions the icon from the sprite's offset and scale while keeping its current z. It then
    /// gives the renderer's material the alpha-split shader, with separate RGB and alpha textures.
    /// </summary>
    private void OnVehicleImageLoaded(Sprite sp)
    {
        icon.SetActive(true);
        icon.transform.localPosition   =  new Vector3(sp.offset.x, sp.offset.y, icon.transform.localPosition.z);
        icon.transform.localScale      =  new Vector3(sp.scale.x, sp.scale.y, 1f);

        Renderer rend   = icon.GetComponent<Renderer>();

        rend.material.shader            = Shader.Find("DorleVio/GUI/cgTransparentAlphablendedAlphaSplit");
        rend.material.mainTexture       = sp.GetTextureRGB();
        rend.material.SetTexture(ShProperties._Alpha, sp.GetTextureA());
    }
    /// <summary>
    /// Sets the same shader and textures as the vehicle callback, but leaves the icon's position,
    /// scale and active state as they are.
    /// </summary>
    private void OnWeaponImageLoaded(Sprite sp)
    {
        Renderer rend   = icon.GetComponent<Renderer>();

        rend.material.shader            = Shader.Find("DorleVio/GUI/cgTransparentAlphablendedAlphaSplit");
        rend.material.mainTexture       = sp.GetTextureRGB();
        rend.material.SetTexture(ShProperties._Alpha, sp.GetTextureA());
    }

    /// <summary>
    /// Each frame after base.Update, a tap is acted on only while inputEnabled is true. The handler
    /// coroutine runs on GUI_2D.Instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null &&
            inputEnabled == true)
        {
            if (GUI_2D.Instance.tappedObject == btn_ok)
            {
                GUI_2D.Instance.StartCoroutine(OnOk());
            }
            else
                if (GUI_2D.Instance.tappedObject == btn_show_me)
                {
                    GUI_2D.Instance.StartCoroutine(OnShowMe());
                }
        }
    }
    /// <summary>
    /// Plays the pop-up clip and waits for its length.
    /// </summary>
    public override IEnumerator PlayShowAnim()
    {
        float val = animShow.GetClip("GUI_NewFeture_PopUp_Show").length;
        animShow.Play("GUI_NewFeture_PopUp_Show");
        yield return new WaitForSeconds(val);
    }
    /// <summary>
    /// Clears inputEnabled before closing, so a second tap or close request does nothing. After the
    /// click sound it waits for GUI_2D to close the window, then calls ShowTopBar with null and
    /// false.
    /// </summary>
    private IEnumerator OnOk()
    {
        if (inputEnabled == true)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);

            GUI_2D.Instance.ShowTopBar(null, false);
        }
    }
    /// <summary>
    /// Runs the same steps as OnOk: it blocks input, plays the click sound, closes the window and
    /// calls ShowTopBar.
    /// </summary>
    private IEnumerator OnShowMe()
    {
        if (inputEnabled == true)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            yield return GUI_2D.Instance.CloseIE(this);

            GUI_2D.Instance.ShowTopBar(null, false);
        }
    }
}
