/*
 * Represents Up, Right, Down and Left as indices 0 to 3 and Undefined as 1000. FromInt and
 * FromChar hand out shared static instances, which is why the == checks against Undefined work.
 * Rotation, Opposite and turn counting wrap modulo four, and every rotation and Opposite maps
 * Undefined to Undefined.
 */
namespace T
{
	/// <summary>
	/// One of the four compass directions or the undefined direction.
	/// </summary>
	internal sealed class Direction
	{
		private int index;

		/// <summary>
		/// Any value other than 1000 is folded into the range 0 to 3; for example, -1 becomes 3 and
		/// 6 becomes 2.
		/// </summary>
		internal Direction(int value)
		{
			if (value != 1000)
			{
				while (value < 0)
				{
					value += 4;
				}
				while (value > 3)
				{
					value -= 4;
				}
			}
			index = value;
		}

		public static Direction FromInt(int value)
		{
			if (value != 1000)
			{
				while (value < 0)
				{
					value += 4;
				}
				while (value > 3)
				{
					value -= 4;
				}
			}
			// After folding, 0 to 3 return the shared instances and 1000 returns Undefined, so
			// FromInt(5) returns Right.
			switch (value)
			{
				case 0:
					return Up;
				case 1:
					return Right;
				case 2:
					return Down;
				case 3:
					return Left;
				default:
					if (value == 1000)
					{
						return Undefined;
					}
					throw new System.Exception(Di.b<object, object>("Invalid number in direction construction: ", (object)value, 'Ń', 339));
			}
		}

		/// <summary>
		/// Unlisted characters throw. The mapping matches the symbols table, with '+' standing for
		/// Undefined.
		/// </summary>
		public static Direction FromChar(char value)
		{
			int number = -1;
			switch (value)
			{
				case '+':
					number = 1000;
					break;
				case '<':
					number = 3;
					break;
				case '>':
					number = 1;
					break;
				case '_':
					number = 2;
					break;
				case '^':
					number = 0;
					break;
				default:
					throw new System.Exception(Di.b<object, object>("Direction Constructor: Invalid character: ", (object)value, '£', 179));
			}
			return FromInt(number);
		}

		public Direction Clockwise
		{
			get
			{
				if (this == Undefined)
				{
					return FromInt(index);
				}
				// Wraps Left (3) around to Up (0).
				int next = index + 1;
				if (next > 3)
				{
					next = 0;
				}
				return FromInt(next);
			}
		}

		public Direction RotateClockwise(int times)
		{
			if (this == Undefined)
			{
				return FromInt(index);
			}
			Direction result = this;
			// A zero or negative count returns this unchanged; for example, Left rotated twice
			// gives Right.
			for (int i = 0; i < times; i++)
			{
				result = result.Clockwise;
			}
			return result;
		}

		public Direction CounterClockwise
		{
			get
			{
				if (this == Undefined)
				{
					return FromInt(index);
				}
				int previous = index - 1;
				if (previous < 0)
				{
					previous = 3;
				}
				return FromInt(previous);
			}
		}

		public Direction RotateCounterClockwise(int times)
		{
			if (this == Undefined)
			{
				return FromInt(index);
			}
			Direction result = this;
			for (int i = 0; i < times; i++)
			{
				result = result.CounterClockwise;
			}
			return result;
		}

		public Direction Opposite
		{
			get
			{
				if (this == Undefined)
				{
					return Undefined;
				}
				// Up (0) gives 2, which is Down; Left (3) gives 5, which is folded to 1, Right.
				int opposite = index + 2;
				if (opposite > 3)
				{
					opposite -= 4;
				}
				return FromInt(opposite);
			}
		}

		public bool IsHorizontal
		{
			get
			{
				int value = GetIndex();
				return value == 1 || value == 3;
			}
		}

		public bool IsVertical
		{
			get
			{
				int value = GetIndex();
				return value == 0 || value == 2;
			}
		}

		public bool IsParallel(Direction other)
		{
			// Indices on the same axis sum to an even number: Up plus Down is 2, while Up plus
			// Right is 1. Any sum involving Undefined is at least 1000 and returns false.
			int sum = index + other.index;
			return sum < 1000 && sum % 2 == 0;
		}

		public bool SameAs(Direction other)
		{
			// Undefined is never the same as any direction, itself included.
			if (this == Undefined || other == Undefined)
			{
				return false;
			}
			return index == other.GetIndex();
		}

		public int GetIndex()
		{
			return index;
		}

		public int ToInt()
		{
			return index;
		}

		public char ToChar()
		{
			if (this == Undefined)
			{
				return '+';
			}
			// index is 0 to 3 here, matching the four table entries.
			return symbols[index];
		}

		public override string ToString()
		{
			if (this == Undefined)
			{
				return "+";
			}
			return names[index];
		}

		/// <summary>
		/// A difference of 0 counts as zero turns, so the same direction returns 0.
		/// Example: Left(3) to Up(0) gives -3, then +4 = 1 turn.
		/// </summary>
		internal int ClockwiseTurns(Direction other)
		{
			int turns = other.index - index;
			if (turns == 4)
			{
				turns = 0;
			}
			else if (turns < 0)
			{
				turns += 4;
			}
			return turns;
		}

		/// <summary>
		/// FromInt returns these five instances. A Direction made directly with the constructor is
		/// a separate object, so == against these is false, while SameAs compares indices.
		/// </summary>
		public static readonly Direction Up = new Direction(0);
		public static readonly Direction Right = new Direction(1);
		public static readonly Direction Down = new Direction(2);
		public static readonly Direction Left = new Direction(3);
		public static readonly Direction Undefined = new Direction(1000);
		private static readonly string[] names = new string[]{"^", ">", "_", "<"};
		private static readonly char[] symbols = new char[]{'^', '>', '_', '<'};
		private static double epsilon = 0.0001;
	}
}
