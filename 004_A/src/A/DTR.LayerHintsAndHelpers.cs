/*
 * Helpers for a layering and sequencing stage that works with hints on nodes and edges. The
 * removal methods take hinted nodes and edges out of the graph and collect them in the R, L, S and
 * U lists of a UTR. The reinsertion methods put them back and call the sequencer between the two
 * edge passes, deleting edges from S and U once they are re-added. OP and KP write layer indices
 * and in-layer positions to graph data; CP thins edge bends. Further helpers merge layer hints on
 * group nodes, read configuration flags and supply comparers, providers and the shared YVR hint
 * values.
 */
namespace A {
    using System.Collections;

    public partial class DTR : SB {

        /// <summary>
        /// Decides from the node data's AR code whether the node counts as constrained. Case 1
        /// tests the edge in data.T and both its endpoints. Cases 8 and 9 test data.O, the hint on
        /// data.T and one endpoint of the edge held at data.P. Case 10 tests the hint on data.T,
        /// then the two edges at data.P and the element after it, each against the node returned by
        /// edge.H(node). Code 15 is always true, and any other code, 0 included, gives false.
        /// </summary>
        private static bool R(VAR node, QTR data, ETR nodeData, BXR hints, KRR marked) {
            switch ((sbyte) data.AR) {
            case 1: {
                    OXR edge = data.T;
                    return hints.O(edge) != null || marked.K(edge.Q) || marked.K(edge.P);
                }
            case 8:
                // The (YVR) cast does not change the null test, but a hint of some other non-null
                // type throws InvalidCastException. Case 9 below differs only in testing endpoint
                // P instead of Q.
                return marked.K(data.O) || (YVR) hints.O(data.T) != null || marked.K(((OXR) data.P.M).Q);
            case 9:
                return marked.K(data.O) || (YVR) hints.O(data.T) != null || marked.K(((OXR) data.P.M).P);
            case 10: {
                    if (hints.O(data.T) != null) {
                        return true;
                    }
                    // This case reads two list elements, data.P and the one after it. The element
                    // after data.P must exist and must hold an OXR.
                    GRR cursor = data.P;
                    OXR edge = (OXR) cursor.M;
                    if ((YVR) hints.O(edge) != null || marked.K(edge.H(node))) {
                        return true;
                    }
                    cursor = cursor.U();
                    edge = (OXR) cursor.M;
                    return (YVR) hints.O(edge) != null || marked.K(edge.H(node));
                }
            case 15:
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// Re-adds nodes from hinted.L and edges from hinted.U with graph.ER. Each re-added node
        /// also goes onto the layer whose index its node data holds in K, and is flagged true in
        /// registry. For each edge, V() is called on the SGR that graph.CL returns. CP makes the
        /// same V() call on its SGR before adding new bend points.
        /// </summary>
        private void R(UTR hinted, EXR registry, JCR graph, HTR layers, ETR nodeData) {
            for (int c = 0; c < hinted.L.Count; ++c) {
                VAR _node = (VAR) hinted.L.UA(c);
                // Nodes for which graph.WA returns true are skipped, so they are neither re-added
                // nor put on a second layer.
                if (graph.WA(_node)) {
                    continue;
                }
                graph.ER(_node);
                // nodeData must already give this node a layer index that layers.W accepts.
                layers.W(nodeData.U(_node).K).J(_node);
                registry.Z(_node, true);
            }
            for (int c = 0; c < hinted.U.Count; ++c) {
                OXR _edge = (OXR) hinted.U.UA(c);
                graph.ER(_edge);
                graph.CL(_edge).V();
            }
        }

        /// <summary>
        /// Writes the index of each layer to the <see cref="SL"/> data of the nodes on that layer.
        /// </summary>
        protected virtual void OP(JCR R, HTR L) {
            // When the graph has no SL provider there is nowhere to write, so the method does
            // nothing.
            BXR sequenceProvider = R.IR(SL);
            if (sequenceProvider == null) {
                return;
            }
            // An EXR provider takes the index through P. Any other provider is asked for an
            // object, and only an XOR gets its S set. Other values are left unchanged.
            bool isAcceptor = sequenceProvider is EXR;
            int position = 0;
            for (int i = 0; i < L.V(); ++i) {
                NTR layer = L.W(i);
                // Layers of kind BIR.S or BIR.U get no index and do not advance the counter. For
                // example, kinds normal, S, normal give the indices 0 and 1.
                if (layer.K == BIR.S || layer.K == BIR.U) {
                    continue;
                }
                for (GRR cursor = layer.O.WR; cursor != null; cursor = cursor.U()) {
                    VAR node = (VAR) cursor.M;
                    if (isAcceptor) {
                        ((EXR) (object) sequenceProvider).P(node, position);
                    }
                    else {
                        object sequence = sequenceProvider.O(node);
                        if (sequence is XOR) {
                            ((XOR) sequence).S = position;
                        }
                    }
                }
                // The counter advances once per counted layer, even when that layer holds no
                // nodes.
                position++;
            }
        }

        /// <summary>
        /// Writes the position of each normal node within its layer to the <see cref="UL"/> data.
        /// </summary>
        protected virtual void KP(JCR R, HTR L, ETR S) {
            // The counter restarts at 0 for each layer. Only nodes whose data has AR 0 are
            // numbered.
            BXR positionProvider = R.IR(UL);
            if (positionProvider == null) {
                return;
            }
            bool isAcceptor = positionProvider is EXR;
            for (int i = 0; i < L.V(); ++i) {
                NTR layer = L.W(i);
                if (layer.K == BIR.S || layer.K == BIR.U) {
                    continue;
                }
                int position = 0;
                for (GRR cursor = layer.O.WR; cursor != null; cursor = cursor.U()) {
                    VAR node = (VAR) cursor.M;
                    QTR data = S.U(node);
                    // Nodes with any other AR code take no position. For a layer a(0), b(10),
                    // c(0), a gets 0 and c gets 1.
                    if ((sbyte) data.AR != 0) {
                        continue;
                    }
                    if (isAcceptor) {
                        ((EXR) (object) positionProvider).P(node, position);
                        position++;
                    }
                    else {
                        // In this branch the counter moves only when an XOR was written, so a node
                        // whose value is not an XOR leaves no gap.
                        object drawing = positionProvider.O(node);
                        if (drawing is XOR) {
                            ((XOR) drawing).S = position;
                            position++;
                        }
                    }
                }
            }
        }

        private UTR R(JCR graph, BXR hints, TVR skipped, BXR ignoredEdges) {
            UTR Res = new UTR();
            if (hints != null) {
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
                    VAR node = nodes.IR;
                    // A null skipped set means that no node is skipped.
                    if (skipped != null && skipped.VA(node)) {
                        continue;
                    }
                    YVR hint = (YVR) hints.O(node);
                    if (hint == null) {
                        continue;
                    }
                    if (hint.I == 0) {
                        Res.R.K(node);
                    }
                    else if (hint.I == 1) {
                        Res.L.K(node);
                    }
                }
                // Nodes are collected first and removed only after the CA() cursor has finished,
                // so the graph does not change while that cursor walks it.
                for (int i = 0; i < Res.R.Count; ++i) {
                    VAR node = (VAR) Res.R.UA(i);
                    for (PXR edges = node.DR(); edges.Q; edges.P()) {
                        OXR edge = edges.UR;
                        Res.S.K(edge);
                        graph.BR(edge);
                    }
                    graph.BR(node);
                }
                for (int i = 0; i < Res.L.Count; ++i) {
                    VAR node = (VAR) Res.L.UA(i);
                    for (PXR edges = node.DR(); edges.Q; edges.P()) {
                        OXR edge = edges.UR;
                        // Edges in ignoredEdges stay in the graph and go into no list.
                        if (ignoredEdges.K(edge)) {
                            continue;
                        }
                        Res.U.K(edge);
                        graph.BR(edge);
                    }
                }
                // This pass runs after the node passes, so it walks GA() on the graph as their BR
                // calls left it.
                for (PXR edges = graph.GA(); edges.Q; edges.P()) {
                    OXR edge = edges.UR;
                    YVR edgeHint = (YVR) hints.O(edge);
                    if (ignoredEdges.K(edge) || edgeHint == null) {
                        continue;
                    }
                    if (edgeHint.I == 1) {
                        Res.U.K(edge);
                    }
                    else {
                        Res.S.K(edge);
                    }
                    graph.BR(edge);
                }
            }
            return Res;
        }

        /// <summary>
        /// A narrower form of the removal above, with no skipped set and no ignoredEdges. Only
        /// nodes with hint I 0 are collected, into R, and removed with their edges, which go to S.
        /// Edges hinted I 1 stay in the graph, so L and U of the result always remain empty.
        /// </summary>
        internal UTR L(JCR graph, BXR hints) {
            UTR Res = new UTR();
            if (hints != null) {
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P()) {
                    VAR node = nodes.IR;
                    YVR hint = (YVR) hints.O(node);
                    if (hint != null && hint.I == 0) {
                        Res.R.K(node);
                    }
                }
                for (int i = 0; i < Res.R.Count; ++i) {
                    VAR node = (VAR) Res.R.UA(i);
                    for (PXR edges = node.DR(); edges.Q; edges.P()) {
                        OXR edge = edges.UR;
                        Res.S.K(edge);
                        graph.BR(edge);
                    }
                    graph.BR(node);
                }
                for (PXR edges = graph.GA(); edges.Q; edges.P()) {
                    OXR edge = edges.UR;
                    YVR edgeHint = (YVR) hints.O(edge);
                    if (edgeHint == null || edgeHint.I == 1) {
                        continue;
                    }
                    Res.S.K(edge);
                    graph.BR(edge);
                }
            }
            return Res;
        }

