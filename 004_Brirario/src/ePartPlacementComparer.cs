/*
 * Equality comparer for ePartPlacement: values are equal when they match, and the hash is the
 * enum's integer value.
 */
using System.Collections.Generic;

public struct ePartPlacementComparer: IEqualityComparer<ePartPlacement> {
	public bool Equals(ePartPlacement x, ePartPlacement y)
	{
		return x == y;
	}

	public int GetHashCode(ePartPlacement obj)
	{
		return (int) obj;
	}
}
