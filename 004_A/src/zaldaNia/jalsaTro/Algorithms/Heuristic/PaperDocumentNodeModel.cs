using zaldaNia.jalsaTro.Algorithms;
using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {
	/**
	 * A model which does not draw nodes and always assumes that
	 * the nodes are drawn like points. Predetermined:<br>
	 * 
	 * <code>
	 * width() = 0<br>
	 * height() = 0<br> 
	 * </code>
	 */
	internal sealed class PaperDocumentNodeModel : eHi {
		
	
		/* Where diagram is for DiagramModel.*/
		private eDp diagram;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9() {
			return true;
		}


		[System.Runtime.CompilerServices.SpecialName]
		public void a8(eDp model) {

			// Unlike PointNodeModel, nothing is logged here.
			this.diagram = model;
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
		/// Always false, while PointNodeModel answers from the diagram.
		/// </summary>
		public bool tu(WC n) {
			return false;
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
		
		public void FL() {}
	};
};
