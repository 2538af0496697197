/*
 * Represents a bounty as a DItem of kind bountyReward that carries an id, a weight and a reward
 * alongside the price passed to the base. Its availability is a fixed flag.
 */
using System;
using DradeLix.Enums;

public class DBounty : DItem
{
    protected int _id;
    public int ID { get { return _id; } }
    
    protected int _weight;
    public int Weight { get { return _weight; } }

    protected DReward _reward;
    public DReward Reward { get { return _reward; } }

    protected bool _isAvailable = true;

    public DBounty(int id, int displayOrder, int weight, DReward price, DReward reward, bool isAvailable)
                                        : base(eItemID.bountyReward, 0, "", price, displayOrder)
    {
        _id = id;
        _weight = weight;
        _reward = reward;
        _isAvailable = isAvailable;
    }

    /// <summary>
    /// Ignores the server time and returns whatever flag the constructor received.
    /// </summary>
    public override bool IsAvailable(DateTime serverTimeNow)
    {
        return _isAvailable;
    }
}
