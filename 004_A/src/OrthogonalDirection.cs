using System;
using System.Linq;

/// <summary>
///Enumeration of the directions.
/// </summary>
internal class OrthogonalDirection {
	/// <summary>
	/// Codes count clockwise turns from Up; None uses 1000 so that it is never folded into 0 to 3.
	/// </summary>
	public static readonly OrthogonalDirection Up = new OrthogonalDirection(0);

	public static readonly OrthogonalDirection Right = new OrthogonalDirection(1);

	public static readonly OrthogonalDirection Down = new OrthogonalDirection(2);

	public static readonly OrthogonalDirection Left = new OrthogonalDirection(3);

	public static readonly OrthogonalDirection None = new OrthogonalDirection(1000);

	private static readonly string[] symbols = new string[4] { "^", ">", "_", "<" };

	private static readonly char[] symbolChars = new char[4] { '^', '>', '_', '<' };

	private static double epsilon = 1E-4;

	private int code;

	private OrthogonalDirection(int code) {
		// Brings any code other than 1000 into 0 to 3; for example -1 becomes 3 and 5 becomes 1.
		if (code != 1000) {
			while (code < 0) {
				code += 4;
			}

			while (code > 3) {
				code -= 4;
			}
		}

		this.code = code;
	}

	public static OrthogonalDirection FromAngle(double angle) {
		// The epsilon stops a value just below a whole number from being floored one too low:
		// 0.99995 gives 1 (Right).
		return FromCode(LangSupport.TruncateToInt(Math.Floor(angle + epsilon)));
	}

	/// <summary>
	///Returns the direction for the given code. The argument gives the number of clockwise turns from ''up''. </summary>
	/// <param name="code"> The clockwise direction to ''up''. </param>
	/// <seealso cref="RotateClockwise()"></seealso>
	/// <seealso cref="RotateClockwiseBy(int)"></seealso>
	public static OrthogonalDirection FromCode(int code) {
		if (code != 1000) {
			while (code < 0) {
				code += 4;
			}

			while (code > 3) {
				code -= 4;
			}
		}

		switch (code) {
			case 1000:
				return None;
			case 0:
				return Up;
			case 1:
				return Right;
			case 2:
				return Down;
			case 3:
				return Left;
			default:
				throw new Exception("Invalid number in direction construction: " + code);
		}
	}

	/// <summary>
	///Gets the direction for the given char. 
	/// "^", Up
	/// ">", Right
	/// "_", Down
	/// "<", Left
	/// "+", None
	/// </summary>
	/// <param name="symbol"> The direction. </param>
	/// <returns> The direction for the given char. </returns>
	/// <seealso cref="GetSymbol()"></seealso>
	/// <exception cref="System.Exception"></exception>
	public static OrthogonalDirection FromSymbol(char symbol) {
		var num = -1;
		switch (symbol) {
			case '^':
				num = 0;
				break;
			case '>':
				num = 1;
				break;
			case '_':
				num = 2;
				break;
			case '<':
				num = 3;
				break;
			case '+':
				num = 1000;
				break;
			default:
				throw new Exception("Direction Constructor: Invalid character: " + symbol);
		}

		return FromCode(num);
	}

	/// <summary>
	///Returns this direction turned right (90° in clockwise direction).
	///None stays None.
	/// </summary>
	/// <returns> A direction object representing the clockwise turned direction to this. </returns>
	/// <seealso cref="RotateClockwiseBy(int)"></seealso>
	/// <seealso cref="RotateCounterclockwise()"></seealso>
	public virtual OrthogonalDirection RotateClockwise() {
		if (this == None) {
			return FromCode(code);
		}

		int num = code + 1;
		if (num > 3) {
			num = 0;
		}

		return FromCode(num);
	}

	/// <summary>
	///Returns this direction turned the clockwise direction specified by the argument.
	///None stays None.
	/// </summary>
	/// <param name="times"> number of turns in clockwise direction counted. </param>
	/// <returns> A Direction object representing the turned direction of this. </returns>
	/// <seealso cref="RotateClockwise()"></seealso>
	/// <seealso cref="RotateCounterclockwiseBy(int)"></seealso>
	public virtual OrthogonalDirection RotateClockwiseBy(int times) {
		if (this == None) {
			return FromCode(code);
		}

		var direction = this;
		for (var i = 0; i < times; i++) {
			direction = direction.RotateClockwise();
		}

		return direction;
	}

