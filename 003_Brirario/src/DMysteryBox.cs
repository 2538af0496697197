/*
 * Defines a purchasable loot box item that holds a weighted list of possible prizes and draws
 * rewards from it. A box is built with its reward-count range and prize list, and more entries can
 * be added later with AddItem. GetReward rolls GetRandomReward once per opening and merges the
 * results. A supplied tutorial reward replaces those rolls, after GetMinimumRewardByReward clamps
 * its amount to what the box can contain. Availability comes from a live-ops schedule when one
 * exists for the box, and otherwise from a stored flag.
 */
using System;
using System.Collections.Generic;

public class DMysteryBox : DItem {
	public enum eType {
		none,
		s_box,
		m_box,
		l_box,
		xl_box,
		xxl_box,
		car_token_box,
		car_upgrade_token_box,
		car_part_token_box,
		weapon_token_box,
		weapon_upgrade_token_box,
		ammo_box,		
		giant_loot,
		epic_loot,
		legendary_loot,
		random_loot,
		war_reward_box,
		item_box,
		war_box,
        road = 100,
        daily_reward_box = 101,
        explorer = 102,
        pvp_reward_box = 103,
        battle_reward_box = 104,
    }

    protected eType _type;
    protected List<DMysteryItem> _itemList = new List<DMysteryItem>();
    protected int _minRewardCount;
    protected int _maxRewardCount;
    protected int _prestigePoints;
    protected bool _isAvailable = true;
    private int _sortValue;
    public int SortValue { get { return _sortValue; } }
    /// <summary>
    /// Each box owns its own random generator, so draws on one box do not advance another box's
    /// sequence.
    /// </summary>
    private Random rnd = new Random();

    public DMysteryBox(eItemID itemID, int specialID, eType type, string name, DReward price, int sortValue, int minRewardCount, int maxRewardCount, int displayOrder, int prestigePoints, bool isAvailable, string desc, string desc2, List<DMysteryItem> itemList = null)
        : base(itemID, specialID, name, price, displayOrder) {
        // The given list is stored by reference, not copied, so a clone built from another box
        // shares its prize list, and AddItem on either box changes both.
        if (itemList != null) _itemList = itemList;
        _type = type;
        _minRewardCount = minRewardCount;
        _maxRewardCount = maxRewardCount;
        _isAvailable = isAvailable;
        _prestigePoints = prestigePoints;

		// Item data is always tagged with the mysteryBox category, whatever itemID is passed.
		data = new ItemDatas(itemID, eItemCategory.mysteryBox, specialID, null, isAvailable);
		data.Name = name;
		data.Description = desc;
		data.Description2 = desc2;
        _sortValue = sortValue;
    }

    public DMysteryBox(DMysteryBox clone)
        : this(clone._itemID, clone._specialID1, clone._type, clone._name, clone._price, clone._sortValue, clone._minRewardCount, clone._maxRewardCount, clone._displayOrder, clone._prestigePoints, clone._isAvailable, clone.Description, clone.Description2, clone._itemList) {
    }

    public eType Type { get { return _type; } }
    public List<DMysteryItem> Items { get { return _itemList; } }
    public int PrestigePoints { get { return _prestigePoints; } }
    /// <summary>
    /// The reward amount is stored in the second special ID slot.
    /// </summary>
    public int RewardAmount { get { return _specialID2; } set { _specialID2 = value; } }

    /// <summary>
    /// Returns the matching entry's weight divided by the total weight. For weights 10, 30 and 60,
    /// asking for the item weighted 30 gives 0.3. If several entries share the ID, the last one's
    /// weight is used.
    /// </summary>
    public float GetItemChance(eItemID id) {
        float itemChance = 1f;
        float sum = 0;
        for (int i = 0; i < _itemList.Count; i++) {
            sum += _itemList[i].Probability;
            if (_itemList[i].Item.ItemID.Equals(id)) {
                itemChance = _itemList[i].Probability;
            }

        }
        itemChance /= sum;
        return itemChance;
    }

    public void AddItem(DMysteryItem mItem ) {
        if (_itemList == null) _itemList = new List<DMysteryItem>();
        _itemList.Add(mItem);
    }

    public void AddItem(DItem item, int amount, float probability, int showCase) {
        if (_itemList == null) _itemList = new List<DMysteryItem>();
        _itemList.Add(new DMysteryItem(item, amount, probability, showCase));
    }

