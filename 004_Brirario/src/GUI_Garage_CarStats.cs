/*
 * Garage page that shows the selected vehicle's stats: a battle card, fuel, armor and prestige
 * labels, the socket count, special abilities and one group of progress bars per stat. Init saves
 * a snapshot of the vehicle's parameters in defaultparameters, creates the battle card once and
 * calls Refresh; RefreshDefaultParameters takes the snapshot again. Refresh recomputes the
 * parameters from the inventory and compares each fresh value with the snapshot, so a gain, a loss
 * and any VIP bonus appear as separate overlapping bars. Refresh relies on Init having already
 * created the battle card and the snapshot.
 */
using UnityEngine;

public class GUI_Garage_CarStats : GUI_Garage_MenuBase
{
    public GameObject go_anim_comp;
    [Space(10)]
    /// <summary>
    /// Basic
    /// </summary>
    public GameObject goBasic;
    /// <summary>
    /// Advanced
    /// </summary>
    public GameObject goAdvanced;
    /// <summary>
    /// Items to show when the user owns the car
    /// </summary>
    public GameObject goOnlyHasCar;
    public TextMesh lbl_carStat_fuel_value_min_max;
    public TextMesh lbl_carStat_armor_value_min_max;
    public TextMesh lbl_carStat_prestige_value_min_max;
    public TextMesh lbl_carStat_socketslots;
    public TextMesh lbl_prestigeStillAvailable;

    public GameObject[] go_spec_ability;
    public TextMesh[] lbl_carStat_spec_ability;
    public GameObject[] go_stats;
    public GameObject go_battle_card_slot;
    public GUI_BattleCard_Vehicle pBattleCard;

    /// <summary>
    /// Card instance created from pBattleCard on the first Init and reused after that.
    /// </summary>
    private GUI_BattleCard_Vehicle battleCard;
    
    /// <summary>
    /// Parameters captured by Init or RefreshDefaultParameters; Refresh compares against them to
    /// decide whether each stat went up or down.
    /// </summary>
    private VehicleParameters defaultparameters;

    public override void Init()
    {
        DVehicle dVehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
        var dModifiers = User.Me.Inventory.GetParts(User.Me.SelectedVehicle);

        // This is the same call Refresh makes, so right after Init the snapshot and the current
        // values match and every bar takes the equal branch, until the inventory returns different
        // values.
        defaultparameters = VehicleParameters.GetVehicleParameter(dVehicle, null, dModifiers);

        if (battleCard == null)
        {
            battleCard = Instantiate(pBattleCard, go_battle_card_slot.transform);
            battleCard.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
            battleCard.transform.localRotation = V4.identity;
            battleCard.transform.localScale = V3.one;
            battleCard.gameObject.SetActive(true);
        }

        Refresh();
        ShowFullInfo(true);
    }

    void OnDestroy()
    {

    }

    void OnDisable()
    {
    }

    public override void OnReactivate()
    {
    }
    public void ShowFullInfo(bool b)
    {
    }

