/*
 * Models purchasable bundles. DBundle adds a purchase ID, sale percent, description and reward to
 * DItem, with flags for store, flash-sale and hot-sale listing. DBundleTimeLimited adds a start
 * and end window checked against ServerCommunication's server time. DBundleSpecialOffer adds two
 * linked bundle IDs and methods that reset or push back that window. The reward is created on
 * demand by InitReward or AddItem when absent, and an active live-ops entry for the bundle's
 * special ID can force availability on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DBundle : DItem 
{
	protected eIAP _iap;

	protected int _durationHour;

	protected DReward _reward = new DReward();
	protected string _desc = "Description";
	protected float _salePercent = 50f;
	protected int _vipTier = 1;
	protected bool _isAvailable = true;
	protected bool _isAvailableInFlashSale = true;
	protected bool _isAvailableInStore = true;

	protected bool _isHotSale = true;

	public DBundle(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price, int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale, bool isAvailableInStore, bool isHotSale) 
		: base(itemID, specialID, name, price, displayOrder) 
	{
		_salePercent = sale; 
		_iap = iap;
		_reward = reward;
		_desc = desc;
		_isAvailable = isAvailable;
		_isAvailableInFlashSale = isAvailableInFlashSale;
		_isAvailableInStore = isAvailableInStore;
		_isHotSale = isHotSale;

		// Derives the VIP tier from the purchase ID. An ID with no case here keeps the default
		// tier of 1, and SetIAP does not redo this mapping later.
		switch (iap)
		{
			case eIAP.bundle_tier_10:
				_vipTier = 10;
				break;
			case eIAP.bundle_tier_20:   
				_vipTier = 20;
				break;
			case eIAP.bundle_tier_25:   
				_vipTier = 25;
				break;
			case eIAP.bundle_tier_35:   
				_vipTier = 35;
				break;
			case eIAP.bundle_tier_50:
				_vipTier = 50;
				break;
            case eIAP.bundle_tier_100:
                _vipTier = 100;
                break;

			case eIAP.bundle_tier_1:
				_vipTier = 1;
				break;
			case eIAP.bundle_tier_2:
				_vipTier = 2;
				break;
			case eIAP.bundle_tier_3:
				_vipTier = 3;
				break;
			case eIAP.bundle_tier_4:
				_vipTier = 4;
				break;
			case eIAP.bundle_tier_5:
				_vipTier = 5;
				break;

			case eIAP.bundle_tier_6:
				_vipTier = 6;
				break;
			case eIAP.bundle_tier_7:   
				_vipTier = 7;
				break;
			case eIAP.bundle_tier_8:   
				_vipTier = 8;
				break;
			case eIAP.bundle_tier_9:   
				_vipTier = 9;
				break;
			case eIAP.bundle_tier_15:
				_vipTier = 15;
				break;

			case eIAP.bundle_tier_30:
				_vipTier = 30;
				break;
			case eIAP.bundle_tier_40:
				_vipTier = 40;
				break;
			case eIAP.bundle_tier_45:
				_vipTier = 45;
				break;
			case eIAP.bundle_tier_60:
				_vipTier = 60;
				break;
			case eIAP.bundle_tier_75:
				_vipTier = 75;
				break;
			case eIAP.bundle_tier_80:
				_vipTier = 80;
				break;
			case eIAP.bundle_tier_90:
				_vipTier = 90;
				break;
		}
	}

	public override string Description
	{
		get
		{
			return _desc;
		}
	}

	public float Sale
	{
		get
		{
			return _salePercent;
		}
	}

	public eIAP IAP
	{
		get
		{
			return _iap;
		}
	}

	public int VipTier
	{
		get
		{
			return _vipTier;
		}

		set
		{
			_vipTier = value;
		}
	}

	public DReward Reward
	{
		get
		{
			// A missing reward yields a new empty DReward that is not stored, so items added to
			// the returned object are lost. Use AddItem or InitReward to keep changes.
			return _reward == null ? new DReward() : _reward;
		}
	}

	public int DurationHour
	{
		get
		{
			return _durationHour;
		}
	}

	public bool IsAvailableInFlashSale
	{
		get
		{
			return _isAvailableInFlashSale;
		}
	}
	public bool IsHotSale
	{
		get
		{
			return _isHotSale;
		}
	}

	public bool IsAvailableBase
	{
		get { return _isAvailable; }
	}

	public bool IsAvailableInStoreBase
	{
		get { return _isAvailableInStore; }
	}

	public void SetAvailableInStore(bool value)
	{
		_isAvailableInStore = value;
	}

	public void SetHotSale(bool value)
	{
		_isHotSale = value;
	}

	public void SetIAP(eIAP iap)
	{
		_iap = iap;
	}

	public void InitReward()
	{
		if(_reward == null)
		{
			_reward = new DReward();
		}
	}

	public void AddItem(DItem item, int amount)
	{
		if (_reward == null)
		{
			_reward = new DReward();
		}
		_reward.AddItem(item, amount);
	}

    /// <summary>
    /// Returns the first reward entry whose ItemID matches, ignoring special IDs. It returns null
    /// when there is no reward or no match.
    /// </summary>
    public DItem GetItem(eItemID itemID)
    {
        if (_reward != null)
        {
            foreach(KeyValuePair<DItem, int> eachItem in _reward.Items)
            {
                if(eachItem.Key.ItemID == itemID)
                {
                    return eachItem.Key;
                }
            }
        }

        return null;
    }

    public List<DPart> GetParts(int vehicleID)
	{
		// Unlike Reward, this reads the field directly, so the bundle must already hold a reward.
		return _reward.GetParts(vehicleID);
	}
	
	public virtual bool IsPermanent()
	{
		return true;
	}
	public virtual double GetRechargeCountdown()
	{
		return 0;
	}

	/// <summary>
	/// An active live-ops entry for this bundle's special ID makes it available even when the flag
	/// is false. An inactive or absent entry falls back to the flag, so live-ops can only switch a
	/// bundle on here, never off.
	/// </summary>
	public override bool IsAvailable(DateTime serverTimeNow)
	{
		var liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.bundle, SpecialID);
		if (liveOpsData != null && LiveOpsDatas.IsActiveNow(liveOpsData, serverTimeNow)) {
            return true;
        } 
		else if (_isAvailable == false) {
		    return false;
        }
        
        return true;
	}

	public virtual bool IsAvailableInStore ()
	{
		return _isAvailableInStore;
	}

	public float GetVipPoint(float min, float max)
	{
		// Rises linearly by a hundredth of the range per tier above 1. With min 0 and max 200,
		// tier 1 gives 0, tier 51 gives 100 and tier 100 gives 198.
		return min + ((max - min) / 100 * (VipTier - 1));
	}
}

public class DBundleTimeLimited : DBundle
{
	protected DateTime _startTime, _endTime;

	public DBundleTimeLimited(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price, int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale,  bool isAvailableInStore, bool isHotSale, DateTime startTime, DateTime endTime) : base(itemID, specialID, name, desc, sale, iap, price, displayOrder, reward, isAvailable, isAvailableInFlashSale, isAvailableInStore, isHotSale)
	{
		_startTime = startTime;
		_endTime = endTime;
	}

	public DateTime StartTime
	{
		get{ return _startTime; }
	}

	public DateTime EndTime
	{
		get{ return _endTime; }
	}

	public bool IsActive
	{
		get
        {
            var now = ServerCommunication.Instance.GetServerTime();

            // Both bounds are exclusive, so the bundle is inactive at the exact start and end
            // instants.
            return _startTime < now && _endTime > now;
        }
	}

	public override bool IsPermanent()
	{
		return false;
	}
	public override double GetRechargeCountdown()
	{
		// Seconds left until the end time by the server clock. The value turns negative once the
		// window has passed.
		return (_endTime - ServerCommunication.Instance.GetServerTime()).TotalSeconds;
	}
}

public class DBundleSpecialOffer : DBundleTimeLimited
{
	public DBundleSpecialOffer(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price, int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale, bool isAvailableInStore, bool isHotSale, DateTime startTime, DateTime endTime, int nextYes, int nextNo) : base(itemID, specialID, name, desc, sale, iap, price, displayOrder, reward, isAvailable, isAvailableInFlashSale, isAvailableInStore, isHotSale, startTime, endTime)
	{
		// The two IDs are stored as given and are only exposed through the properties below.
		GreaterBundleID = nextYes;
		SmallerBundleID = nextNo;
	}

	#region properties

	public int GreaterBundleID { get; private set; }

	public int SmallerBundleID { get; private set; }

	#endregion properties

	public void InitAvailability(DateTime startTime)
	{
		_startTime = startTime;
		// The window length comes from _durationHour, so the end is the start plus that many
		// hours.
		_endTime = _startTime.AddHours(_durationHour);
	}

	public void ExtendAvailability(DateTime endTime)
	{
		// Only the end moves; the start set earlier stays.
		_endTime = endTime;
	}
}
