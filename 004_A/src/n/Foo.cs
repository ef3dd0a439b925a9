/*
 * Arranges layers of nodes into horizontal rows and computes where a layer or a single node should
 * sit relative to nodes already placed. r walks the layers in order. For each layer it rebuilds
 * the row grid of the placed nodes (AssignRows), picks or creates row lines (CreateRowLines,
 * AddRow) and shifts the layer onto the first line. It then adds the layer to the placed set, so
 * later layers see it. P and s instead derive a wide band and an anchor point for one layer, from
 * the edges around a single node or from candidate positions offered by the layer's edges. The
 * protected u and i give a node's padded top and bottom, which drive the row grouping.
 */
namespace n {
    using System;
    
    
    internal sealed class Foo {
        
        /// <summary>
        /// Row gap that AddRow falls back to when fewer than two row coordinates exist to measure
        /// one.
        /// </summary>
        private static double defaultRowDistance = 30;
        
        /// <summary>
        /// minimumExtent, maximumExtent, extentPadding and extentFactor together feed the band size
        /// computed in u, i, T and r.
        /// </summary>
        private double minimumExtent;
        
        /// <summary>
        /// Gap kept between a node and the band or candidate position that P derives from it.
        /// </summary>
        private double spacing = 30;
        
        private double extentPadding;
        
        /// <summary>
        /// Row index of each placed node; AssignRows rebuilds it and AddRow shifts it when a row is
        /// inserted at the start.
        /// </summary>
        private Ba rowIndices;
        
        /// <summary>
        /// Center coordinate of each row, indexed by row number.
        /// </summary>
        private BR rowCoordinates;
        
        private double maximumExtent = 1.7976931348623157E+308;
        
        internal Foh m;
        
        private double extentFactor = 1;
        
        public Foo() {
            this.m = new Foh();
        }
        
        public void a(double b) {
            this.spacing = b;
        }
        
        public double a() {
            return this.spacing;
        }
        
        /// <summary>
        /// Order matters here. placed starts as a copy of d and grows by each layer after that
        /// layer is positioned, so the rows for layer k include layers 0 to k-1. Each layer moves
        /// vertically by the first line's y minus b.r of the node from layer.u(), which puts that
        /// node on the line.
        /// </summary>
        public Wt r(WW b, BW[] c, BW d) {
            BW placed = new BW(d);
            Wt result = new WI();
            for (int index = 0; index < c.Length; index++) {
                BW layer = c[index];
                Fo lines = this.CreateRowLines(b, layer, placed);
                result.R(layer, lines);
                Fq firstLine = ((Fq)(lines.c));
                double offset = (firstLine.P.H - b.r(layer.u()));
                tL.y(b, layer.O(), 0, offset);
                placed.B(((Bu)(layer)));
            }
            return result;
        }
        
        /// <summary>
        /// With h false, the result holds one segment at the anchor's height that reaches one
        /// bounds width beyond each side: bounds from 0 to 100 give a segment from -100 to 200.
        /// </summary>
        public Fov s(WW b, BW c, BW d, Ba e, Wt f, Ft g, bool h, FoI j, Ba k, Ba l) {
            WG bounds = b.dR();
            double left = bounds.x;
            double right = ((FK)(bounds)).i;
            Bv lines = ((Bv)(f.dy(c)));
            Foo.dBF region = this.P(b, c, e, lines, g, j, k, l);
            Fov result = null;
            if (h) {
                result = this.m.J(b, d, c, region, g, true);
            }
            else {
                result = new FGB(Foa.dcq.G);
                Foa.dcq segment = new Foa.dcq(new Ft((left - (right - left)), region.a().H), new Ft((right + (right - left)), region.a().H), 0);
                result.Add(segment);
            }
            return result;
        }
        
