/*
 * Equality comparers for the game's enums. Each one compares with == and hashes by the enum's
 * integer value, so a dictionary or set keyed by one of these enums can be given a comparer struct
 * in place of the default one. All the comparers have the same two-method shape and hold no state,
 * so any instance, including a default one, behaves the same.
 */
using System.Collections.Generic;

/// <summary>
/// The struct has no fields, so passing it by value to a collection costs nothing and needs no
/// setup.
/// </summary>
public struct eItemIDComparer : IEqualityComparer<eItemID>
{

    public bool Equals(eItemID x, eItemID y)
    {
        return (x == y);
    }

    public int GetHashCode(eItemID obj)
    {
        // Equal members are the same integer, so they always get the same hash. Members with
        // different values get different hashes, which keeps buckets evenly spread for small
        // enums.
        return (int)obj;
    }
}
public struct eItemCategoryComparer : IEqualityComparer<eItemCategory>
{

    public bool Equals(eItemCategory x, eItemCategory y)
    {
        return (x == y);
    }

    public int GetHashCode(eItemCategory obj)
    {
        return (int)obj;
    }
}

/// <summary>
/// Same shape as the comparers above: == for equality and the integer value as the hash.
/// </summary>
public struct eTokenConvertTypeComparer : IEqualityComparer<eTokenConvertType>
{
    public bool Equals(eTokenConvertType x, eTokenConvertType y)
    {
        return (x == y);
    }

    public int GetHashCode(eTokenConvertType obj)
    {
        return (int)obj;
    }
}

public struct ePriceTierComparer : IEqualityComparer<ePriceTier>
{
    public bool Equals(ePriceTier x, ePriceTier y)
    {
        return (x == y);
    }

    public int GetHashCode(ePriceTier obj)
    {
        return (int)obj;
    }
}

public struct eTierComparer : IEqualityComparer<eTier>
{
    public bool Equals(eTier x, eTier y)
    {
        return (x == y);
    }

    public int GetHashCode(eTier obj)
    {
        return (int)obj;
    }
}

public struct eTimerTypeComparer : IEqualityComparer<eTimerType>
{
    public bool Equals(eTimerType x, eTimerType y)
    {
        return (x == y);
    }
    
    public int GetHashCode(eTimerType obj)
    {
        return (int)obj;
    }
}

public struct eIAPComparer : IEqualityComparer<eIAP>
{
    public bool Equals(eIAP x, eIAP y)
    {
        return (x == y);
    }
    
    public int GetHashCode(eIAP obj)
    {
        return (int)obj;
    }
}
public struct eModifierDurationTypeComparer : IEqualityComparer<eModifierDurationType>
{
    public bool Equals(eModifierDurationType x, eModifierDurationType y)
    {
        return (x == y);
    }
    
    public int GetHashCode(eModifierDurationType obj)
    {
        return (int)obj;
    }
}
public struct eVehicleParametersComparer : IEqualityComparer<eVehicleParameters>
{
    public bool Equals(eVehicleParameters x, eVehicleParameters y)
    {
        return (x == y);
    }
    
    public int GetHashCode(eVehicleParameters obj)
    {
        return (int)obj;
    }
}
/// <summary>
/// Same pattern as every comparer in this file; a new enum comparer only needs its type swapped in.
/// </summary>
public struct eTokenTypeComparer : IEqualityComparer<eTokenType>
{
    public bool Equals(eTokenType x, eTokenType y)
    {
        return (x == y);
    }

    public int GetHashCode(eTokenType obj)
    {
        return (int)obj;
    }
}
