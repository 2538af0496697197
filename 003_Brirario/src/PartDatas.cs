/*
 * Parses the vehicle part balance string into the static partdatas dictionary, which groups part
 * rows by vehicle ID, and looks parts up in it. Each part's requirement is a DReward of coin, gold
 * and three part-token tiers; coin and timer are zeroed when the matching GameDatas flags turn
 * those costs off. A separate static record tracks which vehicle and part type pairs have been
 * shown, written by SetShowed and read by IsShowed.
 */
using System;
using System.Collections.Generic;

public class PartDatas
{
    public int vehicleID;
    public int partID;
    public DReward Requirement;
    public int timer;
    public int vehicleLevelRequired;
    public int prestigePoint;
    public VehicleParameters Parameters;
    public bool isAvailable = true;

    /// <summary>
    /// Vehicle ID mapped to its parts, in load order.
    /// </summary>
    public static Dictionary<int, List<PartDatas>> partdatas = new Dictionary<int, List<PartDatas>>(); 

    public PartDatas ()
    {
    }

    public bool IsWeapon ()
    {
        // Weapon parts are IDs 2001 to 2099; both bounds are exclusive.
        return (this.partID > 2000 && this.partID < 2100);
    }

    /// <summary>
    /// Scratch field reused by GetPartData; it keeps the last looked-up vehicle's list between
    /// calls.
    /// </summary>
    private static  List<PartDatas> _tempPartDatas = null;

    public static bool LoadPartDatas (string balanceString)
    {
        string[] arr = balanceString.Trim ().Split (new char[]{ ';' });

        if (arr != null) {

            // Cleared before parsing, so a malformed row returns false with only the rows before
            // it loaded.
            partdatas.Clear ();

            foreach (string tempStr in arr) {
                string[] ds = tempStr.Trim ().Split (new char[]{ '#' });
                // Rows with one field or none, such as an empty trailing row, are skipped; any
                // other count but 13 aborts the whole load.
                if (ds != null && ds.Length > 1) {
                    if (ds.Length == 13) {
                        int i = 0;
                        PartDatas pd = new PartDatas ();
                        pd.vehicleID = Util_Server.Int_TryParse (ds [i++]);
                        pd.partID = Util_Server.Int_TryParse (ds [i++]);
                        pd.Requirement = new DReward ();
                        int requireCoin = Util_Server.Int_TryParse (ds [i++]);
                        // The coin entry is always set, at 0 when cash is off, so the requirement
                        // always lists coin.
                        if (GameDatas.USE_CASH_FOR_VEHICLE_PARTS) {
                            pd.Requirement.SetItemAmount (new DItem (eItemID.coin), requireCoin);
                        } else {
                            pd.Requirement.SetItemAmount (new DItem (eItemID.coin), 0);
                        }
                        // Gold, then bronze, silver and gold part tokens, following the field
                        // order.
                        pd.Requirement.SetItemAmount (new DItem (eItemID.gold), Util_Server.Int_TryParse (ds [i++]));
                        pd.Requirement.SetItemAmount (new DItem (eItemID.token_vehicle_parts_bronze), Util_Server.Int_TryParse (ds [i++]));
                        pd.Requirement.SetItemAmount (new DItem (eItemID.token_vehicle_parts_silver), Util_Server.Int_TryParse (ds [i++]));
                        pd.Requirement.SetItemAmount (new DItem (eItemID.token_vehicle_parts_gold), Util_Server.Int_TryParse (ds [i++]));
                        pd.vehicleLevelRequired = Util_Server.Int_TryParse (ds [i++]);
                        pd.timer = Util_Server.Int_TryParse (ds [i++]);
                        // The timer is parsed but forced to 0 when part timers are off.
                        if (!GameDatas.USE_TIMER_FOR_VEHICLE_PARTS) {
                            pd.timer = 0;
                        }
                        pd.prestigePoint = Util_Server.Int_TryParse (ds [i++]);
                        eItemID exID = (eItemID)Util_Server.Int_TryParse (ds [i++]);
                        int exAmount = Util_Server.Int_TryParse (ds [i++]);
                        pd.Parameters = new VehicleParameters ();
                        pd.Parameters.extras = new DReward ();
                        // The extra item takes exAmount as the DItem constructor's second
                        // argument, with a count of 1 in the reward.
                        pd.Parameters.extras.AddItem (new DItem (exID, exAmount), 1);
                        // isAvailable
                        pd.isAvailable = (Util_Server.Int_TryParse (ds [i++]) == 1);

                        // Appends the part to its vehicle's list, creating the list the first time
                        // that vehicle appears.
                        if (!partdatas.ContainsKey (pd.vehicleID)) {
                            partdatas.Add (pd.vehicleID, new List<PartDatas> () { pd });
                        }
                        else {
                            partdatas [pd.vehicleID].Add (pd);
                        }
                    } else {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Finds a part by vehicle ID and part ID; null when either is unknown.
    /// </summary>
    public static PartDatas GetPartData (int vhcId, int partID)
    {
        _tempPartDatas = null;
        if (partdatas.ContainsKey (vhcId)) {
            _tempPartDatas = partdatas [vhcId];
        }

        if (_tempPartDatas != null) {
            foreach (PartDatas pd in _tempPartDatas) {
                if (pd.vehicleID == vhcId && pd.partID == partID) {
                    return pd;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Vehicle ID to part type to shown flag.
    /// </summary>
    public static Dictionary<int, Dictionary<int, bool>> showedParts = new Dictionary<int, Dictionary<int, bool>> ();

    /// <summary>
    /// Marks the pair as shown, creating the inner dictionary when needed; calling it twice is
    /// harmless.
    /// </summary>
    public static void SetShowed (int vhcID, int partType)
    {
        if (!showedParts.ContainsKey (vhcID)) {
            showedParts.Add (vhcID, new Dictionary<int, bool> (){ { partType, true } });
        } else {
            if (!showedParts [vhcID].ContainsKey (partType)) {
                showedParts [vhcID].Add (partType, true);
            } else {
                showedParts [vhcID] [partType] = true;
            }
        }
    }

    public static bool IsShowed (int vhcID, int partType)
    {
        // False for any pair never passed to SetShowed.
        return (showedParts.ContainsKey (vhcID) && showedParts [vhcID].ContainsKey (partType) && showedParts [vhcID] [partType]);
    }
}
