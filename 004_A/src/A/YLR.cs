using System;
using System.Collections;
using System.Text;

namespace A
{
    /// <summary>
    /// The map fields are created by PrepareGraph and CreateGenerationGroups and set back to null
    /// by Cleanup, so they only hold values while UV runs; generations, generationGroups,
    /// familyOrderKeys and familyDegrees keep their values after a run.
    /// </summary>
    public class YLR : SB
    {
        /// <summary>
        /// Edge maps registered under TQR.S and TQR.U. Each out edge of a family node gets the id
        /// "CG" plus the family's Z value as its source group id, and as its target group id only
        /// under the rule in PrepareGraph.
        /// </summary>
        private NXR sourceGroupIds;
        private NXR targetGroupIds;
        /// <summary>
        /// Edge maps registered under TQR.R and TQR.L. Out edges of family nodes get South and
        /// North, some in edges of detached families get Any, and CoupleAlignmentStage clears or
        /// resets the target side for simple couples.
        /// </summary>
        private NXR sourcePortConstraints;
        private NXR targetPortConstraints;

        /// <summary>
        /// Node maps taken from graph.XL in CreateGenerationGroups and registered under EDR.EL and
        /// the HKL keys, in place of the caller's maps, which UV has unregistered; Cleanup hands
        /// them back through graph.AL.
        /// </summary>
        private KRR groupLayouters;
        private KRR nodeIds;
        private KRR parentIds;
        private KRR groupMarks;
        /// <summary>
        /// Each generation's group node and all of its members share one FP instance, which starts
        /// as all zeros; GenerationLayouter stores new FP values for individual nodes here, and
        /// CoupleAlignmentStage registers this map again for its second pass.
        /// </summary>
        private KRR groupInsets;
        /// <summary>
        /// Snapshot of the TR value of each family node, taken before UV adds any nodes;
        /// FamilyComparator uses it to break ties in relativeCounts.
        /// </summary>
        private KRR familyOrderKeys;
        /// <summary>
        /// Snapshot of the JR value of each family node; GenerationLayouter only takes its two-node
        /// shortcut when both nodes have a value below 2 here.
        /// </summary>
        private KRR familyDegrees;

        /// <summary>
        /// Stays null until PO is read, and the getter then builds the default BUR.
        /// </summary>
        private PLR layouter;

        /// <summary>
        /// When true, GenerationLayouter moves every family node of a generation out of the
        /// partners' row instead of only those that need it.
        /// </summary>
        private bool offsetAllFamilies;

        /// <summary>
        /// Holds only 1, -1 or 0, because the XK setter rejects any other value; it selects the J
        /// placement value of the default BUR and the vertical offsets used by GenerationLayouter.
        /// </summary>
        private int alignment;

        /// <summary>
        /// Value of RK cast to int. Zero means no order constraints and no bus routing; 2, 3 and 4
        /// choose where families go relative to XA individuals.
        /// </summary>
        private int membersOrder;

        /// <summary>
        /// Created from BUR.SD only when PO is a BUR and membersOrder is not zero; PrepareGraph
        /// adds one constraint per extra child of a family, and Cleanup calls M on it.
        /// </summary>
        private AVR orderConstraints;

        /// <summary>
        /// Indexed by node Z and sized by graph.RA. It is shared by CollectFamily and
        /// CollectIndividual across all start nodes, so each node joins at most one collected
        /// members list.
        /// </summary>
        private bool[] visited;

        /// <summary>
        /// One TAR per generation, holding only parts with more than one node; index i matches
        /// entry i of generationGroups.
        /// </summary>
        private KRA generations;

        /// <summary>
        /// Group nodes added to the graph for the generations; UV deletes them after the layout,
        /// and CoupleAlignmentStage walks them to find couples.
        /// </summary>
        private TAR generationGroups;

        /// <summary>
        /// UsesBusRouting checks this first.
        /// </summary>
        private bool busRoutingEnabled = true;

        /// <summary>
        /// Smallest horizontal slot given to a family node in a generation row: the row advances by
        /// max(1.5 × width, familySpacing), so a family of width 10 takes 30 with the default.
        /// </summary>
        private double familySpacing = 30d;
        /// <summary>
        /// Vertical gap above each separated family row and between stacked family rows.
        /// </summary>
        private double verticalFamilyDistance = 10d;

        /// <summary>
        /// Enables the direct placement GenerationLayouter uses for a generation of one individual
        /// and one family.
        /// </summary>
        private bool singleFamilyShortcut = true;

        public YLR()
        {
            // With layouter null, the first read of PO builds the default BUR.
            orderConstraints = null;
            HV = false;
            ((OZR)QV).XD = GFR.U | GFR.W;
            layouter = null;
        }

        /// <summary>
        /// A key for supplying the type of the node to the layouter
        /// </summary>
        public static readonly string HR = "y.layout.genealogy.FamilyTreeLayouter.DP_KEY_FAMILY_TYPE";

        /// <summary>
        /// Value for family type node.
        /// </summary>
        public static readonly string NR = "FAMILY";

        /// <summary>
        /// Value for male node.
        /// </summary>
        public static readonly string XA = "MALE";

        /// <summary>
        /// Value for female node.
        /// </summary>
        public static readonly string RA = "FEMALE";

        /// <summary>
        /// The default BUR gets CD settings Q true, T 60 and O 20, and an FD J value taken from
        /// alignment: 1 gives 1, -1 gives 0 and 0 gives 0.5. A layouter passed to the setter is
        /// used as is, and its J value is not changed here.
        /// </summary>
        public virtual PLR PO
        {
            get
            {
                // Any other alignment value would leave J unchanged, but XK only ever stores 1, -1
                // or 0.
                if (layouter == null)
                {
                    BUR defaultLayouter = new BUR();
                    ZIR settings = defaultLayouter.CD;
                    settings.Q = true;
                    settings.T = 60d;
                    settings.O = 20d;
                    IOR placement = defaultLayouter.FD;
                    switch (alignment)
                    {
                        case 1:
                            placement.J = 1d;
                            break;
                        case -1:
                            placement.J = 0d;
                            break;
                        case 0:
                            placement.J = 0.5;
                            break;
                    }
                    layouter = defaultLayouter;
                }
                return layouter;
            }
            set
            {
                // Setting null makes the next read build a new default BUR. Only a BUR follows
                // later alignment changes, and it must be directly at this level.
                layouter = value;
            }
        }

        /// <summary>
        /// Bus routing needs all three: the flag, a membersOrder of zero (no order constraints) and
        /// a BUR core layouter. Reading PO here may create the default layouter.
        /// </summary>
        internal bool UsesBusRouting()
        {
            if (!busRoutingEnabled)
            {
                return false;
            }

            if (membersOrder != 0)
            {
                return false;
            }

            PLR stage = PO;
            // Only one RCR level is unwrapped: an RCR around another RCR around a BUR gives false.
            // CoupleAlignmentStage relies on this same unwrapping when it casts to BUR.
            if (stage is RCR)
            {
                stage = ((RCR)stage).IT;
            }

            return stage is BUR;
        }

        public virtual double BO
        {
            get
            {
                // Read by GenerationLayouter when it advances the row past a family node.
                return familySpacing;
            }
            set
            {
                familySpacing = value;
            }
        }

        public virtual double EO
        {
            get
            {
                // Used for the gap above separated families, between stacked family rows and for
                // the family in the two-node shortcut.
                return verticalFamilyDistance;
            }
            set
            {
                verticalFamilyDistance = value;
            }
        }

        public virtual bool HO
        {
            get
            {
                // Checked by GenerationLayouter before its two-node shortcut.
                return singleFamilyShortcut;
            }
            set
            {
                singleFamilyShortcut = value;
            }
        }

        public virtual bool NO
        {
            get
            {
                // Read by GenerationLayouter when it decides which families leave the partners'
                // row.
                return offsetAllFamilies;
            }
            set
            {
                offsetAllFamilies = value;
            }
        }

        /// <summary>
        /// Specifies the alignment of the parents to their children.
        /// </summary>
        public virtual int XK
        {
            get
            {
                return alignment;
            }
            set
            {
                // The value is checked before anything changes, so a rejected alignment keeps both
                // the old field value and the layouter's J.
                double parentAlignment = 0d;
                switch (value)
                {
                    case 1:
                        parentAlignment = 1d;
                        break;
                    case -1:
                        parentAlignment = 0d;
                        break;
                    case 0:
                        parentAlignment = 0.5;
                        break;
                    default:
                        throw new System.ArgumentException("Unknown alignment.");
                }

                // A layouter that is not a BUR, or one wrapped in another stage, keeps its
                // settings; a default layouter built later reads the new alignment in PO.
                if (layouter != null && layouter is BUR)
                {
                    ((BUR)layouter).FD.J = parentAlignment;
                }

                alignment = value;
            }
        }

