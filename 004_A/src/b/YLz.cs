/*
 * Feature that, after the base checks, sets context.D to false and registers a new Fne through
 * context.b.
 */
using System;

namespace b
{
	sealed internal class YLz : YLt
	{
		/// <summary>
		/// Calling the base first lets the duplicate check throw before the context is changed, so
		/// a rejected second YLz leaves the context untouched.
		/// </summary>
		public override void fG(YbV context)
		{
			base.fG(context);
			context.D = false;
			context.b((Ybj) new YLz.Fne());
		}

		/// <summary>
		/// The Ybj handed to the context; apart from the static V helper it has only a
		/// parameterless constructor.
		/// </summary>
		sealed internal class Fne : Ybj
		{
			public Fne()
			{
			}

			internal static string V<T0>(T0 text, int start, int length, short first, short second) where T0 : class
			{
				System.IComparable<string> result = null;
				int counter = 0;
				int lower, upper;
				byte[] table1 = Ma.pY;
				char[] table2 = Mq.Y;
				char[] table3 = Yq.pk;
				byte[] table4 = pV.mT.lD;
				byte[] table5 = YOL.F;
				int[] table6 = YRp.FSP.pq;
				int state = 0;
				while (true)
				{
					switch (state)
					{
					case 1:
						result = ((string) (object) text).Substring(start, length);
						state = table3[107] - 49999;
						break;
					case 3:
						return result as string;
					case 4:
						state = 11;
						break;
					case 5:
						counter++;
						lower = 318;
						upper = 688;
						state = 4128 > upper - lower * 6 ? table5[19] : table4[336] - table4[141];
						break;
					case 6:
						result = null;
						state = 5;
						break;
					case 9:
					case 10:
						state = table6[439] - 37864;
						break;
					case 11:
						int combined = first ^ second;
						int offset = 126;
						bW.JO.pC[317] = (byte) (bW.JO.pC[317] - first & 73);
						state = (combined - offset ^ counter) == 0 ? 1 : table2[54] - 63636;
						break;
					default:
						counter = 0;
						state = table1[32] - 156;
						break;
					}
				}
			}
		}

		public YLz()
		{
		}
	}

}