    public override void RefreshDefaultParameters()        // Needs to be called whenever any kind of previous BATTLE has affected stats (www, bosses, tourneys)
    {

        defaultparameters =   VehicleParameters.GetVehicleParameter(User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle), null, User.Me.Inventory.GetParts(User.Me.SelectedVehicle));

    }

    public override void Refresh()
    {
        DVehicle dVehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
        var dModifiers = User.Me.Inventory.GetParts(User.Me.SelectedVehicle);

        // If the vehicle or its data is missing, every label and bar is left as it was.
        if (dVehicle == null || dVehicle.Data == null)
        {
            return;
        }

        VehicleParameters parameters = VehicleParameters.GetVehicleParameter(dVehicle, null, dModifiers);
        if (parameters == null)
            return;

        battleCard.Init(dVehicle, dModifiers);

        // Fuel and armor show the current value followed by the data's maximum upgrade value, both
        // cast to int, with the maximum part colorized.
        TextExtensions.SetText(lbl_carStat_fuel_value_min_max, Util.FormatCash((int)parameters.getFuel()) + Util.Colorize("/" + Util.FormatCash((int)dVehicle.Data.GetMaxFuelUpgradeValue()), 5));
        TextExtensions.SetText(lbl_carStat_armor_value_min_max, Util.FormatCash((int)parameters.getArmor()) + Util.Colorize("/" + Util.FormatCash((int)dVehicle.Data.GetMaxArmorUpgradeValue()), 5));
        // Prestige shows the amount already gained over the vehicle's total.
        TextExtensions.SetText(lbl_carStat_prestige_value_min_max, Util.FormatCash(User.GetVehiclePrestigeAlreadyGained(dVehicle, dVehicle.Data)) + Util.Colorize("/" + Util.FormatCash(User.GetVehiclePrestigeTotal(dVehicle.Data), true), 5) + "");
        TextExtensions.SetText(lbl_carStat_socketslots, Util.FormatCash(dVehicle.Data.socketSlotCount));

        TextExtensions.SetText(lbl_prestigeStillAvailable, Util.FormatCash(User.GetVehiclePrestigeStillAvailable(dVehicle, dVehicle.Data)) + "");

        // go_carStat_special_ability
        foreach (GameObject x in go_spec_ability)
        {
            // Every ability row is hidden first, so rows left over from a vehicle with more
            // abilities do not stay visible.
            x.SetActive(false);
        }

        // counter picks the row for each ability key in iteration order, so the row arrays need at
        // least as many entries as the vehicle has abilities.
        int counter = 0;
        if (parameters != null && parameters.abilities != null)
        {
            foreach (DItem item in parameters.abilities.Items.Keys)
            {
                go_spec_ability[counter].SetActive(true);
                TextExtensions.SetText(lbl_carStat_spec_ability[counter], item.Description);
                ++counter;
            }
        }


        // OnlyHasCar
        bool hasCar = User.Me.Inventory.HasVehicle(dVehicle.VehicleID);
            // The goOnlyHasCar group is shown only when the inventory reports owning this vehicle
            // ID.
            goOnlyHasCar.SetActive(hasCar);

        // Stats progress bar
        string statText = string.Empty;
        // value is the snapshot, value2 is the current stat, vip_value is the VIP addition, and
        // each _norm is a bar fraction. They are reused across stats, so each case sets all six
        // along with statText.
        float value = 0.0f;
        float value2 = 0.0f;
        float vip_value = 0.0f;
        float value_norm = 0.0f;
        float value2_norm = 0.0f;
        float vip_value_norm = 0.0f;
        for (int i=0; i< go_stats.Length; i++)
        {
            // Index i is matched to eStatGui by cast, so go_stats must follow that enum's order;
            // an index with no case keeps the previous stat's values.
            switch (i)
            {
                case (int)VehicleParameters.eStatGui.handling:
                    {
                        value = defaultparameters.getDisplayHandling();
                        value2 = parameters.getDisplayHandling();
                        vip_value = 0.0f;
                        // Handling is shown as a rounded whole percent and scaled so that 100
                        // fills the bar.
                        statText = string.Format("{0}%", Mathf.RoundToInt(value2 + vip_value));
                        value_norm = Mathf.Clamp01(value / 100.0f);
                        value2_norm = Mathf.Clamp01((value2 + vip_value) / 100.0f); 
                        vip_value_norm = Mathf.Clamp01((value + vip_value) / 100.0f); 
                        break;
                    }
                case (int)VehicleParameters.eStatGui.speed:
                    {
                        value = defaultparameters.GetSpeedInMPH();
                        value2 = parameters.GetSpeedInMPH();
                        // The VIP speed bonus is a fraction of the current speed: with 100 mph and
                        // MaxSpeedBonus 1.1, vip_value is 10 and the label reads 110.
                        vip_value = value2 * (VIPSystem.Instance.MaxSpeedBonus-1.0f);
                        statText = string.Format("{0}", (value2 + vip_value).ToString("0.#"));
                        // Speed maps 50 to 180 mph onto 0 to 1, so 115 mph gives (115 - 50) / 130
                        // = 0.5; these fractions are not clamped here.
                        value_norm = (value - 50.0f) / (180.0f - 50.0f);
                        value2_norm = ((value2 + vip_value) - 50.0f) / (180.0f - 50.0f);
                        vip_value_norm = ((value + vip_value) - 50.0f) / (180.0f - 50.0f);
                        break;
                    }
                case (int)VehicleParameters.eStatGui.cash:
                    {
                        value = defaultparameters.GetCashBonus();
                        value2 = parameters.GetCashBonus();
                        vip_value = 0.0f;
                        statText = string.Format("+{0}%", (value2 + vip_value).ToString("0.#"));
                        // The cash bonus fills the bar at 150 percent, so a 75 percent bonus gives
                        // 0.5.
                        value_norm = Mathf.Clamp01(value / 150.0f);
                        value2_norm = Mathf.Clamp01((value2 + vip_value) / 150.0f);
                        vip_value_norm = Mathf.Clamp01((value + vip_value) / 150.0f);
                        break;
                    }
                case (int)VehicleParameters.eStatGui.score:
                    {
                        value = defaultparameters.GetScoreBonus();
                        value2 = parameters.GetScoreBonus();
                        vip_value = 0.0f;
                        statText = string.Format("+{0}%", (value2 + vip_value).ToString("0.#"));
                        value_norm = Mathf.Clamp01(value / 150.0f);
                        value2_norm = Mathf.Clamp01((value2 + vip_value) / 150.0f);
                        vip_value_norm = Mathf.Clamp01((value + vip_value) / 150.0f);
                        break;
                    }
                case (int)VehicleParameters.eStatGui.hitResist:
                    {
                        value = defaultparameters.GetHitResist();
                        value2 = parameters.GetHitResist();
                        vip_value = VIPSystem.Instance.CollisionReductionBonus;
                        // The hit resist label is clamped to 0 to 100 percent after the VIP
                        // collision reduction is added.
                        statText = string.Format("{0}%", Mathf.Clamp(value2+vip_value,0,100).ToString("0.#"));
                        value_norm = Mathf.Clamp01(value / 100.0f);
                        value2_norm = Mathf.Clamp01((value2 + vip_value) / 100.0f);
                        vip_value_norm = Mathf.Clamp01((value + vip_value) / 100.0f);
                        break;
                    }
                case (int)VehicleParameters.eStatGui.rageFillBonus:
                    {
                        value = defaultparameters.GetRageFillBonus();
                        value2 = parameters.GetRageFillBonus();
                        vip_value = VIPSystem.Instance.RageFillBonus;
                        statText = string.Format("+{0}%", (value2 + vip_value).ToString("0.#"));


                        value_norm = Mathf.Clamp01(value / 100.0f);
                        value2_norm = Mathf.Clamp01((value2 + vip_value) / 100.0f);
                        vip_value_norm = Mathf.Clamp01((value + vip_value) / 100.0f);

                        break;
                    }
                case (int)VehicleParameters.eStatGui.rageDuration:
                    {
                        value = defaultparameters.GetRageDuration();
                        value2 = parameters.GetRageDuration();
                        vip_value = VIPSystem.Instance.RageDurationBonus;
                        statText = string.Format("{0}s", (value2 + vip_value).ToString("0.#"));
                        // Rage duration fills the bar at 12 seconds, so 6 seconds gives 0.5.
                        value_norm = value / (12f);
                        value2_norm = (value2 + vip_value) / (12f);
                        vip_value_norm = (value + vip_value) / (12f);

                        break;
                    }
                case (int)VehicleParameters.eStatGui.comboTime:
                    {
                        // Combo time adds 2 seconds to the parameter value and fills the bar at 5:
                        // a parameter of 1 gives 3 s and a fraction of 0.6 before VIP.
                        value = 2.0f + defaultparameters.GetComboTime();
                        value2 = 2.0f + parameters.GetComboTime();
                        vip_value = VIPSystem.Instance.ComboTimeBonus;
                        statText = string.Format("{0}s", (value2 + vip_value).ToString("0.#"));
                        value_norm = value / (5f);
                        value2_norm = (value2 + vip_value) / (5f);
                        vip_value_norm = (value + vip_value) / (5f);
                        break;
                    }
            }
            value_norm = Mathf.Clamp01(value_norm);
            // Each stat object must have children named lbl_value, go_progressbar,
            // go_progressbar_higher, go_progressbar_lower and go_progressbar_vip.
            TextExtensions.SetText(go_stats[i].transform.Find("lbl_value").GetComponent<TextMesh>(), statText);
            
            // The gain check compares the snapshot and current values without VIP. When the
            // current value is higher, the base bar stops at the snapshot and the higher bar
            // extends to the current value plus VIP.
            if (value < value2)
            {
                go_stats[i].transform.Find("go_progressbar").GetComponent<Progressbar>().SetProgress(value_norm);
                go_stats[i].transform.Find("go_progressbar_higher").GetComponent<Progressbar>().SetProgress(value2_norm);
                go_stats[i].transform.Find("go_progressbar_lower").GetComponent<Progressbar>().SetProgress(0.0f);
                go_stats[i].transform.Find("go_progressbar_vip").GetComponent<Progressbar>().SetProgress(vip_value_norm);
            }
            else if (value2 < value)
            {
                // On a loss, full is the snapshot-plus-VIP fraction. With no VIP, a snapshot of
                // 0.8 and a current value of 0.6, lower is 0.2 and higher is 0. The base and VIP
                // bars then stop at 0.6, while the lower bar reaches 0.8 to show the lost part.
                float lower = vip_value_norm - value2_norm;
                float higher = vip_value_norm - value_norm;
                float full = vip_value_norm;
                go_stats[i].transform.Find("go_progressbar").GetComponent<Progressbar>().SetProgress(full - higher - lower);
                go_stats[i].transform.Find("go_progressbar_higher").GetComponent<Progressbar>().SetProgress(0.0f);
                go_stats[i].transform.Find("go_progressbar_lower").GetComponent<Progressbar>().SetProgress(full);
                go_stats[i].transform.Find("go_progressbar_vip").GetComponent<Progressbar>().SetProgress(full - lower);
            }
            else
            {
                // Unchanged stats show only the base and VIP bars.
                go_stats[i].transform.Find("go_progressbar").GetComponent<Progressbar>().SetProgress(value_norm);
                go_stats[i].transform.Find("go_progressbar_higher").GetComponent<Progressbar>().SetProgress(0.0f);
                go_stats[i].transform.Find("go_progressbar_lower").GetComponent<Progressbar>().SetProgress(0.0f);
                go_stats[i].transform.Find("go_progressbar_vip").GetComponent<Progressbar>().SetProgress(vip_value_norm);
            }
            
        }

    }
}
