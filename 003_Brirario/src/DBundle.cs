/// <summary>
/// Models store bundles as items in three layers. DBundle adds an eIAP value, a VIP tier derived
/// from it, a DReward holding the contents and several availability flags. An active live-ops entry
/// for its SpecialID overrides its own availability flag. DBundleTimeLimited adds a start and end
/// window measured on the local clock, and reports itself as non-permanent with a countdown.
/// DBundleSpecialOffer adds two linked bundle ids and lets callers reset or extend that window
/// after construction.
/// </summary>
public class DBundle : DItem
{
    protected eIAP _iap;
    /// <summary>
    /// Hours that InitAvailability adds to the start time. The constructors here leave it at 0, so
    /// with this default InitAvailability sets the end equal to the start.
    /// </summary>
    protected int _durationHour = 0;
    protected DReward _reward = new DReward();
    protected string _desc = "Description";
    protected float _salePercent = 50f;
    protected int _vipTier = 1;
    protected bool _isAvailable = true;
    protected bool _isAvailableInFlashSale = true;
    protected bool _isAvailableInStore = true;
    protected bool _isHotSale = true;

    public DBundle(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price,
        int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale, bool isAvailableInStore, bool isHotSale)
        : base(itemID, specialID, name, price, displayOrder)
    {
        // The constructor overwrites every initialized field except _durationHour, and _vipTier
        // when iap matches no case below, so only those two field defaults can survive
        // construction.
        _salePercent = sale;
        _iap = iap;
        _reward = reward;
        _desc = desc;
        _isAvailable = isAvailable;
        _isAvailableInFlashSale = isAvailableInFlashSale;
        _isAvailableInStore = isAvailableInStore;
        _isHotSale = isHotSale;

        // Maps each listed bundle tier value to its number, e.g. bundle_tier_25 gives 25, and any
        // other eIAP keeps the default 1. The tier is fixed here, so a later SetIAP does not
        // change it, though the VipTier setter can.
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

    override public string Description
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

    /// <summary>
    /// Never returns null. A missing _reward yields a fresh empty DReward on each call that is not
    /// stored, so items added to it are lost; AddItem or InitReward change the bundle's own
    /// contents.
    /// </summary>
    public DReward Reward
    {
        get
        {
            if (_reward != null)
            {
                return _reward;
            }
            return new DReward();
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
        get
        {
            return _isAvailable;
        }
    }

    public bool IsAvailableInStoreBase
    {
        get
        {
            return _isAvailableInStore;
        }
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

    /// <summary>
    /// Creates an empty reward only if none exists, so existing contents are kept.
    /// </summary>
    public void InitReward()
    {
        if (_reward == null)
        {
            _reward = new DReward();
        }
    }

    /// <summary>
    /// Lazily creates the reward, then delegates to DReward.AddItem; how repeated items combine is
    /// decided there.
    /// </summary>
    public void AddItem(DItem item, int amount)
    {
        if (_reward == null)
        {
            _reward = new DReward();
        }
        _reward.AddItem(item, amount);
    }

    /// <summary>
    /// Returns the first reward entry whose ItemID matches, ignoring special ids, or null when
    /// there is no reward or no such item. With several matches, the enumeration order of Items
    /// decides which one is returned.
    /// </summary>
    public DItem GetItem(eItemID itemID)
    {
        if (_reward != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<DItem, int> item in _reward.Items)
            {
                if (item.Key.ItemID == itemID)
                {
                    return item.Key;
                }
            }
        }
        return null;
    }

    public System.Collections.Generic.List<DPart> GetParts(int vehicleID)
    {
        return _reward.GetParts(vehicleID);
    }

    /// <summary>
    /// Plain bundles have no time limit; DBundleTimeLimited overrides both this and
    /// GetRechargeCountdown.
    /// </summary>
    public virtual bool IsPermanent()
    {
        return true;
    }

    public virtual double GetRechargeCountdown()
    {
        return 0d;
    }

    /// <summary>
    /// A LiveOpsDatas bundle entry found by SpecialID and active at serverTimeNow makes the bundle
    /// available even when _isAvailable is false. Otherwise the flag alone decides. The window of
    /// DBundleTimeLimited is not consulted here.
    /// </summary>
    public override bool IsAvailable(System.DateTime serverTimeNow)
    {
        var lod = LiveOpsDatas.Get(LiveOpsDatas.eType.bundle, SpecialID);
        if (lod != null && LiveOpsDatas.IsActiveNow(lod, serverTimeNow))
        {
            return true;
        }

        if (!_isAvailable)
        {
            return false;
        }
        return true;
    }

    public virtual bool IsAvailableInStore()
    {
        return _isAvailableInStore;
    }

    /// <summary>
    /// Linear from min at tier 1, rising by one hundredth of (max - min) per tier above 1, e.g. min
    /// 0, max 100 and tier 50 give 49, and tier 100 gives 99.
    /// </summary>
    public float GetVipPoint(float min, float max)
    {
        return ((max - min) / 100.0f) * (this.VipTier - 1) + min;
    }
}

public class DBundleTimeLimited : DBundle
{
    protected System.DateTime _startTime;
    protected System.DateTime _endTime;

    public DBundleTimeLimited(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price
                              , int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale, bool isAvailableInStore, bool isHotSale
                              , System.DateTime startTime, System.DateTime endTime)
        : base(itemID, specialID, name, desc, sale, iap, price, displayOrder, reward, isAvailable, isAvailableInFlashSale, isAvailableInStore, isHotSale)
    {

        _startTime = startTime;
        _endTime = endTime;
    }

    public System.DateTime StartTime
    {
        get
        {
            return _startTime;
        }
    }

    public System.DateTime EndTime
    {
        get
        {
            return _endTime;
        }
    }

    /// <summary>
    /// Uses strict comparisons on the local DateTime.Now, not server time, so the bundle counts as
    /// inactive at exactly StartTime and at exactly EndTime.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _startTime < System.DateTime.Now && _endTime > System.DateTime.Now;

        }
    }

