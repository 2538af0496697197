/*
 * Equality comparer for eTier using == and the integer value as hash.
 */
using System.Collections.Generic;

public struct eTierComparer : IEqualityComparer<eTier>
{
	public bool Equals(eTier x, eTier y)
	{
		return x == y;
	}

	public int GetHashCode(eTier obj)
	{
		return (int)obj;
	}
}
