/*
 * Holds a bounty entry as a DItem of the bountyReward kind, with special ID 0 and an empty name,
 * and adds its own ID, a weight and a reward. Availability is the flag given at construction,
 * whatever the server time.
 */
using System;
using UnityEngine;

public class DBounty : DItem {

	protected int _id;
	protected int _weight;
	protected DReward _reward;
	protected bool _isAvailable = true;

	public DBounty(int id, int displayOrder, int weight, DReward price, DReward reward, bool isAvailable) : base(eItemID.bountyReward, 0, string.Empty, price, displayOrder)
	{
		_id = id;
		_weight = weight;
		_reward = reward;
		_isAvailable = isAvailable;
	}

	public int ID
	{
		get { return _id; }
	}

	public DReward Reward
	{
		get { return _reward; }
	}

	public int Weight 
	{
		get { return _weight; }
	}

	public override bool IsAvailable(DateTime serverTimeNow)
	{
		return _isAvailable;
	}
}