        /// <summary>
        /// Returns a band three bounds widths wide, centered horizontally on the bounds, plus an
        /// anchor at f's x; which branch runs decides the vertical span.
        /// </summary>
        public Foo.dBF P(WW b, BW c, Ba d, Bv e, Ft f, FoI g, Ba h, Ba j) {
            WG bounds = b.dR();
            double left = bounds.x;
            double right = ((FK)(bounds)).i;
            double top = ((FK)(bounds)).m;
            double bottom = bounds.F;
            double height = (bottom - top);
            FK layerBounds = tL.Hi(b, c.O());
            double layerTop = layerBounds.m;
            // Nodes in h are placed between the nearest edge ends on each side instead of by edge
            // voting, and are resized to the computed height in both j and b.
            if (h.H(c.u())) {
                IL neighbors = new IL(b);
                BI node = c.u();
                Bv upperEdges = (neighbors.yU(node) ?? new Bv());
                Bv lowerEdges = (neighbors.yb(node) ?? new Bv());
                // A node with no edges from yU or yb falls back to the edges from QH and Qu.
                if (((upperEdges.D == 0) && (lowerEdges.D == 0))) {
                    upperEdges.B(((Fc)(node.QH())));
                    lowerEdges.B(((Fc)(node.Qu())));
                }
                double upperLimit = top;
                bool hasUpper = false;
                // upperLimit becomes the largest source y among upper edges past top, and
                // lowerLimit the smallest target y among lower edges before bottom. hasUpper and
                // hasLower record whether any edge moved them.
                for (BF cursor = upperEdges.O(); cursor.g; cursor.x()) {
                    Fz edge = cursor.J;
                    if ((b.r(edge.X) > upperLimit)) {
                        upperLimit = b.r(edge.X);
                        hasUpper = true;
                    }
                }
                double lowerLimit = bottom;
                bool hasLower = false;
                for (BF cursor = lowerEdges.O(); cursor.g; cursor.x()) {
                    Fz edge = cursor.J;
                    if ((b.r(edge.y) < lowerLimit)) {
                        lowerLimit = b.r(edge.y);
                        hasLower = true;
                    }
                }
                FJ size = ((FJ)(j.t(node)));
                double nodeHeight = size.Y;
                double gap = nodeHeight;
                if ((hasUpper && hasLower)) {
                    gap = (lowerLimit - upperLimit);
                }
                double newHeight = FGa.dVq.X(nodeHeight, gap, '\u013E', '\u0143');
                FJ newSize = new FJ(size.R, newHeight);
                j.t(node, newSize);
                b.K(node, newSize);
                // With both limits the node is centered between them. With one limit it sits half
                // its height plus spacing and the matching inset away from that limit. With
                // neither, the center stays 0.
                double center = 0;
                FL insetsMap = b.dg(aY.W);
                BY insets = Bn.FE(insetsMap.t(node));
                if ((hasUpper && hasLower)) {
                    center = ((upperLimit + lowerLimit) / 2);
                }
                else if (hasUpper) {
                    center = (upperLimit + (newSize.Y / 2) + this.spacing + insets.v);
                }
                else if (hasLower) {
                    center = (lowerLimit - (newSize.Y / 2) - this.spacing - insets.c);
                }
                return new Foo.dBF((left - (right - left)), (center - (newHeight / 2)), ((right - left) * 3), newHeight, new Ft(f.v, center));
            }
            // Records each layer node's offset from the layer top, so a candidate computed for one
            // node can be expressed for the layer as a whole.
            Ba offsets = b.YK();
            for (Bt nodes = c.O(); nodes.g; nodes.x()) {
                BI layerNode = nodes.X;
                offsets.A(layerNode, (b.rE(layerNode).H - layerTop));
            }
            // There is one slot per edge in e. An edge whose source is in d proposes a D position
            // past the source, and one whose target is in d proposes an R position before the
            // target. If both ends are in d, the R value replaces the D one, and edges touching
            // neither leave a null slot.
            Foo.dBO[] candidates = new Foo.dBO[e.D];
            int count = 0;
            for (BF cursor = e.O(); cursor.g; cursor.x()) {
                Fz edge = cursor.J;
                if (d.H(edge.X)) {
                    double position = (b.r(edge.X) + (b.rM(edge.X) / 2) + this.spacing - offsets.A(edge.y));
                    candidates[count] = new Foo.dBO(position, Foo.dBO.D);
                }
                if (d.H(edge.y)) {
                    double sourceHeight = b.rM(edge.X);
                    double position = (b.r(edge.y) - (b.rM(edge.y) / 2) - this.spacing - sourceHeight - offsets.A(edge.X));
                    candidates[count] = new Foo.dBO(position, Foo.dBO.R);
                }
                count++;
            }
            b.Jx(offsets);
            // Each candidate scores one hit for every R candidate at or after it and every D
            // candidate at or before it, itself included, and keeps the nearest distance on each
            // side; the first highest score wins. For example, D at 100 with R at 150 and 180
            // scores 3 at 100 and 3 at 150, so 100 wins with above 0 and below 50.
            int bestHits = 0;
            double bestPosition = 0;
            // A side with no matching candidate extends the full bounds height; with no hits at
            // all the position stays 0.
            double bestBelow = height;
            double bestAbove = height;
            for (int index = 0; index < candidates.Length; index++) {
                if ((candidates[index] == null)) {
                    continue;
                }
                double position = candidates[index].a();
                int hits = 0;
                double below = height;
                double above = height;
                for (int otherIndex = 0; otherIndex < candidates.Length; otherIndex++) {
                    Foo.dBO other = candidates[otherIndex];
                    if ((other == null)) {
                        continue;
                    }
                    if (((other.a() >= position) 
                                && (other.b() == Foo.dBO.R))) {
                        double distance = (other.a() - position);
                        if ((distance < below)) {
                            below = distance;
                        }
                        hits++;
                    }
                    if (((other.a() <= position) 
                                && (other.b() == Foo.dBO.D))) {
                        double distance = (position - other.a());
                        if ((distance < above)) {
                            above = distance;
                        }
                        hits++;
                    }
                }
                if ((hits > bestHits)) {
                    bestHits = hits;
                    bestPosition = position;
                    bestAbove = above;
                    bestBelow = below;
                }
            }
            // Shifts the chosen position by half of layerBounds.G, then builds the band from
            // position minus above to position plus below.
            bestPosition += (layerBounds.G / 2);
            return new Foo.dBF((left - (right - left)), (bestPosition - bestAbove), ((right - left) * 3), (bestAbove + bestBelow), new Ft(f.v, bestPosition));
        }
        
