/*
 * Fills one tier-selection card, either a story chapter or a vehicle series, and reacts to its
 * buttons. For tiers from veh_1 upwards, Refresh reads the vehicle at tier minus eTier.vehicle and
 * shows the lock when the user does not own it. It then loads the vehicle image from disk cache
 * into OnVehicleImageLoaded. For chapters it uses the stored TierData for texture and sprite, and
 * counts the cars allowed there. OnBgr opens GUI_Story_Tier for this tier, while OnLocked only
 * acts for vehicle tiers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Brirario.Game.VehicleManaging;

public class GUI_Story_Tier_Panel : MonoBehaviour
{
    public eTier tier;

    public TextMesh lbl_title;
    public TextMesh lbl_desc;
    public TextMesh lbl_carcount;
    public TextMesh lbl_progress;
    public GameObject go_locked;
    public TextMesh lbl_lockinfo;
    public MeshRenderer bgTexture;

    public Transform btnBgr;
    public Transform btnLocked;

    [Header("Restriction")]
    public GameObject goRestrictionTier;
    public ZZSprite zz_cartier;

    public GameObject goRestrictionCar;
    public MeshRenderer msh_car;
    public GameObject goLoading;

    public void Refresh()
    {
        if (tier >= eTier.veh_1)
        {
            int vehicleIndex = tier - eTier.vehicle;
            //vehicle
            VehicleDatas vehicle = VehicleDatas.GetVehicleDatas(vehicleIndex);
            if (vehicle != null)
            {
                lbl_title.SetText(vehicle.Name() + " series");
                lbl_desc.SetText(string.Empty);
                if (go_locked != null)
                {
                    go_locked.SetActive(!User.Me.Inventory.HasVehicle(vehicle.vehicleID));
                }

                // A vehicle series shows its vehicle's tier and requiredLevelId as the unlock
                // requirement. The label is only set when that tier has stored data and the label
                // exists.
                sUnlockTier tierUnlock = new sUnlockTier();
                tierUnlock.tier = vehicle.tier;
                tierUnlock.levelID = vehicle.requiredLevelId;

                var unlockTierData = CGame.Instance.storage.GetTierData(tierUnlock.tier);
                if (unlockTierData != null)
                {
                    if (lbl_lockinfo != null)
                        lbl_lockinfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage2", (int)tierUnlock.tier, tierUnlock.levelID));
                }


                int levelCount = MissionSystem.GetLevelCountInTier(tier);
                // Shows the current level number minus one over the tier's level count, so current
                // level 4 of 12 reads "3/12".
                int actual = User.Me.GetActualmissionLevel(tier) - 1;
                lbl_progress.SetText(actual + "/" + levelCount);

                lbl_carcount.SetText("1");
                goRestrictionCar.SetActive(false);
                goRestrictionTier.SetActive(false);
                // The loading indicator stays on until the image callback switches to the car
                // view.
                goLoading.SetActive(true);

                GUI_2D.Instance.StartCoroutine(VehicleImageLoader.Load(vehicleIndex, User.Me.Inventory.GetParts(vehicleIndex), 256, VehicleImageLoader.eVehicleSource.Player, OnVehicleImageLoaded, VehicleImageLoader.eCacheMode.OnlyDisk));
            }
        }
        else
        {
            TierData tierData = CGame.Instance.storage.GetTierData(tier);
            if (tierData != null)
            {
                lbl_title.SetText(RC4.LocalizeFormatted("LBL_chapter_short", (int)tier));

                if (go_locked != null)
                {
                    go_locked.SetActive(!User.Me.IsTierAvalilable(tier));
                }

                // A chapter's unlock requirement comes from User.GetUnlockTier, not from a
                // vehicle.
                sUnlockTier tierUnlock = User.GetUnlockTier(tier);

                var unlockTierData = CGame.Instance.storage.GetTierData(tierUnlock.tier);
                if (unlockTierData != null)
                {
                    if (lbl_lockinfo != null)
                        lbl_lockinfo.SetText(RC4.LocalizeFormatted("LBL_chapter_stage2", (int)tierUnlock.tier, tierUnlock.levelID));
                }
                int levelCount = MissionSystem.GetLevelCountInTier(tier);
                int actual = User.Me.GetActualmissionLevel(tier) - 1;
                lbl_progress.SetText(actual + "/" + levelCount);

                List<VehicleDatas> availableCars = User.Me.GetAvailableCarsForTier(new List<eTier>() { tier }, true); // show restrictions
                lbl_carcount.SetText(availableCars.Count.ToString());
                bgTexture.material.mainTexture = tierData.GetTexture();

                goRestrictionCar.SetActive(false);
                goRestrictionTier.SetActive(true);

                zz_cartier.Set(tierData.spriteId);

            }
        }
    }

    /// <summary>
    /// Completes the tierUnlock tutorial step before cross-fading into this tier's level map.
    /// </summary>
    public IEnumerator OnBgr()
    {
        MenuTutorial.Complete(MenuTutorial.eID.tierUnlock, true);
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(tier);
    }

    public IEnumerator OnLocked()
    {
        if (tier >= eTier.veh_1)
        {
            int vehicleID = tier - eTier.vehicle;
            // Builds a vehicle record with only the id and an empty socket dictionary, just enough
            // for the popup.
            DVehicle cardata = new DVehicle(vehicleID, 0, 0, 0, new Dictionary<int, DSocketable>());
            yield return GUI_2D.Instance.ShowIE<GUI_NeedCarForCarSeriesPopup>(cardata);
        }
    }

    /// <summary>
    /// A null sprite leaves the loading indicator showing. When the lock overlay is active, the
    /// second shader with contrast 0.7 replaces the first.
    /// </summary>
    private void OnVehicleImageLoaded(Sprite sp)
    {
        if (sp != null)
        {
            msh_car.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
            msh_car.material.mainTexture = sp.GetTextureRGB();
            if (go_locked != null && go_locked.activeSelf)
            {
                msh_car.material.shader = Shader.Find("GardeMex/Greyscale_AlphaBlended_NoSplit");
                msh_car.material.SetFloat(ShProperties._Contrast, 0.7f);
            }
            goLoading.SetActive(false);
            goRestrictionCar.SetActive(true);
        }
    }
}
