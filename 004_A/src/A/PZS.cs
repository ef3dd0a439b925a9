namespace A {
	internal class PZS : NZS {

        public PZS(double cellWidth, double cellHeight) : base(cellWidth, cellHeight) {}

        public override void V(KSE graph, FQE node) {
            // For example, R=10 and F=4 give centerX=12.
            var centerX = node.R + node.F/2;
            var centerY = node.K + node.V/2;
            this.S(graph, centerX, centerY);
        }

        public override void I(KSE graph, FQE node) {
            var centerX = node.R + node.F/2;
            var centerY = node.K + node.V/2;
            L(centerX, centerY).F(graph);
        }

        public virtual void P(KSE graph, double x, double y) {
            this.S(x, y).W(graph, x, y);
        }

        public virtual void S(KSE graph, double x, double y) {
            this.S(x, y).G(graph, x, y);
        }

        public virtual SZS S(double x, double y) {
            // The cast requires the cell returned by L to be an SZS.
            return (SZS)L(x, y);
        }

        protected override EZS F(double x, double y) {
            return new SZS(x, y, this.aqh, this.K);
        }


    }

}
