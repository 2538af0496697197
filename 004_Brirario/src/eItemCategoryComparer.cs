/*
 * Compares eItemCategory values directly and hashes each by its integer value.
 */
using System.Collections.Generic;

public struct eItemCategoryComparer : IEqualityComparer<eItemCategory>
{
	public bool Equals(eItemCategory x, eItemCategory y)
	{
		return x == y;
	}

	public int GetHashCode(eItemCategory obj)
	{
		return (int)obj;
	}
}
