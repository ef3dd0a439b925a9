/*
 * Counts groups of nodes reachable from chosen start nodes by spreading numbered marks through a
 * node-to-int map. Every node starts at -1. Each start that claims at least one unmarked node uses
 * up one mark number. The recursive helper follows components.X(start) and descends only into
 * nodes where components.i holds. A final pass from a null start gathers the remaining reachable
 * nodes under the next number.
 */
namespace l{
	public class FJA : nW {
		private Jg components;
		private dY storage;
		
		public FJA(cA mc):base(mc) {
			storage=new dY();
		}

		public FJA() {
			storage=new dY();
		}
		
		public override bool xV(uM helpMe) {
			return base.xV(helpMe);
		}

        /// <summary>
        /// Returns how many mark numbers were used. Every node must be reset to -1 first, because
        /// the helper treats only negative marks as unvisited.
        /// </summary>
        protected virtual int u(uM helpMe, uc fromInput) {
			uu group=components.E(components.x);
			group.b();
			uY hV=helpMe.OF();
			while (hV.l) {
				fromInput.G(hV.t,-1);
				hV.D();
			}

			int result=0;
			uY xh=group.v();
			while (xh.l) {
				uA node=xh.t;
				if (components.i(node) && components.Q(node).t && components.l(node).t) {
					// The current result is passed as the mark, so numbers run 0, 1, 2 in the
					// order starts claim nodes. A start that reaches only marked nodes leaves
					// result unchanged, and its number is reused.
					if (u((zaldaNia.jalsaTro.Algorithms.Graph)helpMe,node,fromInput,result) > 0) {
						result++;
					}
				}
				xh.D();
			}

			if (u((zaldaNia.jalsaTro.Algorithms.Graph)helpMe,null,fromInput,result) > 0) {
				result++;
			}
			return result;		
		}

		/// <summary>
		/// Marks each unmarked node of components.X(start) with mark and returns how many it
		/// marked, counting recursive finds too. Nodes that are already marked are skipped, so
		/// cycles end.
		/// </summary>
		internal virtual int u(zaldaNia.jalsaTro.Algorithms.Graph helpMe, uA start, uc marks, int mark) {
			int count=0;
			uY vh=components.X(start).v();
			while (vh.l) {
				uA node=vh.t;
				if (marks.V(node) < 0) {
					marks.G(node,mark);
					count++;
					if (components.i(node)) {
						count += u(helpMe,node,marks,mark);
					}
				}
				vh.D();
			}
			return count;
		}
		
		internal static byte l<T0>(T0 hA, int fh, char w, short iW) where T0 : class {
			byte result = default(byte);
			int counter = 0;
			int first;
			int second;
			
			char[] GI = FOh.Q;
			byte[] B = vJ.EZ.EF.YW;
			
			int state = 1;
			while (true) {
				switch (state) {
					case 1:
						counter = 0;
						state = 9;
						break;
					case 9:
						if (((w ^ iW) - 59 ^ counter) == 0) {
							state = 10;
						} else {
							state = 3;
						}
						break;
					case 3:
						result = 29;
						state = GI[328] - 24263;
						break;
					case 10:
						// The cast throws InvalidCastException unless hA is a string, and
						// Convert.ToByte accepts only bases 2, 8, 10 or 16 in fh.
						result = System.Convert.ToByte((string)(object)hA, fh);
						state = B[100] - 197;
						break;
					case 2:
					case 7:
						counter++;
						first = 519;
						second = 125;
						// 519 / 3 - 125 is 48, and 173 < 48 is false, so this state always moves
						// to 6 and returns result.
						if (173 < first / 3 - second) {
							state = GI[45] - 27540;
						} else {
							state = 6;
						}
						break;
					case 6:
					case 8:
						return result;
					case 5:
						state = 9;
						break;
					default:
						state = 1;
						break;
				}
			}
		}
	}
}