        /// <summary>
        /// Accepts the graph only when HR has registered data and every edge joins an individual
        /// and a family. A family node may have at most two predecessors, none of them families,
        /// and an individual's predecessors must all be families. For example, individual to family
        /// to individual passes, while a family with three parents or a family directly below
        /// another family fails. UV does not call this and throws instead when HR is missing.
        /// </summary>
        public override bool SV(JCR graph)
        {
            BXR familyTypes = graph.IR(HR);
            if (familyTypes == null)
            {
                return false;
            }

            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                // The same predecessor iterator is first counted through LR and then walked, so
                // the count check must come before the loop moves it.
                IRR predecessors = node.PR();
                if (NR.Equals(familyTypes.O(node)))
                {
                    if (predecessors.LR > 2)
                    {
                        return false;
                    }
                    for (; predecessors.Q; predecessors.P())
                    {
                        if (NR.Equals(familyTypes.O(predecessors.IR)))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (; predecessors.Q; predecessors.P())
                    {
                        if (!NR.Equals(familyTypes.O(predecessors.IR)))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public virtual ELR RK
        {
            get
            {
                // RK stores the enum as a plain int, so membersOrder can be compared against the
                // numbers 0, 2, 3 and 4 elsewhere.
                return (ELR)membersOrder;
            }
            set
            {
                membersOrder = (int)value;
            }
        }

        private void StoreFamilyOrderKeys(JCR graph)
        {
            // The map is replaced on every call. If HR has no data it stays empty, and
            // FamilyComparator then has no secondary keys.
            familyOrderKeys = UZL.S();
            BXR familyTypes = graph.IR(HR);
            if (familyTypes != null)
            {
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    if (NR.Equals(familyTypes.O(node)))
                    {
                        // Recorded before UV adds generation or group nodes, so the TR values
                        // describe the caller's graph.
                        familyOrderKeys.P(node, node.TR);
                    }
                }
            }
        }

        private void StoreFamilyDegrees(JCR graph)
        {
            // Replaced on each UV call, like familyOrderKeys.
            familyDegrees = UZL.S();
            BXR familyTypes = graph.IR(HR);
            if (familyTypes != null)
            {
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    if (NR.Equals(familyTypes.O(node)))
                    {
                        familyDegrees.P(node, node.JR);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike SV, a missing HR registration throws here. The order of steps matters: the family
        /// snapshots come first, then the caller's groups are hidden, then the generations are
        /// created, then the stages run, then everything is restored.
        /// </summary>
        public override void UV(JCR graph)
        {
            if (graph.IR(HR) == null)
            {
                throw new System.InvalidOperationException("DataProvider " + HR + " is not registered to the graph.");
            }

            // Two hiders let group nodes come back at a different time than cross-group edges:
            // GroupReinsertionStage briefly unhides groupHider's nodes around the core layout, and
            // edgeHider only unhides at the end.
            VDL groupHider = new VDL(graph);
            BXR groupMarkProvider = graph.IR(HKL.S);
            BXR parentIdProvider = graph.IR(HKL.L);
            BXR nodeIdProvider = graph.IR(HKL.R);
            BXR insetsProvider = graph.IR(HKL.U);
            VDL edgeHider = new VDL(graph);
            // True for each hidden edge whose two ends differ in their group mark; this map is
            // handed to HBR under MPR.DS so that only those edges are routed at the end.
            NXR groupEdges = null;
            // Group data that GroupReinsertionStage registers during the core layout: the caller's
            // group nodes, the generation group nodes and any common group created below.
            KRR storedGroupMarks = UZL.S();
            KRR storedParentIds = UZL.S();
            KRR storedNodeIds = UZL.S();
            KRR storedInsets = UZL.S();
            // Maps the caller's node id to the hidden group node, so parent ids can be followed up
            // the group hierarchy while those nodes are hidden.
            HXR nodesById = UZL.I();
            // New common group nodes created below; they are deleted after the layout, together
            // with the generation groups.
            TAR createdGroups = null;

            // Both snapshots must be taken before GenerationLayouter is built, because its
            // constructor reads familyOrderKeys, and before any nodes are added.
            StoreFamilyOrderKeys(graph);
            StoreFamilyDegrees(graph);

            if (groupMarkProvider != null)
            {
                // hide edges that connect group nodes with normal nodes
                groupEdges = graph.RL();
                bool hasGroupEdges = false;
                for (PXR edges = graph.GA(); edges.Q; edges.P())
                {
                    OXR edge = edges.UR;
                    // An edge whose two ends have equal K values is kept; for example, an edge
                    // from a group node to a non-group node is hidden and marked true.
                    if (groupMarkProvider.K(edge.Q) == groupMarkProvider.K(edge.P))
                    {
                        groupEdges.Z(edge, false);
                    }
                    else
                    {
                        groupEdges.Z(edge, true);
                        edgeHider.F(edge);
                        hasGroupEdges = true;
                    }
                }
                // With no cross-group edges, the map is released at once and groupEdges becomes
                // null, so the HBR routing at the end is skipped.
                if (!hasGroupEdges)
                {
                    graph.LL(groupEdges);
                    groupEdges = null;
                }

                // hide the original group nodes and remember their grouping information
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    if (groupMarkProvider.K(node))
                    {
                        // This step assumes that the node id, parent id and insets providers are
                        // registered whenever group marks are.
                        nodesById.D(nodeIdProvider.O(node), node);
                        groupHider.F(node);
                        storedGroupMarks.Z(node, true);
                        storedParentIds.D(node, parentIdProvider.O(node));
                        storedNodeIds.D(node, nodeIdProvider.O(node));
                        storedInsets.D(node, insetsProvider.O(node));
                    }
                }

                // The caller's providers are unregistered so that CreateGenerationGroups can
                // register its own maps under the same keys; the finally block below registers
                // them again.
                graph.ML(groupMarkProvider);
                if (parentIdProvider != null)
                {
                    graph.ML(parentIdProvider);
                }
                if (nodeIdProvider != null)
                {
                    graph.ML(nodeIdProvider);
                }
                if (insetsProvider != null)
                {
                    graph.ML(insetsProvider);
                }
            }

            GenerationLayouter generationLayouter = new GenerationLayouter(this);
            // After this call the HKL keys hold the generation data, so the EKL built next sees
            // generation group nodes rather than the caller's groups.
            PrepareGraph(graph, generationLayouter);

            // Each visible node gets the group data GroupReinsertionStage needs. For a node where
            // grouping.G is false, that data is its own caller-side parent id and node id. For a
            // generation group node, the data comes from the caller-side groups of its members.
            if (groupMarkProvider != null)
            {
                EKL grouping = new EKL(graph);
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    if (!grouping.G(node))
                    {
                        storedGroupMarks.Z(node, false);
                        storedParentIds.D(node, parentIdProvider.O(node));
                        storedNodeIds.D(node, nodeIdProvider.O(node));
                        continue;
                    }

                    // collect members with distinct original parent groups
                    KRA parentGroups = new KRA();
                    storedGroupMarks.Z(node, false);
                    for (QE children = grouping.O(node).YR(); children.J; )
                    {
                        VAR child = (VAR)children.T();
                        object parentId = parentIdProvider.O(child);
                        if (parentId == null)
                        {
                            continue;
                        }
                        for (int i = 0; i < parentGroups.Count; i++)
                        {
                            // The ids are compared with == on object, so only the same id instance
                            // counts as a duplicate.
                            if (parentId == parentIdProvider.O(parentGroups.UA(i)))
                            {
                                parentId = null;
                                break;
                            }
                        }
                        if (parentId != null)
                        {
                            parentGroups.K(child);
                        }
                    }

                    // If no member has a caller-side parent, the generation group takes the parent
                    // id and the node id of its first member.
                    if (parentGroups.Count == 0)
                    {
                        VAR firstChild = grouping.O(node).HA();
                        storedParentIds.D(node, parentIdProvider.O(firstChild));
                        storedNodeIds.D(node, nodeIdProvider.O(firstChild));
                        continue;
                    }

                    // By default the group is placed under the group of the first kept member.
                    // With one kept member nothing more is needed.
                    storedParentIds.D(node, parentIdProvider.O(parentGroups.UA(0)));
                    storedNodeIds.D(node, nodeIdProvider.O(parentGroups.UA(0)));
                    if (parentGroups.Count <= 1)
                    {
                        continue;
                    }

                    // drop entries whose group contains the group of another entry
                    for (int i = 0; i < parentGroups.Count; i++)
                    {
                        // After this pass only members in the deepest groups remain. For example,
                        // members in group A and in group R, where R is A's parent, leave just the
                        // member in A.
                        VAR group = (VAR)nodesById.O(parentIdProvider.O(parentGroups.UA(i)));
                        for (int j = 0; j < parentGroups.Count; j++)
                        {
                            VAR otherGroup = (VAR)nodesById.O(parentIdProvider.O(parentGroups.UA(j)));
                            if (nodeIdProvider.O(otherGroup).Equals(parentIdProvider.O(group)))
                            {
                                parentGroups.SA(j);
                            }
                        }
                    }

                    // These values are written again because the entry at index 0 may have been
                    // dropped in the pass above.
                    storedParentIds.D(node, parentIdProvider.O(parentGroups.UA(0)));
                    storedNodeIds.D(node, nodeIdProvider.O(parentGroups.UA(0)));
                    if (parentGroups.Count == 1)
                    {
                        continue;
                    }

                    // insert a new group node below the common ancestor group
                    if (createdGroups == null)
                    {
                        createdGroups = new TAR();
                    }
                    VAR commonGroup = graph.KR();
                    string commonGroupId = "ngi" + commonGroup.Z;
                    createdGroups.K(commonGroup);
                    storedGroupMarks.Z(commonGroup, true);
                    storedNodeIds.D(commonGroup, commonGroupId);

                    // For each entry i, current climbs from entry 0 and other climbs from entry i
                    // through nodesById until their parents match; the entries are then replaced
                    // by those ancestors, so all entries end as siblings. For example, with m1 in
                    // A, m2 in B and both A and B under R: in the first round other climbs past B
                    // and R without a match, so current moves up to A. In the second round B's
                    // parent R matches and the entries become A and B.
                    for (int i = 1; i < parentGroups.Count; i++)
                    {
                        VAR current = (VAR)parentGroups.UA(0);
                        bool found = false;
                        while (current != null)
                        {
                            VAR currentParent = (VAR)nodesById.O(parentIdProvider.O(current));
                            VAR other = (VAR)parentGroups.UA(i);
                            while (other != null)
                            {
                                VAR otherParent = (VAR)nodesById.O(parentIdProvider.O(other));
                                if (otherParent != currentParent)
                                {
                                    other = otherParent;
                                    continue;
                                }
                                if (!ReferenceEquals(parentGroups.UA(0), current))
                                {
                                    for (int j = 0; j < i; j++)
                                    {
                                        parentGroups.LA(j, current);
                                    }
                                }
                                parentGroups.LA(i, other);
                                found = true;
                                break;
                            }
                            if (found)
                            {
                                break;
                            }
                            for (int j = 0; j < i; j++)
                            {
                                parentGroups.LA(j, current);
                            }
                            current = currentParent;
                        }
                    }

                    // The sibling branches now hang from the new group, and the new group takes
                    // the old common parent. In the example, A and B go below the new group, which
                    // goes below R.
                    for (int i = 0; i < parentGroups.Count; i++)
                    {
                        storedParentIds.D(parentGroups.UA(i), commonGroupId);
                    }
                    storedParentIds.D(commonGroup, parentIdProvider.O(parentGroups.UA(0)));
                    // Hidden like the caller's groups, so it only appears while
                    // GroupReinsertionStage runs the core layout, and it is deleted after
                    // groupHider.O below.
                    groupHider.F(commonGroup);
                }
                grouping.H();
            }

            // Stage nesting, from the inside out: SourcePointStage around PO,
            // GroupReinsertionStage, the EDR stage, the JCL stage and finally
            // CoupleAlignmentStage, which is the one run on the graph.
            SourcePointStage pointStage = new SourcePointStage(this, PO);
            GroupReinsertionStage reinsertionStage = new GroupReinsertionStage(groupHider, groupMarkProvider, storedGroupMarks, storedParentIds, storedNodeIds, storedInsets, pointStage);
            EDR groupedStage = new EDR();
            groupedStage.IT = reinsertionStage;
            JCL componentStage = new JCL(groupedStage);
            // Set to the same condition that SourcePointStage and CoupleAlignmentStage read
            // through UsesBusRouting.
            componentStage.KMR = UsesBusRouting();
            try
            {
                new CoupleAlignmentStage(this, componentStage, generationLayouter, pointStage).AJ(graph);
            }
            finally
            {
                // This runs even if the layout throws. Cleanup drops this class's registrations;
                // the four HKL keys are then cleared without conditions, and only the caller's
                // non-null providers are registered again, so a key the caller never had stays
                // empty.
                Cleanup(graph);
                graph.ML(HKL.S);
                graph.ML(HKL.L);
                graph.ML(HKL.R);
                graph.ML(HKL.U);
                if (groupMarkProvider != null)
                {
                    graph.WL(HKL.S, groupMarkProvider);
                }
                if (parentIdProvider != null)
                {
                    graph.WL(HKL.L, parentIdProvider);
                }
                if (nodeIdProvider != null)
                {
                    graph.WL(HKL.R, nodeIdProvider);
                }
                if (insetsProvider != null)
                {
                    graph.WL(HKL.U, insetsProvider);
                }
            }

            // The hidden group nodes, including any common group, come back first so that the
            // created ones can be deleted and the caller's ones stay in the graph.
            groupHider.O();
            if (createdGroups != null)
            {
                for (int i = 0; i < createdGroups.Count; i++)
                {
                    graph.FR((VAR)createdGroups.UA(i));
                }
            }

            // Cross-group edges are restored only after the group nodes they end at are back.
            edgeHider.O();
            // generationGroups has one node per entry of generations, so this count also covers
            // it.
            if (generations != null)
            {
                for (int i = 0; i < generations.Count; i++)
                {
                    graph.FR((VAR)generationGroups.UA(i));
                }
            }

            if (groupEdges != null)
            {
                // route the edges between group nodes and normal nodes
                graph.WL(MPR.DS, groupEdges);
                // HBR only routes the edges marked true in groupEdges, which are read through
                // MPR.DS; the finally block drops that registration and releases the map even if
                // routing fails.
                HBR router = new HBR();
                router.DS = MPR.DS;
                try
                {
                    router.AJ(graph);
                }
                finally
                {
                    graph.ML(MPR.DS);
                    graph.LL(groupEdges);
                }
            }
        }

        /// <summary>
        /// Creates the generation groups and the port and group information of the family edges.
        /// </summary>
        private void PrepareGraph(JCR graph, PLR generationLayouter)
        {
            // These four edge maps are created before anything else, because SplitGeneration,
            // called from CreateGenerationGroups, already writes port constraints into them.
            BXR familyTypes = graph.IR(HR);
            sourceGroupIds = graph.RL();
            targetGroupIds = graph.RL();
            sourcePortConstraints = graph.RL();
            targetPortConstraints = graph.RL();

            // Reading PO may create the default BUR here. With membersOrder 0 no constraints are
            // made, and that also keeps bus routing possible.
            if (PO is BUR && membersOrder != 0)
            {
                orderConstraints = ((BUR)PO).SD(graph);
            }

            // Must run before the loop below, because it creates the parentIds map read at the
            // group id step.
            CreateGenerationGroups(graph, generationLayouter);

            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR family = nodes.IR;
                if (!NR.Equals(graph.IR(HR).O(family)))
                {
                    continue;
                }

                VAR firstChild = null;
                for (PXR outEdges = family.QR(); outEdges.Q; outEdges.P())
                {
                    VAR child = outEdges.UR.P;
                    if (firstChild == null)
                    {
                        firstChild = child;
                    }

                    // The source point (0, V/2) of the family and the target point (0, -V/2) of
                    // the child go with the South and North constraints given to the same edge.
                    graph.ZS(outEdges.UR, new IP(0d, graph.KL(outEdges.UR.Q).V / 2d));
                    graph.QS(outEdges.UR, new IP(0d, -graph.KL(outEdges.UR.P).V / 2d));
                    sourcePortConstraints.D(outEdges.UR, IQR.UR(DFR.South, true));
                    targetPortConstraints.D(outEdges.UR, IQR.UR(DFR.North, true));

                    if (orderConstraints != null && firstChild != child)
                    {
                        bool preferMale = membersOrder == 4 || membersOrder == 3;
                        if (preferMale == XA.Equals(familyTypes.O(child)))
                        {
                            orderConstraints.I(firstChild, child);
                        }
                        else
                        {
                            orderConstraints.V(firstChild, child);
                        }
                    }
                }

                // Every out edge gets the source group id, but only the first edge to each
                // distinct parent id gets the target group id. For children with parent ids G1, G1
                // and null, edges one and three get it and edge two does not; children with no
                // parent id always get it.
                KRA targetGroups = new KRA();
                string groupId = "CG" + family.Z;
                for (PXR outEdges = family.QR(); outEdges.Q; outEdges.P())
                {
                    OXR edge = outEdges.UR;
                    sourceGroupIds.D(edge, groupId);
                    object parentId = parentIds.O(edge.P);
                    if (parentId == null || targetGroups.IndexOf(parentId) == -1)
                    {
                        targetGroupIds.D(edge, groupId);
                        if (parentId != null)
                        {
                            targetGroups.K(parentId);
                        }
                    }
                }
            }

            // The registrations stay in place for the whole stage run and are removed by Cleanup.
            graph.WL(TQR.S, sourceGroupIds);
            graph.WL(TQR.U, targetGroupIds);
            graph.WL(TQR.R, sourcePortConstraints);
            graph.WL(TQR.L, targetPortConstraints);
        }

        /// <summary>
        /// Groups partners and their families into generations and inserts a group node for each generation.
        /// </summary>
        private void CreateGenerationGroups(JCR graph, PLR generationLayouter)
        {
            // visited is shared across all start nodes below, so each node lands in the members
            // list of the first start node that reaches it.
            visited = new bool[graph.RA];
            generations = new KRA();
            KRA generationIds = new KRA();
            generationGroups = new TAR();
            nodeIds = graph.XL();
            parentIds = graph.XL();
            groupMarks = graph.XL();
            groupLayouters = graph.XL();
            groupInsets = graph.XL();

            // For a node that was already collected, members stays empty, SplitGeneration returns
            // at once and the empty part is skipped.
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                TAR members = new TAR();
                VAR node = nodes.IR;
                // Every node, including one left out of any generation, gets the node id "A.WBA"
                // plus its Z value.
                nodeIds.D(node, "A.WBA" + node.Z);
                if (NR.Equals(graph.IR(HR).O(node)))
                {
                    CollectFamily(node, members);
                }
                else
                {
                    CollectIndividual(node, members);
                }

                // parts starts with members itself. SplitGeneration shrinks members in place and
                // appends each split-off list, so parts ends with the remaining generation plus
                // every split.
                KRA parts = new KRA();
                parts.K(members);
                SplitGeneration(members, parts);
                for (int i = 0; i < parts.Count; i++)
                {
                    TAR part = (TAR)parts.UA(i);
                    // Parts with a single node get no group node or parent id.
                    if (part.Count <= 1)
                    {
                        continue;
                    }
                    // The id joins the members' Z values with slashes; members with Z 3, 7 and 8
                    // give "GN3/7/8/".
                    StringBuilder id = new StringBuilder("GN");
                    for (int j = 0; j < part.Count; j++)
                    {
                        id.Append(Convert.ToString(((VAR)part.UA(j)).Z));
                        id.Append('/');
                    }
                    generationIds.K(id.ToString());
                    generations.K(part);
                }
            }

            for (int i = 0; i < generations.Count; i++)
            {
                // One zero FP per generation, shared by that group node and all its members;
                // GenerationLayouter stores new FP objects instead of changing this one.
                FP insets = new FP(0d, 0d, 0d, 0d);
                VAR groupNode = graph.KR();
                TAR members = (TAR)generations.UA(i);
                generationGroups.K(groupNode);
                for (int j = 0; j < members.Count; j++)
                {
                    VAR member = (VAR)members.UA(j);
                    // A member's parent id equals the node id of its group node, which is how the
                    // grouping links members to the group.
                    parentIds.D(member, generationIds.UA(i));
                    groupLayouters.D(member, generationLayouter);
                    groupInsets.D(member, insets);
                }
                groupInsets.D(groupNode, insets);
                groupMarks.Z(groupNode, true);
                nodeIds.D(groupNode, generationIds.UA(i));
            }

            // Registered under the keys UV cleared before, so later stages read generation groups
            // in place of the caller's groups.
            graph.WL(HKL.R, nodeIds);
            graph.WL(HKL.L, parentIds);
            graph.WL(HKL.S, groupMarks);
            graph.WL(HKL.U, groupInsets);
            graph.WL(EDR.EL, groupLayouters);
        }

        /// <summary>
        /// Adds a family node and, recursively, its parents to the given list.
        /// </summary>
        private void CollectFamily(VAR family, TAR members)
        {
            // Reached from CollectIndividual through an individual's successors, so a non-family
            // node here means one individual was linked directly to another.
            if (!NR.Equals(family.D.IR(HR).O(family)))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Direct link between two individuals");
            }

            // The visited check comes after the type check, so a wrong link throws even when the
            // node was already collected.
            if (visited[family.Z])
            {
                return;
            }

            members.K(family);
            visited[family.Z] = true;

            // Each predecessor is counted, even one already visited, so the third parent throws
            // however the walk reached this family.
            int parents = 0;
            for (IRR predecessors = family.PR(); predecessors.Q; predecessors.P())
            {
                CollectIndividual(predecessors.IR, members);
                if (++parents > 2)
                {
                    throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Family node has more than two parent nodes");
                }
            }
        }

        /// <summary>
        /// Adds an individual and, recursively, the families it is a parent of to the given list.
        /// </summary>
        private void CollectIndividual(VAR individual, TAR members)
        {
            // Reached from CollectFamily through a family's predecessors, so a family node here
            // means one family was linked directly to another.
            if (NR.Equals(individual.D.IR(HR).O(individual)))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Direct link between two family nodes");
            }

            if (visited[individual.Z])
            {
                return;
            }

            members.K(individual);
            visited[individual.Z] = true;

            // Only the families this individual is a parent of are followed, not the family it is
            // a child of. A generation therefore spreads across partners and their shared families
            // but not to the next generation.
            for (IRR successors = individual.BR(); successors.Q; successors.P())
            {
                CollectFamily(successors.IR, members);
            }
        }

