/*
 * Keeps the guild's item amounts in one DReward and moves changes between it, the server and the
 * open GUI pages. ConsumeItem and AddReward change amounts locally at once and send requests
 * through ServerCommunication. The reply handlers rebuild amounts from the server's item list with
 * FromHashtable, then run the caller's onSuccess coroutine and OnParamChanged. Each request is
 * built by ClearParams, then AddParams, then StartGameRequest on the shared ServerCommunication
 * instance, and that order must be kept. AddReward turns off top-bar refreshing, which
 * OnAddRewardSuccess_IE and OnAddRewardFailed turn back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GuildInventory
{
	/// <summary>
	/// An item counts as saved if the server lists it as saved or if it reports itself as a guild
	/// item. AddReward leaves changes to saved items to the server instead of applying them
	/// locally.
	/// </summary>
	public static bool IsSavedItem(DItem item)
	{
		if (GameDatas.SERVER_GUILD_SAVED_ITEMS.Contains(item.ItemID))
		{
			return true;
		}
		return item.IsGuildItem();
	}

	/// <summary>
	/// Maps each DItem to its amount. Every query, parse and local change in this class goes
	/// through it.
	/// </summary>
	public DReward Items = new DReward();

	public GuildInventory()
	{
		Items = new DReward();
	}
	public int Get(eItemID itemID)
	{
		return Items.GetItemAmount(itemID);
	}
	public int Get(DItem item)
	{
		return Items.GetItemAmount(item);
	}
	/// <summary>
	/// Reads a list of Hashtables from the server and passes each item's amount to Items.SetItem.
	/// Missing keys keep the defaults shown, with success defaulting to true, and entries that are
	/// not Hashtables are skipped. Returns false if any entry has a success value other than 1, but
	/// still applies the remaining entries. A null list returns true.
	/// </summary>
	public bool FromHashtable(ArrayList al)
	{
		bool ret = true;
		if (al != null)
		{
			foreach (object o in al)
			{
				Hashtable ht = o as Hashtable;
				eItemID itemID = eItemID.none;
				int ep1 = 0;
				int ep2 = 0;
				int ep3 = 0;
				int ep4 = 0;
				int ep5 = 0;
				int value = 0;
				bool success = true;
				if (ht != null)
				{

					// int.Parse throws on non-numeric text for these keys, whereas value goes
					// through Util.Int_TryParse.
					if (ht["itemID"] != null)			itemID = (eItemID)int.Parse(ht["itemID"].ToString());
					if (ht["success"] != null)			success = int.Parse(ht["success"].ToString()) == 1;
					if (ht["ep1"] != null)				ep1 = int.Parse(ht["ep1"].ToString());
					if (ht["ep2"] != null)				ep2 = int.Parse(ht["ep2"].ToString());
					if (ht["ep3"] != null)				ep3 = int.Parse(ht["ep3"].ToString());
					if (ht["ep4"] != null)				ep4 = int.Parse(ht["ep4"].ToString());
					if (ht["ep5"] != null)				ep5 = int.Parse(ht["ep5"].ToString());
					if (ht["value"] != null)			value = Util.Int_TryParse(ht["value"].ToString());
					if (success)
					{
						Items.SetItem(itemID, ep1, ep2, ep3, ep4, ep5, amount: value);
					}
					else
					{
						ret = false;
					}
				}
			}

		}
		return ret;
	}

	/// <summary>
	/// Refreshes every GUI page that is currently open so it shows the new amounts. Does nothing
	/// when GUI_2D has no instance.
	/// </summary>
	public void OnParamChanged()
	{
		if (GUI_2D.Instance != null)
		{
			if (GUI_2D.Instance.guiTopBar != null)
			{
				GUI_2D.Instance.guiTopBar.RefreshParams();
				GUI_2D.Instance.guiTopBar.RefreshBadges();
			}
			if (GUI_2D.Instance.Get<GUI_Store>() != null)
			{
				GUI_2D.Instance.Get<GUI_Store>().Refresh();
			}
			if (GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null)
			{
				GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>().Refresh();
			}
			if (GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null)
			{
				GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().Refresh();
			}
			if (GUI_2D.Instance.Get<GUI_ItemList_Popup>() != null)
			{
				GUI_2D.Instance.Get<GUI_ItemList_Popup>().Refresh();
			}
			if (GUI_2D.Instance.Get<GUI_MyGuild_StorePage>() != null)
			{
				GUI_2D.Instance.Get<GUI_MyGuild_StorePage>().Refresh();
			}
			GUI_2D.Instance.RefreshStartGame();
			if (GUI_2D.Instance.Get<GUI_Garage>() != null)
			{
				GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();
			}
			if (GUI_2D.Instance.Get<GUI_Weapons>() != null)
			{
				GUI_2D.Instance.Get<GUI_Weapons>().RefreshWeapon(false);
			}
			if (GUI_CarCustomization.Instance != null)
			{
				GUI_CarCustomization.Instance.Refresh();
			}
		}
	}

	/// <summary>
	/// For example, holding 5 of rtFrom with a convertCount of 5 gives true, and a convertCount of
	/// 6 gives false.
	/// </summary>
	public bool HasEnoughTokenToConvert(eItemID rtFrom, int convertCount)
	{
		bool ret = false;


		int sum = Get(rtFrom);

		if (sum >= convertCount)
		{
			ret =
				true;
		}

		return ret;
	}

	/// <summary>
	/// A null reward counts as affordable. Otherwise the held amount of every item must be at least
	/// the amount the reward lists.
	/// </summary>
	public bool HasEnoughResources(DReward reward)
	{
		if (reward != null)
		{
			foreach (KeyValuePair<DItem, int> item in reward.Items)
			{
				if (Items.GetItemAmount(item.Key) < item.Value)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns null rather than an empty list when the guild owns no badges. Each badge's display
	/// order is set from its data's EventID and the list is sorted in descending order, so EventIDs
	/// 3 and 7 come out as 7 then 3.
	/// </summary>
	public List<DGuildBadge> GetGuildBadges()
	{
		List<DGuildBadge> ret = null;
		
		DGuildBadge g = null;
		GuildBadgeDatas gBadgeData = null;
		
		if (Items != null && Items.Items != null)
		{
			foreach (KeyValuePair<DItem, int> item in Items.Items)
			{
				if (item.Key.Category == eItemCategory.guildBadge)
				{
					g = item.Key as DGuildBadge;
					if (g != null)
					{
						if (ret == null)
						{
							ret = new List<DGuildBadge>();
						}
						gBadgeData = g.GetData() as GuildBadgeDatas;
						if (gBadgeData != null)
						{
							// This writes to the DItem key held in Items, so the order stays set
							// on the inventory's own badge object.
							g.SetDisplayOrder(gBadgeData.EventID);
						}
						ret.Add(g);
					}
				}
			}
		}
		
		if (ret != null)
		{
			ret.Sort((DGuildBadge i1, DGuildBadge i2) =>
			{
				return i2.DisplayOrder.CompareTo(i1.DisplayOrder);
			});
		}
		return ret;
	}

    /// <summary>
    /// Does nothing, and calls neither callback, when the user has no guild or the guild id is
    /// negative. Listed items are removed locally first. If the reward gives a non-empty consume
    /// string, the server is asked as well and onSuccess waits for its reply; otherwise onSuccess
    /// runs at once.
    /// </summary>
    public void ConsumeItem(DReward reward, ResponseMsg.dOnSuccess onSuccess, Action<string> onFailed, string itemDesc, params object[] retParams)
    {
        if (User.Me.guildData == null || User.Me.guildData.id < 0)
        {
            return;
        }

        int localProcessType = 0; //0 not consumed
                                  //1 consumed by server
                                  //2 consumed by client
        if (reward != null)
        {
            string itemListStr = reward.GetConsumeItemsStr(false, true);
            foreach (KeyValuePair<DItem, int> item in reward.Items)
            {
                // Entries with negative amounts are skipped, here as in the guild-item string.
                if (null == item.Key || item.Key.ItemID == eItemID.none || item.Value < 0) continue;
                if (IsSavedItem(item.Key))
                {
                    Items.RemoveItem(item.Key, item.Value);

                    if (localProcessType == 0) { localProcessType = 2; }
                }
                else
                {
                    Items.RemoveItem(item.Key, item.Value);
                    if (localProcessType == 0) { localProcessType = 2; }
                }
            }
            // A non-empty string switches to server mode even after local removals, so the refresh
            // and save below are left to the reply handler.
            if (itemListStr != string.Empty)
            {
                localProcessType = 1;
                ServerCommunication.Instance.ClearParams();
                ServerCommunication.Instance.AddParams("cmd", ((int)SendOperations.GUILD_CONSUME_ITEM).ToString());
                ServerCommunication.Instance.AddParams("items", "" + itemListStr);
                ServerCommunication.Instance.AddParams("guildID", "" + User.Me.guildData.id);

                ServerCommunication.Instance.StartGameRequest(OnConsumeItemSuccess,
                    onFailed , onSuccess, retParams);
            }
        }

        if (localProcessType == 2)
        {
            OnParamChanged();
            CGame.needToSaveUserData = true;
        }

        // This also runs when nothing was consumed (mode 0), so callers still get onSuccess for an
        // empty or null reward.
        if (localProcessType != 1 && onSuccess != null)
        {
            GUI_2D.Instance.StartCoroutine(onSuccess(retParams));
        }

    }

    /// <summary>
    /// Acts only when both the reply and the local user have a valid ID; otherwise neither callback
    /// runs. Data that is not an ArrayList reaches FromHashtable as null, which counts as success.
    /// </summary>
    private void OnConsumeItemSuccess(ResponseMsg msg)
    {
        if (msg != null && msg.userID != -1 && User.ID != -1)
        {
            if (msg.data != null)
            {
                ArrayList items = msg.data as ArrayList;
                bool successed = FromHashtable(items);
                if (successed)
                {
                    GUI_2D.Instance.StartCoroutine(OnChangeItemSuccess_IE(msg));
                }
                else if (msg.onFailed != null)
                {
                    msg.onFailed(string.Empty);
                }
            }
            else if (msg.onFailed != null)
            {
                msg.onFailed(string.Empty);
            }
        }
    }

    /// <summary>
    /// Waits for the caller's onSuccess coroutine to finish before refreshing the top bar and every
    /// open page.
    /// </summary>
    IEnumerator OnChangeItemSuccess_IE(ResponseMsg msg)
    {
        if (msg.onSuccess != null)
        {
            yield return msg.onSuccess(msg.retParams);
        }
        if (GUI_2D.Instance != null && GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshParams();
        }
        OnParamChanged();
    }

    /// <summary>
    /// Builds its own reward by adding dReward to an empty DReward. Items that are not saved are
    /// added to Items at once. A single saved item puts the call in server mode for good, because
    /// later items can only change mode 0. The GUILD_ADD_ITEM request is sent in every case, and
    /// "it" is included only when the add string is non-empty.
    /// </summary>
    public void AddReward(DReward dReward, ResponseMsg.dOnSuccess onSuccess, Action<string> onFailed, params object[] retParams)
	{
        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = false;

        DReward reward = new DReward();
        if (dReward != null)
        {
            reward += dReward;
        }

        int localProcessType = 0; //0 not consumed
        //1 consumed by server
        //2 consumed by client
        string itemStr = string.Empty;
        if (reward != null)
        {
            itemStr = reward.GetAddItemsStr(false, true);
            foreach (KeyValuePair<DItem, int> item in reward.Items)
            {
                // Zero and negative amounts are skipped, unlike ConsumeItem, which still processes
                // a zero amount.
                if (null == item.Key || item.Key.ItemID == eItemID.none ||item.Value <= 0) continue;
                if (IsSavedItem(item.Key))
                {
                    localProcessType = 1;
                }
                else
                {
                    if (localProcessType == 0) {localProcessType = 2; }
                    Items.AddItem(item.Key, item.Value);
                }
            }
        }
        if (localProcessType != 1)
        {
            OnParamChanged();
            CGame.needToSaveUserData = true;
        }
            {
                ServerCommunication.Instance.ClearParams();
                ServerCommunication.Instance.AddParams("cmd", ((int)SendOperations.GUILD_ADD_ITEM).ToString());
                ServerCommunication.Instance.AddParams("guildID", "" + User.Me.guildData.id);
                if (itemStr != string.Empty) ServerCommunication.Instance.AddParams("it", "" + itemStr);
                ServerCommunication.Instance.StartGameRequest(OnAddRewardSuccess, onFailed, onSuccess, retParams);
            }
        // In server mode, onSuccess is left to the reply handler. With nothing to add, the
        // validating popup is closed right away.
        if (localProcessType == 2 && onSuccess != null)
        {
            GUI_2D.Instance.StartCoroutine(onSuccess(retParams));
        }
        else if (localProcessType == 0)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
        }
	}

	/// <summary>
	/// Takes a snapshot of the current amounts before applying the reply's git list, so Items -
	/// localReward is the net change the server made. A reply without git still counts as success.
	/// A missing table or a failed parse calls onFailed with an empty string.
	/// </summary>
	public void OnAddRewardSuccess(ResponseMsg msg)
	{
		bool successed = false;
		if (msg != null && msg.userID != -1 && User.ID != -1 && msg.data != null)
		{
			DReward localReward = new DReward();
			foreach (KeyValuePair<DItem, int> item in Items.Items)
			{
				localReward.AddItem(item.Key, item.Value);
			}
            Hashtable table = msg.data as Hashtable;
			if (table != null)
			{
                successed = true;
                if (table["git"] != null && !FromHashtable(table["git"] as ArrayList))
                {
                    successed = false;
                }
				if (successed)
				{
                    GUI_2D.Instance.StartCoroutine(OnAddRewardSuccess_IE(msg, Items - localReward));
                }
			}
		}
		if (!successed && msg.onFailed != null)
		{
			msg.onFailed(string.Empty);
		}
	}

    /// <summary>
    /// Turns top-bar refreshing back on after AddReward switched it off, closes the validating
    /// popup, then runs the shared success steps.
    /// </summary>
    IEnumerator OnAddRewardSuccess_IE(ResponseMsg msg, DReward reward)
    {
        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = true;

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        yield return OnChangeItemSuccess_IE(msg);
    }

    public void OnAddRewardFailed(string error)
    {
        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.IsRefreshingEnabled = true;

        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    /// <summary>
    /// Shows the reward only when the user is logged in, the main menu has been reached and no
    /// server-connection popup is open. The vipPoint removal acts on the passed reward object
    /// itself.
    /// </summary>
    public IEnumerator ShowReward(DReward reward)
	{
		if (User.IsloggedIn && GUI_MainMenu.isMainMenuReached && GUI_2D.Instance.Get<GUI_ServerConnection>() == null)
		{
			reward.RemoveItem(new DItem(eItemID.vipPoint), 1000000000);
			yield return GUI_2D.Instance.ShowReward(reward);
		}
	}

    /// <summary>
    /// The price is sent as a consume string and the reward as an add string. The server's reply
    /// comes back to OnGuildInventory_BuyGuildItemSuccess.
    /// </summary>
    public void BuyGuildItem(int guildID, DReward price, DReward reward,
        Action<string> onFailed, ResponseMsg.dOnSuccess onSuccess)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)SendOperations.GUILD_BUY_ITEM).ToString());
        ServerCommunication.Instance.AddParams("guildID", "" + guildID);
        ServerCommunication.Instance.AddParams("price", price.GetConsumeItemsStr(false, true));
        ServerCommunication.Instance.AddParams("items", reward.GetAddItemsStr(false, true));
        ServerCommunication.Instance.AddParams("rewardType", ((int)RewardType.BUY_GUILD_ITEM).ToString());

        ServerCommunication.Instance.StartGameRequest(
            OnGuildInventory_BuyGuildItemSuccess,
            onFailed, 
            onSuccess);
    }

    /// <summary>
    /// Forwards to OnAddRewardSuccess only when the reply carries a git list. Otherwise nothing
    /// further runs, and onFailed is not called.
    /// </summary>
    public void OnGuildInventory_BuyGuildItemSuccess(ResponseMsg msg)
    {
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            var data = msg.data as System.Collections.Hashtable;
            if (data != null && data["git"] != null)
                OnAddRewardSuccess(msg);
        }
    }

    public void OnGuildInventory_BuyGuildItemFailed(string message)
    {
        Debug.LogError("OnGuildInventory_BuyGuildItemFailed");
    }
}
