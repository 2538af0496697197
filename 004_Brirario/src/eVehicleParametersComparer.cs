/*
 * Compares eVehicleParameters values with == and hashes each one as its underlying integer.
 */
using System.Collections.Generic;

public struct eVehicleParametersComparer : IEqualityComparer<eVehicleParameters>
{
	public bool Equals(eVehicleParameters x, eVehicleParameters y)
	{
		return x == y;
	}

	public int GetHashCode(eVehicleParameters obj)
	{
		return (int)obj;
	}
}
