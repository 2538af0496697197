/*
 * Chooses whether a bound service is created on first use or at once.
 */
using System;

namespace DradeLio
{
    public enum BindType
    {
        Lazy,
        Immediate
    }
}
