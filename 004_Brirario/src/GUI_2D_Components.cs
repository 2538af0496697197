/*
 * Fills the 2D GUI's sub-widgets from game data. RankingSlot turns one RankData into a leaderboard
 * row by finding named children under its root, toggling or filling each one it finds, and it can
 * then animate the score label it cached. CompRequirements shows the tier of a game mode.
 * CompRecommendations lazily creates upgrade and recommendation widgets and places them into a
 * limited set of layout slots. GUI_Tab records a page prefab name and parameters, and later loads,
 * shows and destroys that page; Set must come before ShowPage, as RankingSlot.Set must come before
 * AnimateScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUI_2d sub components
/// </summary>

[Serializable]
public class RankingSlot
{
    /// <summary>
    /// Root of the row; Set finds every part by child name under it and null-checks each lookup, so
    /// a renamed child silently leaves that part untouched.
    /// </summary>
    public GameObject go;
    /// <summary>
    /// Cached by Set only when a "lbl_value" child exists; AnimateScore writes to it and keeps the
    /// value from the last Set that found the label.
    /// </summary>
    TextMesh lblValue;
    [NonSerialized]
    public Transform btnBgr;
    /// <summary>
    /// Last data passed to Set; GetRankData and AnimateScore read it, and Set(null) clears it.
    /// </summary>
    RankData rankData;

    public RankingSlot()
    {
    }

    public RankData GetRankData()
    {
        return rankData;
    }

    /// <summary>
    /// A null entry hides the whole row and returns early. Otherwise every found child is
    /// refreshed. The level-up flag shows for ranks 1 to 3 below league 5, and the level-down flag
    /// for ranks above 12 above league 1, both only when scoreCount is exactly 15.
    /// </summary>
    public void Set(RankData data, int scoreCount)
    {
        rankData = data;

        if (data == null) 
        {
            btnBgr = null;
            go.SetActive(false);
            return;
        }
        
        go.SetActive(true);
        Transform goTest = null;
        
        // highlight if me
        if ((goTest = go.transform.Find("goMe")) != null)
            goTest.gameObject.SetActive(data.isMe);
        
        // header/footer ranking color
        if (!data.isMe)
        {
            // Odd/even stripes are toggled only for rows that are not the player's own, so the own
            // row keeps whatever stripe state it had; rank 3 shows goOdd, rank 4 shows goEven.
            if ((goTest = go.transform.Find("goOdd")) != null)
                goTest.gameObject.SetActive(data.rank%2 == 1);
                
            if ((goTest = go.transform.Find("goEven")) != null)
                goTest.gameObject.SetActive(data.rank%2 == 0);
        }
        
        // ranking no
        if ((goTest = go.transform.Find("lbl_rank")) != null)
            goTest.GetComponent<TextMesh>().SetText("#"+data.rank+".");
        
        // player name
        if ((goTest = go.transform.Find("lbl_name")) != null)
            goTest.GetComponent<TextMesh>().SetText(data.isMe? User.Me.GetFullName() : data.name);

        // player score
        if ((goTest = go.transform.Find("lbl_value")) != null)
        {
            // Kept for AnimateScore, which rewrites this same label frame by frame.
            lblValue = goTest.GetComponent<TextMesh>();
            lblValue.SetText(data.GetScoreString(data.score));
        }            
        
        // rewards
        if ((goTest = go.transform.Find("goCoin")) != null)
        {
            // With no rewards the coin object is hidden.
            goTest.gameObject.SetActive(false);
            // Each reward entry rewrites the same icon and label, so with several entries the one
            // enumerated last is what remains visible.
            if (data.rewards != null && data.rewards.Items != null)
            {       
                foreach(KeyValuePair<DItem, int> kv in data.rewards.Items)
                {
                    goTest.gameObject.SetActive(true);
                    GUI_2D.Instance.SetRewardGUI(kv.Key
                        , kv.Value
                        ,goTest.Find("icon").GetComponent<ZZSprite>()
                        ,goTest.Find("lbl_reward").GetComponent<TextMesh>());
                }
            }
        }
        
        // gold
        if ((goTest = go.transform.Find("goGold")) != null)
            goTest.gameObject.SetActive(false);
        
        // avatar
        if ((goTest = go.transform.Find("goAvatar")) != null)
        {
            // The player's own row takes the avatar of User.Me rather than the one stored in the
            // rank data.
            GUI_Avatar avatar = goTest.Find("GUI_Avatar").GetComponent<GUI_Avatar>();            
            avatar.Init(data.isMe? User.Me.AvatarID : data.avatarID);
        }
        
        // flag indicating next level move up
        if ((goTest = go.transform.Find("goLevelUp")) != null)
            goTest.gameObject.SetActive(data.leagueId < 5 && data.rank <= 3 && scoreCount==15);

        // flag indicating next level move down
        if ((goTest = go.transform.Find("goLevelDown")) != null)
            goTest.gameObject.SetActive(data.leagueId > 1 && data.rank > 12 && scoreCount==15);
        
        // background
        btnBgr = go.transform;
    }


    /// <summary>
    /// Coroutine that counts the score label from fromScore up to rankData.score over about one
    /// second of Time.deltaTime, and ends at once when there is no data or nothing changes. From
    /// 100 to 200, after 0.5 s the label shows GetScoreString(150). It only draws if Set cached the
    /// label.
    /// </summary>
    public IEnumerator AnimateScore(float fromScore)
    {       
        if (rankData == null || fromScore == rankData.score)
        {
            yield break;
        }

        Debug.Log("AnimateScore - " + fromScore + " - "+ rankData.score);

        if (lblValue != null)
        {
            float t=0;
            // t is advanced before use, so the last pass can exceed 1.0; Clamp01 keeps the shown
            // value from overshooting the target.
            while(t <= 1.0)
            {               
                t+= Time.deltaTime;
                // Checked again every frame because Set(null) can clear rankData while the
                // coroutine is still running.
                if (rankData!=null && lblValue != null)
                {
                    lblValue.SetText(rankData.GetScoreString(Mathf.Lerp(fromScore, rankData.score, Mathf.Clamp01( t ))));
                }       
                // Yields one frame per step.
                yield return 0;
            }
        }


    }
}

/// <summary>
/// Serialized references only; the shown code gives it no behavior.
/// </summary>
[Serializable]
public class CompReward
{
    public eItemID type;
    public int param;
    public GameObject go;
    public TextMesh lbl;
}

[Serializable]
public class CompRequirements
{
    public GameObject go;
    public TextMesh lbl;
    public TextMesh lbl_tier_title;
    public ZZSprite zzSprite;
    public MeshRenderer mshBgr;
    public Transform btn_showme;

    private GameMode gameMode;


    public CompRequirements(){}

    /// <summary>
    /// A null mode is ignored and leaves the previous display. When storage has no tier for
    /// gm.tier, the labels, sprite and background colour keep what they showed before.
    /// </summary>
    public void Refresh(GameMode gm)
    {
        if (gm == null) return;

        gameMode = gm;

        TierData tierData = CGame.Instance.storage.GetTierData(gm.tier);

        if (tierData != null)
        {
            lbl_tier_title.SetText(RC4.LocalizeFormatted("LBL_category", tierData.GetName()));           
            lbl.SetText(string.Format(Localization.Localize("LEVELINFO_requirement_desc"), Util.Colorize(tierData.GetName(), 2)));
            zzSprite.Set(tierData.spriteId);
            // Accessing .material gives this renderer its own material instance, so the tint does
            // not spread to other renderers sharing the asset.
            mshBgr.material.color = tierData.bgColor;
        }
    }
}

[Serializable]
public class CompRecommendations
{
    [Serializable]
    public class CompRecommendation
    {
        public RequirementType type;
        public GameObject go;
        public TextMesh lbl_need;
        public Transform btn;        
        public GameObject[] special;
        public Action OnBtn;
    }

    public GameObject go;
    public Transform[] recommendation_slots;
    public GameObject[] recommendation_empty;
    public List<CompRecommendation> compRecommendations;

    /// <summary>
    /// Their local positions are the layout slots, and the array length caps how many widgets
    /// Refresh can show at once.
    /// </summary>
    public GameObject[] recommendationParents;
    /// <summary>
    /// Prefab cloned twice in Init, once for the vehicle suggestion and once for the weapon
    /// suggestion.
    /// </summary>
    public GUI_Recommendation_Component pRecommendationComponent;
    private GUI_Recommendation_Component vehicleRecommendationComponent;
    private GUI_Recommendation_Component weaponRecommendationComponent;
    private GUI_Upgrade_Component upgrFuel, upgrArmor;
    private GUI_Upgrade_Component upgrReload, upgrDamage, upgrAmmo;
    private GameMode _gm;

    /// <summary>
    /// Can be called repeatedly: each widget is created only while its field is null, parented
    /// under go and hidden. Upgrade widgets call RefreshAfterUpgrade once upgraded, so the panel
    /// lays itself out again. Refresh calls this first, so calling it directly is optional.
    /// </summary>
    public void Init()
    {
        if (upgrFuel == null)
        {
            upgrFuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, this.go.transform);
            upgrFuel.OnUpgraded = RefreshAfterUpgrade;
            upgrFuel.gameObject.SetActive(false);
        }

        if (upgrArmor == null)
        {
            upgrArmor = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_armor, this.go.transform);
            upgrArmor.OnUpgraded = RefreshAfterUpgrade;
            upgrArmor.gameObject.SetActive(false);
        }

        if (upgrReload == null)
        {
            upgrReload = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_reload, this.go.transform);
            upgrReload.OnUpgraded = RefreshAfterUpgrade;
            upgrReload.gameObject.SetActive(false);
        }

        if (upgrDamage == null)
        {
            upgrDamage = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_damage, this.go.transform);
            upgrDamage.OnUpgraded = RefreshAfterUpgrade;
            upgrDamage.gameObject.SetActive(false);
        }

        if (upgrAmmo == null)
        {
            upgrAmmo = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.ammo, this.go.transform);
            upgrAmmo.OnUpgraded = RefreshAfterUpgrade;
            upgrAmmo.gameObject.SetActive(false);
        }

        if (vehicleRecommendationComponent == null)
        {
            vehicleRecommendationComponent = UnityEngine.Object.Instantiate(pRecommendationComponent, this.go.transform);
            vehicleRecommendationComponent.gameObject.SetActive(false);
        }

        if (weaponRecommendationComponent == null)
        {
            weaponRecommendationComponent = UnityEngine.Object.Instantiate(pRecommendationComponent, this.go.transform);
            weaponRecommendationComponent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills slots in a fixed order, with recIndex counting slots used. The vehicle group comes
    /// first (the vehicle suggestion, or else fuel then armor), followed by the weapon group (the
    /// weapon suggestion, or else damage, reload, ammo). With 3 slots, an unmet vehicle requirement
    /// and no weapon requirement, the vehicle goes to slot 0, damage to 1 and reload to 2, and ammo
    /// stays hidden.
    /// </summary>
    public void Refresh(GameMode gm)
    {
        if (gm == null) return;

        _gm = gm;
        Init();

        List<MissionRequirement> gmRequirements = _gm.GetMissionRequirements();
       
        // Upgrade widgets are refreshed before their HasRecommendation results are read below.
        upgrFuel.Refresh();
        upgrArmor.Refresh();
        upgrDamage.Refresh();
        upgrReload.Refresh();
        upgrAmmo.Refresh();

        // Suggestions are shown only in story (level) mode; the turret check can never fail once
        // the mode is level.
        if (gm.LevelMode == eLevelMode.level && gm.LevelMode != eLevelMode.turret)
        {
            int recIndex = 0;

            GameObject lastEnabledGameObject = null;

            MissionRequirement greq = gmRequirements.Find(r => { return r.rType == RequirementType.vehicle; });

            // The requirement counts as unmet when the selected vehicle differs from greq.param;
            // suggesting the vehicle then replaces its upgrade hints, which are hidden.
            if (greq != null && User.Me.SelectedVehicle != greq.param)
            {
                if (recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = vehicleRecommendationComponent.gameObject;
                    vehicleRecommendationComponent.Init(VehicleDatas.GetVehicleDatas((int)greq.param));
                    vehicleRecommendationComponent.gameObject.SetActive(true);
                    vehicleRecommendationComponent.transform.localPosition = recommendationParents[recIndex].transform.localPosition;
                    upgrFuel.gameObject.SetActive(false);
                    upgrArmor.gameObject.SetActive(false);
                    recIndex++;
                }
            }
            else
            {
                vehicleRecommendationComponent.gameObject.SetActive(false);

                // Each upgrade appears only when it has a recommendation and a slot is still free;
                // otherwise it is hidden.
                if (upgrFuel.HasRecommendation() && recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = upgrFuel.gameObject;
                    upgrFuel.gameObject.SetActive(true);
                    upgrFuel.transform.localPosition = recommendationParents[recIndex].transform.localPosition;

                    recIndex++;
                }
                else
                {
                    upgrFuel.gameObject.SetActive(false);
                }

                if (upgrArmor.HasRecommendation() && recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = upgrArmor.gameObject;
                    upgrArmor.gameObject.SetActive(true);
                    upgrArmor.transform.localPosition = recommendationParents[recIndex].transform.localPosition;

                    recIndex++;
                }
                else
                {
                    upgrArmor.gameObject.SetActive(false);
                }
            }

            MissionRequirement wreq = gmRequirements.Find(r => { return r.rType == RequirementType.weapon; });

            // Same rule as the vehicle group: a weapon mismatch shows the weapon suggestion and
            // hides all three weapon upgrades.
            if (wreq != null && User.Me.SelectedWeapon != wreq.param)
            {
                if (recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = weaponRecommendationComponent.gameObject;
                    weaponRecommendationComponent.Init(null, WeaponDatas.GetDatas((int)wreq.param));
                    weaponRecommendationComponent.gameObject.SetActive(true);
                    weaponRecommendationComponent.transform.localPosition = recommendationParents[recIndex].transform.localPosition;
                    upgrDamage.gameObject.SetActive(false);
                    upgrReload.gameObject.SetActive(false);
                    upgrAmmo.gameObject.SetActive(false);
                    recIndex++;
                }
            }
            else
            {
                weaponRecommendationComponent.gameObject.SetActive(false);

                if (upgrDamage.HasRecommendation() && recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = upgrDamage.gameObject;
                    upgrDamage.gameObject.SetActive(true);
                    upgrDamage.transform.localPosition = recommendationParents[recIndex].transform.localPosition;

                    recIndex++;
                }
                else
                {
                    upgrDamage.gameObject.SetActive(false);
                }

                if (upgrReload.HasRecommendation() && recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = upgrReload.gameObject;
                    upgrReload.gameObject.SetActive(true);
                    upgrReload.transform.localPosition = recommendationParents[recIndex].transform.localPosition;

                    recIndex++;
                }
                else
                {
                    upgrReload.gameObject.SetActive(false);
                }

                if (upgrAmmo.HasRecommendation() && recIndex < recommendationParents.Length)
                {
                    lastEnabledGameObject = upgrAmmo.gameObject;
                    upgrAmmo.gameObject.SetActive(true);
                    upgrAmmo.transform.localPosition = recommendationParents[recIndex].transform.localPosition;

                    recIndex++;
                }
                else
                {
                    upgrAmmo.gameObject.SetActive(false);
                }
            }

            // The panel is switched on once at least one widget was placed.
            if (recIndex > 0)
            {
                go.SetActive(true);

                // A lone widget is centered horizontally by zeroing x and keeping y and z from its
                // slot, so (-120, 5, 0) becomes (0, 5, 0).
                if (recIndex == 1 && lastEnabledGameObject != null)
                {
                    Vector3 localPosition = lastEnabledGameObject.transform.localPosition;
                    localPosition.x = 0;

                    lastEnabledGameObject.transform.localPosition = localPosition;
                }
            }
        }
        else
        {
            // Any other mode hides all seven widgets.
            vehicleRecommendationComponent.gameObject.SetActive(false);
            weaponRecommendationComponent.gameObject.SetActive(false);
            upgrFuel.gameObject.SetActive(false);
            upgrArmor.gameObject.SetActive(false);
            upgrDamage.gameObject.SetActive(false);
            upgrReload.gameObject.SetActive(false);
            upgrAmmo.gameObject.SetActive(false);
        }      
    }

    /// <summary>
    /// Re-runs Refresh with the last mode; before the first Refresh, _gm is null and this does
    /// nothing.
    /// </summary>
    public void RefreshAfterUpgrade()
    {
        Refresh(_gm);
    }
}

/// <summary>
/// Tab button whose page is built only when ShowPage runs and removed by DestroyPage.
/// </summary>
public class GUI_Tab : MonoBehaviour
{
    public GameObject bgr;
    public GameObject goSelected;
    public GameObject goLocked;
    public GameObject goBadge;
    public TextMesh lblBadge;
    public GUI_TextMesh[] txtExtraInfos;
    public ZZSprite[] sprExtraInfos;

    [NonSerialized]
    public string gui_prefab; 
    object[] gui_params;
    GUI_TabPage page;

    [NonSerialized]
    public dOnIEnumerator OnLocked;
  
    public GUI_TabPage Page
    {
        get { return page; }
    }

    public bool IsLocked
    {
        // True only when a lock object exists and is itself active; activeSelf ignores the state
        // of its parents.
        get { return goLocked != null && goLocked.activeSelf;}
    }

    public void Lock(bool l)
    {
        if (goLocked != null)
        {
            goLocked.SetActive(l);
        }
    }

    /// <summary>
    /// Only records the prefab name and the arguments for Page.Show; nothing is loaded until
    /// ShowPage.
    /// </summary>
    public void Set(Type type, params object[] values)
    {
        gui_prefab = type.ToString();
        gui_params = values;
    }

    public void Set<T>(params object[] values) where T : MonoBehaviour
    {
        gui_prefab = typeof(T).FullName;
        gui_params = values;
    }

    /// <summary>
    /// Loads the prefab, instantiates it under parent and starts its Show coroutine on the GUI_2D
    /// singleton, so the coroutine's lifetime follows that object rather than this tab. page holds
    /// only the newest instance, so DestroyPage should run before showing again.
    /// </summary>
    public void ShowPage(Transform parent)
    {
        GUI_TabPage guiPrefab = Resources.Load<GUI_TabPage>(gui_prefab);

        if (guiPrefab == null)
        {
            Debug.LogError("TAB Prefab not found. " + gui_prefab);
            return;
        }

        page = Instantiate(guiPrefab, parent);
        page.transform.localPosition = V3.back;
        GUI_2D.Instance.StartCoroutine(Page.Show(gui_params));
    }

    /// <summary>
    /// Does nothing when no page exists, and clears the reference so a later call is also a no-op.
    /// </summary>
    public void DestroyPage()
    {
        if (page != null)
        {
            Destroy(page.gameObject);
            page = null;
        }
    }

    /// <summary>
    /// The badge shows only for a count above zero, but the label is formatted with Util.FormatCash
    /// regardless.
    /// </summary>
    public void SetBadgeVisible(int count)
    {
        if (goBadge != null)
        {
            goBadge.SetActive(count > 0);
        }

        if (lblBadge != null)
        {
            lblBadge.SetText(Util.FormatCash(count));
        }
    }
}
