/*
 * Keeps an int in memory only as its bits XOR-ed with a per-instance key stored in val2 and val3.
 * The constructor, the Value setter, ++ and -- each copy the shared static masks in as the key,
 * encode into val1, then step the masks so the next write gets a different key. Every read,
 * comparison and arithmetic operator decodes with val1 ^ val3 ^ val2 from the instance's own
 * fields, so the masks' current state never matters for reading.
 */
using UnityEngine;
using System;

namespace Brirario.Security
{
    [Serializable]
    public struct ProtectedInt
    {
        private static uint mask1 = 0x5a5a5a5a;
        private static uint mask2 = 0x3c3c3c3c;

        private const int rol1 = 5;
        private const int ror1 = 5;

        private const int rol2 = 27;
        private const int ror2 = 27;

        [SerializeField]
        private uint val1;
        [SerializeField]
        private uint val2;
        [SerializeField]
        private uint val3;

        static ProtectedInt()
        {
            // Seeds the masks from the low 32 bits of the clock ticks; mask2 takes the seed with
            // its 16-bit halves swapped, so the two masks start apart.
            uint tmp = (uint)(DateTime.Now.Ticks & uint.MaxValue);
            mask1 ^= tmp;
            tmp = (tmp << 16) | (tmp >> 16);
            mask2 ^= tmp;
        }

        public ProtectedInt(int val)
        {
            val2 = mask1;
            val3 = mask2;

            val1 = (uint)val;

            val1 ^= val2 ^ val3;

            // Steps the masks only after their old values were copied into the key: mask1 rotates
            // left 5 then adds 1, and mask2 rotates right 5 then subtracts 1.
            mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;
        }

        public int Value
        {
            get
            {
                return (int)(val1 ^ val3 ^ val2);
            }
            set
            {
                val2 = mask1;
                val3 = mask2;

                val1 = (uint)value;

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
            if (obj is ProtectedInt)
            {
                return ((ProtectedInt)obj) == this;
            }
            if (obj is int)
            {
                return ((int)obj) == (int)this;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ((int)this).GetHashCode();
        }

        public static int operator +(ProtectedInt a, ProtectedInt b)
        {
            // Adds the decoded uints; with the default unchecked wrap this matches int addition,
            // e.g. -3 is 0xFFFFFFFD and adding 5 leaves 2.
            return (int)((a.val1 ^ a.val3 ^ a.val2) + (b.val1 ^ b.val3 ^ b.val2));
        }

        public static int operator -(ProtectedInt a, ProtectedInt b)
        {
            return (int)((a.val1 ^ a.val3 ^ a.val2) - (b.val1 ^ b.val3 ^ b.val2));
        }

        public static int operator *(ProtectedInt a, ProtectedInt b)
        {
            return (int)((a.val1 ^ a.val3 ^ a.val2) * (b.val1 ^ b.val3 ^ b.val2));
        }

        public static int operator /(ProtectedInt a, ProtectedInt b)
        {
            // Each operand is cast to int before dividing, so the division is signed; a zero
            // divisor throws DivideByZeroException.
            return (int)(a.val1 ^ a.val3 ^ a.val2) / (int)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static int operator %(ProtectedInt a, ProtectedInt b)
        {
            return (int)(a.val1 ^ a.val3 ^ a.val2) % (int)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static ProtectedInt operator ++(ProtectedInt a)
        {
            unchecked
            {
                // Decodes and adds 1 with wraparound (int.MaxValue becomes int.MinValue), then
                // re-encodes the copy with a fresh key and returns it.
                a.val1 = ((a.val1 ^ a.val3 ^ a.val2) + 1);
            }
            a.val2 = mask1;
            a.val3 = mask2;

            a.val1 ^= a.val2 ^ a.val3;

            mask1 = ((mask1 << rol1) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror1) | (mask2 << rol2)) - 1;

            return a;
        }

        public static ProtectedInt operator --(ProtectedInt a)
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

        public static bool operator <(ProtectedInt a, ProtectedInt b)
        {
            // Casting to int makes the comparison signed; as uints, -1 (0xFFFFFFFF) would rank
            // above 1.
            return (int)(a.val1 ^ a.val3 ^ a.val2) < (int)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator >(ProtectedInt a, ProtectedInt b)
        {
            return (int)(a.val1 ^ a.val3 ^ a.val2) > (int)(b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator ==(ProtectedInt a, ProtectedInt b)
        {
            // Equality needs no sign cast, since equal ints have equal bits; the fields themselves
            // are not compared because their keys differ.
            return (a.val1 ^ a.val3 ^ a.val2) == (b.val1 ^ b.val3 ^ b.val2);
        }

        public static bool operator !=(ProtectedInt a, ProtectedInt b)
        {
            return (a.val1 ^ a.val3 ^ a.val2) != (b.val1 ^ b.val3 ^ b.val2);
        }

        public static implicit operator int(ProtectedInt a)
        {
            return (int)(a.val1 ^ a.val3 ^ a.val2);
        }

        public static implicit operator ProtectedInt(int a)
        {
            return new ProtectedInt(a);
        }
    }
}
