/*
 * Maps Fn keys to values in a Yg: xU accepts only Fn keys, l stores an entry and U reads one. N is
 * a separate helper that steps a small state machine and may write value to writer.
 */
using System.IO;

namespace l
{
	internal sealed class Fvd : Yu
	{
		
		private Yg map;
		
		public Fvd()
		{
			map = new Yg();
		}
		
		override public bool xU(object key)
		{
			if (key is Fn)
			{
				
				return true;
			}
			
			return false;
		}
		
		override public object U(object key)
		{
			return map.xq(key);
		}
		
		public void l(Fn key, object value)
		{
			map.W(key, value);
		}
		
		/// <summary>
		/// Each next state is a shared static table entry minus a constant, so which states run,
		/// and whether value is written, depends on those tables; states 4, 8 and 9 write value and
		/// state 7 returns.
		/// </summary>
		internal static void N<T0, T1>(T0 writer, T1 value, int seed, short salt) where T0 : TextWriter
		{
			int round = 0, mix = 0;
			int state;
			int[] firstTable = FcO.I;
			byte[] secondTable = Fvl.WL;
			char[] thirdTable = Fci.C;
			int[] fourthTable = rW.FN.WS;
			state = 1;
			
			while (true)
			{
				switch (state)
				{
					case 0:
					case 2:
						break;
					case 3:
						state = 0;
						continue;
					case 4:
					case 8:
					case 9:
						writer.WriteLine((object) value);
						break;
					case 5:
						if (((seed ^ salt) - 110 ^ round) == 0)
						{
							state = thirdTable[255] - 8950;
						}
						else
						{
							state = secondTable[529] - 196;
						}
						continue;
					case 6:
						state = (mix % 2 != 0) ? 5 : 7;
						continue;
					case 7:
						return ;
					default:
						round = 0;
						state = firstTable[173] - 44126;
						continue;
				}
				
				round++;
				mix = salt * salt;
				mix = salt + mix;
				state = fourthTable[121] - 28719;
			}
		}
	}
}
