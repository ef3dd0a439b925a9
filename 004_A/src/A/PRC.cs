/*
 * Sorts a graph's nodes into lanes and then answers lane questions for single nodes. K(YFK, AOZ)
 * must run first. It creates a NodeInfo for every node and passes some nodes and edges to a KBZ.
 * An MM assigner and a VKK sequencer then fill a LaneList through the shared InfoProvider, after
 * which the method records each lane's extent, width, mean centre and whether it holds unmarked
 * nodes. K(QR) reads a node's lane index, and K(QR, YFK, ZR) turns the recorded data of the
 * nearest occupied lanes into the space a node may take.
 */
namespace A {
    using System;

    internal class PRC {

        private const double Margin = 100.0;

        //ZR
        private ZR nodeLanes;
        //double[]
        private double[] laneMin;
        //double[]
        private double[] laneMax;
        //double[]
        private double[] laneCenter;
        //bool[]
        private bool[] laneOccupied;
        //double[]
        private double[] laneWidth;

        // double
        private double spacing;
        /// <summary>
        /// K is the gap kept between a node and a neighbouring occupied lane in the lane-bounds
        /// query, and it is part of the padding GetBounds adds around the nodes.
        /// </summary>
        internal PRC(double K) {
            this.spacing = K;
        }

        //void
        public virtual void K(YFK K, AOZ Z) {
            // Rebuilt on each call, so lane indices from an earlier run are replaced; every node
            // present now starts at -1 and keeps it unless a lane below lists it.
            this.nodeLanes = MBZ.I();
            UA graphBounds = K.WZ();
            ZR nodeInfos = MBZ.I();
            HV edgeInfos = MBZ.O();
            // The assigner, the sequencer and each Lane look node data up through this provider,
            // and Lane.L casts the result to IMutableNodeInfo, so every node needs its NodeInfo
            // before lane work starts.
            NXK provider = new PRC.InfoProvider(nodeInfos, edgeInfos);
            MV nodes = K.AC();
            while (nodes.M) {
                QR node = nodes.SK;
                this.nodeLanes.G(nodes.SK, -1);
                // Parent, descriptor and direction are passed as null; the NodeInfo constructor
                // turns the null direction into OXK.TZK.K.
                SXK value = new PRC.NodeInfo(null, null, null);
                nodeInfos.R(node, value);
                nodes.G();
            }
            HXK lanes = new PRC.LaneList(provider);
            // markedNodes is used below without a null check, unlike included, so data must be
            // registered under MAZ.EF before this call.
            BV markedNodes = K.SK(MAZ.EF);
            KBZ hider = new KBZ(K);
            KJ markedList = new KJ();
            MV allNodes = K.AC();
            // Nodes for which Z.W holds, and marked nodes, go to hider.V before lane assignment;
            // marked ones are also collected so they alone can be passed to hider.P after the
            // assigner has run.
            while (allNodes.M) {
                QR node = allNodes.SK;
                if (Z.W(node)) {
                    hider.V(node);
                }
                else if (markedNodes.P(node)) {
                    markedList.P(node);
                    hider.V(node);
                }
                allNodes.G();
            }
            // Edges whose YK is set go to hider.V as well, before the assigner runs.
            for (TV edges = K.DC(); edges.M; edges.G()) {
                KV edge = edges.XK;
                if (edge.YK) {
                    hider.V(edge);
                }
            }
            // The assigner fills lanes through the provider, with UH set to 30.0 for this run.
            MM assigner = new MM();
            assigner.UH = 30.0;
            assigner.BH(K, lanes, provider);
            // Only the marked nodes are passed to hider.P at this point, between assignment and
            // sequencing; nodes for which Z.W held are left as they are until hider.D at the end.
            hider.P(markedList, true);
            BV included = K.SK(MAZ.WF);
            // Second edge pass: besides YK edges, edges outside the MAZ.WF selection go to
            // hider.V, but only when such a selection is registered.
            for (TV edges = K.DC(); edges.M; edges.G()) {
                KV edge = edges.XK;
                if (edge.YK || (included != null && !included.P(edge))) {
                    hider.V(edge);
                }
            }
            // markedNodes is registered under OXK.PZ just for the sequencer run and removed right
            // after it, so the key holds the data only while the sequencer runs.
            K.FZ(OXK.PZ, markedNodes);
            VKK sequencer = new VKK(new KKK());
            sequencer.BH(K, lanes, provider);
            K.SZ(OXK.PZ);
            // Per-lane arrays are indexed by the lane's position in lanes, the same index that
            // nodeLanes stores for each member.
            this.laneMin = new double[lanes.T()];
            this.laneMax = new double[lanes.T()];
            this.laneWidth = new double[lanes.T()];
            this.laneCenter = new double[lanes.T()];
            this.laneOccupied = new bool[lanes.T()];
            for (int i = 0; i < lanes.T(); i++) {
                AXK lane = lanes.O(i);
                // Extents are seeded from the graph bounds XK and ZK and then moved by Math.Min
                // and Math.Max over unmarked members only, so marked members affect width and lane
                // index but not extent or centre.
                this.laneMin[i] = graphBounds.XK;
                this.laneMax[i] = graphBounds.ZK;
                int count = 0;
                MV members = lane.D.QC();
                while (members.M) {
                    QR member = members.SK;
                    // Every member, marked or not, widens the lane to at least its own II size and
                    // gets this lane's index.
                    this.laneWidth[i] = Math.Max(this.laneWidth[i], K.II(member));
                    this.nodeLanes.G(member, i);
                    if (!markedNodes.P(member)) {
                        count++;
                        this.laneCenter[i] += K.GZ(member);
                        this.laneMin[i] = Math.Min(this.laneMin[i], K.KI(member));
                        this.laneMax[i] = Math.Max(this.laneMax[i], K.KI(member) + K.II(member));
                        this.laneWidth[i] = Math.Max(this.laneWidth[i], this.laneMax[i] - this.laneMin[i]);
                    }
                    members.G();
                }
                // A lane with only marked members stays unoccupied with centre 0, and the
                // lane-bounds query skips it when looking for neighbours; unmarked members with GZ
                // 40 and 60 give centre 50.
                if (count > 0) {
                    this.laneOccupied[i] = true;
                    this.laneCenter[i] /= count;
                }
            }
            // hider.D runs last, after all lane values have been measured.
            hider.D();
        }

