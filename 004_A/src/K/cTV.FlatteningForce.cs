/*
 * Hands result.e2 the node's negated e1() coordinate, scaled by cTb.X(context.h(), exponent). The
 * nested Lsc also passes strength to result.Wh for nodes where hw() holds.
 */
namespace k
{
	internal class cTV : cNi
	{
		public virtual cNf vv(cNl node, cND context, cNA result)
		{
			cNf position = node.h0();
			result.e2(-position.e1() * cTb.X(context.h(), exponent));
			return result;
		}
		public virtual int b()
		{
			return exponent;
		}
		public virtual void a(int value)
		{
			exponent = value;
		}
		private int exponent = 1;
		public cTV() : base()
		{
		}
		/// <summary>
		/// When key1 ^ key2 equals 23, returns whether first and second differ as strings, compared
		/// by value; both must be strings or the casts throw. Each pass also rewrites cxS.IM[268].
		/// </summary>
		internal static bool U<T0, T1>(T1 first, T0 second, char key1, short key2) where T0 : class where T1 : class
		{
			bool result = false;
			int counter = 0;
			int dividend = 0;
			int offset = 0;
			int[] intTable = Nr.T;
			byte[] byteTable = cxS.IM;
			int state = 1;
			while (true)
			{
				switch (state)
				{
					case 0:
						counter++;
						dividend = 380;
						offset = 44;
						// 380 / 4 - 44 is 51, never above 95, so this branch always goes to the
						// return.
						if (95 < dividend / 4 - offset)
						{
							state = 8;
						}
						else
						{
							state = 9;
						}
						break;
					case 2:
						state = byteTable[119] - 244;
						break;
					case 4:
						result = (string) (object) first != (string) (object) second;
						state = 0;
						break;
					case 5:
						result = true;
						state = 0;
						break;
					case 6:
					case 9:
						return result;
					case 7:
					case 8:
						int key = key1 ^ key2;
						cxS.IM[268] = (byte) (cxS.IM[268] * key2 & 94);
						if ((key - 23 ^ counter) == 0)
						{
							state = 4;
						}
						else
						{
							state = intTable[58] - 17692;
						}
						break;
					default:
						counter = 0;
						state = 8;
						break;
				}
			}
		}
		public sealed class Lsc : cTV
		{
			public double a()
			{
				return strength;
			}
			public void a(double value)
			{
				strength = value;
			}
			public override cNf vv(cNl node, cND context, cNA result)
			{
				base.vv(node, context, result);
				if (node.hw())
				{
					result.Wh(strength);
				}
				return result;
			}
			private double strength = 1d;
			public Lsc() : base()
			{
			}
		}
	}
}
