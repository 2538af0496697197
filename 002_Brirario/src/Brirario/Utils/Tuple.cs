/*
 * An immutable value pair with member-wise equality, usable as a dictionary key.
 */
namespace Brirario.Utils {
	public struct Tuple<T, U> : System.IEquatable<Tuple<T, U>> {
		public readonly T Item1;
		public readonly U Item2;

		public Tuple(T item1, U item2) {
			this.Item1 = item1;
			this.Item2 = item2;
		}

		public static bool operator ==(Tuple<T, U> lhs, Tuple<T, U> rhs) {
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Tuple<T, U> lhs, Tuple<T, U> rhs) {
			return !lhs.Equals(rhs);
		}

		public override bool Equals(object obj) {
			if (!(obj is Tuple<T, U>)) {
				return false;
			}

			return this.Equals((Tuple<T, U>)obj);
		}

		public override int GetHashCode() {
			// Shifting Item2 keeps swapped pairs apart: (1, 2) hashes to 1 ^ 8 = 9 and (2, 1)
			// hashes to 2 ^ 4 = 6.
			return this.Item1.GetHashCode() ^ (this.Item2.GetHashCode() << 2);
		}

		public bool Equals(Tuple<T, U> other) {
			// Both items must be non-null, since Equals and GetHashCode call methods on them.
			return this.Item1.Equals(other.Item1) && this.Item2.Equals(other.Item2);
		}
	}
}
