/*
 * Holds one player's item counts and keeps them in step with the game server and the menus.
 * `Items` is the live inventory and `LastItems` is a snapshot of it. `LoadMyInventory` and
 * `SaveMyInventory` turn a short-keyed hashtable into `Items` and back. The request methods
 * (`ConsumeItem`, `AddReward`, the Update*, modifier, guild and market calls) send strings through
 * `ServerCommunication`, which needs `ClearParams` before its `AddParams` calls. Each response
 * handler first copies `Items` into `LastItems`, merges the server's list through `FromHashtable`,
 * and then runs `OnParamChanged`. That method turns each difference between the two into quest
 * events, moves the snapshot forward and refreshes any open screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region UserInventory
/// <summary>
/// Serializable bag of item amounts keyed by `DItem`. The keys can also be the `DWeapon`,
/// `DVehicle` and `DPart` subclasses, which carry their own upgrade and ownership state.
/// </summary>
[System.Serializable]
public class UserInventory
{
	/// <summary>
	/// Raised by `OnAddModifierToSlot` once a modifier response with a hashtable payload has been
	/// merged and its sockets applied.
	/// </summary>
	public System.Action OnAddModifierSuccess;
	/// <summary>
	/// Raised by `OnAddModifierToSlot` when the response is null, has no data, has userID -1 or its
	/// data is not a hashtable. The shown code only ever passes -999.
	/// </summary>
	public System.Action<int> OnAddModifierFailed;

	/// <summary>
	/// Live amounts. `Reset` replaces this object with a new one, so code that keeps a reference to
	/// an older `Items` stops seeing later changes.
	/// </summary>
	public DReward Items = new DReward();
	/// <summary>
	/// Snapshot used to work out what changed. It is refilled from `Items` after a load and at the
	/// start of each server response, and `OnParamChanged` moves each entry forward once its change
	/// has been reported.
	/// </summary>
	public DReward LastItems = new DReward();

	public UserInventory()
	{
		Items = new DReward();
	}

	/// <summary>
	/// Amount of a plain item type, as returned by `DReward.GetItemAmount` on the live inventory.
	/// </summary>
	public int Get(eItemID itemID)
	{
		return Items.GetItemAmount(itemID);
	}

	/// <summary>
	/// Same lookup but keyed by a full `DItem`, so special IDs such as a mystery box's type take
	/// part in the match.
	/// </summary>
	public int Get(DItem item)
	{
		return Items.GetItemAmount(item);
	}

	/// <summary>
	/// Snapshot amount. `OnAddItemSuccess_IE` compares it with `Get` to find how many prestige and
	/// VIP points a response added.
	/// </summary>
	public int GetLast(eItemID itemID)
	{
		return LastItems.GetItemAmount(itemID);
	}

	/// <summary>
	/// Positive values go to `AddItem`. Zero and negative values go to `RemoveItem` with the value
	/// passed unchanged.
	/// </summary>
	public void Add(eItemID itemID, int value)
	{
		if (value > 0)
			Items.AddItem(new DItem(itemID), value);
		else
			Items.RemoveItem(new DItem(itemID), value);
	}

	/// <summary>
	/// Same split as the `eItemID` overload, but for a caller-built `DItem`, which keeps its
	/// special IDs.
	/// </summary>
	public void Add(DItem item, int value)
	{
		if (value > 0)
			Items.AddItem(item, value);
		else
			Items.RemoveItem(item, value);
	}

	/// <summary>
	/// Overwrites the amount instead of adding to it.
	/// </summary>
	public void Set(eItemID itemID, int value)
	{
		Items.SetItemAmount(new DItem(itemID), value);
	}

	/// <summary>
	/// Builds `Items` from the saved string. An empty string seeds only starter coin and gold and
	/// returns at once. In that case the default vehicle and the `LastItems` snapshot at the end of
	/// the method are skipped.
	/// </summary>
	public void LoadMyInventory(string s_data)
	{
		// The string is compared with `string.Empty` only; any other value goes through
		// `User.ToHashTable`.
		if (s_data == string.Empty)
		{
			Items.SetItemAmount(new DItem(eItemID.coin), GameDatas.USER_STARTER_COIN);
			Items.SetItemAmount(new DItem(eItemID.gold), GameDatas.USER_STARTER_GOLD);
			return;
		}
		else
		{
			// The keys below are the same short keys that `SaveMyInventory` writes. A missing key
			// is null in a `Hashtable`, which selects the default in each conditional.
			Hashtable dat = User.ToHashTable(s_data);

			// Each scalar uses the stored number, or else a default: the starter constants for
			// coin and gold, 0 for the rest. `int.Parse` throws on text that is not an integer, so
			// one malformed value stops the whole load.
			Items.SetItemAmount(new DItem(eItemID.coin), dat["C"] != null ? int.Parse(dat["C"].ToString()) : GameDatas.USER_STARTER_COIN);
			Items.SetItemAmount(new DItem(eItemID.gold), dat["G"] != null ? int.Parse(dat["G"].ToString()) : GameDatas.USER_STARTER_GOLD);
			Items.SetItemAmount(new DItem(eItemID.challengeTicket), dat["T"] != null ? int.Parse(dat["T"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.enduranceTicket), dat["EnT"] != null ? int.Parse(dat["EnT"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.timerTicket0), dat["tt0"] != null ? int.Parse(dat["tt0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.timerTicket1), dat["tt1"] != null ? int.Parse(dat["tt1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.timerTicket2), dat["tt2"] != null ? int.Parse(dat["tt2"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.timerTicket3), dat["tt3"] != null ? int.Parse(dat["tt3"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.token_vehicle_bronze), dat["tv0"] != null ? int.Parse(dat["tv0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_silver), dat["tv1"] != null ? int.Parse(dat["tv1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_gold), dat["tv2"] != null ? int.Parse(dat["tv2"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_bronze), dat["tvu0"] != null ? int.Parse(dat["tvu0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_silver), dat["tvu1"] != null ? int.Parse(dat["tvu1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_gold), dat["tvu2"] != null ? int.Parse(dat["tvu2"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.token_vehicle_parts_bronze), dat["tvp0"] != null ? int.Parse(dat["tvp0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_parts_silver), dat["tvp1"] != null ? int.Parse(dat["tvp1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_vehicle_parts_gold), dat["tvp2"] != null ? int.Parse(dat["tvp2"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.token_weapon_bronze), dat["tw0"] != null ? int.Parse(dat["tw0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_weapon_silver), dat["tw1"] != null ? int.Parse(dat["tw1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_weapon_gold), dat["tw2"] != null ? int.Parse(dat["tw2"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_bronze), dat["twu0"] != null ? int.Parse(dat["twu0"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_silver), dat["twu1"] != null ? int.Parse(dat["twu1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_gold), dat["twu2"] != null ? int.Parse(dat["twu2"].ToString()) : 0);

			Items.SetItemAmount(new DItem(eItemID.bounty_skull_1), dat["bsk1"] != null ? int.Parse(dat["bsk1"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.bounty_skull_2), dat["bsk2"] != null ? int.Parse(dat["bsk2"].ToString()) : 0);

			// VIP points are parsed as float and truncated, so "12.7" loads as 12.
			// `SaveMyInventory` writes the int back as plain integer text.
			Items.SetItemAmount(new DItem(eItemID.vipPoint), dat["VIPP"] != null ? (int)float.Parse(dat["VIPP"].ToString()) : 0);
			Items.SetItemAmount(new DItem(eItemID.prestigePoint), dat["pp"] != null ? int.Parse(dat["pp"].ToString()) : 0);

			#region Load Ammo
			// Each ammo entry has `C`, an ammo kind, and `A`, an amount. `C` may hold a weapon
			// collection, which the switch maps to its ammo item, or an item ID directly, which is
			// what `SaveMyInventory` writes.
			if (dat["AMM"] != null)
			{
				ArrayList ammos = dat["AMM"] as ArrayList;

				if (ammos != null)
					foreach (object ammo in ammos)
					{
						Hashtable current = ammo as Hashtable;

						if (current != null)
						{
							// An entry without `C` is read as collection 0 here. If that maps to
							// no ammo, it falls through to -1 below.
							eWeaponCollection collection = (eWeaponCollection)(current["C"] != null ? int.Parse(current["C"].ToString()) : 0);
							eItemID itemID = eItemID.none;
							switch (collection)
							{
								case eWeaponCollection.minigun:
									itemID = eItemID.ammo_minigun;
									break;
								case eWeaponCollection.shotgun:
									itemID = eItemID.ammo_shotgun;
									break;
								case eWeaponCollection.rifle:
									itemID = eItemID.ammo_rifle;
									break;
								case eWeaponCollection.rocket:
									itemID = eItemID.ammo_rocket;
									break;
								default:
									itemID = eItemID.none;
									break;
							}

							// Fallback for entries stored by item ID: the raw `C` number is cast
							// straight to `eItemID`.
							if (itemID == eItemID.none)
								itemID = (eItemID)(current["C"] != null ? int.Parse(current["C"].ToString()) : -1);

							if (itemID != eItemID.none)
							{
								// Without an `A` value the ammo gets its configured `StarterAmmo`.
								// `SetItemAmount` replaces any amount set earlier, so a repeated
								// ammo entry keeps the last one.
								int ammoAmount = current["A"] != null ? int.Parse(current["A"].ToString()) : ItemDatas.GetDatas<AmmoDatas>(itemID).StarterAmmo;
								Items.SetItemAmount(new DItem(itemID), ammoAmount);
							}
						}
					}
			}
			#endregion

			#region Load MysteryBox
			// Mystery boxes are stored as `I`, a special ID, and `C`, a count. `AddItem` adds
			// instead of sets, so two entries with the same `I` add up, and counts of 0 or below
			// are skipped.
			if (dat["MBS"] != null)
			{
				ArrayList ebs = dat["MBS"] as ArrayList;

				if (ebs != null)
					foreach (object eb in ebs)
					{
						Hashtable curent = eb as Hashtable;

						if (curent != null)
						{
							int specialID = (curent["I"] != null ? int.Parse(curent["I"].ToString()) : 0);
							int count = (curent["C"] != null ? int.Parse(curent["C"].ToString()) : 0);

							if (count > 0)
								Items.AddItem(new DItem(eItemID.mysteryBox, specialID), count);
						}
					}
			}
			#endregion

			#region Load Weapon
			// Weapon entries need a nonzero `ID` and a `D` table. `DWeapon` builds its own upgrade
			// state from `D`, and each weapon is added with amount 1.
			if (dat["WSD"] != null)
			{
				ArrayList datas = dat["WSD"] as ArrayList;

				if (datas != null)
					foreach (object obj in datas)
					{
						Hashtable current = obj as Hashtable;

						if (current != null)
						{
							int partID = current["ID"] != null ? int.Parse(current["ID"].ToString()) : 0;
							DWeapon dWeapon = current["D"] != null ? new DWeapon(partID, current["D"] as Hashtable) : null;

							if (partID != 0 && dWeapon != null)
								Items.AddItem(dWeapon, 1);
						}
					}
			}
			#endregion

			#region Load Vehicle
			// `VSD` entries add the vehicle if no equal key is present yet, and also read its part
			// lists through `LoadParts`. `SaveMyInventory` never writes `VSD`, so this block only
			// runs on data this class did not produce. A missing `ID` defaults to vehicle 2.
			if (dat["VSD"] != null)
			{
				ArrayList datas = dat["VSD"] as ArrayList;

				if (datas != null)
					foreach (object obj in datas)
					{
						Hashtable current = obj as Hashtable;

						if (current != null)
						{
							int vehicleID = current["ID"] != null ? int.Parse(current["ID"].ToString()) : 2;

							if (current["D"] != null)
							{
								DVehicle dVehicle = new DVehicle(vehicleID, current["D"] as Hashtable);

								// Skips a vehicle already present, so a duplicate entry or the
								// same vehicle in `VSD2` does not add a second key.
								if (!Items.Items.ContainsKey(dVehicle))
									Items.AddItem(dVehicle, 1);

								// Runs even when the vehicle was already present, so its parts are
								// added again with amount 1 each time the vehicle is listed.
								LoadParts(vehicleID, current["D"] as Hashtable);
							}
						}
					}
			}
			#endregion

			#region Load Vehicle2
			// `VSD2` is the list `SaveMyInventory` writes. Here parts come separately from `PAR2`
			// instead of from each vehicle's table.
			if (dat["VSD2"] != null)
			{
				ArrayList datas = dat["VSD2"] as ArrayList;

				if (datas != null)
					foreach (object obj in datas)
					{
						Hashtable current = obj as Hashtable;

						if (current != null)
						{
							int vehicleID = current["ID"] != null ? int.Parse(current["ID"].ToString()) : 2;
							DVehicle dVehicle = current["D"] != null ? new DVehicle(vehicleID, current["D"] as Hashtable) : null;

							if (dVehicle != null && !Items.Items.ContainsKey(dVehicle))
								Items.AddItem(dVehicle, 1);
						}
					}
			}
			#endregion

			#region Load Parts
			// Each part entry has `ID` (the vehicle), `P` (the part) and `D`. The `DPart` is built
			// with its third argument true, and entries without `D` are dropped.
			if (dat["PAR2"] != null)
			{
				ArrayList datas = dat["PAR2"] as ArrayList;

				if (datas != null)
					foreach (object obj in datas)
					{
						Hashtable current = obj as Hashtable;

						if (current != null)
						{
							int vehicleID = current["ID"] != null ? int.Parse(current["ID"].ToString()) : 2;
							int partID = current["P"] != null ? int.Parse(current["P"].ToString()) : 0;
							DPart dPart = current["D"] != null ? new DPart(vehicleID, partID, true, current["D"] as Hashtable) : null;

							if (dPart != null && !Items.Items.ContainsKey(dPart))
								Items.AddItem(dPart, 1);
						}
					}
			}
			#endregion
		}

		// After any non-empty load, vehicle 2 is made present. `AddVehicle` checks by vehicle ID,
		// so an existing vehicle 2 is left as loaded.
		if (!Items.Items.ContainsKey(new DVehicle(2)))
			AddVehicle(2);

		// The snapshot matches the loaded state, so the next `OnParamChanged` reports only changes
		// made after loading, not the whole inventory as new gains.
		LastItems.Clear();
		foreach(KeyValuePair<DItem, int> pair in Items.Items)
			LastItems.AddItem(pair.Key, pair.Value);
	}

	/// <summary>
	/// Inverse of `LoadMyInventory`. Scalar amounts become strings under their short keys, and
	/// ammo, boxes, weapons, vehicles and owned parts become lists. Item types with no case below
	/// are not written.
	/// </summary>
	public Hashtable SaveMyInventory()
	{
		Hashtable data = new Hashtable();
		ArrayList ammos = new ArrayList();
		ArrayList eBoxes = new ArrayList();
		ArrayList weapons = new ArrayList();
		ArrayList vehicles = new ArrayList();
		ArrayList parts = new ArrayList();

		// Every `Hashtable.Add` call here throws if its key already exists, so each scalar key is
		// expected to appear once among `Items` keys.
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			switch (pair.Key.ItemID)
			{
				case eItemID.coin:
					data.Add("C", pair.Value.ToString());
					break;
				case eItemID.gold:
					data.Add("G", pair.Value.ToString());
					break;
				case eItemID.challengeTicket:
					data.Add("T", pair.Value.ToString());
					break;
				case eItemID.enduranceTicket:
					data.Add("EnT", pair.Value.ToString());
					break;

				case eItemID.timerTicket0:
					data.Add("tt0", pair.Value.ToString());
					break;
				case eItemID.timerTicket1:
					data.Add("tt1", pair.Value.ToString());
					break;
				case eItemID.timerTicket2:
					data.Add("tt2", pair.Value.ToString());
					break;
				case eItemID.timerTicket3:
					data.Add("tt3", pair.Value.ToString());
					break;

				case eItemID.token_vehicle_bronze:
					data.Add("tv0", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_silver:
					data.Add("tv1", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_gold:
					data.Add("tv2", pair.Value.ToString());
					break;

				case eItemID.token_vehicle_upgrade_bronze:
					data.Add("tvu0", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_upgrade_silver:
					data.Add("tvu1", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_upgrade_gold:
					data.Add("tvu2", pair.Value.ToString());
					break;

				case eItemID.token_vehicle_parts_bronze:
					data.Add("tvp0", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_parts_silver:
					data.Add("tvp1", pair.Value.ToString());
					break;
				case eItemID.token_vehicle_parts_gold:
					data.Add("tvp2", pair.Value.ToString());
					break;

				case eItemID.token_weapon_bronze:
					data.Add("tw0", pair.Value.ToString());
					break;
				case eItemID.token_weapon_silver:
					data.Add("tw1", pair.Value.ToString());
					break;
				case eItemID.token_weapon_gold:
					data.Add("tw2", pair.Value.ToString());
					break;

				case eItemID.token_weapon_upgrade_bronze:
					data.Add("twu0", pair.Value.ToString());
					break;
				case eItemID.token_weapon_upgrade_silver:
					data.Add("twu1", pair.Value.ToString());
					break;
				case eItemID.token_weapon_upgrade_gold:
					data.Add("twu2", pair.Value.ToString());
					break;

				case eItemID.bounty_skull_1:
					data.Add("bsk1", pair.Value.ToString());
					break;
				case eItemID.bounty_skull_2:
					data.Add("bsk2", pair.Value.ToString());
					break;

				case eItemID.prestigePoint:
					data.Add("pp", pair.Value.ToString());
					break;
				case eItemID.vipPoint:
					data.Add("VIPP", pair.Value.ToString());
					break;

				#region Ammo
				// All four ammo kinds share one list. The loader's fallback turns the numeric item
				// ID stored in `C` back into the ammo item.
				case eItemID.ammo_minigun:
				case eItemID.ammo_shotgun:
				case eItemID.ammo_rocket:
				case eItemID.ammo_rifle:
					Hashtable ammo = new Hashtable();
					ammo["C"] = ((int)pair.Key.ItemID).ToString();
					ammo["A"] = pair.Value.ToString();
					ammos.Add(ammo);
					break;
				#endregion

				#region MysteryBox
				// The box type is kept as `I`, so boxes with different special IDs stay separate
				// entries after a reload.
				case eItemID.mysteryBox:
					Hashtable eBox = new Hashtable();
					eBox["I"] = pair.Key.SpecialID.ToString();
					eBox["C"] = pair.Value.ToString();
					eBoxes.Add(eBox);
					break;
				#endregion

				#region Weapon
				// A key with the weapon item ID that is not a `DWeapon` is skipped, because only
				// `DWeapon` has the table form saved under `D`.
				case eItemID.weapon:
					DWeapon dWeapon = pair.Key as DWeapon;

					if (dWeapon == null)
						break;

					Hashtable weapon = new Hashtable();
					weapon["ID"] = dWeapon.PartID.ToString();
					weapon["D"] = dWeapon.ToHashtable();
					weapons.Add(weapon);
					break;
				#endregion

				#region Vehicle
				// Vehicles are written only to `VSD2`, without parts. Parts go to `PAR2` below.
				case eItemID.vehicle:
					DVehicle dVehicle = pair.Key as DVehicle;

					if (dVehicle == null)
						break;

					Hashtable vehicle2 = new Hashtable();
					vehicle2["ID"] = dVehicle.VehicleID.ToString();
					vehicle2["D"] = dVehicle.ToHashtable();
					vehicles.Add(vehicle2);
					break;
				#endregion

				#region Parts
				// Only parts whose `Owned` flag is set are written, so parts that are present but
				// not owned are lost on the next load.
				case eItemID.vehiclePart:
					DPart dPart = pair.Key as DPart;

					if (dPart == null || !dPart.Owned)
						break;

					Hashtable part = new Hashtable();
					part["ID"] = dPart.VehicleID.ToString();
					part["P"] = dPart.PartID.ToString();
					part["D"] = dPart.ToHashtable();
					parts.Add(part);
					break;
				#endregion
			}
		}
		// The five lists are always added, even when empty, so the loader finds each key with an
		// empty list.
		data.Add("AMM", ammos);
		data.Add("MBS", eBoxes);
		data.Add("WSD", weapons);
		data.Add("VSD2", vehicles);
		data.Add("PAR2", parts);

		return data;
	}

	/// <summary>
	/// Starts a fresh inventory with starter coin and gold and then makes sure vehicle 2 exists.
	/// `LastItems` is left alone, so the next `OnParamChanged` compares against the pre-reset
	/// snapshot.
	/// </summary>
	public void Reset()
	{
		Items = new DReward();
		Items.SetItemAmount(new DItem(eItemID.coin), GameDatas.USER_STARTER_COIN);
		Items.SetItemAmount(new DItem(eItemID.gold), GameDatas.USER_STARTER_GOLD);

		if (!Items.Items.ContainsKey(new DVehicle(2)))
			AddVehicle(2);
	}

	/// <summary>
	/// For each configured `AmmoDatas`, adds its `StarterAmmo` only if that ammo has no entry yet.
	/// An existing entry, even with amount 0, is not refilled.
	/// </summary>
	public void InitMyAmmos()
	{
		foreach (ItemDatas idata in ItemDatas.datas)
		{
			if (idata is AmmoDatas)
			{
				AmmoDatas adata = idata as AmmoDatas;

				if (adata != null)
				{
					DItem dAmmo = new DItem(adata.ItemID);

					if (!Items.Items.ContainsKey(dAmmo))
						Items.AddItem(dAmmo, adata.StarterAmmo);
				}
			}
		}
	}

	/// <summary>
	/// Create or update the item field with the data from JSON
	/// </summary>
	/// <param name="al"></param>
	public bool FromHashtable(ArrayList al)
	{
		// Applies server item lists. Each entry sets one item, chosen by `itemID` and
		// `ep1`..`ep5`, to an absolute amount through `SetItem`. An entry whose `success` is not 1
		// is not applied and makes the method return false, but later entries are still applied.
		// Non-hashtable entries are skipped, and a null list returns true.
		bool success = true;

		if (al != null)
			foreach (object o in al)
			{
				Hashtable ht = o as Hashtable;
				eItemID itemID = eItemID.none;
				// Missing `ep` fields stay 0, and a missing amount stays 0. So an entry with only
				// an `itemID` sets that item to 0.
				int ep1 = 0, ep2 = 0, ep3 = 0, ep4 = 0, ep5 = 0, value = 0;
				bool s = true;

				if (ht != null)
				{
					if (ht["itemID"] != null)
						itemID = (eItemID)int.Parse(ht["itemID"].ToString());
					if (ht["success"] != null)
						s = int.Parse(ht["success"].ToString()) == 1;
					if (ht["ep1"] != null)
						ep1 = int.Parse(ht["ep1"].ToString());
					if (ht["ep2"] != null)
						ep2 = int.Parse(ht["ep2"].ToString());
					if (ht["ep3"] != null)
						ep3 = int.Parse(ht["ep3"].ToString());
					if (ht["ep4"] != null)
						ep4 = int.Parse(ht["ep4"].ToString());
					if (ht["ep5"] != null)
						ep5 = int.Parse(ht["ep5"].ToString());
					// `newAmount` is read after `value` and wins when both exist. `{itemID:3,
					// value:10, newAmount:25}` sets item 3 to 25.
					if (ht["value"] != null)
						value = Util.Int_TryParse(ht["value"].ToString());
					if (ht["newAmount"] != null)
						value = Util.Int_TryParse(ht["newAmount"].ToString());

					// The sixth extra argument to `SetItem` is always 0 here.
					if (s)
						Items.SetItem(itemID, ep1, ep2, ep3, ep4, ep5, 0, value);
					else
						success = false;
				}
			}

		return success;
	}

	#region Resources
	/// <summary>
	/// True when `reward` is null or empty. Otherwise each listed item must have a live amount at
	/// least equal to its required amount; one shortfall returns false.
	/// </summary>
	public bool HasEnoughResources(DReward reward)
	{
		if (reward != null)
			foreach (KeyValuePair<DItem, int> pair in reward.Items)
				if (Items.GetItemAmount(pair.Key) < pair.Value)
					return false;

		return true;
	}

	/// <summary>
	/// Reports the amount changes since the last check to the quests and refreshes the screens
	/// </summary>
	public void OnParamChanged()
	{
		// Takes the union of live and snapshot keys, so an item that was removed entirely still
		// counts as spent. Items missing on either side count as 0.
		int lastAmount = 0;
		int newAmount = 0;
		HashSet<DItem> allItems = new HashSet<DItem>(Items.Items.Keys);
		// The snapshot keys are copied into a list before the loop, because `LastItems` is
		// modified below.
		List<DItem> lastItems = new List<DItem>(LastItems.Items.Keys);

		for (int i = 0; i < lastItems.Count; i++)
			if (!allItems.Contains(lastItems[i]))
				allItems.Add(lastItems[i]);

		foreach (DItem item in allItems)
		{
			// Both amounts are reset for each item. `TryGetValue` also writes 0 on a miss, so an
			// absent key reads as 0 either way.
			lastAmount = newAmount = 0;
			LastItems.Items.TryGetValue(item, out lastAmount);
			Items.Items.TryGetValue(item, out newAmount);

			// Only the IDs below produce quest events. Every other item still has its snapshot
			// moved forward at the end of the loop. Coin going from 500 to 350 sends `SpendCoins`
			// with 150.
			switch (item.ItemID)
			{
				case eItemID.coin:
					SendQuestEvents(lastAmount, newAmount, new[] { Mission.eType.SpendCoins }, new[] { Mission.eType.GetCoins });
					break;
				case eItemID.gold:
					SendQuestEvents(lastAmount, newAmount, new[] { Mission.eType.SpendGold }, new[] { Mission.eType.GetGold });
					break;

				// Each token item reports to both the general metal-tier mission (bronze, silver
				// or gold) and its specific vehicle, part, upgrade or weapon mission. So one
				// bronze token gain advances two missions.
				case eItemID.token_vehicle_bronze:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenBronze, Mission.eType.SpendTokenVehicleBronze },
						new[] { Mission.eType.GetTokenBronze, Mission.eType.GetTokenVehicleBronze });
					break;
				case eItemID.token_vehicle_silver:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenSilver, Mission.eType.SpendTokenVehicleSilver },
						new[] { Mission.eType.GetTokenSilver, Mission.eType.GetTokenVehicleSilver });
					break;
				case eItemID.token_vehicle_gold:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenGold, Mission.eType.SpendTokenVehicleGold },
						new[] { Mission.eType.GetTokenGold, Mission.eType.GetTokenVehicleGold });
					break;

				case eItemID.token_vehicle_parts_bronze:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenBronze, Mission.eType.SpendTokenVehiclePartBronze },
						new[] { Mission.eType.GetTokenBronze, Mission.eType.GetTokenVehiclePartBronze });
					break;
				case eItemID.token_vehicle_parts_silver:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenSilver, Mission.eType.SpendTokenVehiclePartSilver },
						new[] { Mission.eType.GetTokenSilver, Mission.eType.GetTokenVehiclePartSilver });
					break;
				case eItemID.token_vehicle_parts_gold:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenGold, Mission.eType.SpendTokenVehiclePartGold },
						new[] { Mission.eType.GetTokenGold, Mission.eType.GetTokenVehiclePartGold });
					break;

				case eItemID.token_vehicle_upgrade_bronze:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenBronze, Mission.eType.SpendTokenVehicleUpgradeBronze },
						new[] { Mission.eType.GetTokenBronze, Mission.eType.GetTokenVehicleUpgradeBronze });
					break;
				case eItemID.token_vehicle_upgrade_silver:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenSilver, Mission.eType.SpendTokenVehicleUpgradeSilver },
						new[] { Mission.eType.GetTokenSilver, Mission.eType.GetTokenVehicleUpgradeSilver });
					break;
				case eItemID.token_vehicle_upgrade_gold:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenGold, Mission.eType.SpendTokenVehicleUpgradeGold },
						new[] { Mission.eType.GetTokenGold, Mission.eType.GetTokenVehicleUpgradeGold });
					break;

				case eItemID.token_weapon_bronze:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenBronze, Mission.eType.SpendTokenWeaponBronze },
						new[] { Mission.eType.GetTokenBronze, Mission.eType.GetTokenWeaponBronze });
					break;
				case eItemID.token_weapon_silver:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenSilver, Mission.eType.SpendTokenWeaponSilver },
						new[] { Mission.eType.GetTokenSilver, Mission.eType.GetTokenWeaponSilver });
					break;
				case eItemID.token_weapon_gold:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenGold, Mission.eType.SpendTokenWeaponGold },
						new[] { Mission.eType.GetTokenGold, Mission.eType.GetTokenWeaponGold });
					break;

				case eItemID.token_weapon_upgrade_bronze:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenBronze, Mission.eType.SpendTokenWeaponUpgradeBronze },
						new[] { Mission.eType.GetTokenBronze, Mission.eType.GetTokenWeaponUpgradeBronze });
					break;
				case eItemID.token_weapon_upgrade_silver:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenSilver, Mission.eType.SpendTokenWeaponUpgradeSilver },
						new[] { Mission.eType.GetTokenSilver, Mission.eType.GetTokenWeaponUpgradeSilver });
					break;
				case eItemID.token_weapon_upgrade_gold:
					SendQuestEvents(lastAmount, newAmount,
						new[] { Mission.eType.SpendTokenGold, Mission.eType.SpendTokenWeaponUpgradeGold },
						new[] { Mission.eType.GetTokenGold, Mission.eType.GetTokenWeaponUpgradeGold });
					break;

				// Ammo passes an empty spend list, so using ammo sends no quest event and only
				// gains are reported.
				case eItemID.ammo_minigun:
					SendQuestEvents(lastAmount, newAmount, new Mission.eType[0], new[] { Mission.eType.GetAmmo, Mission.eType.GetAmmoForMinigun });
					break;
				case eItemID.ammo_shotgun:
					SendQuestEvents(lastAmount, newAmount, new Mission.eType[0], new[] { Mission.eType.GetAmmo, Mission.eType.GetAmmoForShotgun });
					break;
				case eItemID.ammo_rifle:
					SendQuestEvents(lastAmount, newAmount, new Mission.eType[0], new[] { Mission.eType.GetAmmo, Mission.eType.GetAmmoForRifle });
					break;
			}

			// The snapshot is updated item by item. A second call with no new changes reports
			// nothing. Iteration is over the separate `allItems` set, so writing to `LastItems`
			// here does not disturb the loop.
			LastItems.SetItemAmount(item, newAmount);
		}

		// Refreshes whichever screens are currently open. Each `Get<T>()` is checked for null, so
		// screens that are not loaded are skipped.
		if (GUI_2D.Instance != null)
		{
			if (GUI_2D.Instance.guiTopBar != null)
			{
				GUI_2D.Instance.guiTopBar.RefreshParams();
				GUI_2D.Instance.guiTopBar.RefreshBadges();
			}

			if (GUI_2D.Instance.Get<GUI_Store>() != null)
				GUI_2D.Instance.Get<GUI_Store>().Refresh();

			if (GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null)
				GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>().Refresh();

			if (GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null)
				GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().Refresh();

			if (GUI_2D.Instance.Get<GUI_ItemList_Popup>() != null)
				GUI_2D.Instance.Get<GUI_ItemList_Popup>().Refresh();

			if (GUI_2D.Instance.Get<GUI_Story_CarChaptersPage>() != null)
				GUI_2D.Instance.Get<GUI_Story_CarChaptersPage>().RefreshStoryTiers();

			GUI_2D.Instance.RefreshStartGame();

			if (GUI_2D.Instance.Get<GUI_Garage>() != null)
				GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();

			if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
				GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon(false);

			if (GUI_CarCustomization.Instance != null)
				GUI_CarCustomization.Instance.Refresh();
		}
	}

	/// <summary>
	/// Sends the absolute difference to each mission type of the matching side. For example, 20 →
	/// 35 sends 15 to every `onGet` type, and equal amounts send nothing.
	/// </summary>
	private static void SendQuestEvents(int lastAmount, int newAmount, Mission.eType[] onSpend, Mission.eType[] onGet)
	{
		if (lastAmount > newAmount)
		{
			foreach (Mission.eType type in onSpend)
				QuestSystem.OnEvent(type, lastAmount - newAmount, true);
		}
		else if (lastAmount < newAmount)
		{
			foreach (Mission.eType type in onGet)
				QuestSystem.OnEvent(type, newAmount - lastAmount, true);
		}
	}

	/// <summary>
	/// Ammo is stored as a normal item, so this is a plain amount lookup.
	/// </summary>
	public int GetAmmo(eItemID ammoID)
	{
		return Items.GetItemAmount(ammoID);
	}

	/// <summary>
	/// Resolves the weapon's ammo item through `WeaponDatas`. An unknown part ID yields 0 instead
	/// of an error.
	/// </summary>
	public int GetAmmo(int partID)
	{
		WeaponDatas wData = WeaponDatas.GetDatas(partID);

		if (wData != null)
			return GetAmmo(wData.ammoID);

		return 0;
	}

	/// <summary>
	/// Returns a new dictionary holding only mystery boxes with a positive amount, so the caller
	/// can modify it without touching `Items`.
	/// </summary>
	public Dictionary<DItem, int> GetMysteryBoxes()
	{
		Dictionary<DItem, int> boxes = new Dictionary<DItem, int>();

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Value > 0 && pair.Key.ItemID == eItemID.mysteryBox)
				boxes.Add(pair.Key, pair.Value);

		return boxes;
	}

	/// <summary>
	/// Amount for one box type, matched by `SpecialID`. Returns 0 when the type is absent or its
	/// amount is not positive.
	/// </summary>
	public int GetMysteryBoxCount(int id)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Value > 0 && pair.Key.ItemID == eItemID.mysteryBox && pair.Key.SpecialID == id)
				return pair.Value;

		return 0;
	}

	/// <summary>
	/// Total over all box types. Boxes whose special ID has no `MysteryBoxDatas` entry are left
	/// out, so this total can be lower than the sum from `GetMysteryBoxes`.
	/// </summary>
	public int GetMysteryBoxCount()
	{
		int count = 0;

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Value > 0 && pair.Key.ItemID == eItemID.mysteryBox && MysteryBoxDatas.GetMysteryBoxData(pair.Key.SpecialID) != null)
				count += pair.Value;

		return count;
	}
	#endregion

	#region Weapons
	/// <summary>
	/// Selects by runtime type `DWeapon`, not by item ID, and returns the live key objects
	/// themselves.
	/// </summary>
	public List<DWeapon> GetAllWeaponSaveDatas()
	{
		List<DWeapon> weapons = new List<DWeapon>();

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key is DWeapon)
				weapons.Add(pair.Key as DWeapon);

		return weapons;
	}

	/// <summary>
	/// Returns the owned `DWeapon` key for the part, or the result of `DWeapon.GetStock` when the
	/// part is not owned. Callers cannot tell the two apart from the return value.
	/// </summary>
	public DWeapon GetWeaponSaveData(int partID)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			DWeapon dWeapon = pair.Key as DWeapon;

			if (pair.Key is DWeapon && dWeapon.PartID == partID)
				return dWeapon;
		}

		return DWeapon.GetStock(partID);
	}

	/// <summary>
	/// Applies `wsd` onto whatever `GetWeaponSaveData` returns. For an unowned part that is the
	/// `GetStock` object, which this method does not add to `Items`.
	/// </summary>
	public void SetWeaponSaveData(DWeapon wsd)
	{
		DWeapon dWeapon = GetWeaponSaveData(wsd.PartID);
		dWeapon.Set(wsd, true);
	}

	/// <summary>
	/// Clamps the upgrade levels of the weapons to the available upgrade values
	/// </summary>
	public void CheckWeaponSaveDatas()
	{
		// Each owned weapon's reload and damage levels are lowered to the last index of the
		// upgrade table for its evolve level. For example, 5 cooldown values and `reloadLevel` 7
		// become 4. Levels are never raised, and a null or empty table leaves the level alone.
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			if (!(pair.Key is DWeapon))
				continue;

			DWeapon dWeapon = pair.Key as DWeapon;

			if (dWeapon.Data == null)
				continue;

			var cooldownValues = dWeapon.Data.GetCooldownUpgradeValues(dWeapon.evolveLevel);
			if (cooldownValues != null && cooldownValues.Count > 0 && dWeapon.reloadLevel > cooldownValues.Count - 1)
				dWeapon.reloadLevel = cooldownValues.Count - 1;

			var damageValues = dWeapon.Data.GetDamageUpgradeValues(dWeapon.evolveLevel);
			if (damageValues != null && damageValues.Count > 0 && dWeapon.damageLevel > damageValues.Count - 1)
				dWeapon.damageLevel = damageValues.Count - 1;
		}
	}

	/// <summary>
	/// True as soon as any key is a `DWeapon`, whatever its amount.
	/// </summary>
	public bool HasAnyWeapon()
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key is DWeapon)
				return true;

		return false;
	}

	/// <summary>
	/// Matches by `PartID` on `DWeapon` keys only, so plain `DItem` weapon entries are not counted.
	/// </summary>
	public bool HasWeapon(int partID)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key is DWeapon && (pair.Key as DWeapon).PartID == partID)
				return true;

		return false;
	}

	/// <summary>
	/// Weapons without config data (`Data` null) never match a collection.
	/// </summary>
	public bool HasWeaponByCollection(eWeaponCollection collection)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			DWeapon dWeapon = pair.Key as DWeapon;

			if (pair.Key is DWeapon && dWeapon.Data != null && dWeapon.Data.collection == collection)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Adds the stock version with amount 1 only if no weapon with the same part ID is owned.
	/// Calling it twice therefore adds one weapon.
	/// </summary>
	public void AddWeapon(int partID)
	{
		DWeapon dWeapon = DWeapon.GetStock(partID);

		if (!HasWeapon(dWeapon.PartID))
			Items.AddItem(dWeapon, 1);
	}

	/// <summary>
	/// Removes one unit using a plain `DItem` key built from the weapon item ID and part ID, so the
	/// removal depends on how `DReward` matches that key against the stored `DWeapon`.
	/// </summary>
	public void RemoveWeapon(int partID)
	{
		Items.RemoveItem(new DItem(eItemID.weapon, partID), 1);
	}
	#endregion

	#region Modifiers
	/// <summary>
	/// Applies server socket data. Each entry names a holder (`holderID`), a `slot`, and an item
	/// plus `sp1` to place there. Entries with holder -1 or a negative slot are skipped.
	/// </summary>
	public void SetModifiers(ArrayList al)
	{
		if (al == null)
			return;

		foreach (object o in al)
		{
			Hashtable ht = o as Hashtable;

			if (ht == null)
				continue;

			int holderID = ht["holderID"] != null ? int.Parse(ht["holderID"].ToString()) : -1;
			int slot = ht["slot"] != null ? int.Parse(ht["slot"].ToString()) : -1;
			eItemID itemID = (eItemID)(ht["itemID"] != null ? int.Parse(ht["itemID"].ToString()) : -1);
			int sp1 = ht["sp1"] != null ? int.Parse(ht["sp1"].ToString()) : -1;

			// Missing `holderID` or `slot` values are parsed as -1, so such entries are skipped
			// here.
			if (holderID == -1 || slot < 0)
				continue;

			// Every key is scanned, and vehicles and weapons are both matched on `SpecialID`
			// against `holderID`. If a vehicle and a weapon share that number, both receive the
			// socket.
			foreach (KeyValuePair<DItem, int> pair in Items.Items)
			{
				if (pair.Key.ItemID == eItemID.vehicle && pair.Key.SpecialID == holderID)
				{
					DVehicle dVehicle = pair.Key as DVehicle;

					if (dVehicle != null && dVehicle.Data != null)
					{
						DSocketable socket = null;

						// When the slot is past the holder's `socketSlotCount` or the item is
						// `none`, `SetSocket` receives null instead of a socketable.
						if (slot < dVehicle.Data.socketSlotCount && itemID != eItemID.none)
							socket = new DSocketable(itemID, sp1);

						dVehicle.SetSocket(slot, socket);
					}
				}

				if (pair.Key.ItemID == eItemID.weapon && pair.Key.SpecialID == holderID)
				{
					DWeapon dWeapon = pair.Key as DWeapon;

					if (dWeapon != null && dWeapon.Data != null)
					{
						DSocketable socket = null;

						if (slot < dWeapon.Data.socketSlotCount && itemID != eItemID.none)
							socket = new DSocketable(itemID, sp1);

						dWeapon.SetSocket(slot, socket);
					}
				}
			}
		}
	}

	/// <summary>
	/// Requests every modifier. The reply is applied by `OnGetAllModifiers`, and a failure is only
	/// logged.
	/// </summary>
	public void GetAllModifiers()
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.GetAllModifiers);
		ServerCommunication.Instance.StartGameRequest(OnGetAllModifiers, OnGetAllMofifiersFailed);
	}

	private void OnGetAllModifiers(ResponseMsg msg)
	{
		// userID -1 marks an unusable reply, and such replies change nothing.
		if (msg != null && msg.data != null && msg.userID != -1)
		{
			Hashtable data = msg.data as Hashtable;

			if (data != null && data["modifiers"] != null)
				SetModifiers(data["modifiers"] as ArrayList);
		}
	}

	private void OnGetAllMofifiersFailed(string message)
	{
		Debug.Log("ERROR - OnGetAllMofifiersFailed - " + message);
	}

	/// <summary>
	/// Forwards unchanged. The request carries only the numeric holder ID, and `SetModifiers`
	/// matches that ID against both vehicles and weapons.
	/// </summary>
	public void AddModifierToVehicleSlot(int vehicleID, int slot, DItem item, eRewardType rewardType)
	{
		AddModifierToSlot(vehicleID, slot, item, rewardType);
	}

	/// <summary>
	/// Same forwarding as the vehicle variant.
	/// </summary>
	public void AddModifierToWeaponSlot(int weaponID, int slot, DItem item, eRewardType rewardType)
	{
		AddModifierToSlot(weaponID, slot, item, rewardType);
	}

	/// <summary>
	/// Sends the holder, the slot, the item's ID and `SpecialID`, and the reward type. A null
	/// failure callback is passed, so a failed request does not go through `OnAddModifierToSlot`.
	/// </summary>
	public void AddModifierToSlot(int holderID, int slot, DItem item, eRewardType rewardType)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.AddModifierToSlot);
		ServerCommunication.Instance.AddParams("holderID", "" + holderID);
		ServerCommunication.Instance.AddParams("slot", "" + slot);
		ServerCommunication.Instance.AddParams("itemID", "" + (int)item.ItemID);
		ServerCommunication.Instance.AddParams("sp1", "" + item.SpecialID);
		ServerCommunication.Instance.AddParams("rewardType", "" + (int)rewardType);
		ServerCommunication.Instance.StartGameRequest(OnAddModifierToSlot, null);
	}

	/// <summary>
	/// Counts any hashtable payload as success. Returned items under `it` are merged through
	/// `OnAddRewardSuccess` before the new sockets are applied and the success event is raised.
	/// </summary>
	private void OnAddModifierToSlot(ResponseMsg msg)
	{
		bool success = false;

		if (msg != null && msg.data != null && msg.userID != -1)
		{
			Hashtable data = msg.data as Hashtable;

			if (data != null)
			{
				success = true;

				if (data["it"] != null)
					OnAddRewardSuccess(msg);

				if (data["modifiers"] != null)
					SetModifiers(data["modifiers"] as ArrayList);

				if (OnAddModifierSuccess != null)
					OnAddModifierSuccess();
			}
		}

		if (!success && OnAddModifierFailed != null)
			OnAddModifierFailed(-999);
	}
	#endregion

	#region Vehicles
	/// <summary>
	/// Returns the owned vehicle, or `DVehicle.GetStock` for an unowned ID, just like
	/// `GetWeaponSaveData`.
	/// </summary>
	public DVehicle GetVehicle(int vehicleID)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehicle && pair.Key.SpecialID == vehicleID)
				return pair.Key as DVehicle;

		return DVehicle.GetStock(vehicleID);
	}

	/// <summary>
	/// Selects by item ID and uses `as`, so a key with the vehicle ID that is not a `DVehicle`
	/// would appear as a null entry.
	/// </summary>
	public List<DVehicle> GetVehicles()
	{
		List<DVehicle> vehicles = new List<DVehicle>();

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehicle)
				vehicles.Add(pair.Key as DVehicle);

		return vehicles;
	}

	/// <summary>
	/// Checks ownership by `SpecialID` on vehicle keys, whatever the amount.
	/// </summary>
	public bool HasVehicle(int vehicleID)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehicle && pair.Key.SpecialID == vehicleID)
				return true;

		return false;
	}

	/// <summary>
	/// Vehicles without config data never match a tier.
	/// </summary>
	public bool HasVehicleInTier(eTier tier)
	{
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			if (pair.Key.ItemID != eItemID.vehicle)
				continue;

			DVehicle dVehicle = pair.Key as DVehicle;

			if (dVehicle != null && dVehicle.Data != null && dVehicle.Data.tier == tier)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Adds the stock vehicle for the ID, through the `DVehicle` overload's duplicate check.
	/// </summary>
	public void AddVehicle(int vehicleID)
	{
		AddVehicle(DVehicle.GetStock(vehicleID));
	}

	/// <summary>
	/// Adds with amount 1 only when no vehicle with this `VehicleID` is present, so repeated calls
	/// keep one copy.
	/// </summary>
	public void AddVehicle(DVehicle dVehicle)
	{
		if (!HasVehicle(dVehicle.VehicleID))
			Items.AddItem(dVehicle, 1);
	}

	public void RemoveVehicle(int vehicleID)
	{
		// Removes using a fresh `DVehicle` key with an amount of 100, well above the 1 that
		// `AddVehicle` gives.
		Items.RemoveItem(new DVehicle(vehicleID), 100);
	}

	/// <summary>
	/// Clamps the upgrade levels of the vehicles to the available upgrade values
	/// </summary>
	public void CheckVehicleSaveDatas()
	{
		// Same clamping as `CheckWeaponSaveDatas`, but for fuel and armor levels, using the
		// vehicle's evolve level to pick the tables.
		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			if (pair.Key.ItemID != eItemID.vehicle)
				continue;

			// A direct cast, so a vehicle-ID key of another type would throw here instead of being
			// skipped.
			DVehicle dVehicle = (DVehicle)pair.Key;

			if (dVehicle == null || dVehicle.Data == null)
				continue;

			var fuelValues = dVehicle.Data.GetFuelUpgradeValues(dVehicle.evolveLevel);
			if (fuelValues != null && fuelValues.Count > 0 && dVehicle.fuelLevel > fuelValues.Count - 1)
				dVehicle.fuelLevel = fuelValues.Count - 1;

			var armorValues = dVehicle.Data.GetArmorUpgradeValues(dVehicle.evolveLevel);
			if (armorValues != null && armorValues.Count > 0 && dVehicle.armorLevel > armorValues.Count - 1)
				dVehicle.armorLevel = armorValues.Count - 1;
		}
	}

	/// <summary>
	/// Returns the `Owned` flag of the first matching part key, so a part that is present but not
	/// owned gives false. Passing `checkHasVehicle` false answers for vehicles the player does not
	/// have.
	/// </summary>
	public bool HasPart(int vehicleId, int partID, bool checkHasVehicle = true)
	{
		if (checkHasVehicle && !HasVehicle(vehicleId))
			return false;

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehiclePart && pair.Key.SpecialID == vehicleId && pair.Key.SpecialID2 == partID)
				return ((DPart)pair.Key).Owned;

		return false;
	}

	/// <summary>
	/// Returns an empty list when the vehicle is not owned, even if part keys for it exist.
	/// </summary>
	public List<DPart> GetParts(int vehicleID)
	{
		List<DPart> parts = new List<DPart>();

		if (HasVehicle(vehicleID))
			foreach (KeyValuePair<DItem, int> pair in Items.Items)
				if (pair.Key.ItemID == eItemID.vehiclePart && pair.Key.SpecialID == vehicleID)
					parts.Add(pair.Key as DPart);

		return parts;
	}

	/// <summary>
	/// Returns every part key regardless of vehicle ownership or the `Owned` flag.
	/// </summary>
	public List<DPart> GetAllParts()
	{
		List<DPart> parts = new List<DPart>();

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehiclePart)
				parts.Add(pair.Key as DPart);

		return parts;
	}

	/// <summary>
	/// Copies parts with their amounts into a new `DReward`, but only for vehicles the player has.
	/// </summary>
	public DReward GetAllPartsReward()
	{
		DReward reward = new DReward();

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehiclePart && HasVehicle((pair.Key as DPart).VehicleID))
				reward.AddItem(pair.Key as DPart, pair.Value);

		return reward;
	}

	/// <summary>
	/// Reads a vehicle's part lists from its `VSD` table: `oL` holds owned part IDs and `pL`
	/// equipped ones. Owned parts are added first, so the equipped lookup can find them. The casts
	/// throw if either value is present but not an `ArrayList`.
	/// </summary>
	private void LoadParts(int vehicleID, Hashtable data)
	{
		ArrayList owned = (ArrayList)data["oL"];

		if (owned != null)
			foreach (object o in owned)
				Items.AddItem(new DPart(vehicleID, int.Parse(o.ToString()), true, false), 1);

		ArrayList equipped = (ArrayList)data["pL"];

		if (equipped != null)
			foreach (object o in equipped)
			{
				// `GetItem` returns a pair whose key is checked with `is`, so an equipped ID with
				// no owned entry is skipped.
				KeyValuePair<DItem, int> pair = Items.GetItem(eItemID.vehiclePart, vehicleID, int.Parse(o.ToString()));
				DPart dPart = pair.Key as DPart;

				if (pair.Key is DPart)
					dPart.SetEquipped(true);
			}
	}

	/// <summary>
	/// Joins the part IDs of equipped parts with a trailing separator. Parts 3 and 7 give "3;7;",
	/// and no equipped parts give an empty string.
	/// </summary>
	public static string PartsToString(List<DPart> parts)
	{
		string partIDs = string.Empty;

		foreach (DPart dPart in parts)
			if (dPart.Equipped)
				partIDs = partIDs + dPart.PartID.ToString() + ";";

		return partIDs;
	}
	#endregion

	#region Consume
	/// <summary>
	/// Builds a new reward in which each vehicle or weapon the player already owns is replaced by
	/// the tokens its config requires. Items the player does not own, and all other items, pass
	/// through. Changes go to `newReward` while `reward.Items` is enumerated.
	/// </summary>
	public DReward ReplaceOwnedItemsWithTokenRequirement(DReward reward, bool inBronze = false)
	{
		DReward newReward = new DReward(reward.Items);

		foreach (KeyValuePair<DItem, int> pair in reward.Items)
		{
			switch (pair.Key.ItemID)
			{
				#region Vehicle
				case eItemID.vehicle:
					if (HasVehicle(pair.Key.SpecialID))
					{
						VehicleDatas vData = VehicleDatas.GetVehicleDatas(pair.Key.SpecialID);

						if (vData != null && vData.Requirement != null)
						{
							// The bronze form turns gold and silver requirements into bronze
							// through the forge ratios. With both ratios at 10, 1 gold + 2 silver
							// + 3 bronze becomes 1×10×10 + 2×10 + 3 = 123 bronze.
							if (inBronze)
							{
								int tokenBronze = vData.Requirement.GetItemAmount(eItemID.token_vehicle_gold) * GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER * GameDatas.FORGE_TOKEN_SILVER_TO_GOLD;
								tokenBronze += vData.Requirement.GetItemAmount(eItemID.token_vehicle_silver) * GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER;
								tokenBronze += vData.Requirement.GetItemAmount(eItemID.token_vehicle_bronze);

								if (tokenBronze > 0)
									newReward.AddItem(new DItem(eItemID.token_vehicle_bronze), tokenBronze);
							}
							else
							{
								// The non-bronze form adds each tier's requirement separately and
								// skips tiers of zero.
								int tokenGold = vData.Requirement.GetItemAmount(eItemID.token_vehicle_gold);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_vehicle_gold), tokenGold);

								tokenGold = vData.Requirement.GetItemAmount(eItemID.token_vehicle_silver);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_vehicle_silver), tokenGold);

								tokenGold = vData.Requirement.GetItemAmount(eItemID.token_vehicle_bronze);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_vehicle_bronze), tokenGold);
							}
						}

						// The owned item is removed whether or not config data was found. A
						// vehicle with no `Requirement` is therefore dropped without any token
						// replacement.
						newReward.RemoveItem(pair.Key, pair.Value);
					}
					break;
				#endregion

				#region Weapon
				case eItemID.weapon:
					// The weapon's `SpecialID` is used as its part ID for the ownership check.
					if (HasWeapon(pair.Key.SpecialID))
					{
						DWeapon dWeapon = pair.Key as DWeapon;

						if (dWeapon != null && dWeapon.Data != null && dWeapon.Data.Requirement != null)
						{
							if (inBronze)
							{
								int tokenBronze = dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_gold) * GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER * GameDatas.FORGE_TOKEN_SILVER_TO_GOLD;
								tokenBronze += dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_silver) * GameDatas.FORGE_TOKEN_BRONZE_TO_SILVER;
								tokenBronze += dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_bronze);

								if (tokenBronze > 0)
									newReward.AddItem(new DItem(eItemID.token_weapon_bronze), tokenBronze);
							}
							else
							{
								int tokenGold = dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_gold);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_weapon_gold), tokenGold);

								tokenGold = dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_silver);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_weapon_silver), tokenGold);

								tokenGold = dWeapon.Data.Requirement.GetItemAmount(eItemID.token_weapon_bronze);
								if (tokenGold > 0)
									newReward.AddItem(new DItem(eItemID.token_weapon_bronze), tokenGold);
							}
						}

						// As with vehicles, the owned weapon is removed even when it has no
						// requirement data.
						newReward.RemoveItem(pair.Key, pair.Value);
					}
					break;
				#endregion
			}
		}

		return newReward;
	}

	/// <summary>
	/// Spends `reward`. `success` tracks what happened: 0 means nothing, 2 means only local
	/// removals, and 1 means a server request was sent. Items the server saves are removed only by
	/// the server's reply. Other items are removed at once so the display reacts before the reply
	/// arrives.
	/// </summary>
	public void ConsumeItem(DReward reward, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, string itemDesc, params object[] retParams)
	{
		int success = 0;

		if (reward != null)
		{
			// The server string is built before any local removal, from the reward as passed in.
			string itemAdds = reward.GetConsumeItemsStr();

			//Remove the local items for loading realism
			foreach (KeyValuePair<DItem, int> pair in reward.Items)
			{
				// Null keys, `none` items and negative amounts are skipped for local removal.
				if (pair.Key == null || pair.Key.ItemID == eItemID.none || pair.Value < 0)
					continue;

				if (!ItemDatas.IsSavedItem(true, false, pair.Key))
				{
					Items.RemoveItem(pair.Key, pair.Value);

					if (success == 0)
						success = 2;
				}
			}

			//Need accounting
			foreach (KeyValuePair<DItem, int> pair in reward.Items)
				if (pair.Value > 0) AdminTool.Instance.AddTransactionToBulk(pair.Key.ItemID, pair.Value, itemDesc);

			// A non-empty consume string sets `success` to 1 even if local removals set 2. In that
			// case `OnParamChanged` and the save flag below are skipped, and the caller's
			// `onSuccess` runs through `OnUpdateItemSuccess` instead.
			if (itemAdds != string.Empty)
			{
				success = 1;

				ServerCommunication.Instance.ClearParams();
				ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.ConsumeItems);
				ServerCommunication.Instance.AddParams("items", "" + itemAdds);
				ServerCommunication.Instance.AddParams("rewardType", "" + (int)eRewardType.none);
				ServerCommunication.Instance.AddParams("c", (itemDesc == null) ? string.Empty : itemDesc);
				ServerCommunication.Instance.StartGameRequest(OnUpdateItemSuccess, onFailed, onSuccess, retParams);
			}
		}

		// Only a purely local spend reports changes and marks the user data for saving here.
		switch (success)
		{
			case 2:
				OnParamChanged();
				CGame.needToSaveUserData = true;
				break;
		}

		// With no request sent, `onSuccess` starts at once on the `GUI_2D` object. This includes a
		// null or empty reward.
		if (success != 1 && onSuccess != null)
			GUI_2D.Instance.StartCoroutine(onSuccess(retParams));
	}

	/// <summary>
	/// Success callback for the item update requests
	/// </summary>
	/// <param name="msg"></param>
	private void OnUpdateItemSuccess(ResponseMsg msg)
	{
		// Handles replies to consume and update requests. The snapshot is taken before merging, so
		// `OnAddItemSuccess_IE` and `OnParamChanged` see exactly the server's changes. The payload
		// must be an `ArrayList` of the entries `FromHashtable` reads.
		if (msg != null && msg.userID != -1 && User.ID != -1)
			if (msg.data != null)
			{
				LastItems.Clear();

				foreach (KeyValuePair<DItem, int> pair in Items.Items)
					LastItems.AddItem(pair.Key, pair.Value);

				ArrayList returnItems = msg.data as ArrayList;
				bool ret = FromHashtable(returnItems);

				// Any entry flagged as failed sends the caller's `onFailed` with an empty string,
				// although the other entries have already been merged.
				if (ret)
					GUI_2D.Instance.StartCoroutine(OnAddItemSuccess_IE(msg));
				else if (msg.onFailed != null)
					msg.onFailed(string.Empty);
			}
			else if (msg.onFailed != null)
				msg.onFailed(string.Empty);
	}

	/// <summary>
	/// Runs the caller's `onSuccess` first, then shows prestige and VIP gains measured against the
	/// snapshot. `OnParamChanged` comes last because it moves the snapshot forward; calling it
	/// earlier would make both gains read as 0.
	/// </summary>
	private IEnumerator OnAddItemSuccess_IE(ResponseMsg msg)
	{
		if (msg.onSuccess != null)
			yield return msg.onSuccess(msg.retParams);

		bool needNotification = false;

		int lastPrestige = GetLast(eItemID.prestigePoint);
		int newPrestige = Get(eItemID.prestigePoint);

		if (newPrestige - lastPrestige > 0)
		{
			GUI_2D.Instance.guiNotification.AddNotification(GUI_Notification.eType.prestige, newPrestige - lastPrestige);
			needNotification = true;
		}

		int lastVIP = GetLast(eItemID.vipPoint);
		int newVIP = Get(eItemID.vipPoint);

		if (newVIP - lastVIP > 0)
		{
			GUI_2D.Instance.guiNotification.AddNotification(GUI_Notification.eType.vip, newVIP - lastVIP);
			needNotification = true;
		}

		// Called whether or not VIP points changed in this reply.
		VIPSystem.Instance.UpdateLevel();

		if (needNotification)
			GUI_2D.Instance.guiNotification.ShowNotifications();

		if (GUI_2D.Instance != null && GUI_2D.Instance.guiTopBar != null)
			GUI_2D.Instance.guiTopBar.RefreshParams();

		OnParamChanged();
	}

	/// <summary>
	/// Update Parts
	/// </summary>
	public void UpdateParts(DReward reward, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, params object[] retParams)
	{
		if (reward != null)
		{
			string partAdds = reward.GetEquippedPartStr();

			if (partAdds != string.Empty)
			{
				ServerCommunication.Instance.ClearParams();
				ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.UpdateVehicleParts);
				ServerCommunication.Instance.AddParams("items", partAdds);

				ServerCommunication.Instance.StartGameRequest(OnUpdateUpdatePartsSuccess, OnUpdateUpdatePartsFailed);
			}
			else
			{
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
			}
		}
		else
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
		}
	}

	/// <summary>
	/// Only an `error` key in the reply triggers a connection check. Any other reply is ignored,
	/// and the cast throws if the data is not a `Hashtable`.
	/// </summary>
	private void OnUpdateUpdatePartsSuccess(ResponseMsg msg)
	{
		if (msg.data != null)
		{
			Hashtable ht = (Hashtable)msg.data;
			if (ht != null)
			{
				if (ht["error"] != null)
				{
					GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
					return;
				}
			}
		}
	}

	private void OnUpdateUpdatePartsFailed(string obj)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Update Vehicle
	/// </summary>
	public void UpdateVehicle(DReward reward, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, params object[] retParams)
	{
		KeyValuePair<DItem, int> pair = reward.GetItem(eItemID.vehicle);

		if (pair.Value != 0 && HasVehicle(pair.Key.SpecialID))
		{
			if (reward != null)
			{

				string vehicleAdds = reward.GetVehicleStr();

				if (vehicleAdds != string.Empty)
				{
					ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.UpdateVehicle);
					ServerCommunication.Instance.AddParams("items", "" + vehicleAdds);
					ServerCommunication.Instance.StartGameRequest(OnUpdateItemSuccess, onFailed, onSuccess, retParams);

				}
				else
				{
					GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
				}
			}
			else
			{
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
			}
		}
		else
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
			if (onFailed != null)
				onFailed("General error");
		}
	}

	/// <summary>
	/// Update Weapon
	/// </summary>
	public void UpdateWeapon(DReward reward, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, params object[] retParams)
	{
		if (reward != null)
		{

			string weaponAdds = reward.GetWeaponStr();

			if (weaponAdds != string.Empty)
			{
				ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.UpdateWeapon);
				ServerCommunication.Instance.AddParams("items", "" + weaponAdds);
				ServerCommunication.Instance.StartGameRequest(OnUpdateItemSuccess, onFailed, onSuccess, retParams);
			}
			else
			{
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
			}

		}
		else
		{
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
		}
	}

	/// <summary>
	/// Coroutine run after weapons are granted, with `p[0]` a `DReward`. For each weapon with
	/// config it sends a buy quest event for minigun, rifle or shotgun, waits until any reward
	/// popup has closed, and shows the weapon popup. It then refreshes badges, marks data for
	/// saving and moves the tutorial on.
	/// </summary>
	public System.Collections.IEnumerator OnAddWeaponSuccess(params object[] p)
	{
		if (p.Length == 0)
			yield break;

		DReward reward = (DReward)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		bool hasWeapon = false;

		if (reward != null)
		{
			int prestigePoints = 0;

			foreach (KeyValuePair<DItem, int> pair in reward.Items)
				if (pair.Key.ItemID == eItemID.weapon)
				{
					DWeapon dWeapon = pair.Key as DWeapon;

					if (dWeapon != null && dWeapon.Data != null)
					{
						hasWeapon = true;

						switch (dWeapon.Data.collection)
						{
							// Rocket and any other collection send no buy event.
							case eWeaponCollection.minigun:
								QuestSystem.OnEvent(Mission.eType.BuyWeaponMinigun, 1);
								break;
							case eWeaponCollection.rifle:
								QuestSystem.OnEvent(Mission.eType.BuyWeaponRifle, 1);
								break;
							case eWeaponCollection.shotgun:
								QuestSystem.OnEvent(Mission.eType.BuyWeaponShotgun, 1);
								break;
						}

						//Show after RewardPopup
						while (GUI_2D.Instance.Get<GUI_GetReward_2D>() != null)
							yield return 0;

						yield return GUI_2D.Instance.ShowIE<GUI_Buy_Weapon>(new object[] { dWeapon.PartID });

						prestigePoints += dWeapon.Data.prestigePoint;
					}
				}

			if (hasWeapon)
			{
				if (GUI_2D.Instance.guiTopBar != null)
					GUI_2D.Instance.guiTopBar.RefreshBadges();

				CGame.needToSaveUserData = true;

				if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
					GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon(false);

				MenuTutorial.Complete(MenuTutorial.eID.buyWeapon);
				MenuTutorial.Show(MenuTutorial.eID.buyMagazine, 0);
			}
		}
	}

	/// <summary>
	/// Only closes the validating popup.
	/// </summary>
	public void OnAddWeaponFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Coroutine for granted vehicles, with `p[0]` a `DReward`. For each vehicle with config it
	/// selects it in the garage, records it as the last valid vehicle of its tier, reports changes
	/// and marks data for saving. It then tells `SpecialOfferManager`, waits for the reward popup
	/// to close and shows the purchase popup with that vehicle's parts from the reward.
	/// </summary>
	public System.Collections.IEnumerator OnAddVehicleSuccess(params object[] p)
	{
		if (p.Length == 0)
			yield break;

		DReward reward = (DReward)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		if (reward != null)
		{
			foreach (KeyValuePair<DItem, int> pair in reward.Items)
				if (pair.Key.ItemID == eItemID.vehicle)
				{
					DVehicle dVehicle = pair.Key as DVehicle;

					if (dVehicle != null && dVehicle.Data != null)
					{
						// Set before `SelectVehicle`, so the garage reloads the vehicle even if it
						// was already selected.
						GarageLogic.ForceLoad = true;

						if (GUI_2D.Instance.Get<GUI_Garage>() != null)
							yield return GUI_2D.Instance.Get<GUI_Garage>().SelectVehicle(dVehicle.VehicleID, true);

						User.Me.LastValidSelectedVehicle[dVehicle.Data.tier] = dVehicle.VehicleID;

						OnParamChanged();

						CGame.needToSaveUserData = true;

						SpecialOfferManager.Instance.OnVehicleBought(dVehicle.VehicleID);

						while (GUI_2D.Instance.Get<GUI_GetReward_2D>() != null)
							yield return 0;

						yield return GUI_2D.Instance.ShowIE<GUI_Buy_Car>(new object[] { dVehicle, reward.GetParts(dVehicle.VehicleID) });

						MenuTutorial.Complete(MenuTutorial.eID.forge);
					}
				}
		}
	}

	/// <summary>
	/// Only closes the validating popup.
	/// </summary>
	public void OnAddVehicleFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Expects `p[0]` to be the `DVehicle` and `p[1]` the upgrade type. The popup shows the current
	/// level plus one, and prestige is looked up with the current level. For example, `fuelLevel` 2
	/// shows level 3 and awards the prestige for (evolve, 2). Other upgrade types leave both at 0.
	/// </summary>
	public System.Collections.IEnumerator OnUpdateVehicleSuccess(params object[] p)
	{
		DVehicle dVehicle = (DVehicle)p[0];
		GUI_Upgrade_Component.eUpgradeType type = (GUI_Upgrade_Component.eUpgradeType)p[1];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		QuestSystem.OnEvent(Mission.eType.UpgradeCar, 1);

		int prestige = 0;
		int newLevel = 0;

		if (dVehicle.Data != null)
			switch (type)
			{
				case GUI_Upgrade_Component.eUpgradeType.car_fuel:
					newLevel = dVehicle.fuelLevel + 1;
					prestige = dVehicle.Data.GetFuelUpgradePrestigePoint(dVehicle.evolveLevel, dVehicle.fuelLevel);
					break;
				case GUI_Upgrade_Component.eUpgradeType.car_armor:
					newLevel = dVehicle.armorLevel + 1;
					prestige = dVehicle.Data.GetArmorUpgradePrestigePoint(dVehicle.evolveLevel, dVehicle.armorLevel);
					break;
			}

		yield return GUI_2D.Instance.ShowIE<GUI_Upgrade_Completed>(new object[] { type, newLevel });

		// The fuel upgrade leads the tutorial to armor, and armor leads it to customization.
		switch (type)
		{
			case GUI_Upgrade_Component.eUpgradeType.car_fuel:
				MenuTutorial.Complete(MenuTutorial.eID.upgradeFuel);
				MenuTutorial.Show(MenuTutorial.eID.upgradeArmor, 0, true);
				break;
			case GUI_Upgrade_Component.eUpgradeType.car_armor:
				MenuTutorial.Complete(MenuTutorial.eID.upgradeArmor);
				MenuTutorial.Show(MenuTutorial.eID.customization);
				break;
		}

		// Prestige is granted last, after the completion popup has finished.
		User.AddPrestigePoint(prestige, eRewardType.UpdateVehicle);
	}

	/// <summary>
	/// Only closes the validating popup.
	/// </summary>
	public void OnUpdateVehicleFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Weapon counterpart of `OnUpdateVehicleSuccess`: `p[0]` is the `DWeapon` and `p[1]` the type.
	/// Damage and reload levels are handled the same way, and no tutorial step follows.
	/// </summary>
	public System.Collections.IEnumerator OnUpdateWeaponSuccess(params object[] p)
	{
		DWeapon dWeapon = (DWeapon)p[0];
		GUI_Upgrade_Component.eUpgradeType type = (GUI_Upgrade_Component.eUpgradeType)p[1];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		QuestSystem.OnEvent(Mission.eType.UpgradeWeapon, 1);

		int prestige = 0;
		int newLevel = 0;

		if (dWeapon.Data != null)
			switch (type)
			{
				case GUI_Upgrade_Component.eUpgradeType.weapon_damage:
					newLevel = dWeapon.damageLevel + 1;
					prestige = dWeapon.Data.GetDamageUpgradePrestigePoint(dWeapon.evolveLevel, dWeapon.damageLevel);
					break;
				case GUI_Upgrade_Component.eUpgradeType.weapon_reload:
					newLevel = dWeapon.reloadLevel + 1;
					prestige = dWeapon.Data.GetCooldownUpgradePrestigePoint(dWeapon.evolveLevel, dWeapon.reloadLevel);
					break;
			}

		yield return GUI_2D.Instance.ShowIE<GUI_Upgrade_Completed>(new object[] { type, newLevel });

		User.AddPrestigePoint(prestige, eRewardType.UpdateWeapon);
	}

	/// <summary>
	/// Only closes the validating popup.
	/// </summary>
	public void OnUpdateWeaponFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Coroutine for granted parts. Each part with a nonzero ID on an owned vehicle is counted,
	/// fires `BuyPart`, and is applied to the current game vehicle's model. `firstPart` is
	/// overwritten on each match, so it ends up holding the last qualifying part in iteration
	/// order.
	/// </summary>
	public System.Collections.IEnumerator OnAddPartSuccess(params object[] p)
	{
		if (p.Length == 0)
			yield break;

		DReward reward = (DReward)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		bool hasPartChange = false;
		DPart firstPart = null;
		int count = 0;

		if (reward != null)
		{
			foreach (KeyValuePair<DItem, int> pair in reward.Items)
				if (pair.Key.ItemID == eItemID.vehiclePart)
				{
					DPart dPart = pair.Key as DPart;

					if (dPart != null && HasVehicle(dPart.VehicleID) && dPart.PartID != 0)
					{
						firstPart = dPart;
						Vehicle vehicle = null;

						if (CGame.Instance != null)
						{
							vehicle = CGame.Instance.GetVehicle();

							if (vehicle != null)
							{
								if (vehicle.vehicleModel != null)
									vehicle.vehicleModel.SetVehiclePart(dPart);

								// Only a part of the vehicle currently in play records its
								// placement and ID for customization and arms the purchase effect,
								// and only then does the garage jump to that category.
								if (vehicle.vehicleID == dPart.VehicleID)
								{
									Part part = vehicle.GetPart(dPart.PartID);

									if (part != null)
									{
										GUI_CarCustomization.lastPartPlacement = part.resourceData.PartPlacement;
										GUI_CarCustomization.lastPartID = part.resourceData.PartID;
										GUI_CarCustomization.needToPlayBuyFX = true;
										hasPartChange = true;
									}
								}
							}
						}

						count++;

						QuestSystem.OnEvent(Mission.eType.BuyPart, 1);
					}
				}

			// The garage refresh, tutorial steps and save flag below run only when at least one
			// part qualified.
			if (firstPart != null)
			{
				GUI_Garage guiGarage = GUI_2D.Instance.Get<GUI_Garage>();

				if (guiGarage != null)
				{
					guiGarage.RefreshDefaultParameters();

					guiGarage.RefreshVehicleInfos();

					if (GUI_CarCustomization.Instance != null)
					{
						GUI_CarCustomization.Instance.Refresh();

						if (hasPartChange)
						{
							// The bottom menu is switched to customize before `SelectVehicle`, so
							// the reloaded garage opens on the part's category.
							GUI_Garage.selectedBottomMenuForCar = GUI_Garage.eBottomMenu.customize;

							GarageLogic.ForceLoad = true;
							yield return guiGarage.SelectVehicle(firstPart.VehicleID, true);

							yield return GUI_CarCustomization.Instance.SelectCategory(GUI_CarCustomization.lastPartPlacement, GUI_CarCustomization.lastPartID);
						}
						else
						{
							GUI_CarCustomization.Instance.ShowUnlockFX();
						}
					}
				}

				// The parts popup shows only for a single part, when no tutorial other than
				// customization is active and the timer option is on. It is also skipped if the
				// garage is already on its customize menu.
				if (count == 1)
				{
					if (User.Me.ActualTutorialId == MenuTutorial.eID.none || User.Me.ActualTutorialId == MenuTutorial.eID.customization)
					{
						if (GameDatas.USE_TIMER_FOR_VEHICLE_PARTS)
						{
							if (GUI_2D.Instance.Get<GUI_Garage>() == null || GUI_2D.Instance.Get<GUI_Garage>().selectedBottomMenu != GUI_Garage.eBottomMenu.customize)
								yield return GUI_2D.Instance.ShowIE<GUI_Buy_Parts>(new object[] { firstPart.VehicleID, firstPart.PartID });
						}
					}
				}

				// These run whenever at least one part qualified, even in the multi-part case.
				MenuTutorial.Complete(MenuTutorial.eID.customization);
				MenuTutorial.Show(MenuTutorial.eID.playAfterCustomization);
				CGame.needToSaveUserData = true;
			}
		}
	}

	/// <summary>
	/// Only closes the validating popup.
	/// </summary>
	public void OnAddPartFailed(string error)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Grants `dReward` plus VIP and prestige points. Server-saved items and vehicles, weapons and
	/// parts go into request strings and wait for the reply. Every other item is applied locally at
	/// once. The request is always sent. `success` ends as 1 if anything awaits the server, 2 if
	/// everything was local, and 0 if nothing qualified.
	/// </summary>
	public void AddReward(DReward dReward, int vipPoint, int prestigePoint, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, eRewardType rewardType, params object[] retParams)
	{
		// Top-bar refreshing stays off until the reward is settled, either below for local-only
		// grants or in the reply or failure handlers.
		if (GUI_2D.Instance.guiTopBar != null)
			GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = false;

		DReward newDReward = new DReward();

		if (dReward != null)
			newDReward += dReward;

		if(vipPoint > 0)
			newDReward.AddItem(new DItem(eItemID.vipPoint), vipPoint);

		if (prestigePoint > 0)
			newDReward.AddItem(new DItem(eItemID.prestigePoint), prestigePoint);

		int success = 0;
		string itemAdds = string.Empty;
		string vehicleAdds = string.Empty;
		string weaponAdds = string.Empty;
		string partAdds = string.Empty;

		if (newDReward != null)
		{
			// The generic item string comes from `DReward`. Vehicles, weapons and parts also get
			// their own strings below, sent as `vh`, `wp` and `pr`.
			itemAdds = newDReward.GetAddItemsStr();

			//Add the local items for loading realism
			foreach (KeyValuePair<DItem, int> pair in newDReward.Items)
			{
				// Null keys, `none` items and non-positive amounts are neither applied nor sent
				// here.
				if (pair.Key == null || pair.Key.ItemID == eItemID.none || pair.Value <= 0)
					continue;

				if (ItemDatas.IsSavedItem(true, false, pair.Key))
				{
					success = 1;
				}
				else if (pair.Key.ItemID == eItemID.vehicle)
				{
					DVehicle dVehicle = (DVehicle)pair.Key;

					if (vehicleAdds != string.Empty)
						vehicleAdds += ";";

					// Vehicle format: itemID,amount,vehicleID,evolve,fuel,armor. Several vehicles
					// are joined with `;`.
					vehicleAdds += "" + (int)pair.Key.ItemID + "," + pair.Value + "," + dVehicle.VehicleID + "," + dVehicle.evolveLevel + "," + dVehicle.fuelLevel + "," + dVehicle.armorLevel;

					success = 1;
				}
				else if (pair.Key.ItemID == eItemID.weapon)
				{
					DWeapon dWeapon = (DWeapon)pair.Key;

					if (weaponAdds != string.Empty)
						weaponAdds += ";";

					// Weapon format: itemID,amount,partID,evolve,damage,reload.
					weaponAdds += "" + (int)pair.Key.ItemID + "," + pair.Value + "," + dWeapon.PartID + "," + dWeapon.evolveLevel + "," + dWeapon.damageLevel + "," + dWeapon.reloadLevel;

					success = 1;
				}
				else if (pair.Key.ItemID == eItemID.vehiclePart)
				{
					DPart dPart = (DPart)pair.Key;

					if (partAdds != string.Empty)
						partAdds += ";";

					// Part format: vehicleID,partID,1|0, where the last field is the equipped
					// flag.
					partAdds += "" + dPart.VehicleID + "," + dPart.PartID + "," + (dPart.Equipped ? "1" : "0");

					success = 1;
				}
				else
				{
					// 2 is set only if nothing has claimed 1 yet. A later server-bound item still
					// raises it to 1.
					if (success == 0)
						success = 2;

					switch (pair.Key.ItemID)
					{
						case eItemID.doubleCoin:
							// `|=` keeps the flag set once it is true; a later grant never clears
							// it.
							User.Me.HasIAP_DoubleCoins |= pair.Value > 0;
							break;
						case eItemID.noAds:
							User.Me.HasIAP_NoAds |= pair.Value > 0;
							break;

						#region Refill_Energies
						// Refill items are not stored as inventory amounts. They refill the
						// matching energy and play the top-bar animation when the top bar exists.
						case eItemID.refillStoryEnergy:
							if (User.Energy_Story != null)
							{
								User.Energy_Story.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Story.Type));
							}
							break;
						case eItemID.refillChallengeEnergy:
							if (User.Energy_Challenge != null)
							{
								User.Energy_Challenge.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Challenge.Type));
							}
							break;
						case eItemID.refillEnduranceEnergy:
							if (User.Energy_Endurance != null)
							{
								User.Energy_Endurance.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Endurance.Type));
							}
							break;
						case eItemID.refillTurretEnergy:
							if (User.Energy_Turret != null)
							{
								User.Energy_Turret.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Turret.Type));
							}
							break;
						case eItemID.refillGuildEnergy:
							if (User.Energy_Guild != null)
							{
								User.Energy_Guild.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Guild.Type));
							}
							break;
						case eItemID.refillPVPEnergy:
							if (User.Energy_PVP != null)
							{
								User.Energy_PVP.RefillEnergies();

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_PVP.Type));
							}
							break;
						#endregion

						#region Add_Energies
						// Energy gifts add the amount to the matching energy pool, not to `Items`.
						case eItemID.energy_challenge:
							if (User.Energy_Challenge != null)
							{
								User.Energy_Challenge.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						case eItemID.energy_endurance:
							if (User.Energy_Endurance != null)
							{
								User.Energy_Endurance.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						case eItemID.energy_pvp:
							if (User.Energy_PVP != null)
							{
								User.Energy_PVP.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						case eItemID.energy_story:
							if (User.Energy_Story != null)
							{
								User.Energy_Story.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						case eItemID.energy_turret:
							if (User.Energy_Turret != null)
							{
								User.Energy_Turret.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						case eItemID.energy_guild:
							if (User.Energy_Guild != null)
							{
								User.Energy_Guild.ReceiveGift(pair.Value);

								if (GUI_2D.Instance.guiTopBar != null)
									GUI_2D.Instance.guiTopBar.RefreshEnergy();
							}
							break;
						#endregion

						#region Unlimited_Energies
						// Unlimited energy refills the pool and sets a permanent flag on
						// `User.Me`. The animation only plays when the top bar exists.
						case eItemID.unlimitedStoryEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_Story != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Story.Type));
							}

							if (User.Energy_Story != null)
								User.Energy_Story.RefillEnergies();

							User.Me.HasIAP_UnlimitedStoryEnergy = true;
							break;
						case eItemID.unlimitedChallengeEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_Challenge != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Challenge.Type));
							}

							if (User.Energy_Challenge != null)
								User.Energy_Challenge.RefillEnergies();

							User.Me.HasIAP_UnlimitedChallengeEnergy = true;
							break;
						case eItemID.unlimitedEnduranceEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_Endurance != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Endurance.Type));
							}

							if (User.Energy_Endurance != null)
								User.Energy_Endurance.RefillEnergies();

							User.Me.HasIAP_UnlimitedEnduranceEnergy = true;
							break;
						case eItemID.unlimitedPVPEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_PVP != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_PVP.Type));
							}

							if (User.Energy_PVP != null)
								User.Energy_PVP.RefillEnergies();

							User.Me.HasIAP_UnlimitedPVPEnergy = true;
							break;
						case eItemID.unlimitedTurretEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_Turret != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Turret.Type));
							}

							if (User.Energy_Turret != null)
								User.Energy_Turret.RefillEnergies();

							User.Me.HasIAP_UnlimitedTurretEnergy = true;
							break;
						case eItemID.unlimitedGuildEnergy:
							if (GUI_2D.Instance.guiTopBar != null)
							{
								GUI_2D.Instance.guiTopBar.RefreshEnergy();

								if (User.Energy_Guild != null)
									GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.guiTopBar.PlayEnergyRefill(User.Energy_Guild.Type));
							}

							if (User.Energy_Guild != null)
								User.Energy_Guild.RefillEnergies();

							User.Me.HasIAP_UnlimitedGuildEnergy = true;
							break;
						#endregion
						// Any other non-saved item is added to `Items` locally.
						default:
							Items.AddItem(pair.Key, pair.Value);
							break;
					}
				}
			}
		}


		// When nothing awaits the server, changes are reported and saved now and the top bar is
		// turned back on.
		if (success != 1)
		{
			OnParamChanged();
			CGame.needToSaveUserData = true;

			//Refresh TopBar
			if (GUI_2D.Instance.guiTopBar != null)
				GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = true;
		}

		// The reward type is appended as the last element of `retParams`. `OnAddRewardSuccess_IE`
		// reads it back from that position.
		List<object> allParams = new List<object>(retParams);
		allParams.Add(rewardType);
		retParams = allParams.ToArray();

		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.AddReward);
		ServerCommunication.Instance.AddParams("rewardType", "" + (int)rewardType);

		if (itemAdds != string.Empty)
			ServerCommunication.Instance.AddParams("it", "" + itemAdds);

		if (partAdds != string.Empty)
			ServerCommunication.Instance.AddParams("pr", "" + partAdds);
		if (weaponAdds != string.Empty)
			ServerCommunication.Instance.AddParams("wp", "" + weaponAdds);
		if (vehicleAdds != string.Empty)
			ServerCommunication.Instance.AddParams("vh", "" + vehicleAdds);

		// The reward type is sent twice, as `rewardType` and, when not `none`, as `rt`.
		if (rewardType != eRewardType.none)
			ServerCommunication.Instance.AddParams("rt", "" + (int)rewardType);

		// The request goes out even when everything was applied locally.
		ServerCommunication.Instance.StartGameRequest(OnAddRewardSuccess, onFailed, onSuccess, retParams);

		// A purely local grant runs `onSuccess` at once. When nothing qualified, only the
		// validating popup is closed, and with `success` 1 the reply handler takes over.
		if (success == 2 && onSuccess != null)
			GUI_2D.Instance.StartCoroutine(onSuccess(retParams));
		else if (success == 0)
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Merges the reply's `it`, `vh`, `pr` and `wp` lists, taken after a fresh snapshot. Any list
	/// with a failed entry fails the whole reply. On success, the difference `Items - LastItems` is
	/// passed on as the reward to display.
	/// </summary>
	public void OnAddRewardSuccess(ResponseMsg msg)
	{
		bool success = false;

		if (msg != null && msg.userID != -1 && User.ID != -1)
			if (msg.data != null)
			{
				LastItems.Clear();

				foreach (KeyValuePair<DItem, int> pair in Items.Items)
					LastItems.AddItem(pair.Key, pair.Value);

				Hashtable data = msg.data as Hashtable;

				if (data != null)
				{
					success = true;

					if (data["it"] != null && !FromHashtable(data["it"] as ArrayList))
						success = false;

					if (data["vh"] != null && !FromHashtable(data["vh"] as ArrayList))
						success = false;

					if (data["pr"] != null && !FromHashtable(data["pr"] as ArrayList))
						success = false;

					if (data["wp"] != null && !FromHashtable(data["wp"] as ArrayList))
						success = false;

					if (success)
						GUI_2D.Instance.StartCoroutine(OnAddRewardSuccess_IE(msg, Items - LastItems));
				}
			}

		// On failure, `onFailed` receives an empty string. Lists merged before the failing one
		// stay applied.
		if (!success && msg.onFailed != null)
			msg.onFailed(string.Empty);
	}

	/// <summary>
	/// Reads the reward type appended by `AddReward`. The listed types have their own display, so
	/// the generic reward popup is shown only for the others. `OnAddItemSuccess_IE` then runs the
	/// caller's `onSuccess` and the snapshot-based notifications.
	/// </summary>
	private IEnumerator OnAddRewardSuccess_IE(ResponseMsg msg, DReward reward)
	{
		eRewardType rewardType = msg.retParams.Length > 0 ? (eRewardType)msg.retParams[msg.retParams.Length - 1] : eRewardType.none;

		bool needToShowReward = false;

		if (rewardType != eRewardType.RoadCrate &&
			rewardType != eRewardType.BattleCrate &&
			rewardType != eRewardType.GamelogicReward &&
			rewardType != eRewardType.Challenge &&
			rewardType != eRewardType.Turret &&
			rewardType != eRewardType.PVP &&
			rewardType != eRewardType.RankUp &&
			rewardType != eRewardType.StoryTierCompleted &&
			rewardType != eRewardType.MysteryBox &&
			rewardType != eRewardType.SkipMission &&
			rewardType != eRewardType.BuyAmmo &&
			rewardType != eRewardType.ReadMessageEventEnded &&
			rewardType != eRewardType.EnduranceReward &&
			rewardType != eRewardType.CompleteConvertToken &&
			rewardType != eRewardType.UpdateWeapon &&
			rewardType != eRewardType.UpdateVehicle &&
			rewardType != eRewardType.GarageEvolve &&
			rewardType != eRewardType.WeaponEvolve)
			needToShowReward = true;

		//Refresh TopBar
		if (GUI_2D.Instance.guiTopBar != null)
			GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = true;

		// The validating popup is closed before any reward display.
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		if (needToShowReward)
			yield return ShowReward(reward, rewardType);

		yield return OnAddItemSuccess_IE(msg);
	}

	/// <summary>
	/// Coroutine overload that yields one frame and does nothing else, usable where a `dOnSuccess`
	/// callback is required.
	/// </summary>
	public IEnumerator OnAddRewardSuccess(params object[] p)
	{
		yield return 0;
	}

	/// <summary>
	/// Undoes the top-bar lock set by `AddReward` and closes the validating popup.
	/// </summary>
	public void OnAddRewardFailed(string error)
	{
		if (GUI_2D.Instance.guiTopBar != null)
			GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = true;

		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// Show the reward for the player if anything is changed
	/// </summary>
	/// <returns></returns>
	public IEnumerator ShowReward(DReward reward, eRewardType rewardType)
	{
		if (User.IsloggedIn && GUI_MainMenu.isMainMenuReached && GUI_2D.Instance.Get<GUI_ServerConnection>() == null)
		{
			// For these reward types prestige is removed from the display by 1000000000. VIP
			// points are removed the same way for every type below.
			switch (rewardType)
			{
				case eRewardType.Quest:
				case eRewardType.AddWeapon:
				case eRewardType.AddVehicle:
				case eRewardType.AddPart:
				case eRewardType.GuildDonate:
					reward.RemoveItem(new DItem(eItemID.prestigePoint), 1000000000);
					break;
			}
			
			reward.RemoveItem(new DItem(eItemID.vipPoint), 1000000000);

			// Each success coroutine receives the reward as its single parameter and acts only on
			// its own item kind. The generic popup comes last.
			yield return OnAddVehicleSuccess(reward);
			yield return OnAddPartSuccess(reward);
			yield return OnAddWeaponSuccess(reward);

			yield return GUI_2D.Instance.ShowReward(reward, false);
		}
	}
	#endregion

	#region Guild
	/// <summary>
	/// Sending donations to Guild...
	/// </summary>
	/// <param name="guildID"></param>
	/// <param name="reward"></param>
	/// <param name="onFailed"></param>
	/// <param name="onSuccess"></param>
	public void DonateToGuild(int guildID, DReward reward, System.Action<string> onFailed, ResponseMsg.dOnSuccess onSuccess)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.DonateToGuildCashBox);

		ServerCommunication.Instance.AddParams("gid", "" + guildID);
		ServerCommunication.Instance.AddParams("items", "" + reward.GetConsumeItemsStr());

		ServerCommunication.Instance.AddParams("rewardType", "" + (int)eRewardType.GuildDonate);
		ServerCommunication.Instance.StartGameRequest(OnUserInventory_DonateToGuildSuccess, onFailed, onSuccess);
	}

	/// <summary>
	/// On sending donations to Guild is Success...
	/// </summary>
	/// <param name="msg"></param>
	public void OnUserInventory_DonateToGuildSuccess(ResponseMsg msg)
	{
		bool success = false;

		if (msg != null)
		{
			if (msg.userID != -1)
			{
				if (msg.data != null)
				{
					Hashtable data = msg.data as Hashtable;

					if (data != null)
					{
						// The guild inventory is updated before the error check, so it can change
						// even when the reply also carries an error.
						if (data["git"] != null && User.Me.guildData != null)
							User.Me.guildData.Inventory.OnAddRewardSuccess(msg);

						if (data["error"] != null)
						{
							DradeLix.Enums.eErrorCodes eError = (DradeLix.Enums.eErrorCodes)int.Parse(data["error"].ToString());
							if (eError == DradeLix.Enums.eErrorCodes.GuildCashLimitReached)
							{
								int limit = GuildManager.GetCashLimit();
								GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "Maximum Guild Cash limit is: " + Util.FormatCash(limit, false)));
							}

							if (msg.onFailed != null)
								msg.onFailed(string.Empty);
							return;
						}
						else
						{
							success = true;

							if (data["it"] != null)
								OnAddRewardSuccess(msg);

							ChatManager.GetChatMessages(eChatChannel.guild);
						}
					}
				}

				if (!success && msg.onFailed != null)
					msg.onFailed(string.Empty);
			}
		}
	}
	#endregion

	#region Market
	/// <summary>
	/// Asks the market to sell `amount` of `item`, identified by item ID and `SpecialID`.
	/// </summary>
	public void SellItem(DItem item, int amount, System.Action<string> onFailed, ResponseMsg.dOnSuccess onSuccess)
	{
		ServerCommunication.Instance.ClearParams();
		ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.MarketSellItem);
		ServerCommunication.Instance.AddParams("itemID", "" + (int)item.ItemID);
		ServerCommunication.Instance.AddParams("sp1", "" + item.SpecialID);
		ServerCommunication.Instance.AddParams("am", "" + amount);
		ServerCommunication.Instance.StartGameRequest(OnUserInventory_SellItemSuccess, onFailed, onSuccess);
	}

	/// <summary>
	/// A `success` key in the reply is treated as failure whatever its value. Otherwise, returned
	/// `it` items are merged through `OnAddRewardSuccess`.
	/// </summary>
	public void OnUserInventory_SellItemSuccess(ResponseMsg msg)
	{
		bool success = false;

		if (msg != null)
		{
			if (msg.userID != -1)
			{
				if (msg.data != null)
				{
					Hashtable data = msg.data as Hashtable;

					if (data != null)
					{
						if (data["success"] != null)
						{
							if (msg.onFailed != null)
								msg.onFailed(string.Empty);
							return;
						}
						else
						{
							success = true;

							if (data["it"] != null)
								OnAddRewardSuccess(msg);
						}
					}
				}

				if (!success && msg.onFailed != null)
					msg.onFailed(string.Empty);
			}
		}
	}
	#endregion

	#region Full Inventory Management
	/// <summary>
	/// Sending the items of an old user to Server
	/// </summary>
	public void SendMyOldFullInventory()
	{
		string itemAdds = GetFullInventoryItemsString();
		string partAdds = GetFullInventoryPartsString();

		if (itemAdds != string.Empty)
		{
			ServerCommunication.Instance.AddParams("cmd", "" + (int)DradeLix.Enums.eRequestCommands.StarterReward);
			ServerCommunication.Instance.AddParams("items", "" + itemAdds);
			ServerCommunication.Instance.AddParams("parts", "" + partAdds);
			ServerCommunication.Instance.StartGameRequest(OnSendMyOldFullInventorySuccess, OnSendMyOldFullInventoryFailed);
		}
	}

	/// <summary>
	/// Saved items are written as id,amount, followed only by their nonzero special IDs. Item 5 ×3
	/// gives "5,3", and with `SpecialID` 2 it gives "5,3,2". Vehicles and weapons use the same long
	/// forms as in `AddReward`.
	/// </summary>
	public string GetFullInventoryItemsString()
	{
		string itemAdds = string.Empty;

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
		{
			if (ItemDatas.IsSavedItem(true, false, pair.Key))
			{
				if (itemAdds != string.Empty)
					itemAdds += ";";

				itemAdds += "" + (int)pair.Key.ItemID + "," + pair.Value;

				// Zero fields are omitted rather than kept as placeholders, so a nonzero
				// `SpecialID2` with a zero `SpecialID` lands in the third field.
				if (pair.Key.SpecialID != 0)
					itemAdds += "," + pair.Key.SpecialID;
				if (pair.Key.SpecialID2 != 0)
					itemAdds += "," + pair.Key.SpecialID2;
				if (pair.Key.SpecialID3 != 0)
					itemAdds += "," + pair.Key.SpecialID3;
			}

			if (pair.Key.ItemID == eItemID.vehicle)
			{
				DVehicle dVehicle = (DVehicle)pair.Key;

				if (itemAdds != string.Empty)
					itemAdds += ";";

				itemAdds += "" + (int)pair.Key.ItemID + "," + pair.Value + "," + dVehicle.VehicleID + "," + dVehicle.evolveLevel + "," + dVehicle.fuelLevel + "," + dVehicle.armorLevel;
			}

			if (pair.Key.ItemID == eItemID.weapon)
			{
				DWeapon dWeapon = (DWeapon)pair.Key;

				if (itemAdds != string.Empty)
					itemAdds += ";";

				itemAdds += "" + (int)pair.Key.ItemID + "," + pair.Value + "," + dWeapon.PartID + "," + dWeapon.evolveLevel + "," + dWeapon.damageLevel + "," + dWeapon.reloadLevel;
			}
		}

		return itemAdds;
	}

	/// <summary>
	/// Every part key is written as vehicleID,partID,equipped, joined with `;`, whatever its
	/// `Owned` flag.
	/// </summary>
	public string GetFullInventoryPartsString()
	{
		string partAdds = string.Empty;

		foreach (KeyValuePair<DItem, int> pair in Items.Items)
			if (pair.Key.ItemID == eItemID.vehiclePart)
			{
				if (partAdds != string.Empty)
					partAdds += ";";

				DPart dPart = (DPart)pair.Key;
				partAdds += "" + dPart.VehicleID + "," + dPart.PartID + "," + (dPart.Equipped ? "1" : "0");
			}

		return partAdds;
	}

	/// <summary>
	/// On Sending the items of an old user is Success
	/// </summary>
	/// <param name="msg"></param>
	private void OnSendMyOldFullInventorySuccess(ResponseMsg msg)
	{
		if (msg != null && msg.userID != -1 && User.ID != -1 && msg.data != null)
		{
			ArrayList returnItems = (ArrayList)msg.data;
			FromHashtable(returnItems);
			User.CheckStarterReward();
		}
	}

	private void OnSendMyOldFullInventoryFailed(string error)
	{
		User.CheckStarterReward();
	}
	#endregion
}
#endregion
