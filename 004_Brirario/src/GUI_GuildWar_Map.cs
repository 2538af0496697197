/*
 * Runs the guild war map screen: it shows both guilds' names, points and item bonuses, the
 * building slots, the territory bar, chat rows, war log notifications and a countdown. Show sets
 * up the guild game mode, requests war info and the war log, clears the panels and paints them
 * from whatever GuildWarManager already holds. The events subscribed in OnEnable repaint as server
 * data arrives, and most of them go through Refresh, which copies the manager's current war, guild
 * and building lists into fields that taps, popups and animations read later. Update handles taps,
 * ticks the timer and throttles chat polling and notification timestamps. Adding an item runs from
 * an empty socket tap, through an item list popup, to a server request whose reply closes the
 * popups and repaints. Item increases pushed from the server are compared against a per-guild
 * snapshot to play one activation animation at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "Guild 1" fields are always filled from guildInfos[0] and the "Guild 2" fields from
/// guildInfos[1], whichever of the two is the player's own guild.
/// </summary>
public class GUI_GuildWar_Map : GUI_Base 
{
    [Space(20)]
    public TextMesh lbl_timer;

    [Header("Guild 1")]
    public TextMesh lbl_guildName;
    public TextMesh lbl_warPoints;
    public GuildFlag guildFlag;
    public Transform btn_guildInfo;
    /// <summary>
    /// Indexed as row * 3 + column, where the row is the position of the item type in
    /// guildItemTypes, so it needs at least 15 entries; for example, the third critical-chance item
    /// (row 2, column 2) sits at index 8.
    /// </summary>
    public GUI_ItemDisplaySlot[] activeItemSlots;
    /// <summary>
    /// One label per entry of guildItemTypes, in the same order, showing that row's summed
    /// percentage.
    /// </summary>
    public TextMesh[] guildItemStats;

    [Header("Guild 2")]
    public TextMesh lbl_guildName2;
    public TextMesh lbl_warPoints2;
    public GuildFlag guildFlag2;
    public Transform btn_guildInfo2;
    /// <summary>
    /// Same three-per-row layout as activeItemSlots, used for the guild in guildInfos[1].
    /// </summary>
    public GUI_ItemDisplaySlot[] activeItemSlots2;
    /// <summary>
    /// Row-aligned with guildItemTypes, like guildItemStats.
    /// </summary>
    public TextMesh[] guildItemStats2;
    
    [Header("Item Activated")]
    public GameObject go_itemActivated;
    public GUI_ItemDisplaySlot activatedItemSlot;
    public GuildFlag itemActivatedFlag1;
    public GuildFlag itemActivatedFlag2;
    /// <summary>
    /// Moved onto the world position and scale of the slot that received an item, so the activation
    /// overlay appears over that slot.
    /// </summary>
    public Transform itemTargeSlot;
    
    [Header("Building Captured")]
    public GameObject go_buildingCaptured;
    public ZZSprite zzs_buildingCaptured;
    public GuildFlag buildingCapturedFlag1;
    public GuildFlag buildingCapturedFlag2;
    public TextMesh lbl_buildingCaptured;

    [Header("Buttons")] 
    public Transform btn_back;
    public Transform btn_chat;
    public GameObject go_chatBadge;
    public TextMesh lbl_chatBadge;
    public Transform btn_warLog;
    public GameObject go_warLogBadge;
    public TextMesh lbl_warLogBadge;
    public Transform btn_team;

    [Header("Map")]
    public Transform go_territoryMarker1;
    /// <summary>
    /// Indexed by BuildingID - 1, because BuildingID 0 always goes to go_centralBuildingSlot.
    /// </summary>
    public GUI_GuildWar_BuildingCompSlot[] go_buildingSlots1;
    public Transform go_territoryMarker2;
    public GUI_GuildWar_BuildingCompSlot[] go_buildingSlots2;
    public GUI_GuildWar_BuildingCompSlot go_centralBuildingSlot;
    /// <summary>
    /// Supplies a random decoration and a random car animation for each building slot on every
    /// Refresh; when it is null, no decorations are added.
    /// </summary>
    public GUI_GuildWar_Building_Objects pBildingObjects;
    public GameObject go_selectedBuilding1;
    public GameObject go_selectedBuilding2;

    [Header("Chat")]
    public GuildWar_ChatLine[] lastChatMessages;

    [Header("War History")]
    public GuildWarNotificationRow[] notifications;

    /// <summary>
    /// Offset added to DateTime.Now to approximate server time for the countdown; it is read once,
    /// when the component instance is created.
    /// </summary>
    private System.TimeSpan timeDiff = ServerCommunication.Instance.GetServerTimeDiff();

    /// <summary>
    /// These three are only references copied from GuildWarManager in Refresh; between refreshes
    /// they can lag behind the manager.
    /// </summary>
    private GuildWar_WarInfo warInfo;
    private List<GuildWar_GuildInfo> guildInfos;
    private List<GuildWar_BuildingInfo> buildingInfos;

    private GUI_GuildWar_Map_Tutorial mapTutorial;
    public Animation tutorialAnimation;

    /// <summary>
    /// War ID from the last war-ended event; -1 means no war end is waiting for its server message.
    /// </summary>
    private int lastWarID = -1;

    /// <summary>
    /// The order decides both the slot row and the stat label; entries from index 2 on (critical,
    /// dodge and counter chance) have their totals clamped to a balance maximum.
    /// </summary>
    private eItemID[] guildItemTypes = new eItemID[]
    {
        eItemID.guild_war_hitpointPercentage,
        eItemID.guild_war_attackPercentage,
        eItemID.guild_war_critical_chance,
        eItemID.guild_war_dodge_chance,
        eItemID.guild_war_counter_chance
    };

    /// <summary>
    /// Seconds component last written to the timer label, so the label is redrawn only once per
    /// second instead of every frame.
    /// </summary>
    private int _lastTime = -1;
    private TimeSpan remainingTime = TimeSpan.Zero;

    /// <summary>
    /// Unread count for the guildwar channel; newWarMessages holds the guildwarCommon count, and
    /// the chat badge shows their sum.
    /// </summary>
    private int newGuildMessages = 0;
    private int newWarMessages = 0;

    /// <summary>
    /// Starting at -1 lets the first Update refresh notification times at once; after that it runs
    /// every 10 seconds.
    /// </summary>
    private float _nextNotiUpdate = -1f;
    /// <summary>
    /// Throttle stamp for GetWarInfos; requests closer than one second apart are dropped.
    /// </summary>
    private float lastWarInfoRequestTime = -1f;

    /// <summary>
    /// Highest chat message id and war log event id already drawn; -1 forces the first pass to
    /// draw.
    /// </summary>
    private long _lastMsgID = -1;
    private long _lastNotiID = -1;

    private int newWarLogEntries = 0;

    /// <summary>
    /// Two snapshots, one per guild index (0 left, 1 right), mapping item to count, used by
    /// OnGuildInfoItemChanged to detect new or increased items.
    /// </summary>
    private Dictionary<DItem, int>[] _lastGuildItems = new Dictionary<DItem, int>[2];
    /// <summary>
    /// Number of ItemActivated coroutines that currently hold the overlay; new ones spin until it
    /// drops to zero, so animations play one after another.
    /// </summary>
    private int wait = 0;
    
    /// <summary>
    /// The order matters: Clear must run before Refresh so labels from a previous visit vanish, and
    /// InitLastGuildItems must follow Refresh because it snapshots the guildInfos field that
    /// Refresh just set. The requests sent here answer later through the events hooked in OnEnable.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        // Any generic close of this screen takes the same path as the back button, including its
        // navigation to the event or guild screen.
        OnCloseAction = OnBack;

        GuildManager.gameMode = new GMGuild(eTier.gm_guild); // Forcing the next gamemode to be GMGuild.

        // The vehicle and weapon limits come from the running guild war event; without event data
        // the mode keeps its defaults and only an error is logged.
        if ((GuildWarEventManager.Instance.actualGuildWarEvent != null) && (GuildWarEventManager.Instance.actualGuildWarEvent.Data != null))
        {
            GuildManager.gameMode.SetAvailableCarTier(GuildWarEventManager.Instance.actualGuildWarEvent.Data.VehicleRestriction);
            GuildManager.gameMode.SetAvailableWeaponCollection(GuildWarEventManager.Instance.actualGuildWarEvent.Data.WeaponRestriction);
        }
        else
        {
            Debug.LogError("actualGuildWarEvent.Data is null");
        }

        // The reply arrives through OnGuildWarInfoArrived, which repaints with fresh data; the
        // Refresh below uses whatever the manager cached before.
        GuildWarManager.Instance.GuildWar_GetGuildWarInfo(User.Me.GuildID);

        Clear();
        Refresh();

        InitChatHistory();
        InitLastGuildItems();

        InitNotifications();

        GuildWarManager.Instance.GuildWar_GetWarLog();

        // Paired with GuildWarListenOff in OnDestroy.
        ServerSocketCommunication.Instance.GuildWarListenOn();

        UpdateChatBadge();

        // Music and the vehicle and weapon check run only after the base show has finished.
        yield return base.Show(values);

        User.Me.CheckAttackerVehicleAndWeapon(false);
        SoundManager.Instance.PlayMenuMusic(false);
        SoundManager.Instance.PlayGuildWarMusic(true);

        // Clears the top bar's remembered selection.
        GUI_TopBar.lastSelected = GUI_TopBar.eIndex.none; ;
    }

    #region GEN

    /// <summary>
    /// Every server-driven repaint ends here; it rebinds the snapshots, then guild panels,
    /// buildings and decorations, and it adds decorations again on each call.
    /// </summary>
    private void Refresh()
    {
        warInfo = GuildWarManager.Instance.actualGuildWar_WarInfo;
        guildInfos = GuildWarManager.Instance.actualGuildWar_guildInfos;
        buildingInfos = GuildWarManager.Instance.actualGuildWar_buildingInfos;

        RefreshGuildInfos();
        RefreshBuildings();

        AddRandomDecoration();
    }

    private void RefreshGuildInfos()
    {
        // Both panels need two non-null guild entries; otherwise they stay as Clear left them.
        if ((guildInfos != null) && (guildInfos.Count > 1) && (guildInfos[0] != null) && (guildInfos[1] != null))
        {
            SetGuildInfoLeft(guildInfos[0]);

            SetGuildInfoRight(guildInfos[1]);
        }
    }

    /// <summary>
    /// For each item type, the guild's items are expanded by count and sorted by SpecialID, and the
    /// first three fill the row. For the player's own guild, when they hold the item-modifying
    /// right, the first free column shows a tappable empty socket and the rest are hidden. Example:
    /// one attack item and the right give item, socket, hidden; without the right, item, hidden,
    /// hidden.
    /// </summary>
    private void SetGuildInfoLeft(GuildWar_GuildInfo guildInfo)
    {
        if (guildInfo != null)
        {
            // The player's own guild is labelled with the literal "Your Guild" and drawn with the
            // player's own logo instead of the server-sent one.
            lbl_guildName.SetText((User.Me.GuildID == guildInfo.GuildID) ? "Your Guild" : guildInfo.GuildName);
            lbl_warPoints.SetText(Util.FormatCash(guildInfo.WarPoints));

            guildFlag.gameObject.SetActive(true);
            guildFlag.SetFlag((User.Me.GuildID == guildInfo.GuildID) ? User.Me.GuildLogo : guildInfo.GuildLogo);

            // Only the player's own guild can get an empty socket, and only with the
            // item-modifying right.
            bool modifyItmes = (guildInfo.GuildID == User.Me.GuildID) && (User.Me.HasRight(eGuildRights.itemModifying));

            eItemID itemID;
            List<DItem> itemList;

            Action<object[]> action;
            int totalValue;
            int itemSlotIndex;
            for (int g = 0; g < guildItemTypes.Length; g++)
            {
                itemID = guildItemTypes[g];

                itemList = GetGuildItems(guildInfo.Items.Items, itemID);

                totalValue = 0;
                // Every socket uses the same handler; the item type is passed separately through
                // SetTapParams.
                action = new Action<object[]>(OnAddItemToGuild);
                
                for (int i = 0; i < 3; i++)
                {
                    itemSlotIndex = g * 3 + i;
                    if (i < itemList.Count)
                    {
                        activeItemSlots[itemSlotIndex].gameObject.SetActive(true);
                        // Filled slots have their tap action removed so that only the empty socket
                        // opens the add-item flow.
                        activeItemSlots[itemSlotIndex].SetItem(itemList[i], useAvatar: false, showAmount: false, useStarRating: false, itemListActive: true);
                        activeItemSlots[itemSlotIndex].SetTapAction(null);
                        if (itemList[i].Data is GuildWarItemDatas)
                        {
                            // Only the first three items add to the total, and each Value is cut
                            // to an int before it is added.
                            totalValue += (int)((GuildWarItemDatas)itemList[i].Data).Value;
                        }
                    }
                    else if (modifyItmes && (i == itemList.Count))
                    {
                        activeItemSlots[itemSlotIndex].gameObject.SetActive(true);
                        activeItemSlots[itemSlotIndex].SetEmptySocket(useAvatar: false, isActive: true, isTutorial: true, action: action);
                        activeItemSlots[itemSlotIndex].SetTapParams(itemID);
                    }
                    else
                    {
                        activeItemSlots[itemSlotIndex].gameObject.SetActive(false);
                    }
                }

                // Rows 0 and 1 (hit points and attack) are shown unclamped; the others are capped.
                // Example: crit items of 10, 10 and 15 give 35, shown as 30% if the balance
                // maximum is 30.
                if (g > 1)
                {
                    totalValue = Mathf.Clamp(totalValue, 0, Balance.Instance.GetGeneralData((int)eGeneral.guildWarMaxFullUpgradedItemPercentage));
                }
                guildItemStats[g].SetText(totalValue + "%");
            }
        }
    }

    /// <summary>
    /// Mirrors SetGuildInfoLeft line for line using the right-hand fields, so any change to one
    /// must be made in the other.
    /// </summary>
    private void SetGuildInfoRight(GuildWar_GuildInfo guildInfo)
    {
        if (guildInfo != null)
        {
            lbl_guildName2.SetText((User.Me.GuildID == guildInfo.GuildID) ? "Your Guild" : guildInfo.GuildName);
            lbl_warPoints2.SetText(Util.FormatCash(guildInfo.WarPoints));

            guildFlag2.gameObject.SetActive(true);
            guildFlag2.SetFlag((User.Me.GuildID == guildInfo.GuildID) ? User.Me.GuildLogo : guildInfo.GuildLogo);

            bool modifyItmes = (guildInfo.GuildID == User.Me.GuildID) && (User.Me.HasRight(eGuildRights.itemModifying));

            eItemID itemID;
            List<DItem> itemList;

            Action<object[]> action;
            int totalValue;
            int itemSlotIndex;

            for (int g = 0; g < guildItemTypes.Length; g++)
            {
                itemID = guildItemTypes[g];

                itemList = GetGuildItems(guildInfo.Items.Items, itemID);

                totalValue = 0;
                action = new Action<object[]>(OnAddItemToGuild);
                
                for (int i = 0; i < 3; i++)
                {
                    itemSlotIndex = g * 3 + i;

                    if (i < itemList.Count)
                    {
                        activeItemSlots2[itemSlotIndex].gameObject.SetActive(true);
                        activeItemSlots2[itemSlotIndex].SetItem(itemList[i], useAvatar: false, showAmount: false, useStarRating: false, itemListActive: true);
                        activeItemSlots2[itemSlotIndex].SetTapAction(null); 
                        if (itemList[i].Data is GuildWarItemDatas)
                        {
                            totalValue += (int)((GuildWarItemDatas)itemList[i].Data).Value;
                        }
                    }
                    else if (modifyItmes && (i == itemList.Count))
                    {
                        activeItemSlots2[itemSlotIndex].gameObject.SetActive(true);
                        activeItemSlots2[itemSlotIndex].SetEmptySocket(useAvatar: false, isActive: true, isTutorial: true, action: action);
                        activeItemSlots2[itemSlotIndex].SetTapParams(itemID);
                    }
                    else
                    { 
                        activeItemSlots2[itemSlotIndex].gameObject.SetActive(false);
                    }
                }

                if (g > 1)
                {
                    totalValue = Mathf.Clamp(totalValue, 0, Balance.Instance.GetGeneralData((int)eGeneral.guildWarMaxFullUpgradedItemPercentage));
                }
                guildItemStats2[g].SetText(totalValue + "%");
            }
        }
    }

    /// <summary>
    /// Turns item-to-count pairs into a flat list that repeats each matching item count times (a
    /// count of zero or less adds nothing), sorted by SpecialID. Example: {A(SpecialID 5): 2,
    /// B(SpecialID 3): 1} gives [B, A, A].
    /// </summary>
    private List<DItem> GetGuildItems(Dictionary<DItem, int> guildItems, eItemID itemID)
    {
        List<DItem> itemList = new List<DItem>();
        foreach (KeyValuePair<DItem, int> kvp in guildItems)
        {
            if (kvp.Key.ItemID == itemID)
            {
                for (int i = kvp.Value; i > 0; i--)
                {
                    itemList.Add(kvp.Key);
                }
            }
        }
        itemList.Sort((DItem i1, DItem i2) =>
        {
            return i1.SpecialID.CompareTo(i2.SpecialID);
        });
        return itemList;
    }

    #endregion
    #region IN

    /// <summary>
    /// Puts the screen into its empty state: overlays hidden, labels blank, flags hidden, territory
    /// markers even, badges zero and chat and notification rows cleared.
    /// </summary>
    private void Clear()
    {
        go_itemActivated.SetActive(false);
        go_buildingCaptured.SetActive(false);

        lbl_timer.SetText(string.Empty);

        lbl_guildName.SetText(string.Empty);
        lbl_warPoints.SetText(string.Empty);
        guildFlag.gameObject.SetActive(false);

        lbl_guildName2.SetText(string.Empty);
        lbl_warPoints2.SetText(string.Empty);
        guildFlag2.gameObject.SetActive(false);

        // A scale of one on both markers is the even split shown until RefreshBuildings has a
        // non-zero health total.
        go_territoryMarker1.localScale = Vector3.one;
        go_territoryMarker2.localScale = Vector3.one;

        newGuildMessages = newWarMessages = 0;
        SetChatBadge(0);
        ClearChatHistory();
        SetWarLogBadge(0);
        ClearNotifications();
    }

    /// <summary>
    /// p[0] is the item type stored on the socket by SetTapParams; when it is missing, eItemID.none
    /// is passed on. The inventory request and the popup run side by side, and
    /// OnGuildInventoryArrived refreshes the popup if it is already open when the inventory lands.
    /// </summary>
    private void OnAddItemToGuild(params object[] p)
    {
        eItemID itemID = eItemID.none;
        if ((p != null) && (p.Length > 0) && (p[0] != null) && (p[0] is eItemID))
        {
            itemID = (eItemID)p[0];
        }

        MenuTutorial.Complete(MenuTutorial.eID.guildwar_manage_guild_items);
        GuildManager.GetUsersGuildInventory(OnGuildInventoryArrived);
        dUseItem onUse = OnUseItem;

        // The popup is restricted to the guildWarItem category and gets OnUseItem as its use
        // callback and the tapped item type as its last argument.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(
            new HashSet<eItemCategory>(new eItemCategoryComparer()) { eItemCategory.guildWarItem },
            onUse,
            0,
            false,
            itemID));
    }

    /// <summary>
    /// Refreshes the item list popup only if it exists; the trailing yield makes this a valid
    /// coroutine for the inventory callback.
    /// </summary>
    private IEnumerator OnGuildInventoryArrived(params object[] p)
    {
        GUI_ItemList_Popup itemList = GUI_2D.Instance.Get<GUI_ItemList_Popup>();
        if (itemList != null)
        {
            itemList.Refresh();
        }

        yield return null;
    }

    /// <summary>
    /// Sends one copy of the chosen item as a reward-shaped payload after the validating overlay is
    /// up; OnAddGuildItemToGuildArrived or OnAddGuildItemToGuildFailed later takes the overlay
    /// down. A null item sends nothing.
    /// </summary>
    private IEnumerator OnUseItem(DItem item, int slot)
    {
        if (item != null)
        {
            DReward items = new DReward()
            {
                Items = new Dictionary<DItem, int>() { { item, 1 } }
            };

            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

            GuildWarManager.Instance.GuildWar_AddGuildItemToGuild(User.Me.GuildID, items);
        }
    }

    private void OnAddGuildItemToGuildArrived()
    {
        GUI_2D.Instance.StartCoroutine(OnAddGuildItemToGuildArrived_IE());
    }

    /// <summary>
    /// Closes the overlay, then the item list, then repaints so the new item shows in its row.
    /// </summary>
    private IEnumerator OnAddGuildItemToGuildArrived_IE()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup>();

        Refresh();
    }

    /// <summary>
    /// On failure only the overlay closes; the item list stays open so another item can be picked.
    /// </summary>
    private void OnAddGuildItemToGuildFailed(int errorCode)
    {
        GUI_2D.Instance.CloseImmediate<GUI_Validating>();
    }

    private void OnGuildInfoChanged(GuildWar_GuildInfo guildInfo)
    {
        Refresh();
    }

    /// <summary>
    /// Finds which snapshot index belongs to the changed guild, then starts an animation for every
    /// item that is new or whose count grew, and raises the snapshot to the new count. Decreases
    /// leave the snapshot untouched. Example: snapshot {X: 1}, update {X: 2} plays X once and
    /// stores 2. No animation plays while that snapshot is null. Refresh runs in every case.
    /// </summary>
    private void OnGuildInfoItemChanged(GuildWar_GuildInfo guildInfo)
    {
        if (guildInfo != null)
        {
            for (int i = 0; (i < guildInfos.Count) && (i < _lastGuildItems.Length); i++)
            {
                if (guildInfos[i].GuildID == guildInfo.GuildID)
                {
                    if (_lastGuildItems[i] != null)
                    {
                        int j = 0;
                        foreach (DItem item in guildInfo.Items.Items.Keys)
                        {
                            if (!_lastGuildItems[i].ContainsKey(item) || (_lastGuildItems[i][item] < guildInfo.Items.Items[item]))
                            {
                                // The flag uses the player's own logo for their guild, as the
                                // panels do, and the target slot comes from the left or right slot
                                // array by snapshot index.
                                StartCoroutine(ItemActivated((User.Me.GuildID == guildInfo.GuildID) ? User.Me.GuildLogo : guildInfo.GuildLogo,
                                    GetItemPosition((i == 0) ? activeItemSlots : activeItemSlots2, guildInfo.Items.Items, item), item));
                                if (_lastGuildItems[i].ContainsKey(item))
                                {
                                    _lastGuildItems[i][item] = guildInfo.Items.Items[item];
                                }
                                else
                                {
                                    _lastGuildItems[i].Add(item, guildInfo.Items.Items[item]);
                                }
                            }
                            j++;
                        }
                    }
                    // Guild IDs are unique among the two entries, so the search stops at the first
                    // match.
                    break;
                }
            }
        }

        Refresh();
    }

    /// <summary>
    /// Finds the row for the item type, then the first column whose item has the same Value in the
    /// sorted expanded list, capped at column 2. Example: crit values [5, 10, 10] and an item of
    /// value 10 give column 1, so slot 2*3+1 = 7. With no match it falls back to the first slot,
    /// and with no slots it returns null.
    /// </summary>
    private Transform GetItemPosition(GUI_ItemDisplaySlot[] itemSlots, Dictionary<DItem, int> items, DItem item)
    {
        Transform target = null;
        if (itemSlots != null && itemSlots.Length > 0)
        {
            target = itemSlots[0].transform;
            if (item != null && items != null)
            {
                List<DItem> itemList = GetGuildItems(items, item.ItemID);
                if (itemList != null && itemList.Count > 0)
                {
                    for (int g = 0; g < guildItemTypes.Length; g++)
                    {
                        if (guildItemTypes[g] == item.ItemID)
                        {
                            GuildWarItemDatas data = item.Data as GuildWarItemDatas;
                            GuildWarItemDatas itemData = null;
                            if (data != null)
                            {
                                for (int i = 0; i < itemList.Count; i++)
                                {
                                    if (itemList[i] != null)
                                    {
                                        itemData = itemList[i].Data as GuildWarItemDatas;
                                        if (itemData != null && data.Value == itemData.Value)
                                        {
                                            return itemSlots[g * 3 + Mathf.Min(i, 2)].transform;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return target;
    }

    #endregion
    #region BUILDINGS

    /// <summary>
    /// Stops Update from acting on taps on this screen once a war result arrives.
    /// </summary>
    private void OnWarResultArrived(GuildWar_WarResult warResult)
    {
        inputEnabled = false;
    }

    private void OnSetPlayerDefendersSuccess()
    {
    }

    /// <summary>
    /// Only error code -1 shows a message; other failure codes pass silently.
    /// </summary>
    private void OnSetPlayerDefendersFailed(int errorCode)
    {
        if (errorCode == -1)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Error", "Defense change failed!\nYou can change it only once in a war."));
        }
    }

    /// <summary>
    /// Sends each building to the central slot (ID 0), or to its owner's side at index ID - 1,
    /// skipping IDs outside the array; any owner other than guildInfos[0] is drawn on side 2. The
    /// territory bar sums each side's hit point fractions, including the central building for its
    /// owner. Example: sides at 1.5 and 0.5 give scales 1.5 and 0.5.
    /// </summary>
    private void RefreshBuildings()
    {
        if ((buildingInfos != null) && (guildInfos != null))
        {
            float value1 = 0;
            float value2 = 0;
            for (int i = 0; i < buildingInfos.Count; i++)
            {
                if (buildingInfos[i].BuildingID == 0)
                {
                    RefreshBuilding(go_centralBuildingSlot, buildingInfos[i]);
                }
                else if (buildingInfos[i].GuildID == guildInfos[0].GuildID)
                {
                    int index = buildingInfos[i].BuildingID - 1;
                    if (index >= 0 && index < go_buildingSlots1.Length)
                    {
                        RefreshBuilding(go_buildingSlots1[index], buildingInfos[i]);
                    }
                }
                else
                {
                    int index = buildingInfos[i].BuildingID - 1;
                    if (index >= 0 && index < go_buildingSlots2.Length)
                    {
                        RefreshBuilding(go_buildingSlots2[index], buildingInfos[i]);
                    }
                }

                if (buildingInfos[i].MaxHitPoints > 0)
                {
                    if (buildingInfos[i].GuildID == guildInfos[0].GuildID)
                    {
                        value1 += (float)buildingInfos[i].HitPoints / (float)buildingInfos[i].MaxHitPoints;
                    }
                    else if ((guildInfos.Count > 1) && (buildingInfos[i].GuildID == guildInfos[1].GuildID))
                    {
                        value2 += (float)buildingInfos[i].HitPoints / (float)buildingInfos[i].MaxHitPoints;
                    }
                }
            }

            float totalValue = value1 + value2;
            // A zero total (no building with positive health) leaves the scales as they were
            // rather than dividing by zero.
            if (totalValue > 0)
            {
                go_territoryMarker1.localScale = new Vector3(2f * value1 / totalValue, 1f, 1f);
                go_territoryMarker2.localScale = new Vector3(2f * value2 / totalValue, 1f, 1f);
            }

            // The last attacked building's animation plays once and the manager field is cleared;
            // if no slot matches yet, the field is kept for a later refresh.
            if (GuildWarManager.Instance.lastAttackedBuildingInfo != null)
            {
                GUI_GuildWar_BuildingCompSlot buildingSlot = GetBuildingSlot(GuildWarManager.Instance.lastAttackedBuildingInfo);
                if (buildingSlot != null)
                {
                    GUI_2D.Instance.StartCoroutine(buildingSlot.buildingComp.OnBuilding());
                    GuildWarManager.Instance.lastAttackedBuildingInfo = null;
                }
            }
        }
    }

    /// <summary>
    /// Marks the slot as selected when any of the player's own entries names this building's guild
    /// and ID; with no player list, it is shown unselected.
    /// </summary>
    private void RefreshBuilding(GUI_GuildWar_BuildingCompSlot slot, GuildWar_BuildingInfo buildingInfo)
    {
        if ((slot != null) && (buildingInfo != null))
        {
            slot.SetBuildingInfo(buildingInfo);
            if (GuildWarManager.Instance.myPlayerInfos != null)
            {
                bool isSelected = false;
                foreach (GuildWar_PlayerInfo playerInfo in GuildWarManager.Instance.myPlayerInfos)
                {
                    if (!isSelected)
                    {
                        isSelected = (playerInfo.GuildID == buildingInfo.GuildID) && (playerInfo.BuildingID == buildingInfo.BuildingID);
                    }
                }
                slot.ShowSelected(isSelected);
            }
            else
            {
                slot.ShowSelected(false);
            }
        }
    }

    /// <summary>
    /// Matches on the guild and building IDs stored on each slot by SetBuildingInfo, checking side
    /// 1, then side 2, then the central slot, and returns null when nothing matches.
    /// </summary>
    private GUI_GuildWar_BuildingCompSlot GetBuildingSlot(GuildWar_BuildingInfo buildingInfo)
    {
        if (buildingInfo != null)
        {
            foreach (GUI_GuildWar_BuildingCompSlot slot in go_buildingSlots1)
            {
                if ((slot != null) && (slot.buildingComp != null) && (slot.buildingComp.BuildingInfo != null) &&
                    (slot.buildingComp.BuildingInfo.GuildID == buildingInfo.GuildID) && (slot.buildingComp.BuildingInfo.BuildingID == buildingInfo.BuildingID))
                {
                    return slot;
                }
            }

            foreach (GUI_GuildWar_BuildingCompSlot slot in go_buildingSlots2)
            {
                if ((slot != null) && (slot.buildingComp != null) && (slot.buildingComp.BuildingInfo != null) &&
                    (slot.buildingComp.BuildingInfo.GuildID == buildingInfo.GuildID) && (slot.buildingComp.BuildingInfo.BuildingID == buildingInfo.BuildingID))
                {
                    return slot;
                }
            }

            if ((go_centralBuildingSlot != null) && (go_centralBuildingSlot.buildingComp != null) && (go_centralBuildingSlot.buildingComp.BuildingInfo != null) &&
                (go_centralBuildingSlot.buildingComp.BuildingInfo.GuildID == buildingInfo.GuildID) && (go_centralBuildingSlot.buildingComp.BuildingInfo.BuildingID == buildingInfo.BuildingID))
            {
                return go_centralBuildingSlot;
            }
        }

        return null;
    }

    private void AddRandomDecoration()
    {
        if (pBildingObjects == null) return;

        AddDecorationToBuildingSlot(go_centralBuildingSlot);

        for (int i = 0; i < go_buildingSlots1.Length; i++)
        {
            AddDecorationToBuildingSlot(go_buildingSlots1[i]);
        }
        for (int i = 0; i < go_buildingSlots2.Length; i++)
        {
            AddDecorationToBuildingSlot(go_buildingSlots2[i]);
        }
    }

    /// <summary>
    /// Each slot gets at most one random decoration and one random car animation; either may be
    /// missing. The car is placed at its prefab's own local position with the animation name
    /// returned alongside it.
    /// </summary>
    private void AddDecorationToBuildingSlot(GUI_GuildWar_BuildingCompSlot slot)
    {
        if ((slot != null) && (slot.buildingComp != null))
        {
            GameObject decoObj = pBildingObjects.GetRandomDecoration();
            if (decoObj != null)
            {
                slot.buildingComp.AddDecorationObjects(decoObj);
            }

            string animName;
            decoObj = pBildingObjects.GetRandomCarAnim(out animName);
            if (decoObj != null)
            {
                slot.buildingComp.AddCarAnim(decoObj, decoObj.transform.localPosition, animName);
            }
        }
    }
    
    #endregion
    #region TUTORIAL

    /// <summary>
    /// Loads the tutorial prefab from Resources by the type's full name and instantiates it under
    /// this screen once; later calls skip while mapTutorial is set, and nothing happens without
    /// tutorialAnimation.
    /// </summary>
    public IEnumerator ShowTutorial()
    {
        if ((mapTutorial == null) && (tutorialAnimation != null))
        {
            mapTutorial = (GUI_GuildWar_Map_Tutorial)Resources.Load(typeof(GUI_GuildWar_Map_Tutorial).FullName, typeof(GUI_GuildWar_Map_Tutorial));

            if (mapTutorial != null)
            {
                mapTutorial = GameObject.Instantiate(mapTutorial.gameObject, transform).GetComponent<GUI_GuildWar_Map_Tutorial>();
                mapTutorial.name = "GUI_GuildWar_Map_Tutorial";
                mapTutorial.transform.localPosition = V3.zero;

                yield return mapTutorial.Init(tutorialAnimation);
            }
        }
    }

    #endregion
    #region NETWORK

    /// <summary>
    /// The reason argument is not used; only the war ID is kept for matching the server message.
    /// </summary>
    private void OnGuildWarEnded(int warID, int reason)
    {
        GUI_2D.Instance.StartCoroutine(OnGuildWarEnded_IE(warID));
    }

    /// <summary>
    /// The validating overlay stays up until OnServerMessagesArrived_IE or
    /// OnServerMessagesFailed_IE closes it.
    /// </summary>
    private IEnumerator OnGuildWarEnded_IE(int warID)
    {
        lastWarID = warID;

        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
    }

    private void OnServerMessagesArrived(List<ServerMessage> msgs)
    {
        GUI_2D.Instance.StartCoroutine(OnServerMessagesArrived_IE(msgs));
    }

    /// <summary>
    /// Looks for a war-ended message whose WarID equals the stored war ID and starts its read
    /// handler. If none matches, the generic war-ended screen is shown. The stored ID is reset to
    /// -1 either way.
    /// </summary>
    private IEnumerator OnServerMessagesArrived_IE(List<ServerMessage> msgs)
    {
        ServerMessage_GuildWarEnded message = null;

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        List<ServerMessage_GuildWarEnded> messages = MessageSystem.Instance.GetMessages<ServerMessage_GuildWarEnded>();
        if (messages != null)
        {
            foreach (ServerMessage_GuildWarEnded msg in messages)
            {
                if (msg.WarID == lastWarID)
                {
                    message = msg;

                    GUI_2D.Instance.StartCoroutine(msg.OnReadButton());

                    break;
                }
            }
        }

        lastWarID = -1;

        if (message == null)
        {
            yield return GUI_2D.Instance.ShowGuildWarEnded(true);
        }
    }

    private void OnServerMessagesFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(OnServerMessagesFailed_IE(errorCode));
    }

    /// <summary>
    /// The overlay close is started without waiting; the war-ended screen is shown only if a war
    /// end was pending.
    /// </summary>
    private IEnumerator OnServerMessagesFailed_IE(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());

        if (lastWarID != -1)
        {
            yield return GUI_2D.Instance.ShowGuildWarEnded(true);
        }

        lastWarID = -1;
    }
    
    #endregion
    #region EVENTS

    /// <summary>
    /// Each handler is removed before it is added, so enabling again never subscribes twice;
    /// OnDisable removes the same set, so any new subscription needs a line in both places.
    /// </summary>
    public void OnEnable()
    {
        GuildWarManager.Instance.OnGuildWarInfoArrived -= OnGuildWarInfoArrived;
        GuildWarManager.Instance.OnGuildWarInfoArrived += OnGuildWarInfoArrived;

        GuildWarManager.Instance.OnGuildWarInfoFailed -= OnGuildWarInfoFailed;
        GuildWarManager.Instance.OnGuildWarInfoFailed += OnGuildWarInfoFailed;

        GuildWarManager.Instance.OnAddGuildItemToGuildArrived -= OnAddGuildItemToGuildArrived;
        GuildWarManager.Instance.OnAddGuildItemToGuildArrived += OnAddGuildItemToGuildArrived;

        GuildWarManager.Instance.OnAddGuildItemToGuildFailed -= OnAddGuildItemToGuildFailed;
        GuildWarManager.Instance.OnAddGuildItemToGuildFailed += OnAddGuildItemToGuildFailed;

        GuildWarManager.Instance.OnGuildInfoChanged -= OnGuildInfoChanged;
        GuildWarManager.Instance.OnGuildInfoChanged += OnGuildInfoChanged;

        GuildWarManager.Instance.OnGuildInfoItemChanged -= OnGuildInfoItemChanged;
        GuildWarManager.Instance.OnGuildInfoItemChanged += OnGuildInfoItemChanged;

        GuildWarManager.Instance.OnWarResultArrived -= OnWarResultArrived;
        GuildWarManager.Instance.OnWarResultArrived += OnWarResultArrived;

        GuildWarManager.Instance.OnSetPlayerDefendersSuccess -= OnSetPlayerDefendersSuccess;
        GuildWarManager.Instance.OnSetPlayerDefendersSuccess += OnSetPlayerDefendersSuccess;

        GuildWarManager.Instance.OnSetPlayerDefendersFailed -= OnSetPlayerDefendersFailed;
        GuildWarManager.Instance.OnSetPlayerDefendersFailed += OnSetPlayerDefendersFailed;

        GuildWarManager.Instance.OnConquerCentralBuildingSuccess -= OnConquerCentralBuildingSuccess;
        GuildWarManager.Instance.OnConquerCentralBuildingSuccess += OnConquerCentralBuildingSuccess;

        GuildWarManager.Instance.OnConquerCentralBuildingFailed -= OnConquerCentralBuildingFailed;
        GuildWarManager.Instance.OnConquerCentralBuildingFailed += OnConquerCentralBuildingFailed;

        GuildWarManager.Instance.OnBuildingInfoChanged -= OnBuildingInfoChanged;
        GuildWarManager.Instance.OnBuildingInfoChanged += OnBuildingInfoChanged;

        GuildWarEventManager.Instance.OnGuildWarEnded -= OnGuildWarEnded;
        GuildWarEventManager.Instance.OnGuildWarEnded += OnGuildWarEnded;

        MessageSystem.Instance.OnServerMessagesArrived -= OnServerMessagesArrived;
        MessageSystem.Instance.OnServerMessagesArrived += OnServerMessagesArrived;

        MessageSystem.Instance.OnServerMessagesFailed -= OnServerMessagesFailed;
        MessageSystem.Instance.OnServerMessagesFailed += OnServerMessagesFailed;

        ChatManager.OnMessageArrived[(int)eChatChannel.guildwar] -= OnMessageArrived;
        ChatManager.OnMessageArrived[(int)eChatChannel.guildwar] += OnMessageArrived;

        ChatManager.OnMessageArrived[(int)eChatChannel.guildwarCommon] -= UpdateCommonChatBadge;
        ChatManager.OnMessageArrived[(int)eChatChannel.guildwarCommon] += UpdateCommonChatBadge;

        GuildWarManager.Instance.OnWarLogArrived -= OnWarLogArrived;
        GuildWarManager.Instance.OnWarLogArrived += OnWarLogArrived;

        GuildWarManager.Instance.OnOpponentGuildInfoArrived -= OnOpponentGuildInfoArrived;
        GuildWarManager.Instance.OnOpponentGuildInfoArrived += OnOpponentGuildInfoArrived;

        GuildWarManager.Instance.OnBattleLogArrived -= OnBattleLogArrived;
        GuildWarManager.Instance.OnBattleLogArrived += OnBattleLogArrived;

        GuildWarManager.Instance.OnBattleLogFailed -= OnBattleLogFailed;
        GuildWarManager.Instance.OnBattleLogFailed += OnBattleLogFailed;

        // Fetching on enable is subject to the one-second throttle in GetWarInfos.
        GetWarInfos();
    }

    public void OnDisable()
    {
        GuildWarManager.Instance.OnGuildWarInfoArrived -= OnGuildWarInfoArrived;
        GuildWarManager.Instance.OnGuildWarInfoFailed -= OnGuildWarInfoFailed;

        GuildWarManager.Instance.OnAddGuildItemToGuildArrived -= OnAddGuildItemToGuildArrived;
        GuildWarManager.Instance.OnAddGuildItemToGuildFailed -= OnAddGuildItemToGuildFailed;

        GuildWarManager.Instance.OnGuildInfoChanged -= OnGuildInfoChanged;
        GuildWarManager.Instance.OnGuildInfoItemChanged -= OnGuildInfoItemChanged;

        GuildWarManager.Instance.OnWarResultArrived -= OnWarResultArrived;

        GuildWarManager.Instance.OnSetPlayerDefendersSuccess -= OnSetPlayerDefendersSuccess;
        GuildWarManager.Instance.OnSetPlayerDefendersFailed -= OnSetPlayerDefendersFailed;

        GuildWarManager.Instance.OnConquerCentralBuildingSuccess -= OnConquerCentralBuildingSuccess;
        GuildWarManager.Instance.OnConquerCentralBuildingFailed -= OnConquerCentralBuildingFailed;

        GuildWarManager.Instance.OnBuildingInfoChanged -= OnBuildingInfoChanged;

        GuildWarEventManager.Instance.OnGuildWarEnded -= OnGuildWarEnded;

        MessageSystem.Instance.OnServerMessagesArrived -= OnServerMessagesArrived;
        MessageSystem.Instance.OnServerMessagesFailed -= OnServerMessagesFailed;

        ChatManager.OnMessageArrived[(int)eChatChannel.guildwar] -= OnMessageArrived;
        ChatManager.OnMessageArrived[(int)eChatChannel.guildwarCommon] -= UpdateCommonChatBadge;

        GuildWarManager.Instance.OnWarLogArrived -= OnWarLogArrived;

        GuildWarManager.Instance.OnOpponentGuildInfoArrived -= OnOpponentGuildInfoArrived;

        GuildWarManager.Instance.OnBattleLogArrived -= OnBattleLogArrived;
        GuildWarManager.Instance.OnBattleLogFailed -= OnBattleLogFailed;
    }

    /// <summary>
    /// Undoes what Show turned on: war music and the socket listener; chat history is also saved.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        SoundManager.Instance.PlayGuildWarMusic(false);

        ChatManager.SaveAllChannelHistory();

        ServerSocketCommunication.Instance.GuildWarListenOff();
    }

    /// <summary>
    /// Clears the static in-progress flag on GUI_GuildWar_BuildingComp before the base
    /// reactivation, then recounts badges, since the last-seen chat IDs may have moved while
    /// another screen was on top.
    /// </summary>
    public override void OnReactivate()
    {
        GUI_GuildWar_BuildingComp.isBuildingInfoInProgress = false;
        base.OnReactivate();
        UpdateChatBadge();
    }

    /// <summary>
    /// Saves chat history on quit as well, in case OnDestroy does not get to run.
    /// </summary>
    private void OnApplicationQuit()
    {
        ChatManager.SaveAllChannelHistory();
    }

    protected override void Update()
    {
        base.Update();

        // Taps are handled only while input is enabled; the two guild info buttons also need both
        // guild entries.
        if ((inputEnabled) && (GUI_2D.Instance.tappedObject != null))
        {
            if (GUI_2D.Instance.tappedObject == btn_back)
            {
                GUI_2D.Instance.StartCoroutine(OnBack());
            }
            else if (GUI_2D.Instance.tappedObject == btn_chat)
            {
                GUI_2D.Instance.StartCoroutine(OnWarChat());
            }
            else if (GUI_2D.Instance.tappedObject == btn_warLog)
            {
                GUI_2D.Instance.StartCoroutine(OnWarLog());
            }
            else if (GUI_2D.Instance.tappedObject == btn_team)
            {
                GUI_2D.Instance.StartCoroutine(OnTeam());

            }
            else if (GUI_2D.Instance.tappedObject == btn_guildInfo)
            {
                if (guildInfos != null && guildInfos.Count > 1)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowGuildInfo(guildInfos[0].GuildID));
                }
            }
            else if (GUI_2D.Instance.tappedObject == btn_guildInfo2)
            {
                if (guildInfos != null && guildInfos.Count > 1)
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowGuildInfo(guildInfos[1].GuildID));
                }
            }
        }

        if (warInfo != null)
        {
            // Remaining time is the war end minus the estimated server time. Example: end 12:00:00
            // and estimated 11:58:30.4 give 1m29.6s; the label is redrawn only when the seconds
            // part changes from 29.
            remainingTime = warInfo.EndDate - (DateTime.Now + timeDiff);
            if (_lastTime != remainingTime.Seconds)
            {
                lbl_timer.SetText(Util.ToTimeString(remainingTime.TotalSeconds));
                _lastTime = remainingTime.Seconds;
            }
        }

        // The five-second stamp lives on ChatManager, so other screens that poll chat share the
        // same interval.
        if (ChatManager._lastChatUpdateTime + 5f < Time.realtimeSinceStartup)
        {
            ChatManager.GetChatMessages(eChatChannel.guildwar, 0);
            ChatManager.GetChatMessages(eChatChannel.guildwarCommon, 0);
            ChatManager._lastChatUpdateTime = Time.realtimeSinceStartup;
        }

        if (Time.realtimeSinceStartup > _nextNotiUpdate)
        {
            // Only the relative times on existing rows are refreshed here, using server time; rows
            // are rebuilt in UpdateNotifications.
            _nextNotiUpdate = Time.realtimeSinceStartup + 10f; //update every 10 seconds
            DateTime d = ServerCommunication.Instance.GetServerTime();
            for (int i = 0; i < notifications.Length; i++)
            {
                notifications[i].UpdateTime(d);
            }
        }
    }

    /// <summary>
    /// Regaining focus and resuming can fire together; the throttle in GetWarInfos folds them into
    /// one request.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            GetWarInfos();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            GetWarInfos();
        }
    }

    /// <summary>
    /// Requests war info and the war log at most once per second of real time.
    /// </summary>
    private void GetWarInfos()
    {
        if (Time.realtimeSinceStartup > lastWarInfoRequestTime + 1f)
        {
            lastWarInfoRequestTime = Time.realtimeSinceStartup;
            GuildWarManager.Instance.GuildWar_GetGuildWarInfo(User.Me.GuildID);
            GuildWarManager.Instance.GuildWar_GetWarLog();
        }
    }

    /// <summary>
    /// If a war was already shown and the reply has no war or a different war ID, the war-ended
    /// screen is shown and nothing is repainted. Otherwise the item snapshot and animation counter
    /// are reset, the screen repaints, and the two tutorial steps are offered.
    /// </summary>
    private void OnGuildWarInfoArrived(GuildWar_WarInfo warInfo, List<GuildWar_GuildInfo> guildInfos, List<GuildWar_BuildingInfo> buildingInfos)
    {
        if ((this.warInfo != null) && ((warInfo == null) || (this.warInfo.WarID != warInfo.WarID)))
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowGuildWarEnded(true));
        }
        else
        {
            InitLastGuildItems();

            Refresh();

            MenuTutorial.Show(MenuTutorial.eID.guildwar_map);
            MenuTutorial.Show(MenuTutorial.eID.guildwar_manage_guild_items);
        }
    }

    private void OnGuildWarInfoFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(OnGuildWarInfoFailed_IE(errorCode));
    }

    private IEnumerator OnGuildWarInfoFailed_IE(int errorCode)
    {
        yield return GUI_2D.Instance.ShowGuildWarEnded(true);
    }

    /// <summary>
    /// Repaints buildings from the current list, then opens the popup for the conquered building.
    /// </summary>
    private void OnConquerCentralBuildingSuccess(GuildWar_BuildingInfo buildingInfo, List<GuildWar_PlayerInfo> players)
    {
        RefreshBuildings();

        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_GuildWar_BuildingPopup>(buildingInfo));
    }

    private void OnConquerCentralBuildingFailed(int errorCode)
    {
        // Codes other than 10 and 11 are ignored.
        switch (errorCode)
        {
            case 10: // Opponent has conquered the building
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Central Building", "The opponent had already conquered the central building!"));
                break;

            case 11: // Building is full
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Central Building", "The central building is full!"));
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing when the manager has no building list. The capture banner plays only when the
    /// central building (ID 0) is captured, and the whole screen repaints afterwards.
    /// </summary>
    public void OnBuildingInfoChanged(GuildWar_BuildingInfo buildingInfo, bool captured)
    {
        if (GuildWarManager.Instance.actualGuildWar_buildingInfos == null) return;

        if ((buildingInfo != null) && (buildingInfo.BuildingID == 0) && captured)
        {
            GUI_2D.Instance.StartCoroutine(BuildingCaptured(buildingInfo.GuildID));
        }

        Refresh();
    }

    /// <summary>
    /// Fades out, closes this screen, then goes to the guild war event screen when an event is
    /// running, or else to the guild screen's war tab.
    /// </summary>
    private IEnumerator OnBack()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

        yield return GUI_CrossFader.Show();

        yield return GUI_2D.Instance.CloseIE(this);

        if (GuildWarEventManager.Instance.actualGuildWarEvent != null)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent>(GuildWarEventManager.Instance.actualGuildWarEvent.ID);
        }
        else
        {
            yield return GUI_2D.Instance.ShowIE<GUI_MyGuild>((int)eTAB.GUILD_WAR);
        }
    }

    /// <summary>
    /// Resets only the war channel count; the common count stays in newWarMessages and comes back
    /// into the badge at the next recount.
    /// </summary>
    private IEnumerator OnWarChat()
    {
        newGuildMessages = 0;
        SetChatBadge(0);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_ChatPopup>();
    }

    /// <summary>
    /// The popup gets callbacks to open a building on this map and to start a battle replay.
    /// </summary>
    private IEnumerator OnWarLog()
    {
        SetWarLogBadge(0);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_WarLogPopup>(new Action<int, int>(ShowBuildingPopup), new Action<int, int>(Replay));
    }

    private IEnumerator OnTeam()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        yield return GUI_2D.Instance.ShowIE<GUI_GuildWar_MyGuildPopup>();
    }

    /// <summary>
    /// Only the guildwar channel updates the visible chat rows; the common channel only updates the
    /// badge.
    /// </summary>
    private void OnMessageArrived()
    {
        UpdateChatHistory();
        UpdateWarChatBadge();
    }

    #endregion

    #region CHAT HISTORY

    private void ClearChatHistory()
    {
        for (int i = 0; i < lastChatMessages.Length; i++)
        {
            if (lastChatMessages[i] != null)
            {
                lastChatMessages[i].Clear();
            }
        }
    }

    /// <summary>
    /// Loads stored history into ChatManager first, so the rows can be filled at once.
    /// </summary>
    private void InitChatHistory()
    {
        ChatManager.InitChatHistory();

        ClearChatHistory();
        UpdateChatHistory();
    }

    /// <summary>
    /// Runs only when the newest message id exceeds the last one drawn. Rows are filled from the
    /// last one down with normal-type messages, newest first, and other types are skipped. Example:
    /// three rows and [n1, system, n2, n3] give row 2 = n3, row 1 = n2, row 0 = n1.
    /// </summary>
    private void UpdateChatHistory()
    {
        List<ChatMessage> messages = ChatManager.GetChannel(eChatChannel.guildwar);
        if (messages != null && messages.Count > 0 && (messages[messages.Count - 1].id > _lastMsgID))
        {
            int j = messages.Count - 1;
            for (int i = lastChatMessages.Length - 1; i >= 0; i--)
            {
                if (lastChatMessages[i] != null)
                {
                    lastChatMessages[i].Clear();
                    for (; j >= 0; j--)
                    {
                        if (messages[j] != null && messages[j].type == eChatMessageType.normal)
                        {
                            // The post-decrement moves past the message used, so the next row
                            // carries on from the message before it.
                            lastChatMessages[i].Init(messages[j--]);
                            break;
                        }
                    }
                }
            }

            _lastMsgID = messages[messages.Count - 1].id;
        }
    }

    /// <summary>
    /// The badge is hidden at zero, and its label is written only for positive counts.
    /// </summary>
    private void SetChatBadge(int count)
    {
        go_chatBadge.SetActive(count > 0);
        if (count > 0)
        {
            lbl_chatBadge.SetText(count.ToString());
        }
    }

    private void UpdateChatBadge()
    {
        UpdateWarChatBadge();
        UpdateCommonChatBadge();
    }

    /// <summary>
    /// Counts backwards from the newest message while messages are newer than the last seen ID and
    /// not the player's own, stopping at the first that fails. Example: last seen 9 and ids 10
    /// (other), 11 (own), 12 (other) count 1.
    /// </summary>
    private void UpdateWarChatBadge()
    {
        long lastSeenChatMessageID = ChatManager.GetLastSeenChatMessageID(eChatChannel.guildwar);
        List<ChatMessage> channel = ChatManager.GetChannel(eChatChannel.guildwar);

        newGuildMessages = 0;
        if (channel != null)
        {
            for (int i = channel.Count - 1; i >= 0; i--)
            {
                if (channel[i] != null && channel[i].id > lastSeenChatMessageID && channel[i].userID != User.Me.ID)
                {
                    newGuildMessages++;
                }
                else
                {
                    break;
                }
            }
        }

        SetChatBadge(newGuildMessages + newWarMessages);
    }

    /// <summary>
    /// Same backward count as UpdateWarChatBadge, for the common war channel.
    /// </summary>
    private void UpdateCommonChatBadge()
    {
        long lastSeenChatMessageID = ChatManager.GetLastSeenChatMessageID(eChatChannel.guildwarCommon);
        List<ChatMessage> channel = ChatManager.GetChannel(eChatChannel.guildwarCommon);
        
        newWarMessages = 0;
        if (channel != null)
        {
            for (int i = channel.Count - 1; i >= 0; i--)
            {
                if (channel[i] != null && channel[i].id > lastSeenChatMessageID && channel[i].userID != User.Me.ID)
                {
                    newWarMessages++;
                }
                else
                {
                    break;
                }
            }
        }

        SetChatBadge(newGuildMessages + newWarMessages);
    }

    #endregion

    #region WAR HISTORY

    private void OnOpponentGuildInfoArrived()
    {
        UpdateNotifications();
    }

    private void ShowBuildingPopup(int guildID, int buildingID)
    {
        GUI_2D.Instance.StartCoroutine(ShowBuildingPopup_IE(guildID, buildingID));
    }

    /// <summary>
    /// ID 0 always opens the central building whatever the guild ID; other IDs map through the
    /// matching guild's side at index ID - 1. An unknown guild or an out-of-range ID does nothing.
    /// All popups are closed before the building opens.
    /// </summary>
    private IEnumerator ShowBuildingPopup_IE(int guildID, int buildingID)
    {
        GUI_GuildWar_BuildingComp buildingComp = null;

        if (buildingID == 0)
        {
            buildingComp = go_centralBuildingSlot.buildingComp;
        }
        else if ((guildInfos != null) && (guildInfos.Count > 1))
        {
            int index = buildingID - 1;
            if (guildInfos[0] != null && guildInfos[0].GuildID == guildID)
            {
                if (index >= 0 && index < go_buildingSlots1.Length)
                {
                    buildingComp = go_buildingSlots1[index].buildingComp;
                }
            }
            else if (guildInfos[1] != null && guildInfos[1].GuildID == guildID)
            {
                if (index >= 0 && index < go_buildingSlots2.Length)
                {
                    buildingComp = go_buildingSlots2[index].buildingComp;
                }
            }
        }

        if (buildingComp != null)
        {
            yield return GUI_2D.Instance.CloseAllPopup();
            yield return buildingComp.OnBuilding();
        }
    }

    #region NOTIFICATION

    private void ClearNotifications()
    {
        for (int i = 0; i < notifications.Length; i++)
        {
            if (notifications[i] != null)
            {
                notifications[i].Clear();
            }
        }
    }

    /// <summary>
    /// Clears the rows and the manager's war log for the current war before repainting.
    /// </summary>
    private void InitNotifications()
    {
        ClearNotifications();

        if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
        {
            GuildWarManager.Instance.ClearWarLog(GuildWarManager.Instance.actualGuildWar_WarInfo.WarID);
        }

        UpdateNotifications();
    }

    /// <summary>
    /// Walks the log from the newest entry back, keeps entries that parse to a notification, and
    /// stops once there are as many as rows. Inserting at the front keeps them oldest-first.
    /// Example: four rows and six usable entries show entries 3 to 6, with entry 6 in the last row.
    /// </summary>
    private void UpdateNotifications()
    {
        List<GuildWar_WarLogEntry> logs = GuildWarManager.Instance.warLog;
        if (logs != null && logs.Count > 0 && logs[logs.Count - 1].EventID > _lastNotiID)
        {
            GuildWar_Notification ent = null;
            List<GuildWar_Notification> noties = new List<GuildWar_Notification>();
            for (int i = logs.Count - 1; i >= 0; i--)
            {
                ent = GuildWar_Notification.ParseWarLogEntry(logs[i]);
                if (ent != null)
                {
                    noties.Insert(0, ent);
                    if (noties.Count >= notifications.Length)
                    {
                        break;
                    }
                }
            }

            for (int i = 0; i < notifications.Length; i++)
            {
                if (notifications[i] != null)
                {
                    if (i < noties.Count)
                    {
                        notifications[i].Init(noties[i], new Action<int, int>(ShowBuildingPopup));
                    }
                    else
                    {
                        notifications[i].Clear();
                    }
                }
            }

            // Stored after drawing, so the same newest event does not redraw the rows.
            _lastNotiID = logs[logs.Count - 1].EventID;
        }
    }

    #endregion

    #region WAR LOG

    private void SetWarLogBadge(int count)
    {
        go_warLogBadge.SetActive(count > 0);
        if (count > 0 && lbl_warLogBadge != null)
        {
            lbl_warLogBadge.SetText(count.ToString());
        }
    }

    /// <summary>
    /// The badge counts the trailing run of entries newer than the manager's last seen event ID,
    /// stopping at the first older or null entry, and the notifications are then rebuilt.
    /// </summary>
    private void OnWarLogArrived(List<GuildWar_WarLogEntry> warLog)
    {
        long lastSeenWarLogID = GuildWarManager.Instance.lastSeenWarLogEventID;
        newWarLogEntries = 0;
        if (warLog != null)
        {
            for (int i = warLog.Count - 1; i >= 0; i--)
            {
                if (warLog[i] != null && warLog[i].EventID > lastSeenWarLogID)
                {
                    newWarLogEntries++;
                }
                else
                {
                    break;
                }
            }
        }

        SetWarLogBadge(newWarLogEntries);
        UpdateNotifications();
    }

    #endregion

    #endregion

    #region ANIMATIONS

    /// <summary>
    /// Waits until no other activation holds the overlay, then shows the guild flag and item over
    /// the target slot for 2.5 seconds. Without a target, the overlay's target is moved far off
    /// screen.
    /// </summary>
    private IEnumerator ItemActivated(long flag, Transform target, DItem item)
    {
        while (wait > 0)
        {
            yield return null;
        }
        wait++;

        itemActivatedFlag1.SetFlag(flag);
        itemActivatedFlag2.SetFlag(flag);
        activatedItemSlot.SetItem(item, 0, false, false, false, true);

        if (target != null)
        {
            itemTargeSlot.position = target.position;
            // lossyScale makes the overlay match the slot's size in world terms, not just its
            // local scale.
            itemTargeSlot.localScale = target.lossyScale;
        }
        else
        {
            itemTargeSlot.position = new Vector3(0, 10000, 10);
        }

        go_itemActivated.SetActive(true);

        yield return new WaitForSeconds(2.5f);

        go_itemActivated.SetActive(false);

        wait--;
    }

    /// <summary>
    /// Also resets the animation counter, so waiting ItemActivated coroutines can proceed. A guild
    /// with no item list gets an empty snapshot, and guilds past the second are ignored.
    /// </summary>
    private void InitLastGuildItems()
    {
        wait = 0;
        if (guildInfos != null)
        {
            for (int i = 0; (i < guildInfos.Count) && (i < _lastGuildItems.Length); i++)
            {
                _lastGuildItems[i] = new Dictionary<DItem, int>();
                if (guildInfos[i].Items != null)
                {
                    foreach (DItem item in guildInfos[i].Items.Items.Keys)
                    {
                        _lastGuildItems[i].Add(item, guildInfos[i].Items.Items[item]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the flag from the player's guild data for their own guild, otherwise from the matching
    /// guild entry, falling back to guildInfos[1]. The icon comes from the running event or a
    /// default sprite, and the text says captured or lost.
    /// </summary>
    private IEnumerator BuildingCaptured(int guildID)
    {
        if (guildID == User.Me.GuildID)
        {
            buildingCapturedFlag1.SetFlag(User.Me.guildData.logo);
            buildingCapturedFlag2.SetFlag(User.Me.guildData.logo);
        }
        else if (guildInfos != null && guildInfos.Count > 1)
        {
            GuildWar_GuildInfo guildInfo = (guildID == guildInfos[0].GuildID) ? guildInfos[0] : guildInfos[1];
            buildingCapturedFlag1.SetFlag(guildInfo.GuildLogo);
            buildingCapturedFlag2.SetFlag(guildInfo.GuildLogo);
        }
        
        GuildWarEvent_EventInfo eventInfo = GuildWarEventManager.Instance.actualGuildWarEvent;
        if (eventInfo != null)
        {
            zzs_buildingCaptured.Set(eventInfo.Data.zzWarSpriteID);
        }
        else
        {
            zzs_buildingCaptured.Set(ZZSpriteData.eZZSprite.icon_guildwar);
        }

        lbl_buildingCaptured.SetText((guildID == User.Me.GuildID) ? "The Stronghold is captured!" : "The Stronghold is lost!");
        go_buildingCaptured.SetActive(true);

        yield return new WaitForSeconds(2.5f);

        // A destroyed Unity object compares equal to null, so the banner is not touched if the
        // screen was closed during the wait.
        if (this != null)
        {
            go_buildingCaptured.SetActive(false);
        }
    }

    #endregion

    #region RERUN

    /// <summary>
    /// Both IDs must be positive; only the war log ID is passed on.
    /// </summary>
    private void Replay(int warID, int warLogID)
    {
        if ((warID > 0) && (warLogID > 0))
        {
            GUI_2D.Instance.StartCoroutine(ShowReplay_IE(warLogID));
        }
    }

    /// <summary>
    /// The battle log arrives later through OnBattleLogArrived.
    /// </summary>
    private IEnumerator ShowReplay_IE(int warLogID)
    {
        if (warLogID > 0)
        {
            GuildWarManager.Instance.GuildWar_GetBattleLog(warLogID);
            yield return GUI_2D.Instance.CloseAllPopup();
        }
    }

    public void OnBattleLogArrived(GuildWar_BattleReplayData replay)
    {
        GUI_2D.Instance.StartCoroutine(OnBattleLogArrived_IE(replay));
    }

    /// <summary>
    /// With a replay, the screen shows loading, closes this map and every other screen except
    /// loading, remembers the current tier and level, loads the replay into the guild mode and
    /// starts the game. A null replay only closes the overlay.
    /// </summary>
    public IEnumerator OnBattleLogArrived_IE(GuildWar_BattleReplayData replay)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        if (replay != null)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
            yield return GUI_2D.Instance.CloseIE<GUI_GuildWar_Map>();
            GUI_2D.Instance.CloseAllImmediateExcept<GUI_Loading>();
            CGame.needToLoadNewScreen = false;

            User.LastSelectedTier = GuildManager.gameMode.tier;
            User.LastSelectedLevelId = GuildManager.gameMode.levelID;
            GuildManager.gameMode.SetBattleInfoForReplay(replay.BattleInfo);

            yield return GUI_2D.Instance.StartGame(GuildManager.gameMode);
        }
    }

    /// <summary>
    /// On failure the overlay is closed and the map stays as it is.
    /// </summary>
    public void OnBattleLogFailed(int errorCode)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
    #endregion
}
