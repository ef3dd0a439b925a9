using System;

using zaldaNia.jalsaTro.Algorithms;
using m;

namespace zaldaNia.jalsaTro.Algorithms.Advanced {

	// The node model of the Kandinsky drawing convention.
	// All nodes have the same size; the node distance and the label space
	// depend on the maximum number of ports on a node side.
	internal sealed class KandinskyNodeModel : eHi {
		
		private eDp diagram;
		// The size of a node in grid units.
		private int nodeSize;
		// A constant to compute the node size.
		private int sizeConstant;
		// Stores the maximum number of ports on a node side.
		private int maxPorts;

		/** Creates a new model whose nodes are sized by the specified constant.
		 * @param size the constant for the width and height of all nodes.
		 */
		public KandinskyNodeModel(int size) {
			this.sizeConstant = size;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9() {
			return false;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a8(eDp x) {

			WJ.Y(this,"Kandinsky Node Model !");
			
			this.diagram = x;
			// Starts at 1, so maxPorts, bg and the label space are at least 1, 2 and 1.
			this.maxPorts = 1;
			
			var db = (TK)x.p();
			var dc = x.p().VD();
			while(dc.Q) {
				WC dd = dc.f;
				if (x.IK(dd)) {
					db.R(dd,sizeConstant*1.5,sizeConstant*1.5);
					int[][] del = x.IS(dd);
					maxPorts = Ji.Sj.J(maxPorts,del[0][0],'ɣ',532);
					maxPorts = Ji.Sj.J(maxPorts,del[1][0],'ʓ',740);
					maxPorts = Ji.Sj.J(maxPorts,del[2][0],'Ƴ',452);
					maxPorts = Ji.Sj.J(maxPorts,del[3][0],'ϴ',899);
					maxPorts = Ji.Sj.J(maxPorts,del[0][2],'\u0254',547);
					maxPorts = Ji.Sj.J(maxPorts,del[1][2],'ς',949);
					maxPorts = Ji.Sj.J(maxPorts,del[2][2],'\u0083',244);
					// Gathers the largest port count found in entries 0 and 2 of all four sides.
					maxPorts = Math.Max(maxPorts,del[3][2]);
				}
				dc.L();
			}
			// Every node has the same size of 2 grid units whatever sizeConstant or the port
			// counts are.
			nodeSize = 2;
		}

		public bool tM(WC n) {
			return diagram.IK(n);
		}
		
		public int tV(WC n) {
			return nodeSize;
		}
		

		public int tW(WC n) {
			return nodeSize;
		}
		

		public bool tu(WC n) {
			return tM(n);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double bg() {
			// Node distance grows with the busiest side: 3 ports give 6.
			return 2*maxPorts;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public int bh() {
			return 2;
		}

		public bool Ft() {
			return true;
		}
		
		public int tK(WC n) {
			return maxPorts;
		}
		
		public int tn(WC n) {
			return maxPorts;
		}

		public void FL() {}

		// Returns the value or its absolute value, depending on the given keys.
		internal static float AbsoluteValue(float value,char key1,char key2) {      
			float result = 0;
			int counter = 0, dividend = 0, subtrahend = 0;
			int[] table1 = xN.Oc.ya;
			char[] table2 = eHz.yh;
			byte[] table3 = eTq.yw;
			int state = 8;
			// The loop ends only through the return in state 2 or 9.
			while (true) {
				switch(state) {
					case 0:
					case 4:
						result = value;  
						state = table1[185]-58762;
						break;
					case 1:
						counter++;
						dividend = 372;
						subtrahend = 8;
						state = 93 < dividend/4-subtrahend ? 7 : 9;
						break;
					case 5:
						state = 93 < dividend/4-subtrahend ? 7 : 9;
						break;
					case 2:
					case 9:
						return result; 
					case 3:
						state = table3[94];
						break;
					case 6:
						result = Math.Abs(value);  
						state = table2[115]-12386;
						break;
					case 7:
						state = (((key1^key2)-81)^counter) == 0 ? 6 : 0;
						break;
					case 8:
						counter = 0;
						state = 7;
						break;
					default:
						state = 8;
						break;
				}
			}
		}
	};
};