        /// <summary>
        /// Returns the column in the two-dimensional layout in
        /// which the node {@link QR node} resides.
        /// </summary>
        public virtual int K(QR K) {
            // Returns -1 for a node that no lane holds; nodeLanes is created in K(YFK, AOZ), so
            // that method must have run.
            return this.nodeLanes.V(K);
        }

        /// <summary>
        /// Returns the bounds of the lane in which the node {@link QR node}
        /// in the graph resides.
        /// </summary>
        //YA
        public virtual YA K(QR K, YFK Z, ZR I) {
            // Lane index from the last K(YFK, AOZ); a node outside every lane gets null instead of
            // bounds.
            int lane = this.nodeLanes.V(K);
            if (lane < 0) {
                return null;
            }
            UA bounds = this.GetBounds(Z, K, (BV)I);
            double left = bounds.ZK;
            double leftCenter = bounds.ZK;
            // Walk outwards to the nearest occupied lane on each side, skipping lanes that hold
            // only marked nodes, and keep spacing clear of that lane's extent.
            int i = lane - 1;
            while (i >= 0) {
                if (this.laneOccupied[i]) {
                    left = this.laneMax[i] + spacing;
                    leftCenter = this.laneCenter[i];
                    break;
                }
                i--;
            }
            double right = bounds.XK;
            double rightCenter = bounds.XK;
            for (i = lane + 1; i < this.laneOccupied.Length; i++) {
                if (this.laneOccupied[i]) {
                    right = this.laneMin[i] - spacing;
                    rightCenter = this.laneCenter[i];
                    break;
                }
            }
            // If the gap between neighbours cannot fit the node's II size, use the space between
            // the neighbour centres, or, when even that is too small, a span of exactly II centred
            // midway between them; centres 100 and 140 with size 60 give shift 10, start 90 and
            // span 90 to 150, centred on 120.
            if (right - left <= Z.II(K)) {
                if (rightCenter - leftCenter > Z.II(K)) {
                    return new YA(bounds.M, leftCenter, bounds.Q, rightCenter - leftCenter);
                }
                double shift = (leftCenter - rightCenter + Z.II(K)) * 0.5;
                return new YA(bounds.M, leftCenter - shift, bounds.Q, Z.II(K));
            }
            // Otherwise the whole gap is returned; the span fills the second and fourth YA
            // arguments, while the first and third are copied from bounds.
            return new YA(bounds.M, left, bounds.Q, right - left);
        }