        /// <summary>
        /// Lines span three bounds widths, from one width before x to two widths after it; x 100
        /// and width 50 give 50 to 200.
        /// </summary>
        private Fo CreateRowLines(WW graph, BW layer, BW placed) {
            double width = graph.dR().X;
            double lineStart = (graph.dR().x - width);
            double lineEnd = (graph.dR().x + (2 * width));
            Fo lines = new Fo();
            int maxRow = 0;
            int lastRow = this.AssignRows(graph, placed);
            int minRow = lastRow;
            int maxRowLinks = 0;
            int minRowLinks = 0;
            // maxRow becomes the highest row among placed neighbors from Qr, and minRow the lowest
            // among placed neighbors from Qn; the link counters count those neighbors.
            for (Bt nodes = layer.O(); nodes.g; nodes.x()) {
                BI node = nodes.X;
                for (Bt neighbors = node.Qr(); neighbors.g; neighbors.x()) {
                    BI neighbor = neighbors.X;
                    if (placed.Contains(neighbor)) {
                        maxRowLinks++;
                        int row = this.rowIndices.G(neighbor);
                        if ((row > maxRow)) {
                            maxRow = row;
                        }
                    }
                }
                for (Bt neighbors = node.Qn(); neighbors.g; neighbors.x()) {
                    BI neighbor = neighbors.X;
                    if (placed.Contains(neighbor)) {
                        minRowLinks++;
                        int row = this.rowIndices.G(neighbor);
                        if ((row < minRow)) {
                            minRow = row;
                        }
                    }
                }
            }
            // A free row strictly between maxRow and minRow lets the layer use existing rows: Qr
            // neighbors in row 1 and Qn neighbors in row 4 give lines at rows 2 and 3. Without any
            // links, the layer goes on row 0.
            if ((maxRow < (minRow - 1))) {
                if (((maxRowLinks != 0) 
                            || (minRowLinks != 0))) {
                    for (int row = (maxRow + 1); row < minRow; row++) {
                        double y = Bn.u(((IConvertible)(this.rowCoordinates.n(row))));
                        lines.Add(new Fq(new Ft(lineStart, y), new Ft(lineEnd, y)));
                    }
                    if ((maxRowLinks == 0)) {
                        lines.o();
                    }
                }
                else {
                    double y = Bn.u(((IConvertible)(this.rowCoordinates.n(0))));
                    lines.Add(new Fq(new Ft(lineStart, y), new Ft(lineEnd, y)));
                }
            }
            else if ((maxRowLinks < minRowLinks)) {
                if ((minRow <= 0)) {
                    this.AddRow(placed, true, layer);
                    minRow++;
                }
                double y = Bn.u(((IConvertible)(this.rowCoordinates.n((minRow - 1)))));
                lines.Add(new Fq(new Ft(lineStart, y), new Ft(lineEnd, y)));
            }
            else {
                if ((maxRow >= lastRow)) {
                    this.AddRow(placed, false, layer);
                    lastRow++;
                }
                double y = Bn.u(((IConvertible)(this.rowCoordinates.n((maxRow + 1)))));
                lines.Add(new Fq(new Ft(lineStart, y), new Ft(lineEnd, y)));
            }
            return lines;
        }
        
