/*
 * Defines an IComparer whose equality is based on a map and a mode, together with static helpers
 * that turn a point into a small sort value. The helpers pick a formula by whether the G, d or J
 * flag of a side object is set. T and g test these flags in different orders and flip the sign of
 * the y term, so one point gets opposite orderings under the two helpers. Equals and GetHashCode
 * treat comparers as equal when they hold the same map and mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace p
{
	internal sealed partial class Lnv : IComparer
	{

		protected ny e;

		protected sbyte X;

		public Lnv(ny map, sbyte mode)
		{
			e = map;
			X = mode;
		}

		/// <summary>
		/// A null side gives 0; otherwise the first set flag picks the formula. For example, G with
		/// y = 500 gives 0.1 - 0.05 = 0.05, d with y = 500 gives -0.05, J with x = 200 gives -0.32,
		/// and no flag gives x / 10000.
		/// </summary>
		public static double T(Dn side, Ly point)
		{
			double x, y;
			if (null == side)
			{
				return 0;
			}
			x = point.V;
			y = point.bi;
			if (side.G)
			{
				return (0.1 - y / 10000.0);
			}
			if (side.d)
			{
				return -0.1 + y / 10000.0;
			}
			if (side.J)
			{
				return (-0.3 - x / 10000.0);
			}

			return (x / 10000.0);
		}



		/// <summary>
		/// Unlike T, J is tested before d, and the y term is added under G and subtracted under d:
		/// with y = 500, G gives 0.15 and d gives -0.15.
		/// </summary>
		public static double g(Dn side, Ly point)
		{
			double x, y;
			if (null == side)
			{
				return 0;
			}
			x = point.V;
			y = point.bi;
			if (side.G)
			{
				return (0.1 + y / 10000.0);
			}
			if (side.J)
			{
				return (-0.3 - x / 10000.0);
			}
			if (side.d)
			{
				return -0.1 - y / 10000.0;
			}
			return (x / 10000.0);
		}



		public override bool Equals(object other)
		{
			return (this == other) || (other is Lnv) && e == ((Lnv)other).e && X == ((Lnv)other).X;
		}


		/// <summary>
		/// A null map contributes 0, so a null map with mode 2 hashes to 2; otherwise the hash is
		/// 31 times the yU.R result plus the mode, matching the fields Equals compares.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = ((null != e) ? yU.R<object>(e, 902, 'Φ') : 0);
			hashCode = 31 * hashCode + X;
			return hashCode;
		}


		internal static string V(double value, short key, int salt)
		{
			IEnumerable<char> text = null;
			byte[] table = LLy.D;
			byte[] offsets = LkA.OQ;
			for (int counter = 0, state = 3;;)
			{
				switch (state)
				{
				case 0:
				case 10:
					state = 6;
					continue;
				case 1:
					state = table[100];
					continue;
				case 2:
					state = offsets[85] - 57;
					continue;
				case 4:
					return text as string;
				case 5:
					switch ((key ^ salt) - 84 ^ counter)
					{
					case 0:
						state = 8;
						break;
					default:
						state = 11;
						break;
					}
					continue;
				case 6:
					counter++;
					state = ((key * key + key) % 2 != 0) ? 1 : 4;
					continue;
				case 8:
					text = Convert.ToString(value);
					state = 6;
					continue;
				case 11:
					text = null;
					state = 6;
					continue;
				}
				counter = 0;
				state = 5;
			}
		}

		internal static Type p<Te>(Te type, short key, int salt) where Te : Type
		{
			object result = null;
			int[] offsets = Wj.TpG.Oi;
			byte[] lowTable = Lkc.Oh;
			byte[] highTable = LSW.On;
			for (int counter = 0, state = 0;;)
			{
				switch (state)
				{
				case 1:
				case 10:
					state = ((key ^ salt) - 84 ^ counter) == 0
						? 2
						: offsets[21] - 6851;
					continue;
				case 2:
				case 4:
					result = type.GetGenericTypeDefinition();
					state = 3;
					continue;
				case 3:
					counter++;
					state = ((key * key + key) % 2 != 0) ? lowTable[38] : (int)((uint)highTable[515] - (uint)highTable[67]);
					continue;
				case 5:
					state = 10;
					continue;
				case 6:
				case 8:
					Type found = result as Type;
					LLy.D[294] = (byte)((LLy.D[294] ^ LDi.C[193]) & 52);
					return found;
				case 7:
					state = offsets[0] - 1621;
					continue;
				case 9:
					result = typeof(LTB.TFA);
					state = 3;
					continue;
				}
				counter = 0;
				state = 10;
			}
		}
	}
}