        internal void R(ISR sequencer, JCR graph, HTR layers, ETR nodeData, UTR hinted, EXR registry, KRR marks) {
            // The loop has no increment clause. Moving through R depends on nq.T().
            for (var nq = hinted.R.YR(); nq.J; ) {
                VAR _node = (VAR) nq.T();
                graph.ER(_node);
                registry.Z(_node, true);
            }
            // An edge goes back in only when graph.WA holds for both endpoints. Other edges stay
            // in S for a later call. Null entries are skipped.
            for (int i = 0; i < hinted.S.Count; ++i) {
                OXR o = (OXR) hinted.S.UA(i);
                if (o == null) {
                    continue;
                }
                if (!graph.WA(o.Q) || !graph.WA(o.P)) {
                    continue;
                }
                graph.ER(o);
                // SA(i--) passes the current index and then steps i back one. The element that
                // moves into that slot is therefore visited next instead of being skipped.
                hinted.S.SA(i--);
            }
            // The sequencer runs only when hinted nodes exist. An SIR gets the marks through SY
            // before VC is called.
            if (hinted.R.Count > 0) {
                if (sequencer is SIR) {
                    ((SIR) (object) sequencer).SY(marks);
                }
                sequencer.VC(graph, layers, nodeData);
            }
            // U edges are re-added only after VC, so the sequencer runs without them. This loop
            // has no null check, unlike the S loop.
            for (int i = 0; i < hinted.U.Count; ++i) {
                OXR o = (OXR) hinted.U.UA(i);
                if (!graph.WA(o.Q) || !graph.WA(o.P)) {
                    continue;
                }
                graph.ER(o);
                hinted.U.SA(i--);
            }
        }

