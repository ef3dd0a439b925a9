/*
 * Lays out a graph group by group. A partition step gives each node a group, and each edge whose
 * two ends land in different groups is marked. Up to three steps then run in a fixed order. The
 * core layouter runs with the marked edges hidden, so it sees only edges inside groups. A JDK step
 * and then a ZDK step each get the partition and the edge marks. The nested classes supply the
 * interchangeable steps, and the ZDK variants pass the marks to their layouter through keyed
 * providers that they register on the graph and later remove.
 */
using System;
namespace A {
    public class DDK:AT {
        internal DDK.NDK K;
        internal DDK.JDK R;
        internal DDK.ZDK J;
        public DDK() {
        }
        public override bool ZX(EGK graph) {
            return ZO(graph);
        }
        /// <summary>
        /// The partition step is required because every later step reads the partition map it
        /// fills. Both temporary maps come from the graph and are handed back to it at the end with
        /// JN and NN.
        /// </summary>
        public override void NX(EGK graph) {
            if (this.K == null) {
                throw new InvalidOperationException("PartitionFinder must not be null");
            }
            NM partition = graph.KN();
            this.K.J(graph, partition);
            FL interEdges = graph.RN();
            BL edges = graph.FR();
            for (; edges.Q; edges.V()) {
                RL edge = edges.ZK;
                // The mark is true when the two ends got different partition values. For ends in
                // partitions 2 and 5, the inner comparison is false, and comparing that with false
                // yields true.
                interEdges.M(edge, partition.P(edge.Q) == partition.P(edge.V) == false);
            }
            // The hider is active only around the core run. F() shows the inter-group edges again
            // before the JDK and ZDK steps, which work on them.
            if (OB != null) {
                VXN hider = new VXN(graph);
                hider.P(new XL(graph.FR(), (DL)interEdges));
                OB.NX(graph);
                hider.F();
            }
            if (this.R != null) {
                this.R.R(graph, partition, interEdges);
            }
            if (this.J != null) {
                this.J.S(graph, partition, interEdges);
            }
            graph.JN(interEdges);
            graph.NN(partition);
        }
        public virtual DDK.NDK KW {
            set {
                K = value;
            }
            get {
                return K;
            }
        }
        public virtual DDK.JDK RW {
            set {
                R = value;
            }
            get {
                return R;
            }
        }
        public virtual DDK.ZDK NW {
            set {
                J = value;
            }
            get {
                return J;
            }
        }
        /// <summary>
        /// A final step that runs a QUK layouter in one of two ways. Either the inter-group edges
        /// are passed as a selection under a configurable key, or port constraints are generated
        /// for the edges inside groups. Both paths end in LayoutWithPadding.
        /// </summary>
        public class HDK:DDK.ZDK {
            private QUK layouter;
            private System.Object selectionKey;
            private bool useSelection;
            private double paddingRatio;
            /// <summary>
            /// With the default padding ratio of -1.0, both paddings computed in LayoutWithPadding
            /// come out negative. For 200 by 100 they are -100 vertical and -200 horizontal, so no
            /// wall nodes are added unless T is set.
            /// </summary>
            public HDK() {
                QUK.YUK defaultStage = new QUK.YUK();
                defaultStage.HF = YFK.R;
                defaultStage.IRK = 0.75;
                layouter = new QUK();
                layouter.IKK = defaultStage;
                selectionKey = RBK.Z;
                useSelection = false;
                paddingRatio = -1.0;
            }
            public virtual bool U {
                set {
                    useSelection = value;
                }
                get {
                    return useSelection;
                }
            }
            public virtual System.Object F {
                set {
                    selectionKey = value;
                }
                get {
                    return selectionKey;
                }
            }
            public virtual QUK I {
                set {
                    layouter = value;
                }
                get {
                    return layouter;
                }
            }
            /// <summary>
            /// Padding as a fraction of the shorter bound side: the height when the graph is wider
            /// than tall, otherwise the width.
            /// </summary>
            public virtual double T {
                set {
                    paddingRatio = value;
                }
                get {
                    return paddingRatio;
                }
            }
            public virtual void S(EGK graph, DL partition, DL interEdges) {
                if (useSelection) {
                    LayoutWithSelection(graph, interEdges);
                } else {
                    LayoutWithPortConstraints(graph, interEdges);
                }
            }
            private void LayoutWithSelection(EGK graph, DL interEdges) {
                // The inter-edge map is registered under the selection key just for this run and
                // removed afterwards. Any provider that was already stored under that key is
                // put back.
                DL previousProvider = graph.GK(selectionKey);
                graph.HN(selectionKey, interEdges);
                // Only stage types recognised here receive the key. A stage of any other type runs
                // without it.
                BQ stage = layouter.IKK;
                if (stage is QUK.YUK) {
                    ((QUK.YUK)stage).CJ = selectionKey;
                } else {
                    if (stage is UIK) {
                        ((UIK)stage).CJ = selectionKey;
                    }
                }
                stage = layouter.TKK;
                if (stage is KTK) {
                    ((KTK)stage).CJ = selectionKey;
                }
                LayoutWithPadding(graph);
                graph.GN(selectionKey);
                if (previousProvider != null) {
                    graph.HN(selectionKey, previousProvider);
                }
            }
            private void LayoutWithPortConstraints(EGK graph, DL interEdges) {
                // A constraint already stored for an edge always wins. Otherwise, only edges
                // inside a group get a factory constraint, with the flag set to true for the K map
                // and false for the R map. Inter-group edges without a previous constraint get no
                // entry.
                DL previousRConstraints = graph.GK(KSK.R);
                DL previousKConstraints = graph.GK(KSK.K);
                FL kConstraints = graph.RN();
                FL rConstraints = graph.RN();
                WDK factory = new WDK();
                BL edges = graph.FR();
                for (; edges.Q; edges.V()) {
                    RL edge = edges.ZK;
                    bool isInterEdge = interEdges.I(edge);
                    System.Object kConstraint = previousKConstraints != null?previousKConstraints.F(edge):null;
                    if (kConstraint != null) {
                        kConstraints.L(edge, kConstraint);
                    } else if (!isInterEdge) {
                        kConstraints.L(edge, factory.K(graph, edge, true, false));
                    }
                    System.Object rConstraint = previousRConstraints != null?previousRConstraints.F(edge):null;
                    if (rConstraint != null) {
                        rConstraints.L(edge, rConstraint);
                    } else if (!isInterEdge) {
                        rConstraints.L(edge, factory.K(graph, edge, false, false));
                    }
                }
                graph.HN(KSK.K, kConstraints);
                graph.HN(KSK.R, rConstraints);
                LayoutWithPadding(graph);
                // The maps built here are unregistered and released before any earlier providers
                // are registered again under the same keys.
                graph.GN(KSK.R);
                graph.GN(KSK.K);
                graph.JN(rConstraints);
                graph.JN(kConstraints);
                if (previousKConstraints != null) {
                    graph.HN(KSK.K, previousKConstraints);
                }
                if (previousRConstraints != null) {
                    graph.HN(KSK.R, previousRConstraints);
                }
            }
            /// <summary>
            /// Temporarily surrounds the current bounds with four thin wall nodes that are padded
            /// so that the enclosed area keeps the graph's aspect ratio. The layouter runs with
            /// these walls in place, and they are removed afterwards. A negative padding on one
            /// axis suppresses the walls for that axis.
            /// </summary>
            private void LayoutWithPadding(EGK graph) {
                AF bounds = graph.CN();
                double width = bounds.Z;
                double height = bounds.J;
                double ratio = height != 0.0?width / height:1.0;
                double horizontalPadding;
                double verticalPadding;
                // Wide case: for width 200, height 100 and ratio 0.1, the ratio is 2, the vertical
                // padding is 10, the padded height is 120, and the horizontal padding is (240 -
                // 200) / 2 = 20. The padded area is then 240 by 120, which is still 2:1.
                if (ratio > 1.0) {
                    verticalPadding = height * paddingRatio;
                    double paddedHeight = 2.0 * verticalPadding + height;
                    horizontalPadding = (paddedHeight * ratio - width) / 2.0;
                } else {
                    horizontalPadding = width * paddingRatio;
                    double paddedWidth = 2.0 * horizontalPadding + width;
                    verticalPadding = (paddedWidth / ratio - height) / 2.0;
                }
                // Walls are 10 thick. They sit outside the padded area, so the padding space
                // itself stays free.
                double thickness = 10.0;
                WM top = null;
                WM left = null;
                WM bottom = null;
                WM right = null;
                // The top and bottom walls extend past each side by the horizontal inset plus one
                // thickness, so they also cover the corners.
                if (verticalPadding >= 0.0) {
                    double inset = System.Math.Max(horizontalPadding, 0.0);
                    top = graph.UK();
                    graph.HJ(top, width + 2.0 * inset + 2.0 * thickness, thickness);
                    graph.GJ(top, bounds.K - inset - thickness, bounds.R - verticalPadding - thickness);
                    bottom = graph.UK();
                    graph.HJ(bottom, width + 2.0 * inset + 2.0 * thickness, thickness);
                    graph.GJ(bottom, bounds.K - inset - thickness, bounds.R + height + verticalPadding);
                }
                // The side walls span only the padded height and are not lengthened by the
                // thickness, so they fit between the top and bottom walls.
                if (horizontalPadding >= 0.0) {
                    double inset = System.Math.Max(verticalPadding, 0.0);
                    left = graph.UK();
                    graph.HJ(left, thickness, height + 2.0 * inset);
                    graph.GJ(left, bounds.K - horizontalPadding - thickness, bounds.R - inset);
                    right = graph.UK();
                    graph.HJ(right, thickness, height + 2.0 * inset);
                    graph.GJ(right, bounds.K + width + horizontalPadding, bounds.R - inset);
                }
                // While the walls exist, lookups under SHN.K fall back to the item itself. The new
                // wall nodes have no entry of their own and so map to themselves. The original
                // provider is registered again after the run.
                DL previousProvider = graph.GK(SHN.K);
                if (previousProvider != null) {
                    graph.HN(SHN.K, new DDK.HDK.KeyFallbackProvider(previousProvider));
                }
                layouter.NX(graph);
                if (previousProvider != null) {
                    graph.HN(SHN.K, previousProvider);
                }
                // The walls are removed in reverse order of creation.
                if (right != null) {
                    graph.IK(right);
                }
                if (left != null) {
                    graph.IK(left);
                }
                if (bottom != null) {
                    graph.IK(bottom);
                }
                if (top != null) {
                    graph.IK(top);
                }
            }
            /// <summary>
            /// Returns the wrapped provider's value, or the key itself when that value is null.
            /// </summary>
            private sealed class KeyFallbackProvider:CF {
                private readonly DL provider;
                public KeyFallbackProvider(DL provider) {
                    this.provider = provider;
                }
                public override System.Object F(System.Object key) {
                    System.Object value = provider.F(key);
                    return value != null?value:key;
                }
            }
        }
        /// <summary>
        /// Runs a ZT layouter on the whole graph. With U set, the inter-group edges are registered
        /// under the key held in P, and SX is MFK.R. Otherwise SX is MFK.K, and nothing is
        /// registered under the key.
        /// </summary>
        public class GDK:DDK.ZDK {
            internal ZT K;
            private bool useSelection;
            public GDK() {
                K = new ZT();
            }
            public virtual System.Object P {
                set {
                    K.XH = value;
                }
                get {
                    return K.XH;
                }
            }
            public virtual bool U {
                set {
                    useSelection = value;
                }
                get {
                    return useSelection;
                }
            }
            public virtual void S(EGK graph, DL partition, DL interEdges) {
                System.Object key = P;
                // The earlier provider is read in both modes but is put back only in selection
                // mode, because only that mode replaces it.
                DL previousProvider = graph.GK(key);
                if (useSelection) {
                    graph.HN(key, interEdges);
                    this.K.XH = key;
                    this.K.SX = MFK.R;
                } else {
                    this.K.SX = MFK.K;
                }
                this.K.NX(graph);
                if (useSelection) {
                    graph.GN(key);
                    if (previousProvider != null) {
                        graph.HN(key, previousProvider);
                    }
                }
            }
            public virtual ZT L {
                set {
                    K = value;
                }
                get {
                    return K;
                }
            }
        }
        /// <summary>
        /// Always works in selection mode. It runs an AFK layouter, created with OKK 0.0, while the
        /// inter-group edges are registered under its XH key and SX is set to MFK.R. It then
        /// restores whatever was stored under that key before.
        /// </summary>
        public class ODK:DDK.ZDK {
            internal AFK K;
            public ODK() {
                K = new AFK();
                K.OKK = 0.0;
            }
            public virtual System.Object P {
                set {
                    K.XH = value;
                }
                get {
                    return K.XH;
                }
            }
            public virtual void S(EGK graph, DL partition, DL interEdges) {
                System.Object key = P;
                DL previousProvider = graph.GK(key);
                graph.HN(key, interEdges);
                this.K.XH = key;
                this.K.SX = MFK.R;
                this.K.NX(graph);
                graph.GN(key);
                if (previousProvider != null) {
                    graph.HN(key, previousProvider);
                }
            }
            public virtual AFK M {
                set {
                    K = value;
                }
                get {
                    return K;
                }
            }
        }
        /// <summary>
        /// A partition step that counts connected components and hands the graph, the partition
        /// map, the cap Math.Min(K, graph.ER) and a limit to EM.K.
        /// </summary>
        public class XDK:DDK.NDK {
            internal int K;
            internal int R = int.MaxValue;
            public XDK() {
            }
            public virtual void J(EGK graph, NM partition) {
                int componentCount = ML.K((zaldaNia.jalsaTro.Algorithms.Graph)graph).Length;
                // Each component beyond the first raises the limit by one. With R = 4 and 3
                // components, the limit is 6. With the default int.MaxValue, the sum wraps to a
                // negative value, so the limit falls back to R.
                int limit = this.R;
                if (componentCount > 1) {
                    limit += componentCount - 1;
                    if (limit <= 0) {
                        limit = this.R;
                    }
                }
                EM.K((zaldaNia.jalsaTro.Algorithms.Graph)graph, partition, false, System.Math.Min(this.K, graph.ER), limit, (DL)null);
            }
            public virtual int Z {
                set {
                    R = value;
                }
                get {
                    return R;
                }
            }
            public virtual int H {
                set {
                    K = value;
                }
                get {
                    return K;
                }
            }
        }
        /// <summary>
        /// Runs a GGK layouter, configured with FQ = YOK.G, while the inter-group edges are hidden
        /// and then shown again. The partition argument is not read.
        /// </summary>
        public class BDK:DDK.JDK {
            internal GGK K;
            public BDK() {
                K = new GGK();
                K.FQ = YOK.G;
            }
            public virtual void R(EGK graph, DL partition, DL interEdges) {
                VXN hider = new VXN(graph);
                hider.P(new XL(graph.FR(), interEdges));
                this.K.NX(graph);
                hider.F();
            }
            public virtual GGK J {
                set {
                    K = value;
                }
                get {
                    return K;
                }
            }
        }
        /// <summary>
        /// Last step: gets the graph after the core and JDK steps, together with the partition and
        /// the inter-group edge marks.
        /// </summary>
        public interface ZDK {
            void S(EGK graph, DL partition, DL interEdges);
        }
        /// <summary>
        /// Fills the given node map with a group value for each node. DDK.NX calls this before
        /// anything else.
        /// </summary>
        public interface NDK {
            void J(EGK graph, NM partition);
        }
        /// <summary>
        /// Middle step. It runs after the core layouter and before the ZDK step.
        /// </summary>
        public interface JDK {
            void R(EGK graph, DL partition, DL interEdges);
        }
    }
}
