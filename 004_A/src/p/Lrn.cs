/*
 * Treats every node as a point: sizes and offsets are zero, the grid size is 1, and both node
 * checks defer to the model's xt. a8 only stores the model and allocates nothing, so mh has
 * nothing to release. The two static helpers run a table-driven state loop. M can return Math.Log
 * of its value or a fixed constant, and w can return its value lowercased or null, depending on
 * how first and second steer the loop.
 */
using System;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms;

namespace p
{
	internal sealed class Lrn : LiE
	{
		private LyP model;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return true;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a8(LyP a)
		{
			nr.e(this, "Point Node Model !");
			model = a;
		}
		
		public bool ss(nD a)
		{
			return model.xt(a);
		}
		
		public int sP(nD a)
		{
			return 0;
		}
		
		public int sI(nD a)
		{
			return 0;
		}
		
		public bool sh(nD a)
		{
			return model.xt(a);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			return 1d;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 1;
		}
		
		public bool ms()
		{
			return true;
		}
		
		public int sE(nD a)
		{
			return 0;
		}
		
		public int st(nD a)
		{
			return 0;
		}
		
		public void mh()
		{
		}
		
		public Lrn()
		{
		}

		/// <summary>
		/// Starts in state 0, which resets round and moves to state 10. There ((first ^ second) -
		/// 90) ^ round is zero only when first ^ second equals 90 + round. With round 0, first 90
		/// and second 0 go to state 8, which takes Math.Log(value). The other branches read their
		/// next state from the tables, and state 6 returns result.
		/// </summary>
		internal static double M(double value, short first, short second)
		{
			double result = 0d;
			int sum = 0;
			int round = 0;
			int[] firstTable = Uc.OR;
			char[] secondTable = LkT.Tce.OJ;
			int[] thirdTable = Wj.TpG.Oi;
			int state = 0;
			while (true)
			{
				switch (state)
				{
				case 0:
					round = 0;
					state = 10;
					break;
				case 1:
					round++;
					sum = second * second;
					sum = second + sum;
					state = secondTable[189] - 1500;
					break;
				case 2:
					sum = second * second;
					sum = second + sum;
					state = secondTable[189] - 1500;
					break;
				case 3:
				case 9:
				case 11:
					// States 3, 9 and 11 set the constant result, and state 1 then counts another
					// round.
					result = 0.2884497310977539;
					state = 1;
					break;
				case 4:
					// sum is second * second + second, a product of two consecutive integers, so
					// it is even for any second and this check picks state 6. Example: 3 gives 12.
					if (sum % 2 != 0)
					{
						state = thirdTable[91] - 35820;
					}
					else
					{
						state = 6;
					}
					break;
				case 6:
					return result;
				case 7:
					state = thirdTable[123] - 33241;
					break;
				case 8:
					result = Math.Log(value);
					state = secondTable[273] - 42360;
					break;
				case 10:
					if (((first ^ second) - 90 ^ round) == 0)
					{
						state = 8;
					}
					else
					{
						state = firstTable[357] - 62161;
					}
					break;
				default:
					state = 0;
					break;
				}
			}
		}

		/// <summary>
		/// Starts in state 2, which resets round. States 3, 6 and 9 apply the same test as M: when
		/// first ^ second equals 90 + round, state 7 lowercases value, which must then be a string
		/// for the cast to succeed. State 10 counts a round and sets sum to first * first + first.
		/// State 4 sets result to null, and state 1 returns it.
		/// </summary>
		internal static string w<T0>(T0 value, short first, short second) where T0 : class
		{
			object result = null;
			int sum = 0;
			int round = 0;
			int[] firstTable = Uc.OR;
			int[] secondTable = LDi.C;
			int[] thirdTable = Wj.TpG.Oi;
			byte[] fourthTable = LkA.OQ;
			byte[] fifthTable = Fi.UD.OY;
			int state = 2;
			while (true)
			{
				switch (state)
				{
				case 0:
					state = fifthTable[81];
					break;
				case 1:
					return (string)result;
				case 2:
					round = 0;
					state = secondTable[84] - 57979;
					break;
				case 3:
				case 6:
				case 9:
					if (((first ^ second) - 90 ^ round) == 0)
					{
						state = 7;
					}
					else
					{
						state = thirdTable[9] - 51509;
					}
					break;
				case 4:
					result = null;
					state = 10;
					break;
				case 5:
					sum = first + sum;
					state = fourthTable[164] / 4;
					break;
				case 7:
					result = ((string)(object)value).ToLower();
					state = 10;
					break;
				case 8:
					if (sum % 2 != 0)
					{
						state = 9;
					}
					else
					{
						state = firstTable[437] - 31327;
					}
					break;
				case 10:
					round++;
					sum = first * first;
					sum = first + sum;
					state = fourthTable[164] / 4;
					break;
				default:
					state = firstTable[493] - 4672;
					break;
				}
			}
		}
	}
}
