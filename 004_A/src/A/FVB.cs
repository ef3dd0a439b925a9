/*
 * Runs a two-stage layout on an OFC graph with temporary data providers. YL swaps in this
 * instance's orientation, registers a per-node map and lets a ZVB helper build group data. It then
 * picks either a simple stage pair or a grouped pair that share a ZGM grouping and three edge
 * maps. An RWB router and the stages are handed to an XQB layout, which runs; afterwards every
 * temporary map is released and the earlier orientation is put back. The getter and setter pairs
 * hold the options read inside YL, so they must be set before it is called.
 */
namespace A {
    using System;
    #pragma warning disable 108
    internal class FVB : VMC {
        private GCC firstDataProvider;
        private GCC secondDataProvider;
        private bool simpleMode;
        protected short bih;
        protected short bij;
        protected VQB bil;
        private bool routerOption;
        private bool compactionOption;
        private bool layoutOption;
        private bool extraOption;
        private RTC insets;
        private WNC orientation;
        private bool compactOption;
        private bool distributeOption;
        /// <summary>
        /// Spacing passed both to the layout and, through K, to the router; defaults to 25.
        /// </summary>
        private int distance = 25;
        private bool balanceOption = true;
        private int iterationLimit = 50;
        protected short big = 1;
        protected short bii = 1;
        private short routingValue = 2;
        private bool postProcess = true;
        /// <summary>
        /// bil starts as a GXB and is handed only to the grouped second stage, so replacing it
        /// through G(VQB) matters only when simple mode is off.
        /// </summary>
        public FVB(WNC orientation) {
            bil = new GXB();
            this.orientation = orientation;
        }
        public virtual RTC O() {
            return insets;
        }
        public virtual void G(RTC value) {
            insets = value;
        }
        public virtual bool G() {
            return extraOption;
        }
        public virtual void P(bool value) {
            extraOption = value;
        }
        public virtual bool P() {
            return layoutOption;
        }
        public virtual void U(bool value) {
            layoutOption = value;
        }
        public virtual bool Q() {
            return distributeOption;
        }
        public virtual void G(bool value) {
            distributeOption = value;
        }
        public virtual bool S() {
            return compactOption;
        }
        public virtual void S(bool value) {
            compactOption = value;
        }
        public virtual int K() {
            return distance;
        }
        public virtual void M(int value) {
            distance = value;
        }
        public virtual bool J() {
            return simpleMode;
        }
        public virtual void I(bool value) {
            simpleMode = value;
        }
        public virtual short F() {
            return big;
        }
        public virtual void G(short value) {
            big = value;
        }
        public virtual short W() {
            return bih;
        }
        public virtual void M(short value) {
            bih = value;
        }
        public virtual short M() {
            return bii;
        }
        public virtual void P(short value) {
            bii = value;
        }
        public virtual short L() {
            return bij;
        }
        public virtual void U(short value) {
            bij = value;
        }
        public virtual short U() {
            return routingValue;
        }
        public virtual void I(short value) {
            routingValue = value;
        }
        public virtual bool Z() {
            return balanceOption;
        }
        public virtual void M(bool value) {
            balanceOption = value;
        }
        public virtual int T() {
            return iterationLimit;
        }
        public virtual void G(int value) {
            iterationLimit = value;
        }
        public virtual VQB R() {
            return bil;
        }
        public virtual void G(VQB value) {
            bil = value;
        }
        public virtual void L(bool value) {
            routerOption = value;
        }
        public virtual void R(bool value) {
            postProcess = value;
        }
        public virtual void D(bool value) {
            compactionOption = value;
        }
        /// <summary>
        /// Accepts every graph without inspecting it.
        /// </summary>
        public virtual bool PL(OFC graph) {
            return true;
        }
        public virtual void YL(OFC graph) {
            // The current orientation is read before the key is overwritten, so the last line of
            // YL can restore it.
            GCC orientationProvider = graph.LC("PARTITION_ORIENTATION_DPKEY");
            WNC previousOrientation = (WNC)orientationProvider.F(graph);
            graph.EM("PARTITION_ORIENTATION_DPKEY", AOM.I(orientation));
            new DYB();
            // Every node gets the value 5 in a fresh map published under RWB.awb; both the key and
            // the map are removed at the end of YL.
            OCC nodeMap = graph.CM();
            graph.EM(RWB.awb, nodeMap);
            SCC cursor = graph.AB();
            while (cursor.J) {
                nodeMap.Q(cursor.LC, 5);
                cursor.Q();
            }
            ZVB helper = new ZVB();
            // The insets map found under UTC.RC is given to DVB, through which the helper pushes
            // parent insets down to children.
            MCC insetsMap = (MCC)graph.LC(UTC.RC);
            helper.M(new DVB(this, graph, insetsMap));
            helper.G(simpleMode);
            // These providers are stored in fields and fetched again from the graph on each call
            // to YL.
            firstDataProvider = graph.LC(KVB.F);
            secondDataProvider = graph.LC(KVB.K);
            // groupMap is filled by the helper here and shared with the grouped stages and with
            // the post-processing step.
            OCC groupMap = graph.CM();
            helper.G(graph, groupMap, firstDataProvider, secondDataProvider, nodeMap);
            XQB layout = new XQB();
            layout.G(distance);
            layout.I(Q());
            layout.G(insets);
            // Only the maps for the chosen branch are created and the rest stay null; the cleanup
            // below branches the same way, so it never touches a null map.
            MCC edgeMap = null;
            MCC simpleEdgeMap = null;
            ZGM grouping = null;
            MCC firstEdgeMap = null;
            MCC secondEdgeMap = null;
            BTB firstStage;
            SWB secondStage;
            // Simple mode uses one edge map for both stages and fixed values 100 and 20 on the
            // second stage; balance, iteration limit, both compaction options and bil are ignored.
            if (simpleMode) {
                simpleEdgeMap = graph.BM();
                KBM simpleFirstStage = new KBM();
                simpleFirstStage.G(true);
                simpleFirstStage.G(simpleEdgeMap);
                firstStage = simpleFirstStage;
                PXB simpleSecondStage = new PXB();
                simpleSecondStage.M(simpleEdgeMap);
                simpleSecondStage.M(100);
                simpleSecondStage.G(20);
                secondStage = simpleSecondStage;
            } else {
                // Grouped mode builds a ZGM over the graph and three edge maps, which the helper
                // fills; both stages then receive the same grouping, maps and helper.M() value.
                grouping = new ZGM((zaldaNia.jalsaTro.Algorithms.Graph)graph);
                edgeMap = graph.BM();
                firstEdgeMap = graph.BM();
                secondEdgeMap = graph.BM();
                helper.G(graph, grouping, firstEdgeMap, groupMap, secondEdgeMap);
                RGM groupedFirstStage = new RGM();
                groupedFirstStage.IC(grouping);
                groupedFirstStage.M(firstEdgeMap);
                groupedFirstStage.M(true);
                groupedFirstStage.G(groupMap);
                groupedFirstStage.U(edgeMap);
                groupedFirstStage.I(secondEdgeMap);
                groupedFirstStage.G(balanceOption);
                groupedFirstStage.G(helper.M());
                groupedFirstStage.G(iterationLimit);
                firstStage = groupedFirstStage;
                GCM groupedSecondStage = new GCM();
                groupedSecondStage.M(compactionOption);
                groupedSecondStage.G(grouping);
                groupedSecondStage.P(firstEdgeMap);
                groupedSecondStage.G(compactOption);
                groupedSecondStage.G((GCC)edgeMap);
                groupedSecondStage.G(groupMap);
                groupedSecondStage.U(secondEdgeMap);
                groupedSecondStage.I(helper.M());
                groupedSecondStage.G(bil);
                secondStage = groupedSecondStage;
            }
            // The router takes its flag, the spacing and the three short options, with
            // routingValue widened to int.
            RWB router = new RWB();
            router.M(routerOption);
            router.W(K());
            router.G(bih);
            router.M(bij);
            router.G((int)routingValue);
            router.G(true);
            layout.G(firstStage);
            layout.G(secondStage);
            layout.G((UWB)router);
            layout.G((STB)new DTB());
            // Enabled only when the graph carries a VOC.G provider.
            layout.G(graph.LC(VOC.G) != null);
            layout.R(layoutOption);
            // ML is called before YL, which performs the layout with every part set above.
            layout.ML();
            layout.YL(graph);
            // When postProcess is left at its default of true, the helper runs once more on the
            // graph and groupMap after the layout.
            if (postProcess) {
                helper.G(graph, groupMap);
            }
            // Each map taken with BM is given back with YM and each map taken with CM with MM, in
            // roughly the reverse order of creation.
            if (simpleMode) {
                graph.YM(simpleEdgeMap);
            } else {
                grouping.G();
                graph.YM(edgeMap);
                graph.YM(firstEdgeMap);
                graph.YM(secondEdgeMap);
            }
            graph.MM(groupMap);
            helper.G((zaldaNia.jalsaTro.Algorithms.Graph)graph);
            graph.UM(RWB.awb);
            graph.MM(nodeMap);
            // Restores the orientation read at the start, so the graph leaves YL with its earlier
            // setting.
            graph.EM("PARTITION_ORIENTATION_DPKEY", AOM.I(previousOrientation));
        }
        /// <summary>
        /// Writes the lengths of the graph's IM and PM arrays to the GNM log.
        /// </summary>
        protected virtual void G(zaldaNia.jalsaTro.Algorithms.Graph graph) {
            GNM.P("Node Map Count: " + graph.IM.Length);
            GNM.P("Edge Map Count: " + graph.PM.Length);
        }
        public virtual void G(OQB value) {
        }
        public virtual void I() {
        }
        public virtual int D() {
            return 0;
        }
        /// <summary>
        /// Callback given to the helper; only BC does work, merging a parent's insets into its
        /// children's, while the other callbacks are empty.
        /// </summary>
        private class DVB : RTB {
            private readonly OFC graph;
            private readonly MCC map;
            private readonly FVB owner;
            internal DVB(FVB owner, OFC graph, MCC map) {
                this.owner = owner;
                this.graph = graph;
                this.map = map;
            }
            public virtual void YC(KGC node, QBM[] first, QBM[] second) {
            }
            public virtual void BC(KGC node, KGC[] children) {
                // Nothing changes when the parent has no insets.
                RTC parentInsets = (RTC)this.map.F(node);
                if (parentInsets != null) {
                    for (int i = 0; i < children.Length; i++) {
                        KGC child = children[i];
                        RTC childInsets = (RTC)this.map.F(child);
                        // A child without insets receives parent.L() and skips the merge.
                        if (childInsets == null) {
                            this.map.T(child, parentInsets.L());
                            continue;
                        }
                        // The R side is raised to the larger of both values for every child, P
                        // only for the first child and U only for the last, so with one child all
                        // three merge; for example parent R 10 and child R 4 leave the child at
                        // 10.
                        double maxR = System.Math.Max(childInsets.R, parentInsets.R);
                        childInsets.R = maxR;
                        if (i == 0) {
                            double maxP = System.Math.Max(childInsets.P, parentInsets.P);
                            childInsets.P = maxP;
                        }
                        if (i == children.Length - 1) {
                            double maxU = System.Math.Max(childInsets.U, parentInsets.U);
                            childInsets.U = maxU;
                        }
                    }
                }
            }
            public virtual void MC(KGC[] nodes, KGC node) {
            }
            public virtual void IC(KGC node, QBM[] first, QBM[] second) {
            }
        }
    }
    #pragma warning restore 108
}
