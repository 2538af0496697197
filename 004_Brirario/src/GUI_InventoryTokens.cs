using UnityEngine;

/// <summary>
/// Text counters for tokens, ammo, timer tickets and event tickets. Each array's size must match
/// the indices used below, or the lookup throws.
/// </summary>
public class GUI_InventoryTokens : MonoBehaviour
{
    #region Members
    [Header("Inventory")]
    public TextMesh[] goTokenVehicleValues;
    public TextMesh[] goTokenVehicleUpgradeValues;
    public TextMesh[] goTokenVehiclePartValues;
    public TextMesh[] goTokenWeaponValues;
    public TextMesh[] goTokenWeaponUpgradeValues;
    public TextMesh[] goAmmoValues;
    public TextMesh[] goTicketValues;
    public TextMesh[] goTimerValues;
    #endregion

    #region Init
    public void Init()
    {
        SetTokens();
    }

    void SetTokens()
    {
        // The token counts go through FormatCash, while the ammo and ticket counts are printed
        // raw.
        goTokenVehicleValues[0].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_bronze]));
        goTokenVehicleValues[1].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_silver]));
        goTokenVehicleValues[2].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_gold]));

        goTokenVehicleUpgradeValues[0].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_upgrade_bronze]));
        goTokenVehicleUpgradeValues[1].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_upgrade_silver]));
        goTokenVehicleUpgradeValues[2].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_upgrade_gold]));

        goTokenVehiclePartValues[0].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_parts_bronze]));
        goTokenVehiclePartValues[1].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_parts_silver]));
        goTokenVehiclePartValues[2].SetText("x" + Util.FormatCash(User.Params[eItemID.token_vehicle_parts_gold]));

        goTokenWeaponValues[0].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_bronze]));
        goTokenWeaponValues[1].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_silver]));
        goTokenWeaponValues[2].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_gold]));

        goTokenWeaponUpgradeValues[0].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_upgrade_bronze]));
        goTokenWeaponUpgradeValues[1].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_upgrade_silver]));
        goTokenWeaponUpgradeValues[2].SetText("x" + Util.FormatCash(User.Params[eItemID.token_weapon_upgrade_gold]));

        goAmmoValues[0].SetText("x" + User.GetAmmo(eWeaponCollection.rifle));
        goAmmoValues[1].SetText("x" + User.GetAmmo(eWeaponCollection.shotgun));
        goAmmoValues[2].SetText("x" + User.GetAmmo(eWeaponCollection.minigun));

        // Four timer tickets map to elements 0 to 3, and the endurance and challenge tickets to
        // elements 0 and 1.
        goTimerValues[0].SetText("x" + User.Params[eItemID.timerTicket0]);
        goTimerValues[1].SetText("x" + User.Params[eItemID.timerTicket1]);
        goTimerValues[2].SetText("x" + User.Params[eItemID.timerTicket2]);
        goTimerValues[3].SetText("x" + User.Params[eItemID.timerTicket3]);

        goTicketValues[0].SetText("x" + User.Params[eItemID.enduranceTicket]);
        goTicketValues[1].SetText("x" + User.Params[eItemID.challengeTicket]);
    }
    #endregion
    #region Refresh
    public void Refresh()
    {
        SetTokens();
    }
    #endregion
    #region Update
    public void OnUpdate(bool inputEnabled)
    {
    }
    #endregion
}
