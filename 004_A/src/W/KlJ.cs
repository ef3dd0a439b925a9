/*
 * Runs an optional core layout M and then a wrapped ru stage on the same graph; A and B read and
 * write the w and M values of a private ru instance instead of fields of their own.
 */
using System;

namespace W
{
	public class KlJ:iY
	{
		private ru p;
		
		public KlJ():this(new wB())
		{
		}
		
		/// <summary>
		/// p must exist before B is assigned, because B's setter writes into p.
		/// </summary>
		public KlJ(Hc layout)
		{
			p = new ru();
			B = layout;
		}
		
		public virtual Tu A
		{
			get
			{
				return p.w;
			}
			
			set
			{
				p.w = value;
			}
			
		}
		
		public virtual Hc B
		{
			get
			{
				return p.M;
			}
			
			set
			{
				p.M = value;
			}
			
		}
		
		public override bool HU(sv pGraph)
		{
			// A graph is accepted only when it is non-null, B is set and M, if present, accepts
			// it; a null M passes.
			return !(pGraph == null || (M != null && !M.HU(pGraph)) || B == null);
		}
		
		/// <summary> Runs the core layout algorithm, if any, and then the wrapped stage. </summary>
		public override void Hf(sv graph)
		{
			// The core layout runs before p, so p works on the graph as M left it.
			Hc layout = M;
			if (layout != null)
			{
				layout.Hf(graph);
			}
			p.Hf(graph);
		}
		
		internal static string r<T0, T1>(T0 first, T1 second, short seed, char key)
		{
			System.ICloneable result = null;
			byte[] byteTable = KBH.vc;
			char[] charTable = Kew.oR;
			byte[] offsetTable = KMs.OSR.oB;
			byte[] stateTable = Mz.oX;
			int[] intTable = KcM.OnJ.W;
			int counter = 0;
			int state = 4;
			
			while (true)
			{
				switch (state)
				{
					case 0:
						state = ((key ^ seed) - 93 ^ counter) == 0 ? offsetTable[60] : 3;
						break;
					
					case 1:
					case 5:
					case 6:
						counter++;
						state = 10;
						break;
					
					case 2:
						state = 0;
						break;
					
					case 3:
						result = null;
						state = stateTable[123];
						break;
					
					case 4:
						counter = 0;
						KM.OX.cy[261] = KBH.vc[80];
						state = charTable[65] - 3948;
						break;
					
					case 8:
						state = stateTable[123];
						break;
					
					case 9:
						result = string.Concat((object) first, (object) second);
						state = intTable[51] - 32999;
						break;
					
					case 10:
						return result as string;
					
					default:
						state = byteTable[96] - 101;
						break;
				}
			}
		}
	}
}
