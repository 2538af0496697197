/*
 * Popup that previews up to two features the player will unlock after the current mission level.
 * Show blanks both slots, then walks upward from the next level, asking GetVehicles, GetWeapons
 * and GetGameMode what each level unlocks in the fixed tier. It hands each find to SetNewFeature,
 * which spawns an icon and fills that slot's labels. The walk stops once both slots are used or
 * after 100 levels. If nothing was found the popup closes itself after its show animation;
 * otherwise Update watches for the close button while input is enabled and runs OnClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_ComingSoonPopup : GUI_Base {

    public GameObject go_anim;
    public Transform btn_close;

    public Transform go_newFeature1;
    public Transform go_newFeature2;

    public TextMesh lbl_actual;
    public TextMesh lbl_soon1;
    public TextMesh lbl_soon2;
    public TextMesh lbl_unlock1;
    public TextMesh lbl_unlock2;
    public TextMesh lbl_top1;
    public TextMesh lbl_top2;
    public TextMesh lbl_bottom1;
    public TextMesh lbl_bottom2;

    public GUI_MapButton_NewFeature p_MapMission_NewFeature;

    /// <summary>
    /// Always tier1, since nothing in this class reassigns it; every lookup and the level label use
    /// this tier.
    /// </summary>
    private eTier tier = eTier.tier1;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        inputEnabled = false;

        // Both slots are blanked first, so a slot the search leaves unfilled shows empty top and
        // bottom text and an unlock label of 0.
        SetNewFeature(eNewFeatureOnLevel.none, 0, 0, "", "");
        SetNewFeature(eNewFeatureOnLevel.none, 1, 0, "", "");
        lbl_actual.SetText("" + User.ActualMissionLevel[tier]);
        int slot = 0;
        int level = User.ActualMissionLevel[tier] + 1;
        int levelsSearched = 0;
        // At most two slots and 100 levels. One level can fill both slots: a level with both a
        // vehicle and a weapon ends the loop after a single pass.
        while (slot < 2 && levelsSearched < 100)
        {
            levelsSearched++;
            List<eVehicle> vehicles = GetVehicles(tier, level);
            List<ePartType> weapons = GetWeapons(tier, level);
            List<int> gameModes = GetGameMode(tier, level);

            if (vehicles.Count > 0)
            {
                string top = "New Vehicle!";
                // Only the first vehicle of the level is used, in the order of VehicleDatas.datas.
                // A vehicle not matched by the switch below fills no slot, and the search goes on.
                string bottom = VehicleDatas.GetVehicleDatas((int)vehicles[0]).Name();
                if (bottom != null)
                {
                    switch (vehicles[0])
                    {
                        case eVehicle.mustang:
                            // Vehicle and weapon unlocks are labelled with level + 1, game modes
                            // with level itself. With actual level 5, a mustang found at level 6
                            // is shown as unlocking at 7.
                            SetNewFeature(eNewFeatureOnLevel.mustang, slot++, level + 1, top, bottom);
                            break;
                        case eVehicle.hotrod:
                            SetNewFeature(eNewFeatureOnLevel.hotrod, slot++, level + 1, top, bottom);
                            break;
                        case eVehicle.pickup:
                            SetNewFeature(eNewFeatureOnLevel.pocapu, slot++, level + 1, top, bottom);
                            break;
                        case eVehicle.camaro:
                            SetNewFeature(eNewFeatureOnLevel.camaro, slot++, level + 1, top, bottom);
                            break;
                    }
                }
            }

            // The slot < 2 check stops a level's second or third find from indexing past the two
            // slots.
            if ((weapons.Count > 0) && (slot < 2))
            {
                string top = "New Weapon!";
                string bottom = WeaponDatas.GetDatas(weapons[0]).Name();
                if (bottom != null)
                {
                    switch (weapons[0])
                    {
                        case ePartType.weapon_rifle:
                            SetNewFeature(eNewFeatureOnLevel.rifle_01, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_rifle_02:
                            SetNewFeature(eNewFeatureOnLevel.rifle_02, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_rifle_03:
                            SetNewFeature(eNewFeatureOnLevel.rifle_03, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_shotgun:
                            SetNewFeature(eNewFeatureOnLevel.shotgun_01, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_shotgun_02:
                            SetNewFeature(eNewFeatureOnLevel.shotgun_02, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_shotgun_03:
                            SetNewFeature(eNewFeatureOnLevel.shotgun_03, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_minigun:
                            SetNewFeature(eNewFeatureOnLevel.mg_01, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_minigun_02:
                            SetNewFeature(eNewFeatureOnLevel.mg_02, slot++, level + 1, top, bottom);
                            break;
                        case ePartType.weapon_minigun_03:
                            SetNewFeature(eNewFeatureOnLevel.mg_03, slot++, level + 1, top, bottom);
                            break;
                    }
                }
            }

            if ((gameModes.Count > 0) && (slot < 2))
            {
                // gameModes holds level IDs, so the first one is looked up again to get its
                // GameMode name and mode.
                GameMode gameMode = MissionSystem.GetLevel(tier, gameModes[0]);
                string bottom = gameMode.Name;
                switch (gameMode.LevelMode)
                {
                    case eLevelMode.explore:
                        SetNewFeature(eNewFeatureOnLevel.explore, slot++, level, "New Explore Location!", bottom);
                        break;
                    case eLevelMode.endurance:
                        SetNewFeature(eNewFeatureOnLevel.endurance, slot++, level, "New Endurance Mode!", bottom);
                        break;
                    case eLevelMode.challenge:
                        SetNewFeature(eNewFeatureOnLevel.challenge, slot++, level, "New Challenge!", bottom);
                        break;
                }
            }

            level++;
        }

        yield return GUI_2D.Instance.StartCoroutine(base.Show());

        // A search that filled no slot closes the popup at once; OnClose does this only while
        // inputEnabled is true.
        if (slot == 0)
            GUI_2D.Instance.StartCoroutine(OnClose());
    }



    /// <summary>
    /// Fills display slot 0 or 1; any other index throws when the lists below are indexed. With f
    /// set to none no icon is spawned, but the labels are still written.
    /// </summary>
    private void SetNewFeature (eNewFeatureOnLevel f, int slot, int userLevel, string top, string bottom)
    {
        List<Transform> go_f = new List<Transform>()
        {
            go_newFeature1, go_newFeature2
        };

        List<TextMesh> lbl_soon = new List<TextMesh>()
        {
            lbl_soon1, lbl_soon2
        };

        List<TextMesh> lbl_unlock = new List<TextMesh>()
        {
            lbl_unlock1, lbl_unlock2
        };

        List<TextMesh> lbl_t = new List<TextMesh>()
        {
            lbl_top1, lbl_top2
        };

        List<TextMesh> lbl_b = new List<TextMesh>()
        {
            lbl_bottom1, lbl_bottom2
        };

        // Each call with a real feature instantiates a new icon under the slot's anchor, places it
        // at the anchor's origin and gives it the feature to show.
        if (f != eNewFeatureOnLevel.none)
        {
            GUI_MapButton_NewFeature newButton = Instantiate(p_MapMission_NewFeature);
            newButton.transform.SetParent(go_f[slot], false);
            newButton.transform.localPosition = Vector3.zero;
            newButton.Init(f);
        }

        // Shows "Coming soon" when the unlock is at most three levels above the actual level. With
        // actual 5 and userLevel 8, 5 > 4 gives "Coming soon"; with userLevel 9, 5 > 5 is false
        // and gives "Later".
        lbl_soon[slot].SetText((User.ActualMissionLevel[tier] > (userLevel - 4)) ? "Coming soon" : "Later");
        lbl_unlock[slot].SetText("" + userLevel);
        lbl_t[slot].SetText(top);
        lbl_b[slot].SetText(bottom);
    }

    /// <summary>
    /// Linear scan of all vehicle data for entries unlocked exactly at this level and tier; an
    /// empty list means nothing unlocks there. GetWeapons and GetGameMode follow the same pattern
    /// over their own tables.
    /// </summary>
    private List<eVehicle> GetVehicles(eTier tier, int level)
    {
        List<eVehicle> v = new List<eVehicle>();
        foreach (VehicleDatas data in VehicleDatas.datas)
        {
            if ((data.requiredLevelId == level) && (data.tier == tier))
            {
                v.Add((eVehicle)data.vehicleID);
            }
        }
        return v;
    }

    private List<ePartType> GetWeapons(eTier tier, int level)
    {
        List<ePartType> v = new List<ePartType>();
        foreach (WeaponDatas data in WeaponDatas.datas)
        {
            if ((data.requiredLevelId == level) && (data.requiredTier == tier))
            {
                v.Add((ePartType)data.partID);
            }
        }
        return v;
    }

    private List<int> GetGameMode(eTier tier, int level)
    {
        List<int> v = new List<int>();
        foreach (GameMode data in MissionSystem.MissionLevels)
        { 
            if ((data.RequiredLevel == level) && (data.RequiredTier == tier))
            {
                v.Add(data.levelID);
            }
        }
        return v;
    }

    protected override void Update()
    {
        base.Update();
        // Taps are ignored while inputEnabled is false, which Show sets before it fills the slots.
        if ((GUI_2D.Instance.tappedObject != null) && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
                GUI_2D.Instance.StartCoroutine(OnClose());
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShowAnim_TOP(go_anim));
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayHideAnim_TOP(go_anim));
    }

    /// <summary>
    /// Clearing inputEnabled before yielding keeps a second tap from starting another close while
    /// the first one runs.
    /// </summary>
    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_ComingSoonPopup>());
        }
    }
}
