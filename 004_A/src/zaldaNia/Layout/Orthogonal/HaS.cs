using System;

namespace zaldaNia.Layout.Orthogonal
{

	/**
	* Class defining the direction constants NORTH, EAST, SOUTH and WEST.
	*/
	internal sealed class HaS {
		private const int NORTH_CODE = 0;
		private const int EAST_CODE = 1;
		private const int SOUTH_CODE = 2;
		private const int WEST_CODE = 3;
		/// <summary>
		/// Outside the 0..3 range, so it is never normalized or rotated.
		/// </summary>
		private const int VERTICAL_LOOP_CODE = 1000;

		public static readonly HaS x = new HaS(NORTH_CODE);
		public static readonly HaS bwe = new HaS(EAST_CODE);
		public static readonly HaS L = new HaS(SOUTH_CODE);
		public static readonly HaS k = new HaS(WEST_CODE);
		private static readonly string[] symbols = new string[] {"^", ">", "_", "<"};
		private static readonly char[] symbolChars = new char[] {'^', '>', '_', '<'};
		public static readonly HaS O = new HaS(VERTICAL_LOOP_CODE);
	    /// <summary>
	    /// Not used by any shown member.
	    /// </summary>
	    private static double epsilon = 0.0001;
		private int code;

		internal HaS(int direction) {
			if (direction != VERTICAL_LOOP_CODE) {
				// Normalize direction
				while (direction < 0) direction += 4;
				while (direction > WEST_CODE) direction -= 4;
			}
			code = direction;
		}

		/// <summary>
		/// Always returns one of the shared instances, so == comparisons work.
		/// </summary>
		public static HaS G(int direction) {
			if (direction != VERTICAL_LOOP_CODE) {
				while (direction < 0) direction += 4;
				while (direction > WEST_CODE) direction -= 4;
			}
			switch (direction) {
				case NORTH_CODE:
					return x;
				case SOUTH_CODE:
					return L;
				case EAST_CODE:
					return bwe;
				case WEST_CODE:
					return k;
				case VERTICAL_LOOP_CODE:
					return O;
				default:
					throw new Exception(WZ.M<object, object>("Invalid number in direction construction: ", direction, 885, 861));
			}
		}

		public static HaS Q (char symbol) {
			int bar = -1;
			switch (symbol)  {
				case '^':
					bar = NORTH_CODE;
					break;
				case '>':
					bar = EAST_CODE;
					break;
				case '_':
					bar = SOUTH_CODE;
					break;
				case '<':
					bar = WEST_CODE;
					break;
				case '+':
					bar = VERTICAL_LOOP_CODE;
					break;
				default:
					throw new Exception(WZ.M<object, object>("Direction Constructor: Invalid character: ", symbol, 94, 118));
			}
			return G(bar);
		}

		/// <summary>
		/// Turns one step clockwise, from WEST back to NORTH; the loop direction is returned
		/// unchanged.
		/// </summary>
		public HaS c() {
			int next;
			if (this == O) {
				next = code;
			}
			else {
				next = code + 1;
				if (next > WEST_CODE) {
					next = NORTH_CODE;
				}
			}
			return G(next);
		}

		/** 
		* @return a new HaS which is the result of rotating the current direction by steps 
		*/
		public HaS Je(int steps) {
			HaS result;
			if (this == O) {
				return G(code);
			}
			result = this;
			for (int step = 0; step < steps; ++step)
				result = result.c();
			return result;
		}

		/// <summary>
		/// Turns one step counterclockwise, from NORTH to WEST.
		/// </summary>
		public HaS h() {
			int next;
			if (this == O) {
				next = code;
			}
			else {
				next = code - 1;
				if (next < NORTH_CODE) {
					next = WEST_CODE;
				}
			}
			return G(next);
		}

		/** @return a new HaS which is the result of rotating the current direction by -steps */
		public HaS Jo(int steps) {
			HaS result;
			if (this == O)  {
				return G(code);
			}
			result = this;
			for (int step = 0; step < steps; ++step)
				result = result.h();
			return result;
		}

		/** Returns new HaS which is current HaS rotated 180 degree. */
		public HaS d() {
			if (this == O) {
				return O;
			}
			int next = code + 2;
			while (next > WEST_CODE) next -= 4;
			return G(next);
		}

		public bool a () {
			int bGk = i();
			return (bGk == EAST_CODE || bGk == WEST_CODE);
		}

		public bool g () {
			int bGk = i();
			return (bGk == NORTH_CODE || bGk == SOUTH_CODE);
		}

		/**@return true if <code>other</code> is on the same axis.
		*/
		public bool lO(HaS other) {
			// Two codes are on the same axis only when their sum is even, for example NORTH and
			// SOUTH (0+2). The loop code is excluded because any sum containing it is at least
			// 1000.
			int bar = code + other.code;
			return (bar < VERTICAL_LOOP_CODE && bar % 2 == 0);
		}


		/** @return whether this direction points in the same direction as <code>other</code>. */
		public bool Je(HaS other) {
			// The loop direction never equals any direction, including itself.
			if (this == O) return false;
			if (other == O) return false;
			return code == other.i();
		}

		/** Returns the direction for this direction object. */
		public int i() {return code;}

		/** Returns the direction for this direction object. */
		public int w() {return code;}

		/** Used for path-Construction only. */
		public char G () {
			if (this == O) return '+'; 
			return symbolChars[code];
		}

		public override System.String ToString () {
			if (this == O) return "+";
			return symbols[code];
		}

		/// <summary>
		/// Gives the number of clockwise steps from this direction to other, for example NORTH to
		/// WEST is 3. An equal direction gives 0.
		/// </summary>
		internal int Jo(HaS other) {
			int bar = other.code - code;
			if (bar == 4) bar = 0;
			else if (bar < 0) bar += 4;
			return bar;
		}
	}

}