        /// <summary>
        /// Group-scoped form of the reinsertion above. Only R nodes whose hierarchy.J equals group
        /// are re-added. VC still runs whenever R is non-empty, even if no node matched group, and
        /// no marks are passed to the sequencer.
        /// </summary>
        internal void R(ISR sequencer, JCR graph, HTR layers, ETR nodeData, UTR hinted, EXR registry, EKL hierarchy, VAR group) {
            for (var nq = hinted.R.YR(); nq.J; ) {
                VAR _node = (VAR) nq.T();
                if (hierarchy.J(_node) != group) continue;
                graph.ER(_node);
                registry.Z(_node, true);
            }
            for (int i = 0; i < hinted.S.Count; ++i) {
                OXR o = (OXR) hinted.S.UA(i);
                if (o == null) {
                    continue;
                }
                if (!graph.WA(o.Q) || !graph.WA(o.P)) {
                    continue;
                }
                graph.ER(o);
                hinted.S.SA(i--);
            }
            if (hinted.R.Count > 0) {
                sequencer.VC(graph, layers, nodeData);
            }
            for (int i = 0; i < hinted.U.Count; ++i) {
                OXR o = (OXR) hinted.U.UA(i);
                if (!graph.WA(o.Q) || !graph.WA(o.P)) {
                    continue;
                }
                graph.ER(o);
                hinted.U.SA(i--);
            }
        }

