/*
 * Applies a scaled push to a layout node, and cuts a substring behind a keyed state loop. vd does
 * nothing unless h6() is nonzero, h9() is not 1, the value cHV.g derives from h6() is nonzero and
 * the h7() direction fails eu(). Only then does it load that direction into result, scale it, and
 * hand it back to the node through b.
 */
using System;

namespace k
{
	internal sealed class cTA : cMG
	{
		/// <summary>
		/// Multiplier for the push; the parameterless constructor sets it to 100.
		/// </summary>
		private double factor;
		internal cTA() : this(100d)
		{
		}
		internal cTA(double value)
		{
			factor = value;
		}
		public double a()
		{
			return factor;
		}
		public void a(double value)
		{
			factor = value;
		}
		public void vd(cNk.LQi node, cND context, cNA result)
		{
			if (node.h6() != 0d)
			{
				if (node.h9() != 1d)
				{
					double length = cHV.g(node.h6(), 'ǭ', 440);
					if (length == 0d)
					{
						return;
					}
					cNf direction = node.h7();
					if (direction.eu())
					{
						return;
					}
					result.vT(direction.ex(), direction.ez(), direction.e1());
					result.Cd();
					// Example: h9() = 0.75, a derived length of 2 and factor 100 give (1 - 0.75) *
					// 2 * 100 = 50.
					result.Wh((1d - node.h9()) * length * factor);
					node.b(result);
					return;
				}
			}
		}
		/// <summary>
		/// When key1 ^ key2 equals 62, text is cast to string and Substring(start, length) is
		/// returned; the loop then passes 248 / 4 - 4 = 58, which is not above 62, so it exits. A
		/// text that is not a string makes the cast throw.
		/// </summary>
		internal static string X<T0>(T0 text, int start, int length, char key1, short key2) where T0 : class
		{
			IConvertible result = null;
			int value = 0;
			int counter = 0;
			int offset = 0;
			byte[] byteTable = cxS.IM;
			char[] charTable = cVO.E;
			char[] otherTable = ckS.IX;
			int state = 1;
			while (true)
			{
				switch (state)
				{
					case 0:
						if (((key1 ^ key2) - 62 ^ counter) == 0)
						{
							state = 10;
						}
						else
						{
							state = charTable[166] - 21004;
						}
						break;
					case 1:
					case 2:
						counter = 0;
						state = 0;
						break;
					case 3:
						return result as string;
					case 4:
						offset = 4;
						if (62 < value / 4 - offset)
						{
							state = 0;
						}
						else
						{
							state = 3;
						}
						break;
					case 6:
						result = null;
						state = otherTable[348] - 28265;
						break;
					case 7:
						counter++;
						value = 248;
						state = 4;
						break;
					case 8:
						state = otherTable[348] - 28265;
						break;
					case 9:
						state = 0;
						break;
					case 10:
						result = ((string) (object) text).Substring(start, length);
						state = 7;
						break;
					default:
						state = byteTable[147] - 202;
						break;
				}
			}
		}
	}
}
