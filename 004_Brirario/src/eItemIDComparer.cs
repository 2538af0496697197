/*
 * Equality comparer for eItemID using direct comparison and the integer value as hash.
 */
using System.Collections.Generic;

public struct eItemIDComparer : IEqualityComparer<eItemID>
{
	public bool Equals(eItemID x, eItemID y)
	{
		return x == y;
	}

	public int GetHashCode(eItemID obj)
	{
		return (int)obj;
	}
}
