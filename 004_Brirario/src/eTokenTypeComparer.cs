/*
 * Equality comparer for eTokenType; equal values share their integer as hash.
 */
using System.Collections.Generic;

public struct eTokenTypeComparer : IEqualityComparer<eTokenType>
{
	public bool Equals(eTokenType x, eTokenType y)
	{
		return x == y;
	}

	public int GetHashCode(eTokenType obj)
	{
		return (int)obj;
	}
}
