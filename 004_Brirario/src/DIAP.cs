/*
 * Represents an in-app purchase as a DItem of the iap kind, holding its purchase ID, description,
 * reward and VIP tier. Helpers derive VIP points and a scaled copy of the reward.
 */
using System.Collections.Generic;

public class DIAP : DItem 
{
	protected eIAP _iapID;
	protected string _description;
	protected DReward _reward;
	protected int _vipTier = 1;

	public DIAP(eIAP iapId, string name, string desc, DReward reward, int vipTier) : base(eItemID.iap, 0,  name, null, 0)
	{
		_iapID = iapId;
		_description = desc;
		_reward = reward;
		_vipTier = vipTier;
	}

	public eIAP IapID
	{
		get
        {
            return _iapID;
        }
	}

	public override string Description 
	{
		get
        {
            return _description;
        }
	}


	public int VipTier
	{
		get
		{
			return _vipTier;
		}
	}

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

	public float GetVipPoint(float min, float max)
	{
	    // Uses the same tier scaling as the bundle version: min at tier 1, rising by a hundredth
	    // of max minus min for each tier.
	    return min + ((max - min) / 100 * (VipTier - 1));
	}

	public DReward GetRewardByMul(int mul)
	{
		DReward output = new DReward();
		if(_reward != null && _reward.Items != null)
		{
            foreach (KeyValuePair<DItem, int> eachItem in _reward.Items)
			{
                // Each amount grows by mul percent and is truncated. With mul 20, 150 becomes 180;
                // with mul 10, 7 becomes 7.7 and then 7. A null reward yields an empty result.
                output.AddItem(eachItem.Key, (int) (eachItem.Value * (1f + mul / 100f)));
			}	
		}
		return output;
	}
}
