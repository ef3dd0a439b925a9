/*
 * Holds eight values fixed at construction, each read back through its own getter, plus Pick, a
 * state machine that returns either value unchanged or Math.Max(lower, value). Which of the two it
 * returns depends on the two keys and on later states read from character and byte tables.
 */
using System;

namespace p
{
	internal static class LayoutSupport
	{
		internal sealed class Entry
		{
			private readonly Gce first;
			private readonly GQG second;
			private readonly double value1;
			private readonly double value2;
			private readonly double value3;
			private readonly double value4;
			private readonly double value5;
			private readonly double value6;
			public Entry(Gut first, GQG second, double value1, double value2, double value3, double value4, double value5, double value6)
			{
				this.first = first;
				this.second = second;
				this.value1 = value1;
				this.value2 = value2;
				this.value3 = value3;
				this.value4 = value4;
				this.value5 = value5;
				this.value6 = value6;
			}
			public Gce GetFirst()
			{
				return this.first;
			}
			public GQG GetSecond()
			{
				return this.second;
			}
			public double GetValue4()
			{
				return this.value4;
			}
			public double GetValue5()
			{
				return this.value5;
			}
			public double GetValue6()
			{
				return this.value6;
			}
			public double GetValue1()
			{
				return this.value1;
			}
			public double GetValue2()
			{
				return this.value2;
			}
			public double GetValue3()
			{
				return this.value3;
			}
			/// <summary>
			/// Callers in Gfl pass equal keys, for example 547 and 547, which on the first pass
			/// makes the XOR 0 and leads to state 4.
			/// </summary>
			internal static double Pick(double lower, double value, int keyA, short keyB)
			{
				double result = default(double);
				int pass = 0;
				int state = 0;
				char[] table = PR.qv;
				byte[] bytes = fZ.qB;
				char[] chars = Gel.qY;
				char[] moreChars = Ay.qS;
				while (true)
				{
					switch (state)
					{
					case 0:
						pass = 0;
						state = 11;
						break;
					case 11:
						// A zero XOR of both keys and the pass counter takes the Math.Max branch;
						// any other value takes the branch that returns value as given.
						state = ((keyB ^ keyA) ^ pass) == 0 ? 4 : 6;
						break;
					case 6:
						result = value;
						state = bytes[415] - 25;
						break;
					case 4:
					case 9:
						result = Math.Max(lower, value);
						state = chars[8] - 7205;
						break;
					case 1:
						state = moreChars[98] - 44293;
						break;
					case 2:
					case 3:
						return result;
					case 5:
						state = 11;
						break;
					case 8:
					case 10:
						pass++;
						state = table[252] - 57890;
						break;
					default:
						state = 0;
						break;
					}
				}
			}
		}
	}
}
