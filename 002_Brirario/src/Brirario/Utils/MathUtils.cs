namespace Brirario.Utils {
	public static class MathUtils {
		/// <summary>
		/// Linear blend: t 0 gives a, t 1 gives b.
		/// </summary>
		public static float Lerp(float a, float b, float t) {
			return a + (b - a) * t;
		}
	}
}
