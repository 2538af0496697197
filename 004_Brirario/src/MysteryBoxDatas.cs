/*
 * Parses a balance string into the shared static list of mystery boxes and the items each box can
 * give, then serves lookups over that list. The string holds two sections split by '|': box
 * records come first, then item records, each split by ';' and then by '#'. Item records find
 * their box through GetMysteryBoxData, so the box section must be loaded before items can attach
 * to anything. LoadMysteryBoxDatas must run before the other lookups return data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MysteryBoxDatas {
	/// <summary>
	/// Shared generator used only by GetRandomMysteryBoxData.
	/// </summary>
	private static System.Random rnd = new System.Random();

	public static List<DMysteryBox> mysteryBoxes = new List<DMysteryBox>();

	public static bool LoadMysteryBoxDatas(string balanceString) {
		// Anything other than exactly two '|' sections returns false before the list is cleared,
		// so earlier loaded boxes stay in place.
		var score = balanceString.Trim().Split('|');

		if (score != null && score.Length == 2) {
			// From here on, bad records are skipped silently rather than failing the load, so the
			// result can be a partial list.
			mysteryBoxes.Clear();

			var lootBoxes = score[0].Trim().Split(';');
			if (lootBoxes != null) {
				foreach (string box in lootBoxes) {
					var boxInfos = box.Trim().Split('#');
					if (boxInfos != null) {
						int index = 0;
						// A record needs exactly 11 fields and a non-blank first field, so an
						// empty entry from a trailing ';' is skipped.
						if (boxInfos.Length == 11 && boxInfos[index].Trim() != string.Empty) {
							int mysteryID = Util_Server.Int_TryParse(boxInfos[index++]);
							string nameLoca = boxInfos[index++];
							string descLoca = boxInfos[index++];
							string imageStr = boxInfos[index++];
							int price = Util_Server.Int_TryParse(boxInfos[index++]);

							// The price becomes a gold reward with a single entry, for example
							// price 50 gives gold x50.
							DItem gold = new DItem(eItemID.gold, 0, nameLoca);
							DReward priceReward = new DReward(new Dictionary<DItem, int> { { gold, price } });

							int type = Util_Server.Int_TryParse(boxInfos[index++]);
							// Unknown type values fall back to none instead of failing the load.
							DMysteryBox.eType boxType = Enum.IsDefined(typeof(DMysteryBox.eType), type)
								? (DMysteryBox.eType)type
								: DMysteryBox.eType.none;

							
							int requirePrestigePoint = Util_Server.Int_TryParse(boxInfos[index++]);
							int specialtyItemRequirementAmount = Util_Server.Int_TryParse(boxInfos[index++]);
							int specialtyItemGiftAmount = Util_Server.Int_TryParse(boxInfos[index++]);
							int specialtyItemCode = Util_Server.Int_TryParse(boxInfos[index++]);
							// Only the text "1" makes the box available; any other value,
							// including one that fails to parse, gives false.
							bool isAvailable = Util_Server.Int_TryParse(boxInfos[index++]) == 1;
							
							
							DMysteryBox mBox = new DMysteryBox(eItemID.mysteryBox, mysteryID, 
							boxType, nameLoca, priceReward, price, 
							specialtyItemRequirementAmount,specialtyItemGiftAmount,
							requirePrestigePoint,specialtyItemCode,
							isAvailable,
							descLoca, imageStr);
							
							mysteryBoxes.Add(mBox);
						}
					}
				}
			}

			var mysteryItems = score[1].Trim().Split(';');
			if (mysteryItems != null) {
				foreach (string item in mysteryItems) {
					var itemInfos = item.Trim().Split('#');
					if (itemInfos != null) {
						int index = 0;
						// Item records need exactly 8 fields: box id, item id, amount, special id,
						// level, forge point, extra money, extra gold.
						if (itemInfos.Length == 8 && itemInfos[index].Trim() != string.Empty) {
							int mysteryID = Util_Server.Int_TryParse(itemInfos[index++]);
							// Items whose box id matches no loaded box are dropped.
							DMysteryBox box = GetMysteryBoxData(mysteryID);
							if (box != null) {
								eItemID itemID = (eItemID)Util_Server.Int_TryParse(itemInfos[index++]);
								int itemAmount = Util_Server.Int_TryParse(itemInfos[index++]);
								int specialID = Util_Server.Int_TryParse(itemInfos[index++]);
								int level = Util_Server.Int_TryParse(itemInfos[index++]);
								int forgePoint = Util_Server.Int_TryParse(itemInfos[index++]);

								int extraMoney = 0;
								int extraGold = 0;
								// A failed int.TryParse leaves the value at 0, which the checks
								// below treat as no extra.
								int.TryParse(itemInfos[index++], out extraMoney);
								int.TryParse(itemInfos[index++], out extraGold);

								// Only one extra is kept, and gold wins when both are positive:
								// extraMoney 5 and extraGold 3 give extra 3.
								int extra = 0;
								if (extraMoney > 0) {
									extra = extraMoney;
								}
								if (extraGold > 0) {
									extra = extraGold;
								}

								DItem dItem = DItem.Create(itemID, specialID, level, 0, 0, 0, 0);
								DMysteryItem mItem = new DMysteryItem(dItem, itemAmount, forgePoint, extra);
								
								box.AddItem(mItem);
							}
						}
					}
				}
			}
		} else {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Linear scan that returns the first box with a matching SpecialID, or null when none matches.
	/// </summary>
	public static DMysteryBox GetMysteryBoxData(int mysteryID) {
		for (int i = 0; i < mysteryBoxes.Count; i++) {
			if (mysteryBoxes[i].SpecialID == mysteryID) {
				return mysteryBoxes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Picks uniformly among boxes whose type is in the list; Next's upper bound is exclusive, so
	/// every index is reachable. Returns null when nothing matches, and types must not be null.
	/// </summary>
	public static DMysteryBox GetRandomMysteryBoxData(List<DMysteryBox.eType> types) {
		List<DMysteryBox> customBoxes = new List<DMysteryBox>();
		foreach (DMysteryBox box in mysteryBoxes) {
			if (types.Contains(box.Type)) {
				customBoxes.Add(box);
			}
		}

		return customBoxes.Count > 0 ? customBoxes[rnd.Next(0, customBoxes.Count)] : null;
	}

	/// <summary>
	/// A box is added at most once even when several of its items match, and only items with a
	/// positive amount count.
	/// </summary>
	public static List<DMysteryBox> GetMysteryBoxDatasByReward(List<eItemID> itemIDs) {
		List<DMysteryBox> boxes = new List<DMysteryBox>();

		if (itemIDs != null && itemIDs.Count > 0) {
			foreach (DMysteryBox box in mysteryBoxes) {
				bool added = false;
				if (box != null) {
					foreach (DMysteryItem item in box.Items) {
						if (item.Amount > 0 && itemIDs.Contains(item.Item.ItemID) && !added) {
							added = true;
							boxes.Add(box);
						}
					}
				}
			}
		} else {
			// A null or empty filter returns the shared list itself, not a copy, so changing the
			// result changes mysteryBoxes.
			boxes = mysteryBoxes;
		}
		return boxes;
	}

	/// <summary>
	/// True only for the bronze and silver vehicle, vehicle upgrade, vehicle parts, weapon and
	/// weapon upgrade tokens; no gold token is included.
	/// </summary>
	public static bool IsMysteryboxTutorialEnabled(eItemID itemID) {
		return itemID == eItemID.token_vehicle_bronze
				|| itemID == eItemID.token_vehicle_silver
				|| itemID == eItemID.token_vehicle_upgrade_bronze
				|| itemID == eItemID.token_vehicle_upgrade_silver
				|| itemID == eItemID.token_vehicle_parts_bronze
				|| itemID == eItemID.token_vehicle_parts_silver
				|| itemID == eItemID.token_weapon_bronze
				|| itemID == eItemID.token_weapon_silver
				|| itemID == eItemID.token_weapon_upgrade_bronze
				|| itemID == eItemID.token_weapon_upgrade_silver;
	}

}