        /// <summary>
        /// Replaces the bends of each edge by the corners of its path if that yields fewer points.
        /// </summary>
        protected virtual void CP(JCR R) {
            // The anchor-based line test below treats a bend as lying on the straight path when it
            // is within 0.5 of the interpolated value.
            double tolerance = 0.5;
            for (PXR ceN = R.GA(); ceN.Q; ceN.P()) {
                OXR edge = ceN.UR;
                SGR ypp = R.ZL(edge);
                // Edges with no bend points are left alone.
                if (ypp.U() <= 0) {
                    continue;
                }
                DXR points = new KRA(ypp.U());
                TP path = R.TS(edge);
                ZY segments = path.S();
                // The first path point becomes the anchor (ps, py). The path must yield at least
                // one point.
                IP current = (IP) segments.AR;
                segments.P();
                double ps = current.U, py = current.W;
                if (segments.Q) {
                    IP last = (IP) segments.AR;
                    double ls = last.U, ly = last.W;
                    segments.P();
                    while (segments.Q) {
                        current = (IP) segments.AR;
                        double cs = current.U, cy = current.W;
                        // Interpolates on the line from the anchor to the current point, at the W
                        // value of last. For anchor (0,0), last (5,10) and current (10,20), newPY
                        // = (0-10)*(10-20)/(0-20)+10 = 5, which matches ls, so last is dropped.
                        // For last (0,10) and current (10,10), newPY = 10, which differs from 0 by
                        // more than 0.5, so last is kept as a corner and becomes the new anchor.
                        double newPY = (ps - cs) * (ly - cy) / (py - cy) + cs;
                        if (System.Math.Abs(newPY - ls) > tolerance) {
                            points.K(last);
                            ps = ls;
                            py = ly;
                        }
                        last = current;
                        ls = cs;
                        ly = cy;
                        segments.P();
                    }
                }
                // The bends are replaced only when strictly fewer corners were found. The path's
                // first and final points are never added to points.
                if (points.Count < ypp.U()) {
                    ypp.V();
                    for (int i = 0; i < points.Count; ++i) {
                        IP point = (IP) points.UA(i);
                        ypp.I(point.R, point.L);
                    }
                }
            }
        }

        /// <summary>
        /// Each of these flags is true only when FY returns a boxed true for its key. A null or any
        /// other value gives false.
        /// </summary>
        private bool W() {
            return true.Equals(FY("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled"));
        }

        private bool U() {
            return true.Equals(FY("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled"));
        }

        private bool S() {
            return true.Equals(FY("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges"));
        }

        private bool L() {
            return true.Equals(FY("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled"));
        }

        private bool R() {
            return true.Equals(FY("y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer"));
        }

        internal WUR M() {
            // A non-null FY value that is not IConvertible makes the cast throw
            // InvalidCastException.
            return (WUR) DOL.J((System.IConvertible) FY("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment"));
        }

        private static void R(long R) {
        }

        /// <summary>
        /// Gets the factory that creates the hint objects used by this instance.
        /// </summary>
        public virtual ZTR LD() {
            // Creates a PVR on first use and caches it in hd. Later calls return that same
            // instance while hd is unchanged.
            return hd ?? (hd = new PVR());
        }

        /// <summary>
        /// Every call returns a new object built around the given graph. UD below works the same
        /// way.
        /// </summary>
        public virtual AVR SD(zaldaNia.jalsaTro.Algorithms.Graph R) {
            return new RIA(R);
        }

        public virtual AOR UD(zaldaNia.jalsaTro.Algorithms.Graph R) {
            return new HIA(R);
        }

