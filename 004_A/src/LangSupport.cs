/*
 * Static helpers for array construction, string and numeric conversion, bit counting, saturating
 * rounding and truncation, monitor calls and a seeded random source. Most methods are thin
 * wrappers over .NET calls. The numeric ones map NaN and out-of-range inputs to fixed results
 * instead of relying on the runtime's conversion. The static constructor records a start time in
 * milliseconds and starts a stopwatch before the class is first used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

#pragma warning disable 1591

internal static class LangSupport
{
	private static readonly long startTimeMillis;
	private static readonly Stopwatch stopwatch;

	/// <summary>
	/// Builds an array of outerLength arrays, each holding innerLength elements, and allocates
	/// every inner array so no slot is null: (int, 2, 3) gives an int[][] of two int[3].
	/// </summary>
	public static Array NewJaggedArray(Type elementType, int outerLength, int innerLength)
	{
		Array array = Array.CreateInstance(elementType.MakeArrayType(), outerLength);
		for (int i = 0; i < array.Length; i++)
		{
			array.SetValue(Array.CreateInstance(elementType, innerLength), i);
		}
		return array;
	}

	/// <summary>
	/// Same idea one level deeper: each outer slot is filled with a fully allocated two-level
	/// jagged array from NewJaggedArray.
	/// </summary>
	public static Array NewJaggedArray3D(Type elementType, int outerLength, int middleLength, int innerLength)
	{
		Array array = Array.CreateInstance(elementType.MakeArrayType().MakeArrayType(), outerLength);
		for (int i = 0; i < array.Length; i++)
		{
			array.SetValue(LangSupport.NewJaggedArray(elementType, middleLength, innerLength), i);
		}
		return array;
	}

	public static Array NewArray(Type elementType, int length)
	{
		return Array.CreateInstance(elementType, length);
	}

	/// <summary>
	/// Builds one level of a jagged array with lengths.Length levels; the element type at this
	/// level is elementType wrapped once per deeper level. For int with lengths {2, 3} at level 0,
	/// type becomes int[], so a two-slot int[][] is created and each slot is filled with an int[3]
	/// by the recursive call. At least one length is needed.
	/// </summary>
	private static Array NewMultiArrayLevel(Type elementType, int[] lengths, int level)
	{
		if (level == lengths.Length - 1)
		{
			return Array.CreateInstance(elementType, lengths[level]);
		}
		Type type = elementType;
		for (int i = level; i < lengths.Length - 1; i++)
		{
			type = type.MakeArrayType();
		}
		Array array = Array.CreateInstance(type, lengths[level]);
		for (int j = 0; j < array.Length; j++)
		{
			array.SetValue(LangSupport.NewMultiArrayLevel(elementType, lengths, level + 1), j);
		}
		return array;
	}

	public static Array NewMultiArray(Type elementType, params int[] lengths)
	{
		return LangSupport.NewMultiArrayLevel(elementType, lengths, 0);
	}

	/// <summary>
	/// Returns the same constant on every call rather than reading the clock.
	/// </summary>
	public static long GetFixedTimeMillis()
	{
		return 1577402794000L;
	}

	public static string SubstringFrom(string text, int startIndex)
	{
		return text.Substring(startIndex);
	}

	/// <summary>
	/// endIndex is exclusive: ("hello", 1, 3) returns "el".
	/// </summary>
	public static string SubstringBetween(string text, int startIndex, int endIndex)
	{
		return text.Substring(startIndex, endIndex - startIndex);
	}

	public static string NewStringFromChars(char[] chars, int offset, int count)
	{
		return new string(chars, offset, count);
	}

	/// <summary>
	/// A null value yields the text "null" rather than a null reference.
	/// </summary>
	public static string ToStringOrNull(object value)
	{
		if (value != null)
		{
			return value.ToString();
		}
		return "null";
	}

	/// <summary>
	/// Digits below 10 map to '0' through '9' and the rest to lowercase letters from 'a', so digit
	/// 11 in radix 16 gives 'b'. An invalid radix, or a digit outside 0 to radix − 1, yields the
	/// null character.
	/// </summary>
	public static char DigitToChar(int digit, int radix)
	{
		if (2 <= radix && radix <= 36 && 0 <= digit && digit < radix)
		{
			return (char)((digit < 10) ? (digit + 48) : (digit + 97 - 10));
		}
		return '\0';
	}

	/// <summary>
	/// These IConvertible wrappers pass a null format provider, so string inputs are parsed with
	/// the current culture.
	/// </summary>
	public static bool ConvertToBoolean(IConvertible value)
	{
		return value.ToBoolean(null);
	}

	public static char ConvertToChar(IConvertible value)
	{
		return value.ToChar(null);
	}

	public static float ConvertToSingle(IConvertible value)
	{
		return value.ToSingle(null);
	}

	public static double ConvertToDouble(IConvertible value)
	{
		return value.ToDouble(null);
	}

	public static sbyte ConvertToSByte(IConvertible value)
	{
		return value.ToSByte(null);
	}

	public static byte ConvertToByte(IConvertible value)
	{
		return value.ToByte(null);
	}

	public static short ConvertToInt16(IConvertible value)
	{
		return value.ToInt16(null);
	}

	public static int ConvertToInt32(IConvertible value)
	{
		return value.ToInt32(null);
	}

	public static long ConvertToInt64(IConvertible value)
	{
		return value.ToInt64(null);
	}

	/// <summary>
	/// Values that fit in a long parse directly from their text. Anything that fails to parse is
	/// treated as out of range and clamped by its sign to long.MaxValue or long.MinValue.
	/// </summary>
	public static long ToLongClamped(LargeInteger value)
	{
		long result;
		if (long.TryParse(value.ToString(), out result))
		{
			return result;
		}
		if (value.Signum() >= 0)
		{
			return 9223372036854775807L;
		}
		return -9223372036854775808L;
	}

	/// <summary>
	/// Counts set bits without a loop by adding neighbouring counts into 2-, 4- and 8-bit fields,
	/// then folding the byte sums together; the final mask keeps the total of 0 to 32. The masks
	/// also drop bits copied in by the arithmetic shifts, so negative inputs count correctly: −1
	/// gives 32.
	/// </summary>
	public static int BitCount(int value)
	{
		value -= (value >> 1) & 1431655765;
		value = (value & 858993459) + ((value >> 2) & 858993459);
		value = ((value >> 4) + value) & 252645135;
		value += value >> 8;
		value += value >> 16;
		return value & 63;
	}

	/// <summary>
	/// Copies the highest set bit into every lower position, then counts the zero bits left above
	/// it: 1 gives 31, 0 gives 32, and any negative value gives 0.
	/// </summary>
	public static int NumberOfLeadingZeros(int value)
	{
		value |= value >> 1;
		value |= value >> 2;
		value |= value >> 4;
		value |= value >> 8;
		value |= value >> 16;
		return LangSupport.BitCount(~value);
	}

	/// <summary>
	/// value &amp; −value isolates the lowest set bit, and subtracting 1 turns it into a run of
	/// ones below it: 8 gives 7, which has three bits, so 3. An input of 0 gives −1 and thus 32.
	/// </summary>
	public static int NumberOfTrailingZeros(int value)
	{
		return LangSupport.BitCount((value & -value) - 1);
	}

	/// <summary>
	/// Sums bit counts into 2- and 4-bit fields across 64 bits, adds the upper and lower halves
	/// into one int, then finishes the fold in 32-bit arithmetic.
	/// </summary>
	public static int BitCount(long value)
	{
		value = (value & 6148914691236517205L) + ((value >> 1) & 6148914691236517205L);
		value = (value & 3689348814741910323L) + ((value >> 2) & 3689348814741910323L);
		int count = (int)((long)((ulong)value >> 32) + value);
		count = (count & 252645135) + ((count >> 4) & 252645135);
		count = (count & 16711935) + ((count >> 8) & 16711935);
		count = (count & 65535) + ((count >> 16) & 65535);
		return count;
	}

	/// <summary>
	/// 64-bit form of the same smear-and-count method; 0 gives 64.
	/// </summary>
	public static int NumberOfLeadingZeros(long value)
	{
		value |= value >> 1;
		value |= value >> 2;
		value |= value >> 4;
		value |= value >> 8;
		value |= value >> 16;
		value |= value >> 32;
		return LangSupport.BitCount(~value);
	}

	public static int NumberOfTrailingZeros(long value)
	{
		return LangSupport.BitCount((value & -value) - 1L);
	}

	public static double LongBitsToDouble(long bits)
	{
		return BitConverter.Int64BitsToDouble(bits);
	}

	public static long DoubleToLongBits(double value)
	{
		return BitConverter.DoubleToInt64Bits(value);
	}

	/// <summary>
	/// GetBytes and ToInt32 use the same byte order, so the result carries the float's raw bit
	/// pattern.
	/// </summary>
	public static int FloatToIntBits(float value)
	{
		return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
	}

	public static double NextDouble()
	{
		// Draws from a single generator created with seed 42.
		return LangSupport.random.NextDouble();
	}

	public static double RoundToEven(double value)
	{
		// Midpoints go to the even neighbour: 2.5 gives 2 and 3.5 gives 4.
		return Math.Round(value, MidpointRounding.ToEven);
	}

	public static string ConcatStrings(string first, string second)
	{
		return string.Concat(first, second);
	}

	public static bool EqualsIgnoreCase(string first, string second)
	{
		// first must not be null; case is ignored under invariant-culture rules.
		return first.Equals(second, StringComparison.InvariantCultureIgnoreCase);
	}

	public static string[] RegexSplit(string input, string pattern)
	{
		// A new Regex is built from pattern on every call.
		Regex regex = new Regex(pattern);
		return regex.Split(input);
	}

	public static void PrintStackTrace(Exception exception)
	{
		Console.WriteLine(exception.StackTrace);
	}

	public static void PrintStackTrace(Exception exception, TextWriter writer)
	{
		writer.WriteLine(exception.StackTrace);
	}

	public static void Sleep(long milliseconds)
	{
		Thread.Sleep((int)milliseconds);
	}

	public static bool AlwaysFalse()
	{
		return false;
	}

	public static void DoNothing()
	{
	}

	public static void NotifyAll(object monitor)
	{
		// Monitor.PulseAll, and Monitor.Wait below, require the caller to hold the lock on
		// monitor.
		Monitor.PulseAll(monitor);
	}

	public static void WaitOn(object monitor)
	{
		Monitor.Wait(monitor);
	}

	/// <summary>
	/// Rounds half up through Floor(value + 0.5), so 2.5 gives 3 and −2.5 gives −2. NaN gives 0,
	/// and results beyond the long range saturate at its limits.
	/// </summary>
	public static long RoundToLong(double value)
	{
		double rounded = Math.Floor(value + 0.5);
		if (double.IsNaN(rounded))
		{
			return 0L;
		}
		if (rounded >= 9.2233720368547758E+18)
		{
			return 9223372036854775807L;
		}
		if (rounded <= -9.2233720368547758E+18)
		{
			return -9223372036854775808L;
		}
		return (long)rounded;
	}

	public static int RoundToInt(float value)
	{
		// Same half-up rule in double precision with int limits: 1.5f gives 2, and NaN gives 0.
		double rounded = Math.Floor((double)(value + 0.5f));
		if (double.IsNaN(rounded))
		{
			return 0;
		}
		if (rounded >= 2147483647.0)
		{
			return int.MaxValue;
		}
		if (rounded <= -2147483648.0)
		{
			return int.MinValue;
		}
		return (int)rounded;
	}

	/// <summary>
	/// These overloads map NaN to 0, saturate at the target type's limits and otherwise truncate
	/// toward zero, so 3.9 gives 3 and −3.9 gives −3.
	/// </summary>
	public static long TruncateToLong(double value)
	{
		if (double.IsNaN(value))
		{
			return 0L;
		}
		if (value >= 9.2233720368547758E+18)
		{
			return 9223372036854775807L;
		}
		if (value <= -9.2233720368547758E+18)
		{
			return -9223372036854775808L;
		}
		return (long)value;
	}

	public static long TruncateToLong(float value)
	{
		if (float.IsNaN(value))
		{
			return 0L;
		}
		if (value >= 9.223372E+18f)
		{
			return 9223372036854775807L;
		}
		if (value <= -9.223372E+18f)
		{
			return -9223372036854775808L;
		}
		return (long)value;
	}

	public static sbyte TruncateToSByte(double value)
	{
		if (double.IsNaN(value))
		{
			return 0;
		}
		if (value >= 127)
		{
			return 127;
		}
		if (value <= -128)
		{
			return -128;
		}
		return (sbyte)value;
	}

	public static sbyte TruncateToSByte(float value)
	{
		if (float.IsNaN(value))
		{
			return 0;
		}
		if (value >= 127)
		{
			return 127;
		}
		if (value <= -128)
		{
			return -128;
		}
		return (sbyte)value;

	}

	/// <summary>
	/// HashMap computes its thresholds through these: 16 × 0.75 = 12.0 gives 12.
	/// </summary>
	public static int TruncateToInt(double value)
	{
		if (double.IsNaN(value))
		{
			return 0;
		}
		if (value >= 2147483647.0)
		{
			return int.MaxValue;
		}
		if (value <= -2147483648.0)
		{
			return int.MinValue;
		}
		return (int)value;
	}

	public static int TruncateToInt(float value)
	{
		if (float.IsNaN(value))
		{
			return 0;
		}
		if (value >= 2147483648f)
		{
			return int.MaxValue;
		}
		if (value <= -2147483648f)
		{
			return int.MinValue;
		}
		return (int)value;
	}

	public static zaldaNia.Algorithms.Geometry.Insets ToInsets(object value)
	{
		// A value of any other non-null type throws InvalidCastException.
		return (zaldaNia.Algorithms.Geometry.Insets)value;
	}

	#region private fields
	/// <summary>
	/// Offset and divisor the static constructor uses to turn DateTime ticks into the millisecond
	/// count stored in startTimeMillis.
	/// </summary>
	private static long epochOffsetMillis = 62135604000000L;
	private static long ticksPerMillisecond = 10000L;
	private static global::LcgRandom random = new global::LcgRandom(42L);

	/// <summary>
	/// Runs once before the class is first used. It converts the current time to UTC, divides its
	/// ticks into milliseconds, subtracts epochOffsetMillis, then starts the stopwatch.
	/// </summary>
	static LangSupport()
	{
		DateTime dateTime = DateTime.Now;
		dateTime = dateTime.ToUniversalTime();
		LangSupport.startTimeMillis = dateTime.Ticks / LangSupport.ticksPerMillisecond - LangSupport.epochOffsetMillis;
		LangSupport.stopwatch = Stopwatch.StartNew();
	}
	#endregion
}