        /// <summary>
        /// Splits a generation that contains a child of one of its families.
        /// </summary>
        private void SplitGeneration(TAR members, KRA result)
        {
            int familyIndex;
            int childIndex = -1;

            // The search finds the first family in members that has one of its children also in
            // members; childIndex ends as -1 when a family's children are all outside the list.
            for (familyIndex = 0; familyIndex < members.Count; familyIndex++)
            {
                VAR node = (VAR)members.UA(familyIndex);
                if (!NR.Equals(node.D.IR(HR).O(node)))
                {
                    continue;
                }
                for (IRR children = node.BR(); children.Q; children.P())
                {
                    childIndex = members.IndexOf(children.IR);
                    if (childIndex > -1)
                    {
                        break;
                    }
                }
                if (childIndex > -1)
                {
                    break;
                }
            }

            if (childIndex == -1)
            {
                return;
            }

            // The child and the families it is a parent of move to split. Each partner of those
            // families either goes with them through MoveConnected or, when IsSeparable says no,
            // leaves the family marked as detached.
            TAR split = new TAR();
            VAR family = (VAR)members.UA(familyIndex);
            VAR child = (VAR)members.UA(childIndex);
            TAR detachedFamilies = new TAR();

            members.Remove(child);
            split.K(child);

            for (IRR childFamilies = child.BR(); childFamilies.Q; childFamilies.P())
            {
                VAR childFamily = childFamilies.IR;
                members.Remove(childFamily);
                split.K(childFamily);
                for (IRR partners = childFamily.PR(); partners.Q; partners.P())
                {
                    VAR partner = partners.IR;
                    if (partner == child)
                    {
                        continue;
                    }
                    // This test runs once for each partner of the child family.
                    if (!IsSeparable(childFamily, partner, family, child))
                    {
                        detachedFamilies.K(childFamily);
                    }
                    else
                    {
                        MoveConnected(childFamily, members, split);
                    }
                }
            }

            // For a detached family, the edges from the other parents lose their fixed ports: both
            // points are set to (0, 0) and both sides get Any, while the child's own edge keeps
            // its settings.
            for (IRR it = detachedFamilies.EA(); it.Q; it.P())
            {
                VAR detachedFamily = it.IR;
                for (PXR inEdges = detachedFamily.ZR(); inEdges.Q; inEdges.P())
                {
                    if (inEdges.UR.Q == child)
                    {
                        continue;
                    }
                    JCR childGraph = (JCR)child.D;
                    childGraph.ZS(inEdges.UR, new IP(0d, 0d));
                    childGraph.QS(inEdges.UR, new IP(0d, 0d));
                    sourcePortConstraints.D(inEdges.UR, IQR.UR(DFR.Any, true));
                    targetPortConstraints.D(inEdges.UR, IQR.UR(DFR.Any, true));
                }
            }

            // Both halves may still hold a child of one of their own families, so each is split
            // again. The caller's parts list already contains members, so only split is appended
            // here.
            SplitGeneration(members, result);
            SplitGeneration(split, result);
            result.K(split);
        }