        /// <summary>
        /// Merges children's layer hints onto group nodes. For each group, a child's hint comes
        /// from groupHints if that holds one, otherwise from the graph's TLR.L provider. If any
        /// child is already conflicting, or two hinted children differ in W, the group is marked
        /// conflicting. Its children are then flagged in childMarks and it is passed to result.F.
        /// Otherwise the group gets the common hint, which may be null, and children whose hint has
        /// U set get constraints.P(hint.W, hint.M).
        /// </summary>
        private static void R(JCR graph, TLR constraints, VDL result, KRR childMarks, KRR groupHints) {
            if (constraints == null || !EKL.RR(graph)) {
                return;
            }
            EKL hierarchy = new EKL(graph);
            TAR markedGroups = new TAR();
            KRR conflicting = UZL.S();
            TAR groups = R(hierarchy);
            BXR layerHints = graph.IR(TLR.L);
            for (IRR groupCursor = groups.EA(); groupCursor.Q; groupCursor.P()) {
                VAR group = groupCursor.IR;
                ILR commonHint = null;
                for (IRR childCursor = hierarchy.O(group).EA(); childCursor.Q; childCursor.P()) {
                    VAR child = childCursor.IR;
                    // A hint already stored for the child takes precedence over the layer hint
                    // from the graph.
                    object hintsObject = groupHints.O(child) != null ? groupHints.O(child) : layerHints.O(child);
                    ILR hint = (ILR) hintsObject;
                    // This check comes before the null-hint check, so a conflicting child marks
                    // its group even if the child has no hint.
                    if (conflicting.K(child)) {
                        conflicting.Z(group, true);
                        break;
                    }
                    if (hint == null) {
                        continue;
                    }
                    if (commonHint == null) {
                        commonHint = hint;
                    }
                    else if (commonHint.W != hint.W) {
                        conflicting.Z(group, true);
                        break;
                    }
                }
                if (conflicting.K(group)) {
                    for (IRR childCursor = hierarchy.O(group).EA(); childCursor.Q; childCursor.P()) {
                        childMarks.Z(childCursor.IR, true);
                    }
                    markedGroups.K(group);
                }
                else {
                    groupHints.D(group, commonHint);
                    for (IRR childCursor = hierarchy.O(group).EA(); childCursor.Q; childCursor.P()) {
                        VAR child = childCursor.IR;
                        ILR hint = (ILR) layerHints.O(child);
                        if (hint != null && hint.U) {
                            groupHints.D(child, constraints.P(hint.W, hint.M));
                        }
                    }
                }
            }
            result.F(markedGroups);
            hierarchy.H();
        }

        /// <summary>
        /// Worklist walk from the children of hierarchy.T. Entries are taken with XL until P holds.
        /// Non-group nodes are dropped. Each group is kept and its children are queued, so the
        /// result holds every group reachable from T.
        /// </summary>
        private static TAR R(EKL hierarchy) {
            TAR groups = new TAR();
            TAR nodes = hierarchy.O(hierarchy.T);
            while (!nodes.P) {
                VAR node = nodes.XL();
                if (!hierarchy.G(node)) {
                    continue;
                }
                groups.V(node);
                nodes.G((DRA) hierarchy.O(node));
            }
            return groups;
        }

        internal sealed partial class HVR : PTR {
            private const double hk = 0.0d;
            private readonly JCR hl;
            private readonly ETR S;
            private BTR U;
            private readonly HTR W;
            private readonly KRR M;
            private readonly NXR I;
            private NMA V;
            private FWA J;
            private DMA T;
            private PVA O;
            private WJA K;
            private TVR G;

            private readonly BXR F;
            private readonly BXR D;
            private readonly BXR Z;
            private readonly BXR Q;
            private readonly BXR P;
            private readonly BXR H;
            private readonly BXR XR;
            private readonly BXR RR;
            private readonly BXR AR;
            private readonly BXR LR;
            private readonly NXR SR;
            private readonly GZL UR;
            private readonly CTL WR = new OOL();
            private readonly CTL MR = new OOL();

            internal System.Collections.IComparer IR;
            internal System.Collections.IComparer VR;

            public HVR(JCR R, HTR L, ETR S, BTR U, KRR W, NXR M, BXR I, BXR V, BXR J, BXR T, NXR O, GZL K) {
                hl = R;
                this.W = L;
                this.S = S;
                this.U = U;
                this.I = M;
                this.M = W;
                F = R.IR(TQR.R);
                D = R.IR(TQR.L);
                Z = R.IR(RQR.V);
                Q = R.IR(RQR.J);
                P = R.IR(TQR.S);
                H = R.IR(TQR.U);
                LR = T;
                RR = I;
                XR = V;
                AR = J;
                SR = O;
                UR = K;
            }

            internal void R(NMA R) {
                V = R;
            }

            internal void R(FWA R) {
                J = R;
            }

            internal void R(TVR R) {
                G = R;
            }

            internal void R(PVA R) {
                O = R;
            }

            internal void R(WJA R) {
                K = R;
            }

