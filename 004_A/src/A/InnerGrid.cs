namespace A {
	// Summary:
	//     Provides the functionality to access or modify all subdivisions in an inner
	//     grid. (Rows are indexed from above, columns from left.)
	internal class InnerGrid : SCA {
		// Summary:
		//     Initializes a new instance of the InnerGrid class.
		//
		// Parameters:
		//   cellWidth:
		//     The width for all partitions.
		//
		//   cellHeight:
		//     The height for all partitions.
		public InnerGrid(double cellWidth, double cellHeight)
			: base(cellWidth, cellHeight) {
		}

		// Summary:
		//     Puts the edge in the cell that holds the center of its bounds.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be added to this grid.
		//
		//   bounds:
		//     The bounds of the edge.
		public override void V(VAR ele, JGR bounds) {
			// The centre is the left edge plus half the width, so bounds at x 10 with width 4 file
			// under x 12; the edge lands in exactly one cell.
			double x1 = bounds.W + bounds.I / 2;
			double y1 = bounds.M + bounds.V / 2;
			this.Add(ele, x1, y1);
		}

		// Summary:
		//     Removes the edge from the cell that holds the center of its bounds.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be removed from this grid.
		//
		//   bounds:
		//     The bounds of the edge.
		public override void J(VAR ele, JGR bounds) {
			// Removal must compute the same centre as insertion, or the lookup reaches a different
			// cell and the edge stays filed.
			double x1 = bounds.W + bounds.I / 2;
			double y1 = bounds.M + bounds.V / 2;
			S(x1, y1).I(ele);
		}

		// Summary:
		//     Puts the edge to the cell at the specified position.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be added.
		//
		//   x:
		//     x-Position.
		//
		//   y:
		//     y-Position.
		public virtual void Insert(VAR ele, double x, double y) {
			// Insert and Add differ only in which cell method files the edge, H here and P in Add;
			// adding by bounds goes through Add.
			this.GetCell(x, y).H(ele, x, y);
		}

		// Summary:
		//     Puts the edge to the cell at the specified position. Very similar
		//     to insert.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be added.
		//
		//   x:
		//     x-Position.
		//
		//   y:
		//     y-Position.
		public virtual void Add(VAR ele, double x, double y) {
			this.GetCell(x, y).P(ele, x, y);
		}

		// Summary:
		//     Returns the ASSSCell at the specified position.
		//
		// Parameters:
		//   x:
		//     x-Position.
		//
		//   y:
		//     y-Position.
		//
		// Returns:
		//     The ASSSCell at the specified position.
		public virtual ACA GetCell(double x, double y) {
			return (ACA)S(x, y);
		}

		/// <summary>
		/// Cells are created through this override, so each one is built with the grid's aqh and M
		/// values.
		/// </summary>
		protected override RCA I(double x, double y) {
			return new ACA(x, y, aqh, M);
		}
	}
}