        //UA
        private UA GetBounds(YFK K, QR Z, BV I) {
            //VH
            VH size = K.XI(Z);
            bool found = false;
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            for (MV nodes = K.AC(); nodes.M; nodes.G()) {
                if (I == null || I.P(nodes.SK)) {
                    //YSK
                    YSK box = K.VZ(nodes.SK);
                    minX = Math.Min(minX, box.O);
                    minY = Math.Min(minY, box.F);
                    maxX = Math.Max(maxX, box.O + box.S);
                    maxY = Math.Max(maxY, box.F + box.T);
                    found = true;
                }
            }
            // With no selected node the result is a box at the origin with node Z's size.
            if (!found) {
                return new UA.XA(0.0, 0.0, size.VK, size.RK);
            }
            // Otherwise each side is padded by spacing, 100.0 and Z's size in that direction;
            // spacing 20, size.VK 40 and boxes from 0 to 200 give start -160 and width 520, ending
            // at 360.
            return new UA.XA(minX - this.spacing - size.VK - 100.0, minY - this.spacing - size.RK - 100.0, maxX - minX + 2.0 * (this.spacing + 100.0 + size.VK), maxY - minY + 2.0 * (this.spacing + 100.0 + size.RK));
        }

        /// <summary>
        /// Shared node data for lanes: lane, position, node and descriptor can be set through
        /// IMutableNodeInfo, while edge members throw NotSupportedException and port members return
        /// null or 0 unless a subclass overrides them.
        /// </summary>
        private abstract class NodeInfoBase : PRC.IMutableNodeInfo {
            internal AXK lane;
            internal int position;
            internal readonly GXK parent;
            internal QUK descriptor;
            internal QR node;

            //NCK
            public abstract NCK CK {
                get;
            }
            internal NodeInfoBase(GXK K, QUK Z) {
                this.parent = K;
                this.descriptor = Z;
            }

            //OXK.TZK
            public virtual OXK.TZK S {
                // Default direction; NodeInfo overrides it with the value fixed at construction.
                get {
                    return OXK.TZK.K;
                }
            }

            //QUK
            public QUK T {
                get {
                    return this.descriptor;
                }
            }

            //GXK
            public GXK L {
                get {
                    return this.parent;
                }
            }

            //KV
            public virtual KV H {
                get {
                    throw new NotSupportedException();
                }
            }

            //void
            public virtual void K(KV K) {
                throw new NotSupportedException();
            }

            //QR
            public virtual QR D {
                get {
                    throw new NotSupportedException();
                }
            }

            //void
            public virtual void K(QR K) {
                throw new NotSupportedException();
            }

            //int
            public virtual int P {
                // Reads the lane's current index, so the value follows inserts and removals of
                // lanes; it fails before TK has assigned a lane.
                get {
                    return this.lane.H;
                }
            }

            public virtual QR W {
                get {
                    return null;
                }
            }

            /// <summary>
            /// Position inside the lane as last set by BK; Lane.L, Lane.W and Lane.S(QR) keep it
            /// equal to the node's place in the lane's list.
            /// </summary>
            public virtual int V {
                get {
                    return this.position;
                }
            }

            public virtual void TK(AXK K) {
                this.lane = K;
            }

            public virtual void BK(int K) {
                this.position = K;
            }
            //HXK
            public virtual HXK R {
                get {
                    return null;
                }
            }

            //object
            public virtual object J {
                get {
                    return null;
                }
            }

            //QR
            public virtual QR M {
                get {
                    return this.node;
                }
            }

            public virtual void LK(QR K) {
                this.node = K;
            }

            //XR
            public virtual XR G {
                get {
                    return null;
                }
            }

            //XR
            public virtual XR HK(KV K) {
                throw new NotSupportedException();
            }

            public virtual void AK(XR K) {
                throw new NotSupportedException();
            }

            public virtual int Q() {
                return 0;
            }

            //ZH
            public virtual ZH YK(int K) {
                return null;
            }

            //ZH
            public virtual ZH KK(int K, YSK Z) {
                throw new NotSupportedException();
            }

            public virtual void NK(QUK K) {
                this.descriptor = K;
            }
        }

        /// <summary>
        /// Adds an edge-cell list and four port slots, both created on first use, plus a fixed
        /// direction.
        /// </summary>
        private class NodeInfo : PRC.NodeInfoBase, IMutableNodeInfo {
            // XV
            internal XV edges;
            internal ZH[] portInfos;
            internal readonly OXK.TZK direction;
            internal NodeInfo(GXK K, QUK Z, OXK.TZK I) : base(K, Z) {
                // A null direction becomes OXK.TZK.K, which K(YFK, AOZ) relies on when it passes
                // null.
                if (I == null) {
                    I = OXK.TZK.K;
                }
                this.direction = I;
            }

