namespace A {
	// Summary:
	//     Provides the functionality to access or modify all subdivisions in an inner
	//     band. (Tiers are band-wise from above, columns from left.)
	internal class InnerBand : SCA {
		// Summary:
		//     Initializes a new instance of the InnerBand class.
		//
		// Parameters:
		//   cellWidth:
		//     The width for each partition.
		//
		//   cellHeight:
		//     The height for each partition.
		public InnerBand(double cellWidth, double cellHeight)
			: base(cellWidth, cellHeight) {
		}

		// Summary:
		//     Puts the edge in all partitions of this inner band that intersect its bounds.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be added to this band.
		//
		//   bounds:
		//     The bounds of the edge.
		public override void V(VAR ele, JGR bounds) {
			double x1 = bounds.W;
			double y1 = bounds.M;
			double width1 = bounds.I;
			double height1 = bounds.V;
			// The edge is filed in every overlapped cell, so one edge appears in several cells and
			// a wide edge costs one entry per cell.
			DXR rectList = this.GetCells(x1, y1, width1, height1);
			QE it = rectList.YR();
			while (it.J) {
				RCA temp = (RCA)it.T();
				temp.M(ele);
			}
		}

		// Summary:
		//     Removes the edge from all partitions of this inner band that intersect its bounds.
		//
		// Parameters:
		//   ele:
		//     The EdgeLayoutDescriptor to be removed from this band.
		//
		//   bounds:
		//     The bounds of the edge.
		public override void J(VAR ele, JGR bounds) {
			// Removal must use the same bounds as insertion; other bounds reach other cells and
			// leave stale entries behind.
			double x1 = bounds.W;
			double y1 = bounds.M;
			double width1 = bounds.I;
			double height1 = bounds.V;
			DXR rectList = this.GetCells(x1, y1, width1, height1);
			QE it = rectList.YR();
			while (it.J) {
				RCA temp = (RCA)it.T();
				temp.I(ele);
			}
		}

		// Summary:
		//     Returns all ASSCells that intersect with specified rectangle.
		//
		// Parameters:
		//   x:
		//     x-coordinate of the rectangle.
		//
		//   y:
		//     y-coordinate of the rectangle.
		//
		//   width:
		//     Width of the rectangle.
		//
		//   height:
		//     Height of the rectangle.
		//
		// Returns:
		//     A list of ASSCells that intersect with rectangle.
		public virtual DXR GetCells(double x, double y, double width, double height) {
			// The last column and row come from the far corner, so a rectangle ending exactly on a
			// cell border also takes the next cell.
			int firstCol = this.L(x);
			int firstRow = this.R(y);
			int lastCol = this.L(x + width);
			int lastRow = this.R(y + height);

			DXR cellList = new KRA();
			// Both bounds are inclusive; a zero-width or zero-height rectangle still yields the
			// one cell holding its corner.
			for (int i = firstRow; i <= lastRow; i++) {
				for (int j = firstCol; j <= lastCol; j++) {
					cellList.K(this.R(j, i));
				}
			}
			return cellList;
		}
	}
}
