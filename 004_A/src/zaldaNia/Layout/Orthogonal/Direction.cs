/*
 * An orthogonal direction: Up = 0, Right = 1, Down = 2, Left = 3, plus Undefined = 1000. Any other
 * number is wrapped into 0..3. The `this == Undefined` checks use reference identity with the
 * static field, while Matches and IsParallel compare the stored values. FromInt and FromChar
 * return the shared static instances. Turning is done one quarter step at a time through Next and
 * Previous.
 */
using System;
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed class Direction {

		public static readonly Direction Up = new Direction(0);
		public static readonly Direction Right = new Direction(1);
		public static readonly Direction Down = new Direction(2);
		public static readonly Direction Left = new Direction(3);
		public static readonly Direction Undefined = new Direction(1000);

		/// <summary>
		/// Both arrays are indexed by value 0..3, so Undefined is handled before any lookup and
		/// prints as "+".
		/// </summary>
		private static readonly string[] names = new string[] { "^", ">", "_", "<" };
		private static readonly char[] symbols = new char[] { '^', '>', '_', '<' };
		private static double epsilon = 0.0001;

		private int value;

		/// <summary>
		/// Wraps any value except 1000 into 0..3; for example, -1 becomes 3, 5 becomes 1 and 999
		/// becomes 3.
		/// </summary>
		internal Direction(int value) {
			if (value != 1000) {
				while (value < 0) value += 4;
				while (value > 3) value -= 4;
			}
			this.value = value;
		}

		public static Direction FromInt(int value) {
			if (value != 1000) {
				while (value < 0) value += 4;
				while (value > 3) value -= 4;
			}
			switch (value) {
				case 0: return Up;
				case 1: return Right;
				case 2: return Down;
				case 3: return Left;
				case 1000: return Undefined;
				default:
					throw new Exception(YiY.W<object, object>("Invalid number in direction construction: ", value, 'Ǯ', 505));
			}
		}

		/// <summary>
		/// Accepts the same characters that ToChar produces, plus '+' for Undefined, so ToChar and
		/// FromChar round-trip.
		/// </summary>
		public static Direction FromChar(char symbol) {
			int index;
			switch (symbol) {
				case '+': index = 1000; break;
				case '<': index = 3; break;
				case '>': index = 1; break;
				case '_': index = 2; break;
				case '^': index = 0; break;
				default:
					throw new Exception(YiY.W<object, object>("Direction Constructor: Invalid character: ", symbol, 'Ç', 208));
			}
			return FromInt(index);
		}

		/** The direction after a clockwise turn. */
		public Direction Next {
			get {
				// Undefined does not turn: FromInt(1000) returns Undefined again.
				if (this == Undefined) return FromInt(value);
				int next = value + 1;
				if (next > 3) next = 0;
				return FromInt(next);
			}
		}

		/// <summary>
		/// Applies Next the given number of times, so zero or a negative count returns this
		/// unchanged; for example, Up.Rotate(3) is Left.
		/// </summary>
		public Direction Rotate(int times) {
			if (this == Undefined) return FromInt(value);
			Direction result = this;
			for (int i = 0; i < times; i++) result = result.Next;
			return result;
		}

		/** The direction after a counter-clockwise turn. */
		public Direction Previous {
			get {
				if (this == Undefined) return FromInt(value);
				int previous = value - 1;
				if (previous < 0) previous = 3;
				return FromInt(previous);
			}
		}

		/// <summary>
		/// Applies Previous repeatedly; for example, Up.RotateBack(1) is Left.
		/// </summary>
		public Direction RotateBack(int times) {
			if (this == Undefined) return FromInt(value);
			Direction result = this;
			for (int i = 0; i < times; i++) result = result.Previous;
			return result;
		}

		public Direction Opposite {
			get {
				if (this == Undefined) return Undefined;
				// For example, Left (3) + 2 = 5, which wraps to 1 (Right).
				int opposite = value + 2;
				if (opposite > 3) opposite -= 4;
				return FromInt(opposite);
			}
		}

		public bool IsHorizontal {
			get {
				int v = GetValue();
				return v == 1 || v == 3;
			}
		}

		public bool IsVertical {
			get {
				int v = GetValue();
				return v == 0 || v == 2;
			}
		}

		public bool IsParallel(Direction other) {
			// An even sum means both directions are vertical or both are horizontal; for example,
			// Up + Down = 2 gives true and Up + Right = 1 gives false. Any Undefined pushes the
			// sum to 1000 or more, which gives false.
			int sum = value + other.value;
			return sum < 1000 && sum % 2 == 0;
		}

		public bool Matches(Direction other) {
			// Two Undefined directions do not match each other.
			if (this == Undefined || other == Undefined) return false;
			return value == other.GetValue();
		}

		public int GetValue() {
			return value;
		}

		public int ToInt() {
			return value;
		}

		public char ToChar() {
			if (this == Undefined) return '+';
			return symbols[value];
		}

		public override string ToString() {
			if (this == Undefined) return "+";
			return names[value];
		}

		/// <summary>
		/// The clockwise turn count, e.g. Left to Up is 0-3+4 = 1; a same-direction pair gives 0.
		/// </summary>
		internal int TurnsTo(Direction other) {
			// For example, Up to Left gives 3 - 0 = 3 clockwise turns.
			int turns = other.value - value;
			if (turns == 4) return 0;
			if (turns < 0) turns += 4;
			return turns;
		}
	}
}
