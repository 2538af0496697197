/*
 * Adds client-side availability checks to bundle data and builds filtered bundle lists from the
 * shared BundleDatas.bundles collection. IsAvailableClient is the common gate: the store check and
 * both list builders go through it, except the unfiltered branch of GetBundleDatasByReward.
 */
using System;
using System.Collections.Generic;

public static class BundleDatasExtensions
{
	/// <summary>
	/// Any one reward can veto the bundle. For a vehicle or weapon, owning it already, or its data
	/// being missing or disabled, returns false; for an unlimited-energy reward, already holding
	/// that purchase returns false. Other item types never block, a null Reward skips every check,
	/// and the final answer then comes from data.IsAvailable.
	/// </summary>
	public static bool IsAvailableClient (this DBundle data, DateTime servertimeNow)
	{
		if (data.Reward != null)
		{
			foreach (var reward in data.Reward.Items)
			{
				switch (reward.Key.ItemID)
				{
					case eItemID.vehicle:

						if (User.Me.Inventory.HasVehicle(reward.Key.SpecialID))
						{
							return false;
						}

						DVehicle dVehicle = reward.Key as DVehicle;
						// The enabled check reads the server time itself rather than using
						// servertimeNow, and a key that is not a DVehicle also counts as
						// unavailable.
						if (dVehicle == null || dVehicle.Data == null || !dVehicle.Data.IsEnabled(ServerCommunication.Instance.GetServerTime()))
						{
							return false;
						}

						break;

					case eItemID.weapon:

						if (User.Me.Inventory.HasWeapon(reward.Key.SpecialID))
						{
							return false;
						}

						DWeapon dWeapon = reward.Key as DWeapon;
						if (dWeapon == null || dWeapon.Data == null || !dWeapon.Data.IsEnabled(ServerCommunication.Instance.GetServerTime()))
						{
							return false;
						}

						break;

					case eItemID.unlimitedStoryEnergy:

						if (User.Me.HasIAP_UnlimitedStoryEnergy)
						{
							return false;
						}

						break;

					case eItemID.unlimitedTurretEnergy:

						if (User.Me.HasIAP_UnlimitedTurretEnergy)
						{
							return false;
						}
						break;
					case eItemID.unlimitedChallengeEnergy:

						if (User.Me.HasIAP_UnlimitedChallengeEnergy)
						{
							return false;
						}

						break;
					case eItemID.unlimitedEnduranceEnergy:

						if (User.Me.HasIAP_UnlimitedEnduranceEnergy)
						{
							return false;
						}

						break;

					case eItemID.unlimitedPVPEnergy:
						if (User.Me.HasIAP_UnlimitedPVPEnergy)
						{
							return false;
						}
						break;

					case eItemID.unlimitedGuildEnergy:
						if (User.Me.HasIAP_UnlimitedGuildEnergy)
						{
							return false;
						}
						break;

				}
			}
		}

		return data.IsAvailable(servertimeNow);
	}

	public static bool IsAvailableInStoreClient(this DBundle data, DateTime serverTimeNow)
	{
		// The && short-circuits, so the per-reward checks run only for bundles the store already
		// lists.
		return data.IsAvailableInStore() && IsAvailableClient(data, serverTimeNow);
	}

	/// <summary>
	/// Builds a new list on each call, kept in BundleDatas.bundles order.
	/// </summary>
	public static List<DBundle> GetAvailableBundles (DateTime serverTimeNow)
	{
		var current = new List<DBundle>();
		for (int i = 0; i < BundleDatas.bundles.Count; i++)
		{
			if (BundleDatas.bundles[i].IsAvailableClient(serverTimeNow))
			{
				current.Add(BundleDatas.bundles[i]);
			}
		}

		return current;
	}

	/// <summary>
	/// A bundle qualifies when it passes IsAvailableClient, has a positive recharge countdown or is
	/// permanent, and has a reward with a positive amount whose item ID is in itemIDs. found stops
	/// one bundle being added twice when several rewards match.
	/// </summary>
	public static List<DBundle> GetBundleDatasByReward(List<eItemID> itemIDs, DateTime serverTimeNow)
	{
		List<DBundle> result = new List<DBundle>();

		if (itemIDs != null && itemIDs.Count > 0)
		{
			foreach (var item in BundleDatas.bundles)
			{
				bool found = false;
				if (item != null)
				{
					if (item.IsAvailableClient(serverTimeNow))
					{
						if (item.Reward != null)
						{
							if(item.GetRechargeCountdown() > 0 || item.IsPermanent())
							{
								foreach (var reward in item.Reward.Items)
								{
									if (reward.Value > 0 && itemIDs.Contains(reward.Key.ItemID) && !found)
									{
										found = true;
										result.Add(item);
									}
								}
							}
						}
					}
				}
			}
		}
		else
		{
			// A null or empty filter returns the shared list itself, unavailable bundles included,
			// so changing the result changes BundleDatas.bundles.
			result = BundleDatas.bundles;
		}

		return result;
	}
}
