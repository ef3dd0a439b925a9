/*
 * Runs a multi-phase graph layout over a graph whose nodes may be marked, grouped or given
 * per-group modes. PF computes which nodes and edges are active, and may add dummy cluster groups.
 * It registers temporary data providers, calls base.PF, then removes them and shifts the drawing
 * so the first inactive node keeps its centre. TK picks a group mode and temporarily enlarges
 * nodes to cover their bounds and labels. It then runs an initial layouter, a main stage and a
 * refinement stage, and finally restores marking, group-mode data and node sizes. Fields such as
 * scope, groupMode, originalSizes, savedBoundsData and savedMinimalDistance carry state across one
 * call, so calls on the same instance should not overlap.
 */
namespace A {
    public class LMC : NO {
        /// <summary>
        /// TK skips its main phase when qualityTimeRatio is at or below this value, and
        /// ConfigureInitial switches to its low-ratio formulas at the same threshold.
        /// </summary>
        private const double MinimumTimeRatio = 0.1;
        /// <summary>
        /// Group mode codes stored in groupMode; DetermineGroupMode sets one per run and
        /// CleanupGroupMode always resets to GroupModeNormal.
        /// </summary>
        private const short GroupModeNormal = 1;
        private const short GroupModeFixContents = 2;
        private const short GroupModeFixBounds = 3;
        /// <summary>
        /// Added before Math.Floor in S so that a half-extent computed as 29.9999999 floors to 30
        /// rather than 29.
        /// </summary>
        private const double Epsilon = 1e-05;
        /// <summary>
        /// Set by StartTimer at the start of TK; IsTimeUp and the remaining-time computation both
        /// measure elapsed time from it.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Zero means the whole graph is laid out and marked nodes are ignored or dropped. Nonzero
        /// restricts work to marked nodes; MarkActiveElements treats value 1 differently, also
        /// keeping unmarked nodes near marked ones active.
        /// </summary>
        private sbyte scope;
        private double gridSpacing;
        private bool nodeOverlapsAllowed;
        private bool nodeSizeAware;
        private double minimalNodeDistance;
        private bool finalStageDisabled;
        private XIC boundsProvider;
        private FQC layoutHook;
        private bool useGrid;
        private bool handleMarkedNodes;
        /// <summary>
        /// Holds the caller's data.IG between WRE and XRE, because WRE overwrites it and XRE must
        /// put it back.
        /// </summary>
        private double savedMinimalDistance;
        private bool clusteringEnabled;
        private bool deterministic;
        private bool labelAware;
        /// <summary>
        /// Sizes of nodes before EnlargeNodes resized them; read back by RestoreNodeSizes and also
        /// handed to ZMS.S for constrained graphs.
        /// </summary>
        private IEE originalSizes;
        /// <summary>
        /// The provider that was under CJE.S before EnlargeNodes replaced it. While non-null it
        /// also forces NeedsBoundsAdjustment to true, so RestoreNodeSizes reinstalls it.
        /// </summary>
        private OBE savedBoundsData;
        private double qualityTimeRatio = 0.6;
        /// <summary>
        /// Time budget in the units returned by MAC.T; TK, CreateConfiguration and ConfigureFinal
        /// split it by qualityTimeRatio.
        /// </summary>
        private long maximumDuration = 30000L;
        private double compactness = 0.5;
        private double customStrength = 0.4;
        private double preferredEdgeLength = 40d;
        private short groupMode = GroupModeNormal;
        private double clusterQuality = 0.5;
        private bool automaticStrength = true;

        public LMC() {
            // Grid spacing starts equal to the preferred edge length, so with defaults both are
            // 40.
            gridSpacing = preferredEdgeLength;
            boundsProvider = new SZC();
            layoutHook = FQC.S;
            EF = false;
            ((JHE)MK).AQ = WME.P;
            IK(new SQC(this));
        }

        /// <summary>
        /// Key for the marked-node data; the same object is used by EQC, and TK temporarily
        /// replaces or removes the data registered under it.
        /// </summary>
        public static readonly object NR = EQC.WT;
        /// <summary>
        /// Key for per-node group mode data. Values are compared with == on object, so a mapped
        /// mode only matches LR, TR or RR when it is that same object.
        /// </summary>
        public static readonly object PR =
            "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
        public static readonly object LR = "GROUP_NODE_MODE_NORMAL";
        public static readonly object TR = "GROUP_NODE_MODE_FIX_BOUNDS";
        public static readonly object RR = "GROUP_NODE_MODE_FIX_CONTENTS";
        public static readonly object XT = EQC.XT;