        private bool IsSeparable(VAR family, VAR partner, VAR parentFamily, VAR child)
        {
            // Each top-level check gets a new COL of visited pairs, so pairs seen during one
            // partner's check do not affect another.
            return IsSeparable(family, partner, parentFamily, child, new COL());
        }

        private bool IsSeparable(VAR family, VAR partner, VAR parentFamily, VAR child, FTL visitedPairs)
        {
            // When visitedPairs.K returns false for the pair, the walk stops with true; NodePair
            // equality lets the same family and partner pair be recognised again.
            if (!visitedPairs.K(new NodePair(family, partner)))
            {
                return true;
            }

            // The partner's other families are searched. Meeting the child's parent family means
            // the partner is also one of the child's parents, so the two cannot be separated.
            // Meeting the child as a co-parent ends the search with true, and any other co-parent
            // is checked in turn.
            for (IRR partnerFamilies = partner.BR(); partnerFamilies.Q; partnerFamilies.P())
            {
                VAR otherFamily = partnerFamilies.IR;
                if (otherFamily == family)
                {
                    continue;
                }
                if (otherFamily == parentFamily)
                {
                    return false;
                }

                for (IRR parents = otherFamily.PR(); parents.Q; parents.P())
                {
                    VAR otherPartner = parents.IR;
                    if (otherPartner == partner)
                    {
                        continue;
                    }
                    if (otherPartner == child)
                    {
                        return true;
                    }
                    if (!IsSeparable(otherFamily, otherPartner, parentFamily, child, visitedPairs))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the parents of the given family and their connected families from one list to another.
        /// </summary>
        private void MoveConnected(VAR family, TAR from, TAR to)
        {
            // Only parents still in from are moved. Each moved parent brings along its families
            // that are still in from, and through them, recursively, their other parents; the
            // family passed in has already been moved by the caller.
            for (IRR parents = family.PR(); parents.Q; parents.P())
            {
                VAR parent = parents.IR;
                if (from.IndexOf(parent) < 0)
                {
                    continue;
                }

                from.Remove(parent);
                to.K(parent);
                for (IRR parentFamilies = parent.BR(); parentFamilies.Q; parentFamilies.P())
                {
                    VAR parentFamily = parentFamilies.IR;
                    // This condition is the same as a negative index: a family that is not in
                    // from, or was already moved, is skipped.
                    if (from.IndexOf(parentFamily) <= -1)
                    {
                        continue;
                    }

                    from.Remove(parentFamily);
                    to.K(parentFamily);
                    MoveConnected(parentFamily, from, to);
                }
            }
        }

        /// <summary>
        /// Removes any temporary mappings that have been added by this layouter.
        /// </summary>
        private void Cleanup(JCR graph)
        {
            // Each map is unregistered and released only if it is still set, and is then set to
            // null, so a second call does nothing. NXR maps go back through LL and KRR maps
            // through AL.
            if (sourceGroupIds != null)
            {
                graph.ML(TQR.S);
                graph.LL(sourceGroupIds);
                sourceGroupIds = null;
            }
            if (targetGroupIds != null)
            {
                graph.ML(TQR.U);
                graph.LL(targetGroupIds);
                targetGroupIds = null;
            }
            if (sourcePortConstraints != null)
            {
                graph.ML(TQR.R);
                graph.LL(sourcePortConstraints);
                sourcePortConstraints = null;
            }
            if (targetPortConstraints != null)
            {
                graph.ML(TQR.L);
                graph.LL(targetPortConstraints);
                targetPortConstraints = null;
            }
            if (groupInsets != null)
            {
                graph.ML(HKL.U);
                graph.AL(groupInsets);
                groupInsets = null;
            }
            if (groupLayouters != null)
            {
                graph.ML(EDR.EL);
                graph.AL(groupLayouters);
                groupLayouters = null;
            }
            if (nodeIds != null)
            {
                graph.ML(HKL.R);
                graph.AL(nodeIds);
                nodeIds = null;
            }
            if (parentIds != null)
            {
                graph.ML(HKL.L);
                graph.AL(parentIds);
                parentIds = null;
            }
            if (groupMarks != null)
            {
                graph.ML(HKL.S);
                graph.AL(groupMarks);
                groupMarks = null;
            }
            // The order constraints are released with M, and the field is set to null so the next
            // PrepareGraph decides again whether it needs them.
            if (orderConstraints != null)
            {
                orderConstraints.M();
                orderConstraints = null;
            }
        }

        /// <summary>
        /// Runs the core layouter first and then, with bus routing, records the PS value of every
        /// edge, so the stages above can compare couple positions with where their incoming edges
        /// start.
        /// </summary>
        internal class SourcePointStage : ZE
        {
            /// <summary>
            /// Entries are overwritten on each run and never cleared, so GetSourcePoint returns the
            /// values from the latest core layout.
            /// </summary>
            private NXR recordedPoints;

            private readonly YLR owner;

            public SourcePointStage(YLR owner, PLR coreLayouter)
                : base(coreLayouter)
            {
                // owner is used only to ask UsesBusRouting after each core layout.
                this.owner = owner;
                recordedPoints = UZL.W();
            }

            public override bool SJ(JCR graph)
            {
                return true;
            }

            public virtual IP GetSourcePoint(OXR edge)
            {
                // Returns null for an edge that was not recorded, for example when bus routing is
                // off.
                return (IP)recordedPoints.O(edge);
            }

            public override void AJ(JCR graph)
            {
                // The points must be read after the core layout, so this call comes first.
                IT.AJ(graph);

                if (owner.UsesBusRouting())
                {
                    for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                    {
                        VAR node = nodes.IR;
                        // Walking the in edges of every node visits each edge exactly once.
                        for (PXR inEdges = node.ZR(); inEdges.Q; inEdges.P())
                        {
                            OXR edge = inEdges.UR;
                            recordedPoints.D(edge, graph.PS(edge));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With bus routing, the inner stages run twice. The first pass lays out the graph with
        /// simple couples' target ports cleared. The crossed couples are then mirrored and their
        /// ports fixed to the top. The second pass keeps the order the first pass produced.
        /// </summary>
        internal class CoupleAlignmentStage : ZE
        {
            /// <summary>
            /// Its KeepCurrentOrder is switched on only for the second pass.
            /// </summary>
            private YLR.GenerationLayouter generationLayouter;

            /// <summary>
            /// Gives the edge start points recorded in the first pass, and also the core layouter,
            /// through its IT.
            /// </summary>
            private YLR.SourcePointStage sourcePoints;

            private readonly YLR owner;

            internal CoupleAlignmentStage(YLR owner, PLR coreLayouter, YLR.GenerationLayouter generationLayouter, YLR.SourcePointStage sourcePoints)
                : base(coreLayouter)
            {
                this.owner = owner;
                this.generationLayouter = generationLayouter;
                this.sourcePoints = sourcePoints;
            }

            public override bool SJ(JCR graph)
            {
                // This stage adds no check of its own and defers to the wrapped stage.
                return IT.SJ(graph);
            }

            /// <summary>
            /// Checks whether a generation consists of a couple with at most one family that has children.
            /// </summary>
            private bool IsSimpleCouple(TAR members, BXR familyTypes)
            {
                // Sums JR over non-family members and counts families with a TR above 0. For
                // example, two partners with JR 1 each and one family with TR 3 give a sum of 2
                // and one family, so the result is true; a second family with TR above 0 makes it
                // false.
                int degreeSum = 0;
                int families = 0;
                for (IRR it = members.EA(); it.Q; it.P())
                {
                    VAR node = it.IR;
                    if (!YLR.NR.Equals(familyTypes.O(node)))
                    {
                        degreeSum += node.JR;
                    }
                    else if (node.TR > 0)
                    {
                        families++;
                    }
                }

                if (families > 1)
                {
                    return false;
                }
                return degreeSum == 2;
            }

            /// <summary>
            /// Marks each generation group that IsSimpleCouple accepts and clears the target port
            /// constraint of every in edge of its individuals, so that the first pass places those
            /// edges freely.
            /// </summary>
            private void MarkSimpleCouples(EKL grouping, JCR graph, KRR marks)
            {
                BXR familyTypes = graph.IR(YLR.HR);
                for (IRR groups = owner.generationGroups.EA(); groups.Q; groups.P())
                {
                    VAR group = groups.IR;
                    // grouping.O lists the group's members from the generation data registered
                    // before the stages run.
                    TAR members = grouping.O(group);
                    if (!IsSimpleCouple(members, familyTypes))
                    {
                        continue;
                    }

                    marks.Z(group, true);
                    for (IRR it = members.EA(); it.Q; it.P())
                    {
                        VAR member = it.IR;
                        if (YLR.NR.Equals(familyTypes.O(member)))
                        {
                            continue;
                        }
                        for (PXR inEdges = member.ZR(); inEdges.Q; inEdges.P())
                        {
                            // A null value replaces the North constraint for this edge;
                            // AttachIncomingEdgesToTop sets North again after the first pass.
                            owner.targetPortConstraints.D(inEdges.UR, null);
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors a couple if its members are placed in the opposite order of their incoming edges.
            /// </summary>
            private void MirrorCrossedCouples(JCR graph, EKL grouping, BXR marks, YLR.SourcePointStage points)
            {
                BXR familyTypes = graph.IR(YLR.HR);
                for (IRR groups = owner.generationGroups.EA(); groups.Q; groups.P())
                {
                    VAR group = groups.IR;
                    if (!marks.K(group))
                    {
                        continue;
                    }

                    TAR members = grouping.O(group);
                    // Non-family members with a JR above 0 are taken in turn: first is the first
                    // one found and second the last one found.
                    VAR first = null;
                    VAR second = null;
                    for (IRR it = members.EA(); it.Q; it.P())
                    {
                        VAR member = it.IR;
                        if (YLR.NR.Equals(familyTypes.O(member)))
                        {
                            continue;
                        }
                        if (member.JR <= 0)
                        {
                            continue;
                        }
                        if (first != null)
                        {
                            second = member;
                        }
                        else
                        {
                            first = member;
                        }
                    }

                    // A couple where only one partner has an incoming edge cannot be crossed, so
                    // it stays as it is.
                    if (first == null || second == null)
                    {
                        continue;
                    }

                    double firstX = graph.PL(first);
                    double secondX = graph.PL(second);
                    double firstSourceX = points.GetSourcePoint(first.KR).R;
                    double secondSourceX = points.GetSourcePoint(second.KR).R;
                    // The couple counts as crossed when the order of the two partners' PL values
                    // is the reverse of the order of their edges' recorded start points; equal
                    // values on either side count as not crossed.
                    bool crossed = (firstX > secondX && firstSourceX < secondSourceX)
                        || (firstX < secondX && firstSourceX > secondSourceX);
                    if (!crossed)
                    {
                        continue;
                    }

                    // Every member, families included, is reflected within the group's bounds
                    // using x' = 2·JA + YR − x. With JA 100 and YR 50, a member at 110 moves to
                    // 140 and one at 140 moves to 110.
                    OP bounds = graph.SS(group);
                    for (IRR it = members.EA(); it.Q; it.P())
                    {
                        VAR member = it.IR;
                        double mirroredX = bounds.JA + bounds.YR - (graph.PL(member) - bounds.JA);
                        graph.US(member, mirroredX, graph.BL(member));
                    }
                }
            }

            /// <summary>
            /// After the first pass, each in edge of an individual in a marked group gets the
            /// target point (0, −V/2) and the North constraint again, so the second pass ends those
            /// edges at the top.
            /// </summary>
            private void AttachIncomingEdgesToTop(JCR graph, EKL grouping, BXR marks)
            {
                BXR familyTypes = graph.IR(YLR.HR);
                for (IRR groups = owner.generationGroups.EA(); groups.Q; groups.P())
                {
                    VAR group = groups.IR;
                    if (!marks.K(group))
                    {
                        continue;
                    }

                    TAR members = grouping.O(group);
                    for (IRR it = members.EA(); it.Q; it.P())
                    {
                        VAR member = it.IR;
                        if (YLR.NR.Equals(familyTypes.O(member)))
                        {
                            continue;
                        }
                        for (PXR inEdges = member.ZR(); inEdges.Q; inEdges.P())
                        {
                            OXR edge = inEdges.UR;
                            graph.QS(edge, new IP(0d, -graph.KL(member).V / 2d));
                            owner.targetPortConstraints.D(edge, IQR.UR(DFR.North, true));
                        }
                    }
                }
            }

            public override void AJ(JCR graph)
            {
                // Without bus routing there is a single pass and no couple handling, and the
                // sourcePoints cast below is not needed.
                if (!owner.UsesBusRouting())
                {
                    IT.AJ(graph);
                    return;
                }

                EKL grouping = new EKL(graph);
                KRR marks = UZL.S();

                // Must run before the first pass, because it clears the port constraints that pass
                // reads.
                MarkSimpleCouples(grouping, graph, marks);

                IT.AJ(graph);

                // Both steps use the results of the first pass: the node positions and the edge
                // start points recorded by SourcePointStage.
                MirrorCrossedCouples(graph, grouping, marks, sourcePoints);
                AttachIncomingEdgesToTop(graph, grouping, marks);

                // GroupReinsertionStage unregisters HKL.U at the end of its pass, so the insets,
                // which GenerationLayouter may have changed, are registered again for the second
                // pass.
                graph.WL(HKL.U, owner.groupInsets);

                // The cast to BUR is backed by UsesBusRouting, which accepted a BUR under at most
                // one RCR using the same unwrapping.
                PLR coreStage = sourcePoints.IT;
                if (coreStage is RCR)
                {
                    coreStage = ((RCR)coreStage).IT;
                }
                BUR coreLayouter = (BUR)coreStage;
                coreLayouter.OD = UUR.R;
                // With KeepCurrentOrder on, GenerationLayouter sorts each generation by its
                // current PL values instead of building a new order, so mirrored couples keep
                // their new order.
                generationLayouter.KeepCurrentOrder = true;

                IT.AJ(graph);

                // Both settings are reset to their first-pass values once the second pass returns.
                coreLayouter.OD = UUR.L;
                generationLayouter.KeepCurrentOrder = false;

                graph.ML(BUR.LL);

                grouping.H();
            }
        }

        /// <summary>
        /// Makes the hidden group nodes visible only while the core layout runs, with the matching
        /// group data registered, and hides them again afterwards.
        /// </summary>
        private sealed class GroupReinsertionStage : ZE
        {
            private readonly VDL hider;

            /// <summary>
            /// Only used to tell whether the caller had group marks; when it is null, none of the
            /// stored maps are registered.
            /// </summary>
            private readonly BXR originalGroupMarks;

            private readonly KRR groupMarks;

            private readonly KRR parentIds;

            private readonly KRR nodeIds;

            private readonly KRR insets;

            public GroupReinsertionStage(VDL hider, BXR originalGroupMarks, KRR groupMarks, KRR parentIds, KRR nodeIds, KRR insets, YLR.SourcePointStage coreStage)
                : base(coreStage)
            {
                this.hider = hider;
                this.originalGroupMarks = originalGroupMarks;
                this.groupMarks = groupMarks;
                this.parentIds = parentIds;
                this.nodeIds = nodeIds;
                this.insets = insets;
            }

            public override bool SJ(JCR graph)
            {
                return true;
            }

            public override void AJ(JCR graph)
            {
                // temporarily reinsert the hidden group nodes
                TAR hidden = new TAR(hider.H());
                hider.O();

                if (originalGroupMarks != null)
                {
                    // These registrations are made only if the caller had group marks, and then
                    // the stored maps take the place of the generation maps for this pass.
                    graph.WL(HKL.S, groupMarks);
                    graph.WL(HKL.L, parentIds);
                    graph.WL(HKL.R, nodeIds);
                    graph.WL(HKL.U, insets);
                }

                UV(graph);

                // The same nodes are hidden again so that the outer stages and UV's final steps
                // find them hidden.
                hider.F(hidden);

                // All four keys are cleared whether or not this stage registered them, which also
                // removes the generation maps when the caller had no groups.
                graph.ML(HKL.S);
                graph.ML(HKL.L);
                graph.ML(HKL.R);
                graph.ML(HKL.U);
            }
        }

        /// <summary>
        /// Key used by IsSeparable to stop on a family and partner pair it has already checked.
        /// Equality compares both nodes by reference, and order matters: (a, b) does not equal (b,
        /// a).
        /// </summary>
        private sealed class NodePair
        {
            private readonly VAR first;

            private readonly VAR second;

            internal NodePair(VAR first, VAR second)
            {
                this.first = first;
                this.second = second;
            }

            public override bool Equals(object o)
            {
                if (this == o)
                {
                    return true;
                }

                if (o == null)
                {
                    return false;
                }

                if (GetType() != o.GetType())
                {
                    return false;
                }

                YLR.NodePair other = (YLR.NodePair)o;

                if (second != other.second)
                {
                    return false;
                }

                if (first != other.first)
                {
                    return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                // Combines the two hash codes as 31 × hash(first) + hash(second), consistent with
                // Equals comparing both fields in order.
                int hashcode = first.GetHashCode();
                hashcode = 31 * hashcode + second.GetHashCode();
                return hashcode;
            }
        }

        /// <summary>
        /// Arranges the nodes of one generation group in a horizontal row. It puts in the partners'
        /// row only the family nodes that can sit there. Other families go on lower rows, with
        /// bends added to their edges, and the group's insets change to make room.
        /// </summary>
        internal class GenerationLayouter : PLR
        {
            /// <summary>
            /// Set only by CoupleAlignmentStage for its second pass; it makes AJ sort by current PL
            /// values instead of building an order.
            /// </summary>
            private bool keepCurrentOrder;

            private YLR.GenerationLayouter.FamilyComparator familyComparator;

            /// <summary>
            /// Filled in PlaceFamilies before each sort and read by familyComparator as its primary
            /// key; entries from earlier generations stay but are not compared again.
            /// </summary>
            private KRR relativeCounts;

            private readonly YLR owner;

            internal GenerationLayouter(YLR owner)
            {
                this.owner = owner;
                keepCurrentOrder = false;
                relativeCounts = UZL.S();
                // Reads owner.familyOrderKeys at construction, so UV must store those keys before
                // creating this instance.
                familyComparator = new YLR.GenerationLayouter.FamilyComparator(this, relativeCounts, owner.familyOrderKeys);
            }

            public virtual bool KeepCurrentOrder
            {
                get
                {
                    return keepCurrentOrder;
                }
                set
                {
                    keepCurrentOrder = value;
                }
            }

            public virtual bool SJ(JCR graph)
            {
                return true;
            }

            /// <summary>
            /// Arranges the partners and family nodes of one generation.
            /// </summary>
            public virtual void AJ(JCR graph)
            {
                // A lone node is left where it is.
                if (graph.RA == 1)
                {
                    return;
                }

                // Shortcut for one individual and one family: the individual is placed with
                // J(−I/2, 0) and the family directly below it, with J(−I/2, V +
                // verticalFamilyDistance). With an individual V of 40 and a distance of 10, the
                // family's second value is 50.
                if (graph.RA == 2 && owner.singleFamilyShortcut
                    && owner.familyDegrees.F(graph.IA) < 2
                    && owner.familyDegrees.F(graph.JA) < 2)
                {
                    VAR individual = null;
                    VAR family = null;
                    for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                    {
                        VAR node = nodes.IR;
                        if (YLR.NR.Equals(graph.IR(YLR.HR).O(node)))
                        {
                            family = node;
                        }
                        else
                        {
                            individual = node;
                        }
                    }

                    // If both nodes are individuals or both are families, the code falls through
                    // to the general row layout.
                    if (individual != null && family != null)
                    {
                        JGR individualLayout = graph.KL(individual);
                        JGR familyLayout = graph.KL(family);
                        individualLayout.J(-individualLayout.I / 2d, 0d);
                        familyLayout.J(-familyLayout.I / 2d, individualLayout.V + owner.verticalFamilyDistance);

                        // The family's in edges are reset to no bends, with both end points at (0,
                        // 0).
                        for (PXR inEdges = family.ZR(); inEdges.Q; inEdges.P())
                        {
                            SGR edgeLayout = graph.CL(inEdges.UR);
                            edgeLayout.V();
                            edgeLayout.J = new IP(0d, 0d);
                            edgeLayout.T = new IP(0d, 0d);
                        }

                        FP insets = (FP)owner.groupInsets.O(individual);
                        // The third FP value is set to −(verticalFamilyDistance + family V); for
                        // example, a distance of 10 and a family V of 20 give −30. A new FP is
                        // stored so that the one shared with the other members is not changed.
                        FP newInsets = new FP(insets.R, insets.L, -owner.verticalFamilyDistance - graph.KL(family).V, insets.U);
                        owner.groupInsets.D(individual, newInsets);
                        return;
                    }
                }

                // determine the order of the nodes
                TAR order = new TAR();
                if (!keepCurrentOrder)
                {
                    TAR individuals = new TAR();
                    TAR families = new TAR();
                    for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                    {
                        VAR node = nodes.IR;
                        if (YLR.NR.Equals(graph.IR(YLR.HR).O(node)))
                        {
                            families.K(node);
                        }
                        else
                        {
                            individuals.K(node);
                        }
                    }

                    // The order starts from the individual with the most families; because the
                    // test is strictly greater, ties go to the first individual in the list.
                    VAR start = null;
                    int maxFamilies = 0;
                    for (int i = 0; i < individuals.Count; i++)
                    {
                        VAR individual = (VAR)individuals.UA(i);
                        if (individual.BR().LR > maxFamilies)
                        {
                            maxFamilies = individual.BR().LR;
                            start = individual;
                        }
                    }

                    individuals.Remove(start);
                    order.K(start);
                    PlaceFamilies(individuals, families, order, start);
                }
                else
                {
                    // In the second pass the current order is kept by sorting all nodes on PL.
                    order.G(graph.CA());
                    order.XA(new YLR.GenerationLayouter.PositionComparator(this, graph));
                }

                // place the nodes in a row
                TAR familyNodes = new TAR();
                TAR individualNodes = new TAR();
                KRA familyIndices = new KRA();
                // x is an int, so each advance is truncated. An individual of width 50 at x 0
                // moves x to 50. A family of width 10 is then placed at 50 + max((30 − 10) / 2, 10
                // / 4) = 60, and x moves on to 50 + max(15, 30) = 80.
                int x = 0;
                double maxHeight = 0d;
                double minHeight = double.MaxValue;

                for (int i = 0; i < order.Count; i++)
                {
                    VAR node = (VAR)order.UA(i);
                    JGR layout = graph.KL(node);
                    if (!YLR.NR.Equals(graph.IR(YLR.HR).O(node)))
                    {
                        individualNodes.K(node);
                        minHeight = Math.Min(layout.V, minHeight);
                        maxHeight = Math.Max(layout.V, maxHeight);
                        layout.J(x, -layout.V / 2d);
                        x = (int)(x + layout.I);
                    }
                    else
                    {
                        familyNodes.K(node);
                        familyIndices.K(i);
                        layout.J(x + Math.Max((owner.familySpacing - layout.I) / 2d, layout.I / 4d), -layout.V / 2d);
                        x = (int)(x + Math.Max(layout.I * 1.5, owner.familySpacing));
                    }
                }

                // When alignment is not 0, individuals of different V are lined up on one edge
                // instead of their centres. With minHeight 40 and V 60, alignment −1 gives −20 and
                // alignment 1 gives −(60 − 20) = −40.
                if (owner.alignment != 0)
                {
                    for (int i = 0; i < individualNodes.Count; i++)
                    {
                        JGR layout = graph.KL((VAR)individualNodes.UA(i));
                        if (owner.alignment != 1)
                        {
                            layout.J(layout.W, -minHeight / 2d);
                        }
                        else
                        {
                            layout.J(layout.W, -(layout.V - minHeight / 2d));
                        }
                    }
                }

                // decide which family nodes get a row of their own
                int[] separated = new int[order.Count];
                // Starting at −2 means position 0 can never look like the neighbour of a previous
                // family, and separated is never read at −1.
                int previousIndex = -2;
                for (int i = 0; i < familyNodes.Count; i++)
                {
                    VAR family = (VAR)familyNodes.UA(i);
                    bool separate = false;
                    int index = DOL.L((IConvertible)familyIndices.UA(i));

                    // A family is separated when all families are offset, or when it directly
                    // follows a family that stayed in the row. It is also separated when a parent
                    // is more than two positions away. For example, at index 5 with a parent at 1,
                    // the distance is −4, so the family is separated.
                    if (owner.offsetAllFamilies || (previousIndex == index - 1 && separated[previousIndex] == 0))
                    {
                        separate = true;
                    }
                    else
                    {
                        for (IRR parents = family.PR(); parents.Q; parents.P())
                        {
                            int distance = order.IndexOf(parents.IR) - index;
                            if (Math.Abs(distance) > 2)
                            {
                                separate = true;
                                break;
                            }
                        }
                    }

                    if (separate)
                    {
                        separated[index] = 1;
                    }
                    else
                    {
                        // A family that stays in the row has its in edges reset with the target at
                        // (0, 0). The source is at (0, 0) for alignment 0, or else at the centre x
                        // of the source node with y 0. It is then removed from both lists, and i
                        // is decreased so that the next entry is not skipped.
                        IP origin = new IP(0d, 0d);
                        for (PXR inEdges = family.ZR(); inEdges.Q; inEdges.P())
                        {
                            OXR edge = inEdges.UR;
                            SGR edgeLayout = graph.CL(edge);
                            edgeLayout.V();
                            if (owner.alignment != 0)
                            {
                                JGR sourceLayout = graph.KL(edge.Q);
                                graph.BS(edge, new IP(sourceLayout.W + sourceLayout.I / 2d, 0d));
                            }
                            else
                            {
                                edgeLayout.J = origin;
                            }
                            edgeLayout.T = origin;
                        }
                        familyNodes.SA(i);
                        familyIndices.SA(i);
                        i--;
                    }
                    // This is set for kept families too, which is what lets the next adjacent
                    // family be separated.
                    previousIndex = index;
                }

                // place the separated family nodes below the partners
                double familyTop = maxHeight / 2d;
                if (owner.alignment == 1)
                {
                    familyTop = minHeight / 2d;
                }
                else if (owner.alignment == -1)
                {
                    familyTop = maxHeight - minHeight / 2d;
                }

                double familyBottom = familyTop;
                for (int i = 0; i < familyNodes.Count; i++)
                {
                    VAR family = (VAR)familyNodes.UA(i);
                    int index = DOL.L((IConvertible)familyIndices.UA(i));
                    // The level is the largest count of separated positions between the family and
                    // any of its parents, inclusive of both ends. Since the family's own position
                    // counts, the level is at least 1, and families whose parent spans cross other
                    // separated families drop further.
                    int level = 0;
                    for (IRR parents = family.PR(); parents.Q; parents.P())
                    {
                        int parentIndex = order.IndexOf(parents.IR);
                        int from = Math.Min(index, parentIndex);
                        int to = Math.Max(index, parentIndex);
                        int count = 0;
                        for (int k = from; k <= to; k++)
                        {
                            count += separated[k];
                        }
                        level = Math.Max(count, level);
                    }

                    JGR layout = graph.KL(family);
                    // The row for level L starts at familyTop + d + (V + d)(L − 1); with familyTop
                    // 20, d 10, V 20 and level 2 this gives 60.
                    double y = familyTop + owner.verticalFamilyDistance + (layout.V + owner.verticalFamilyDistance) * (level - 1);
                    layout.J(layout.W, y);
                    familyBottom = Math.Max(familyBottom, y + layout.V);
                }

                // route the edges from the partners to the separated family nodes
                for (int i = 0; i < individualNodes.Count; i++)
                {
                    VAR individual = (VAR)individualNodes.UA(i);
                    int index = order.IndexOf(individual);
                    // Only edges to separated families get ports spread along the individual;
                    // edges to families in the row were already reset above.
                    int count = 0;
                    YXR edges = new YXR();
                    for (PXR outEdges = individual.QR(); outEdges.Q; outEdges.P())
                    {
                        OXR edge = outEdges.UR;
                        int familyIndex = order.IndexOf(edge.P);
                        if (separated[familyIndex] > 0)
                        {
                            edges.K(edge);
                            count++;
                        }
                    }

                    if (count <= 0)
                    {
                        continue;
                    }

                    JGR layout = graph.KL(individual);
                    // The ports split the width into count + 1 equal steps; with a width of 60 and
                    // two edges, the step is 20 and the offsets are 20 and 40.
                    double step = layout.I / (count + 1);
                    int[] distances = new int[edges.Count];
                    double[] offsets = new double[edges.Count];
                    for (int j = 0; j < edges.Count; j++)
                    {
                        distances[j] = order.IndexOf(((OXR)edges.UA(j)).P) - index;
                        // Families to the right are shifted by −2 × order.Count, so they rank
                        // below every family to the left. A smaller distance gets a larger offset.
                        // From left to right, the ports then go: near-left families, far-left
                        // families, far-right families and finally near-right families.
                        if (distances[j] > 0)
                        {
                            distances[j] -= order.Count * 2;
                        }
                        offsets[j] = step;
                        for (int k = 0; k < j; k++)
                        {
                            // For example, with six nodes, a family two to the left (−2) and one
                            // just to the right (1 − 12 = −11), the right one gets offset 40 and
                            // the left one 20.
                            if (distances[j] <= distances[k])
                            {
                                offsets[j] += step;
                            }
                            else
                            {
                                offsets[k] += step;
                            }
                        }
                    }

                    for (int j = 0; j < edges.Count; j++)
                    {
                        OXR edge = (OXR)edges.UA(j);
                        SGR edgeLayout = graph.CL(edge);
                        edgeLayout.V();
                        edgeLayout.T = new IP(0d, 0d);
                        double offset = offsets[j];
                        JGR familyLayout = graph.KL(edge.P);
                        double familyCenterY = familyLayout.M + familyLayout.V / 2d;
                        JGR individualLayout = graph.KL(individual);
                        // The source sits at offset − I/2 from the centre, and the one point is
                        // given to edgeLayout.I at the same x and at the family's centre y (M +
                        // V/2), so the edge drops straight down and then runs to the family.
                        edgeLayout.J = new IP(offset - individualLayout.I / 2d, 0d);
                        edgeLayout.I(individualLayout.W + offset, familyCenterY);
                    }
                }

                // adjust the insets of the generation group
                FP groupInsets = (FP)owner.groupInsets.O(individualNodes.UA(0));
                double insetTop = groupInsets.R;
                double insetBottom = groupInsets.S;
                if (owner.alignment == 0)
                {
                    insetTop = familyBottom - familyTop;
                }
                else if (owner.alignment == 1)
                {
                    insetBottom = familyTop - familyBottom;
                }
                owner.groupInsets.D(individualNodes.UA(0), new FP(insetTop, groupInsets.L, insetBottom, groupInsets.U));
            }

            /// <summary>
            /// Inserts the families of an individual and their partners into the order.
            /// </summary>
            private void PlaceFamilies(TAR individuals, TAR families, TAR order, VAR individual)
            {
                // Only families still in the pool are taken, so a family placed earlier through a
                // partner is not placed twice; each is scored by CountRelatives before the sort.
                TAR ownFamilies = new TAR();
                for (IRR successors = individual.BR(); successors.Q; successors.P())
                {
                    VAR family = successors.IR;
                    if (families.Remove(family))
                    {
                        int size = CountRelatives(family, individual, new TAR(individual));
                        relativeCounts.P(family, size);
                        ownFamilies.K(family);
                    }
                }

                ownFamilies.XA(familyComparator);
                BXR familyTypes = individual.D.IR(YLR.HR);
                // With a single family and the individual at the end of the order, that family
                // goes after it instead of before.
                bool appendAfter = false;
                if (ownFamilies.Count == 1 && order.IndexOf(individual) == order.Count - 1)
                {
                    appendAfter = true;
                }

                // With membersOrder 2 or 4, every family goes to one end of the order. The
                // individual's type decides which end: with 4 a type equal to XA appends and any
                // other type inserts at the front; with 2 it is the other way round.
                if (owner.membersOrder == 2 || owner.membersOrder == 4)
                {
                    for (int i = 0; i < ownFamilies.Count; i++)
                    {
                        if ((owner.membersOrder == 4) != YLR.XA.Equals(familyTypes.O(individual)))
                        {
                            order.K(0, ownFamilies.UA(i));
                        }
                        else
                        {
                            order.K(ownFamilies.UA(i));
                        }
                    }
                }
                else if (owner.membersOrder != 0 && order.Count == 1 && ownFamilies.Count == 1)
                {
                    if ((owner.membersOrder == 3) != YLR.XA.Equals(familyTypes.O(individual)))
                    {
                        order.K(0, ownFamilies.UA(0));
                    }
                    else
                    {
                        order.K(ownFamilies.UA(0));
                    }
                }
                else
                {
                    // Otherwise the families alternate around the individual. Starting from [X],
                    // two families give [F1, X] and then [F1, X, F2], and a third makes [F3, F1,
                    // X, F2].
                    int before = order.IndexOf(individual);
                    int after = order.IndexOf(individual) + 1;
                    for (int i = 0; i < ownFamilies.Count; i++)
                    {
                        if (i % 2 != 0 || appendAfter)
                        {
                            order.K(after, ownFamilies.UA(i));
                        }
                        else
                        {
                            order.K(before, ownFamilies.UA(i));
                        }
                        after++;
                    }
                }

                TAR partners = new TAR();
                for (int i = 0; i < ownFamilies.Count; i++)
                {
                    bool hasOtherParent = false;
                    VAR family = (VAR)ownFamilies.UA(i);
                    VAR partner = null;
                    // partner ends as the first parent that is not this individual; if there is
                    // none, hasOtherParent stays false.
                    for (IRR parents = family.PR(); parents.Q; parents.P())
                    {
                        partner = parents.IR;
                        if (partner != individual)
                        {
                            hasOtherParent = true;
                            break;
                        }
                    }

                    // A partner still in the pool is put next to the family on the side away from
                    // the individual, and its own families are placed later.
                    if (individuals.Remove(partner))
                    {
                        partners.K(partner);
                        int familyIndex = order.IndexOf(family);
                        if (order.IndexOf(individual) <= familyIndex)
                        {
                            order.K(order.IndexOf(family) + 1, partner);
                        }
                        else
                        {
                            order.K(order.IndexOf(family), partner);
                        }
                    }
                    else if (hasOtherParent)
                    {
                        // When the other parent is already placed, the family is taken out and put
                        // back at the index of its rightmost parent, which puts it just before
                        // that parent and so between the two.
                        int maxIndex = 0;
                        order.Remove(family);
                        for (IRR parents = family.PR(); parents.Q; parents.P())
                        {
                            maxIndex = Math.Max(order.IndexOf(parents.IR), maxIndex);
                        }
                        order.K(maxIndex, family);
                    }
                }

                // Partners are handled only after all of this individual's families are placed, so
                // each level of partners is finished before recursion moves on.
                for (int i = 0; i < partners.Count; i++)
                {
                    PlaceFamilies(individuals, families, order, (VAR)partners.UA(i));
                }
            }

            /// <summary>
            /// Counts this family plus, recursively, every family reachable through its other
            /// parents, skipping the parent it was reached from and any relative already visited.
            /// For example, family F with parents X and Y, where Y is also a parent in G with Z,
            /// gives 1 for F plus 1 for G, so 2.
            /// </summary>
            private int CountRelatives(VAR family, VAR parent, TAR visitedNodes)
            {
                int count = 1;

                for (IRR predecessors = family.PR(); predecessors.Q; predecessors.P())
                {
                    VAR relative = predecessors.IR;
                    if (relative == parent)
                    {
                        continue;
                    }

                    if (visitedNodes.IndexOf(relative) != -1)
                    {
                        continue;
                    }
                    visitedNodes.K(relative);

                    for (IRR successors = relative.BR(); successors.Q; successors.P())
                    {
                        VAR otherFamily = successors.IR;
                        if (otherFamily == family)
                        {
                            continue;
                        }

                        count += CountRelatives(otherFamily, relative, visitedNodes);
                    }
                }

                return count;
            }

            internal class FamilyComparator : IComparer
            {
                private BXR primaryKeys;

                private BXR secondaryKeys;

                private readonly YLR.GenerationLayouter owner;

                internal FamilyComparator(YLR.GenerationLayouter owner, BXR primaryKeys, BXR secondaryKeys)
                {
                    this.owner = owner;
                    this.primaryKeys = primaryKeys;
                    this.secondaryKeys = secondaryKeys;
                }

                public virtual int Compare(object o1, object o2)
                {
                    // relativeCounts decides first, and familyOrderKeys is only read when two
                    // families tie.
                    int result = MWR.J(primaryKeys.F(o1), primaryKeys.F(o2));
                    if (result != 0)
                    {
                        return result;
                    }
                    return MWR.J(secondaryKeys.F(o1), secondaryKeys.F(o2));
                }
            }

            internal class PositionComparator : IComparer
            {
                private JCR graph;

                private readonly YLR.GenerationLayouter owner;

                internal PositionComparator(YLR.GenerationLayouter owner, JCR graph)
                {
                    this.owner = owner;
                    this.graph = graph;
                }

                public virtual int Compare(object o1, object o2)
                {
                    // Orders nodes by their current PL values, so the second pass keeps the order
                    // left by the first pass and the mirroring.
                    return MWR.J(graph.PL((VAR)o1), graph.PL((VAR)o2));
                }
            }
        }
    }
}
