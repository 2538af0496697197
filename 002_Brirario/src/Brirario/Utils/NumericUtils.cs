namespace Brirario.Utils {
	public static class NumericUtils {
		/// <summary>
		/// Elegant (Szudzik) pairing function
		/// </summary>
		public static long HashInts(int a, int b) {
			// Maps integers to naturals: 0,-1,1,-2 become 0,1,2,3, which keeps both inputs
			// non-negative for the pairing step.
			ulong A = (ulong)(a >= 0 ? 2L * a : -2L * a - 1L);
			ulong B = (ulong)(b >= 0 ? 2L * b : -2L * b - 1L);

			// Set c to the bijection of A and B
			long c = (long)((A >= B ? A * A + A + B : A + B * B) / 2);

			// This is a bit magic, but if exactly one of a or b is negative, we need to
			// take the inverse of our calculated value (c) and return a negative
			// number.
			//
			// If both values have the same sign, we simply return c.
			if (a < 0 && b < 0 || a >= 0 && b >= 0) {
				return c;
			}
			else {
				return -c - 1;
			}
		}

		/// <summary>
		/// Elegant (Szudzik) pairing function
		/// </summary>
		public static int HashShorts(short a, short b) {
			// Works like HashInts but in 32 bits; 2 * a is promoted to int, so short.MinValue does
			// not overflow there.
			uint A = (uint)(a >= 0 ? 2 * a : -2 * a - 1);
			uint B = (uint)(b >= 0 ? 2 * b : -2 * b - 1);

			// Set c to the bijection of A and B
			int c = (int)((A >= B ? A * A + A + B : A + B * B) / 2);

			if (a < 0 && b < 0 || a >= 0 && b >= 0) {
				return c;
			}
			else {
				return -c - 1;
			}
		}
	}
}