            internal void R(DMA R) {
                T = R;
            }

            /// <summary>
            /// This overload is unsupported and always throws.
            /// </summary>
            public VAR R(object R) {
                throw new System.NotSupportedException();
            }

            public VAR R(NTR R, OXR L) {
                // Creates the node with ZR and then passes it through JR before returning it.
                VAR result = ZR(R, L);
                JR(result);
                return result;
            }

            public void JR(VAR R) {
                L(R);
            }

            /// <summary>
            /// Node data of type KJR is replaced by the QTR that its R() returns, and that
            /// replacement is stored in M under the node.
            /// </summary>
            public void TR(VAR R) {
                QTR data = S.U(R);
                if (data is KJR) {
                    data = ((KJR) (object) data).R();
                    M.D(R, data);
                }
            }

            public VAR OR(NTR R, VAR L, OXR S) {
                return OR(R, L, S, null);
            }

            /// <summary>
            /// Creates a node on layer R at one end of edge S. It uses YS(S) when L is S's Q
            /// endpoint and PS(S) otherwise. Any L other than Q is treated as the P end.
            /// </summary>
            public VAR OR(NTR R, VAR L, OXR S, VKR U) {
                VAR _node = hl.KR();
                hl.WS(_node, 0, 0);
                bool start = L == S.Q;
                IP pos = start ? hl.YS(S) : hl.PS(S);
                hl.MS(_node, pos.R, pos.L);
                this.L(_node, start ? S.Q : S.P, S, U);
                R.J(_node);
                return _node;
            }

            /// <summary>
            /// Removes node R from its layer and the graph, keeping its place as a bend of edge
            /// data.T. When data.O is the edge's Q endpoint, the point is prepended by appending
            /// (0,0), shifting every point one index up and overwriting index 0. For example, [a,b]
            /// becomes [a,b,0], then [a,a,b], then [new,a,b]. Otherwise the point is appended.
            /// </summary>
            public void KR(VAR R) {
                QTR data = S.U(R);
                NTR lf = W.W(data.K);
                VAR on = data.O;
                OXR e = data.T;
                SGR ch = hl.CL(e);
                if (e.Q == on) {
                    ch.I(0, 0);
                    for (int i = ch.U() - 1; i >= 1; --i) {
                        IP next = ch.W(i - 1);
                        ch.M(i, next.R, next.L);
                    }
                    ch.M(0, hl.PL(R), hl.YS(e).W);
                }
                else {
                    ch.I(hl.PL(R), hl.PS(e).W);
                }
                lf.I(R);
                hl.FR(R);
            }

            public VAR GR(OXR R, bool L) {
                return GR(R, L, null);
            }

            /// <summary>
            /// Puts a new node on the layer of the chosen endpoint, Q when L is true and P
            /// otherwise. It saves the edge's FS or DS value in WR or MR, sets ZS or QS to A.IP.S,
            /// and reconnects the edge so the new node replaces that endpoint.
            /// </summary>
            public VAR GR(OXR R, bool L, VKR S) {
                int l = this.S.U(L ? R.Q : R.P).K;
                VAR _node = hl.KR();
                hl.WS(_node, 0, 0);
                IP pos = L ? hl.YS(R) : hl.PS(R);
                hl.MS(_node, pos.R, pos.L);
                this.R(_node, L ? R.Q : R.P, R, S);
                W.W(l).J(_node);
                if (L) {
                    WR.G(R, hl.FS(R));
                    hl.ZS(R, A.IP.S);
                    hl.YR(R, _node, R.P);
                }
                else {
                    MR.G(R, hl.DS(R));
                    hl.QS(R, A.IP.S);
                    hl.YR(R, R.Q, _node);
                }
                return _node;
            }
        }

        /// <summary>
        /// Orders by the ints that R.F returns, in descending order. For values 5 and 3 the result
        /// is -1, so the larger value sorts first.
        /// </summary>
        private sealed class OVR : System.Collections.IComparer {
            private BXR R;

            internal OVR(BXR provider) {
                R = provider;
            }

