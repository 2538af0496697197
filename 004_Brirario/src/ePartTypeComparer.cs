/*
 * Equality comparer for ePartType that compares by value and hashes by the enum's integer value.
 */
using System.Collections.Generic;

public struct ePartTypeComparer: IEqualityComparer<ePartType> {
	public bool Equals(ePartType x, ePartType y)
	{
		return x == y;
	}

	public int GetHashCode(ePartType obj)
	{
		return (int) obj;
	}
}
