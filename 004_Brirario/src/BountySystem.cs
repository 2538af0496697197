/*
 * Parses a balance string into a static catalog of bounties, then fills six active slots by
 * weighted random choice among catalog entries whose DisplayOrder matches the slot number. The
 * active selection is stored in PlayerPrefs as a JSON array of bounty IDs and reloaded after every
 * balance load. When reloading, unknown IDs are rolled again per slot. The query methods read the
 * active list. LoadBountyBalances has to run before any roll, since RandomizeNewBounty draws only
 * from the catalog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BountySystem : MonoBehaviour
{
	/// <summary>
	/// Number of active slots; slots are numbered 1 to 6 and match DisplayOrder values.
	/// </summary>
	public const int BOUNTY_COUNT = 6;

	/// <summary>
	/// Full catalog parsed from the balance string; every roll draws from it.
	/// </summary>
	public static List<DBounty> bounties;

	/// <summary>
	/// Active selection where element 0 holds slot 1; an entry is null when its slot had no
	/// candidate.
	/// </summary>
	public static List<DBounty> actualBounties;

	static BountySystem()
	{
		BountySystem.bounties = new List<DBounty>();
		BountySystem.actualBounties = new List<DBounty>();
	}

	public static bool LoadBountyBalances(string balanceString)
	{
		// Entries are separated by ';' and fields by '#', e.g. "1#1#10#5#0#3#0#2#0". An entry with
		// a single field, such as an empty one after a trailing ';', is skipped.
		string[] entries = balanceString.Trim().Split(new char[]
		{
			';'
		});
		if (entries != null)
		{
			if (BountySystem.bounties == null)
			{
				BountySystem.bounties = new List<DBounty>();
			}
			BountySystem.bounties.Clear();
			foreach (string entry in entries)
			{
				string[] fields = entry.Trim().Split(new char[]
				{
					'#'
				});
				if (fields != null && fields.Length > 1)
				{
					// Any other field count aborts with false, leaving the catalog partly filled
					// and the active list not reloaded.
					if (fields.Length != 9)
					{
						return false;
					}
					int field = 0;
					// Field order is ID, display order, weight, skull-1 price, skull-2 price,
					// reward item, reward item parameter, reward count, cooldown flag.
					int id = Util.Int_TryParse(fields[field++]);
					int displayOrder = Util.Int_TryParse(fields[field++]);
					int weight = Util.Int_TryParse(fields[field++]);
					int skull1Price = Util.Int_TryParse(fields[field++]);
					int skull2Price = Util.Int_TryParse(fields[field++]);
					eItemID rewardItemID = (eItemID)Util.Int_TryParse(fields[field++]);
					int rewardSpecialID = Util.Int_TryParse(fields[field++]);
					int rewardCount = Util.Int_TryParse(fields[field++]);
					// Only the value 1 marks the bounty as in cooldown.
					bool inCooldown = Util.Int_TryParse(fields[field++]) == 1;
					DItem key = null;
					DReward price = new DReward();
					// Skull 1 takes precedence; if both counts are positive the skull 2 amount is
					// ignored, and if neither is, the price is empty.
					if (skull1Price > 0)
					{
						key = new DItem(eItemID.bounty_skull_1, 0);
						Dictionary<DItem, int> skulls = new Dictionary<DItem, int>();
						skulls.Add(key, skull1Price);
						price = new DReward(skulls);
					}
					else if (skull2Price > 0)
					{
						key = new DItem(eItemID.bounty_skull_2, 0);
						Dictionary<DItem, int> skulls = new Dictionary<DItem, int>();
						skulls.Add(key, skull2Price);
						price = new DReward(skulls);
					}
					// The reward always holds the one item built from the item ID and parameter
					// fields.
					DReward reward = new DReward();
					reward.AddItem(new DItem(rewardItemID, rewardSpecialID), rewardCount);
					BountySystem.bounties.Add(new DBounty(id, displayOrder, weight, price, reward, inCooldown));
				}
			}
		}
		// Reloaded after the catalog is rebuilt so the saved IDs resolve against the new entries.
		BountySystem.LoadActualBounties();
		return true;
	}

	public static DBounty GetBountyByIndex(int index)
	{
		// Holding fewer than six entries rolls all six again. The index is 1-based, so a value
		// outside 1 to 6 throws.
		if (BountySystem.actualBounties.Count < 6)
		{
			BountySystem.RandomizeNewActualBounties();
		}
		return BountySystem.actualBounties[index - 1];
	}

	/// <summary>
	/// Linear search that returns the first match for a duplicate ID, or null when no entry has the
	/// ID.
	/// </summary>
	public static DBounty GetBounty(int id)
	{
		foreach (DBounty dbounty in BountySystem.bounties)
		{
			if (dbounty.ID == id)
			{
				return dbounty;
			}
		}
		return null;
	}

	public static List<DBounty> GetBountiesByReward(List<eItemID> itemIDs)
	{
		List<DBounty> list = new List<DBounty>();
		if (BountySystem.actualBounties != null)
		{
			foreach (DBounty dbounty in BountySystem.actualBounties)
			{
				// Keeps only active bounties that are available at server time, carry reward items
				// and are affordable. The Contains check adds each bounty once, even when several
				// of its items match.
				if (dbounty != null && dbounty.IsAvailable(ServerCommunication.Instance.GetServerTime()) && dbounty.Reward != null && dbounty.Reward.Items != null && User.Me.Inventory.HasEnoughResources(dbounty.Price))
				{
					foreach (KeyValuePair<DItem, int> keyValuePair in dbounty.Reward.Items)
					{
						foreach (eItemID b in itemIDs)
						{
							if (keyValuePair.Key.ItemID == b && !list.Contains(dbounty))
							{
								list.Add(dbounty);
							}
						}
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Weighted pick, e.g. weights 10 and 30 give a total of 40. A roll of 25 passes the running
	/// sum of 10 and stops at 40, so the second bounty wins. It returns null when no entry has this
	/// DisplayOrder or when all weights are zero.
	/// </summary>
	public static DBounty RandomizeNewBounty(int index)
	{
		DBounty result = null;
		List<DBounty> list = new List<DBounty>();
		foreach (DBounty dbounty in BountySystem.bounties)
		{
			if (dbounty.DisplayOrder == index)
			{
				list.Add(dbounty);
			}
		}
		if (list.Count > 0)
		{
			// This text is built only for the debug log.
			string text = string.Empty;
			int num = 0;
			for (int i = 0; i < list.Count; i++)
			{
				num += list[i].Weight;
			}
			text = text + "Weight max: " + num;
			int num2 = UnityEngine.Random.Range(0, num);
			num = 0;
			text = text + " r: " + num2;
			for (int j = 0; j < list.Count; j++)
			{
				num += list[j].Weight;
				if (num2 < num)
				{
					UnityEngine.Debug.Log(text + " selected Bounty: " + list[j].Name, null);
					return list[j];
				}
			}
		}
		return result;
	}

	public static void LoadActualBounties()
	{
		string @string = PlayerPrefs.GetString("zz_abou", string.Empty);
		// An empty value means nothing has been saved yet, so all slots are rolled.
		if (@string == string.Empty)
		{
			BountySystem.RandomizeNewActualBounties();
		}
		else
		{
			object obj = MiniJSON.JsonDecode(@string);
			// A null decode result takes the branch that rolls again; a non-array value makes the
			// cast throw.
			ArrayList arrayList = (ArrayList)obj;
			if (arrayList != null)
			{
				BountySystem.actualBounties.Clear();
				for (int i = 0; i < 6; i++)
				{
					// A slot past the end of the saved array looks up ID 0 and is rolled again
					// unless a bounty has that ID. Rolls made here are not saved.
					int num = 0;
					if (arrayList.Count > i)
					{
						// Throws if a saved value is not an integer.
						num = int.Parse(arrayList[i].ToString());
					}
					DBounty dbounty = BountySystem.GetBounty(num);
					if (dbounty == null)
					{
						dbounty = BountySystem.RandomizeNewBounty(i + 1);
					}
					BountySystem.actualBounties.Add(dbounty);
				}
			}
			else
			{
				BountySystem.RandomizeNewActualBounties();
			}
		}
	}

	public static void SaveActualBounties()
	{
		ArrayList arrayList = new ArrayList();
		// An empty list triggers a roll, which saves by calling back in here with six entries.
		if (BountySystem.actualBounties.Count == 0)
		{
			BountySystem.RandomizeNewActualBounties();
		}
		foreach (DBounty dbounty in BountySystem.actualBounties)
		{
			// Null slots are left out, so the saved array can be shorter than six and those slots
			// roll again on load.
			if (dbounty != null)
			{
				arrayList.Add(dbounty.ID.ToString());
			}
		}
		PlayerPrefs.SetString("zz_abou", MiniJSON.JsonEncode(arrayList));
	}

	public static void RandomizeNewActualBounties()
	{
		BountySystem.actualBounties.Clear();
		for (int i = 0; i < 6; i++)
		{
			// Slot i+1 draws from entries with that DisplayOrder and gets null if there are none.
			BountySystem.actualBounties.Add(BountySystem.RandomizeNewBounty(i + 1));
		}
		BountySystem.SaveActualBounties();
	}

	public static bool HasAvailableBounty()
	{
		if (BountySystem.bounties != null)
		{
			// Checks the whole catalog, not only the active six, and only checks the price.
			foreach (DBounty dbounty in BountySystem.bounties)
			{
				if (dbounty != null && User.Me.Inventory.HasEnoughResources(dbounty.Price))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool HasFirstBounty()
	{
		// Can roll the active list again if it holds fewer than six entries.
		DBounty bountyByIndex = BountySystem.GetBountyByIndex(1);
		return bountyByIndex != null && User.Me.Inventory.HasEnoughResources(bountyByIndex.Price);
	}
}