            public int Compare(object o1, object o2) {
                int i1 = R.F(o1);
                int i2 = R.F(o2);

                if (i1 > i2) {
                    return -1;
                }
                if (i1 < i2) {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns M's value for a key unless W.K reports the key, in which case it returns null. A
        /// null M also gives null.
        /// </summary>
        private sealed class KVR : UB {
            private readonly KRR W;
            private readonly BXR M;

            public KVR(KRR R, BXR L) {
                W = R;
                M = L;
            }

            public override object O(object R) {
                return !W.K(R) ? M?.O(R) : null;
            }
        }

        /// <summary>
        /// Holds an OLR that derived classes may extend. S() distinguishes the two kinds: GVR
        /// answers true and FVR answers false.
        /// </summary>
        private abstract class CVR {
            private OLR hj;

            public abstract bool S();

            public virtual OLR R() {
                return hj;
            }

            public virtual void L(OLR R) {
                hj = R;
            }
        }

        private class GVR : CVR {
            internal GVR(OLR R) {
                L(R);
            }

            public override bool S() {
                return true;
            }
        }

        private class FVR : CVR {
            private NTR R;

            internal FVR(NTR layer) {
                R = layer;
            }

            public override bool S() {
                return false;
            }

            /// <summary>
            /// Besides storing the value, this also copies it into the V of the layer given at
            /// construction.
            /// </summary>
            public override void L(OLR R) {
                base.L(R);
                this.R.V = R;
            }
        }

        /// <summary>
        /// Orders elements by layer, then by index. The layer is the hint's W.K when a hint exists,
        /// otherwise S at the element's L.F index. A zero result from MWR.J on the layers falls
        /// back to MWR.J on the indices. S must cover every index L.F returns for unhinted
        /// elements.
        /// </summary>
        internal class DVR : IComparer {
            private BXR R;
            private BXR L;
            private int[] S;

            internal DVR(BXR R, BXR L, int[] S) {
                this.R = R;
                this.L = L;
                this.S = S;
            }

            public virtual int Compare(object o1, object o2) {
                int _i1 = L.F(o1);
                int _i2 = L.F(o2);
                ILR h1 = (ILR) R.O(o1);
                ILR h2 = (ILR) R.O(o2);

                // Retrieve the layer of the 1st element
                int l1;
                if (h1 != null) {
                    l1 = h1.W.K;
                }
                else {
                    l1 = this.S[_i1];
                }

                // Retrieve the layer of the 2nd element
                int l2;
                if (h2 != null) {
                    l2 = h2.W.K;
                }
                else {
                    l2 = this.S[_i2];
                }

                int result = MWR.J(l1, l2);
                if (result != 0) {
                    return result;
                }
                result = MWR.J(_i1, _i2);

                return result;
            }
        }

        private sealed class ZVR : TVR.SVR {
            private readonly VAR R;
            private readonly FTL L;

            public ZVR(VAR R, FTL L) {
                this.R = R;
                this.L = L;
            }

            /// <summary>
            /// Adds L first, when it is non-null and not the stored node, and then always adds R.
            /// </summary>
            public void S(VAR R, VAR L) {
                if (L != null && L != this.R) {
                    this.L.K(L);
                }
                this.L.K(R);
            }
        }

        private sealed class QVR : UB {

            private readonly EKL W;

            public QVR(EKL R) {
                W = R;
            }

            /// <summary>
            /// True only when both hierarchy tests G and F hold for the node.
            /// </summary>
            public override bool K(object R) {
                VAR node = (VAR) R;
                return W.G(node) && W.F(node);
            }
        }

        public sealed class YVR {
            internal readonly sbyte I;

            private YVR(PIR R) {
                I = (sbyte) R;
            }

            public static readonly YVR R = new YVR(PIR.R);

            internal static readonly YVR L = new YVR(PIR.L);

            internal static readonly YVR S = new YVR(PIR.S);

            internal static readonly YVR U = new YVR(PIR.U);

            internal static readonly YVR W = new YVR(PIR.M);

            internal static readonly YVR M = new YVR(PIR.W);

            public PIR V => (PIR) I;
        }

        private sealed class PVR : ZTR {
            public object R(object R) {
                return YVR.L;
            }

            public object L(object R) {
                return YVR.S;
            }

            public object M(OXR R) {
                return YVR.L;
            }

            public object I(OXR R) {
                return YVR.S;
            }

            public object S(object R) {
                return YVR.U;
            }

            public object U(object R) {
                return YVR.W;
            }

            public object W(object R) {
                return YVR.M;
            }
        }
    }
}