        /// <summary>
        /// Inserting at the start raises every placed node's row index by one and prepends a
        /// coordinate one gap before the first row; appending adds one gap after the last. The gap
        /// is taken between the first two or last two rows, or is defaultRowDistance when fewer
        /// than two exist.
        /// </summary>
        private void AddRow(BW placed, bool atStart, BW layer) {
            double distance = Foo.defaultRowDistance;
            if (atStart) {
                for (Bt nodes = placed.O(); nodes.g; nodes.x()) {
                    BI node = nodes.X;
                    int row = (this.rowIndices.G(node) + 1);
                    this.rowIndices.G(node, row);
                }
                double first = 0;
                if ((this.rowCoordinates.Count > 0)) {
                    first = Bn.u(((IConvertible)(this.rowCoordinates.n(0))));
                }
                if ((this.rowCoordinates.Count > 1)) {
                    double second = Bn.u(((IConvertible)(this.rowCoordinates.n(1))));
                    distance = (second - first);
                }
                this.rowCoordinates.p(0, (first - distance));
                return;
            }
            double last = 0;
            if ((this.rowCoordinates.Count > 0)) {
                last = Bn.u(((IConvertible)(this.rowCoordinates.n((this.rowCoordinates.Count - 1)))));
            }
            if ((this.rowCoordinates.Count > 1)) {
                double previous = Bn.u(((IConvertible)(this.rowCoordinates.n((this.rowCoordinates.Count - 2)))));
                distance = (last - previous);
            }
            this.rowCoordinates.Add((last + distance));
        }
        
        /// <summary>
        /// Sorts the nodes by padded top and sweeps them once. A node whose top lies strictly past
        /// the current row's bottom starts a new row; otherwise it joins that row and may extend
        /// its bottom. Each row's coordinate is the midpoint of its top and bottom, so spans 0-20,
        /// 10-30 and 40-60 give rows at 15 and 50. Returns the last row index, which is 0 when
        /// empty.
        /// </summary>
        private int AssignRows(WW graph, BW nodes) {
            int row = 0;
            this.rowIndices = Wc.O();
            this.rowCoordinates = new BR();
            BI[] sorted = nodes.Y();
            Ws.i(sorted, new Foo.RowTopComparer(this, graph));
            if (((sorted == null) 
                        || (sorted.Length <= 0))) {
                this.rowCoordinates.p(row, FBq.f(0, '\u03A9', '\u038C'));
                return row;
            }
            // The first node seeds the row from graph.Y and rM rather than from u and i.
            double rowTop = graph.Y(sorted[0]);
            double rowBottom = (graph.rM(sorted[0]) + rowTop);
            this.rowIndices.G(sorted[0], 0);
            for (int index = 1; index < sorted.Length; index++) {
                BI node = sorted[index];
                double nodeTop = this.u(graph, node);
                double nodeBottom = this.i(graph, node);
                if ((nodeTop > rowBottom)) {
                    this.rowCoordinates.p(row, (rowTop + ((rowBottom - rowTop) / 2)));
                    row++;
                    rowTop = nodeTop;
                    rowBottom = nodeBottom;
                }
                else if ((nodeBottom > rowBottom)) {
                    rowBottom = nodeBottom;
                }
                this.rowIndices.G(node, row);
            }
            this.rowCoordinates.p(row, (rowTop + ((rowBottom - rowTop) / 2)));
            return row;
        }
        
