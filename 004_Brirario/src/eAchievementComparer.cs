using System.Collections.Generic;

/// <summary>
/// Compares eAchievement values directly, hashing each by its integer value.
/// </summary>
public struct eAchievementComparer : IEqualityComparer<eAchievement>
{
	public bool Equals(eAchievement x, eAchievement y)
	{
		return x == y;
	}

	public int GetHashCode(eAchievement obj)
	{
		return (int)obj;
	}
}