    public override bool IsPermanent()
    {
        return false;
    }

    /// <summary>
    /// Seconds from the local now until EndTime, e.g. 90 minutes left gives 5400. The value is
    /// negative once the end has passed.
    /// </summary>
    override public double GetRechargeCountdown()
    {
        return (_endTime - System.DateTime.Now).TotalSeconds;
    }
}

public class DBundleSpecialOffer : DBundleTimeLimited
{
    /// <summary>
    /// Set only by the constructor, from nextYes for this one and nextNo for SmallerBundleID.
    /// </summary>
    public int GreaterBundleID{
        get;
        private set;
    }
    public int SmallerBundleID{
        get;
        private set;
    }
    public DBundleSpecialOffer(eItemID itemID, int specialID, string name, string desc, float sale, eIAP iap, DReward price
                               , int displayOrder, DReward reward, bool isAvailable, bool isAvailableInFlashSale, bool isAvailableInStore, bool isHotSale
                               , System.DateTime startTime, System.DateTime endTime, int nextYes, int nextNo)
        : base(itemID, specialID, name, desc, sale, iap, price, displayOrder, reward, isAvailable, isAvailableInFlashSale, isAvailableInStore, isHotSale,
                  startTime, endTime)
    {
        GreaterBundleID = nextYes;
        SmallerBundleID = nextNo;
    }

    /// <summary>
    /// Restarts the window at startTime and ends it _durationHour hours later, e.g. 24 hours gives
    /// an end one day after the start. With 0 hours the window is empty and IsActive stays false.
    /// </summary>
    public void InitAvailability(System.DateTime startTime)
    {
        _startTime = startTime;
        _endTime = _startTime.AddHours(_durationHour);
    }
    /// <summary>
    /// Moves only the end and leaves the start as is. An end at or before the start makes IsActive
    /// false.
    /// </summary>
    public void ExtendAvailability(System.DateTime endTime)
    {
        _endTime = endTime;
    }
}