    //============================================ REWARD ================================================
    public DReward GetRandomReward(bool perItemID = true) {
        
        DReward reward = new DReward();
        List<DMysteryItem> items = new List<DMysteryItem>(_itemList);

        // Random.Next excludes its upper bound, so adding one makes the count range inclusive: min
        // 2 and max 4 yields 2, 3 or 4 draws.
        int noOfReward = rnd.Next(_minRewardCount, _maxRewardCount + 1);
        for (int j = 0; j < noOfReward; j++) {
            float sum = 0;
            foreach (DMysteryItem item in items) {
                sum += item.Probability;
            }
            // The total is truncated to an int, and the index is drawn from 0 up to one below it.
            // With weights 2 and 3 the index is 0 to 4, so 0 and 1 pick the first item and 2 to 4
            // pick the second.
            decimal indexValue = rnd.Next(0, (int)sum);
            sum = 0;

            DMysteryItem mItem = null;
            foreach (DMysteryItem item in items) {
                sum += item.Probability;
                // Uses > so each item covers as many indices as its weight;
                // duplicates of the same item may be picked on separate rolls because items are
                // not removed.
                if (sum > (float)indexValue) {
                    mItem = item;
                    break;
                }
            }
            // When no cumulative weight exceeds the index, for example when every weight is zero,
            // the draw adds nothing.
            if (mItem != null) {
                reward.AddItem(mItem.Item, mItem.Amount);
            }
        }

        return reward;
    }

    /// <summary>
    /// Each opening is an independent roll, and the results are summed. A non-null tutorialReward
    /// discards those rolls entirely in favour of the clamped tutorial reward.
    /// </summary>
    public DReward GetReward(int openCount, DReward tutorialReward) {
        DReward reward = new DReward();
        for (int i = 0; i < openCount; i++) {
            reward += GetRandomReward(true);
        }
        if (tutorialReward != null) {
            reward = GetMinimumRewardByReward(tutorialReward);
        }
        return reward;
    }

    /// <summary>
    /// Only the first item of the given reward is used. Its amount is clamped between the smallest
    /// and largest amounts this box offers for that item ID, so with box amounts 50 and 200, a
    /// request of 20 becomes 50 and a request of 500 becomes 200. With no item, or no matching
    /// entry, the original reward is returned unchanged.
    /// </summary>
    public DReward GetMinimumRewardByReward(DReward reward) {
        KeyValuePair<DItem, int> rw = reward.GetFirstItem();
        DItem itm = rw.Key;
        int amount = rw.Value;
        if (itm != null) {
            List<DMysteryItem> relevantItemList = new List<DMysteryItem>();
            foreach (DMysteryItem itemItem in _itemList) {
                if (itemItem != null && itemItem.Item.ItemID == itm.ItemID) {
                    relevantItemList.Add(itemItem);
                }
            }

            if (relevantItemList.Count > 0) {
                relevantItemList.Sort((i1, i2) => i1.Amount.CompareTo(i2.Amount));
                if (relevantItemList[0].Amount > amount) {
                    amount = relevantItemList[0].Amount;
                }
                if (relevantItemList[relevantItemList.Count - 1].Amount < amount) {
                    amount = relevantItemList[relevantItemList.Count - 1].Amount;
                }
                reward = new DReward();
                reward.AddItem(itm, amount);
            }
        }
        return reward;
    }

    /// <summary>
    /// Keeps every entry whose item ID differs from itemID, and always keeps mystery box entries
    /// even when itemID matches.
    /// </summary>
    private List<DMysteryItem> RemoveAllItemsByType(List<DMysteryItem> items, eItemID itemID) {
        List<DMysteryItem> list = new List<DMysteryItem>();
        foreach (DMysteryItem item in items) {
            if (item.Item.ItemID != itemID || item.Item.ItemID == eItemID.mysteryBox) {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the first entry whose showcase slot equals idx, or null if none does.
    /// </summary>
    public DMysteryItem GetShowCase(int idx) {
        if (_itemList != null) {
            foreach (DMysteryItem item in _itemList) {
                if (item != null && item.ShowCase == idx) {
                    return item;
                }
            }
        }
        return null;
    }



    public virtual bool IsPermanent() {
        return true;
    }

    public virtual double GetRechargeCountdown() {
        return 0;
    }

    /// <summary>
    /// A live-ops lootbox schedule keyed by this box's SpecialID takes precedence over the stored
    /// availability flag.
    /// </summary>
    public override bool IsAvailable(DateTime serverTimeNow) {
        LiveOpsDatas ld = LiveOpsDatas.Get(LiveOpsDatas.eType.lootbox, SpecialID);
        if (ld != null) return LiveOpsDatas.IsActiveNow(ld, serverTimeNow);
        return _isAvailable;
    }

    /// <summary>
    /// Gives a range such as "2-4" when the counts differ, or a single number such as "3" when they
    /// are equal.
    /// </summary>
    public string GetRewardCountString() {
        if (_minRewardCount != _maxRewardCount) return string.Format("{0}-{1}", _minRewardCount, _maxRewardCount);
        else return _minRewardCount + "";
    }


}
