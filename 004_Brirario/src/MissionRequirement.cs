/*
 * Checks whether the current player meets one mission requirement. If not, it prepares a shortfall
 * text and a button action that opens the screen where the requirement can be met. A caller
 * constructs it with a requirement type and threshold, calls Set with the game mode, then reads
 * the returned bool together with hasRequirement, txt_need and OnBtn. Player state is read through
 * User.Me, and the button actions start coroutines on CGame.Instance or GUI_2D.Instance. txt_need
 * and OnBtn are only assigned on paths that return true, and Reset does not clear them, so they
 * keep their last values otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class MissionRequirement
{
    public RequirementType rType;
    /// <summary>
    /// Threshold to compare against; for vehicle and weapon requirements it is cast to int and used
    /// as an ID.
    /// </summary>
    public float param;
    /// <summary>
    /// Ammo target computed by Set from mission progress; only the ammo case writes it apart from
    /// Reset.
    /// </summary>
    public float param2;
    /// <summary>
    /// The constructor overwrites this initializer with its argument, so it is null when no list is
    /// passed; only the ammo case reads it.
    /// </summary>
    public List<int> missionIDs = new List<int>();
    /// <summary>
    /// Set turns this on for every listed type, even when it then returns false; only the default
    /// branch turns it off.
    /// </summary>
    public bool hasRequirement = false;
    public string txt_need = string.Empty;
    /// <summary>
    /// No-op default, so invoking the button before a successful Set does nothing.
    /// </summary>
    public Action OnBtn = delegate
    {
    };

    public MissionRequirement(RequirementType rType, float param, List<int> missionID = null)
    {
        this.rType = rType;
        this.param = param;
        this.missionIDs = missionID;
    }
    public void Reset()
    {
        param2 = 0;
        hasRequirement = false;
    }
    /// <summary>
    /// Returns true when the requirement is unmet and an action is offered, and false when it is
    /// met or cannot be judged, such as when there is no vehicle.
    /// </summary>
    public bool Set(GameMode gm)
    {
        hasRequirement = true;
        switch (rType)
        {
            case RequirementType.fuel:
                {
                    DVehicle v = User.Me.Vehicle;
                    if (v == null) return false;
                    // The vehicle's fuel value at its upgrade level, including the VIP adjustment,
                    // is what gets compared to param.
                    float fuelLevel = v.GetFuelVehicleParameterOnLevelWithVIP(v.fuelLevel);
                    if (fuelLevel >= param)
                        return false;
                    // Example: param 50 and fuelLevel 35 produce "+15" after Util.FormatFloat.
                    txt_need = string.Format("+{0}", Util.FormatFloat(param - fuelLevel));
                    OnBtn = delegate ()
                    {
                        GUI_Garage.isFirstVisit = false;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());

                    };
                    return true;
                }
            case RequirementType.armor:
                {
                    DVehicle v = User.Me.Vehicle;
                    if (v == null) return false;
                    float armorLevel = v.GetArmorVehicleParameterOnLevelWithVIP(v.armorLevel);
                    if (armorLevel >= param)
                        return false;
                    txt_need = string.Format("+{0}", Util.FormatFloat(param - armorLevel));
                    OnBtn = delegate ()
                    {
                        GUI_Garage.isFirstVisit = false;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
                    };
                    return true;
                }
            case RequirementType.ammo:
                {
                    DWeapon w = User.Me.Weapon;
                    // Without mission IDs there is no progress to measure, so nothing is
                    // requested.
                    if (missionIDs == null || missionIDs.Count < 0)
                        return false;
                    param2 = 0;
                    if (missionIDs != null)
                    {
                        foreach (int id in missionIDs)
                        {
                            // Example: param 100 and progress 0.3 give CeilToInt(70) = 70; the
                            // largest positive remainder across all missions is kept.
                            int d = Mathf.CeilToInt(param * (1 - gm.GetMissionProgress(id)));
                            if (d > 0 && d > param2)
                                param2 = d;
                        }
                    }
                    // Every listed mission left no positive remainder, so no ammo is needed.
                    if (param2 <= 0)
                        return false;
                    // Without weapon data the full remaining amount is shown instead of a
                    // difference.
                    if (w == null || w.Data == null)
                    {
                        txt_need = string.Format("+{0}", Util.FormatFloat(param2));
                    }
                    else
                    {
                        float ammo = User.Me.Inventory.GetAmmo(w.Data.ammoID);
                        // Example: param2 70 and 40 ammo held produce "+30".
                        if (ammo >= param2)
                            return false;
                        txt_need = string.Format("+{0}", Util.FormatFloat(param2 - ammo));
                    }
                    OnBtn = delegate ()
                    {
                        GUI_Weapons.isFirstVisit = false;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());

                    };
                    return true;
                }
            case RequirementType.damage:
                {
                    DWeapon w = User.Me.Weapon;
                    // With no weapon data this still returns true with an empty text, so the
                    // button is offered without an amount.
                    if (w == null || w.Data == null)
                    {
                        txt_need = string.Empty;
                    }
                    else
                    {
                        float damage = w.Data.GetDamageUpgradeValue(w.evolveLevel, w.damageLevel);
                        if (damage >= param)
                            return false;
                        txt_need = string.Format("+{0}", Util.FormatFloat(param - damage));
                    }
                    OnBtn = delegate ()
                    {
                        GUI_Weapons.isFirstVisit = false;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
                    };
                    return true;
                }
            case RequirementType.cooldown:
                {
                    DWeapon w = User.Me.Weapon;
                    if (w == null || w.Data == null)
                    {
                        txt_need = string.Empty;
                    }
                    else
                    {
                        float cooldown = w.Data.GetCooldownUpgradeValue(w.evolveLevel, w.reloadLevel);
                        if (cooldown >= param)
                            return false;
                        txt_need = string.Format("+{0}", Util.FormatFloat(param - cooldown));
                    }
                    OnBtn = delegate ()
                    {
                        GUI_Weapons.isFirstVisit = false;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
                    };
                    return true;
                }
            case RequirementType.vehicle:
                {
                    // param holds the required vehicle's ID here.
                    if (User.Me.Inventory.HasVehicle((int)param))
                        return false;
                    VehicleDatas vd = VehicleDatas.GetVehicleDatas((int)param);
                    txt_need = vd.Name();
                    OnBtn = delegate ()
                    {
                        GUI_Garage.isFirstVisit = false;
                        // Selects the required vehicle before opening the garage.
                        GUI_2D.Instance.StartCoroutine(User.Me.SetSelectedVehicle(vd.vehicleID));
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());

                    };
                    return true;
                }
            case RequirementType.weapon:
                {
                    WeaponDatas wd = WeaponDatas.GetDatas((int)param);
                    WeaponDatas wdSelected = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
                    // Met when the selected weapon belongs to the same collection as the required
                    // one, not necessarily the same part.
                    if (wd != null && wdSelected != null && wd.collection == wdSelected.collection)
                        return false;
                    // With no data for the required weapon there is nothing to show or select.
                    if (wd == null)
                        return false;
                    // Reached also when the selected weapon lookup returned null.
                    txt_need = wd.Name();
                    OnBtn = delegate ()
                    {
                        GUI_Weapons.isFirstVisit = false;
                        // Makes the required weapon the selected one before the weapons screen
                        // opens.
                        User.Me.SelectedWeapon = wd.partID;
                        CGame.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
                    };
                    return true;
                }
            default:
                // Unlisted types count as having no requirement at all.
                hasRequirement = false;
                return false;
        }
    }
}
