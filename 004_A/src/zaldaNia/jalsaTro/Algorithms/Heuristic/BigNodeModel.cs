/*
 * Gives every node that passes the diagram's IK check its own size in grid units, taken from four
 * counts the diagram reports for that node. a8 must run first. It stores one
 * BigNodeModel_Dimension per such node in a node map and sets the node's layout size from it. tV
 * and tW then read width and height back from that map, and FL hands the map back to the graph.
 */
using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {
	// A node model where each node gets its own size in grid units.
	internal sealed class BigNodeModel : eHi {
	
		private eDp diagram;
		
		private WR sizes;
		
		int gridSize;
		

		public BigNodeModel(int gridSize) {	
			this.gridSize = gridSize;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a8(eDp model) {
			
			WJ.Y(this, "Big Node Model !");

			this.diagram = model;
			TK layout = (TK)model.p();
			this.sizes = model.p().VP();
			
			WB la = model.p().VD();
			while(la.Q) {
				WC node = la.f;
				
				if (model.IK(node)) {
					int[] counts = model.Iz(node);
					BigNodeModel_Dimension size;
					// Example: counts {3,1,2,4} give width max(3,2)-1=2 and height max(1,4)-1=3;
					// with gridSize 10 the layout size becomes 25 by 35, because gridSize/2 is
					// integer division.
					if(counts[0] <= 1 && counts[1] <= 1 && counts[2] <= 1 && counts[3] <= 1) {
						size = new BigNodeModel_Dimension(0, 0);
					} else {
						int width = counts[0] > counts[2] ? counts[0] : counts[2];
						int height = counts[1] > counts[3] ? counts[1] : counts[3];
						if (height > 0) height--;
						if (width > 0) width--;
						size = new BigNodeModel_Dimension(width, height);
					}
					this.sizes.U(node,size);
					layout.R(node,size.Width*this.gridSize+this.gridSize/2,size.Height*this.gridSize+this.gridSize/2);
				}
				la.L();
			}
		}
		

		[System.Runtime.CompilerServices.SpecialName]
		public bool a9() {
			return false;
		}
		

		public bool tM(WC n) {
			return diagram.IK(n);
		}
		

		public int tV(WC n) {
			BigNodeModel_Dimension size = (BigNodeModel_Dimension)sizes.U(n);
			return size.Width;
		}
		

		public int tW(WC n) {
			BigNodeModel_Dimension size = (BigNodeModel_Dimension)sizes.U(n);
			return size.Height;
		}
		

		public bool tu(WC n) {
			return tM(n);
		}
		

		[System.Runtime.CompilerServices.SpecialName]
		public double bg() {
			return 1;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public int bh() {
			return 1;
		}

		public bool Ft() {
			return false;
		}
		
		public int tK(WC n) {
			return 0;
		}
		
		public int tn(WC n) {
			return 0;
		}
		
		public void FL() {
			diagram.p().ra(this.sizes);
		}

	};

};
