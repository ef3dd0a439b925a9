namespace M {
	using System;

	/// <summary>
	/// Methods for calculating directions.
	/// </summary>
	internal sealed class BGU {
		/// <summary>
		/// Creates a new <code>Direction</code> object for the given integer.
		/// </summary>
		/// <param name="value"><code>int</code>-representation for a direction of the node</param>
		internal BGU(int value) {
			// The value 1000 is kept unchanged as the don't-care code; every other value is
			// wrapped into 0..3, so -1 becomes 3 and 5 becomes 1.
			if (value != 1000) {
				while (value < 0)
					value += 4;
				while (value > 3)
					value -= 4;
			}
			code = value;
		}

		/// <summary>
		/// Codes go clockwise 0 to 3, drawn as '^', '&gt;', '_' and '&lt;'.
		/// </summary>
		public static readonly BGU D = new BGU(0);

		/// <summary>
		/// <code>Direction</code> object representing the EAST direction.
		/// </summary>
		public static readonly BGU B = new BGU(1);

		public static readonly BGU X = new BGU(2);

		public static readonly BGU cci = new BGU(3);

		private static readonly string[] Names = new string[]{"^", ">", "_", "<"};

		/// <summary>
		/// <code>Direction</code> object representing the DONT_CARE direction.
		/// </summary>
		public static readonly BGU ccj = new BGU(1000);

		/// <summary>
		/// Returns the <code>Direction</code> constant for the given integer.
		/// </summary>
		/// <param name="value">constant to represent a direction of the node</param>
		/// <returns>Direction corresponding to the constant value</returns>
		public static BGU G(int value) {
			if (value == 1000) {
				return ccj;
			}
			// Wraps the value into 0..3 before the switch, so the throw below is reached only if
			// that wrap fails.
			while (value < 0)
				value += 4;
			while (value > 3)
				value -= 4;
			switch (value) {
			case 0:
				return D;
			case 1:
				return B;
			case 2:
				return X;
			case 3:
				return cci;
			}
			throw new Exception(zx.R<object, object>("Invalid number in direction construction: ", (object)value, 'ǋ', 'ƺ'));
		}

		/// <summary>
		/// Returns the <code>Direction</code> constant representing the given char.
		/// </summary>
		/// <param name="symbol">char representation of a direction</param>
		/// <returns>Direction corresponding to the given constant symbol</returns>
		/// <exception cref="Exception">
		/// if symbol is not one of the characters '&lt;', '=', '&gt;', '_', '^',
		/// '+'
		/// </exception>
		public static BGU S(char symbol) {
			// Both '=' and '+' map to the don't-care code 1000.
			int result = -1;
			switch (symbol) {
			case '<':
				result = 3;
				break;
			case '=':
			case '+':
				result = 1000;
				break;
			case '>':
				result = 1;
				break;
			case '_':
				result = 2;
				break;
			case '^':
				result = 0;
				break;
			default:
				throw new Exception(zx.R<object, object>("Direction Constructor: Invalid character: ", (object)symbol, '\u0012', 'c'));
			}
			return G(result);
		}

		/// <returns>
		/// a <code>Direction</code> object encapsulating this direction
		/// turned one step clockwise
		/// </returns>
		public BGU c() {
			// Don't-care never turns: G(1000) returns the same constant.
			if (this == ccj) {
				return G(code);
			}
			int turned = code + 1;
			if (turned > 3) {
				turned = 0;
			}
			return G(turned);
		}

		/// <returns>
		/// a <code>Direction</code> object encapsulating this direction
		/// turned clockwise the given number of times
		/// </returns>
		public BGU kl(int times) {
			if (this == ccj) {
				return G(code);
			}
			BGU result = this;
			// Turning takes one step per iteration; a zero or negative count returns this
			// direction unchanged.
			for (int i = 0; i < times; i++) {
				result = result.c();
			}
			return result;
		}

		/// <returns>
		/// a <code>Direction</code> object encapsulating this direction
		/// turned one step counterclockwise
		/// </returns>
		public BGU h() {
			if (this == ccj) {
				return G(code);
			}
			int turned = code - 1;
			if (turned < 0) {
				turned = 3;
			}
			return G(turned);
		}

		/// <returns>
		/// a <code>Direction</code> object encapsulating this direction
		/// turned counterclockwise the given number of times
		/// </returns>
		public BGU kI(int times) {
			if (this == ccj) {
				return G(code);
			}
			BGU result = this;
			for (int i = 0; i < times; i++) {
				result = result.h();
			}
			return result;
		}

		/// <returns>
		/// a <code>Direction</code> object encapsulating the opposite
		/// direction of this direction
		/// </returns>
		public BGU d() {
			if (this == ccj) {
				return ccj;
			}
			// Adding 2 and wrapping gives the opposite, so code 3 becomes 1.
			int opposite = code + 2;
			if (opposite > 3) {
				opposite -= 4;
			}
			return G(opposite);
		}

		/// <returns>
		/// <code>true</code> if this direction is horizontal, false otherwise
		/// </returns>
		public bool a() {
			int value = Y();
			return value == 1 || value == 3;
		}

		/// <returns>
		/// <code>true</code> if this direction is vertical, false otherwise
		/// </returns>
		public bool g() {
			int value = Y();
			return value == 0 || value == 2;
		}

		/// <summary>
		/// This method checks if two directions are compatible
		/// </summary>
		/// <param name="other">a direction object</param>
		/// <returns>
		/// true iff the given direction and this direction lie on the same axis
		/// </returns>
		public bool K(BGU other) {
			// Same axis means both codes are even or both are odd; any sum including 1000 is at
			// least 1000 and fails.
			int sum = code + other.code;
			return sum < 1000 && sum % 2 == 0;
		}

		/// <param name="other">a direction object</param>
		/// <returns>true if the given direction equals this direction</returns>
		public bool kl(BGU other) {
			// Don't-care equals nothing, not even itself.
			if (this == ccj) {
				return false;
			}
			if (other == ccj) {
				return false;
			}
			return code == other.Y();
		}

		/// <returns><code>int</code>-representation of this direction</returns>
		public int Y() {
			return code;
		}

		/// <returns><code>int</code>-representation of this direction</returns>
		public int W() {
			return code;
		}

		/// <returns><code>char</code>-representation of this direction</returns>
		public char K() {
			if (this == ccj) {
				return '+';
			}
			return Symbols[code];
		}

		/// <summary>
		/// Returns as <code>String</code> the directions string describing this
		/// direction.
		/// </summary>
		/// <returns>
		/// the directions string describing this direction
		/// </returns>
		public override string ToString() {
			if (this == ccj) {
				return "+";
			}
			return Names[code];
		}

		/// <summary>
		/// Gives the clockwise steps from this direction to other in 0..3; equal directions give 0.
		/// </summary>
		internal int kI(BGU other) {
			int difference = other.code - code;
			if (difference == 4) {
				difference = 0;
			} else if (difference < 0) {
				difference += 4;
			}
			return difference;
		}

		private int code;

		private static readonly char[] Symbols = new char[]{'^', '>', '_', '<'};

		private static double Epsilon = 0.0001;
	}
}
