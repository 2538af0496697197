/*
 * Compares eTokenConvertType values with == and uses each value's integer cast as its hash.
 */
using System.Collections.Generic;

public struct eTokenConvertTypeComparer : IEqualityComparer<eTokenConvertType>
{
	public bool Equals(eTokenConvertType x, eTokenConvertType y)
	{
		return x == y;
	}

	public int GetHashCode(eTokenConvertType obj)
	{
		return (int)obj;
	}
}
