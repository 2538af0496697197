/*
 * Compares eModifierDurationType values with == and hashes each one as its integer value.
 */
using System.Collections.Generic;

public struct eModifierDurationTypeComparer : IEqualityComparer<eModifierDurationType>
{
	public bool Equals(eModifierDurationType x, eModifierDurationType y)
	{
		return x == y;
	}

	public int GetHashCode(eModifierDurationType obj)
	{
		return (int)obj;
	}
}
