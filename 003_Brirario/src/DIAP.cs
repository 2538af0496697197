/// <summary>
/// Wraps an eIAP product with a settable DReward and a VIP tier fixed at construction. Every
/// instance passes eItemID.iap and special id 0 to DItem, so DItem's Equals and == treat any two as
/// equal whatever their IapID.
/// </summary>
public class DIAP : DItem
{
    protected eIAP _iapID;
    public eIAP IapID
    {
        get
        {
            return _iapID;
        }
    }

    protected string _description;
    public override string Description
    {
        get
        {
            return _description;
        }
    }

    protected int _vipTier = 1;
    public int VipTier
    {
        get
        {
            return _vipTier;
        }
    }

    protected DReward _reward;
    public DReward Reward
    {
        get
        {
            return _reward;
        }
        set
        {
            _reward = value;
        }
    }

    public DIAP(eIAP iapId, string name, string desc, DReward reward, int vipTier)
        : base(eItemID.iap, 0, name, null, 0)
    {

        _iapID = iapId;
        _reward = reward;
        _vipTier = vipTier;
    }

    /// <summary>
    /// Same linear scale as DBundle.GetVipPoint, where tier 1 gives min.
    /// </summary>
    public float GetVipPoint(float min, float max)
    {
        return ((max - min) / 100.0f) * (this.VipTier - 1) + min;
    }
}