        public virtual bool JTE {
            get { return deterministic; }
            set { deterministic = value; }
        }
        public virtual double CRE {
            get { return customStrength; }
            set {
                // Written as a negated range test, so NaN also fails and throws, as do values
                // outside 0 to 1.
                if (!(value >= 0d && value <= 1d)) throw new System.ArgumentException(value +
                                                                                 " not in [0,1]");
                // Only used by ConfigureFinal, and only when HRE is false; otherwise the
                // compactness table picks the strength.
                customStrength = value;
            }
        }
        public virtual bool HRE {
            get { return automaticStrength; }
            set { automaticStrength = value; }
        }
        public virtual bool URE {
            // When set, PF builds a YQC that wraps active nodes into dummy cluster groups for the
            // duration of base.PF.
            get { return clusteringEnabled; }
            set { clusteringEnabled = value; }
        }
        public virtual double YRE {
            // Passed to FEE.S as the clustering quality when clustering is enabled.
            get { return clusterQuality; }
            set {
                if (value < 0d || value > 1d)
                    throw new System.ArgumentException(
                        "Quality must be within [0,1]");
                clusterQuality = value;
            }
        }
        public virtual bool NK {
            // When set, EnlargeNodes grows nodes to include their labels; the value is also copied
            // to data.RG and to any BZC bounds provider.
            get { return labelAware; }
            set { labelAware = value; }
        }
        public virtual XIC NM {
            get { return boundsProvider; }
            set {
                // Null is rejected because CreateRestrictedProvider and ConfigureFinal wrap this
                // provider without a null check.
                if (value == null) throw new System.ArgumentNullException();
                boundsProvider = value;
            }
        }
        public virtual bool ORE {
            get { return handleMarkedNodes; }
            set { handleMarkedNodes = value; }
        }
        public virtual bool GRE {
            // RequiresOrganicStage returns this when no stronger reason applies; it also changes
            // the iteration parameters in CreateConfiguration and adds a grid stage.
            get { return useGrid; }
            set { useGrid = value; }
        }
        /// <summary>
        /// Adjusts the core-stage data before base.PF; PF always calls XRE afterwards in its
        /// finally block, which undoes the distance change and removes the provider added here.
        /// </summary>
        protected virtual void WRE(FZE graph, JZE data) {
            // Saved so XRE can put back the caller's distance.
            savedMinimalDistance = data.IG;
            if (handleMarkedNodes) {
                // Scope zero clears only the EB flag and keeps any other flags the caller set.
                if (scope == 0) data.QG = data.QG & ~LME.EB;
                else {
                    // With a nonzero scope the flags are replaced outright: EB, plus FB unless the
                    // final stage is disabled. In that case the distance also becomes RI.
                    LME flags = LME.EB;
                    if (!finalStageDisabled) flags |= LME.FB;
                    data.QG = flags;
                    if (!finalStageDisabled) data.IG = RI;
                    OBE markedNodes = graph.RE(NR);
                    if (markedNodes != null) {
                        // Registers under JZE.UC a provider that answers null for marked nodes and
                        // a non-null value for all others; XRE removes this key.
                        graph.LC(JZE.UC, new UnmarkedNodeProvider(markedNodes));
                    }
                }
            }
            // The core stage works with at least minimalNodeDistance.
            data.IG = System.Math.Max(data.IG, minimalNodeDistance);
            data.RG = NK;
        }
        public override void PF(FZE graph) {
            // Temporary edge and node maps filled by MarkActiveElements; the finally block frees
            // both whatever happens in base.PF.
            XBE edgeData = graph.BC();
            IEE nodeData = graph.XS();
            MarkActiveElements(graph, edgeData, nodeData, scope);
            KSE anchor = null;
            RY anchorCenter = null;
            REE nodes = graph.IS();
            // Finds the first node that is not active and records its centre, so the result can
            // later be translated to leave that node where it was. If every node is active there
            // is no anchor and no translation.
            while (nodes.O) {
                KSE node = nodes.RE;
                if (!nodeData.M(node)) {
                    anchor = node;
                    anchorCenter = graph.WC(node);
                    break;
                }
                nodes.G();
            }
            YQC clusterer = null;
            // The clusterer adds dummy nodes and replaces hierarchy data; its S() call after the
            // try block removes them again.
            if (clusteringEnabled) {
                clusterer = new YQC(this, graph);
                clusterer.S(nodeData);
            }
            JZE coreData = null;
            if (JK is JZE) {
                coreData = (JZE)JK;
                WRE(graph, coreData);
            }
            OBE addedEdgeData = null;
            // Publishes the active-edge map under XJE.JC only if nobody has registered that key.
            // The local variable remembers that this method added it, so only its own entry is
            // removed.
            if (SF && DK is XJE && graph.RE(XJE.JC) == null) {
                graph.LC(XJE.JC, edgeData);
                addedEdgeData = edgeData;
            }
            PO edgeFilter = null;
            // Likewise registers an OQC filter under JHE.PN only when the key is free; OQC answers
            // true for edges whose source node is inactive.
            if (XK && MK is JHE && graph.RE(JHE.PN) == null) {
                edgeFilter = new OQC(nodeData);
                graph.LC(JHE.PN, edgeFilter);
            }
            try {
                // PK is switched off for the base call whenever VCE.CE finds a service on the
                // graph, then put back to the caller's setting.
                bool enabled = PK;
                PK = enabled && VCE.CE(graph) == null;
                base.PF(graph);
                PK = enabled;
            } finally {
                // Cleanup order mirrors setup: core data is restored first, then the added data
                // keys are removed, then the two maps are freed.
                if (coreData != null) XRE(graph, coreData);
                if (addedEdgeData != null) graph.TC(XJE.JC);
                if (edgeFilter != null) graph.TC(JHE.PN);
                graph.SC(edgeData);
                graph.EC(nodeData);
            }
            if (clusteringEnabled) clusterer.S();
            if (anchor != null) {
                // Example: the anchor was centred at (100, 50) and now sits at (120, 45), so dx =
                // -20 and dy = 5. Every node and every group constraint is moved by that amount.
                double dx = anchorCenter.S - graph.YC(anchor);
                double dy = anchorCenter.P - graph.OC(anchor);
                if (dx != 0d || dy != 0d) {
                    EJE.NE(graph, graph.IS(), dx, dy);
                    MoveGroupConstraints(graph, dx, dy);
                }
            }
        }
        /// <summary>
        /// Shifts the constraint values by the same translation applied to the nodes. Horizontal
        /// constraints take dx and vertical ones take dy, so they still match the moved drawing.
        /// Without a VCE service there is nothing to move.
        /// </summary>
        private static void MoveGroupConstraints(FZE graph, double dx, double dy) {
            VCE groupService = VCE.CE(graph);
            if (groupService == null) return;
            HG horizontal = groupService.O.HE();
            while (horizontal.I) {
                LCE constraint = (LCE)horizontal.Z();
                constraint.BE += dx;
            }
            HG vertical = groupService.U.HE();
            while (vertical.I) {
                ACE constraint = (ACE)vertical.Z();
                constraint.BE += dy;
            }
        }
        /// <summary>
        /// Removes the JZE.UC key whenever handleMarkedNodes is set, then restores the distance
        /// saved by WRE.
        /// </summary>
        protected virtual void XRE(FZE graph, JZE data) {
            if (handleMarkedNodes) graph.TC(JZE.UC);
            data.IG = savedMinimalDistance;
        }
        /// <summary>
        /// Any non-null graph is accepted.
        /// </summary>
        public override bool LK(FZE graph) {
            return graph != null;
        }
        /// <summary>
        /// Nodes must be resized when labels count, when CJE data is present, or when an earlier
        /// enlargement left saved bounds data to restore.
        /// </summary>
        private bool NeedsBoundsAdjustment(FZE graph) {
            return labelAware || CJE.I(graph) || savedBoundsData != null;
        }
        /// <summary>
        /// Group nodes are skipped. Each other node gets the CJE.Q box, joined with every label box
        /// when label-aware, and is resized around its centre by S. Its old size is kept in
        /// originalSizes first.
        /// </summary>
        private void EnlargeNodes(FZE graph) {
            if (NeedsBoundsAdjustment(graph)) {
                OBE groupNodes = graph.RE(GIC.L);
                originalSizes = graph.XS();
                REE nodes = graph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (groupNodes == null || !groupNodes.M(node)) {
                        AY box = CJE.Q(graph, node);
                        if (labelAware) {
                            RQE[] labels = graph.QC(node);
                            for (int i = 0; i < labels.Length; ++i) {
                                box = Union(box, labels[i].R);
                            }
                        }
                        originalSizes.H(node, graph.NN(node));
                        S(node, box, graph);
                    }
                    nodes.G();
                }
                // While nodes are enlarged, the CJE.S provider is swapped for a GQC that still
                // answers for group nodes from the saved provider; RestoreNodeSizes reinstalls the
                // original.
                if (CJE.I(graph)) {
                    savedBoundsData = graph.RE(CJE.S);
                    graph.LC(CJE.S, new GQC(this, groupNodes));
                }
            }
        }
        /// <summary>
        /// Makes the node cover the box while keeping its centre. Each half-extent is the larger
        /// distance from the centre to either box edge. Example: centre x 50, box from 30 to 80
        /// gives max(20, 30) = 30, so width 60.
        /// </summary>
        internal static void S(KSE node, AY box, FZE graph) {
            RY center = graph.WC(node);
            double maxDx = System.Math.Floor(System.Math.Max(center.T - box.KS,
                box.KS + box.HE - center.T) + Epsilon);
            double maxDy = System.Math.Floor(System.Math.Max(center.R - box.FS,
                box.FS + box.UE - center.R) + Epsilon);
            graph.TN(node, 2d * maxDx, 2d * maxDy);
            // Recentres after the resize so the node grows evenly on both sides.
            graph.LN(node, center);
        }
        /// <summary>
        /// Only nodes with a saved size are touched, and each keeps its current centre. Clearing
        /// savedBoundsData afterwards keeps a later call from reinstalling a stale provider.
        /// </summary>
        private void RestoreNodeSizes(FZE graph) {
            if (NeedsBoundsAdjustment(graph)) {
                REE nodes = graph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    if (originalSizes.Q(node) != null) {
                        RY center = graph.WC(node);
                        graph.TN(node, (LY)originalSizes.Q(node));
                        graph.LN(node, center);
                    }
                    nodes.G();
                }
                graph.EC(originalSizes);
                if (savedBoundsData != null) {
                    graph.LC(CJE.S, savedBoundsData);
                    savedBoundsData = null;
                }
            }
        }
        /// <summary>
        /// Returns the smallest box holding both inputs, or the other input when one is null.
        /// Example: (0,0,10,10) and (5,-5,10,10) give (0,-5,15,15).
        /// </summary>
        private static AY Union(AY first, AY second) {
            if (first == null) return second;
            if (second == null) return first;
            double minX = System.Math.Min(first.KS, second.KS);
            double maxX = System.Math.Max(first.KS + first.HE, second.KS + second.HE);
            double minY = System.Math.Min(first.FS, second.FS);
            double maxY = System.Math.Max(first.FS + first.UE, second.FS + second.UE);
            return new AY(minX, minY, maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Returns a fresh marking: each node starts with its marked state. Every descendant of a
        /// group that S(group, groupModes) calls fix-contents is then unmarked, so those contents
        /// stay put.
        /// </summary>
        private OBE ExpandMarkedNodes(FZE graph, OBE markedNodes) {
            OIC hierarchy = new OIC(graph);
            IEE visited = TJC.L();
            IEE result = TJC.L();
            REE nodes = graph.IS();
            while (nodes.O) {
                KSE node = nodes.RE;
                result.U(node, markedNodes.M(node));
                nodes.G();
            }
            OBE groupModes = graph.RE(PR);
            REE groups = graph.IS();
            while (groups.O) {
                KSE group = groups.RE;
                // Groups already reached as descendants of an earlier group are skipped, since
                // their descendants were cleared then.
                if (hierarchy.D(group) && S(group, groupModes) && !visited.M(group)) {
                    VSE descendants = hierarchy.M(group);
                    REE children = descendants.OS();
                    while (children.O) {
                        KSE child = children.RE;
                        result.U(child, false);
                        visited.U(child, true);
                        children.G();
                    }
                }
                groups.G();
            }
            hierarchy.W();
            return result;
        }
        /// <summary>
        /// In global fix-contents mode every node qualifies; otherwise only nodes whose own mode is
        /// RR.
        /// </summary>
        internal bool S(KSE node, OBE groupModes) {
            return groupMode == GroupModeFixContents || (groupModes != null && groupModes.Q(node) == RR);
        }
        /// <summary>
        /// In global fix-bounds mode the KIS.S data decides, and with no such data every node
        /// qualifies. Otherwise only nodes whose mode is TR qualify.
        /// </summary>
        internal bool S(KSE node, OBE groupModes, FZE graph) {
            if (groupMode == GroupModeFixBounds) {
                OBE layerData = graph.RE(KIS.S);
                return layerData == null ? true : layerData.M(node);
            }
            return groupModes == null ? false : groupModes.Q(node) == TR;
        }
        /// <summary>
        /// Builds the bounds provider used by the restricted stages. For nodes SMC selects (fixed
        /// by group mode, or unmarked) CMC keeps current bounds, and NMC recentres sizes on the
        /// node.
        /// </summary>
        private XIC CreateRestrictedProvider(FZE graph) {
            OBE restricted = new SMC(this, graph);
            XIC provider = NM;
            if (provider is BZC) ((BZC)provider).Z = NK;
            return new NMC(new CMC(provider, restricted));
        }
        /// <summary>
        /// The ordering below matters: group mode and node enlargement are set up first, and their
        /// cleanup runs in reverse at the end.
        /// </summary>
        public override void TK(FZE graph) {
            DetermineGroupMode(graph);
            EnlargeNodes(graph);
            StartTimer();
            Prepare(startTime);
            bool grouped = OIC.SE(graph);
            bool constrained = VCE.CE(graph) != null;
            OBE markedNodes = graph.RE(NR);
            // With scope zero the marking is removed entirely so all nodes move. With a nonzero
            // scope and the grouped flag false, it is replaced by the expanded marking. The
            // original is registered again near the end.
            if (markedNodes != null) {
                if (scope == 0) graph.TC(NR);
                else if (!grouped) graph.LC(NR, ExpandMarkedNodes(graph, markedNodes));
            }
            // The initial layouter only exists for scope zero. It runs when the grouped flag is
            // set or no special group mode applies.
            UZC initial = CreateInitialLayouter();
            if (initial != null && (grouped || groupMode == GroupModeNormal)) {
                ConfigureInitial(initial);
                initial.PF(graph);
                // A KZC pass with the restricted provider follows when constraints exist or the
                // grouped flag is false.
                if (constrained || !grouped) {
                    new KZC((YCE)null, CreateRestrictedProvider(graph)).PF(graph);
                }
            }
            // The main phase needs time left and a ratio above 0.1; otherwise TK goes straight to
            // refinement.
            if (!IsTimeUp() && qualityTimeRatio > MinimumTimeRatio) {
                // When no iterative configuration is needed, an EQC final stage runs, restricted
                // by an SMC built for this graph.
                if (!RequiresOrganicStage(graph)) {
                    EQC finalStage = CreateFinalStage();
                    if (finalStage != null) {
                        ConfigureFinal(finalStage, new SMC(this, graph));
                        finalStage.PF(graph);
                    }
                } else {
                    ZIS config = CreateConfiguration(graph);
                    if (config != null) {
                        // The hook is called before and after the run, and config.L(false) is
                        // applied in between.
                        layoutHook.I(config, graph);
                        config.L(false);
                        OBE disabledEdges = graph.RE(XJE.JC);
                        // Every edge flagged in the XJE.JC data is passed to EJE.G before the
                        // configuration runs.
                        if (disabledEdges != null) {
                            YBE edges = graph.ZS();
                            while (edges.O) {
                                if (disabledEdges.M(edges.PE)) EJE.G(graph, edges.PE);
                                edges.G();
                            }
                        }
                        // In fix-contents mode with the grouped flag false, WQC hands the
                        // configuration only to nodes in the top-level layer. The pass runs
                        // through a GDE stage inside a KZC whose provider reports current node
                        // bounds.
                        if (groupMode == GroupModeFixContents && !OIC.SE(graph)) {
                            OIC hierarchy = new OIC(graph);
                            IAC topLevel = new IAC((DES)hierarchy.Q(hierarchy.Z));
                            hierarchy.W();
                            GDE groupStage = new GDE();
                            graph.LC(GDE.WC, new WQC(topLevel, config));
                            KZC restricted = new KZC((YCE)groupStage);
                            restricted.NM = new XQC();
                            restricted.PF(graph);
                        } else {
                            config.PF(graph);
                        }
                        if (!grouped) {
                            new KZC((YCE)null, CreateRestrictedProvider(graph)).PF(graph);
                        }
                        layoutHook.Z(config, graph);
                    }
                }
            }
            if (!finalStageDisabled) {
                if (scope != 0) {
                    OBE marked = graph.RE(NR);
                    // During refinement with a nonzero scope, JQC.OC holds a filter that is true
                    // only for unmarked nodes; it is removed at the end of this block.
                    if (marked != null) graph.LC(JQC.OC, new UnmarkedNodeFilter(marked));
                }
                // Remaining budget, e.g. 30000 minus 12000 elapsed gives 18000.
                long remaining = maximumDuration - (MAC.T() - startTime);
                // Refinement with NQC needs a ratio of at least 0.7, scope zero and a positive
                // remaining time.
                bool refine = qualityTimeRatio >= 0.7 && scope == 0 && remaining > 0L;
                if (grouped) {
                    if (refine) {
                        NQC tree = new NQC();
                        tree.ZRE = minimalNodeDistance;
                        tree.KF = remaining;
                        tree.PF(graph);
                    } else if (scope != 0) {
                        JQC st = new JQC();
                        st.JRE = false;
                        st.MRE = IZC.L;
                        st.RI = minimalNodeDistance;
                        st.DRE = false;
                        st.PF(graph);
                    } else {
                        // A fixed seed of 42 when node sizes matter or deterministic mode is on
                        // makes the result repeatable.
                        JJC random = nodeSizeAware || deterministic ? new JJC(42L) : new JJC();
                        // IQC runs with the chosen random source and the minimal node distance.
                        IQC deact = new IQC(random, minimalNodeDistance);
                        deact.PF(graph);
                    }
                } else {
                    YCE core;
                    if (refine) {
                        NQC tree = new NQC();
                        tree.ZRE = minimalNodeDistance;
                        tree.KF = remaining;
                        core = tree;
                    } else {
                        JQC st = new JQC();
                        if (scope != 0) st.JRE = false;
                        st.MRE = IZC.L;
                        st.RI = minimalNodeDistance;
                        st.DRE = false;
                        core = st;
                    }
                    // Without the grouped flag the chosen core is wrapped so CJE bounds are
                    // applied around it, then driven through a KZC with the restricted provider.
                    KZC kdt = new KZC(new BoundsAdjustingStage(core), CreateRestrictedProvider(graph));
                    kdt.PF(graph);
                }
                if (scope != 0) graph.TC(JQC.OC);
            }
            // With constraints present, ZMS.S gets the original sizes, whether unmarked top-level
            // nodes exist, and a provider only when the grouped flag is false.
            if (constrained) {
                XIC provider = grouped ? null : CreateRestrictedProvider(graph);
                ZMS.S(graph, HasUnmarkedTopLevelNodes(graph), provider, originalSizes);
            }
            // Puts back the marking this run replaced or removed. Group-mode data is cleaned
            // before node sizes are restored.
            if (markedNodes != null) graph.LC(NR, markedNodes);
            CleanupGroupMode(graph);
            RestoreNodeSizes(graph);
        }
        /// <summary>
        /// False for scope zero or when no marking exists. Otherwise true as soon as one direct
        /// child of hierarchy.Z is unmarked.
        /// </summary>
        private bool HasUnmarkedTopLevelNodes(FZE graph) {
            OBE markedNodes = graph.RE(NR);
            if (scope == 0 || markedNodes == null) return false;
            OIC hierarchy = new OIC(graph);
            REE children = hierarchy.Q(hierarchy.Z).OS();
            while (children.O) {
                if (!markedNodes.M(children.RE)) {
                    hierarchy.W();
                    return true;
                }
                children.G();
            }
            hierarchy.W();
            return false;
        }
        /// <summary>
        /// Removes whichever data DetermineGroupMode registered for the current mode, then resets
        /// the mode for the next run.
        /// </summary>
        private void CleanupGroupMode(FZE graph) {
            switch (groupMode) {
                case GroupModeFixContents:
                    graph.TC(EQC.UT);
                    break;
                case GroupModeFixBounds:
                    graph.TC(KIS.S);
                    break;
            }
            groupMode = GroupModeNormal;
        }
        /// <summary>
        /// Uses one code per node: 0 active, 1 inactive, and 2 plus the index of the outermost
        /// fix-contents ancestor. An edge is active when either end is active or its ends have
        /// different codes. Example: both ends inside group 7 give 9 and 9, so inactive; one end 9
        /// and the other 1 gives active.
        /// </summary>
        private static void MarkActiveElements(FZE graph, GBE edgeActive, GBE nodeActive, int scopeValue) {
            OBE markedNodes = graph.RE(NR);
            OBE groupModes = graph.RE(PR);
            // With neither marking nor group modes, every node and edge is active.
            if (groupModes == null && markedNodes == null) {
                YBE allEdges = graph.ZS();
                while (allEdges.O) {
                    edgeActive.U(allEdges.PE, true);
                    allEdges.G();
                }
                REE allNodes = graph.IS();
                while (allNodes.O) {
                    nodeActive.U(allNodes.RE, true);
                    allNodes.G();
                }
                return;
            }
            // Indexed by node.U; zero-initialised, so nodes are active unless a rule below changes
            // their code.
            int[] component = new int[graph.XE];
            if (markedNodes != null && scopeValue != 0) {
                if (scopeValue == 1) {
                    int[] distance = new int[graph.XE];
                    IEE distanceMap = TJC.S(distance);
                    // MX.S fills distances from the marked nodes; the code below treats a negative
                    // distance like a large one.
                    MX.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, markedNodes, distanceMap);
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        int d = distance[node.U];
                        // Example: an unmarked node at distance 3 stays active (0), while distance
                        // 5 or a negative distance makes it inactive (1). Marked nodes are always
                        // 0 here.
                        component[node.U] = !markedNodes.M(node) && (d < 0 || d >= 5) ? 1 : 0;
                        nodes.G();
                    }
                } else {
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        component[node.U] = markedNodes.M(node) ? 0 : 1;
                        nodes.G();
                    }
                }
            }
            if (OIC.EE(graph)) {
                OIC hierarchy = new OIC(graph);
                try {
                    int fixedContentsCount = 0;
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        if (hierarchy.D(node)) {
                            bool marked = scopeValue == 0 || markedNodes == null || markedNodes.M(node);
                            object mode = groupModes != null ? groupModes.Q(node) : null;
                            if (mode == null) mode = LR;
                            if (mode == RR && marked) fixedContentsCount++;
                            // A fix-bounds group is active only when it counts as marked, which
                            // scope zero or a missing marking always grants.
                            if (mode == TR) component[node.U] = marked ? 0 : 1;
                        }
                        nodes.G();
                    }
                    // groupModes is non-null here, because a count above zero needs a mapped RR
                    // value.
                    if (fixedContentsCount > 0) {
                        REE ec = graph.IS();
                        while (ec.O) {
                            KSE node = ec.RE;
                            KSE parent = hierarchy.I(node);
                            KSE outermost = null;
                            // Walks up to the root and keeps the outermost RR ancestor. Any node
                            // inside such a group takes that group's code, overriding earlier
                            // codes.
                            while (parent != hierarchy.Z) {
                                if (groupModes.Q(parent) == RR) outermost = parent;
                                parent = hierarchy.I(parent);
                            }
                            if (outermost != null) component[node.U] = outermost.U + 2;
                            ec.G();
                        }
                    }
                } finally {
                    hierarchy.W();
                }
            }
            YBE edges = graph.ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                int firstComponent = component[edge.O.U];
                int secondComponent = component[edge.G.U];
                edgeActive.U(edge, firstComponent == 0 || secondComponent == 0 ||
                                   firstComponent != secondComponent);
                edges.G();
            }
            REE ec2 = graph.IS();
            while (ec2.O) {
                nodeActive.U(ec2.RE, component[ec2.RE.U] == 0);
                ec2.G();
            }
        }
        /// <summary>
        /// Fix-bounds wins over fix-contents when both occur. Fix-bounds groups count whatever
        /// their marking, while fix-contents groups count only when marked or when marking does not
        /// apply.
        /// </summary>
        private void DetermineGroupMode(FZE graph) {
            groupMode = GroupModeNormal;
            OBE markedNodes = graph.RE(NR);
            OBE groupModes = graph.RE(PR);
            if ((groupModes != null || markedNodes != null) && OIC.EE(graph)) {
                OIC hierarchy = new OIC(graph);
                try {
                    int fixedContentsCount = 0;
                    int fixedBoundsCount = 0;
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        if (hierarchy.D(node)) {
                            bool marked = scope == 0 || markedNodes == null || markedNodes.M(node);
                            object mode = groupModes != null ? groupModes.Q(node) : null;
                            if (mode == null) mode = LR;
                            if (mode == RR && marked) fixedContentsCount++;
                            if (mode == TR) fixedBoundsCount++;
                        }
                        nodes.G();
                    }
                    if (fixedBoundsCount > 0) {
                        IEE layer = TJC.L();
                        groupMode = GroupModeFixBounds;
                        REE ec = graph.IS();
                        while (ec.O) {
                            KSE node = ec.RE;
                            if (hierarchy.D(node) && groupModes.Q(node) == TR) layer.U(node, true);
                            ec.G();
                        }
                        // Registers the set of TR groups under KIS.S; CleanupGroupMode removes it.
                        graph.LC(KIS.S, layer);
                    } else if (fixedContentsCount > 0) {
                        groupMode = GroupModeFixContents;
                        IEE contents = TJC.L();
                        REE ec = graph.IS();
                        while (ec.O) {
                            KSE node = ec.RE;
                            if (hierarchy.D(node) &&
                                (scope == 0 || markedNodes == null || markedNodes.M(node)) &&
                                groupModes.Q(node) == RR) {
                                contents.U(node, true);
                            }
                            ec.G();
                        }
                        // Registers the set of marked RR groups under EQC.UT; CleanupGroupMode
                        // removes it.
                        graph.LC(EQC.UT, contents);
                    }
                } finally {
                    hierarchy.W();
                }
            }
        }
        /// <summary>
        /// The checks run in order: a constraint service, a non-default hook, or fix-bounds mode
        /// forces the iterative stage. Fix-contents mode forbids it, and otherwise useGrid decides.
        /// </summary>
        private bool RequiresOrganicStage(FZE graph) {
            bool customHook = layoutHook != FQC.S;
            if (VCE.CE(graph) != null) return true;
            if (customHook) return true;
            if (groupMode == GroupModeFixBounds) return true;
            if (groupMode == GroupModeFixContents) return false;
            return useGrid;
        }
        /// <summary>
        /// Builds the grid stage from gridSpacing; CreateConfiguration adds it only when useGrid is
        /// set.
        /// </summary>
        private MJS CreateGroupGrid() {
            NIS config = new NIS();
            config.S(true);
            config.S(gridSpacing);
            MJS groupGrid = new MJS(config, MJS.auy, 0d, 50d);
            groupGrid.S(MJS.auy);
            groupGrid.P(0d);
            return groupGrid;
        }
        /// <summary>
        /// Builds the iterative configuration: deterministic flag, an EMC edge hook for nonzero
        /// scope, and a stage chosen by constraints and the grouped test. It also sets edge length,
        /// size awareness, a time limit and the hook's adjustments.
        /// </summary>
        private ZIS CreateConfiguration(FZE graph) {
            ZIS config = new ZIS(false);
            config.NF();
            config.T(deterministic);
            if (scope != 0) {
                YNS disableEdges = new EMC();
                config.P(disableEdges);
            }
            OAS stage;
            if (VCE.CE(graph) != null) {
                stage = new IDS(!OIC.SE(graph));
            } else if (!OIC.SE(graph)) {
                stage = new UZS();
                if (groupMode == GroupModeFixBounds) config.S((WVS)new KIS());
            } else {
                stage = new OAS();
            }
            stage.Q(compactness);
            config.S((WVS)stage);
            config.L(FLE);
            config.P(FLE);
            config.R(nodeSizeAware);
            BIS iter = (BIS)config.ZS();
            // The limit is 80 percent of the quality share of the budget, e.g. 30000 × 0.6 × 0.8 =
            // 14400.
            iter.S(MAC.L(maximumDuration * qualityTimeRatio * 0.8));
            double ratio = qualityTimeRatio;
            if (useGrid) {
                // With ratio 0.6 the grid branch gives 0.258 and 0.126. It also multiplies stage.T
                // by ten.
                iter.S(0.6 - 0.57 * ratio);
                iter.P(0.3 - 0.29 * ratio);
                stage.T(stage.J() * 10d);
            } else {
                // With ratio 0.6 the non-grid branch gives 0.249 and 0.123; at ratio 1 they fall
                // to 0.015 and 0.005.
                iter.S(0.6 - 0.585 * ratio);
                iter.P(0.3 - 0.295 * ratio);
            }
            // The hook sees the configuration before the grid stage is attached.
            layoutHook.V(config);
            if (useGrid) {
                MJS groupGrid = CreateGroupGrid();
                groupGrid.P(stage.M());
                config.S((GNS)groupGrid);
            }
            return config;
        }
        private void StartTimer() {
            startTime = MAC.T();
        }
        private bool IsTimeUp() {
            return MAC.T() - startTime > maximumDuration;
        }
        /// <summary>
        /// Returning null for a nonzero scope makes TK skip the initial phase.
        /// </summary>
        private UZC CreateInitialLayouter() {
            if (scope != 0) return null;
            UZC initial = new UZC();
            initial.GTE = nodeSizeAware;
            return initial;
        }
        private EQC CreateFinalStage() {
            return new EQC();
        }
        private void ConfigureInitial(UZC initial) {
            initial.NF();
            if (!PK) initial.PK = true;
            initial.AK(new CZC());
            initial.OTE = qualityTimeRatio > 0d;
            initial.FLE = MAC.S(preferredEdgeLength);
            initial.GTE = nodeSizeAware;
            initial.XTE = nodeOverlapsAllowed;
            initial.JTE = deterministic;
            // At ratio 0.05 the arguments to MAC.S are 14 and 46. Above the threshold, ratio 0.6
            // gives 4.8 and 13.2; YTE is 15 either way.
            if (qualityTimeRatio <= MinimumTimeRatio) {
                initial.UTE = 2 + MAC.S(28d * qualityTimeRatio / 0.1);
                initial.HTE = 25 + MAC.S(92d * qualityTimeRatio / 0.1);
                initial.YTE = 15;
            }
            else {
                initial.UTE = 2 + MAC.S(qualityTimeRatio * 8d);
                initial.HTE = 8 + MAC.S(qualityTimeRatio * 22d);
                initial.YTE = 15;
            }
        }
        private void ConfigureFinal(EQC h, OBE restriction) {
            h.NF();
            h.JTE = deterministic;
            h.FLE = MAC.S(preferredEdgeLength);
            // The final stage gets the same determinism, edge length and size awareness as the
            // rest of the run, and the scope value cast to AZC.
            h.KRE = FZC.L;
            h.TRE = false;
            h.LRE = nodeSizeAware;
            h.MF = (AZC)scope;
            // Compactness picks a row by thresholds. The default 0.5 falls in the below-0.6 row
            // (RRE 0, SRE 2, ERE 1, CRE 0.4), and exactly 1 reaches the last row with RRE 4.
            if (compactness == 0d) {
                h.RRE = 0d;
                h.SRE = 0;
                h.ERE = 0;
                h.CRE = 0d;
            }
            else if (compactness < 0.2) {
                h.RRE = 0d;
                h.SRE = 1;
                h.ERE = 0;
                h.CRE = 0.1;
            }
            else if (compactness < 0.4) {
                h.RRE = 0d;
                h.SRE = 1;
                h.ERE = 1;
                h.CRE = 0.2;
            }
            else if (compactness < 0.5) {
                h.RRE = 0d;
                h.SRE = 1;
                h.ERE = 1;
                h.CRE = 0.3;
            }
            else if (compactness < 0.6) {
                h.RRE = 0d;
                h.SRE = 2;
                h.ERE = 1;
                h.CRE = 0.4;
            }
            else if (compactness < 0.7) {
                h.RRE = 0d;
                h.SRE = 2;
                h.ERE = 2;
                h.CRE = 0.8;
            }
            else if (compactness < 0.8) {
                h.RRE = 0.1;
                h.SRE = 2;
                h.ERE = 2;
                h.CRE = 1d;
            }
            else if (compactness < 0.9) {
                h.RRE = 0.3;
                h.SRE = 2;
                h.ERE = 2;
                h.CRE = 1d;
            }
            else if (compactness < 1d) {
                h.RRE = 0.6;
                h.SRE = 2;
                h.ERE = 2;
                h.CRE = 1d;
            }
            else {
                h.RRE = 4d;
                h.SRE = 2;
                h.ERE = 2;
                h.CRE = 1d;
            }
            // With automatic strength off, the user's CRE replaces the table value.
            if (!HRE) h.CRE = CRE;
            h.VRE = nodeOverlapsAllowed || labelAware;
            // With ratio 0.6: KF gets MAC.L of 14400, PRE is 1.4 and FRE is 1 + 36 = 37.
            h.KF = MAC.L(maximumDuration * qualityTimeRatio * 0.8);
            h.PRE = 2d - qualityTimeRatio;
            h.FRE = 1d + qualityTimeRatio * qualityTimeRatio * 100d;
            XIC xic = NM;
            if (xic is BZC) ((BZC)xic).Z = NK;
            h.NM = new NMC(new CMC(xic, restriction));
        }
        public virtual double BKE {
            get { return qualityTimeRatio; }
            set {
                if (value < 0d || value > 1d)
                    throw new System.ArgumentException("Ratio must lie within [0,1]");
                qualityTimeRatio = value;
            }
        }
        /// <summary>
        /// Zero is accepted; IsTimeUp then reports true as soon as any time has elapsed, and
        /// refinement never has remaining time.
        /// </summary>
        public virtual long KF {
            get { return maximumDuration; }
            set {
                if (value < 0L)
                    throw new System.ArgumentException(
                        "Maximum duration must be non-negative.");
                maximumDuration = value;
            }
        }
        public virtual ZZC ZEE {
            // Stored as sbyte; MarkActiveElements gives value 1 its own rule.
            get { return (ZZC)scope; }
            set { scope = (sbyte)value; }
        }
        public virtual double EKE {
            get { return compactness; }
            set {
                if (value < 0d || value > 1d)
                    throw new System.ArgumentException("Compactness must lie within [0,1]");
                compactness = value;
            }
        }
        public virtual double FLE {
            get { return preferredEdgeLength; }
            set { preferredEdgeLength = value; }
        }
        public virtual double SKE {
            get { return gridSpacing; }
            set { gridSpacing = value; }
        }
        public virtual bool XTE {
            get { return nodeOverlapsAllowed; }
            set { nodeOverlapsAllowed = value; }
        }
        public virtual bool GTE {
            get { return nodeSizeAware; }
            set { nodeSizeAware = value; }
        }
        public virtual double RI {
            get { return minimalNodeDistance; }
            set { minimalNodeDistance = value; }
        }
        public virtual bool CKE {
            get { return finalStageDisabled; }
            set { finalStageDisabled = value; }
        }
        public virtual FQC BTE {
            get { return layoutHook; }
            set { layoutHook = value; }
        }
        private static void Prepare(long start) {
        }

        /// <summary>
        /// Answers null for marked nodes and a fixed non-null value for every other key.
        /// </summary>
        private sealed class UnmarkedNodeProvider : PO {
            private readonly OBE markedNodes;
            public UnmarkedNodeProvider(OBE markedNodes) {
                this.markedNodes = markedNodes;
            }
            public override object Q(object key) {
                return markedNodes.M(key) ? null : "nonfixed";
            }
        }
        /// <summary>
        /// Temporarily wraps active nodes into dummy group nodes, one per cluster found by FEE.S.
        /// S(IEE) builds them and S() removes them. Between the two calls, graph data such as group
        /// flags, parents and NR come from dataBackup.
        /// </summary>
        internal class YQC {
            private FZE graph;
            private TDC.LDC dataBackup;
            private KSE[] dummyNodes;
            private readonly LMC owner;
            public YQC(LMC owner, FZE graph) {
                this.owner = owner;
                dataBackup = null;
                dummyNodes = null;
                this.graph = graph;
            }
            /// <summary>
            /// Collects active nodes and the groups directly under hierarchy.Z, and records group
            /// flags, parents and -1 cluster ids for every node.
            /// </summary>
            public virtual void S(IEE nodeActive) {
                VSE clusteredNodes = new VSE();
                VSE topLevelGroups = new VSE();
                IEE groupFlags = TJC.L();
                IEE clusterIds = TJC.L();
                IEE parents = TJC.L();
                OIC hierarchy = new OIC(graph);
                REE nodes = graph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    clusterIds.G(node, -1);
                    if (nodeActive == null || nodeActive.M(node)) clusteredNodes.M((object)node);
                    groupFlags.U(node, hierarchy.D(node));
                    parents.H(node, hierarchy.I(node));
                    if (hierarchy.D(node) && hierarchy.I(node) == hierarchy.Z) {
                        topLevelGroups.M((object)node);
                    }
                    nodes.G();
                }
                UBE addedEdges = new UBE();
                REE groups = topLevelGroups.OS();
                while (groups.O) {
                    KSE group = groups.RE;
                    YBE groupEdges = hierarchy.U(group).DS();
                    while (groupEdges.O) {
                        ABE edge = groupEdges.PE;
                        // For edges listed by hierarchy.U(group) whose target is not the group, an
                        // edge from their source to the group is added. The loop over O(group)
                        // below mirrors this outward. These edges are deleted again right after
                        // clustering.
                        if (edge.G != group) addedEdges.M((object)graph.ZE(edge.O, group));
                        groupEdges.G();
                    }
                    groups.G();
                }
                hierarchy.W();
                OIC groupHierarchy = new OIC(graph);
                REE groups2 = topLevelGroups.OS();
                while (groups2.O) {
                    KSE group = groups2.RE;
                    YBE groupEdges = groupHierarchy.O(group).DS();
                    while (groupEdges.O) {
                        ABE edge = groupEdges.PE;
                        if (edge.O != group) addedEdges.M((object)graph.ZE(group, edge.G));
                        groupEdges.G();
                    }
                    groups2.G();
                }
                // Each top-level group's descendants are registered with KDC around the FEE.S
                // call, with grouping.I before it and grouping.Q after it.
                KDC grouping = new KDC(graph);
                REE groups3 = topLevelGroups.OS();
                while (groups3.O) {
                    grouping.J(groupHierarchy.M(groups3.RE));
                    groups3.G();
                }
                groupHierarchy.W();
                grouping.I();
                int clusterCount = FEE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, clusterIds,
                                         owner.clusterQuality, 0, int.MaxValue, false);
                grouping.Q();
                YBE added = addedEdges.DS();
                while (added.O) {
                    graph.ME(added.PE);
                    added.G();
                }
                dummyNodes = new KSE[clusterCount];
                dataBackup = new TDC.LDC(graph);
                // Each new dummy is 1 by 1, flagged as a group and marked active.
                for (int i = 0; i < dummyNodes.Length; ++i) {
                    dummyNodes[i] = graph.IE();
                    graph.TN(dummyNodes[i], 1d, 1d);
                    groupFlags.U(dummyNodes[i], true);
                    nodeActive.U(dummyNodes[i], true);
                }
                dataBackup.L(GIC.L, groupFlags);
                REE clustered = clusteredNodes.OS();
                while (clustered.O) {
                    KSE node = clustered.RE;
                    int clusterId = clusterIds.J(node);
                    // Clustered nodes are reparented to their cluster's dummy; nodes left at -1
                    // keep their real parent.
                    if (clusterId >= 0) parents.H(node, dummyNodes[clusterId]);
                    clustered.G();
                }
                dataBackup.L(GIC.P, parents);
                dataBackup.L(GIC.S, new LMC.YQC.IdentityProvider());
                // NR now maps to the active-node map, so during base.PF the active nodes are the
                // marked ones.
                dataBackup.L(LMC.NR, nodeActive);
            }
            /// <summary>
            /// Each part is guarded, so calling this without a prior S(IEE) does nothing.
            /// </summary>
            public virtual void S() {
                if (dummyNodes != null)
                    for (int i = 0; i < dummyNodes.Length; ++i) graph.QE(dummyNodes[i]);
                if (dataBackup != null) dataBackup.T();
            }
            /// <summary>
            /// Maps every key to itself; registered under GIC.S.
            /// </summary>
            private sealed class IdentityProvider : PO {
                public IdentityProvider() {
                }
                public override object Q(object key) {
                    return key;
                }
            }
        }
        private sealed class OQC : PO {
            private readonly IEE nodeData;
            public OQC(IEE nodeData) {
                this.nodeData = nodeData;
            }
            /// <summary>
            /// True only for edges whose source node is inactive; any other key gives false.
            /// </summary>
            public override bool M(object key) {
                return key is ABE
                           ? !nodeData.M(((ABE)key).O)
                           : false;
            }
        }
        private sealed class GQC : PO {
            private readonly OBE groupNodes;
            private readonly LMC owner;
            public GQC(LMC owner, OBE groupNodes) {
                this.owner = owner;
                this.groupNodes = groupNodes;
            }
            /// <summary>
            /// Reads owner.savedBoundsData at call time and answers only for group nodes, so it may
            /// only be queried while that field is set.
            /// </summary>
            public override object Q(object key) {
                return groupNodes != null && groupNodes.M(key) ? owner.savedBoundsData.Q(key) : null;
            }
        }
        private sealed class WQC : PO {
            private readonly IAC layer;
            private readonly ZIS config;
            public WQC(IAC layer, ZIS config) {
                this.layer = layer;
                this.config = config;
            }
            /// <summary>
            /// Returns the configuration for nodes in the layer and null for all others.
            /// </summary>
            public override object Q(object key) {
                return layer.Contains(key) ? config : null;
            }
        }
        private sealed class XQC : XIC {
            public XQC() {
            }
            /// <summary>
            /// Reports the node's current bounds from graph.JC unchanged.
            /// </summary>
            public JY I(FZE graph, KSE node, VSE context) {
                FQE bounds = graph.JC(node);
                return new JY.DY(bounds.R, bounds.K, bounds.F, bounds.V);
            }
        }
        private sealed class UnmarkedNodeFilter : PO {
            private readonly OBE markedNodes;
            public UnmarkedNodeFilter(OBE markedNodes) {
                this.markedNodes = markedNodes;
            }
            /// <summary>
            /// True for every key not in the marking.
            /// </summary>
            public override bool M(object key) {
                return !markedNodes.M(key);
            }
        }
        private sealed class EMC : YNS {
            public EMC() {
            }
            /// <summary>
            /// For each unmarked node it applies T(1) and R(0) to the node model. It then reports
            /// how many nodes remain, e.g. 10 nodes with 7 unmarked gives 3. Without a marking
            /// nothing changes.
            /// </summary>
            public void CE(VAS stage, JIS model) {
                FZE graph = model.KE();
                OBE markedNodes = graph.RE(LMC.NR);
                if (markedNodes != null) {
                    int order = graph.XE;
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        if (!markedNodes.M(node)) {
                            JIS.DIS nodeModel = model.P(node);
                            nodeModel.T(1d);
                            nodeModel.R(0d);
                            order--;
                        }
                        nodes.G();
                    }
                    model.S(order);
                }
            }
        }
        internal class SMC : PO {
            private OBE groupModes;
            private OBE markedNodes;
            private FZE graph;
            private readonly LMC owner;
            internal SMC(LMC owner, FZE graph) {
                this.owner = owner;
                this.graph = graph;
                groupModes = graph.RE(LMC.PR);
                markedNodes = graph.RE(LMC.NR);
            }
            /// <summary>
            /// True when the node is fixed by fix-bounds or fix-contents rules. Otherwise it is
            /// true when a marking exists and the node is unmarked, so with no marking only
            /// group-mode rules apply. The key must be a KSE because of the cast.
            /// </summary>
            public override bool M(object key) {
                KSE node = (KSE)key;
                bool retValue;
                if (owner.S(node, groupModes, graph) || owner.S(node, groupModes)) retValue = true;
                else retValue = markedNodes != null && !markedNodes.M(node);
                return retValue;
            }
        }
        /// <summary>
        /// One constructor looks the set up by key on every call, the other keeps a fixed set.
        /// Nodes outside the set use the inner provider as is.
        /// </summary>
        internal sealed class CMC : XIC {
            private readonly XIC inner;
            private OBE markedNodes;
            private object markedNodesKey;
            public CMC(XIC inner, object markedNodesKey) {
                this.markedNodesKey = markedNodesKey;
                this.inner = inner;
            }
            public CMC(XIC inner, OBE markedNodes) {
                this.markedNodes = markedNodes;
                this.inner = inner;
            }
            public JY I(FZE graph, KSE node, VSE context) {
                if (markedNodesKey != null) markedNodes = graph.RE(markedNodesKey);
                if (markedNodes == null || !markedNodes.M(node)) return inner.I(graph, node, context);
                // When context.G is set, the node's current box is returned. A zero width or
                // height is first filled from the inner provider's size.
                if (context.G) {
                    FQE attr = graph.IC(node);
                    if (attr.F == 0d || attr.V == 0d) {
                        JY cons = inner.I(graph, node, context);
                        attr.Z(cons.W, cons.BE);
                    }
                    return new JY.DY(attr.R, attr.K, attr.F, attr.V);
                }
                // Otherwise the inner bounds grow to include the current box. Example: inner
                // (0,0,10,10) and current (5,5,20,20) give (0,0,25,25).
                JY bounds = inner.I(graph, node, context);
                FQE current = graph.IC(node);
                double minX = System.Math.Min(bounds.O, current.R);
                double minY = System.Math.Min(bounds.G, current.K);
                double maxX = System.Math.Max(bounds.NE, current.R + current.F);
                double maxY = System.Math.Max(bounds.PE, current.K + current.V);
                bounds.V(minX, minY, maxX - minX, maxY - minY);
                return bounds;
            }
        }
        internal sealed class NMC : XIC {
            private readonly XIC inner;
            public NMC(XIC inner) {
                this.inner = inner;
            }
            /// <summary>
            /// When context.G is set, the inner size is centred on the node. A node at (100, 60)
            /// with size 40 by 20 gives (80, 50, 40, 20).
            /// </summary>
            public JY I(FZE graph, KSE node, VSE context) {
                if (context.G) {
                    JY cons = inner.I(graph, node, context);
                    double x = graph.YC(node);
                    double y = graph.OC(node);
                    cons.V(x - cons.W * 0.5, y - cons.BE * 0.5, cons.W, cons.BE);
                    return cons;
                }
                return inner.I(graph, node, context);
            }
        }
        /// <summary>
        /// Grows nodes to their CJE bounds for the duration of the wrapped core run, and removes
        /// CJE.S so the core does not apply them again. Afterwards it restores both.
        /// </summary>
        private class BoundsAdjustingStage : JG {
            private IEE savedSizes;
            private OBE savedData;
            public BoundsAdjustingStage(YCE core) : base(core) {
            }
            public override bool RF(FZE graph) {
                return AV.RF(graph);
            }
            public override void PF(FZE graph) {
                EnlargeNodes(graph);
                AV.PF(graph);
                RestoreNodes(graph);
            }
            private void EnlargeNodes(FZE graph) {
                if (CJE.I(graph)) {
                    savedSizes = graph.XS();
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        CJE bounds = CJE.Z(graph, node);
                        // Only nodes whose CJE bounds differ from CJE.P are resized and recorded.
                        if (!bounds.Equals(CJE.P)) {
                            savedSizes.H(node, graph.NN(node));
                            LMC.S(node, CJE.Q(graph, node), graph);
                        }
                        nodes.G();
                    }
                    savedData = graph.RE(CJE.S);
                    graph.TC(CJE.S);
                }
            }
            private void RestoreNodes(FZE graph) {
                // Restoration is keyed on savedData, so nothing is undone when EnlargeNodes did
                // not run its CJE branch.
                if (savedData != null) {
                    REE nodes = graph.IS();
                    while (nodes.O) {
                        KSE node = nodes.RE;
                        if (savedSizes.Q(node) != null) {
                            RY center = graph.WC(node);
                            graph.TN(node, (LY)savedSizes.Q(node));
                            graph.LN(node, center);
                        }
                        nodes.G();
                    }
                    graph.EC(savedSizes);
                    graph.LC(CJE.S, savedData);
                    savedData = null;
                }
            }
        }
    }
}
