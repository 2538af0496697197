/*
 * Keeps a float in memory only as its bits XOR-ed with a per-instance key held in val2 and val3,
 * so the stored fields differ from the plain bits. Each write copies the shared static masks in as
 * the key, encodes into val1, then steps the masks so later writes get other keys. Reads XOR all
 * three fields back, so decoding never needs the masks.
 */
using UnityEngine;
using System;

namespace Brirario.Security
{
    [Serializable]
    public struct ProtectedFloat
    {
        private static uint mask1 = 0x5a5a5a5a;
        private static uint mask2 = 0x3c3c3c3c;

        private const int rol = 5;
        private const int ror = 5;

        private const int rol2 = 27;
        private const int ror2 = 27;

        [SerializeField]
        private uint val1;
        [SerializeField]
        private uint val2;
        [SerializeField]
        private uint val3;

        static ProtectedFloat()
        {
            // Seeds both masks from the low 32 bits of the clock ticks; mask2 gets the seed with
            // its 16-bit halves swapped.
            uint tmp = (uint)(DateTime.Now.Ticks & uint.MaxValue);
            mask1 ^= tmp;
            tmp = (tmp << 16) | (tmp >> 16);
            mask2 ^= tmp;
        }

        public unsafe ProtectedFloat(float val)
        {
            val2 = mask1;
            val3 = mask2;

            // Reinterprets the float's bits as a uint, e.g. 1.0f gives 0x3F800000; the pointer
            // cast needs unsafe code enabled.
            val1 = *(uint*)&val;

            val1 ^= val2 ^ val3;

            // Rotate mask1 left 5 and add 1, and mask2 right 5 and subtract 1; e.g. 0x80000001
            // rotates left to 0x30, then becomes 0x31. This must follow the copy into val2/val3.
            mask1 = ((mask1 << rol) | (mask1 >> ror2)) + 1;
            mask2 = ((mask2 >> ror) | (mask2 << rol2)) - 1;
        }

        public unsafe float Value
        {
            get
            {
                uint value = val1 ^ val3 ^ val2;
                return *(float*)&value;
            }
            set
            {
                // Every assignment draws a fresh key, so the stored bits change even when the
                // value does not.
                val2 = mask1;
                val3 = mask2;

                val1 = *(uint*)&value;

                val1 ^= val2 ^ val3;

                mask1 = ((mask1 << rol) | (mask1 >> ror2)) + 1;
                mask2 = ((mask2 >> ror) | (mask2 << rol2)) - 1;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ProtectedFloat)
            {
                return ((ProtectedFloat)obj) == this;
            }
            if (obj is float)
            {
                return ((float)obj) == (float)this;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ((float)this).GetHashCode();
        }

        /// <summary>
        /// Returns a plain float; storing it back in a ProtectedFloat re-encodes it with a new key.
        /// </summary>
        public static float operator +(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value + b.Value;
        }

        public static float operator -(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value - b.Value;
        }

        public static float operator *(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value * b.Value;
        }

        public static float operator /(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value / b.Value;
        }

        public static float operator %(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value % b.Value;
        }

        public static bool operator <(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value < b.Value;
        }

        public static bool operator >(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value > b.Value;
        }

        /// <summary>
        /// Compares decoded values, since equal values hold different keys; NaN never equals itself
        /// here.
        /// </summary>
        public static bool operator ==(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value != b.Value;
        }

        public static bool operator <=(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value <= b.Value;
        }

        public static bool operator >=(ProtectedFloat a, ProtectedFloat b)
        {
            return a.Value >= b.Value;
        }

        public static unsafe implicit operator float(ProtectedFloat a)
        {
            uint result = a.val1 ^ a.val3 ^ a.val2;
            return *(float*)&result;
        }

        public static implicit operator ProtectedFloat(float a)
        {
            return new ProtectedFloat(a);
        }
    }
}