	/// <summary>
	///Returns this direction turned left (90° in counter clockwise direction) 
	///None stays None.
	/// </summary>
	/// <returns> A direction object representing the counter clockwise turned direction to this. </returns>
	/// <seealso cref="RotateClockwise()"></seealso>
	public virtual OrthogonalDirection RotateCounterclockwise() {
		if (this == None) {
			return FromCode(code);
		}

		int num = code - 1;
		if (num < 0) {
			num = 3;
		}

		return FromCode(num);
	}

	/// <summary>
	///Returns this direction turned the counter clockwise direction specified by the argument.
	///None stays None.
	/// </summary>
	/// <param name="times"> number of turns in counter clockwise direction counted. </param>
	/// <returns> A Direction object representing the turned direction of this. </returns>
	/// <seealso cref="RotateCounterclockwise()"></seealso>
	/// <seealso cref="RotateClockwiseBy(int)"></seealso>
	public virtual OrthogonalDirection RotateCounterclockwiseBy(int times) {
		if (this == None) {
			return FromCode(code);
		}

		var direction = this;
		for (var i = 0; i < times; i++) {
			direction = direction.RotateCounterclockwise();
		}

		return direction;
	}

	/// <summary>
	///Returns the opposite direction (i.e. the one pointing downwards if this Direction
	///was pointing upwards) 
	///except None
	/// </summary>
	/// <returns> A Direction object representing the opposite direction to this. </returns>
	public virtual OrthogonalDirection Opposite() {
		if (this == None) {
			return None;
		}

		var num = code + 2;
		if (num > 3) {
			num -= 4;
		}

		return FromCode(num);
	}

	/// <summary>
	///returns whether direction is horizontal or not.
	/// </summary>
	/// <returns>
	///        true if dir is horizontal, false otherwise </returns>
	public virtual bool IsHorizontal() {
		var result = GetCode();
		return result == 1 || result == 3;
	}

	/// <summary>
	///returns whether direction is vertical or not.
	/// </summary>
	/// <returns>
	///        true if dir is vertical, false otherwise </returns>
	public virtual bool IsVertical() {
		var result = GetCode();
		return result == 0 || result == 2;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///        true if dir is parallel to this, false otherwise </returns>
	public virtual bool IsParallelTo(OrthogonalDirection other) {
		var num = code + other.code;
		// A sum of two codes is even only when both are vertical or both horizontal; any sum with
		// None reaches 1000 or more and gives false.
		return num < 1000 && num % 2 == 0;
	}

	/// <summary>
	///checks whether this direction is equal to dir.
	/// </summary>
	/// <returns>
	///        true if this is equal to dir, false otherwise or if either is None. </returns>
	public virtual bool IsSameDirection(OrthogonalDirection other) {
		if (this != None) {
			return other != None && code == other.GetCode();
		}

		return false;
	}

	/// <summary>
	///Returns the code of this direction: the number of clockwise turns from up
	///(0 to 3), or 1000 for None.
	/// </summary>
	/// <returns> A direction constant for this. </returns>
	public virtual int GetCode() {
		return code;
	}

	/// <summary>
	///May be used to get a numeric representation between 0 and 3 for any 
	///Direction other than None
	/// </summary>
	/// <returns> A direction constant for this. </returns>
	public virtual int GetIndex() {
		return code;
	}

	/// <summary>
	///Returns a char representation of Direction.
	///You'll get either of: {"^", ">", "_", "<"}, "+" for None
	/// </summary>
	/// <returns> A char being a String representation of the direction. </returns>
	public virtual char GetSymbol() {
		if (this == None) {
			return '+';
		}

		return symbolChars[code];
	}

	/// <summary>
	///Returns a String representation of Direction.
	///You'll get either of: {"^", ">", "_", "<"}, "+" for None
	/// </summary>
	/// <returns> A String representation of the direction. </returns>
	public override string ToString() {
		if (this == None) {
			return "+";
		}

		return symbols[code];
	}

	internal virtual int CountTurnsTo(OrthogonalDirection other) {
		var num = other.code - code;
		if (num == 4) {
			return 0;
		}

		// A negative difference is taken modulo 4, so Left to Up gives -3 + 4 = 1.
		if (num < 0) {
			num += 4;
		}

		return num;
	}
}
