/*
 * Drives one upgrade panel in the 2D menu, for a car stat (fuel, armor), a weapon stat (reload,
 * damage) or ammo, and runs the purchase behind its button. UpgradeLogic.Get builds a new logic
 * object for the panel's currentType. That object's GetProperties reads the user's vehicle or
 * weapon and the open mission screen into an UpgradeProperties snapshot, and Refresh shows it in
 * one of three serialized sub-panels. Update polls GUI_2D's tapped object every frame and starts
 * OnUpgrade or OnSpeedUpUpgrade on GUI_2D; OnUpgrade runs the logic's Upgrade coroutine, which
 * pays through the inventory and, for stats, sends the raised level to the server. The static
 * isUpgradeInProgress flag is the only state shared by the short-lived logic objects, and it
 * blocks a new purchase until the callbacks clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Upgrade_Component : MonoBehaviour
{
    /// <summary>
    /// Panel shown for fuel, armor, reload and damage snapshots that carry no timer data; Refresh
    /// turns it on and fills it.
    /// </summary>
    public GeneralData generalDatas;
    /// <summary>
    /// Second general panel, used only when the snapshot's type is ammo and no timer data is
    /// attached.
    /// </summary>
    public GeneralData general2Datas;
    /// <summary>
    /// Panel shown instead of either general panel whenever the snapshot carries timer data; Update
    /// rewrites its countdown text and bars every frame.
    /// </summary>
    public TimerData timerDatas;
    /// <summary>
    /// Per-type decoration roots. Refresh turns on only the entry whose type matches the snapshot,
    /// and for ammo it also picks a child by weapon collection.
    /// </summary>
    public List<UpgradeTypeData> upgradeDatas;

    /// <summary>
    /// Instantiate sets this right after cloning. Start reads it when building the first snapshot,
    /// so it must be assigned before the first frame.
    /// </summary>
    [HideInInspector]
    public eUpgradeType currentType;

    /// <summary>
    /// Invoked at the end of OnUpgrade, after the purchase coroutine has finished and the panel has
    /// refreshed, and only while this component still exists.
    /// </summary>
    public Action OnUpgraded;
    /// <summary>
    /// Copied onto each logic object that OnUpgrade creates, because Get returns a new instance
    /// every call.
    /// </summary>
    public ParticleSystem ps_upgrade_coins_ammo;

    /// <summary>
    /// Latest snapshot passed to Refresh. It stays null until Start runs, which is why
    /// HasRecommendation, Update and OnUpgrade check it first.
    /// </summary>
    private UpgradeProperties _properties;

    /// <summary>
    /// Clones the prefab held by GUI_2D under the given parent, zeroes its local position and
    /// stores the type. The content is not filled here; Start does that later, so the type set here
    /// is the one that gets shown.
    /// </summary>
    public static GUI_Upgrade_Component Instantiate(eUpgradeType type, Transform parent)
    {
        GUI_Upgrade_Component component = UnityEngine.Object.Instantiate<GUI_Upgrade_Component>(GUI_2D.Instance.guiUpgradeComponentPrefab, parent != null ? parent : null);
        component.transform.localPosition = V3.zero;
        component.currentType = type;
        return component;
    }

    private void Start()
    {
        // Unity calls Start after Instantiate has returned and before the first Update, so
        // currentType is already set when this first snapshot is built.
        Refresh();
    }

    /// <summary>
    /// Builds a new logic object on every call, so the snapshot reflects the user's vehicle, weapon
    /// and inventory at this moment, not at creation time.
    /// </summary>
    public void Refresh()
    {
        Refresh(UpgradeLogic.Get(currentType).GetProperties());
    }

    public void PlayHighLight()
    {
        // Both general panels get the highlight whichever one is visible; GeneralData skips the
        // call when no highlight component is assigned.
        generalDatas.PlayHighLight();
        general2Datas.PlayHighLight();
    }

    public void StopHighlight()
    {
        generalDatas.StopHighLight();
        general2Datas.StopHighLight();
    }

    public bool HasRecommendation()
    {
        // False before the first Refresh. After that, true for any nonzero recommendation; the
        // logics set it only to 0 or to a mission parameter.
        return _properties != null && _properties.recommendation_value != 0f;
    }

    private void Refresh(UpgradeProperties properties)
    {
        // Stored before any panel work so Update and OnUpgrade see the new snapshot on their next
        // call.
        _properties = properties;

        // All three sub-panels are hidden first and exactly one is turned back on. Timer data
        // takes priority over type, so an ammo snapshot with timerProperties still gets the timer
        // panel.
        generalDatas.go.SetActive(false);
        general2Datas.go.SetActive(false);
        timerDatas.go.SetActive(false);

        if (properties.IsTimer())
        {
            timerDatas.go.SetActive(true);
            timerDatas.Refresh(properties.timerProperties);
            // The timer panel's speed-up highlight starts every time a timed snapshot is shown,
            // with no affordability check.
            timerDatas.PlayHighLight();
        }
        else if (properties.type == eUpgradeType.ammo)
        {
            general2Datas.go.SetActive(true);
            general2Datas.Refresh(properties);
        }
        else
        {
            generalDatas.go.SetActive(true);
            generalDatas.Refresh(properties);
        }

        // Only the decoration whose type equals the snapshot's stays active. For ammo, child i is
        // shown when the integer value of weaponCollection is i, and null entries in the list are
        // skipped.
        upgradeDatas.ForEach(data =>
        {
            data.go.SetActive(data.type == properties.type);
            if (data.type == properties.type && properties.type == eUpgradeType.ammo)
            {
                for (int i = 0; i < data.gos.Count; i++)
                {
                    if (data.gos[i] != null)
                    {
                        data.gos[i].SetActive(i == (int)properties.weaponCollection);
                    }
                }
            }
        });

        // TimerData.Refresh clears the time label, so it is filled again here. Otherwise it would
        // stay empty until Update's next pass.
        if (_properties != null && _properties.timerProperties != null)
        {
            timerDatas.lbl_time.SetText(Util.GetFormattedTime3((int)_properties.timerProperties.GetRechargeCountdown(), true));
        }
    }

    /// <summary>
    /// With show true and an affordable upgrade, it waits a random 0 to 5 seconds, so several
    /// panels start their highlight at different moments. CanUpgrade is checked again when the
    /// delay ends, because resources or levels may have changed during the wait. Any other case
    /// stops the highlight at once.
    /// </summary>
    public void UpdateHighight(bool show)
    {
        if (CanUpgrade() && show)
        {
            Util.CallWithDelay(UnityEngine.Random.Range(0f, 5f), () =>
            {
                if (CanUpgrade())
                {
                    PlayHighLight();
                }
                else
                {
                    StopHighlight();
                }
            });
        }
        else
        {
            StopHighlight();
        }
    }

    /// <summary>
    /// Polls the object GUI_2D recorded as tapped rather than using button events. The coroutines
    /// run on GUI_2D, so they keep going if this panel is destroyed during a purchase.
    /// </summary>
    private void Update()
    {
        // The buy button of either general panel starts the same coroutine; the logic chosen by
        // currentType decides what is bought.
        if (GUI_2D.Instance.tappedObject == generalDatas.btn_upgrade.btn || GUI_2D.Instance.tappedObject == general2Datas.btn_upgrade.btn)
        {
            GUI_2D.Instance.StartCoroutine(OnUpgrade());
        }

        if (GUI_2D.Instance.tappedObject == timerDatas.btn_speedup)
        {
            GUI_2D.Instance.StartCoroutine(OnSpeedUpUpgrade());
        }

        // The ratio is remaining seconds over maxCountdown: 90 seconds left of 300 gives 0.3. The
        // progress bar gets the ratio clamped to 0..1, and the renderer's texture x scale gets the
        // same ratio.
        if (_properties != null && _properties.timerProperties != null)
        {
            timerDatas.lbl_time.SetText(Util.GetFormattedTime3((int)_properties.timerProperties.GetRechargeCountdown(), true));
            float progress = (float)_properties.timerProperties.GetRechargeCountdown() / _properties.timerProperties.maxCountdown;
            timerDatas.pb.SetProgress(Mathf.Clamp01(progress));
            timerDatas.pb_renderer.material.mainTextureScale = new Vector2(progress, 1f);
        }
    }

    public bool CanUpgrade()
    {
        // Builds a new logic object and snapshot each call. UpdateHighight calls it twice, once
        // before its delay and once after, so each answer reflects the inventory at that moment.
        return UpgradeLogic.Get(currentType).CanUpgrade();
    }

    /// <summary>
    /// A locked snapshot ends the coroutine at once. Otherwise the logic receives this method as
    /// its UpgradeIE and the particle system, the menu highlight is closed, and the logic's Upgrade
    /// coroutine runs to its end. Only then does the panel refresh from a new GetProperties call on
    /// the same logic object.
    /// </summary>
    public IEnumerator OnUpgrade()
    {
        if (_properties != null && _properties.IsLocked())
        {
            yield break;
        }

        UpgradeLogic ul = UpgradeLogic.Get(currentType);
        ul.UpgradeIE = OnUpgrade;
        ul.ps_upgrade_coins_ammo = ps_upgrade_coins_ammo;

        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        yield return ul.Upgrade();

        // The coroutine lives on GUI_2D, so this component may have been destroyed during the
        // yields. Unity's overloaded null check on this guards the refresh and the callback.
        if (this != null && gameObject != null)
        {
            Refresh(ul.GetProperties());
            if (OnUpgraded != null)
            {
                OnUpgraded();
            }
        }
    }

    /// <summary>
    /// Closes the highlight, plays the button sound, and opens the timer-in-progress screen for the
    /// save data of the timer type that TimerData.Refresh stored. This depends on the timer panel
    /// having been refreshed before its speed-up button can be tapped.
    /// </summary>
    public IEnumerator OnSpeedUpUpgrade()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        TimerSaveData tsdInProgress = User.Me.GetTimerSaveDataByCategory(timerDatas.Properties.type);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true));
    }

    /// <summary>
    /// Inspector-filled references for a general upgrade panel; Refresh writes one
    /// UpgradeProperties snapshot into them.
    /// </summary>
    [Serializable]
    public class GeneralData
    {
        /**
         * =======================
         * GENERAL
         * =======================
         */
        public GameObject go;
        public TextMesh lbl_value;
        public TextMesh lbl_value_add_vip;
        public GameObject go_maxed;
        public GUI_BuyButton btn_upgrade;
        public Progressbar progress;
        public GameObject go_lock;
        public GUI_Button_Highlight gui_button_highlight;

        public GameObject go_Recommendation;
        public TextMesh lbl_recommendation;

        /// <summary>
        /// A maxed snapshot hides the buy button and shows the maxed marker. The VIP label appears
        /// only for a positive vipBonus, which the car logics set to 0. The requirement line
        /// appears only for a positive recommendation, colorized with the value.
        /// </summary>
        public void Refresh(GUI_Upgrade_Component.UpgradeProperties properties)
        {
            lbl_value.SetText(properties.value);
            lbl_value_add_vip.gameObject.SetActive(properties.vipBonus > 0);
            lbl_value_add_vip.SetText("+" + properties.vipBonus);
            go_maxed.gameObject.SetActive(properties.IsMaxed());
            btn_upgrade.gameObject.SetActive(!properties.IsMaxed());

            // The bar is skipped when maxLevel is 0, so there is no division by zero; in that case
            // it keeps whatever it showed before. Level 3 of maxLevel 5 gives 0.6.
            if (properties.maxLevel != 0)
            {
                progress.SetProgress((float)properties.level / properties.maxLevel);
            }

            go_lock.SetActive(properties.IsLocked());

            if (properties.recommendation_value > 0)
            {
                go_Recommendation.SetActive(true);
                lbl_recommendation.SetText(RC4.Localize("LBL_required") + " " + Util.Colorize(properties.recommendation_value, 2));
            }
            else
            {
                go_Recommendation.SetActive(false);
            }

            // The stat logics fill upgradeValue and upgradeRequirement only below max level. At
            // max both stay null, and the button has already been hidden just above.
            btn_upgrade.Refresh(properties.upgradeValue, properties.upgradeRequirement);
        }

        /// <summary>
        /// Does nothing when no highlight component is assigned in the inspector; StopHighLight
        /// below works the same way.
        /// </summary>
        public void PlayHighLight()
        {
            if (gui_button_highlight != null)
            {
                gui_button_highlight.Play();
            }
        }

        public void StopHighLight()
        {
            if (gui_button_highlight != null)
            {
                gui_button_highlight.Stop();
            }
        }
    }

    /// <summary>
    /// Layout for an ammo panel. Refresh shows the ammo count, the price or a free label, and one
    /// slot object per level.
    /// </summary>
    [Serializable]
    public class AmmoData
    {
        public GameObject go;
        public TextMesh lbl_value;
        public GameObject go_full;
        public Transform btn_more;
        public TextMesh lbl_more_price;
        public GUI_Button_Highlight gui_button_highlight;
        public GameObject[] goAmmoSlots;

        public void Refresh(GUI_Upgrade_Component.UpgradeProperties properties)
        {
            lbl_value.SetText(properties.value);
            // The ammo logic fixes level 1 of 10, so IsMaxed is false for its snapshots: the full
            // marker stays hidden and the more button stays visible.
            go_full.gameObject.SetActive(properties.IsMaxed());
            btn_more.gameObject.SetActive(!properties.IsMaxed());
            // A coin cost of 0 shows the localized free label. Amounts below 1000 get a leading
            // space before the formatted number, so 500 coins gets the space and 1500 does not.
            // Only the coin entry of upgradeRequirement is read.
            lbl_more_price.SetText(properties.upgradeRequirement.GetItemAmount(eItemID.coin) == 0 ? RC4.Localize("LBL_free") : ((properties.upgradeRequirement.GetItemAmount(eItemID.coin) < 1000 ? " " : String.Empty) + Util.FormatCash(properties.upgradeRequirement.GetItemAmount(eItemID.coin), false)));

            // Slot i is active when i <= level - 1, so the first `level` slots are shown: level 1
            // shows slot 0 only, and level 0 shows none. Every array entry must be non-null.
            for (int i = 0; i < goAmmoSlots.Length; i++)
            {
                goAmmoSlots[i].SetActive(i <= properties.level - 1);
            }
        }
    }

    /// <summary>
    /// Layout for a running timed upgrade: old and new values, countdown text, speed-up button and
    /// two bars. Refresh fills the static parts; the component's Update redraws lbl_time, pb and
    /// pb_renderer every frame.
    /// </summary>
    [Serializable]
    public class TimerData
    {
        public GameObject go;
        public TextMesh lbl_value_old;
        public TextMesh lbl_value_new;
        public TextMesh lbl_time;
        public Transform btn_speedup;
        public GUI_Button_Highlight gui_btn_highlight_speedup;
        public Progressbar pb;

        public Progressbar progress;
        public MeshRenderer pb_renderer;

        /// <summary>
        /// Latest timer snapshot given to Refresh; OnSpeedUpUpgrade reads its type to find the
        /// matching save data.
        /// </summary>
        public GUI_Upgrade_Component.TimerProperties Properties;

        /// <summary>
        /// Stores the snapshot and fills the old and new value texts. The time text is cleared here
        /// and written by the component. Both levels are cast to float, so level 2 of 4 gives 0.5
        /// instead of integer 0.
        /// </summary>
        public void Refresh(GUI_Upgrade_Component.TimerProperties properties)
        {
            Properties = properties;
            lbl_value_old.SetText(properties.value_old);
            lbl_value_new.SetText(properties.value_new);
            lbl_time.SetText(string.Empty);
            btn_speedup.gameObject.SetActive(true);
            progress.SetProgress((float)properties.level / (float)properties.maxLevel);
        }

        public void PlayHighLight()
        {
            if (gui_btn_highlight_speedup != null)
            {
                gui_btn_highlight_speedup.Play();
            }
        }

        public void StopHighLight()
        {
            if (gui_btn_highlight_speedup != null)
            {
                gui_btn_highlight_speedup.Stop();
            }
        }
    }

    /// <summary>
    /// Pairs an upgrade type with its root object and, for ammo, a list of children indexed by the
    /// weapon collection's integer value.
    /// </summary>
    [Serializable]
    public class UpgradeTypeData
    {
        public GUI_Upgrade_Component.eUpgradeType type;
        public GameObject go;
        public List<GameObject> gos;
    }

    /// <summary>
    /// Chooses which UpgradeLogic subclass Get returns; each value has its own case there.
    /// </summary>
    public enum eUpgradeType
    {
        car_fuel,
        car_armor,
        weapon_reload,
        weapon_damage,
        ammo
    }

    /// <summary>
    /// Display snapshot built by GetProperties. The default maxLevel 1 with level 0 makes an
    /// otherwise empty snapshot count as not maxed.
    /// </summary>
    public class UpgradeProperties
    {
        public eUpgradeType type;

        public int maxLevel = 1;
        public int level;

        public bool isLocked;

        /// <summary>
        /// value is the current value text and upgradeValue the gain shown on the buy button;
        /// nextValue holds the value one level up and is filled only below max.
        /// </summary>
        public string value;
        public string nextValue;
        public string upgradeValue;

        public int vipBonus;

        public eItemID rtBronze;
        public eItemID rtSilver;
        public eItemID rtGold;

        /// <summary>
        /// Cost of the next level. The stat logics set it only below max, so it can be null in a
        /// maxed snapshot.
        /// </summary>
        public DReward upgradeRequirement;

        /// <summary>
        /// Time for the upgrade, read from the times list at the current level.
        /// </summary>
        public float upgradeDuration;
        public float recommendation_value; // Recommendation from adventure

        /// <summary>
        /// Null in every snapshot the logics here build; a non-null value switches Refresh to the
        /// timer panel and blocks the stat CanUpgrade methods.
        /// </summary>
        public GUI_Upgrade_Component.TimerProperties timerProperties;
        public eWeaponCollection weaponCollection;

        public bool IsLocked()
        {
            return isLocked;
        }

        public bool IsMaxed()
        {
            // True once level reaches maxLevel: with maxLevel 5, level 5 is maxed and level 4 is
            // not.
            return maxLevel <= level;
        }

        public bool IsTimer()
        {
            // A snapshot counts as timed whenever timerProperties is non-null; Refresh branches on
            // this.
            return timerProperties != null;
        }

        public bool IsMaxedOnLevel()
        {
            // True at each positive multiple of WeaponDatas.UPGRADE_PER_LEVEL. Level 0 is excluded
            // explicitly, because 0 modulo any value is 0.
            return level > 0 && level % WeaponDatas.UPGRADE_PER_LEVEL == 0;
        }
    }

    /// <summary>
    /// Snapshot of a running timer: target time, levels, value texts, and the full duration used as
    /// the divisor for the progress ratio.
    /// </summary>
    public class TimerProperties
    {
        public eTimerType type;
        public int level;
        public int maxLevel;

        public string value_old;
        public string value_new;

        public DateTime time;

        public float maxCountdown;

        public double GetRechargeCountdown()
        {
            // Seconds from the local clock's now until time. Positive while the timer runs,
            // negative once time has passed; a target 90 seconds ahead returns about 90.
            return (time - DateTime.Now).TotalSeconds;
        }
    }

    /// <summary>
    /// Base behaviour, used for any type Get does not list: an empty snapshot, CanUpgrade always
    /// false, and an Upgrade that yields once. Get returns a new instance per call, so instance
    /// fields set on one object do not reach the next call.
    /// </summary>
    public class UpgradeLogic
    {
        /// <summary>
        /// OnUpgrade assigns the component's own OnUpgrade method here.
        /// </summary>
        public dOnIEnumerator UpgradeIE;
        public Action<UpgradeLogic> OnUpgraded;
        public ParticleSystem ps_upgrade_coins_ammo;

        /// <summary>
        /// Invoked at the start of the fuel and armor success handlers. It is null unless a caller
        /// sets it on the same instance it later upgrades.
        /// </summary>
        public Action OnUpgradeSuccessCallback = null;

        /// <summary>
        /// When not none, the ammo logic buys for this weapon item instead of the selected weapon.
        /// </summary>
        public eItemID whichAmmoPatch = eItemID.none;

        public virtual GUI_Upgrade_Component.UpgradeProperties GetProperties()
        {
            return new GUI_Upgrade_Component.UpgradeProperties();
        }

        public virtual bool CanUpgrade()
        {
            return false;
        }

        public virtual IEnumerator Upgrade()
        {
            yield return 0;
        }

        public static UpgradeLogic Get(GUI_Upgrade_Component.eUpgradeType type)
        {
            // A new object is created on every call; a value not listed falls back to the base
            // class.
            switch (type)
            {
                case GUI_Upgrade_Component.eUpgradeType.car_fuel: return new UpgradeLogic_Fuel();
                case GUI_Upgrade_Component.eUpgradeType.car_armor: return new UpgradeLogic_Armor();

                case GUI_Upgrade_Component.eUpgradeType.weapon_damage: return new UpgradeLogic_Damage();
                case GUI_Upgrade_Component.eUpgradeType.weapon_reload: return new UpgradeLogic_Reload();

                case GUI_Upgrade_Component.eUpgradeType.ammo: return new UpgradeLogic_Ammo();
                default: return new UpgradeLogic();
            }
        }

        /// <summary>
        /// Static, so it covers every logic instance and every type at once. It is set when a paid
        /// purchase starts and cleared by the failure handlers, or after the server update or the
        /// ammo grant finishes.
        /// </summary>
        public static bool isUpgradeInProgress = false;
    }

    /// <summary>
    /// Fuel upgrade for the user's current vehicle. Levels, values, costs and times come from the
    /// vehicle data at the vehicle's evolve level.
    /// </summary>
    private class UpgradeLogic_Fuel : UpgradeLogic
    {
        public override UpgradeProperties GetProperties()
        {
            UpgradeProperties result = new UpgradeProperties();

            DVehicle vehicle = User.Me.Vehicle;
            if (vehicle == null)
            {
                // With no vehicle, the snapshot keeps its defaults, including type 0 and not
                // locked.
                return result;
            }

            List<float> values = vehicle.Data.GetFuelUpgradeValues(vehicle.evolveLevel);

            result.type = eUpgradeType.car_fuel;
            result.maxLevel = Mathf.Max(0, values != null ? values.Count - 1 : 0); // maxLevel should not be negative - index is from 0 so 1 is substracted
            // The saved fuelLevel is clamped into 0..maxLevel, so a saved 7 with maxLevel 5 reads
            // as 5 and counts as maxed.
            result.level = Mathf.Clamp(vehicle.fuelLevel, 0, result.maxLevel);

            result.isLocked = User.Me.GetActualmissionLevel(eTier.tier1) <= 1; // Locked on first level as long as we do not finished first level

            // The value text is the fuel parameter at the clamped level followed by its metric
            // unit.
            result.value = string.Format("{0}{1}", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.fuel, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.fuel));

            // With a VIP fuel bonus, the text becomes the value, then a colorized +bonus, then the
            // unit and the PVP suffix. The bonus is cast to int, so 20.7 shows as +20.
            if (VIPSystem.Instance.FuelBonus > 0)
            {
                result.value = string.Format("{0}{2}{1} in PVP mode", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.fuel, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.fuel), Util.Colorize("+" + (int)VIPSystem.Instance.FuelBonus, 7));
            }

            // vipBonus stays 0, so GeneralData hides its separate VIP label; the bonus appears
            // only inside the value text.
            result.vipBonus = 0;

            result.recommendation_value = 0f;

            // Upgrade values
            if (!result.IsMaxed())
            {
                // Filled only below max. The cost comes from requirement index level + 1 and the
                // duration from times index level, so at level 2 the cost is entry 3 and the time
                // is entry 2. The gain text is the next value minus the current value, plus the
                // unit and FUEL.
                result.nextValue = string.Format("{0}{1}", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.fuel, result.level + 1), vehicle.GetVehicleParameterMetric(eVehicleParameters.fuel));
                result.upgradeValue = string.Format("+{0}{1}", vehicle.Data.GetFuelUpgradeValue(vehicle.evolveLevel, result.level + 1) - vehicle.Data.GetFuelUpgradeValue(vehicle.evolveLevel, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.fuel) + " FUEL");

                result.rtBronze = eItemID.token_vehicle_upgrade_bronze;
                result.rtSilver = eItemID.token_vehicle_upgrade_silver;
                result.rtGold = eItemID.token_vehicle_upgrade_gold;

                result.upgradeRequirement = vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel)[result.level + 1];

                result.upgradeDuration = vehicle.Data.GetFuelUpgradeTimes(vehicle.evolveLevel)[result.level];
            }

            // The recommendation comes from whichever mission screen is open, the story start
            // screen first and then car select; with neither open it stays 0.
            List<MissionRequirement> missionRequirements = null;
            
            if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_StartGame_Story>().GetGameMode().GetMissionRequirements().FindAll(r => r.rType == RequirementType.fuel);
            }
            else if (GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_CarSelect_Popup>().gameMode.GetMissionRequirements().FindAll(r => r.rType == RequirementType.fuel);
            }

            if (missionRequirements != null)
            {
                foreach (MissionRequirement missionRequirement in missionRequirements)
                {
                    if (missionRequirement != null && missionRequirement.hasRequirement)
                    {
                        // Keeps the largest fuel requirement above the vehicle's fuel at this
                        // level, VIP included. Requirements of 120 and 150 against a current 100
                        // give 150; against 160 neither qualifies and the value stays 0.
                        if (missionRequirement.param > vehicle.GetFuelVehicleParameterOnLevelWithVIP(result.level) && result.recommendation_value < missionRequirement.param)
                        {
                            result.recommendation_value = missionRequirement.param;
                        }
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// A locked snapshot, a timed one or a maxed one cannot upgrade. Otherwise the answer is
        /// whether the inventory covers the requirement entry at the current level.
        /// </summary>
        public override bool CanUpgrade()
        {
            DVehicle vehicle = User.Me.Vehicle;
            UpgradeProperties upgradeProperties = GetProperties();

            if (upgradeProperties.IsLocked())
            {
                return false;
            }

            // Have to wait for timer completition
            if (upgradeProperties.timerProperties != null)
            {
                return false;
            }

            if (!upgradeProperties.IsMaxed())
            {
                return User.Me.Inventory.HasEnoughResources(vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel)[upgradeProperties.level]);
            }
            return false;
        }

        public override IEnumerator Upgrade()
        {
            // Leaves at once while any purchase of any type is pending.
            if (UpgradeLogic.isUpgradeInProgress) yield break;

            DVehicle vehicle = User.Me.Vehicle;
            // The requirement list needs an entry at fuelLevel + 1. With 4 entries and fuelLevel 2
            // it uses entry 3; with fuelLevel 3 the coroutine ends without a sound or a warning.
            if (vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel).Count > vehicle.fuelLevel + 1)
            {
                DReward req = vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel)[vehicle.fuelLevel + 1];
                if (User.Me.Inventory.HasEnoughResources(req))
                {
                    // The flag is set only on the paid path, before the popup, so a tap during the
                    // popup is already blocked.
                    UpgradeLogic.isUpgradeInProgress = true;
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                    // The trailing vehicle argument is what OnUpgradeSuccess casts back from p[0].
                    User.Me.Inventory.ConsumeItem(vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel)[vehicle.fuelLevel + 1], OnUpgradeSuccess, OnUpgradeFailed, "Upgrade fuel to level " + (vehicle.fuelLevel + 1).ToString() + " for car " + vehicle.VehicleID.ToString(), vehicle);
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
        }

        /// <summary>
        /// Runs after the cost has been consumed. fuelLevel is raised only while a higher value
        /// exists; the vehicle is then sent to the server, and its update callbacks clear the flag.
        /// Analytics are sent in either case, reporting the level after any raise.
        /// </summary>
        private IEnumerator OnUpgradeSuccess(params object[] p)
        {
            DVehicle vehicle = (DVehicle)p[0];

            if (OnUpgradeSuccessCallback != null)
            {
                OnUpgradeSuccessCallback();
            }

            // Refresh value on server stuff
            if (vehicle.fuelLevel + 1 < vehicle.Data.GetFuelUpgradeValues(vehicle.evolveLevel).Count)
            {
                vehicle.fuelLevel = vehicle.fuelLevel + 1;
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.UpdateVehicle(new DReward(new Dictionary<DItem, int>
                {
                        { vehicle, 1 }
                }), OnUpdateVehicleSuccess, OnUpdateVehicleFailed, vehicle, eUpgradeType.car_fuel);
            }

            // Placement is Garage when the active scene has build index 1, and StartScreen for any
            // other scene.
            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"Type", "Fuel"},
                {"VehicleID", User.Me.SelectedVehicle.ToString()},
                { "Tier", ((int)User.LastSelectedTier).ToString() },
                { "UserLevel", User.LastSelectedLevelId.ToString() },
                { "Level", vehicle.fuelLevel },
                { "Placement", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 ? "Garage" : "StartScreen" }
            };
            PluginManager.analytics.TrackEvent(eEvent.Upgrade, data);

            yield return 0;
        }

        /// <summary>
        /// Consumption failed, so the level is unchanged; the handler releases the flag and closes
        /// the validating popup.
        /// </summary>
        private void OnUpgradeFailed(string message)
        {
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }

        /// <summary>
        /// Lets the inventory process the server reply first and only then releases the flag, so no
        /// new purchase can start during the update.
        /// </summary>
        private IEnumerator OnUpdateVehicleSuccess(params object[] p)
        {
            yield return User.Me.Inventory.OnUpdateVehicleSuccess(p);
            UpgradeLogic.isUpgradeInProgress = false;
        }

        private void OnUpdateVehicleFailed(string message)
        {
            // The inventory handles the failure; the flag is released after that, and the local
            // fuelLevel keeps its raised value.
            User.Me.Inventory.OnUpdateVehicleFailed(message);
            UpgradeLogic.isUpgradeInProgress = false;
        }
    }

    /// <summary>
    /// Armor version of the fuel logic: the same level math, cost indexing and callback chain,
    /// reading the armor lists and armorLevel.
    /// </summary>
    private class UpgradeLogic_Armor : UpgradeLogic
    {
        public override UpgradeProperties GetProperties()
        {
            UpgradeProperties result = new UpgradeProperties();

            DVehicle vehicle = User.Me.Vehicle;
            if (vehicle == null)
            {
                return result;
            }

            List<float> values = vehicle.Data.GetArmorUpgradeValues(vehicle.evolveLevel);

            result.type = eUpgradeType.car_armor;
            result.maxLevel = Mathf.Max(0, values != null ? values.Count - 1 : 0);
            result.level = Mathf.Clamp(vehicle.armorLevel, 0, result.maxLevel);

            result.isLocked = User.Me.GetActualmissionLevel(eTier.tier1) <= 1; // Locked on first level as long as we do not finished first level

            result.value = string.Format("{0}{1}", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.armor, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.armor));

            if (VIPSystem.Instance.ArmorBonus > 0)
            {
                // Unlike fuel, the armor bonus is concatenated without an int cast, so a
                // fractional bonus shows its decimals.
                result.value = string.Format("{0}{2}{1} in PVP mode", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.armor, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.armor), Util.Colorize("+" + VIPSystem.Instance.ArmorBonus, 7));
            }

            result.vipBonus = 0;

            result.recommendation_value = 0f;

            // Upgrade values
            if (!result.IsMaxed())
            {
                result.nextValue = string.Format("{0}{1}", vehicle.GetVehicleParameterOnLevel(eVehicleParameters.armor, result.level + 1), vehicle.GetVehicleParameterMetric(eVehicleParameters.armor));
                result.upgradeValue = string.Format("+{0}{1}", vehicle.Data.GetArmorUpgradeValue(vehicle.evolveLevel, result.level + 1) - vehicle.Data.GetArmorUpgradeValue(vehicle.evolveLevel, result.level), vehicle.GetVehicleParameterMetric(eVehicleParameters.armor) + 
                    " ARMOR");

                result.rtBronze = eItemID.token_vehicle_upgrade_bronze;
                result.rtSilver = eItemID.token_vehicle_upgrade_silver;
                result.rtGold = eItemID.token_vehicle_upgrade_gold;

                result.upgradeRequirement = vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel)[result.level + 1];

                result.upgradeDuration = vehicle.Data.GetArmorUpgradeTimes(vehicle.evolveLevel)[result.level];
            }

            List<MissionRequirement> missionRequirements = null;

            if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_StartGame_Story>().GetGameMode().GetMissionRequirements().FindAll(r => r.rType == RequirementType.armor);
            }
            else if (GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_CarSelect_Popup>().gameMode.GetMissionRequirements().FindAll(r => r.rType == RequirementType.armor);
            }

            if (missionRequirements != null)
            {
                foreach (MissionRequirement missionRequirement in missionRequirements)
                {
                    if (missionRequirement != null && missionRequirement.hasRequirement)
                    {
                        // Keeps the largest armor requirement that exceeds the vehicle's armor at
                        // this level, VIP included, as in the fuel version.
                        if (missionRequirement.param > vehicle.GetArmorVehicleParameterOnLevelWithVIP(result.level) && result.recommendation_value < missionRequirement.param)
                        {
                            result.recommendation_value = missionRequirement.param;
                        }
                    }
                }

            }

            return result;
        }

        public override bool CanUpgrade()
        {
            DVehicle vehicle = User.Me.Vehicle;
            UpgradeProperties upgradeProperties = GetProperties();

            if (upgradeProperties.IsLocked())
            {
                return false;
            }
            // Have to wait for timer completition
            if (upgradeProperties.timerProperties != null)
            {
                return false;
            }

            if (!upgradeProperties.IsMaxed())
            {
                return User.Me.Inventory.HasEnoughResources(vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel)[upgradeProperties.level]);
            }
            return false;
        }

        public override IEnumerator Upgrade()
        {
            // Same guard as fuel; below, the requirement list must hold an entry at armorLevel + 1
            // for anything to happen.
            if (UpgradeLogic.isUpgradeInProgress) yield break;


            DVehicle vehicle = User.Me.Vehicle;
            if (vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel).Count > vehicle.armorLevel + 1)
            {
                DReward req = vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel)[vehicle.armorLevel + 1];
                if (User.Me.Inventory.HasEnoughResources(req))
                {
                    UpgradeLogic.isUpgradeInProgress = true;
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                    User.Me.Inventory.ConsumeItem(vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel)[vehicle.armorLevel + 1], OnUpgradeSuccess, OnUpgradeFailed, "Upgrade armor to level " + (vehicle.armorLevel + 1).ToString() + " for car " + vehicle.VehicleID.ToString(), vehicle);
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
		}

        /// <summary>
        /// Raises armorLevel only while a higher value exists, sends the vehicle to the server with
        /// car_armor as the type, and always sends analytics.
        /// </summary>
        private IEnumerator OnUpgradeSuccess(params object[] p)
        {
            DVehicle vehicle = (DVehicle)p[0];

            if (OnUpgradeSuccessCallback != null)
            {
                OnUpgradeSuccessCallback();
            }

            // Refresh value on server stuff
            if (vehicle.armorLevel + 1 < vehicle.Data.GetArmorUpgradeValues(vehicle.evolveLevel).Count)
            {
                vehicle.armorLevel = vehicle.armorLevel + 1;
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.UpdateVehicle(new DReward(new Dictionary<DItem, int>
                {
                        { vehicle, 1 }
                }), OnUpdateVehicleSuccess, OnUpdateVehicleFailed, vehicle, eUpgradeType.car_armor);
            }

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"Type", "Armor"},
                {"VehicleID", User.Me.SelectedVehicle.ToString()},
                { "Tier", ((int)User.LastSelectedTier).ToString() },
                { "UserLevel", User.LastSelectedLevelId.ToString() },
                { "Level", vehicle.armorLevel },
                { "Placement", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 ? "Garage" : "StartScreen" }
            };
            PluginManager.analytics.TrackEvent(eEvent.Upgrade, data);

            yield return 0;
        }

        private void OnUpgradeFailed(string message)
        {
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }

        private IEnumerator OnUpdateVehicleSuccess(params object[] p)
        {
            yield return User.Me.Inventory.OnUpdateVehicleSuccess(p);
            UpgradeLogic.isUpgradeInProgress = false;
        }

        private void OnUpdateVehicleFailed(string message)
        {
            User.Me.Inventory.OnUpdateVehicleFailed(message);
            UpgradeLogic.isUpgradeInProgress = false;
        }

    }


    // Weapons
    private class UpgradeLogic_Reload : UpgradeLogic
    {
        /// <summary>
        /// Reload-speed upgrade for the user's current weapon. The type is set before the null
        /// check, so even an empty snapshot reports weapon_reload; isLocked is never set here, so
        /// weapon stats are never locked.
        /// </summary>
        public override UpgradeProperties GetProperties()
        {
            UpgradeProperties result = new UpgradeProperties();
            result.type = eUpgradeType.weapon_reload;
            DWeapon weapon = User.Me.Weapon;

            if (weapon == null || weapon.Data == null)
            {
                return result;
            }

            List<float> values = weapon.Data.GetCooldownUpgradeValues(weapon.evolveLevel);

            result.maxLevel = Mathf.Max(0, values != null ? values.Count - 1 : 0); // maxLevel should not be negative - index is from 0 so 1 is substracted
            result.level = Mathf.Clamp(weapon.reloadLevel, 0, result.maxLevel);
            // The value text is the raw cooldown value at the clamped level, with no unit.
            result.value = string.Format("{0}", weapon.Data.GetCooldownUpgradeValue(weapon.evolveLevel, result.level));

            result.recommendation_value = 0f;

            // Upgrade values
            if (!result.IsMaxed())
            {
                result.nextValue = string.Format("{0}", weapon.Data.GetCooldownUpgradeValue(weapon.evolveLevel, result.level + 1));
                // The gain text is the next value minus the current one: values 2 and 3 show +1
                // RELOAD SPD.
                result.upgradeValue = string.Format("+{0} {1}", weapon.Data.GetCooldownUpgradeValue(weapon.evolveLevel, result.level + 1) - weapon.Data.GetCooldownUpgradeValue(weapon.evolveLevel, result.level), "RELOAD SPD");

                result.upgradeRequirement = weapon.Data.GetCooldownUpgradeRequirement(weapon.evolveLevel)[result.level + 1];
            }

            // Token ids and the duration are set whether or not the level is maxed; the duration
            // comes from the times list at the current level.
            result.rtBronze = eItemID.token_weapon_upgrade_bronze;
            result.rtSilver = eItemID.token_weapon_upgrade_silver;
            result.rtGold = eItemID.token_weapon_upgrade_gold;

            result.upgradeDuration = weapon.Data.GetCooldownUpgradeTimes(weapon.evolveLevel)[result.level];

            List<MissionRequirement> missionRequirements = null;

            // The recommendation source is the story start screen or the weapon select popup.
            if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_StartGame_Story>().GetGameMode().GetMissionRequirements().FindAll(r => r.rType == RequirementType.cooldown);
            }
            else if (GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null)
            {
                missionRequirements = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().gameMode.GetMissionRequirements().FindAll(r => r.rType == RequirementType.cooldown);
            }

            if (missionRequirements != null)
            {
                foreach (MissionRequirement missionRequirement in missionRequirements)
                {
                    if (missionRequirement != null && missionRequirement.hasRequirement)
                    {
                        // Compares each cooldown requirement with the raw cooldown value at this
                        // level and keeps the largest requirement above it.
                        if (missionRequirement.param > weapon.Data.GetCooldownUpgradeValue(weapon.evolveLevel, result.level) && result.recommendation_value < missionRequirement.param)
                        {
                            result.recommendation_value = missionRequirement.param;
                        }
                    }
                }

            }

            return result;
        }

        public override bool CanUpgrade()
        {
            DWeapon weapon = User.Me.Weapon;

            // A missing weapon or weapon data returns false before any snapshot is built.
            if (weapon == null || weapon.Data == null)
            {
                return false;
            }
            UpgradeProperties upgradeProperties = GetProperties();

            if (upgradeProperties.IsLocked())
            {
                return false;
            }
            // Have to wait for timer completition
            if (upgradeProperties.timerProperties != null)
            {
                return false;
            }

            if (weapon != null && weapon.Data != null && !upgradeProperties.IsMaxed())
            {
                // Affordability is checked against the requirement entry at the current level.
                return User.Me.Inventory.HasEnoughResources(weapon.Data.GetCooldownUpgradeRequirement(weapon.evolveLevel)[upgradeProperties.level]);
            }
            return false;
        }

        public override IEnumerator Upgrade()
        {
            // Same pending-purchase guard as the vehicle logics; with no weapon or data the
            // coroutine ends without feedback.
            if (UpgradeLogic.isUpgradeInProgress) yield break;

            DWeapon weapon = User.Me.Weapon;

            if (weapon == null || weapon.Data == null)
            {
                yield break;
            }

            // The cost index is reloadLevel + 1, and the list must contain it. The log text names
            // the weapon by partID.
            if (weapon.Data.GetCooldownUpgradeRequirement(weapon.evolveLevel).Count > weapon.reloadLevel + 1)
            {
                DReward req = weapon.Data.GetCooldownUpgradeRequirement(weapon.evolveLevel)[weapon.reloadLevel + 1];
                if (User.Me.Inventory.HasEnoughResources(req))
                {
                    UpgradeLogic.isUpgradeInProgress = true;
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                    User.Me.Inventory.ConsumeItem(weapon.Data.GetCooldownUpgradeRequirement(weapon.evolveLevel)[weapon.reloadLevel + 1], OnUpgradeSuccess, OnUpgradeFailed, "Upgrade cooldown to level " + (weapon.reloadLevel + 1).ToString() + " for weapon " + weapon.Data.partID.ToString(), weapon);
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
        }

        private IEnumerator OnUpgradeSuccess(params object[] p)
        {
            // The weapon passed as the trailing ConsumeItem argument comes back in p[0].
            // reloadLevel is raised only while a higher value exists and is sent with
            // weapon_reload; analytics follow either way, with UserLevel passed without ToString.
            DWeapon weapon = (DWeapon)p[0];

            if (weapon.reloadLevel + 1 < weapon.Data.GetCooldownUpgradeValues(weapon.evolveLevel).Count)
            {
                weapon.reloadLevel = weapon.reloadLevel + 1;
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.UpdateWeapon(new DReward(new Dictionary<DItem, int>
                {
                        { weapon, 1 }
                }), OnUpdateWeaponSuccess, OnUpdateWeaponFailed, weapon, eUpgradeType.weapon_reload);
            }

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"Type", "Cooldown"},
                {"WeaponID", weapon.Data.partID.ToString()},
                { "Tier", ((int)User.LastSelectedTier).ToString() },
                { "UserLevel", User.LastSelectedLevelId },
                { "Level", weapon.reloadLevel },
                { "Placement", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 ? "Garage" : "StartScreen" }
            };
            PluginManager.analytics.TrackEvent(eEvent.Upgrade, data);

            yield return 0;
        }

        private void OnUpgradeFailed(string message)
        {
            // The level is unchanged; the handler releases the flag and closes the validating
            // popup.
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }

        private IEnumerator OnUpdateWeaponSuccess(params object[] p)
        {
            // Waits for the inventory to process the server reply before releasing the flag.
            yield return User.Me.Inventory.OnUpdateWeaponSuccess(p);
            UpgradeLogic.isUpgradeInProgress = false;
        }

        private void OnUpdateWeaponFailed(string message)
        {
            User.Me.Inventory.OnUpdateWeaponFailed(message);
            UpgradeLogic.isUpgradeInProgress = false;
        }
    }

    /// <summary>
    /// Damage upgrade for the current weapon. It has the same shape as reload, using the damage
    /// lists and damageLevel, with extra null guards around durations and requirements.
    /// </summary>
    private class UpgradeLogic_Damage : UpgradeLogic
    {
        public override UpgradeProperties GetProperties()
        {
            UpgradeProperties result = new UpgradeProperties();
            result.type = eUpgradeType.weapon_damage;
            DWeapon weapon = User.Me.Weapon;

            if (weapon == null || weapon.Data == null)
            {
                return result;
            }

            List<float> values = weapon.Data.GetDamageUpgradeValues(weapon.evolveLevel);
            result.maxLevel = Mathf.Max(0, values != null ? values.Count - 1 : 0); // maxLevel should not be negative - index is from 0 so 1 is substracted
            result.level = Mathf.Clamp(weapon.damageLevel, 0, result.maxLevel);
            result.value = string.Format("{0}", weapon.Data.GetDamageUpgradeValue(weapon.evolveLevel, result.level));

            result.recommendation_value = 0f;

            // Upgrade values
            if (!result.IsMaxed())
            {
                result.nextValue = string.Format("{0}", weapon.Data.GetDamageUpgradeValue(weapon.evolveLevel, result.level + 1));
                result.upgradeValue = string.Format("+{0} {1}", weapon.Data.GetDamageUpgradeValue(weapon.evolveLevel, result.level + 1) - weapon.Data.GetDamageUpgradeValue(weapon.evolveLevel, result.level), "DAMAGE");

                result.upgradeRequirement = weapon.Data.GetDamageUpgradeRequirement(weapon.evolveLevel)[result.level + 1];
            }

            result.rtBronze = eItemID.token_weapon_upgrade_bronze;
            result.rtSilver = eItemID.token_weapon_upgrade_silver;
            result.rtGold = eItemID.token_weapon_upgrade_gold;

            List<float> upgradeDuration = weapon.Data.GetDamageUpgradeTimes(weapon.evolveLevel);
            // The duration falls back to 0 when the times list is missing or holds no entry at the
            // current level.
            result.upgradeDuration = (upgradeDuration != null && upgradeDuration.Count > result.level) ? upgradeDuration[result.level] : 0f;


            List<MissionRequirement> missionRequirements = null;

            // The game mode is resolved first; a null requirement list or null entries are
            // filtered out before the damage requirements are kept.
            GameMode gameMode = null;
            if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                gameMode = GUI_2D.Instance.Get<GUI_StartGame_Story>().GetGameMode();
            }
            else if (GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null)
            {
                gameMode = GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().gameMode;
            }

            if (gameMode != null)
            {
                List<MissionRequirement> requirements = gameMode.GetMissionRequirements();
                if (requirements != null)
                {
                    missionRequirements = requirements.FindAll(r => r != null && r.rType == RequirementType.damage);
                }
            }

            if (missionRequirements != null)
            {
                foreach (MissionRequirement missionRequirement in missionRequirements)
                {
                    if (missionRequirement != null && missionRequirement.hasRequirement)
                    {
                        // Requirements of 40 and 55 against a current damage of 30 give 55;
                        // against 60 neither qualifies and the value stays 0.
                        if (missionRequirement.param > weapon.Data.GetDamageUpgradeValue(weapon.evolveLevel, result.level) && result.recommendation_value < missionRequirement.param)
                        {
                            result.recommendation_value = missionRequirement.param;
                        }
                    }
                }

            }

            return result;
        }

        public override bool CanUpgrade()
        {
            DWeapon weapon = User.Me.Weapon;

            if (weapon == null || weapon.Data == null)
            {
                return false;
            }

            UpgradeProperties upgradeProperties = GetProperties();

            if (upgradeProperties.IsLocked())
            {
                return false;
            }

            // Have to wait for timer completition
            if (upgradeProperties.timerProperties != null)
            {
                return false;
            }

            if (weapon != null && weapon.Data != null && !upgradeProperties.IsMaxed())
            {
                // Affordability is checked against the damage requirement entry at the current
                // level.
                return User.Me.Inventory.HasEnoughResources(weapon.Data.GetDamageUpgradeRequirement(weapon.evolveLevel)[upgradeProperties.level]);
            }
            return false;
        }

        public override IEnumerator Upgrade()
        {
            if (UpgradeLogic.isUpgradeInProgress) yield break;

            DWeapon weapon = User.Me.Weapon;

            if (weapon == null || weapon.Data == null)
            {
                yield break;
            }

            // The damage cost entry at damageLevel + 1 must exist; otherwise the coroutine ends
            // silently.
            if (weapon.Data.GetDamageUpgradeRequirement(weapon.evolveLevel).Count > weapon.damageLevel + 1)
            {
                DReward req = weapon.Data.GetDamageUpgradeRequirement(weapon.evolveLevel)[weapon.damageLevel + 1];
                if (User.Me.Inventory.HasEnoughResources(req))
                {
                    UpgradeLogic.isUpgradeInProgress = true;
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                    User.Me.Inventory.ConsumeItem(weapon.Data.GetDamageUpgradeRequirement(weapon.evolveLevel)[weapon.damageLevel + 1], OnUpgradeSuccess, OnUpgradeFailed, "Upgrade damage to level " + (weapon.damageLevel + 1).ToString() + " for weapon " + weapon.Data.partID.ToString(), weapon);
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
        }

        private IEnumerator OnUpgradeSuccess(params object[] p)
        {
            // Raises damageLevel only while a higher value exists and sends the weapon with
            // weapon_damage; analytics follow either way.
            DWeapon weapon = (DWeapon)p[0];

            // Refresh value on server stuff
            if (weapon.damageLevel + 1 < weapon.Data.GetDamageUpgradeValues(weapon.evolveLevel).Count)
            {
                weapon.damageLevel = weapon.damageLevel + 1;
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.UpdateWeapon(new DReward(new Dictionary<DItem, int>
                {
                        { weapon, 1 }
                }), OnUpdateWeaponSuccess, OnUpdateWeaponFailed, weapon, eUpgradeType.weapon_damage);
            }

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"Type", "Damage"},
                {"WeaponID", weapon.Data.partID.ToString()},
                { "Tier", ((int)User.LastSelectedTier).ToString() },
                { "UserLevel", User.LastSelectedLevelId.ToString() },
                { "Level", weapon.damageLevel },
                { "Placement", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 ? "Garage" : "StartScreen" }
            };
            PluginManager.analytics.TrackEvent(eEvent.Upgrade, data);


            yield return 0;
        }

        private void OnUpgradeFailed(string message)
        {
            // The level is unchanged; the handler releases the flag and closes the validating
            // popup.
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }

        private IEnumerator OnUpdateWeaponSuccess(params object[] p)
        {
            // The flag is released only after the inventory has handled the server reply.
            yield return User.Me.Inventory.OnUpdateWeaponSuccess(p);
            UpgradeLogic.isUpgradeInProgress = false;
        }

        private void OnUpdateWeaponFailed(string message)
        {
            User.Me.Inventory.OnUpdateWeaponFailed(message);
            UpgradeLogic.isUpgradeInProgress = false;
        }
    }

    /// <summary>
    /// Ammo purchase for a weapon. A fixed pseudo-level keeps the panel buyable, and the price
    /// drops to zero coins during certain tutorial steps.
    /// </summary>
    public class UpgradeLogic_Ammo : UpgradeLogic
    {
        public WeaponDatas GetWeaponDatas()
        {
            // whichAmmoPatch, when set, replaces the selected weapon as the source of weapon data.
            if (whichAmmoPatch != eItemID.none)
            {
                return WeaponDatas.GetDatas(whichAmmoPatch);
            }

            return WeaponDatas.GetDatas(User.Me.SelectedWeapon);
        }

        public bool HasAmmoTutorial()
        {
            // True in the buy-magazine and buy-weapon tutorials, and in the quest tutorial only at
            // steps 3 and 4.
            return User.Me.ActualTutorialId == MenuTutorial.eID.buyMagazine
                || User.Me.ActualTutorialId == MenuTutorial.eID.buyWeapon
                || (User.Me.ActualTutorialId == MenuTutorial.eID.quest
                    && (MenuTutorial.ActualTutorialIdx == 3 || MenuTutorial.ActualTutorialIdx == 4));
        }

        public override UpgradeProperties GetProperties()
        {
            WeaponDatas wd = GetWeaponDatas();
            UpgradeProperties result = new UpgradeProperties();
            result.type = eUpgradeType.ammo;
            // Rifle is the default collection, kept when no saved weapon is found; otherwise it is
            // overwritten at the end.
            result.weaponCollection = eWeaponCollection.rifle;

            // Looks up the saved weapon by the data's partID; without it, only type and collection
            // are set.
            DWeapon weapon = User.Me.Inventory.GetWeaponSaveData(wd.partID);
            if (weapon == null || weapon.Data == null)
            {
                return result;
            }
            bool isAmmoTutorial = HasAmmoTutorial();

            // Level 1 of 10 is fixed, so IsMaxed is never true for this snapshot and the buy
            // button stays visible. The value text is x followed by the owned ammo count, for
            // example x12.
            result.level = 1;
            result.maxLevel = 10;
            result.value = string.Format("x{0}", User.Me.Inventory.GetAmmo(weapon.Data.ammoID));
            result.upgradeValue = "+1 AMMO";
            // During the ammo tutorial the shown cost is 0 coins, the same price Upgrade uses;
            // otherwise it is the weapon's ammo buy price.
            result.upgradeRequirement = isAmmoTutorial ? new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), 0 } } } : weapon.Data.AmmoData.GetBuyPrice();

            result.recommendation_value = 0f;

            // Only the story start screen feeds this recommendation, using param2 as the required
            // ammo count: needs of 5 and 8 with 3 owned give 8.
            if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                List<MissionRequirement> missionRequirements = GUI_2D.Instance.Get<GUI_StartGame_Story>().GetGameMode().GetMissionRequirements().FindAll(r => r.rType == RequirementType.ammo);
                foreach (MissionRequirement missionRequirement in missionRequirements)
                {
                    if (missionRequirement != null && missionRequirement.hasRequirement)
                    {
                        if (missionRequirement.param2 > User.Me.Inventory.GetAmmo(weapon.Data.ammoID) && result.recommendation_value < missionRequirement.param2)
                        {
                            result.recommendation_value = missionRequirement.param2;
                        }
                    }
                }

            }

            result.weaponCollection = weapon.Data.collection;

            return result;
        }

        public override bool CanUpgrade()
        {
            // Ammo packs
            WeaponDatas wd = GetWeaponDatas();
            if (wd == null)
            {
                return false;
            }

            // Checks only the weapon's normal buy price, so during the free tutorial this can
            // still return false.
            return User.Me.Inventory.HasEnoughResources(wd.AmmoData.GetBuyPrice());
        }

        /// <summary>
        /// The upgrade component's button buys one unit at the weapon's price, like a call
        /// without arguments.
        /// </summary>
        public override IEnumerator Upgrade()
        {
            return Upgrade(null, null);
        }

        /// <summary>
        /// Callers may pass their own reward and price. A missing one defaults to one unit of the
        /// weapon's ammo, at the tutorial or the normal price. A free price skips payment and calls
        /// the success handler directly without setting the flag; an affordable paid price goes
        /// through the inventory; anything else shows a warning.
        /// </summary>
        public IEnumerator Upgrade(DReward reward = null, DReward price = null)
        {
            if (UpgradeLogic.isUpgradeInProgress) yield break;

            WeaponDatas wd = GetWeaponDatas();

            price = price ?? (HasAmmoTutorial() ? new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), 0 } } } : wd.AmmoData.GetBuyPrice());
            reward = reward ?? new DReward { Items = new Dictionary<DItem, int> { { new DItem(wd.ammoID), 1 } } };

            // Only the first item of the price is checked, so a price whose first entry is 0
            // counts as free.
            if (price.GetFirstItem().Value == 0)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return OnUpgradeSuccess(price, wd, reward);
            }
            else if (User.Me.Inventory.HasEnoughResources(price))
            {
                UpgradeLogic.isUpgradeInProgress = true;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                // price, wd and reward are passed on and read back as p[0], p[1] and p[2] in
                // OnUpgradeSuccess, so their order here must match.
                User.Me.Inventory.ConsumeItem(price, OnUpgradeSuccess, OnUpgradeFailed, "Buy ammo for " + wd.Name(), price, wd, reward);
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowWarining(price);
            }
        }

        /// <summary>
        /// Plays the buy effect on whichever ammo button is open, the weapons screen before the
        /// story start screen. It then grants the reward through the inventory, passing price and
        /// wd along for OnAddAmmoSuccess.
        /// </summary>
        private IEnumerator OnUpgradeSuccess(params object[] p)
        {
            DReward price = (DReward)p[0];
            WeaponDatas wd = (WeaponDatas)p[1];
            DReward reward = (DReward)p[2];

            if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.PlayBuyFx());
            }
            else if (GUI_2D.Instance.Get<GUI_StartGame_Story>() != null)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.Get<GUI_StartGame_Story>().btnUpgradeAmmo.PlayBuyFx());
            }
            
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
            // The reward is granted separately from the payment, so a paid purchase makes two
            // inventory calls: one to consume and one to add.
            User.Me.Inventory.AddReward(reward, 0, 0, OnAddAmmoSuccess, OnAddAmmoFailed, eRewardType.BuyAmmo, new object[2] { price, wd });
        }

        /// <summary>
        /// Payment failed: closes the validating popup at once, closes the buy-item popup with a
        /// coroutine, and releases the flag.
        /// </summary>
        private void OnUpgradeFailed(string message)
        {
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.CloseImmediate<GUI_Validating>();
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Inventory_BuyItemPopup>());
        }

        /// <summary>
        /// Runs once the ammo has been granted. It closes both popups, moves the tutorials on, adds
        /// one to each of the three buy-ammo achievements, releases the flag and logs the purchase.
        /// </summary>
        private IEnumerator OnAddAmmoSuccess(params object[] p)
        {
            DReward coinPrice = (DReward)p[0];
            WeaponDatas wd = (WeaponDatas)p[1];
            yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
            yield return GUI_2D.Instance.CloseIE<GUI_Inventory_BuyItemPopup>();

            // Start game tutorial after buying first ammo - refer to method Complete
            MenuTutorial.Show(MenuTutorial.eID.quest, 4);
            MenuTutorial.Complete(MenuTutorial.eID.buyMagazine);
            User.Me.ForceCompleteTutorial(MenuTutorial.eID.buyMagazine);
            MenuTutorial.Show(MenuTutorial.eID.playAfterBuyWeapon);

            // Each purchase adds 1 to all three achievement levels, whatever amount the reward
            // held.
            AchievementSystem.IncreaseValue(eAchievement.BuyAmmo_Level1, 1);
            AchievementSystem.IncreaseValue(eAchievement.BuyAmmo_Level2, 1);
            AchievementSystem.IncreaseValue(eAchievement.BuyAmmo_Level3, 1);

            UpgradeLogic.isUpgradeInProgress = false;

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"WeaponID", wd.partID.ToString()},
                {"Tier", ((int)User.LastSelectedTier).ToString()},
                {"UserLevel", User.LastSelectedLevelId},
                { "Placement", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 ? "Garage" : "StartScreen" }
            };
            PluginManager.analytics.TrackEvent(eEvent.BuyAmmo, data);
        }

        private void OnAddAmmoFailed(string message)
        {
            // The grant failed after any payment; the handler releases the flag and closes the
            // validating popup, while the buy-item popup stays open.
            UpgradeLogic.isUpgradeInProgress = false;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }
    }
}
