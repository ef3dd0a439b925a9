using zaldaNia.jalsaTro.Algorithms;
using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {
	
	/**
	 * As the name says. A model which does not draw nodes and always assumes that
	 * the nodes are drawn like points. Predetermined: <br>
	 * 
	 * <code>
	 * width() == height() == 0<br>
	 * </code>
	 */
	internal sealed class PointNodeModel : eHi {
	

		/* Where diagram is for DiagramModel.*/
		private eDp diagram;
		
		/// <summary>
		/// Returns true, like Ft, unlike the sized node models.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9() {
			return true;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a8(eDp dp) {
			
			WJ.Y(this, "Point Node Model !");
			
			this.diagram = dp;
		}
		

		public bool tM(WC n) {
			return diagram.IK(n);
		}
		

		/** = 0 */
		public int tV(WC n) {
			return 0;
		}
		

		/** = 0 */
		public int tW(WC n) {
			return 0;
		}
		

		/// <summary>
		/// Same test as tM.
		/// </summary>
		public bool tu(WC n) {
			return diagram.IK(n);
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
			return true;
		}
		
		public int tK(WC n) {
			return 0;
		}
		
		public int tn(WC n) {
			return 0;
		}
		
		public void FL() {}
	};
};
