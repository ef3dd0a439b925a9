/*
 * Runs a staged hierarchical layout on a graph, in phases the code calls layering, sequencing,
 * drawing and routing. Before layering it can reverse edges to break weighted cycles. Many helper
 * objects are attached to one shared layout context, and they take turns editing the same layer
 * list and layout data. The strategy objects for each phase are created lazily by overridable
 * factory methods and can be replaced through properties. Options live in a key-value store read
 * through YD and written through PD, and the time budget in M is split across the phases.
 */
namespace A{
using zaldaNia.jalsaTro.Algorithms;
using System.Collections;
    public partial class HIT : XM{
        private WIT hd;
        /// <summary>
        /// Cached strategy objects behind FM, FD, CD, BD, MD and HP. Each starts null and is filled
        /// on first read by its matching factory method (UD, HD, ND, OD, WD, KD).
        /// </summary>
        private JL he;
        private UTT hf;
        private UQT hg;
        private QTT hh;
        private MTT hi;
        private DIT U;
        /// <summary>
        /// Option store behind YD and PD. PD removes a key mapped to null rather than storing the
        /// null.
        /// </summary>
        private GIZ W;
        /// <summary>
        /// Time budget shared by the phases of GN. long.MaxValue is treated as no limit: every
        /// phase budget then becomes long.MaxValue too, and no percentage arithmetic runs.
        /// </summary>
        private long M = 9223372036854775807L;
        /// <summary>
        /// Clears four inherited flags and installs GD's result as FN, setting AN only when that
        /// result is non-null. It then installs a ZFT with YO cleared as XN. Because GD is virtual
        /// and called here, an override runs before a subclass's own constructor body.
        /// </summary>
        public HIT() {
            W = new QUZ();
            JN = false;
            EN = false;
            QN = false;
            LN = false;
            XHT a = GD();
            FN = a;
            if (a != null) {
                AN = true;
            }
            ZFT b = new ZFT();
            b.YO = false;
            XN = b;
        }
        /// <summary>
        /// Key objects for per-graph data providers. BZ, K and F are registered on the graph by GN
        /// and removed again in its finally block.
        /// </summary>
        public static readonly object QZ = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_HINTS_DPKEY";
        public static readonly object HT = "y.layout.hierarchic.incremental.HierarchicLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
        public static readonly object CZ = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_LAYOUT_DESCRIPTOR_DPKEY";
        public static readonly object IZ = "y.layout.hierarchic.incremental.HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY";
        public static readonly object ZZ = "y.layout.hierarchic.incremental.HierarchicLayouter.LAYER_VALUE_HOLDER_DPKEY";
        public static readonly object GZ = "y.layout.hierarchic.incremental.HierarchicLayouter.SEQUENCE_VALUE_HOLDER_DPKEY";
        public static readonly object BZ = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_NODES_DPKEY";
        internal static readonly object O = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_PORT_SIZE_DPKEY";
        internal static readonly object K = "y.layout.hierarchic.incremental.HierarchicLayouter.constraintSupport_DPKEY";
        internal static readonly object F = "groupingSupport";
        internal static readonly string P = "HierarchicLayouter.REVERSED_EDGE_GROUP_PREFIX";
        /// <summary>
        /// Default for FN: an OKT with KJ cleared and CJ set.
        /// </summary>
        protected virtual XHT GD(){
            OKT a = new OKT();
            a.KJ = false;
            a.CJ = true;
            return a;
        }
        /// <summary>
        /// Default layerer for FM: a TTT wrapped in an LIT.
        /// </summary>
        protected virtual JL UD(){
            return new LIT((JL)new TTT());
        }
        public override bool QN{
            get {
                return base.QN;
            }
            set {
                base.QN = value;
            }
        }
        /// <summary>
        /// Negative values are clamped to 0, so setting -5 stores 0. The default long.MaxValue
        /// disables every time split in GN.
        /// </summary>
        public virtual long RF{
            get {
                return M;
            }
            set {
                M = System.Math.Max(0L, value);
            }
        }
        protected virtual UTT HD(){
            return new IQT();
        }
        protected virtual MTT WD(){
            return new ETT();
        }
        protected virtual UQT ND(){
            return new HQT();
        }
        /// <summary>
        /// Returns null, so by default BD stays null and GN runs without an HUT post-processor.
        /// While the field is null, BD calls this again on every read.
        /// </summary>
        protected virtual QTT OD(){
            return null;
        }
        protected virtual DIT KD(){
            return new JUT();
        }
        /// <summary>
        /// Built from UD on first read. The setter rejects null, so once any value is in place the
        /// factory is not consulted again.
        /// </summary>
        public virtual JL FM{
            get {
                if (he == null) {
                    he = this.UD();
                }
                return he;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException();
                }
                he = value;
            }
        }
        public virtual UTT FD{
            get {
                if (hf == null) {
                    hf = this.HD();
                }
                return hf;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException();
                }
                hf = value;
            }
        }
        public virtual DIT HP{
            get {
                if (U == null) {
                    U = this.KD();
                }
                return U;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException();
                }
                U = value;
            }
        }
        public virtual UQT CD{
            get {
                if (hg == null) {
                    hg = ND();
                }
                return hg;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException();
                }
                hg = value;
            }
        }
        /// <summary>
        /// Unlike the other strategy properties, this setter accepts null, which makes the next
        /// read fall back to OD.
        /// </summary>
        public virtual QTT BD{
            get {
                if (hh == null) {
                    hh = this.OD();
                }
                return hh;
            }
            set {
                hh = value;
            }
        }
        public virtual MTT MD{
            get {
                if (hi == null) {
                    hi = this.WD();
                }
                return hi;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException();
                }
                hi = value;
            }
        }
        /// <summary>
        /// Accepts every graph, including null. GN itself returns early on null or when S.ZQ holds.
        /// </summary>
        public override bool ZN(TWT S) {
            return true;
        }
        /// <summary>
        /// Returns what W.F gives for the key. GN treats anything other than a boxed true as false
        /// for its boolean switches.
        /// </summary>
        public virtual object YD(object S) {
            return W.F(S);
        }
        /// <summary>
        /// Storing null deletes the key through W.P, so YD then reports it as unset. GN treats an
        /// unset allowEdgeLabelsOnNodePorts as true, unlike its other switches.
        /// </summary>
        public virtual void PD(object S, object T) {
            if (T == null) {
                W.P(S);
                return;
            }
            W.M(S, T);
        }
        /// <summary>
        /// Chooses edges whose reversal removes cycles while keeping their total weight low. It
        /// works destructively and leaves the chosen edges hidden, which is why GN passes it a DWT
        /// copy instead of the real graph.
        /// </summary>
        private static OD S(DWT graph) {
            // This is the same A.RD.S test that decides re-insertion below. When it already holds
            // for the whole graph, an empty list is returned and nothing is hidden.
            if (A.RD.S(graph)) {
                return new OD();
            }
            FD weights = graph.WT(FV.TZ);
            if (weights == null) {
                // Without a weight provider every edge counts as 1. The minimum on any cycle is
                // then 1, so a three-edge cycle loses all three edges, and the re-insertion pass
                // below puts back those that are not needed.
                weights = LOZ.Q((object)1);
            }
            MD remainingWeights = EKZ.G();
            for (KD edgeCursor = graph.BQ(); edgeCursor.L; edgeCursor.J()) {
                TD edge = edgeCursor.IT;
                remainingWeights.J(edge, weights.P(edge));
            }
            OD removedEdges = new OD();
            OD cycle;
            // Repeats until SD.Q yields an empty list. Each pass hides at least one edge (the lone
            // edge, or one that reaches weight 0), so the loop terminates.
            while (!(cycle = SD.Q(graph, true)).J) {
                // A one-edge list is hidden directly and its remaining weight is left untouched.
                if (cycle.Count == 1) {
                    TD edge = cycle.XQ();
                    removedEdges.F(edge);
                    graph.YT(edge);
                } else {
                    // The smallest remaining weight on the cycle is subtracted from every edge on
                    // it, and edges that reach zero are hidden. Example: weights 3, 5, 2 become 1,
                    // 3, 0, so only the third edge goes. The first two keep their reduced weights,
                    // which makes them cheaper to cut in later cycles.
                    int minWeight = int.MaxValue;
                    for (KD cycleCursor = cycle.PQ(); cycleCursor.L; cycleCursor.J()) {
                        int weight = remainingWeights.P(cycleCursor.IT);
                        if (weight < minWeight) {
                            minWeight = weight;
                        }
                    }
                    for (KD cycleCursor = cycle.PQ(); cycleCursor.L; cycleCursor.J()) {
                        TD edge = cycleCursor.IT;
                        int newWeight = remainingWeights.P(edge) - minWeight;
                        remainingWeights.J(edge, newWeight);
                        if (newWeight == 0) {
                            removedEdges.F(edge);
                            graph.YT(edge);
                        }
                    }
                }
            }
            // Hidden edges are sorted by QZT over the original weights, so this order decides
            // which edges get first chance to return. Each edge is restored with XT and kept only
            // if the graph still passes A.RD.S; otherwise it is hidden again.
            removedEdges.VT((System.Collections.IComparer)new HIT.QZT(weights));
            for (KD cursor = removedEdges.PQ(); cursor.L; cursor.J()) {
                TD edge = cursor.IT;
                graph.XT(edge);
                if (A.RD.S(graph)) {
                    // Edges that fit back are dropped from the result, which therefore lists only
                    // edges whose return would fail the test.
                    removedEdges.PT(cursor);
                } else {
                    graph.YT(edge);
                }
            }
            return removedEdges;
        }
        /// <summary>
        /// Runs the full layout on S. The order of the helper calls matters, because each one reads
        /// layer and layout data that earlier calls wrote.
        /// </summary>
        public override void GN(TWT S) {
            if (S == null) {
                return;
            }
            if (S.ZQ) {
                return;
            }
            // Start time for all budget arithmetic below; each later phase measures elapsed time
            // from this value.
            long startTime = HUZ.Z();
            HIT.S(startTime);
            FD edgeWeights = S.WT(FV.TZ);
            OD reversedEdges = new OD();
            // Weighted cycle breaking runs only when an edge-weight provider is registered under
            // FV.TZ. Edges chosen on the copy are mapped back to S with UI and reversed there with
            // DT, then reversed a second time after layering.
            if (edgeWeights != null) {
                DWT graphCopy = new DWT(S);
                OD edgesToReverse = HIT.S(graphCopy);
                for (KD cursor = edgesToReverse.PQ(); cursor.L; cursor.J()) {
                    TD edge = (TD)graphCopy.UI(cursor.IT);
                    S.DT(edge);
                    reversedEdges.F(edge);
                }
            }
            MD edgeData = S.SZ();
            ZE nodeData = S.VQ();
            CIT layoutData = new HIT.XGT(nodeData, edgeData);
            BIT layers = VD(layoutData);
            FIT layerHelper = KE();
            HIT.UIT sequenceHints = this.S(S);
            FD nodeDescriptors = this.S(S, this.AD(S));
            // An edge-group provider under NKT.S gets a fresh edge map wrapped by IFZ. Both are
            // handed to the port allocator and released in the finally block.
            FD edgeGroupProvider = S.WT(NKT.S);
            IFZ edgeGroupWrapper = null;
            MD edgeGroupMap = null;
            if (edgeGroupProvider != null) {
                edgeGroupMap = S.SZ();
                edgeGroupWrapper = new IFZ((FD)edgeGroupMap, (zaldaNia.jalsaTro.Algorithms.Graph)S, NKT.S);
            }
            // Shared context handed to most helpers. The layoutContext.S calls further down attach
            // the helpers themselves to it, so they must happen before the phases start.
            HIT.BZT layoutContext = new HIT.BZT(S, layers, layoutData, layerHelper, nodeData, edgeData, this.ED(S), DD(S), nodeDescriptors, sequenceHints, edgeGroupMap, edgeGroupWrapper);
            JL secondaryLayerer = WE();
            this.LD(S, layoutContext);
            ZE nodeInfos = S.VQ();
            S.IZ(ISQ.S, nodeInfos);
            ZE edgeInfos = S.VQ();
            S.IZ(ISQ.T, edgeInfos);
            TZT groupingSupport = this.QE(S, layoutData, nodeDescriptors);
            LZQ portSupport = this.SE();
            FZQ edgeSupport = this.TE(layoutData, layoutContext);
            WTQ portAllocator = NE();
            YTQ drawingPreparer = OE();
            NZQ nodeLabelSupport = this.ZE();
            HSQ edgeGrouping = HE(edgeSupport, groupingSupport);
            UTT incrementalSequencer = this.JD();
            JL layerer = FM;
            UTT sequencer = this.FD;
            DIT drawer = this.HP;
            MTT drawerPreparer = this.MD;
            UQT portOptimizer = this.CD;
            // Only an HQT optimizer is given the edge and port supports; any other optimizer runs
            // without them.
            if (portOptimizer is HQT) {
                ((HQT)portOptimizer).G(edgeSupport);
                ((HQT)portOptimizer).I(portSupport);
            }
            QTT postProcessor = this.BD;
            int savedCoolDownRounds = 0;
            int savedInnerRounds = 0;
            long savedMaximalDuration = 0L;
            // An HUT post-processor has its annealing settings saved here and then overridden from
            // the options. The finally block writes the saved values back, so the overrides last
            // for this run only.
            if (postProcessor is HUT) {
                HUT annealing = (HUT)postProcessor;
                savedCoolDownRounds = annealing.YT();
                savedInnerRounds = annealing.XT();
                savedMaximalDuration = annealing.OT();
                // An override is applied only when the stored value is a boxed int (a boxed long
                // for the duration); values of any other type are ignored.
                if (this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds") is System.Nullable<int>) {
                    int coolDownRounds = HUZ.T((System.IConvertible)this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds"));
                    annealing.PT(coolDownRounds);
                }
                if (this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier") is System.Nullable<int>) {
                    int innerRounds = HUZ.T((System.IConvertible)this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier"));
                    annealing.RT(innerRounds);
                }
                if (this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing") is System.Nullable<long>) {
                    long maximalDuration = HUZ.S((System.IConvertible)this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing"));
                    annealing.KT(maximalDuration);
                }
            }
            // The label cache reads S now. Its G step runs only after a drawer pass that did not
            // throw.
            BNT labelCache = new BNT();
            labelCache.Z(S);
            MTQ edgeLabelSupport = this.GE(labelCache);
            MTQ.S(edgeLabelSupport, (zaldaNia.jalsaTro.Algorithms.Graph)S);
            WGQ layerListener = this.IE();
            portAllocator.S(layerListener);
            layoutContext.S(edgeGrouping);
            layoutContext.S(drawingPreparer);
            layoutContext.S(portSupport);
            layoutContext.S(edgeSupport);
            layoutContext.S(portAllocator);
            layoutContext.S(groupingSupport);
            // A switch counts as on only when the stored value is a boxed true. Missing, false or
            // non-boolean values all mean off.
            bool considerNodeLabelsForSelfloops = true.Equals(this.YD("HierarchicLayouter.considerNodeLabelsForSelfloops"));
            bool considerNodeLabelsForDrawing = true.Equals(this.YD("HierarchicLayouter.considerNodeLabelsForDrawing"));
            bool considerNodeLabelsForRouting = true.Equals(this.YD("HierarchicLayouter.considerNodeLabelsForRouting"));
            bool automaticEdgeGrouping = true.Equals(this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled"));
            bool backloopRouting = true.Equals(this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled"));
            bool backloopRoutingForSelfloops = true.Equals(this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled"));
            bool allowEdgeLabelsOnNodePorts;
            // Unlike the switches above, this one defaults to true when the key is unset.
            if (this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts") == null) {
                allowEdgeLabelsOnNodePorts = true;
            } else {
                allowEdgeLabelsOnNodePorts = true.Equals(this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts"));
            }
            bool keepLayeringForGroupsWithSwimlanes = true.Equals(this.YD("HierarchicLayouter.keepLayeringForGroupsWithSwimlanes"));
            bool stopAfterLayering = true.Equals(this.YD("HierarchicLayouter.stopAfterLayering"));
            bool stopAfterSequencing = true.Equals(this.YD("HierarchicLayouter.stopAfterSequencing"));
            object orientationValue = this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
            sbyte layoutOrientation;
            // Orientation falls back to 0, and the mirror mask to 4, when the option is missing or
            // not IConvertible.
            if (orientationValue is System.IConvertible) {
                layoutOrientation = HUZ.W((System.IConvertible)orientationValue);
            } else {
                layoutOrientation = 0;
            }
            object mirrorValue = this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
            int mirrorMask;
            if (mirrorValue is System.IConvertible) {
                mirrorMask = HUZ.T((System.IConvertible)mirrorValue);
            } else {
                mirrorMask = 4;
            }
            // incrementalNodes, the grouping support and the constraint support are published on S
            // under BZ, F and K so other components can find them. The finally block removes all
            // three keys.
            ZE incrementalNodes = S.VQ();
            S.IZ(BZ, incrementalNodes);
            S.IZ(F, LOZ.Q(groupingSupport));
            RTQ constraintSupport = this.UE(S);
            S.IZ(K, LOZ.Q(constraintSupport));
            try {
                ZE savedNodeSizes = EKZ.Q();
                // When both this.S() and G() hold, group nodes are shrunk to 1 by 1 for layering
                // and their sizes are saved. They are restored after group layering, in the branch
                // where this.S() holds.
                if (this.S() && G()) {
                    CHZ groupNodes = new CHZ(S);
                    for (JD nodeCursor = S.CQ(); nodeCursor.L; nodeCursor.J()) {
                        VE node = nodeCursor.WT;
                        if (groupNodes.M(node)) {
                            savedNodeSizes.R(node, S.QG(node));
                            S.IG(node, 1d, 1d);
                        }
                    }
                    groupNodes.V();
                }
                groupingSupport.J();
                portSupport.S(S);
                TL swimlanes = TL.ZT(S);
                long layeringTime;
                // Layering gets a fifth of the budget; for example, M = 10000 gives 2000.
                if (M == long.MaxValue) {
                    layeringTime = long.MaxValue;
                } else {
                    layeringTime = HUZ.Q(M * 0.2);
                }
                this.S(layerer, layeringTime);
                // Without G(), the plain layering path runs. Otherwise LGT layers by group,
                // optionally with swimlanes handled separately.
                if (!G()) {
                    this.S(S, (FD)sequenceHints, layerer, layers, layoutData, secondaryLayerer, incrementalNodes, groupingSupport, (KIT)layoutContext);
                } else {
                    // Separate lane layering swaps the swimlane and lane-value providers for
                    // wrappers built from per-group data, and puts the originals back after
                    // layering. Each swap is bracketed by groupingSupport.V() and J().
                    bool separateLaneLayering = swimlanes != null && groupingSupport.SZ;
                    VOZ groupHider = new VOZ(S);
                    FD originalSwimlanes = S.WT(TL.T);
                    FD originalLaneValues = S.WT(BHZ.T);
                    if (separateLaneLayering) {
                        groupingSupport.V();
                        ZE laneValues = EKZ.Q();
                        ZE laneDescriptors = EKZ.Q();
                        HIT.S(S, swimlanes, groupHider, laneValues, laneDescriptors);
                        S.IZ(TL.T, new IFZ((FD)laneDescriptors, originalSwimlanes));
                        S.IZ(BHZ.T, new HIT.ZZT(laneValues, originalLaneValues));
                        groupingSupport.J();
                    }
                    HIT.LGT groupLayerer = new HIT.LGT(this, layerer, secondaryLayerer, sequenceHints, incrementalNodes, false);
                    groupLayerer.KB(S, layers, layoutData);
                    // Without this.S(), groups are compacted by GIT only when this.T() holds. With
                    // this.S(), the node sizes saved before layering are written back.
                    if (!this.S()) {
                        if (this.T()) {
                            this.T(S, layers);
                            HIT.GIT groupCompaction = new HIT.GIT();
                            groupCompaction.S(S, layers, layoutData);
                        }
                    } else {
                        groupingSupport.V();
                        for (JD nodeCursor = S.CQ(); nodeCursor.L; nodeCursor.J()) {
                            VE node = nodeCursor.WT;
                            if (savedNodeSizes.K(node) != null) {
                                S.IG(node, (DB)savedNodeSizes.K(node));
                            }
                        }
                        groupingSupport.J();
                    }
                    if (separateLaneLayering) {
                        groupingSupport.V();
                        groupHider.K();
                        S.IZ(TL.T, originalSwimlanes);
                        S.IZ(BHZ.T, originalLaneValues);
                        groupingSupport.J();
                    }
                }
                // Reverses the cycle-breaking edges once more, restoring their original direction
                // now that layers are assigned.
                if (edgeWeights != null) {
                    for (KD cursor = reversedEdges.PQ(); cursor.L; cursor.J()) {
                        S.DT(cursor.IT);
                    }
                }
                this.T(S, layers);
                groupingSupport.ST(layers);
                layerListener.T(S, layers, layoutData);
                // The grouping support may rework the layers only when no fixed layering is
                // present and keepLayeringForGroupsWithSwimlanes is off. A fixed layering means
                // either swimlanes via TL.GT or a provider under RIT.S.
                bool fixedLayering = TL.GT(S) || S.WT(RIT.S) != null;
                if (!fixedLayering && !keepLayeringForGroupsWithSwimlanes) {
                    groupingSupport.IT(layers);
                    groupingSupport.ST(layers);
                }
                // With swimlanes present, each layer is tagged with a lane by the static helper at
                // the end of the class.
                if (swimlanes != null) {
                    HIT.S(S, layers);
                }
                groupingSupport.NQ(layers, layoutContext);
                groupingSupport.KQ(S, layoutData);
                // Self-loops get handling from portSupport only when backloop routing is enabled
                // as well.
                if (backloopRouting) {
                    GSQ.S(S, layers, layoutData, (KIT)layoutContext, layoutOrientation, mirrorMask);
                    if (backloopRoutingForSelfloops) {
                        portSupport.S(layoutData, layoutContext);
                    }
                }
                if (automaticEdgeGrouping) {
                    ZSQ.S(S, layers, layoutData, (KIT)layoutContext);
                }
                layerHelper.S(S, layoutData);
                portAllocator.S(S, layers, layoutData, (KIT)layoutContext, edgeGroupMap, edgeGroupWrapper, sequenceHints);
                groupingSupport.UQ(layers);
                T(postProcessor, S, layers, layoutData, (KIT)layoutContext);
                groupingSupport.ST(layers);
                edgeGrouping.BT(S, layers, layoutData, layoutContext);
                groupingSupport.ZQ(layers);
                groupingSupport.GQ(layers);
                groupingSupport.ST(layers);
                edgeSupport.S(S);
                drawingPreparer.S(S, layers, layoutData, (KIT)layoutContext);
                groupingSupport.TT(layers);
                groupingSupport.QT(layers);
                groupingSupport.XT(layers, layoutContext);
                groupingSupport.PT(layers, layoutContext);
                groupingSupport.FQ(layers, portSupport);
                int sameLayerEdgeCount;
                // stopAfterLayering skips all sequencing. It leaves sameLayerEdgeCount at 0, so
                // the second same-layer pass below is skipped too.
                if (stopAfterLayering) {
                    sameLayerEdgeCount = 0;
                } else {
                    long sequencingStart = HUZ.Z();
                    long sequencingRemaining = M - (sequencingStart - startTime);
                    long sequencingTime;
                    if (M == long.MaxValue) {
                        sequencingTime = long.MaxValue;
                    } else {
                        // Sequencing gets the larger of 40% of what remains and 30% of M. Example:
                        // M = 10000 with 3000 elapsed leaves 7000; 0.4 × 7000 = 2800 and 0.3 ×
                        // 10000 = 3000, so the budget is 3000. The 30% floor keeps the budget
                        // positive even when layering overran.
                        sequencingTime = HUZ.Q(System.Math.Max(System.Math.Floor(sequencingRemaining * 0.4), System.Math.Floor(M * 0.3)));
                    }
                    this.S(sequencer, sequencingTime);
                    HIT.EGT hintResult = null;
                    // Hint handling prepares a result before the main sequencer runs. After it
                    // runs, that result is applied to the incremental nodes.
                    if (sequenceHints != null) {
                        hintResult = this.S(S, layers, layoutData, (FD)sequenceHints, groupingSupport);
                    }
                    sequencer.PQ(S, layers, layoutData, layoutContext);
                    groupingSupport.WT(layers);
                    layerListener.S(S, layers, layoutData);
                    if (constraintSupport != null) {
                        constraintSupport.D(S, layers, layoutData);
                    }
                    if (hintResult != null) {
                        groupingSupport.NT(incrementalNodes);
                        groupingSupport.BT();
                        this.S(hintResult, (CD)incrementalNodes, S, layers, layoutData);
                        groupingSupport.ST(layers);
                        groupingSupport.QT(layers);
                        groupingSupport.WT(layers);
                    }
                    long incrementalTime;
                    if (sequencingTime == long.MaxValue) {
                        incrementalTime = long.MaxValue;
                    } else {
                        // The incremental sequencer gets whatever is left of the sequencing
                        // budget, clamped at 0. For example, a budget of 3000 with 2500 already
                        // used leaves 500.
                        incrementalTime = System.Math.Max(0L, sequencingTime - HUZ.Z() + sequencingStart);
                    }
                    this.S(incrementalSequencer, incrementalTime);
                    incrementalSequencer.PQ(S, layers, layoutData, layoutContext);
                    groupingSupport.XQ(layers);
                    sameLayerEdgeCount = edgeSupport.S(S, layers, layoutData, (KIT)layoutContext);
                    this.S(postProcessor, S, layers, layoutData, (KIT)layoutContext);
                }
                groupingSupport.WT(layers);
                HD labelInfo = edgeLabelSupport.S(S, layers, layoutData, (KIT)layoutContext);
                groupingSupport.DQ(layers, layoutContext);
                groupingSupport.MQ(layers);
                layerListener.S(S, layers, layoutData);
                if (constraintSupport != null) {
                    constraintSupport.D(S, layers, layoutData);
                }
                edgeSupport.T(S, layers, layoutData, (KIT)layoutContext);
                // The second same-layer pass runs only when the first one reported a positive
                // count, which can happen only if sequencing ran.
                if (sameLayerEdgeCount > 0) {
                    edgeSupport.S(S, layers, layoutData, (KIT)layoutContext);
                }
                groupingSupport.BQ(layers);
                layerListener.S(S, layers, layoutData);
                if (constraintSupport != null) {
                    constraintSupport.D(S, layers, layoutData);
                }
                groupingSupport.PQ(layers);
                portSupport.S(S, layoutData);
                portOptimizer.Z(S, layers, layoutData, layoutContext);
                if (allowEdgeLabelsOnNodePorts) {
                    edgeLabelSupport.S(S, layoutData);
                }
                nodeLabelSupport.S(S, layoutData, (sbyte)1, considerNodeLabelsForSelfloops);
                portSupport.S(S, layers, layoutData);
                drawer.UT(S, layoutData, layers);
                edgeGrouping.YT(S, layers, layoutData, layoutContext);
                nodeLabelSupport.S(S, layoutData, (sbyte)2, considerNodeLabelsForDrawing);
                // Drawing runs unless either stop flag is set. drawerPreparer.R in the inner
                // finally undoes the preparation even if the drawer throws.
                if (!stopAfterLayering && !stopAfterSequencing) {
                    drawerPreparer.M(S, layers, layoutData);
                    long drawingRemaining = M - (HUZ.Z() - startTime);
                    long drawingTime;
                    if (M == long.MaxValue) {
                        drawingTime = long.MaxValue;
                    } else {
                        // Drawing gets the larger of 70% of what remains and 30% of M. For
                        // example, M = 10000 with 6000 elapsed gives max(2800, 3000) = 3000.
                        drawingTime = HUZ.Q(System.Math.Max(System.Math.Floor(drawingRemaining * 0.7), System.Math.Floor(M * 0.3)));
                    }
                    this.S(drawer, drawingTime);
                    try {
                        drawer.HT(S, layoutData, layers, drawerPreparer);
                        labelCache.G(S);
                    } finally {
                        drawerPreparer.R(S, layers, layoutData);
                    }
                }
                edgeGrouping.XT(S, layers, layoutData, layoutContext);
                if (!stopAfterLayering && !stopAfterSequencing) {
                    nodeLabelSupport.S(S, layoutData, (sbyte)3, considerNodeLabelsForRouting);
                    long routingRemaining = M - (HUZ.Z() - startTime);
                    long routingTime;
                    if (M == long.MaxValue) {
                        routingTime = long.MaxValue;
                    } else {
                        // Routing gets everything that remains, but at least a fifth of M. If the
                        // budget is already exceeded, remaining is negative and the floor applies:
                        // M = 10000 with 12000 elapsed gives 2000.
                        routingTime = HUZ.Q(System.Math.Max((double)routingRemaining, System.Math.Floor(M * 0.2)));
                    }
                    this.S(edgeGrouping, routingTime);
                    edgeGrouping.KT(S, layers, layoutData);
                }
                edgeGrouping.PT(S, layers, layoutData, layoutContext);
                edgeSupport.T(S);
                edgeGrouping.RT(S, layers, layoutData, layoutContext);
                edgeLabelSupport.S(S, layers, layoutData, (KIT)layoutContext, labelInfo);
                // Both node-port label steps depend on the same option.
                if (allowEdgeLabelsOnNodePorts) {
                    edgeLabelSupport.Q(S);
                }
                groupingSupport.OQ();
                drawingPreparer.S(S, layoutData);
                groupingSupport.CQ(S);
                edgeGrouping.MT(S, layers, layoutData, layoutContext);
                // The same GUZ instance goes to both portAllocator.S calls, with BE(S) running
                // between them.
                GUZ portAssignment = new GUZ();
                portAllocator.S(S, layers, layoutData, portAssignment);
                edgeLabelSupport.T(S, layers, layoutData);
                BE(S);
                portAllocator.S(S, layoutData, portAssignment);
                layerHelper.Q(S, layoutData);
                groupingSupport.V();
                groupingSupport.GT(layers);
                portSupport.T(S);
                portSupport.T(S, layers, layoutData);
                groupingSupport.YQ();
                groupingSupport.DT(layers);
                edgeLabelSupport.S(S, layers, layoutData);
                FE(S, layers);
                CE(S, layers, layoutData);
            } finally {
                if (postProcessor is HUT) {
                    HUT annealingSettings = (HUT)postProcessor;
                    annealingSettings.PT(savedCoolDownRounds);
                    annealingSettings.RT(savedInnerRounds);
                    annealingSettings.KT(savedMaximalDuration);
                }
                if (constraintSupport != null) {
                    constraintSupport.L();
                }
                if (groupingSupport != null) {
                    groupingSupport.MT();
                }
                if (portAllocator != null) {
                    portAllocator.S(S);
                }
                MTQ.T((zaldaNia.jalsaTro.Algorithms.Graph)S);
                if (edgeGroupWrapper != null) {
                    edgeGroupWrapper.HT();
                    S.QZ(edgeGroupMap);
                }
                S.QZ(edgeData);
                S.TZ(nodeData);
                S.TZ(incrementalNodes);
                S.UZ(BZ);
                S.UZ(K);
                S.UZ(F);
                S.UZ(ISQ.S);
                S.TZ(nodeInfos);
                S.UZ(ISQ.T);
                S.TZ(edgeInfos);
            }
        }
        /// <summary>
        /// Assigns a swimlane to each layer by building a small order graph. Layer nodes form a
        /// chain in layer order. Lane nodes form a chain in lane index order, plus one trailing
        /// node with no lane. For each graph node in layer i, two edges are added: lane-start →
        /// layer i, and layer i → the node after its lane end.
        /// </summary>
        private static void S(TWT graph, BIT layers) {
            TL swimlanes = TL.ZT(graph);
            if (swimlanes == null) {
                return;
            }
            zaldaNia.jalsaTro.Algorithms.Graph orderGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            ZE nodeInfo = EKZ.Q();
            VE[] layerNodes = new VE[layers.H()];
            for (int i = 0; i < layerNodes.Length; i++) {
                layerNodes[i] = orderGraph.CT();
                nodeInfo.R(layerNodes[i], new HIT.UZT(layers.G(i)));
                if (i > 0) {
                    orderGraph.BT(layerNodes[i - 1], layerNodes[i]);
                }
            }
            // Lanes are stored at index F, so every F must lie in 0..Count - 1 or the array write
            // throws.
            QL[] lanes = new QL[swimlanes.D.Count];
            HP laneCursor = swimlanes.D.RT();
            while (laneCursor.W) {
                QL lane = (QL)laneCursor.O();
                lanes[lane.F] = lane;
            }
            // One extra node after the last lane, carrying a null lane, gives every lane range an
            // end node at T() + 1.
            VE[] laneNodes = new VE[lanes.Length + 1];
            for (int i = 0; i < laneNodes.Length; i++) {
                laneNodes[i] = orderGraph.CT();
                QL lane = null;
                if (i < lanes.Length) {
                    lane = lanes[i];
                }
                nodeInfo.R(laneNodes[i], new HIT.IZT(lane));
                if (i > 0) {
                    orderGraph.BT(laneNodes[i - 1], laneNodes[i]);
                }
            }
            for (int i = 0; i < layers.H(); i++) {
                MIT layer = layers.G(i);
                for (JD nodeCursor = layer.K.AQ(); nodeCursor.L; nodeCursor.J()) {
                    VE node = nodeCursor.WT;
                    // Example: a node spanning lanes 1 to 2 in layer 0 adds lane node 1 → layer
                    // node 0 → lane node 3. Layer 0 must therefore come after lane 1's node and
                    // before lane 3's node.
                    YQQ laneRange = YQQ.S(node, graph);
                    orderGraph.BT(laneNodes[laneRange.S()], layerNodes[i]);
                    orderGraph.BT(layerNodes[i], laneNodes[laneRange.T() + 1]);
                }
            }
            // Walking ZA.S's result, an entry whose Q() holds makes its lane current, and every
            // other entry receives the current lane through T.
            TA order = ZA.S(orderGraph);
            QL currentLane = null;
            // A layer reached before any lane entry receives null.
            for (JD orderCursor = order.AQ(); orderCursor.L; orderCursor.J()) {
                VE orderNode = orderCursor.WT;
                HIT.GZT info = (HIT.GZT)nodeInfo.K(orderNode);
                if (info.Q()) {
                    currentLane = info.S();
                } else {
                    info.T(currentLane);
                }
            }
        }
    }
}