            //OXK.TZK
            public override OXK.TZK S {
                get {
                    return this.direction;
                }
            }

            //NCK
            public override NCK CK {
                get {
                    return NCK.K;
                }
            }

            public override XR G {
                get {
                    if (this.edges != null) {
                        return this.edges.UK;
                    }
                    return null;
                }
            }

            //XR
            public override XR HK(KV K) {
                // The edge list is created on the first add; HK returns the list cell so that AK
                // can later remove exactly that entry.
                if (this.edges == null) {
                    this.edges = new XV();
                }
                return this.edges.L(K);
            }

            public override void AK(XR K) {
                // No null check here, so AK may only be called with a cell that HK returned for
                // this node.
                this.edges.PK(K);
            }

            //int
            public override int Q() {
                if (this.edges != null) {
                    return this.edges.Count;
                }
                return 0;
            }

            //ZH
            public override ZH KK(int K, YSK Z) {
                // Ports are cached per index 0 to 3, so a later call with a different box Z
                // returns the first cached ZH unchanged; an index outside 0 to 3 throws
                // IndexOutOfRangeException.
                if (this.portInfos == null) {
                    this.portInfos = new ZH[4];
                }
                if (this.portInfos[K] != null) {
                    return this.portInfos[K];
                }
                // Indices 0 and 2 take Z.S as the second argument and 1 and 3 take Z.T; the third
                // argument is 0 for indices 0 and 3, Z.S for 1 and Z.T for 2.
                switch (K) {
                    case 0:
                        this.portInfos[K] = new ZH(0.0, Z.S, 0.0);
                        break;
                    case 1:
                        this.portInfos[K] = new ZH(0.0, Z.T, Z.S);
                        break;
                    case 2:
                        this.portInfos[K] = new ZH(0.0, Z.S, Z.T);
                        break;
                    case 3:
                        this.portInfos[K] = new ZH(0.0, Z.T, 0.0);
                        break;
                }
                return this.portInfos[K];
            }

            //ZH
            public override ZH YK(int K) {
                // Unlike KK this only reads the cache, returning null when no port has been
                // created for that index.
                if (this.portInfos != null) {
                    return this.portInfos[K];
                }
                return null;
            }
        }

        /// <summary>
        /// Answers the lookups of the assigner, sequencer and lanes from the two maps built in
        /// K(YFK, AOZ); results are cast, so a stored value of another type throws
        /// InvalidCastException.
        /// </summary>
        private sealed class InfoProvider : NXK {
            internal ZR nodeInfos;
            internal HV edgeInfos;
            public InfoProvider(ZR K, HV Z) {
                this.nodeInfos = K;
                this.edgeInfos = Z;
            }

            //TXK
            public TXK I(KV K) {
                return (TXK)this.edgeInfos.D(K);
            }

            //SXK
            public SXK U(QR K) {
                return (SXK)this.nodeInfos.D(K);
            }
        }

        /// <summary>
        /// Ordered lanes sharing one provider; stored lane indices are renumbered lazily, and dirty
        /// is set whenever an insert or removal shifts later lanes.
        /// </summary>
        private sealed class LaneList : HXK {
            //UV
            internal readonly UV lanes;
            //NXK
            internal readonly NXK provider;
            //bool
            internal bool dirty;
            internal LaneList(NXK K) {
                this.lanes = new ZRK();
                this.provider = K;
            }

            //HXK
            public HXK U() {
                // Creates an empty list that shares this provider, not a copy of the lanes.
                return new PRC.LaneList(this.provider);
            }

            //AXK
            public AXK O(int K) {
                return (AXK)this.lanes.UC(K);
            }

            //AXK
            public AXK F(LCK K, int Z) {
                // Z equal to Count appends without setting dirty, since no index moves; Z above
                // Count throws IndexOutOfRangeException; a smaller Z inserts and sets dirty,
                // because every later lane's stored index is now one too low.
                if (this.lanes.Count <= Z) {
                    if (this.lanes.Count != Z) {
                        throw new IndexOutOfRangeException();
                    }
                    AXK appended = new PRC.LaneList.Lane(this, (sbyte)K, Z);
                    this.lanes.P(appended);
                    return appended;
                }
                AXK inserted = new PRC.LaneList.Lane(this, (sbyte)K, Z);
                this.lanes.P(Z, inserted);
                this.dirty = true;
                return inserted;
            }

