/*
 * Parses the mystery box balance string into the static mysteryBoxes list and answers lookups on
 * it. The string has two '|'-separated sections: box rows first, then reward rows that attach
 * items to boxes already parsed, so a reward only lands if its box is in the first section. Rows
 * are split by ';' and fields by '#'. Rows with the wrong field count or a blank first field are
 * skipped. Every lookup method searches the same static list.
 */
using System;
using System.Collections.Generic;

public class MysteryBoxDatas {
    /// <summary>
    /// Shared generator used by GetRandomMysteryBoxData.
    /// </summary>
    private static System.Random rnd = new System.Random ();
    public static List<DMysteryBox> mysteryBoxes = new List<DMysteryBox> ();

    public static bool LoadMysteryBoxDatas (string balanceString)
    {
        // Anything other than exactly two sections returns false before the box list is cleared,
        // leaving earlier data in place.
        string[] arr = balanceString.Trim ().Split (new char[]{ '|' });

        if (arr != null && arr.Length == 2) {

            /*=============== MYSTERY BOXES ===============*/
            mysteryBoxes.Clear ();
            string[] dArr = arr [0].Trim ().Split (new char[]{ ';' });

            if (dArr != null) {
                foreach (string tempStr in dArr) {
                    string[] ds = tempStr.Trim ().Split (new char[]{ '#' });

                    if (ds != null) {
                        int i = 0;
                        // Box fields in order: special ID, name, image URI, description, gold
                        // price, type, roll time cost, win probability, reward count, probability
                        // total, availability flag where 1 means available.
                        if (ds.Length == 11 && ds [i].Trim () != "") {
                            int specialID = Util_Server.Int_TryParse (ds [i++]);
                            string name = ds [i++];
                            string imgUri = ds [i++];
                            string description = ds [i++];
                            int price = Util_Server.Int_TryParse (ds [i++]);
                            // The price becomes a sell-price reward of that much gold; the gold
                            // item is built with the box name as its third argument.
                            DItem _goldItem = new DItem (eItemID.gold, 0, name);
                            DReward sellPrice = new DReward (new Dictionary<DItem, int> () { { _goldItem, price } });
                            int t = Util_Server.Int_TryParse (ds [i++]);
                            // An undefined type number falls back to Silver.
                            DMysteryBox.eType type = System.Enum.IsDefined (typeof(DMysteryBox.eType), t) ? (DMysteryBox.eType)t : DMysteryBox.eType.Silver;
                            int rollTimeCost = Util_Server.Int_TryParse (ds [i++]);

                            int winProbability = Util_Server.Int_TryParse (ds [i++]);
                            int rewardCount = Util_Server.Int_TryParse (ds [i++]);
                            int probabilityTotal = Util_Server.Int_TryParse (ds [i++]);

                            bool isAvailable = (Util_Server.Int_TryParse (ds [i++]) == 1);

                            DMysteryBox db = new DMysteryBox (eItemID.mysteryBox, specialID, type, name, sellPrice, price, 
                                     winProbability, rewardCount, rollTimeCost, probabilityTotal, isAvailable, imgUri, description, null);

                            mysteryBoxes.Add (db);
                        }
                    }
                }
            }

            /*=============== MYSTERY REWARD ===============*/
            dArr = arr [1].Trim ().Split (new char[]{ ';' });
            if (dArr != null) {
                foreach (string tempStr in dArr) {
                    string[] ds = tempStr.Trim ().Split (new char[]{ '#' });

                    if (ds != null) {
                        int i = 0;
                        // Reward fields in order: box ID, item ID, rate, amount, special ID, win
                        // amount, minimum opportunity, maximum opportunity.
                        if (ds.Length == 8 && ds [i].Trim () != "") {
                            int mysteryID = Util_Server.Int_TryParse (ds [i++]);
                            DMysteryBox mysteryBox = GetMysteryBoxData (mysteryID);
                            // Rewards for a box ID not loaded in the first section are dropped.
                            if (mysteryBox != null) {
			    
                                int itemID = Util_Server.Int_TryParse (ds [i++]);
                                int rate = Util_Server.Int_TryParse (ds [i++]);
								
                                int amount = Util_Server.Int_TryParse (ds [i++]);
                                int specialID = Util_Server.Int_TryParse (ds [i++]);
                                int winAmount = Util_Server.Int_TryParse (ds [i++]);

                                int opportunityMin = 0, opportunityMax = 0 ;
                                // int.TryParse sets 0 on a bad value, so an unparsable bound
                                // counts as absent.
                                int.TryParse(ds[i++], out opportunityMin);
                                int.TryParse(ds [i++], out opportunityMax);

                                // A positive maximum takes priority over the minimum: min 3 with
                                // max 5 gives 5, min 3 with max 0 gives 3, and both 0 gives 0.
                                int opportunity = 0;
                                if(opportunityMin > 0) {
                                    opportunity = opportunityMin;
                                }
                                if(opportunityMax > 0) {
                                    opportunity = opportunityMax;
                                }
                                DMysteryItem mItem = new DMysteryItem (DItem.Create ((eItemID)itemID, amount, specialID, 0, 0, 0), rate, winAmount,opportunity);
                                mysteryBox.AddItem (mItem);
                            }
                        }
                    }
                }
            }
        } else {
            return false;
        }
        // Returns true even when individual rows were skipped.
        return true;
    }

