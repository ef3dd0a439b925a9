namespace A {
	internal class KZS : NZS {

        public KZS(double cellWidth, double cellHeight) : base(cellWidth, cellHeight) {}

        public override void V(KSE graph, FQE node) {
            var x = node.R;
            var y = node.K;
            var width = node.F;
            var height = node.V;
            // The node's R and K give the rectangle's start and F and V its extent, so the covered
            // span runs from R to R+F and from K to K+V.
            var cells = this.S(x, y, width, height);
            var iterator = cells.HE();
            while (iterator.I) {
                // The cast assumes every item in the collection is an EZS.
                var cell = (EZS)iterator.Z();
                cell.K(graph);
            }
        }

        public override void I(KSE graph, FQE node) {
            var x = node.R;
            var y = node.K;
            var width = node.F;
            var height = node.V;
            var cells = this.S(x, y, width, height);
            var iterator = cells.HE();
            while (iterator.I) {
                var cell = (EZS)iterator.Z();
                cell.F(graph);
            }
        }

        public virtual DBE S(double x, double y, double width, double height) {
            var firstColumn = this.P(x);
            var firstRow = this.S(y);
            // Both ranges are inclusive, so a zero-size rectangle still yields the cell holding
            // its corner, while a negative width or height leaves the loops empty.
            var lastColumn = this.P(x + width);
            var lastRow = this.S(y + height);
            DBE cells = new IES();
            // Rows are the outer loop, so two columns by two rows come out as (c0,r0), (c1,r0),
            // (c0,r1), (c1,r1).
            for (var row = firstRow; row <= lastRow; row++) {
                for (var column = firstColumn; column <= lastColumn; column++) {
                    cells.M(this.S(column, row));
                }
            }
            return cells;
        }



    }

}
