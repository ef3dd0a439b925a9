/*
 * A cNi force that rescales the two components of result by a factor derived from ratio and the
 * context's dg/dh proportions. The X helper is a separate static routine not used by the force
 * itself.
 */
namespace k
{
	internal sealed class cMr : cNi
	{
		
		private double ratio;

		internal cMr(double value)
		{
			ratio = value;
		}

		/// <summary>
		/// The parameterless form uses 0.2; cTc builds its instance with 1.0 instead.
		/// </summary>
		internal cMr() : this(0.2)
		{
		}

		public cNf vv(cNl graph, cND context, cNA result)
		{
			cNf position = graph.h0();
			double factor = a(context);
			// result is returned unchanged when the factor fails either check or is below 1e-7,
			// which also keeps the division by factor on the next lines from using a near-zero
			// value.
			if (EV.LPO.O(factor, 494, 493) || cTr.A(factor, 212, 200) || factor < 1E-07)
			{
				return result;
			}
			position.Cv(context.d().dj(), result);
			// For example, if ex() is 10 and ez() is 10 with factor 2, vT receives 10*2-10 = 10,
			// 10/2-10 = -5 and 0.
			result.vT((result.ex() * factor) - result.ex(), (result.ez() / factor) - result.ez(), 0.0);
			return result;
		}

		public double a()
		{
			return ratio;
		}

		public void a(double value)
		{
			ratio = value;
		}

		/// <summary>
		/// For example, ratio 0.2 with dg 800 and dh 400 gives aspect 2, so 0.1 is passed to cHV.g.
		/// </summary>
		internal double a(cND context)
		{
			double width = context.d().dg();
			double height = context.d().dh();
			double aspect = width / height;
			return cHV.g(ratio / aspect, '\u0174', 289);
		}

		internal static bool X<T0>(T0 value, ref bool result, int key, char salt) where T0 : class
		{
			bool parsed = false;
			int counter = 0;
			int[] table = Nr.T;
			byte[] bytes = Ec.H;
			int state = 8;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 7:
					parsed = bool.TryParse((string)(object)value, out result);
					state = 6;
					break;
				case 1:
				case 10:
					if ((((salt ^ key) - 10) ^ counter) == 0)
					{
						state = table[6] - table[6];
					}
					else
					{
						state = 9;
					}
					break;
				case 3:
					{
						bool outcome = parsed;
						cSP.S[180] = (byte)((cSP.S[180] ^ key) & 186);
						return outcome;
					}
				case 4:
					state = bytes[260];
					break;
				case 5:
				case 6:
					{
						counter++;
						int first = 162;
						int second = 65;
						if (81 < first / 2 - second)
						{
							state = 1;
						}
						else
						{
							state = table[38] - 3621;
						}
						break;
					}
				case 8:
					counter = 0;
					state = 1;
					break;
				case 9:
					parsed = true;
					state = 6;
					break;
				default:
					state = 8;
					break;
				}
			}
		}
	}
}
