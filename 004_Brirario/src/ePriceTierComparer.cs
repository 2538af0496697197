/*
 * Equality comparer for ePriceTier; the hash code is the enum's integer value.
 */
using System.Collections.Generic;

public struct ePriceTierComparer : IEqualityComparer<ePriceTier>
{
	public bool Equals(ePriceTier x, ePriceTier y)
	{
		return x == y;
	}

	public int GetHashCode(ePriceTier obj)
	{
		return (int)obj;
	}
}