    public static DMysteryBox GetMysteryBoxData (int mysteryID)
    {
        // Linear search; if IDs repeat, the first box with that special ID wins.
        for (int i = 0; i < mysteryBoxes.Count; i++) {
            if (mysteryBoxes [i].SpecialID == mysteryID) {
                return mysteryBoxes [i];
            }
        }
        return null;
    }

    public static DMysteryBox GetRandomMysteryBoxData (List<DMysteryBox.eType> types)
    {
        List<DMysteryBox> rnds = new List<DMysteryBox> ();
        foreach (DMysteryBox db in mysteryBoxes) {
            if (types.Contains (db.Type))
                rnds.Add (db);
        }
        // null when no loaded box has one of the requested types.
        if (rnds.Count <= 0)
            return null;

        // Next's upper bound is exclusive, so each matching box has an equal chance.
        return rnds [rnd.Next (0, rnds.Count)];
    }

    public static List<DMysteryBox> GetMysteryBoxDatasByReward (List<eItemID> itemIDs)
    {
        // This local shadows the static field, which is therefore reached by class name below.
        List<DMysteryBox> mysteryBoxes = new List<DMysteryBox> ();
        if (itemIDs != null && itemIDs.Count > 0) {
            foreach (DMysteryBox box in MysteryBoxDatas.mysteryBoxes) {
                bool b = false;
                if (box != null) {
                    foreach (DMysteryItem item in box.Items) {
                        // The flag b adds each box at most once, even if several of its items
                        // match; items with amount 0 or below never count.
                        if (item.Amount > 0 && itemIDs.Contains (item.Item.ItemID) && b == false) {
                            b = true;
                            mysteryBoxes.Add (box);
                        }
                    }
                }
            }
        } else {
            // With no filter, the static list itself is returned rather than a copy.
            mysteryBoxes = MysteryBoxDatas.mysteryBoxes;
        }
        return mysteryBoxes;
    }

    public static bool IsMysteryboxTutorialEnabled (eItemID itemID)
    {
        // True only for the ten listed bronze and silver token IDs.
        return (itemID == eItemID.token_vehicle_bronze || itemID == eItemID.token_vehicle_silver || itemID == eItemID.token_vehicle_upgrade_bronze || itemID == eItemID.token_vehicle_upgrade_silver
            || itemID == eItemID.token_vehicle_parts_bronze || itemID == eItemID.token_vehicle_parts_silver
            || itemID == eItemID.token_weapon_bronze || itemID == eItemID.token_weapon_silver || itemID == eItemID.token_weapon_upgrade_bronze || itemID == eItemID.token_weapon_upgrade_silver);
    }
}
