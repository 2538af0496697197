/*
 * Tracks retention points against an ordered list of reward levels, each with a point threshold
 * and a mystery box reward. The current level is not stored but derived from the points and the
 * claim flags. AddPoints fills points up to that level's threshold, and ClaimReward marks it
 * claimed. Both then write points and level back to User.
 */
using System.Collections.Generic;
using Brirario.Game;
using UnityEngine;

public class RetentionRewardSystem
{
	/// <summary>
	/// One reward step; its claim flag only goes from false to true, through Claim.
	/// </summary>
	public class RetentionRewardLevel
	{
		private int _treshold;

		private int _rewardMysteryboxID;

		private bool _isClaimed;

		public int Treshold
		{
			get
			{
				return _treshold;
			}
		}

		public bool IsClaimed
		{
			get
			{
				return _isClaimed;
			}
		}

		/// <summary>
		/// Builds a new DReward on every read, holding one of the mystery box looked up by ID.
		/// </summary>
		public DReward Reward
		{
			get
			{
				Dictionary<DItem, int> dictionary = new Dictionary<DItem, int>();
				dictionary.Add(MysteryBoxDatas.GetMysteryBoxData(_rewardMysteryboxID), 1);
				return new DReward(dictionary);
			}
		}

		public RetentionRewardLevel(int treshold, int rewardMysteryboxID)
		{
			_treshold = treshold;
			_rewardMysteryboxID = rewardMysteryboxID;
		}

		public void Claim()
		{
			_isClaimed = true;
		}
	}

	private List<RetentionRewardLevel> _levels = new List<RetentionRewardLevel>();

	private int _points;

	/// <summary>
	/// Index of the first level whose threshold is above the points, or equal to them but
	/// unclaimed; a reached and claimed level moves on to the next, capped at the last. Example:
	/// thresholds 10 and 20, 10 points and level 0 claimed give 1.
	/// </summary>
	public int ActualLevel
	{
		get
		{
			for (int i = 0; i < _levels.Count; i++)
			{
				if (_points < _levels[i].Treshold)
				{
					return i;
				}
				if (_points == _levels[i].Treshold)
				{
					if (_levels[i].IsClaimed)
					{
						return Mathf.Min(i + 1, _levels.Count - 1);
					}
					return i;
				}
			}
			// Reached when the points exceed every threshold, or when the list is empty.
			return 0;
		}
	}

	public int Points
	{
		get
		{
			return _points;
		}
	}

	public float ActualLevelProgress
	{
		get
		{
			int actualLevel = ActualLevel;
			RetentionRewardLevel retentionRewardLevel = _levels[actualLevel];
			if (actualLevel == 0)
			{
				return (float)_points / (float)retentionRewardLevel.Treshold;
			}
			// Progress counts from the previous threshold; thresholds 10 and 20 with 15 points
			// give (15-10)/(20-10) = 0.5.
			RetentionRewardLevel retentionRewardLevel2 = _levels[actualLevel - 1];
			return (float)(_points - retentionRewardLevel2.Treshold) / (float)(retentionRewardLevel.Treshold - retentionRewardLevel2.Treshold);
		}
	}

	public bool IsActualLevelCompleted
	{
		get
		{
			// Exact comparison works because AddPoints clamps points to the threshold, so the
			// division is a value over itself.
			return ActualLevelProgress == 1f;
		}
	}

	public bool IsActualLevelClaimed
	{
		get
		{
			return _levels[ActualLevel].IsClaimed;
		}
	}

	public DReward ActualLevelReward
	{
		get
		{
			return _levels[ActualLevel].Reward;
		}
	}

	public RetentionRewardSystem(List<RetentionRewardLevel> levels, int currentPoints, int Level)
	{
		_levels = new List<RetentionRewardLevel>(levels);
		_points = currentPoints;
		// Marks the first Level entries claimed; Level must not exceed the list count.
		for (int i = 0; i < Level; i++)
		{
			_levels[i].Claim();
		}
	}

	public DReward ClaimReward()
	{
		RetentionRewardLevel retentionRewardLevel = _levels[ActualLevel];
		retentionRewardLevel.Claim();
		Save();
		return retentionRewardLevel.Reward;
	}

	public void AddPoints(int points)
	{
		RetentionRewardLevel retentionRewardLevel = _levels[ActualLevel];
		// Points grow only while below the current threshold and are clamped to it, so a level
		// must be claimed before points go towards the next one.
		if (retentionRewardLevel.Treshold > _points)
		{
			_points = Mathf.Min(retentionRewardLevel.Treshold, _points + points);
			Save();
		}
	}

	private void Save()
	{
		User.RetentionPoints = _points;
		int level = ActualLevel;
		// The stored level counts a claimed current level as passed, which matches the Level
		// argument the constructor takes.
		if (_levels[level].IsClaimed)
		{
			level++;
		}
		User.RetentionLevel = level;
	}
}
