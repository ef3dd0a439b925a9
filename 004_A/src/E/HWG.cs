namespace E {
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    using StringBuilder = System.Text.StringBuilder;
    /// <summary> Building a dependency graph of the two segment containers. If two Segments 
    /// don't have any Intersections, than it must possible to set one Segment
    /// completly above or below the other.
    /// </summary>
    internal sealed class HWG {
        protected Hoj graph;
        /// <summary> Segments connected to rows. </summary>
        protected HWu segContHor;
        /// <summary> Segments connected to columns.. </summary>
        protected HWu segContVert;
        /// <summary> The dependency graph. </summary>
        protected Graph dependencyGraph;
        protected Sa nodeOfSeg; /* Node -> Segment */
        public HWG(HWu h, HWu v) {
            this.segContHor = h;
            this.segContVert = v;
            init();
        }
        public Hoj OrthogonalRepresentation {
            set {
                this.graph = value;
            }
        }
        public ai Dependencies {
            get {
                ai result = new ai();
                for (SH ec = dependencyGraph.RC(); ec.m; ec.J()) {
                    HZ e = ec.s;
                    HWC[] item = {getSegment(e.j), getSegment(e.L)
                         };
                    result.Add(item);
                }
                return result;
            }
        }
        /// <summary> Building the dependency graph, which for every two segments describes
        /// the overlapping.
        /// </summary>
        public void DependencyGraph() {
            dependencyGraph = new Graph();
            nodeOfSeg = dependencyGraph.RY();
            putNodes(segContHor);
            putNodes(segContVert);
            Sq.G(this, 3, "-->> All Pair longest path");
            segContHor.NT();
            segContVert.NT();
            Sq.G(this, 3, "-->> Init Dependency Graph");
            initDependencyMatrix();
            Sq.G(this, 5, Description);
        }
        protected HWC getSegment(SN n) {
            return (HWC)nodeOfSeg.q(n);
        }
        /// <summary> Overlapping of two segment.
        /// </summary>
        /// <param name="segA">segment</param>
        /// <param name="segB">segment</param>
        protected bool isOverlap(HWC segA, HWC segB) {
            // Overlap in either container means the two segments cannot be set completely above or
            // below each other, so the pair needs no dependency edge.
            if (segContHor.Iv(segA, segB.i()) || segContHor.Iv(segB.d(), segA)) {
                return true;
            }
            return segContVert.Iv(segB, segA.i()) || segContVert.Iv(segA.d(), segB);
        }
        /// <summary> Collects all possibilities to separate two segments.
        /// </summary>
        /// <param name="a">segment
        /// </param>
        /// <param name="b">segment
        /// </param>
        /// <returns> a list of separations. </returns>
        public Sr getPointsOnSeg(HWC a, HWC b) {
            // At most four separations are possible, two per container, so the list is sized to
            // four.
            Sy v = new Sy(4);
            /* Horizontals ++++++++++++*/
            if (!(segContHor.Iv(b.i(), a))) {
                v.Add(new HWr(a, b.i(), segContHor));
            }
            if (!(segContHor.Iv(a, b.d()))) {
                v.Add(new HWr(b.d(), a, segContHor));
            }
            /* Verticals ------------*** */
            if (!(segContVert.Iv(a.i(), b))) {
                v.Add(new HWr(b, a.i(), segContVert));
            }
            if (!(segContVert.Iv(b, a.d()))) {
                v.Add(new HWr(a.d(), b, segContVert));
            }
            return v;
        }
        protected bool splitSegmentPair(HWC seg1, HWC seg2) {
            Sr intersections = getPointsOnSeg(seg1, seg2);
            HWr ap;
            // A pair is only split when exactly one way to separate it remains; with two or more
            // the choice is left open and the edge stays in the graph.
            switch (intersections.i) {
            case 1: 
                ap = (HWr)intersections.J(0);
                ap.separate();
                return true;
            case 0: 
                // No separation at all is reported but the edge is kept, so the caller's loop does
                // not count this as an update.
                System.IO.TextWriter w = HNu.t(181, '¦');
                w.WriteLine("ERROR: No Possibilities to separate Segments: " + seg1 + " " + seg2);
                break;
            }
            return false;
        }
        /// <summary> Initalizing the dependency Matrix and the edges of the dependency graph.
        /// <p>
        /// m[i][j] == 1 i and j belong to the same face
        /// 
        /// m[i][j] == 0 i and j meet in a node
        /// </p> </summary>
        private void initDependencyMatrix() {
            SI sp;
            SI cp;
            HWC seg1;
            HWC seg2, seg, segb;
            HWP dependencyMatrix = new HWP(segContHor.f(), segContVert.f());
            Sq.G(this, 3, "Init Dependency Matrix");
            ai s_h = new ai();
            ai s_v = new ai();
            bool[] b_v = new bool[segContVert.f()];
            bool[] b_h = new bool[segContHor.f()];
            // For every face, collect each horizontal and vertical segment touching it only once;
            // the flag arrays are cleared per face because one segment can border many faces.
            for (Haq iter = graph.G(); iter.m; iter.J()) {
                HaC cn = iter.hd();
                s_h.Clear();
                s_v.Clear();
                for (int i = 0; i < b_v.Length; i++)
                    b_v[i] = false;
                for (int i = 0; i < b_h.Length; i++)
                    b_h[i] = false;
                for (SH ec = cn.IF(); ec.m; ec.J()) {
                    SN node = ec.s.j;
                    /* VERTICALS **********************/
                    seg2 = segContVert.Ra(node);
                    if (b_v[seg2.Q()] == false) {
                        s_v.Add(seg2);
                        b_v[seg2.Q()] = true;
                    }
                    /* HORIZONTALs ***********************************************/
                    seg1 = segContHor.Ra(node);
                    if (b_h[seg1.Q()] == false) {
                        s_h.Add(seg1);
                        b_h[seg1.Q()] = true;
                    }
                }
                /* STANDARD RELATION ****************** */
                for (sp = s_h.g(); sp.F; ) {
                    seg1 = (HWC)sp.F();
                    for (cp = s_v.g(); cp.F; ) {
                        seg2 = (HWC)cp.F();
                        // Every horizontal and vertical segment sharing a face is marked 1, a
                        // candidate for a dependency.
                        dependencyMatrix.m(seg1.Q(), seg2.Q(), 1);
                    }
                }
            }
            /* segments meeting in a node */
            for (So nc = graph.p().Rt(); nc.m; nc.J()) {
                SN node = nc.w;
                // Runs after the face pass so that segments meeting in a node are reset to 0 even
                // if they also share a face.
                dependencyMatrix.m(segContHor.Ra(node).Q(), segContVert.Ra(node).Q(), 0);
            }
            SH edges = dependencyGraph.RC();
            // Any edges left from an earlier run are removed before the graph is rebuilt from the
            // matrix.
            for (edges.X(); edges.m; edges.R()) {
                dependencyGraph.Q(edges.s);
            }
            for (sp = segContHor.NN(); sp.F; ) {
                seg = (HWC)sp.F();
                for (cp = segContVert.NN(); cp.F; ) {
                    segb = (HWC)cp.F();
                    if (dependencyMatrix.Is(seg.Q(), segb.Q()) == 1) {
                        dependencyGraph.X(seg.l(), segb.l());
                    }
                }
            }
            // Pairs that already overlap are ordered by their containers and need no dependency
            // edge.
            for (SH ec = dependencyGraph.RC(); ec.m; ec.J()) {
                HZ e = ec.s;
                if (isOverlap(getSegment(e.j), getSegment(e.L))) {
                    dependencyGraph.Q(e);
                }
            }
            /* CHECK FOR SIMPLE EXTENSIONS *****************************/
            Sq.G(this, 3, "Check for simple Extensions");
            // Separating one pair changes the containers, so other pairs may drop to a single
            // option; the loop repeats until a full pass separates nothing.
            bool update = true;
            while (update) {
                update = false;
                for (SH ec = dependencyGraph.RC(); ec.m; ec.J()) {
                    HZ e = ec.s;
                    if (splitSegmentPair(getSegment(e.j), getSegment(e.L))) {
                        update = true;
                        dependencyGraph.Q(e);
                    }
                }
            }
        }
        /// <summary> Generating a graph node for every segment <p>
        /// The segment is stored as the data of the node.
        /// </p>
        /// </summary>
        private void putNodes(HWu h) {
            SN node;
            HWC seg;
            for (SI nodes = h.NN(); nodes.F; ) {
                seg = (HWC)nodes.F();
                node = dependencyGraph.i();
                // The segment keeps its node and the map keeps the segment, so getSegment can go
                // from node back to segment.
                seg.a(node);
                nodeOfSeg.q(node, seg);
            }
        }
        public string Description {
            get {
                StringBuilder sb = new StringBuilder();
                sb.Append("Dependencies: ");
                for (HI dec = this.Dependencies.f(); dec.m; dec.J()) {
                    HWC[] hs = (HWC[])dec.G;
                    sb.Append(hs[0] + " -> " + hs[1] + "\n");
                }
                return sb.ToString();
            }
        }
        /// <summary> Setting references to the adjactent segments for every segment.</summary>
        private void init() {
            checkForAdjacentsRC(segContHor, segContVert);
            checkForAdjacentsRC(segContVert, segContHor);
        }
        /// <summary> Support for init(). </summary>
        /// <param name="m">row - segment container
        /// </param>
        /// <param name="n">column - segment container
        /// </param>
        private void checkForAdjacentsRC(HWu m, HWu n) {
            HWC seg;
            HI nc1;
            for (SI nc = m.NN(); nc.F; ) {
                seg = (HWC)nc.F();
                // The first two entries of the segment's list are taken as its end nodes; a
                // segment with fewer than two would fail here.
                nc1 = seg.m().f();
                SN n0 = (SN)nc1.G;
                nc1.X();
                SN n1 = (SN)nc1.G;
                seg.E(n.Ra(n0), n.Ra(n1));
            }
        }
        /// <summary> Evaluates the number of bend reduction after changing the direction of
        /// an segment.
        /// </summary>
        public static int evalDirections(Hoj graph, HWu sc1, HWu sc2) {
            int bendR = 0;
            for (SH ec = graph.p().RC(); ec.m; ec.J()) {
                HZ e = ec.s;
                // Only edges labelled with these two directions count; each adds the difference of
                // k() between the segments at its target and its source.
                if (graph.lG(e).Je(HaS.bwe)) {
                    HWC s1 = sc1.Ra(e.j);
                    HWC s2 = sc1.Ra(e.L);
                    bendR += (s2.k() - s1.k());
                }
                if (graph.lG(e).Je(HaS.L)) {
                    HWC s1 = sc2.Ra(e.j);
                    HWC s2 = sc2.Ra(e.L);
                    bendR += (s2.k() - s1.k());
                }
            }
            return bendR;
        }
    }
}
