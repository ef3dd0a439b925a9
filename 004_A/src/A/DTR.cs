/*
 * Computes a layered layout of a graph: UV runs one pass that can reverse a weighted set of
 * elements found on a copy, then assigns layers, orders nodes within layers, allocates ports,
 * places nodes and routes edges. A time budget G is split between the timed stages. Each stage
 * object comes from a lazily filled property whose default is built by a virtual factory method,
 * and options are fetched with FY by key. Data providers and maps that UV registers on the graph
 * before its try block are released again in its finally block. The static R helpers do the
 * weighted element removal and attach swimlanes to layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace A
{
    public partial class DTR : SB
    {
        private ZTR hd;
        private ISR he;
        private FMR hf;
        private FIR hg;
        private OMR hh;
        private NMR hi;
        private SOR I;
        private CTL J;
        /// <summary>
        /// Time budget for one UV pass. The default, long.MaxValue, makes every stage limit
        /// long.MaxValue too, instead of a computed share.
        /// </summary>
        private long G = long.MaxValue;

        /// <summary>
        /// Sets the four base flags to false and installs UY's result as KV. EV is set to true only
        /// when UY returns a non-null stage; otherwise EV keeps its base value. QV gets a fresh OZR
        /// with DJ off.
        /// </summary>
        public DTR()
        {
            J = new OOL();
            NV = false;
            BV = false;
            LV = false;
            HV = false;
            RCR stage = UY();
            KV = stage;
            if (stage != null)
            {
                EV = true;
            }
            OZR options = new OZR();
            options.DJ = false;
            QV = options;
        }

        /// <summary>
        /// Key objects whose values are plain strings. UV registers providers under GL, K and O for
        /// the length of one pass and removes them in its finally block.
        /// </summary>
        public static readonly object LL = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_HINTS_DPKEY";
        public static readonly object MR = "y.layout.hierarchic.incremental.HierarchicLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
        public static readonly object CL = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_LAYOUT_DESCRIPTOR_DPKEY";
        public static readonly object WL = "y.layout.hierarchic.incremental.HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY";
        public static readonly object SL = "y.layout.hierarchic.incremental.HierarchicLayouter.LAYER_VALUE_HOLDER_DPKEY";
        public static readonly object UL = "y.layout.hierarchic.incremental.HierarchicLayouter.SEQUENCE_VALUE_HOLDER_DPKEY";
        public static readonly object GL = "y.layout.hierarchic.incremental.HierarchicLayouter.INCREMENTAL_NODES_DPKEY";
        internal static readonly object T = "y.layout.hierarchic.incremental.HierarchicLayouter.NODE_PORT_SIZE_DPKEY";
        internal static readonly object O = "y.layout.hierarchic.incremental.HierarchicLayouter.constraintSupport_DPKEY";
        internal static readonly object K = "groupingSupport";
        internal static readonly string F = "HierarchicLayouter.REVERSED_EDGE_GROUP_PREFIX";

        /// <summary>
        /// Supplies KV's default: a QDR with TH off and KH on. Because the constructor calls this
        /// virtual method, an override runs before the derived class's constructor body has
        /// executed.
        /// </summary>
        protected virtual RCR UY()
        {
            QDR result = new QDR();
            result.TH = false;
            result.KH = true;
            return result;
        }

        /// <summary>
        /// Default layerer for OG: a TMR wrapped in an MOR.
        /// </summary>
        protected virtual ISR WY()
        {
            return new MOR((ISR)new TMR());
        }

        public override bool LV
        {
            get
            {
                return base.LV;
            }
            set
            {
                base.LV = value;
            }
        }

        /// <summary>
        /// Negative values are stored as 0, so setting -5 gives a budget of 0. UV treats
        /// long.MaxValue as unlimited and skips all share arithmetic in that case.
        /// </summary>
        public virtual long QO
        {
            get
            {
                return G;
            }
            set
            {
                G = Math.Max(0L, value);
            }
        }

        protected virtual FMR MY()
        {
            return new GIR();
        }

        protected virtual NMR IY()
        {
            return new UIR();
        }

        protected virtual FIR VY()
        {
            return new DIR();
        }

        /// <summary>
        /// Returns null by default, so CY stays null unless a caller or an override supplies an
        /// optimizer.
        /// </summary>
        protected virtual OMR JY()
        {
            return null;
        }

        protected virtual SOR TY()
        {
            return new MKR();
        }

        /// <summary>
        /// Each stage property fills its field from its factory method on first read and rejects
        /// null on write. A caller can therefore replace a stage before UV runs but can't clear it.
        /// CY is the one exception.
        /// </summary>
        public virtual ISR OG
        {
            get
            {
                if (he == null)
                {
                    he = WY();
                }
                return he;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                he = value;
            }
        }
        public virtual FMR OY
        {
            get
            {
                if (hf == null)
                {
                    hf = MY();
                }
                return hf;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                hf = value;
            }
        }
        public virtual SOR VD
        {
            get
            {
                if (I == null)
                {
                    I = TY();
                }
                return I;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                I = value;
            }
        }
        public virtual FIR KY
        {
            get
            {
                if (hg == null)
                {
                    hg = VY();
                }
                return hg;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                hg = value;
            }
        }
        /// <summary>
        /// The setter accepts null. While the field is null, every read calls JY again. With JY's
        /// default of null, UV finds no DOR and skips its annealing settings.
        /// </summary>
        public virtual OMR CY
        {
            get
            {
                if (hh == null)
                {
                    hh = JY();
                }
                return hh;
            }
            set
            {
                hh = value;
            }
        }
        public virtual NMR GY
        {
            get
            {
                if (hi == null)
                {
                    hi = IY();
                }
                return hi;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                hi = value;
            }
        }

        /// <summary>
        /// Returns true for every graph, null included, without looking at it.
        /// </summary>
        public override bool SV(JCR graph)
        {
            return true;
        }

        /// <summary>
        /// UV reads its options here and tests most of them with true.Equals, so only a boxed true
        /// turns such a flag on.
        /// </summary>
        public virtual object FY(object key)
        {
            return J.K(key);
        }

        /// <summary>
        /// A null value is passed to J.F and the method returns early, so null is never stored
        /// through J.G.
        /// </summary>
        public virtual void DY(object key, object value)
        {
            if (value == null)
            {
                J.F(key);
                return;
            }
            J.G(key, value);
        }

        /// <summary>
        /// Works on the copy UV makes. While TXR.S yields a non-empty set, a set of one is removed
        /// outright. Otherwise every member's residual weight is lowered by the set's minimum, and
        /// the members that reach 0 are removed. Afterwards each removed element is put back in OVR
        /// order. It is kept out only if LRR.R fails with it present. The returned list holds only
        /// those kept out.
        /// </summary>
        static private YXR R(LGR graph)
        {
            // When LRR.R already holds for the graph, nothing is removed and an empty list is
            // returned.
            if (!LRR.R(graph))
            {
                BXR weights = graph.IR(BUR.AL);
                if (weights == null)
                {
                    // Without a weight provider every element weighs 1. Each multi-element round
                    // then removes all members of the set at once.
                    weights = MDL.S((object)1);
                }
                NXR remaining = UZL.W();
                PXR nodes = graph.GA();
                while (nodes.Q)
                {
                    OXR node = nodes.UR;
                    remaining.P(node, weights.F(node));
                    nodes.P();
                }
                YXR removed = new YXR();
                YXR sources;
                while (!(sources = TXR.S(graph, true)).P)
                {
                    // A lone member is removed whatever its residual weight.
                    if (sources.Count == 1)
                    {
                        OXR source = sources.QA();
                        removed.K((object)source);
                        graph.DR(source);
                    }
                    else
                    {
                        // Example: residuals 3, 5 and 2 give a minimum of 2 and leave 1, 3 and 0,
                        // so only the third is removed. The other two carry their lowered weights
                        // into later rounds. Each such round removes at least the member with the
                        // smallest residual, because it drops to 0.
                        int minimum = int.MaxValue;
                        PXR candidates = sources.ZA();
                        while (candidates.Q)
                        {
                            int value = remaining.F(candidates.UR);
                            if (value < minimum)
                            {
                                minimum = value;
                            }
                            candidates.P();
                        }
                        PXR decreased = sources.ZA();
                        while (decreased.Q)
                        {
                            OXR candidate = decreased.UR;
                            int left = remaining.F(candidate) - minimum;
                            remaining.P(candidate, left);
                            if (left == 0)
                            {
                                removed.K((object)candidate);
                                graph.DR(candidate);
                            }
                            decreased.P();
                        }
                    }
                }
                // The order of the restore trials follows the OVR comparer over the original
                // weights, so it decides which removed elements can be returned.
                removed.XA((System.Collections.IComparer)new DTR.OVR(weights));
                PXR restore = removed.ZA();
                while (restore.Q)
                {
                    OXR node = restore.UR;
                    graph.QR(node);
                    if (LRR.R(graph))
                    {
                        // Dropping the current entry from the result doesn't stop the walk,
                        // because the cursor still advances with P.
                        removed.ZR(restore);
                    }
                    else
                    {
                        graph.DR(node);
                    }
                    restore.P();
                }
                return removed;
            }
            return new YXR();
        }

        /// <summary>
        /// Returns at once for a null graph or when graph.SA is set. The order of steps below
        /// matters. Layering sees the reversed elements, sequencing and port work follow the
        /// layering checks, and node placement and routing each use stages configured earlier in
        /// this method. Annealing settings, providers and maps are restored in the finally block.
        /// </summary>
        public override void UV(JCR graph)
        {
            if (graph == null || graph.SA)
            {
                return;
            }
            // startTime anchors the remaining-budget figures computed before sequencing, placement
            // and routing.
            long startTime = DOL.U();
            DTR.R(startTime);
            BXR weightMap = graph.IR(BUR.AL);
            YXR hiddenNodes = new YXR();
            // Weights are given, so the cycle-causing edges are worked out on a copy. Their
            // originals are reversed in the real graph before layering and reversed back after it.
            if (weightMap != null)
            {
                // R(LGR) removes elements from this copy, so the real graph changes only through
                // the PR calls below.
                LGR copy = new LGR(graph);
                YXR removedNodes = DTR.R(copy);
                PXR cursor = removedNodes.ZA();
                while (cursor.Q)
                {
                    // The copy's edge is mapped back to the edge of the real graph, because
                    // reversing has to happen on the graph being laid out.
                    OXR original = (OXR)copy.MU(cursor.UR);
                    graph.PR(original);
                    hiddenNodes.K((object)original);
                    cursor.P();
                }
            }
            // nodeMap and edgeMap are released in the finally block with LL and AL.
            NXR nodeMap = graph.RL();
            KRR edgeMap = graph.XL();
            ETR layoutData = new DTR.ATR(edgeMap, nodeMap);
            HTR layers = NY(layoutData);
            BTR stageHelper = this.TP();
            DTR.FTR hints = this.R(graph);
            BXR layerValues = this.R(graph, BY(graph));
            BXR edgeGroupData = graph.IR(ZDR.R);
            GZL edgeGroups = null;
            NXR edgeGroupMap = null;
            // Edge groups are built only when a ZDR.R provider exists. In that case the finally
            // block calls edgeGroups.MR and releases edgeGroupMap.
            if (edgeGroupData != null)
            {
                edgeGroupMap = graph.RL();
                edgeGroups = new GZL((BXR)edgeGroupMap, (zaldaNia.jalsaTro.Algorithms.Graph)graph, ZDR.R);
            }
            DTR.HVR context = new DTR.HVR(graph, layers, layoutData, stageHelper, edgeMap, nodeMap, PY(graph), YY(graph), layerValues, hints, edgeGroupMap, edgeGroups);
            ISR fixedLayerer = this.IP();
            EY(graph, context);
            KRR firstMarks = graph.XL();
            graph.WL(CWA.R, firstMarks);
            KRR secondMarks = graph.XL();
            graph.WL(CWA.L, secondMarks);
            TVR groupingSupport = this.AP(graph, layoutData, layerValues);
            WJA selfLoopHandler = this.XP();
            PVA portHandler = this.RP(layoutData, context);
            DMA edgeGroupHandler = VP();
            NMA routingHelper = JP();
            ZVA nodeLabelSupport = this.LP();
            FWA router = this.MP(portHandler, groupingSupport);
            FMR secondSequencer = HY();
            // Reading these properties creates the default stages on first use.
            ISR layerer = OG;
            FMR sequencer = OY;
            SOR nodePlacer = VD;
            NMR placementHelper = this.GY;
            FIR portAllocator = KY;
            // Only a DIR allocator gets the port handler and the self loop handler wired in. Any
            // other FIR implementation is used as it is.
            DIR defaultPortAllocator = portAllocator as DIR;
            if (defaultPortAllocator != null)
            {
                defaultPortAllocator.W(portHandler);
                defaultPortAllocator.M(selfLoopHandler);
            }
            OMR sequenceOptimizer = CY;
            int savedCoolDownRounds = 0;
            int savedInnerRounds = 0;
            long savedMaxDuration = 0L;
            // The optimizer's three settings are saved first and restored in the finally block.
            // Overrides from FY therefore last only for this pass. An override applies only to the
            // exact boxed type: 5L for cool-down rounds is ignored because it is not an int.
            DOR annealing = sequenceOptimizer as DOR;
            if (annealing != null)
            {
                savedCoolDownRounds = annealing.DR();
                savedInnerRounds = annealing.QR();
                savedMaxDuration = annealing.JR();
                object coolDownRounds = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds");
                if (coolDownRounds is int)
                {
                    annealing.ZR(DOL.L((System.IConvertible)coolDownRounds));
                }
                object innerRounds = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier");
                if (innerRounds is int)
                {
                    annealing.YR(DOL.L((System.IConvertible)innerRounds));
                }
                object maxDuration = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing");
                if (maxDuration is long)
                {
                    annealing.TR(DOL.R((System.IConvertible)maxDuration));
                }
            }
            EGR snapshot = new EGR();
            snapshot.U(graph);
            HMA edgeLabelSupport = SP(snapshot);
            HMA.R(edgeLabelSupport, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
            DJA layerCheck = this.UP();
            edgeGroupHandler.R(layerCheck);
            context.R(router);
            context.R(routingHelper);
            context.R(selfLoopHandler);
            context.R(portHandler);
            context.R(edgeGroupHandler);
            context.R(groupingSupport);
            // A missing key or any value other than a boxed true leaves these flags false.
            bool considerLabelsForSelfloops = true.Equals(this.FY("HierarchicLayouter.considerNodeLabelsForSelfloops"));
            bool considerLabelsForDrawing = true.Equals(this.FY("HierarchicLayouter.considerNodeLabelsForDrawing"));
            bool considerLabelsForRouting = true.Equals(this.FY("HierarchicLayouter.considerNodeLabelsForRouting"));
            bool automaticEdgeGrouping = true.Equals(this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled"));
            bool backloopRouting = true.Equals(this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled"));
            bool backloopSelfloops = true.Equals(this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled"));
            object labelsOnPorts = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts");
            // Unlike the flags above, this one defaults to true when the key is absent. Any other
            // non-null value except true turns it off.
            bool allowLabelsOnPorts = labelsOnPorts == null || true.Equals(labelsOnPorts);
            bool keepGroupLayering = true.Equals(this.FY("HierarchicLayouter.keepLayeringForGroupsWithSwimlanes"));
            bool stopAfterLayering = true.Equals(this.FY("HierarchicLayouter.stopAfterLayering"));
            bool stopAfterSequencing = true.Equals(this.FY("HierarchicLayouter.stopAfterSequencing"));
            object orientationValue = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
            // These defaults, 0 and 4, apply whenever the option is missing or not IConvertible.
            sbyte orientation = 0;
            if (orientationValue is System.IConvertible)
            {
                orientation = DOL.J((System.IConvertible)orientationValue);
            }
            object mirrorValue = this.FY("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
            int mirrorMask = 4;
            if (mirrorValue is System.IConvertible)
            {
                mirrorMask = DOL.L((System.IConvertible)mirrorValue);
            }
            // These three providers and the marks maps above are registered before the try block
            // and removed in the finally block.
            KRR incrementalNodes = graph.XL();
            graph.WL(GL, incrementalNodes);
            graph.WL(K, MDL.S(groupingSupport));
            AIA constraintSupport = this.WP(graph);
            graph.WL(O, MDL.S(constraintSupport));
            try
            {
                KRR savedSizes = UZL.S();
                // When both this.R() and W() hold, each node the EKL filter accepts has its size
                // saved and is set to 1 by 1 before layering. The filter is released with H
                // afterwards.
                if (this.R() && W())
                {
                    EKL sizeFilter = new EKL(graph);
                    IRR nodeCursor = graph.CA();
                    while (nodeCursor.Q)
                    {
                        VAR node = nodeCursor.IR;
                        if (sizeFilter.G(node))
                        {
                            savedSizes.D(node, graph.LS(node));
                            graph.WS(node, 1d, 1d);
                        }
                        nodeCursor.P();
                    }
                    sizeFilter.H();
                }
                groupingSupport.P();
                selfLoopHandler.R(graph);
                TLR swimlanes = TLR.LR(graph);
                long layeringTime;
                // Layering gets 20% of the budget. For example, G = 10000 gives 2000.
                if (G == long.MaxValue)
                {
                    layeringTime = long.MaxValue;
                }
                else
                {
                    layeringTime = DOL.S(G * 0.2);
                }
                this.R(layerer, layeringTime);
                if (W())
                {
                    // Lane layering needs both swimlanes and groupingSupport.RL. The previous
                    // TLR.L and HKL.L providers are wrapped here and put back after layering. Each
                    // change to the graph is bracketed by groupingSupport.H and P.
                    bool useLaneLayering = swimlanes != null && groupingSupport.RL;
                    VDL graphState = new VDL(graph);
                    BXR previousLaneData = graph.IR(TLR.L);
                    BXR previousHklData = graph.IR(HKL.L);
                    if (useLaneLayering)
                    {
                        groupingSupport.H();
                        KRR laneEdges = UZL.S();
                        KRR laneNodes = UZL.S();
                        DTR.R(graph, swimlanes, graphState, laneEdges, laneNodes);
                        graph.WL(TLR.L, new GZL((BXR)laneNodes, previousLaneData));
                        graph.WL(HKL.L, new DTR.KVR(laneEdges, previousHklData));
                        groupingSupport.P();
                    }
                    DTR.MTR layeringStage = new DTR.MTR(this, layerer, fixedLayerer, hints, incrementalNodes, false);
                    layeringStage.VC(graph, layers, layoutData);
                    // Saved sizes are restored only on this branch, and only for nodes that have
                    // an entry in savedSizes.
                    if (this.R())
                    {
                        groupingSupport.H();
                        IRR restoreCursor = graph.CA();
                        while (restoreCursor.Q)
                        {
                            VAR node = restoreCursor.IR;
                            if (savedSizes.O(node) != null)
                            {
                                graph.WS(node, (WP)savedSizes.O(node));
                            }
                            restoreCursor.P();
                        }
                        groupingSupport.P();
                    }
                    else if (this.L())
                    {
                        this.L(graph, layers);
                        DTR.CTR cleanup = new DTR.CTR();
                        cleanup.R(graph, layers, layoutData);
                    }
                    if (useLaneLayering)
                    {
                        groupingSupport.H();
                        graphState.O();
                        graph.WL(TLR.L, previousLaneData);
                        graph.WL(HKL.L, previousHklData);
                        groupingSupport.P();
                    }
                }
                else
                {
                    // When W() is false, layering is done by the private R overload instead of by
                    // the MTR stage.
                    this.R(graph, (BXR)hints, layerer, layers, layoutData, fixedLayerer, incrementalNodes, groupingSupport, (PTR)context);
                }
                // Edges reversed for cycle removal are reversed back only after layering, so
                // layering saw them reversed.
                if (weightMap != null)
                {
                    PXR restore = hiddenNodes.ZA();
                    while (restore.Q)
                    {
                        graph.PR(restore.UR);
                        restore.P();
                    }
                }
                this.L(graph, layers);
                groupingSupport.XR(layers);
                layerCheck.L(graph, layers, layoutData);
                // Group layering is left as it is when swimlanes are in use (TLR.SR), when an
                // LOR.R provider exists, or when keepGroupLayering is set. Otherwise UR and XR run
                // on the layers.
                bool needsGroupLayering = TLR.SR(graph) || graph.IR(LOR.R) != null;
                if (!needsGroupLayering && !keepGroupLayering)
                {
                    groupingSupport.UR(layers);
                    groupingSupport.XR(layers);
                }
                if (swimlanes != null)
                {
                    // Attaches each layer to a lane through the static R(JCR, HTR) below.
                    DTR.R(graph, layers);
                }
                groupingSupport.JA(layers, context);
                groupingSupport.OA(graph, layoutData);
                if (backloopRouting)
                {
                    KWA.R(graph, layers, layoutData, (PTR)context, orientation, mirrorMask);
                    // Self loops get backloop handling only when both backloop options are on.
                    if (backloopSelfloops)
                    {
                        selfLoopHandler.R(layoutData, context);
                    }
                }
                if (automaticEdgeGrouping)
                {
                    OWA.R(graph, layers, layoutData, (PTR)context);
                }
                stageHelper.R(graph, layoutData);
                edgeGroupHandler.R(graph, layers, layoutData, (PTR)context, edgeGroupMap, edgeGroups, hints);
                groupingSupport.MA(layers);
                L(sequenceOptimizer, graph, layers, layoutData, (PTR)context);
                groupingSupport.XR(layers);
                router.GR(graph, layers, layoutData, context);
                groupingSupport.SA(layers);
                groupingSupport.UA(layers);
                groupingSupport.XR(layers);
                portHandler.R(graph);
                routingHelper.R(graph, layers, layoutData, (PTR)context);
                groupingSupport.RR(layers);
                groupingSupport.AR(layers);
                groupingSupport.QR(layers, context);
                groupingSupport.ZR(layers, context);
                groupingSupport.KA(layers, selfLoopHandler);
                int portChanges;
                if (stopAfterLayering)
                {
                    // With stopAfterLayering, every sequencing step, including the second
                    // sequencer and the optimizer, is skipped, and portChanges is 0.
                    portChanges = 0;
                }
                else
                {
                    long sequencingStart = DOL.U();
                    long remainingBeforeSequencing = G - (sequencingStart - startTime);
                    long sequencingTime;
                    if (G == long.MaxValue)
                    {
                        sequencingTime = long.MaxValue;
                    }
                    else
                    {
                        // Sequencing gets the larger of 40% of what remains and 30% of G. Example:
                        // G = 10000 with 3000 ms used gives max(2800, 3000) = 3000.
                        sequencingTime = DOL.S(Math.Max(Math.Floor(remainingBeforeSequencing * 0.4), Math.Floor(G * 0.3)));
                    }
                    this.R(sequencer, sequencingTime);
                    DTR.UTR incrementalSequence = null;
                    if (hints != null)
                    {
                        incrementalSequence = this.R(graph, layers, layoutData, (BXR)hints, groupingSupport);
                    }
                    sequencer.ZA(graph, layers, layoutData, context);
                    groupingSupport.IR(layers);
                    layerCheck.R(graph, layers, layoutData);
                    if (constraintSupport != null)
                    {
                        constraintSupport.Z(graph, layers, layoutData);
                    }
                    // Incremental sequencing runs only when hints exist and R produced a sequence
                    // for them.
                    if (incrementalSequence != null)
                    {
                        groupingSupport.VR(incrementalNodes);
                        groupingSupport.GR();
                        this.R(incrementalSequence, (EXR)incrementalNodes, graph, layers, layoutData);
                        groupingSupport.XR(layers);
                        groupingSupport.AR(layers);
                        groupingSupport.IR(layers);
                    }
                    long secondSequencingTime;
                    if (sequencingTime == long.MaxValue)
                    {
                        secondSequencingTime = long.MaxValue;
                    }
                    else
                    {
                        // The second sequencer gets what the first left unused, and never less
                        // than 0. Example: a limit of 3000 with 1200 used gives 1800. If 3500 was
                        // used, it gets 0.
                        secondSequencingTime = Math.Max(0L, sequencingTime - DOL.U() + sequencingStart);
                    }
                    this.R(secondSequencer, secondSequencingTime);
                    secondSequencer.ZA(graph, layers, layoutData, context);
                    groupingSupport.QA(layers);
                    portChanges = portHandler.R(graph, layers, layoutData, (PTR)context);
                    this.R(sequenceOptimizer, graph, layers, layoutData, (PTR)context);
                }
                groupingSupport.IR(layers);
                DXR routingData = edgeLabelSupport.R(graph, layers, layoutData, (PTR)context);
                groupingSupport.PA(layers, context);
                groupingSupport.FA(layers);
                // Each layerCheck.R call is followed by the constraint check when constraint
                // support exists, so both run after every change to the layering or ordering.
                layerCheck.R(graph, layers, layoutData);
                if (constraintSupport != null)
                {
                    constraintSupport.Z(graph, layers, layoutData);
                }
                portHandler.L(graph, layers, layoutData, (PTR)context);
                // A second port pass runs only when the first one reported changes.
                if (portChanges > 0)
                {
                    portHandler.R(graph, layers, layoutData, (PTR)context);
                }
                groupingSupport.GA(layers);
                layerCheck.R(graph, layers, layoutData);
                if (constraintSupport != null)
                {
                    constraintSupport.Z(graph, layers, layoutData);
                }
                groupingSupport.ZA(layers);
                selfLoopHandler.R(graph, layoutData);
                portAllocator.U(graph, layers, layoutData, context);
                if (allowLabelsOnPorts)
                {
                    edgeLabelSupport.R(graph, layoutData);
                }
                nodeLabelSupport.R(graph, layoutData, (sbyte)1, considerLabelsForSelfloops);
                selfLoopHandler.R(graph, layers, layoutData);
                nodePlacer.WR(graph, layoutData, layers);
                router.DR(graph, layers, layoutData, context);
                nodeLabelSupport.R(graph, layoutData, (sbyte)2, considerLabelsForDrawing);
                // Node placement and the second call on the placement helper are skipped by either
                // stop option. The snapshot is written back only after placement.
                if (!stopAfterLayering && !stopAfterSequencing)
                {
                    placementHelper.G(graph, layers, layoutData);
                    long remainingBeforePlacement = G - (DOL.U() - startTime);
                    long placementTime;
                    if (G == long.MaxValue)
                    {
                        placementTime = long.MaxValue;
                    }
                    else
                    {
                        // Placement gets the larger of 70% of what remains and 30% of G. Example:
                        // G = 10000 with 6000 ms used gives max(2800, 3000) = 3000.
                        placementTime = DOL.S(Math.Max(Math.Floor(remainingBeforePlacement * 0.7), Math.Floor(G * 0.3)));
                    }
                    this.R(nodePlacer, placementTime);
                    try
                    {
                        nodePlacer.MR(graph, layoutData, layers, placementHelper);
                    }
                    finally
                    {
                        // The helper's D step runs even when MR throws.
                        placementHelper.D(graph, layers, layoutData);
                    }
                    snapshot.W(graph);
                }
                router.QR(graph, layers, layoutData, context);
                if (!stopAfterLayering && !stopAfterSequencing)
                {
                    nodeLabelSupport.R(graph, layoutData, (sbyte)3, considerLabelsForRouting);
                    long remainingBeforeRouting = G - (DOL.U() - startTime);
                    long routingTime;
                    if (G == long.MaxValue)
                    {
                        routingTime = long.MaxValue;
                    }
                    else
                    {
                        // Routing gets whatever remains, but never less than 20% of G. Example: G
                        // = 10000 with 11000 ms used gives a remainder of -1000, so routing gets
                        // 2000.
                        routingTime = DOL.S(Math.Max((double)remainingBeforeRouting, Math.Floor(G * 0.2)));
                    }
                    this.R(router, routingTime);
                    router.TR(graph, layers, layoutData);
                }
                router.ZR(graph, layers, layoutData, context);
                portHandler.L(graph);
                router.YR(graph, layers, layoutData, context);
                edgeLabelSupport.R(graph, layers, layoutData, (PTR)context, routingData);
                if (allowLabelsOnPorts)
                {
                    edgeLabelSupport.S(graph);
                }
                groupingSupport.TA();
                routingHelper.R(graph, layoutData);
                groupingSupport.CA(graph);
                router.FR(graph, layers, layoutData, context);
                COL labelData = new COL();
                edgeGroupHandler.R(graph, layers, layoutData, labelData);
                edgeLabelSupport.L(graph, layers, layoutData);
                CP(graph);
                edgeGroupHandler.R(graph, layoutData, labelData);
                stageHelper.S(graph, layoutData);
                groupingSupport.H();
                groupingSupport.SR(layers);
                selfLoopHandler.L(graph);
                selfLoopHandler.L(graph, layers, layoutData);
                groupingSupport.DA();
                groupingSupport.PR(layers);
                edgeLabelSupport.R(graph, layers, layoutData);
                this.OP(graph, layers);
                this.KP(graph, layers, layoutData);
            }
            finally
            {
                // Each cleanup here is guarded, and the three optimizer settings go back to the
                // values saved before the options were applied.
                if (annealing != null)
                {
                    annealing.ZR(savedCoolDownRounds);
                    annealing.YR(savedInnerRounds);
                    annealing.TR(savedMaxDuration);
                }
                if (constraintSupport != null)
                {
                    constraintSupport.Q();
                }
                if (groupingSupport != null)
                {
                    groupingSupport.FR();
                }
                if (edgeGroupHandler != null)
                {
                    edgeGroupHandler.R(graph);
                }
                HMA.L((zaldaNia.jalsaTro.Algorithms.Graph)graph);
                if (edgeGroups != null)
                {
                    edgeGroups.MR();
                    graph.LL(edgeGroupMap);
                }
                // These providers and maps mirror the registrations made before the try block, so
                // a later pass finds none of them left over.
                graph.LL(nodeMap);
                graph.AL(edgeMap);
                graph.AL(incrementalNodes);
                graph.ML(GL);
                graph.ML(O);
                graph.ML(K);
                graph.ML(CWA.R);
                graph.AL(firstMarks);
                graph.ML(CWA.L);
                graph.AL(secondMarks);
            }
        }

        /// <summary>
        /// Returns without doing anything when the graph has no swimlanes. Otherwise it builds an
        /// auxiliary graph with one chain of layer entries and one chain of lane entries. It links
        /// each layer between the lane entries that bound its nodes' spans, then walks the order
        /// KAR.R gives. Entries for which S() holds set the current lane, and every other entry
        /// receives it through L.
        /// </summary>
        private static void R(JCR graph, HTR layers)
        {
            TLR swimlanes = TLR.LR(graph);
            if (swimlanes == null)
            {
                return;
            }
            zaldaNia.jalsaTro.Algorithms.Graph order = new zaldaNia.jalsaTro.Algorithms.Graph();
            KRR entries = UZL.S();
            // Layer entries are chained in index order: layer 0 to layer 1 to layer 2, and so on.
            VAR[] layerNodes = new VAR[layers.V()];
            for (int i = 0; i < layerNodes.Length; i++)
            {
                layerNodes[i] = order.KR();
                entries.D(layerNodes[i], new DTR.FVR(layers.W(i)));
                if (i > 0)
                {
                    order.GR(layerNodes[i - 1], layerNodes[i]);
                }
            }
            // Lanes are placed at index K, so the K values must be distinct and lie within 0 to
            // Count - 1.
            OLR[] lanes = new OLR[swimlanes.Z.Count];
            QE laneCursor = swimlanes.Z.YR();
            while (laneCursor.J)
            {
                OLR lane = (OLR)laneCursor.T();
                lanes[lane.K] = lane;
            }
            // There is one lane entry more than there are lanes, and the last entry wraps a null
            // lane. This gives span.L() + 1 a target even for the last lane.
            VAR[] laneNodes = new VAR[lanes.Length + 1];
            for (int i = 0; i < laneNodes.Length; i++)
            {
                laneNodes[i] = order.KR();
                OLR lane = null;
                if (i < lanes.Length)
                {
                    lane = lanes[i];
                }
                entries.D(laneNodes[i], new DTR.GVR(lane));
                if (i > 0)
                {
                    order.GR(laneNodes[i - 1], laneNodes[i]);
                }
            }
            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                IRR nodes = layer.O.EA();
                while (nodes.Q)
                {
                    VAR node = nodes.IR;
                    NIA span = NIA.R(node, graph);
                    // Example: a node in layer i whose span gives R() = 1 and L() = 2 adds the
                    // edges lane entry 1 to layer i and layer i to lane entry 3.
                    order.GR(laneNodes[span.R()], layerNodes[i]);
                    order.GR(layerNodes[i], laneNodes[span.L() + 1]);
                    nodes.P();
                }
            }
            TAR sorted = KAR.R(order);
            OLR currentLane = null;
            IRR cursor = sorted.EA();
            while (cursor.Q)
            {
                DTR.CVR entry = (DTR.CVR)entries.O(cursor.IR);
                if (entry.S())
                {
                    currentLane = entry.R();
                }
                else
                {
                    entry.L(currentLane);
                }
                cursor.P();
            }
        }
    }
}