        /// <summary>
        /// Returns the top of a band of size extent centered on the span from c to c + h: c 10, h
        /// 20 and extent 30 give 5. i returns the matching bottom, 35, and T and r do the same with
        /// J and d.
        /// </summary>
        protected double u(WW b, BI c) {
            Wz layout = b.dR(c);
            double extent = FGa.dVq.X(this.minimumExtent, RD.N(this.maximumExtent, ((this.extentPadding * 2) + (layout.h * this.extentFactor)), '\u033C', 777), '\u015F', '\u0122');
            return (layout.c + (0.5 * (layout.h - extent)));
        }
        
        protected double i(WW b, BI c) {
            Wz layout = b.dR(c);
            double extent = FGa.dVq.X(this.minimumExtent, RD.N(this.maximumExtent, ((this.extentPadding * 2) + (layout.h * this.extentFactor)), '\u00BE', 139), '\u00B7', '\u03FA');
            return (layout.c + (0.5 * (layout.h + extent)));
        }
        
        protected double T(WW b, BI c) {
            Wz layout = b.dR(c);
            double extent = FGa.dVq.X(this.minimumExtent, RD.N(this.maximumExtent, ((this.extentPadding * 2) + (layout.d * this.extentFactor)), ']', 104), '\u031B', '\u0366');
            return (layout.J + (0.5 * (layout.d - extent)));
        }
        
        protected double r(WW b, BI c) {
            Wz layout = b.dR(c);
            double extent = FGa.dVq.X(this.minimumExtent, RD.N(this.maximumExtent, ((this.extentPadding * 2) + (layout.d * this.extentFactor)), '<', 9), '\u02ED', '\u0290');
            return (layout.J + (0.5 * (layout.d + extent)));
        }
        
        /// <summary>
        /// Orders nodes by the top value from u, which the single sweep in AssignRows depends on.
        /// </summary>
        private sealed class RowTopComparer : System.Collections.IComparer {
            private readonly WW graph;
            private readonly Foo owner;
            public RowTopComparer(Foo owner, WW graph) {
                this.owner = owner;
                this.graph = graph;
            }
            public int Compare(object first, object second) {
                return FP.l(this.owner.u(this.graph, ((BI)(first))), this.owner.u(this.graph, ((BI)(second))));
            }
        }
        
        /// <summary>
        /// A rectangle carrying an anchor point; P returns it as the band together with the point a
        /// layer or node is aligned to.
        /// </summary>
        public sealed class dBF : Fs {
            private Ft anchor;
            public dBF(double b, double d, double e, double f, Ft h) : base(b, d, e, f) {
                this.anchor = h;
            }
            public Ft a() {
                return this.anchor;
            }
            public void a(Ft b) {
                this.anchor = b;
            }
            /// <summary>
            /// Combines this rectangle with b through FK.aq.V and keeps the current anchor.
            /// </summary>
            public dBF a(Fs b) {
                FK.aq d = new FK.aq(k, S, R, Y);
                FK.aq e = new FK.aq(b.k, b.S, b.R, b.Y);
                FK f = d.V(((FK)(e)));
                return new Foo.dBF(f.J, f.M, f.X, f.G, this.a());
            }
        }
        
        /// <summary>
        /// A candidate position from P together with its kind; P creates only kinds D and R.
        /// </summary>
        internal sealed class dBO {
            private System.SByte kind;
            private double position;
            public static System.SByte D = 0;
            public static System.SByte R = 1;
            public static System.SByte S = 2;
            public static System.SByte H = 0x3;
            internal dBO(double c, System.SByte d) {
                this.kind = d;
                this.position = c;
            }
            public System.SByte b() {
                return this.kind;
            }
            public void a(System.SByte c) {
                this.kind = c;
            }
            public double a() {
                return this.position;
            }
            public void a(double c) {
                this.position = c;
            }
        }
    }
    
    internal sealed class Foh {
        public Foh() {
        }
    }
}
