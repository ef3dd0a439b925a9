using System;

namespace K {
	sealed class NUt {
		private int ordinal;
		/// <summary>
		/// Ordinals are reduced into 0..3, so 5 becomes 1 and -1 becomes 3. The value 1000 is kept
		/// as the L marker.
		/// </summary>
		internal NUt(int dir) {
			if (dir != 1000) {
				while (dir >= 4) dir -= 4;
				while (dir < 0) dir += 4;
			}
			ordinal = dir;
		}
		public static NUt v(int dir) {
			if (dir != 1000) {
				while (dir >= 4) dir -= 4;
				while (dir < 0)  dir += 4;
			}
			// After the reduction only 0..3 or 1000 can reach here, so the default branch is not
			// reached from v.
			switch (dir) {
			case 0 : return F;
			case 1 : return R;
			case 2 : return x;
			case 3 : return u;
			case 1000 : return L;
			default:
				throw new Exception("Invalid number in direction construction: " + dir);
			}
		}
		/// Returns the direction corresponding to the given character.
		/// @param c either '^', '<', '&gt;', '_', '+'
		public static NUt dK(char c) {
			int d = -1;
			switch (c) {
				case '^':
					d = 0;
					break;
				case '<':
					d = 3;
					break;
				case '>':
					d = 1;
					break;
				case '_':
					d = 2;
					break;
				case '+':
					d = 1000;
					break;
				default:
					throw new Exception("Direction Constructor: Invalid character: " + c);
			}
			return v(d);
		}
		/// Rotate +90 degree.
		public NUt c() {
			int d;
			if (this == L) {
				d = ordinal;
			} else {
				d = ordinal + 1;
				if (d > 3) {
					d = 0;
				}
			}
			return v(d);
		}
		/// Rotate +n times (90 degree).
		public NUt yu(int n) {
			// n of zero or less returns this direction unchanged.
			NUt res = this;
			for (int i = 0; i < n; i++) {
				res = res.c();
			}
			return res;
		}
		/// Rotate -90 degree.
		public NUt h() {
			int d;
			if (this == L) {
				d = ordinal;
			} else {
				d = ordinal - 1;
				if (d < 0) {
					d = 3;
				}
			}
			return v(d);
		}
		/// Rotate -n times (90 degree).
		public NUt yF(int n) {
			NUt res = this;
			for (int i = 0; i < n; i++) {
				res = res.h();
			}
			return res;
		}
		/// Rotate +180 degree.
		public NUt d() {
			int d;
			if (this == L) {
				d = 1000;
			} else {
				d = ordinal + 2;
				while (d > 3) d -= 4;
			}
			return v(d);
		}
		/// <summary>
		/// True for the horizontal ordinals 1 and 3.
		/// </summary>
		public bool a() {
			int mY = pH();
			return mY == 1 || mY == 3;
		}
		/// <summary>
		/// True for the vertical ordinals 0 and 2.
		/// </summary>
		public bool g() {
			int mY = pH();
			return mY == 0 || mY == 2;
		}
		/// {@return true if this direction is orthogonal additive inverse to
		/// the specified direction}
		/// @param other the other direction
		public bool dJ(NUt other) {
			// True when the ordinal sum is even and neither side is L. For example, 0+2 gives 2,
			// which is true, and 1+1 also gives true.
			int d = ordinal + other.ordinal;
			return d < 1000 && d % 2 == 0;
		}
		/// {@return <code>true</code> if this direction has the same ordinal
		/// number as the specified direction, <code>false</code> otherwise}
		/// @param other the other direction
		public bool yu(NUt other) {
			// L never equals any direction here, not even itself.
			return this != L && other != L && ordinal == other.pH();
		}
		///	{@return the ordinal number of the direction}
		public int pH() {
			return ordinal;
		}
		///	{@return the ordinal number of the direction}
		public int py() {
			return ordinal;
		}
		/// {@return the character representation of this direction}
		public char po() {
			// The guard keeps ordinal 1000 from indexing the four-entry table.
			if (this == L) return '+';
			return chars[ordinal];
		}
		public override string ToString() {
			if (this == L) return "+";
			return names[ordinal];
		}
		/// Returns the number of positive (n times 90 degree) rotations needed.
		internal int yF(NUt dir) {
			// Counts rotations from this direction to dir. For example, from 3 to 1 gives -2+4=2.
			// Equal directions give 0.
			int d = dir.ordinal - ordinal;
			if (d == 4) {
				d = 0;
			} else if (d < 0) {
				d += 4;
			}
			return d;
		}
		public static readonly NUt F = new NUt(0);
		public static readonly NUt R = new NUt(1);
		public static readonly NUt x = new NUt(2);
		public static readonly NUt u = new NUt(3);
		public static readonly NUt L = new NUt(1000);
		static readonly String[] names = new String[]{"^", ">", "_", "<"};
		static readonly char[] chars = new char[]{'^', '>', '_', '<'};
		static double epsilon = 0.0001;
	}
}
