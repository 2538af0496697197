using System;

namespace Brirario.Utils {
    public static class RandomUtils {
        public static float NextFloat(this Random rand) {
            return (float)rand.NextDouble();
        }

        /// <summary>
        /// Returns a random value within the specified bounds.
        /// Inclusive lower bound, exclusive upper bound.
        /// </summary>
        public static float Range(this Random rand, float min, float max) {
            // Range(2f, 4f) with a draw of 0.25 gives 2 + 0.25 * 2 = 2.5.
            return min + (rand.NextFloat() * (max - min));
        }

        /// <summary>
        /// Returns a random value within the specified bounds.
        /// Inclusive lower bound, exclusive upper bound.
        /// </summary>
        public static int Range(this Random rand, int min, int max) {
            try {
                // Throws ArgumentOutOfRangeException when min > max; when min == max, min is
                // returned.
                return rand.Next(min, max);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Returns a random dieroll between 1 and [sides]. Equivalent to rand.Range(0, sides) + 1.
        /// </summary>
        public static int DieRoll(this Random rand, int sides) {
            // Range(0, 6) yields 0 to 5, so DieRoll(6) yields 1 to 6.
            return 1 + rand.Range(0, sides);
        }
    }
}
