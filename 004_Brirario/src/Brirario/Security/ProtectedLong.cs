/*
 * Keeps a long in memory only as its 64 bits XOR-ed with a per-instance key held in val2 and val3,
 * using the same scheme as the 32-bit version but with ulong masks. Writes through the
 * constructor, the Value setter, ++ and -- take the key from the shared static masks and then
 * advance them. Reads and operators decode from the instance's own three fields.
 */
using UnityEngine;
using System;

namespace Brirario.Security
{
    [Serializable]
    public struct ProtectedLong
    {
        private static ulong mask1 = 0x5a5a5a5a5a5a5a5a;
        private static ulong mask2 = 0x3c3c3c3c3c3c3c3c;

        private const int rol1 = 5;
        private const int ror1 = 5;

        private const int rol2 = 59;
        private const int ror2 = 59;

        [SerializeField]
        private ulong val1;
        [SerializeField]
        private ulong val2;
        [SerializeField]
        private ulong val3;

        static ProtectedLong()
        {
            // Ticks is non-negative, so all 64 bits feed mask1 directly; mask2 takes the seed with
            // its 32-bit halves swapped.
            ulong tmp = (ulong)DateTime.Now.Ticks;
            mask1 ^= tmp;
            tmp = (tmp << 32) | (tmp >> 32);
            mask2 ^= tmp;
        }

        public ProtectedLong(long val)
        {
            val2 = mask1;
            val3 = mask2;

            val1 = (ulong)val;

            val1 ^= val2 ^ val3;

            // Rotations use 5 and 59, so each shift pair covers 64 bits; e.g. 0x8000000000000001
            // rotated left 5 is 0x30, plus 1 gives 0x31. This must run after the copy into
            // val2/val3.
            mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;
        }

        public long Value
        {
            get
            {
                return (long)(val1 ^ val3 ^ val2);
            }
            set
            {
                // Each assignment draws a new key, so the stored fields change even if the value
                // is unchanged.
                val2 = mask1;
                val3 = mask2;

                val1 = (ulong)value;

                val1 ^= val2 ^ val3;

                mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
                mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ProtectedLong)
            {
                // Accepts a ProtectedLong or a boxed long; any other type, including a boxed int,
                // gives false.
                return ((ProtectedLong)obj) == this;
            }
            if (obj is long)
            {
                return ((long)obj) == (long)this;
            }
            return false;
        }

        /// <summary>
        /// Hashes the decoded value, so equal longs with different keys hash alike, matching
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ((long)this).GetHashCode();
        }

        public static long operator +(ProtectedLong a, ProtectedLong b)
        {
            // Adds as ulong; under the default unchecked wrap, the low 64 bits match long
            // addition.
            return (long)((a.val1 ^ a.val3 ^ a.val2) + (b.val1 ^ b.val3 ^ b.val2));
        }

        public static long operator -(ProtectedLong a, ProtectedLong b)
        {
            return (long)((a.val1 ^ a.val3 ^ a.val2) - (b.val1 ^ b.val3 ^ b.val2));
        }

        public static long operator *(ProtectedLong a, ProtectedLong b)
        {
            return (long)((a.val1 ^ a.val3 ^ a.val2) * (b.val1 ^ b.val3 ^ b.val2));
        }

        public static long operator /(ProtectedLong a, ProtectedLong b)
        {
            // Casts the operands to long first, so the division is signed; a zero divisor throws
            // DivideByZeroException.
            return (long)(a.val1 ^ a.val3 ^ a.val2) / (long)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static long operator %(ProtectedLong a, ProtectedLong b)
        {
            return (long)(a.val1 ^ a.val3 ^ a.val2) % (long)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static ProtectedLong operator ++(ProtectedLong a)
        {
            unchecked
            {
                // unchecked lets long.MaxValue wrap to long.MinValue; the result is then
                // re-encoded with a fresh key into the copy that is returned.
                a.val1 = ((a.val1 ^ a.val3 ^ a.val2) + 1);
            }
            a.val2 = mask1;
            a.val3 = mask2;

            a.val1 ^= a.val2 ^ a.val3;

            mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;

            return a;
        }

        public static ProtectedLong operator --(ProtectedLong a)
        {
            unchecked
            {
                a.val1 = ((a.val1 ^ a.val3 ^ a.val2) - 1);
            }
            a.val2 = mask1;
            a.val3 = mask2;

            a.val1 ^= a.val2 ^ a.val3;

            mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;

            return a;
        }

        public static bool operator <(ProtectedLong a, ProtectedLong b)
        {
            // The signed cast matters: as ulong, -1 would compare above 1.
            return (long)(a.val1 ^ a.val3 ^ a.val2) < (long)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator >(ProtectedLong a, ProtectedLong b)
        {
            return (long)(a.val1 ^ a.val3 ^ a.val2) > (long)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator ==(ProtectedLong a, ProtectedLong b)
        {
            return (a.val1 ^ a.val3 ^ a.val2) == (b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator !=(ProtectedLong a, ProtectedLong b)
        {
            return (a.val1 ^ a.val3 ^ a.val2) != (b.val1 ^ b.val3 ^ b.val2);
        }

        public static implicit operator long(ProtectedLong a)
        {
            return (long)(a.val1 ^ a.val3 ^ a.val2);
        }

        public static implicit operator ProtectedLong(long a)
        {
            return new ProtectedLong(a);
        }
    }
}
