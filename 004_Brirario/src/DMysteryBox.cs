/*
 * Models loot boxes. DMysteryBox holds a list of DMysteryItem entries, each an item with an
 * amount, a draw weight and a showcase slot, and rolls rewards from them by weighted random
 * choice. A box builds its own ItemDatas record from the constructor's name and descriptions
 * instead of looking one up. Copies made through the clone constructors share the original's entry
 * list. GetReward sums several random rolls but swaps the result for a clamped fixed reward when a
 * tutorial reward is given, and availability follows a live-ops lootbox entry when one exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DMysteryItem
{
	DItem _item;
	int _showCase;
	int _amount = 1;
	/// <summary>
	/// Probability is a relative weight, not a percent; draws divide it by the total of all weights
	/// in the box.
	/// </summary>
	float _probability = 100;
	
	public DMysteryItem(DItem item, int amount, float probability, int showCase)
	{
		_item = item;
		_amount = amount;
		_probability = probability;
		_showCase = showCase;
	}
	
	public DItem Item{get{return _item;}}
	public int Amount{get{return _amount;}}
	public float Probability{get{return _probability;}}
	public int ShowCase{get{return _showCase;}}
}

public class DMysteryBox : DItem 
{
	public enum eType
	{
		none 	= 0,
		s_box 	= 1,
		m_box 	= 2,
		l_box 	= 3,
		xl_box  = 4,
        xxl_box = 5,
        car_token_box = 6,
        car_upgrade_token_box = 7,
        car_part_token_box = 8,
        weapon_token_box = 9,
        weapon_upgrade_token_box = 10,
		ammo_box = 11,
		giant_loot = 12,
		epic_loot = 13,
		legendary_loot = 14,
		random_loot = 15,
		war_reward_box = 16,
		/// <summary>
		/// Members without an explicit value continue from the previous one: item_box is 17,
		/// war_box 18 and battle_reward_box 104.
		/// </summary>
		item_box
		,war_box
		,road   = 100
		,daily_reward_box = 101,
		explorer = 102,
		pvp_reward_box = 103,
		battle_reward_box
	}
	
	protected eType _type;
	protected List<DMysteryItem> _itemList = new List<DMysteryItem>();
	protected int _minRewardCount;
	protected int _maxRewardCount;
	protected int _prestigePoints;
	protected bool _isAvailable = true;
	int _sortValue;

	private System.Random rnd = new System.Random();

	public DMysteryBox(eItemID itemID, int specialID, eType type, string name, DReward price, int sortValue, int minRewardCount, int maxRewardCount, int displayOrder, int prestigePoints, bool isAvailable, string desc, string desc2, List<DMysteryItem> itemList = null) 
		: base(itemID, specialID, name, price, displayOrder)
	{
		if (itemList != null)
		{
			// The given list is kept by reference, not copied, so the clone constructor leaves
			// both boxes sharing one list.
			_itemList = itemList;
		}
		_type = type;
		_minRewardCount = minRewardCount;
		_maxRewardCount = maxRewardCount;
		_isAvailable = isAvailable;
		_prestigePoints = prestigePoints;


		// Storing a record here means Data uses it instead of looking one up, unless its kind is
		// none.
		data = new ItemDatas(itemID, eItemCategory.mysteryBox, specialID, null, isAvailable);
		data.Name = name;
		data.Description = desc;
		data.Description2 = desc2;

		_sortValue = sortValue;
	}

	public DMysteryBox(DMysteryBox clone) : this(clone._itemID, clone._specialID1, clone._type, clone._name, clone._price, clone._sortValue, clone._minRewardCount, clone._maxRewardCount, clone._displayOrder, clone._prestigePoints, clone._isAvailable, clone.Description, clone.Description2, clone._itemList)
	{
	}

	public DMysteryBox(DMysteryBox clone, int specialID1, int specialID2, int specialID3, int specialID4) : this(clone)
	{
		// These are set after the copy, so they replace the IDs copied from the source box.
		_specialID1 = specialID1;
		_specialID2 = specialID2;
		_specialID3 = specialID3;
		_specialID4 = specialID4;
	}

	public int SortValue
	{
		get
		{
			return _sortValue;
		}
	}

	public eType Type
	{
		get{return _type;}
	}
    
	public List<DMysteryItem> Items
	{
		get{return _itemList;}
	}
    
	public int PrestigePoints
	{
		get{return _prestigePoints;}
	}

    public int RewardAmount
    {
        get
        {
            return _specialID2;
        }
        set
        {
            _specialID2 = value;
        }
    }

	/// <summary>
	/// Chance of a single draw: this ID's weights over all weights (0 if it is absent).
	/// </summary>
	public float GetItemChance(eItemID id)
	{
	    float chance = 0;
	    float totalProb = 0;
	    for(int i = 0; i < _itemList.Count; i++)
		{
		    totalProb += _itemList[i].Probability;
		    if (_itemList[i].Item.ItemID.Equals(id))
                chance += _itemList[i].Probability;
		}

		// With no entries both sums are 0 and the result is NaN. With weights 30 and 70 and a
		// match only on the 30, the result is 0.3.
		chance /= totalProb;
		return chance;
	}
	
	public void AddItem(DMysteryItem mItem)
	{
		if(_itemList == null)
		{
			_itemList = new List<DMysteryItem>();
		}
		_itemList.Add(mItem);
	}

	public void AddItem(DItem item, int amount, float probability, int showCase)
	{
		if(_itemList == null)
		{
			_itemList = new List<DMysteryItem>();
		}
		_itemList.Add(new DMysteryItem(item, amount, probability, showCase));
	}

	public DReward GetRandomReward(bool perItemID = true)
	{
	    DReward reward = new DReward();
	    var items = new List<DMysteryItem>(_itemList);

        // Random.Next excludes its upper bound, hence the +1, so the count runs from min to max
        // inclusive.
        int rewardAmount = rnd.Next(_minRewardCount, _maxRewardCount + 1);
	    for(int reTry = 0; reTry < rewardAmount; reTry++)
		{
		    float probability = 0;
			foreach(var mItem in items)
			{
				probability += mItem.Probability;
			}

			// The total weight is truncated to an integer and a value below it is chosen. Walking
			// the running sum, the first entry whose sum exceeds that value wins. With weights 50,
			// 30, 20 and value 65, the sums are 50 and then 80, so the second entry wins.
			float current = (float)rnd.Next(0, (int) (probability));
		    probability = 0;

		    DMysteryItem winner = null;
		    foreach (var mItem in items)
		    {
		        probability += mItem.Probability;
		        if (probability > current)
		        {
		            winner = mItem;
		            break;
		        }
            }
            // Entries are drawn with replacement, since the working list never changes between
            // draws.
            if (winner != null) {
                reward.AddItem(winner.Item, winner.Amount);
            }
        }

		return reward;
	}

    public DReward GetReward(int openCount, DReward tutorialReward)
    {
        DReward reward = new DReward();

        for (int i = 0; i < openCount; ++i)
        {
            reward += GetRandomReward();
        }
        
        if (tutorialReward != null)
        {
            // A tutorial reward replaces the random total entirely, although the random rolls are
            // still made.
            reward = GetMinimumRewardByReward(tutorialReward);
        }
        return reward;
    }

    public DReward GetMinimumRewardByReward(DReward reward)
	{
        // Only the first item of the given reward is considered.
        var item = reward.GetFirstItem().Key;
        var amount = reward.GetFirstItem().Value;

		if(item != null)
		{
			var items = new List<DMysteryItem>();
			foreach(DMysteryItem mItem in _itemList)
			{
                if(mItem != null && mItem.Item.ItemID == item.ItemID)
				{
					items.Add(mItem);
				}
			}
			if(items.Count > 0)
			{
				items.Sort(delegate(DMysteryItem i1, DMysteryItem i2) 
				{ 
					return i1.Amount.CompareTo(i2.Amount); 
				});

				// Clamps the amount between the smallest and largest amounts among entries of the
				// same kind. With entry amounts 5 and 20, 30 becomes 20, 2 becomes 5 and 10 stays.
				if(items[0].Amount > amount)
				{
                    amount = items[0].Amount;
                }
                if (items[items.Count-1].Amount < amount)
				{
                    amount = items[items.Count - 1].Amount;
                }

                reward = new DReward();
				reward.AddItem(item, amount);	
			}
		}

		// If the item is null or the box has no entry of its kind, the given reward object itself
		// is returned.
		return reward;
	}

	// item id 별 모든 결과 제거
	List<DMysteryItem> RemoveAllItemsByType(List<DMysteryItem> items, eItemID itemID)
	{
		var outputItems = new List<DMysteryItem>();

		foreach(DMysteryItem item in items)
		{
			// Mystery box entries are kept even when their kind is the one being removed.
			if(item.Item.ItemID != itemID || item.Item.ItemID == eItemID.mysteryBox)
			{
				outputItems.Add(item);
			}
		}

        return outputItems;
	}

	public DMysteryItem GetShowCase(int idx)
	{
		if(_itemList != null)
		foreach(DMysteryItem item in _itemList)
		{
            if(item != null && item.ShowCase == idx)
			{
				return item;
			}
		}
		return null;
	}
	
	public virtual bool IsPermanent()
	{
		return true;
	}
	
	public virtual double GetRechargeCountdown()
	{
		return 0;
	}
	
	public override bool IsAvailable(DateTime serverTimeNow)
	{
		var liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.lootbox, SpecialID);
		if (liveOpsData != null)
		{
			// An existing live-ops entry decides alone, so an inactive one hides the box even when
			// the flag is true.
			return LiveOpsDatas.IsActiveNow(liveOpsData, serverTimeNow);
		}
		
		return _isAvailable;
	}

	public string GetRewardCountString()
	{
		// For example "3" when min and max are both 3, or "2-5" otherwise.
		return _minRewardCount == _maxRewardCount ? _minRewardCount.ToString() : string.Format("{0}-{1}", _minRewardCount, _maxRewardCount);
	}
}