            //void
            public void S(int K) {
                // Removing the last lane leaves every other index valid, so dirty is set only for
                // earlier positions; the removed lane's index becomes -1 so that Lane.S refuses a
                // second removal.
                if (K < this.lanes.Count - 1) {
                    this.dirty = true;
                }
                PRC.LaneList.Lane removed = (PRC.LaneList.Lane)this.lanes.XC(K);
                removed.index = -1;
            }

            //int
            public int T() {
                return this.lanes.Count;
            }

            //void
            internal void UpdateIndices() {
                // Rewrites each lane's index from its list position, and only when dirty.
                if (this.dirty) {
                    for (int i = 0; i < this.lanes.Count; i++) {
                        PRC.LaneList.Lane lane = (PRC.LaneList.Lane)this.lanes.UC(i);
                        lane.index = i;
                    }
                    this.dirty = false;
                }
            }

            /// <summary>
            /// One lane: its nodes in order, its edges and its kind, with each node's position kept
            /// in step with its place in the list.
            /// </summary>
            internal sealed class Lane : AXK {
                internal int index;
                internal KJ nodes;
                internal sbyte kind;
                internal SV edges;
                private readonly LaneList owner;
                public Lane(PRC.LaneList K, sbyte Z, int I) {
                    this.owner = K;
                    this.nodes = new KJ();
                    this.edges = new SV();
                    this.index = I;
                    this.kind = Z;
                }

                //void
                public void S() {
                    // A lane already removed has index -1 and throws InvalidOperationException
                    // here.
                    if (this.index < 0) {
                        throw new InvalidOperationException();
                    }
                    this.owner.S(this.H);
                }

                //void
                public void L(QR K) {
                    // Appends the node and records this lane and its position, which is the count
                    // before the add; the node's info must be an IMutableNodeInfo.
                    PRC.IMutableNodeInfo info = (IMutableNodeInfo)this.owner.provider.U(K);
                    info.TK(this);
                    info.BK(this.nodes.Count);
                    this.nodes.P(K);
                }

                //int
                public int H {
                    get {
                        // Reading H renumbers all lanes first when the owner is dirty, so the
                        // result matches the current order.
                        if (this.owner.dirty) {
                            this.owner.UpdateIndices();
                        }
                        return this.index;
                    }
                }
                //CM
                public CM T {
                    // Always reads null and ignores writes.
                    get {
                        return null;
                    }
                    set {
                    }
                }

                //KJ
                public KJ D {
                    get {
                        return this.nodes;
                    }
                }

                //LCK
                public LCK P {
                    get {
                        return (LCK)this.kind;
                    }
                }

                //void
                public void W(XV K) {
                    // Reorders the lane to match K. It needs the same number of entries, writes
                    // K's nodes into the existing cells in order and sets positions 0, 1, 2 and so
                    // on; the nodes' lane is not changed.
                    if (K.Count != this.nodes.Count) {
                        throw new ArgumentException();
                    }
                    XR source = K.UK;
                    XR target = this.nodes.UK;
                    int position = 0;
                    while (source != null) {
                        QR node = (QR)source.F;
                        target.F = node;
                        PRC.IMutableNodeInfo info = (IMutableNodeInfo)this.owner.provider.U(node);
                        info.BK(position);
                        position++;
                        source = source.U();
                        target = target.U();
                    }
                }

                //void
                public void S(QR K) {
                    // Removes the first cell holding K, if any, then renumbers every remaining
                    // node from 0; the renumbering also runs when K is not in the lane.
                    int position = 0;
                    //XR
                    for (XR cell = this.nodes.UK; cell != null; cell = cell.U()) {
                        if (cell.F == K) {
                            this.nodes.PK(cell);
                            break;
                        }
                    }
                    for (XR cell = this.nodes.UK; cell != null; cell = cell.U()) {
                        PRC.IMutableNodeInfo info = (IMutableNodeInfo)this.owner.provider.U((QR)cell.F);
                        info.BK(position);
                        position++;
                    }
                }

                //XV
                public XV V {
                    get {
                        return this.edges;
                    }
                }

                //void
                public void R(KV K) {
                    this.edges.P(K);
                }
            }
        }

        /// <summary>
        /// Setter side of the node data: Lane uses TK and BK, and the other members set the node,
        /// the descriptor and edge cells.
        /// </summary>
        private interface IMutableNodeInfo : SXK {
            //void
            void TK(AXK K);

            //void
            void BK(int K);

            //void
            void LK(QR K);

            //void
            void NK(QUK K);

            //XR
            XR HK(KV K);

            //void
            void AK(XR K);
        }
    }
}
