/*
 * Lays out a graph whose nodes are typed through the node data provider registered under GE, where
 * nodes typed WE act as family nodes tied to the individual nodes around them. TK checks that the
 * provider exists and records family degrees. It takes user grouping data off the graph and builds
 * one group per connected set of parents and their families, with edge group ids and ports. It
 * then runs a nested chain of stages ending at the core layouter XA, with HCE arranging the inside
 * of each group. Most of the shared state lives in fields that ConfigureEdges fills, the nested
 * classes read and RestoreGraph clears. The finally block and the steps after it put back the
 * user's providers, drop the added group nodes and route the edges that were taken out.
 */
using System;
using System.Collections;
using System.Text;

namespace A
{
    public class UCE:NO
    {
        /// <summary>
        /// Side values handed to RHE.PE: SouthSide for edges leaving a family, NorthSide for edges
        /// arriving at a child, and AnySide for edges of a family that SplitComponent leaves shared
        /// between two groups.
        /// </summary>
        private const DME AnySide = (DME) 0;
        private const DME NorthSide = (DME) 1;
        private const DME SouthSide = (DME) 2;
        /// <summary>
        /// Four edge maps created in ConfigureEdges and registered under the VHE keys; targetPorts
        /// is also rewritten by ZCE between its two passes, and RestoreGraph removes and releases
        /// all four and sets them to null.
        /// </summary>
        private XBE sourceGroupIds;
        private XBE targetGroupIds;
        private XBE sourcePorts;
        private XBE targetPorts;
        /// <summary>
        /// Node maps created in BuildComponentGroups and registered under GIC and GDE.WC keys; HCE
        /// replaces single entries of groupInsetsMap while it lays out a group, and RestoreGraph
        /// removes each one.
        /// </summary>
        private IEE groupLayouters;
        private IEE nodeIdMap;
        private IEE parentIdMap;
        private IEE groupNodeMarks;
        private IEE groupInsetsMap;
        /// <summary>
        /// Per-family counts taken by TK before any node is added or any edge is passed to a hider;
        /// HCE reads familyOutDegrees for two-node groups, and its comparer DCE uses
        /// familyInDegrees as the second sort key.
        /// </summary>
        private IEE familyInDegrees;
        private IEE familyOutDegrees;
        /// <summary>
        /// Stays null until XA is first read or set, so the alignment in force at that moment
        /// decides the default placement ratio.
        /// </summary>
        private YCE coreLayouter;
        private bool familyNodesAlwaysBelow;
        /// <summary>
        /// Kept to -1, 0 or 1 by the NI setter; HCE checks it for 1, -1 or anything else, where
        /// anything else acts like 0.
        /// </summary>
        private int alignment;
        /// <summary>
        /// Compared against 0 to 4 in this code: nonzero turns on sequence constraints in
        /// ConfigureEdges and turns off S(), 3 and 4 reverse the constraint direction, and 2 and 4
        /// make ArrangeFamilies put families at the ends of the order.
        /// </summary>
        private int sortingPolicy;
        private SKE sequenceConstraints;
        private bool familyEdgeRouting;
        private double spacingBetweenFamilyMembers;
        private double offsetForFamilyNodes;
        private bool partnerlessBelow;
        /// <summary>
        /// Indexed by node index U and sized from graph.BS, so it must be rebuilt whenever
        /// BuildComponentGroups runs on a graph whose node count has changed.
        /// </summary>
        private bool[] visited;
        /// <summary>
        /// components holds the member lists with more than one node, and componentGroups holds the
        /// matching group node at the same index; TK deletes those group nodes after the layout.
        /// </summary>
        private IES components;
        private VSE componentGroups;
        /// <summary>
        /// Key of the node data provider whose values are compared with WE and XE everywhere in
        /// this class.
        /// </summary>
        public static readonly string GE = "y.layout.genealogy.FamilyTreeLayouter.DP_KEY_FAMILY_TYPE";
        public static readonly string WE = "FAMILY";
        public static readonly string XE = "MALE";
        public static readonly string BS = "FEMALE";
        /// <summary>
        /// Defaults: family edge routing is on, members are spaced 30 apart, family nodes sit 10
        /// below, and partnerlessBelow is on; the core layouter is left for XA to create on demand.
        /// </summary>
        public UCE()
        {
            sequenceConstraints = null;
            EF = false;
            ((AJE) YK).BD = QME.T | QME.R;
            coreLayouter = null;
            familyEdgeRouting = true;
            spacingBetweenFamilyMembers = 30.0;
            offsetForFamilyNodes = 10.0;
            partnerlessBelow = true;
        }
        /// <summary>
        /// The getter builds an OPE on first use, sets three ZD options, and maps alignment to the
        /// MD.I ratio (1 to 1.0, -1 to 0.0, 0 to 0.5), the same mapping the NI setter uses. A
        /// layouter set here that is not an OPE, and not an EZE wrapping one, makes S() return
        /// false, and the NI setter then leaves it alone.
        /// </summary>
        public virtual YCE XA
        {
            get
            {
                if (coreLayouter == null)
                {
                    OPE layouter = new OPE();
                    JRE f = layouter.ZD;
                    f.O = true;
                    f.Z = 60.0;
                    f.Q = 20.0;
                    RAE placement = layouter.MD;
                    // There is no default branch because NI lets only -1, 0 and 1 into alignment.
                    switch (alignment)
                    {
                        case 1:
                            placement.I = 1d;
                            break;
                        case -1:
                            placement.I = 0d;
                            break;
                        case 0:
                            placement.I = 0.5;
                            break;
                    }
                    coreLayouter = layouter;
                }
                return coreLayouter;
            }
            set { coreLayouter = value; }
        }
        /// <summary>
        /// True only when family edge routing is on, sortingPolicy is 0, and XA, after unwrapping
        /// one EZE through AV, is an OPE. TK hands the result to KZC.ITE, ICE uses it to decide
        /// whether to record edge points, and ZCE uses it to choose between one layout pass and
        /// two.
        /// </summary>
        internal bool S()
        {
            if (! familyEdgeRouting)
            {
                return false;
            }
            if (sortingPolicy == 0)
            {
                YCE layouter = XA;
                if (layouter is EZE)
                {
                    layouter = ((EZE) layouter).AV;
                }
                return layouter is OPE;
            }
            return false;
        }
        public virtual double BI
        {
            get { return spacingBetweenFamilyMembers; }
            set { spacingBetweenFamilyMembers = value; }
        }
        /// <summary>
        /// Vertical gap used by HCE between the individual row and the first lowered family level,
        /// and again between stacked family levels.
        /// </summary>
        public virtual double EI
        {
            get { return offsetForFamilyNodes; }
            set { offsetForFamilyNodes = value; }
        }
        /// <summary>
        /// Read only by HCE for groups of exactly two nodes, where it moves the family node under
        /// its single individual.
        /// </summary>
        public virtual bool SI
        {
            get { return partnerlessBelow; }
            set { partnerlessBelow = value; }
        }
        /// <summary>
        /// When true, HCE lowers every family node; otherwise a family is lowered only when it
        /// follows another inline family or one of its parents is far away in the order.
        /// </summary>
        public virtual bool CI
        {
            get { return familyNodesAlwaysBelow; }
            set { familyNodesAlwaysBelow = value; }
        }
        /// <summary>
        /// The setter checks the value before touching any state, so for example 2 throws
        /// ArgumentException and leaves alignment and the core layouter unchanged; a valid value is
        /// pushed at once into an existing OPE core through MD.I.
        /// </summary>
        public virtual int NI
        {
            get { return alignment; }
            set
            {
                double ratio = 0.0;
                switch (value)
                {
                    case 1:
                         ratio = 1.0;
                        break;
                    default:
                        throw new System.ArgumentException("Unknown alignment.");
                    case -1:
                         ratio = 0.0;
                        break;
                    case 0:
                         ratio = 0.5;
                        break;
                }
                if ((coreLayouter != null) && (coreLayouter is OPE))
                {
                    ((OPE) coreLayouter).MD.I = ratio;
                }
                alignment = value;
            }
        }
        /// <summary>
        /// Accepts the graph only if the GE provider exists, every WE node has at most two UE nodes
        /// and none of them is WE, and every other node has only WE nodes among its UE nodes. For
        /// example, a UE link from one non-WE node to another makes this return false.
        /// </summary>
        public override bool LK(FZE graph)
        {
            OBE types = graph.RE(GE);
            if (types == null)
            {
                return false;
            }
            for (REE nodes = graph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                REE predecessors = node.UE();
                if (WE.Equals(types.Q(node)))
                {
                    // The count is checked before the loop so a family with three parents fails
                    // without inspecting their types.
                    if (predecessors.CE > 2)
                    {
                        return false;
                    }
                    for (; predecessors.O; predecessors.G())
                    {
                        if (WE.Equals(types.Q(predecessors.RE)))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (; predecessors.O; predecessors.G())
                    {
                        if (!WE.Equals(types.Q(predecessors.RE)))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        public virtual GCE PI
        {
            get { return (GCE) sortingPolicy; }
            set { sortingPolicy = (int) value; }
        }
        /// <summary>
        /// Stores each WE node's VE value in a fresh map; without a GE provider the map stays
        /// empty, and HCE and DCE then read no entries from it.
        /// </summary>
        private void StoreFamilyInDegrees(FZE graph)
        {
            familyInDegrees = TJC.L();
            OBE types = graph.RE(GE);
            if (types != null)
            {
                REE nodes = graph.IS();
                for (; nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    if (WE.Equals(types.Q(node)))
                    {
                        familyInDegrees.G(node, node.VE);
                    }
                }
            }
        }
        /// <summary>
        /// Same walk as StoreFamilyInDegrees, but it stores the FE value that HCE checks for
        /// two-node groups.
        /// </summary>
        private void StoreFamilyOutDegrees(FZE graph)
        {
            familyOutDegrees = TJC.L();
            OBE types = graph.RE(GE);
            if (types != null)
            {
                REE nodes = graph.IS();
                for (; nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    if (WE.Equals(types.Q(node)))
                    {
                        familyOutDegrees.G(node, node.FE);
                    }
                }
            }
        }
        public override void TK(FZE graph)
        {
            // Fails before any map is created or any provider is removed, so a graph without GE is
            // left as it was.
            if (graph.RE(GE) == null)
            {
                throw new System.InvalidOperationException("DataProvider " + GE + " is not registered to the graph.");
            }
            // Collects user group nodes and the added common group nodes; GroupingStage releases
            // them for the inner layout and passes them back after it.
            KDC nodeHider = new KDC(graph);
            // User grouping providers under the four GIC keys are kept in locals so they can be
            // taken off the graph now and registered again in the finally block.
            OBE groupDp = graph.RE(GIC.L), parentIdDp = graph.RE(GIC.P), nodeIdDp = graph.RE(GIC.S),
                     insetsDp = graph.RE(GIC.T);
            KDC edgeHider = new KDC(graph);
            XBE crossingEdges = null;
            IEE groupMarks = TJC.L(), parentIds = TJC.L(), nodeIds = TJC.L(), groupInsets = TJC.L();
            WBE groupsById = TJC.F();
            VSE addedGroups = null;
            StoreFamilyInDegrees(graph);
            StoreFamilyOutDegrees(graph);
            // Edges whose two ends differ in groupDp.M, meaning one end is a user group node and
            // the other is not, are flagged in crossingEdges and handed to edgeHider so that the
            // routing step at the end can route them.
            if (groupDp != null)
            {
                crossingEdges = graph.BC();
                bool anyHidden = false;
                for (YBE edges = graph.ZS(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    if (groupDp.M(edge.O) == groupDp.M(edge.G))
                    {
                        crossingEdges.U(edge, false);
                    }
                    else
                    {
                        crossingEdges.U(edge, true);
                        edgeHider.J(edge);
                        anyHidden = true;
                    }
                }
                // With nothing flagged, the map is released and set to null so the final routing
                // step is skipped.
                if (!anyHidden)
                {
                    graph.SC(crossingEdges);
                    crossingEdges = null;
                }
                // Each user group node is indexed by its user id in groupsById and handed to
                // nodeHider, and its mark, parent id, id and insets are copied into the local maps
                // that GroupingStage registers later.
                for (REE nodes = graph.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    if (groupDp.M(node))
                    {
                        groupsById.H(nodeIdDp.Q(node), node);
                        nodeHider.J(node);
                        groupMarks.U(node, true);
                        parentIds.H(node, parentIdDp.Q(node));
                        nodeIds.H(node, nodeIdDp.Q(node));
                        groupInsets.H(node, insetsDp != null ? insetsDp.Q(node) : null);
                    }
                }
                // The user providers must be off the graph before ConfigureEdges, because
                // BuildComponentGroups registers its own maps under the same GIC keys.
                graph.TC(groupDp);
                if (parentIdDp != null)
                {
                    graph.TC(parentIdDp);
                }
                if (nodeIdDp != null)
                {
                    graph.TC(nodeIdDp);
                }
                if (insetsDp != null)
                {
                    graph.TC(insetsDp);
                }
            }
            // Built after both degree maps exist, because the HCE constructor hands
            // owner.familyInDegrees to its comparer.
            HCE groupLayouter = new HCE(this);
            // ConfigureEdges also runs BuildComponentGroups, so after this call the graph has one
            // group node per component and the GIC keys point at the component maps.
            ConfigureEdges(graph, groupLayouter);
            if (groupDp != null)
            {
                // Links each component group into the user group tree. Nodes for which hierarchy.D
                // is false keep their user parent and node ids. Every other node gets the user ids
                // of a chosen child, or of a new common group when its children sit in different
                // user groups.
                OIC hierarchy = new OIC(graph);
                for (REE nodes = graph.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    if (!hierarchy.D(node))
                    {
                        groupMarks.U(node, false);
                        parentIds.H(node, parentIdDp.Q(node));
                        nodeIds.H(node, nodeIdDp.Q(node));
                        continue;
                    }
                    // members keeps at most one child per parent id; ids are compared with ==, so
                    // two equal but distinct id objects count as different.
                    IES members = new IES();
                    groupMarks.U(node, false);
                    HG children = hierarchy.Q(node).HE();
                    while (children.I)
                    {
                        KSE child = (KSE) children.Z();
                        object parentId = parentIdDp.Q(child);
                        if (parentId == null)
                        {
                            continue;
                        }
                        for (int i = 0; i < members.get_Count(); i++)
                        {
                            if (parentId == parentIdDp.Q(members.NS(i)))
                            {
                                parentId = null;
                                break;
                            }
                        }
                        if (parentId != null)
                        {
                            members.M(child);
                        }
                    }
                    // No child has a user parent id, so the component group takes the ids of the
                    // first child from hierarchy.Q.
                    if (members.get_Count() == 0)
                    {
                        KSE first = hierarchy.Q(node).GS();
                        parentIds.H(node, parentIdDp.Q(first));
                        nodeIds.H(node, nodeIdDp.Q(first));
                        continue;
                    }
                    // Ids are set from the first member before pruning so that the early continue
                    // below still leaves a value.
                    parentIds.H(node, parentIdDp.Q(members.NS(0)));
                    nodeIds.H(node, nodeIdDp.Q(members.NS(0)));
                    if (members.get_Count() <= 1)
                    {
                        continue;
                    }
                    // A member is dropped when another member's parent group is directly inside
                    // its parent group, which leaves only the deepest members.
                    for (int i = 0; i < members.get_Count(); i++)
                    {
                        // Removing entry j shifts later entries left, so j is stepped back to
                        // examine the entry that moved into its place.
                        KSE memberGroup = (KSE) groupsById.Q(parentIdDp.Q(members.NS(i)));
                        for (int j = 0; j < members.get_Count(); j++)
                        {
                            KSE otherGroup = (KSE) groupsById.Q(parentIdDp.Q(members.NS(j)));
                            if (nodeIdDp.Q(otherGroup).Equals(parentIdDp.Q(memberGroup)))
                            {
                                members.CS(j);
                                j--;
                            }
                        }
                    }
                    // Ids are set again because pruning may have removed the entry that was first.
                    parentIds.H(node, parentIdDp.Q(members.NS(0)));
                    nodeIds.H(node, nodeIdDp.Q(members.NS(0)));
                    // One member left means every child lies in the same deepest user group, and
                    // the component group is simply placed inside it.
                    if (members.get_Count() == 1)
                    {
                        continue;
                    }
                    // Several members remain in different user groups, so a new node becomes their
                    // common container, with the id "ngi" followed by its index.
                    if (addedGroups == null)
                    {
                        addedGroups = new VSE();
                    }
                    KSE commonGroup = graph.IE();
                    string commonId = "ngi" + commonGroup.U;
                    addedGroups.M((object) commonGroup);
                    groupMarks.U(commonGroup, true);
                    nodeIds.H(commonGroup, commonId);
                    // For each member i, the walk climbs member 0's chain of enclosing groups and
                    // member i's chain until both reach a group with the same parent, then writes
                    // those two ancestors back into the list. For example, with member 0 in G1 and
                    // member i in G2, and both G1 and G2 directly inside P, the list ends with G1
                    // and G2, which are siblings under P.
                    for (int i = 1; i < members.get_Count(); i++)
                    {
                        KSE current = (KSE) members.NS(0);
                        bool merged = false;
                        while (current != null)
                        {
                            KSE currentGroup = (KSE) groupsById.Q(parentIdDp.Q(current));
                            KSE other = (KSE) members.NS(i);
                            while (other != null)
                            {
                                KSE otherParentGroup = (KSE) groupsById.Q(parentIdDp.Q(other));
                                if (otherParentGroup != currentGroup)
                                {
                                    other = otherParentGroup;
                                    continue;
                                }
                                if (members.NS(0) != (object) current)
                                {
                                    for (int j = 0; j < i; j++)
                                    {
                                        members.SS(j, current);
                                    }
                                }
                                members.SS(i, other);
                                merged = true;
                                break;
                            }
                            if (merged)
                            {
                                break;
                            }
                            // No match at this level, so every earlier entry is lifted to current
                            // before the walk climbs one more group.
                            for (int j = 0; j < i; j++)
                            {
                                members.SS(j, current);
                            }
                            current = currentGroup;
                        }
                    }
                    // Every surviving entry is re-parented to the common group, and the common
                    // group takes the parent of entry 0, which is the group they all share.
                    for (int i = 0; i < members.get_Count(); i++)
                    {
                        parentIds.H(members.NS(i), commonId);
                    }
                    parentIds.H(commonGroup, parentIdDp.Q(members.NS(0)));
                    // Handed to nodeHider like the user groups so GroupingStage releases it for
                    // the inner run; TK deletes it after the layout.
                    nodeHider.J(commonGroup);
                }
                hierarchy.W();
            }
            // Stages nest from outside in as ZCE, KZC, GDE, GroupingStage, ICE and the core XA, so
            // each PF call runs its inner stage through AV.
            ICE coreStage = new ICE(this, XA);
            JG groupingStage = new GroupingStage(nodeHider, groupDp, groupMarks, parentIds, nodeIds, groupInsets, coreStage);
            GDE groupStage = new GDE();
            groupStage.AV = groupingStage;
            KZC hierarchicLayouter = new KZC((YCE) groupStage);
            hierarchicLayouter.ITE = S();
            // The finally block runs even when the layout throws, so the stage's providers never
            // stay registered in place of the user's.
            try
            {
                new ZCE(this, hierarchicLayouter, groupLayouter, coreStage).PF(graph);
            }
            finally
            {
                RestoreGraph(graph);
                // All four GIC keys are cleared before the user's providers are put back, so a key
                // that had no user provider ends with no provider.
                graph.TC(GIC.L);
                graph.TC(GIC.P);
                graph.TC(GIC.S);
                graph.TC(GIC.T);
                if (groupDp != null)
                {
                    graph.LC(GIC.L, groupDp);
                }
                if (parentIdDp != null)
                {
                    graph.LC(GIC.P, parentIdDp);
                }
                if (nodeIdDp != null)
                {
                    graph.LC(GIC.S, nodeIdDp);
                }
                if (insetsDp != null)
                {
                    graph.LC(GIC.T, insetsDp);
                }
            }
            // nodeHider.Q runs before the added common groups are deleted, so they are deleted
            // after it has released them.
            nodeHider.Q();
            if (addedGroups != null)
            {
                for (int i = 0; i < addedGroups.Count; i++)
                {
                    graph.QE((KSE) addedGroups.NS(i));
                }
            }
            edgeHider.Q();
            // components is set by BuildComponentGroups, which ConfigureEdges always calls, so the
            // component group nodes made for the layout are deleted here.
            if (components != null)
            {
                for (int i = 0; i < components.get_Count(); i++)
                {
                    graph.QE((KSE) componentGroups.NS(i));
                }
            }
            // Crossing edges are routed by WOE through the flag map under TYE.JN, and the key is
            // removed and the map released even if routing throws.
            if (crossingEdges != null)
            {
                graph.LC(TYE.JN, crossingEdges);
                WOE router = new WOE();
                router.JN = TYE.JN;
                try
                {
                    router.PF(graph);
                }
                finally
                {
                    graph.TC(TYE.JN);
                    graph.SC(crossingEdges);
                }
            }
        }
        /// <summary>
        /// Gives every family's edges fixed end points and ports, adds sequence constraints between
        /// siblings when a sorting policy is set, and assigns edge group ids. Component groups must
        /// exist first because parentIdMap is read in the family loop.
        /// </summary>
        private void ConfigureEdges(FZE graph, YCE groupLayouter)
        {
            OBE types = graph.RE(GE);
            sourceGroupIds = graph.BC();
            targetGroupIds = graph.BC();
            sourcePorts = graph.BC();
            targetPorts = graph.BC();
            // Constraints are created only for an OPE core with a nonzero sortingPolicy;
            // RestoreGraph releases them through K.
            if ((XA is OPE) && (sortingPolicy != 0))
            {
                sequenceConstraints = ((OPE) XA).ND(graph);
            }
            BuildComponentGroups(graph, groupLayouter);
            REE nodes = graph.IS();
            for (; nodes.O; nodes.G())
            {
                KSE family = nodes.RE;
                if (!WE.Equals(graph.RE(GE).Q(family)))
                {
                    continue;
                }
                KSE firstChild = null;
                for (YBE edges = family.JE(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    KSE child = edge.G;
                    if (firstChild == null)
                    {
                        firstChild = child;
                    }
                    // The source point is moved down by half the source height and the target
                    // point up by half the child height, which matches the South and North ports
                    // set just below.
                    graph.HN(edge, new RY(0d, graph.IC(edge.O).V / 2d));
                    graph.UN(edge, new RY(0d, -graph.IC(edge.G).V / 2d));
                    sourcePorts.H(edge, RHE.PE(SouthSide, true));
                    targetPorts.H(edge, RHE.PE(NorthSide, true));
                    // Each later child is constrained against the first child. reversed is true
                    // for policies 3 and 4, and F is used when reversed equals whether the child
                    // is typed XE. For example, policy 3 with an XE child calls F, while policy 1
                    // with an XE child calls V.
                    if (sequenceConstraints != null && firstChild != child)
                    {
                        bool reversed = sortingPolicy == 4 || sortingPolicy == 3;
                        if (reversed == XE.Equals(types.Q(child)))
                        {
                            sequenceConstraints.F(firstChild, child);
                        }
                        else
                        {
                            sequenceConstraints.V(firstChild, child);
                        }
                    }
                }
                // All out-edges of a family share the source group id "CG" followed by the
                // family's index. A target group id goes only to the first edge that reaches each
                // distinct component group, by parentIdMap value, and to every edge whose child
                // has no parent id.
                IES parentGroups = new IES();
                string groupId = "CG" + family.U;
                for (YBE edges = family.JE(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    sourceGroupIds.H(edge, groupId);
                    object parentId = parentIdMap.Q(edge.G);
                    if (parentId != null && parentGroups.IndexOf(parentId) != -1)
                    {
                        continue;
                    }
                    targetGroupIds.H(edge, groupId);
                    if (parentId != null)
                    {
                        parentGroups.M(parentId);
                    }
                }
            }
            // Registered under the VHE keys for the core layouter; RestoreGraph removes them.
            graph.LC(VHE.L, sourceGroupIds);
            graph.LC(VHE.T, targetGroupIds);
            graph.LC(VHE.S, sourcePorts);
            graph.LC(VHE.P, targetPorts);
        }
        /// <summary>
        /// Gathers a connected set from every node by going from families to their UE nodes and
        /// from individuals to their YE nodes. A node that is already visited yields an empty set.
        /// Each set is split by SplitComponent, and every part with more than one node becomes a
        /// component group. For example, a part holding nodes 3 and 7 is named "GN3/7/".
        /// </summary>
        private void BuildComponentGroups(FZE graph, YCE groupLayouter)
        {
            visited = new bool[graph.BS];
            components = new IES();
            IES groupNames = new IES();
            componentGroups = new VSE();
            nodeIdMap = graph.XS();
            parentIdMap = graph.XS();
            groupNodeMarks = graph.XS();
            groupLayouters = graph.XS();
            groupInsetsMap = graph.XS();
            REE nodes = graph.IS();
            for (; nodes.O; nodes.G())
            {
                VSE component = new VSE();
                KSE node = nodes.RE;
                // Every node gets an id "A.LOS" followed by its index, so the later parent ids
                // have a node id to point to.
                nodeIdMap.H(node, "A.LOS" + node.U);
                if (WE.Equals(graph.RE(GE).Q(node)))
                {
                    CollectFromFamily(node, component);
                }
                else
                {
                    CollectFromIndividual(node, component);
                }
                IES parts = new IES();
                parts.M(component);
                SplitComponent(component, parts);
                for (int i = 0; i < parts.get_Count(); i++)
                {
                    component = (VSE) parts.NS(i);
                    if (component.Count > 1)
                    {
                        StringBuilder name = new StringBuilder("GN");
                        for (int j = 0; j < component.Count; j++)
                        {
                            name.Append(Convert.ToString(((KSE) component.NS(j)).U));
                            name.Append('/');
                        }
                        groupNames.M(name.ToString());
                        components.M(component);
                    }
                }
            }
            for (int i = 0; i < components.get_Count(); i++)
            {
                // One insets object is shared by the group node and all its members, and HCE later
                // replaces only the first individual's entry.
                MY insets = new MY(0d, 0d, 0d, 0d);
                KSE groupNode = graph.IE();
                VSE members = (VSE) components.NS(i);
                componentGroups.M((object) groupNode);
                for (int j = 0; j < members.Count; j++)
                {
                    KSE member = (KSE) members.NS(j);
                    parentIdMap.H(member, groupNames.NS(i));
                    // Each member maps to the same HCE, which GDE picks up through the GDE.WC key
                    // to lay out that group's inside.
                    groupLayouters.H(member, groupLayouter);
                    groupInsetsMap.H(member, insets);
                }
                groupInsetsMap.H(groupNode, insets);
                groupNodeMarks.U(groupNode, true);
                nodeIdMap.H(groupNode, groupNames.NS(i));
            }
            graph.LC(GIC.S, nodeIdMap);
            graph.LC(GIC.P, parentIdMap);
            graph.LC(GIC.L, groupNodeMarks);
            graph.LC(GIC.T, groupInsetsMap);
            graph.LC(GDE.WC, groupLayouters);
        }
        /// <summary>
        /// Reaching a non-WE node here means an individual's YE led to another individual, which is
        /// rejected. The parent counter grows only after recursing, so a third parent is collected
        /// before the exception is thrown.
        /// </summary>
        private void CollectFromFamily(KSE family, VSE component)
        {
            if (! WE.Equals(family.H.RE(GE).Q(family)))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Direct link between two individuals");
            }
            if (visited[family.U])
            {
                return;
            }
            component.M((object) family);
            visited[family.U] = true;
            int parentCount = 0;
            REE parents = family.UE();
            for (; parents.O; parents.G())
            {
                CollectFromIndividual(parents.RE, component);
                if ((parentCount = parentCount + 1) > 2)
                {
                    throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Family node has more than two parent nodes");
                }
            }
        }
        /// <summary>
        /// Mirror of CollectFromFamily; visited is set before recursing, so cycles through shared
        /// families end.
        /// </summary>
        private void CollectFromIndividual(KSE individual, VSE component)
        {
            if (WE.Equals(individual.H.RE(GE).Q(individual)))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Direct link between two family nodes");
            }
            if (visited[individual.U])
            {
                return;
            }
            component.M((object) individual);
            visited[individual.U] = true;
            REE families = individual.YE();
            for (; families.O; families.G())
            {
                CollectFromFamily(families.RE, component);
            }
        }
        /// <summary>
        /// Finds the first family in list order that has a YE node in the same component. That
        /// child and its own families move to a new part, along with each co-parent that
        /// IsSeparable shows can be cut off. Both parts are then split again, and the new part is
        /// appended to parts. The caller's list is changed in place, so the entry it already put
        /// into parts shows the removals.
        /// </summary>
        private void SplitComponent(VSE component, IES parts)
        {
            int familyIndex;
            int childIndex = - 1;
            for (familyIndex = 0; familyIndex < component.Count; familyIndex++)
            {
                KSE node = (KSE) component.NS(familyIndex);
                if (WE.Equals(node.H.RE(GE).Q(node)))
                {
                    for (REE children = node.YE(); children.O; children.G())
                    {
                        childIndex = component.IndexOf(children.RE);
                        if (childIndex > - 1)
                        {
                            break;
                        }
                    }
                    // Without this break the outer loop would go on and change familyIndex, so the
                    // family and child read below would not match.
                    if (childIndex > - 1)
                    {
                        break;
                    }
                }
            }
            if (childIndex == - 1)
            {
                return;
            }
            VSE split = new VSE();
            KSE family = (KSE) component.NS(familyIndex);
            KSE child = (KSE) component.NS(childIndex);
            VSE sharedFamilies = new VSE();
            component.Remove(child);
            split.M((object) child);
            for (REE families = child.YE(); families.O; families.G())
            {
                KSE ownFamily = families.RE;
                component.Remove(ownFamily);
                split.M((object) ownFamily);
                for (REE parents = ownFamily.UE(); parents.O; parents.G())
                {
                    KSE parent = parents.RE;
                    if (parent == child)
                    {
                        continue;
                    }
                    // A co-parent that also reaches the blocking family keeps this family in both
                    // parts; such families are collected to have their edges loosened below.
                    if (!IsSeparable(ownFamily, parent, family, child))
                    {
                        sharedFamilies.M((object) ownFamily);
                    }
                    else
                    {
                        MoveConnected(ownFamily, component, split);
                    }
                }
            }
            for (REE families = sharedFamilies.OS(); families.O; families.G())
            {
                KSE sharedFamily = families.RE;
                // For a shared family, every DE edge whose O end is not the child gets zero end
                // offsets and AnySide ports, because its ends now lie in different groups.
                for (YBE edges = sharedFamily.DE(); edges.O; edges.G())
                {
                    if (edges.PE.O == child)
                    {
                        continue;
                    }
                    FZE graph = (FZE) child.H;
                    graph.HN(edges.PE, new RY(0d, 0d));
                    graph.UN(edges.PE, new RY(0d, 0d));
                    sourcePorts.H(edges.PE, RHE.PE(AnySide, true));
                    targetPorts.H(edges.PE, RHE.PE(AnySide, true));
                }
            }
            SplitComponent(component, parts);
            SplitComponent(split, parts);
            parts.M(split);
        }
        private bool IsSeparable(KSE family, KSE parent, KSE blocker, KSE target)
        {
            return IsSeparable(family, parent, blocker, target, (QVC) new IAC());
        }
        /// <summary>
        /// Depth-first search from a family–parent pair through the parent's other families and
        /// their partners. It returns false on reaching the blocker family and true on reaching the
        /// target or when nothing is left. A pair for which visitedPairs.M returns false is treated
        /// as already explored and counts as separable.
        /// </summary>
        private bool IsSeparable(KSE family, KSE parent, KSE blocker, KSE target, QVC visitedPairs)
        {
            if (!visitedPairs.M(new NodePair(family, parent)))
            {
                return true;
            }
            for (REE families = parent.YE(); families.O; families.G())
            {
                KSE other = families.RE;
                if (other == family)
                {
                    continue;
                }
                if (other == blocker)
                {
                    return false;
                }
                for (REE partners = other.UE(); partners.O; partners.G())
                {
                    KSE partner = partners.RE;
                    if (partner == parent)
                    {
                        continue;
                    }
                    if (partner == target)
                    {
                        return true;
                    }
                    if (!IsSeparable(other, partner, blocker, target, visitedPairs))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Moves each parent of the family that is still in source, then each of that parent's
        /// families found in source, recursing from each moved family; the IndexOf checks stop
        /// cycles.
        /// </summary>
        private void MoveConnected(KSE family, VSE source, VSE destination)
        {
            for (REE parents = family.UE(); parents.O; parents.G())
            {
                KSE parent = parents.RE;
                if (source.IndexOf(parent) < 0)
                {
                    continue;
                }
                source.Remove(parent);
                destination.M((object) parent);
                for (REE families = parent.YE(); families.O; families.G())
                {
                    KSE other = families.RE;
                    if (source.IndexOf(other) > -1)
                    {
                        source.Remove(other);
                        destination.M((object) other);
                        MoveConnected(other, source, destination);
                    }
                }
            }
        }
        /// <summary>
        /// Each block runs only while its field is set and then sets it to null, so a second call
        /// does nothing; edge maps are released with SC and node maps with EC.
        /// </summary>
        private void RestoreGraph(FZE graph)
        {
            if (sourceGroupIds != null)
            {
                graph.TC(VHE.L);
                graph.SC(sourceGroupIds);
                sourceGroupIds = null;
            }
            if (targetGroupIds != null)
            {
                graph.TC(VHE.T);
                graph.SC(targetGroupIds);
                targetGroupIds = null;
            }
            if (sourcePorts != null)
            {
                graph.TC(VHE.S);
                graph.SC(sourcePorts);
                sourcePorts = null;
            }
            if (targetPorts != null)
            {
                graph.TC(VHE.P);
                graph.SC(targetPorts);
                targetPorts = null;
            }
            if (groupInsetsMap != null)
            {
                graph.TC(GIC.T);
                graph.EC(groupInsetsMap);
                groupInsetsMap = null;
            }
            if (groupLayouters != null)
            {
                graph.TC(GDE.WC);
                graph.EC(groupLayouters);
                groupLayouters = null;
            }
            if (nodeIdMap != null)
            {
                graph.TC(GIC.S);
                graph.EC(nodeIdMap);
                nodeIdMap = null;
            }
            if (parentIdMap != null)
            {
                graph.TC(GIC.P);
                graph.EC(parentIdMap);
                parentIdMap = null;
            }
            if (groupNodeMarks != null)
            {
                graph.TC(GIC.L);
                graph.EC(groupNodeMarks);
                groupNodeMarks = null;
            }
            if (sequenceConstraints != null)
            {
                sequenceConstraints.K();
                sequenceConstraints = null;
            }
        }
        /// <summary>
        /// Runs the core layouter and, when S() is true, stores graph.ON for every edge reached
        /// through each node's DE, so that ZCE.MirrorGroups can compare port positions after the
        /// first pass.
        /// </summary>
        internal class ICE: JG
        {
            private XBE edgePoints;
            private readonly UCE layouter;
            public ICE(UCE owner, YCE core): base(core)
            {
                this.layouter = owner;
                edgePoints = TJC.R();
            }
            public override bool RF(FZE graph)
            {
                return true;
            }
            /// <summary>
            /// Casts the stored value, so an edge with no recorded entry gives whatever
            /// edgePoints.Q returns for a missing key.
            /// </summary>
            public virtual RY S(ABE edge)
            {
                return (RY) edgePoints.Q(edge);
            }
            public override void PF(FZE graph)
            {
                AV.PF(graph);
                if (layouter.S())
                {
                    REE nodes = graph.IS();
                    for (; nodes.O; nodes.G())
                    {
                        KSE node = nodes.RE;
                        YBE edges = node.DE();
                        while (edges.O)
                        {
                            ABE edge = edges.PE;
                            edgePoints.H(edge, graph.ON(edge));
                            edges.G();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Outermost stage. With S() false it makes one pass. Otherwise it marks single-couple
        /// groups and clears their ports, runs a first pass, mirrors groups whose parents ended up
        /// in the wrong order, restores ports, and runs a second pass that sorts by position.
        /// </summary>
        internal class ZCE: JG
        {
            private UCE.HCE groupLayouter;
            private UCE.ICE coreStage;
            private readonly UCE layouter;
            internal ZCE(UCE owner, YCE core, UCE.HCE groupLayouter, UCE.ICE coreStage): base(core)
            {
                this.layouter = owner;
                this.groupLayouter = groupLayouter;
                this.coreStage = coreStage;
            }
            public override bool RF(FZE graph)
            {
                return AV.RF(graph);
            }
            /// <summary>
            /// True when at most one family has VE above zero and the FE values of the non-family
            /// members add up to exactly 2. For example, two parents with FE 1 each and one family
            /// give true, but a third FE edge gives a sum of 3 and false.
            /// </summary>
            private bool IsSingleCouple(VSE members, OBE types)
            {
                int parentEdges = 0;
                int families = 0;
                REE nodes = members.OS();
                while (nodes.O)
                {
                    KSE node = nodes.RE;
                    if (UCE.WE.Equals(types.Q(node)))
                    {
                        if (node.VE > 0)
                        {
                            families++;
                        }
                    }
                    else
                    {
                        parentEdges += node.FE;
                    }
                    nodes.G();
                }
                if (families > 1)
                {
                    return false;
                }
                return parentEdges == 2;
            }
            /// <summary>
            /// Target ports on the DE edges of individuals in marked groups are set to null so the
            /// first pass places those edges freely.
            /// </summary>
            private void MarkSimpleGroups(OIC hierarchy, FZE graph, IEE marks)
            {
                OBE types = graph.RE(UCE.GE);
                REE groups = this.layouter.componentGroups.OS();
                while (groups.O)
                {
                    KSE group = groups.RE;
                    VSE members = hierarchy.Q(group);
                    if (IsSingleCouple(members, types))
                    {
                        marks.U(group, true);
                        REE nodes = members.OS();
                        while (nodes.O)
                        {
                            KSE node = nodes.RE;
                            if (! UCE.WE.Equals(types.Q(node)))
                            {
                                YBE edges = node.DE();
                                while (edges.O)
                                {
                                    this.layouter.targetPorts.H(edges.PE, null);
                                    edges.G();
                                }
                            }
                            nodes.G();
                        }
                    }
                    groups.G();
                }
            }
            private void MirrorGroups(FZE graph, OIC hierarchy, OBE marks, UCE.ICE core)
            {
                OBE types = graph.RE(UCE.GE);
                REE groups = this.layouter.componentGroups.OS();
                while (groups.O)
                {
                    KSE group = groups.RE;
                    if (!marks.M(group))
                    {
                        groups.G();
                        continue;
                    }
                    VSE members = hierarchy.Q(group);
                    KSE first = null;
                    KSE second = null;
                    // first is the first qualifying individual and second is the last, because
                    // second is overwritten on each later match.
                    for (REE nodes = members.OS(); nodes.O; nodes.G())
                    {
                        KSE node = nodes.RE;
                        if (UCE.WE.Equals(types.Q(node)) || node.FE <= 0)
                        {
                            continue;
                        }
                        if (first == null)
                        {
                            first = node;
                        }
                        else
                        {
                            second = node;
                        }
                    }
                    if (first != null && second != null)
                    {
                        double firstX = graph.YC(first);
                        double secondX = graph.YC(second);
                        double firstPort = core.S(first.IE).S;
                        double secondPort = core.S(second.IE).S;
                        bool mirror;
                        // Mirrors when the YC order of the two parents and the order of their
                        // recorded port values disagree; equal YC values never mirror.
                        if (firstX > secondX && firstPort < secondPort)
                        {
                            mirror = true;
                        }
                        else if (firstX < secondX)
                        {
                            mirror = firstPort > secondPort;
                        }
                        else
                        {
                            mirror = false;
                        }
                        if (mirror)
                        {
                            AY bounds = graph.PN(group);
                            for (REE nodes = members.OS(); nodes.O; nodes.G())
                            {
                                KSE node = nodes.RE;
                                // Reflects each member inside the group bounds. For example, with
                                // KS 100, HE 50 and a node at 110, the new value is 100 + 50 - 10
                                // = 140.
                                double x = bounds.KS + bounds.HE - (graph.YC(node) - bounds.KS);
                                graph.LN(node, x, graph.OC(node));
                            }
                        }
                    }
                    groups.G();
                }
            }
            /// <summary>
            /// After mirroring, individuals in marked groups get their edge targets moved up by
            /// half their height and their North ports back, ready for the second pass.
            /// </summary>
            private void AdjustTargetPorts(FZE graph, OIC hierarchy, OBE marks)
            {
                OBE types = graph.RE(UCE.GE);
                REE groups = this.layouter.componentGroups.OS();
                while (groups.O)
                {
                    KSE group = groups.RE;
                    if (!marks.M(group))
                    {
                        groups.G();
                        continue;
                    }
                    VSE members = hierarchy.Q(group);
                    REE nodes = members.OS();
                    while (nodes.O)
                    {
                        KSE node = nodes.RE;
                        if (!UCE.WE.Equals(types.Q(node)))
                        {
                            YBE edges = node.DE();
                            while (edges.O)
                            {
                                ABE edge = edges.PE;
                                graph.UN(edge, new RY(0, - graph.IC(node).V/2));
                                this.layouter.targetPorts.H(edge, RHE.PE(NorthSide, true));
                                edges.G();
                            }
                        }
                        nodes.G();
                    }
                    groups.G();
                }
            }

            public override void PF(FZE graph)
            {
                if (! layouter.S())
                {
                    AV.PF(graph);

                    return;
                }
                {
                    OIC hierarchy = new OIC(graph);
                    IEE simpleGroups = TJC.L();
                    MarkSimpleGroups(hierarchy, graph, simpleGroups);
                    AV.PF(graph);
                    MirrorGroups(graph, hierarchy, (OBE) simpleGroups, coreStage);
                    AdjustTargetPorts(graph, hierarchy, (OBE) simpleGroups);

                    // GroupingStage removes GIC.T after every run, so the component insets, which
                    // HCE has changed, are registered again before the second pass.
                    graph.LC(GIC.T, layouter.groupInsetsMap);
                    OPE hierarchic = (OPE) coreStage.AV;
                    // The second pass switches VD to PPE.S and sorts HCE by position, then both
                    // are reset to PPE.P and false so a later call starts from the same settings.
                    hierarchic.VD = PPE.S;
                    groupLayouter.S(true);
                    AV.PF(graph);
                    hierarchic.VD = PPE.P;
                    groupLayouter.S(false);

                    graph.TC(OPE.SC);
                    hierarchy.W();
                }
            }
        }
        /// <summary>
        /// Brings back the nodes held by nodeHider, registers the user grouping maps that TK built,
        /// runs TK, then passes the same nodes back to nodeHider and clears all four GIC keys.
        /// </summary>
        private sealed class GroupingStage: JG
        {
            private readonly KDC nodeHider;
            private readonly OBE groupDp;
            private readonly IEE groupMarks;
            private readonly IEE parentIds;
            private readonly IEE nodeIds;
            private readonly IEE groupInsets;
            public GroupingStage(KDC nodeHider, OBE groupDp, IEE groupMarks, IEE parentIds, IEE nodeIds, IEE groupInsets, UCE.ICE core): base((YCE) core)
            {
                this.nodeHider = nodeHider;
                this.groupDp = groupDp;
                this.groupMarks = groupMarks;
                this.parentIds = parentIds;
                this.nodeIds = nodeIds;
                this.groupInsets = groupInsets;
            }
            public override bool RF(FZE graph)
            {
                return true;
            }
            public override void PF(FZE graph)
            {
                VSE hiddenNodes = new VSE(this.nodeHider.W());
                this.nodeHider.Q();
                if (groupDp != null)
                {
                    graph.LC(GIC.L, groupMarks);
                    graph.LC(GIC.P, parentIds);
                    graph.LC(GIC.S, nodeIds);
                    graph.LC(GIC.T, groupInsets);
                }
                TK(graph);
                this.nodeHider.J(hiddenNodes);
                graph.TC(GIC.L);
                graph.TC(GIC.P);
                graph.TC(GIC.S);
                graph.TC(GIC.T);
            }
        }
        /// <summary>
        /// Key for IsSeparable's visited set. Both nodes are compared by reference and the hash
        /// depends on their order, so (a, b) and (b, a) are different pairs.
        /// </summary>
        private sealed class NodePair
        {
            private readonly KSE first;
            private readonly KSE second;
            internal NodePair(KSE first, KSE second)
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
                UCE.NodePair other = (UCE.NodePair) o;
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
                int hash = first.GetHashCode();
                hash = 31*hash + second.GetHashCode();
                return hash;
            }
        }
        /// <summary>
        /// Lays out the inside of one component group. It puts individuals and family nodes in a
        /// row, lowers some family nodes below the row, fans out the edges that reach them, and
        /// adjusts the group's insets. With sortByPosition set, the row follows the YC values from
        /// the previous pass.
        /// </summary>
        internal class HCE: YCE
        {
            private bool sortByPosition;
            private UCE.HCE.DCE familyComparer;
            private IEE relativeCounts;
            private readonly UCE owner;

            internal HCE(UCE owner)
            {
                this.owner = owner;
                sortByPosition = false;
                relativeCounts = TJC.L();
                familyComparer = new DCE(this, relativeCounts, this.owner.familyInDegrees);
            }
            public virtual bool S()
            {
                return sortByPosition;
            }

            public virtual void S(bool value)
            {
                sortByPosition = value;
            }

            public virtual bool RF(FZE graph)
            {
                return true;
            }

            public virtual void PF(FZE graph)
            {
                if (graph.BS == 1)
                {
                    return;
                }
                // A one-individual, one-family group with both FE counts below 2 puts the family
                // offsetForFamilyNodes below the individual. It also makes the bottom inset
                // negative by that offset plus the family height, so the group box does not grow
                // around the family.
                if (graph.BS == 2 && owner.partnerlessBelow && owner.familyOutDegrees.J(graph.TS) < 2
                    && owner.familyOutDegrees.J(graph.KS) < 2)
                {
                    KSE single = null;
                    KSE singleFamily = null;
                    for (REE nodes = graph.IS(); nodes.O; nodes.G())
                    {
                        KSE node = nodes.RE;
                        if (UCE.WE.Equals(graph.RE(UCE.GE).Q(node)))
                        {
                            singleFamily = node;
                        }
                        else
                        {
                            single = node;
                        }
                    }
                    if (single != null && singleFamily != null)
                    {
                        FQE singleLayout = graph.IC(single);
                        FQE familyLayout = graph.IC(singleFamily);
                        singleLayout.I(-singleLayout.F / 2d, 0d);
                        familyLayout.I(-familyLayout.F / 2d, singleLayout.V + owner.offsetForFamilyNodes);
                        for (YBE edges = singleFamily.DE(); edges.O; edges.G())
                        {
                            NQE path = graph.ZC(edges.PE);
                            path.V();
                            path.I = new RY(0d, 0d);
                            path.Z = new RY(0d, 0d);
                        }
                        MY oldInsets = (MY) owner.groupInsetsMap.Q(single);
                        MY newInsets = new MY(oldInsets.S, oldInsets.P, -owner.offsetForFamilyNodes - graph.IC(singleFamily).V, oldInsets.T);
                        owner.groupInsetsMap.H(single, newInsets);
                        return;
                    }
                }
                VSE order = new VSE();
                if (sortByPosition)
                {
                    // Second-pass order: all nodes sorted by their YC value from the first pass.
                    order.D((JU) graph.IS());
                    order.XE(new JCE(this, graph));
                }
                else
                {
                    VSE individuals = new VSE();
                    VSE families = new VSE();
                    for (REE nodes = graph.IS(); nodes.O; nodes.G())
                    {
                        KSE node = nodes.RE;
                        if (UCE.WE.Equals(graph.RE(UCE.GE).Q(node)))
                        {
                            families.M((object) node);
                        }
                        else
                        {
                            individuals.M((object) node);
                        }
                    }
                    KSE start = null;
                    int maxFamilies = 0;
                    // Starts from the individual with the most YE entries; the strict > keeps the
                    // first one found when there is a tie.
                    for (int i = 0; i < individuals.Count; i++)
                    {
                        KSE candidate = (KSE) individuals.NS(i);
                        if (candidate.YE().CE > maxFamilies)
                        {
                            maxFamilies = candidate.YE().CE;
                            start = candidate;
                        }
                    }
                    individuals.Remove(start);
                    order.M((object) start);
                    ArrangeFamilies(individuals, families, order, start);
                }
                VSE familyNodes = new VSE();
                VSE individualNodes = new VSE();
                IES familyIndices = new IES();
                int x = 0;
                double maxHeight = 0d;
                double minHeight = double.MaxValue;
                for (int i = 0; i < order.Count; i++)
                {
                    KSE node = (KSE) order.NS(i);
                    FQE layout = graph.IC(node);
                    if (UCE.WE.Equals(graph.RE(UCE.GE).Q(node)))
                    {
                        familyNodes.M((object) node);
                        familyIndices.M((object) i);
                        // x is the running left edge, truncated to int. For example, with spacing
                        // 30, a family node 10 wide is placed 10 in from x and x moves on by 30,
                        // while an individual 40 wide sits at x and moves x by 40.
                        layout.I(x + Math.Max((owner.spacingBetweenFamilyMembers - layout.F) / 2d, layout.F / 4d), -layout.V / 2d);
                        x = (int) (x + Math.Max(layout.F * 1.5, owner.spacingBetweenFamilyMembers));
                    }
                    else
                    {
                        individualNodes.M((object) node);
                        minHeight = Math.Min(layout.V, minHeight);
                        maxHeight = Math.Max(layout.V, maxHeight);
                        layout.I(x, -layout.V / 2d);
                        x = (int) (x + layout.F);
                    }
                }
                // Alignment 1 lines up the bottoms at minHeight / 2 and -1 lines up the tops at
                // -minHeight / 2. For example, with minHeight 20, a 40-high individual gets -30
                // under 1, and every individual gets -10 under -1.
                if (owner.alignment != 0)
                {
                    for (int i = 0; i < individualNodes.Count; i++)
                    {
                        FQE layout = graph.IC(individualNodes.NS(i));
                        if (owner.alignment == 1)
                        {
                            layout.I(layout.R, -(layout.V - minHeight / 2d));
                        }
                        else
                        {
                            layout.I(layout.R, -minHeight / 2d);
                        }
                    }
                }
                int[] lowered = new int[order.Count];
                int previousIndex = -2;
                for (int i = 0; i < familyNodes.Count; i++)
                {
                    KSE family = (KSE) familyNodes.NS(i);
                    bool below = false;
                    int index = MAC.P((IConvertible) familyIndices.NS(i));
                    if (owner.familyNodesAlwaysBelow)
                    {
                        below = true;
                    }
                    else if (previousIndex == index - 1 && lowered[previousIndex] == 0)
                    {
                        below = true;
                    }
                    else
                    {
                        for (REE parents = family.UE(); parents.O; parents.G())
                        {
                            int distance = order.IndexOf(parents.RE) - index;
                            // A parent more than two places away would leave a long edge crossing
                            // the row, so the family is lowered.
                            if (Math.Abs(distance) > 2)
                            {
                                below = true;
                                break;
                            }
                        }
                    }
                    if (below)
                    {
                        lowered[index] = 1;
                    }
                    else
                    {
                        // An inline family loses its bends and its edges join at the node centers,
                        // or at the parent's horizontal center when aligned. It then leaves
                        // familyNodes, and i is stepped back, so the later passes see only lowered
                        // families.
                        RY origin = new RY(0d, 0d);
                        for (YBE edges = family.DE(); edges.O; edges.G())
                        {
                            ABE edge = edges.PE;
                            NQE path = graph.ZC(edge);
                            path.V();
                            if (owner.alignment != 0)
                            {
                                FQE parentLayout = graph.IC(edge.O);
                                graph.GN(edge, new RY(parentLayout.R + parentLayout.F / 2d, 0d));
                            }
                            else
                            {
                                path.I = origin;
                            }
                            path.Z = origin;
                        }
                        familyNodes.CS(i);
                        familyIndices.CS(i);
                        i--;
                    }
                    previousIndex = index;
                }
                // lineY is the row's lower reference: maxHeight / 2 when centered, minHeight / 2
                // when bottoms are aligned, and maxHeight - minHeight / 2 when tops are aligned.
                double lineY = maxHeight / 2d;
                if (owner.alignment == 1)
                {
                    lineY = minHeight / 2d;
                }
                else if (owner.alignment == -1)
                {
                    lineY = maxHeight - minHeight / 2d;
                }
                double lowestY = lineY;
                for (int i = 0; i < familyNodes.Count; i++)
                {
                    KSE family = (KSE) familyNodes.NS(i);
                    int index = MAC.P((IConvertible) familyIndices.NS(i));
                    // level is the largest count of lowered entries between the family and a
                    // parent, both ends included, so it is at least 1. For example, with offset
                    // 10, family height 10, lineY 20 and level 2, y = 20 + 10 + 20 = 50.
                    int level = 0;
                    for (REE parents = family.UE(); parents.O; parents.G())
                    {
                        int parentIndex = order.IndexOf(parents.RE);
                        int from = Math.Min(index, parentIndex);
                        int to = Math.Max(index, parentIndex);
                        int count = 0;
                        for (int j = from; j <= to; j++)
                        {
                            count += lowered[j];
                        }
                        level = Math.Max(count, level);
                    }
                    FQE layout = graph.IC(family);
                    double y = lineY + owner.offsetForFamilyNodes + (layout.V + owner.offsetForFamilyNodes) * (level - 1);
                    layout.I(layout.R, y);
                    lowestY = Math.Max(lowestY, y + layout.V);
                }
                for (int i = 0; i < individualNodes.Count; i++)
                {
                    KSE individual = (KSE) individualNodes.NS(i);
                    int index = order.IndexOf(individual);
                    int count = 0;
                    UBE loweredEdges = new UBE();
                    for (YBE edges = individual.JE(); edges.O; edges.G())
                    {
                        ABE edge = edges.PE;
                        int familyIndex = order.IndexOf(edge.G);
                        if (lowered[familyIndex] > 0)
                        {
                            loweredEdges.M((object) edge);
                            count++;
                        }
                    }
                    if (count > 0)
                    {
                        FQE layout = graph.IC(individual);
                        // Edges to lowered families leave the individual at evenly spaced points
                        // step apart. Offsets to the right are shifted down by twice the order
                        // size so they sort after those to the left. For example, with width 40,
                        // count 2, Count 5 and offsets -1 and +1, which become -1 and -9, the left
                        // family's edge starts 13.3 in and the right family's 26.7 in.
                        double step = layout.F / (count + 1);
                        int[] offsets = new int[loweredEdges.Count];
                        double[] positions = new double[loweredEdges.Count];
                        for (int j = 0; j < loweredEdges.Count; j++)
                        {
                            offsets[j] = order.IndexOf(((ABE) loweredEdges.NS(j)).G) - index;
                            if (offsets[j] > 0)
                            {
                                offsets[j] -= order.Count * 2;
                            }
                            positions[j] = step;
                            for (int k = 0; k < j; k++)
                            {
                                if (offsets[j] <= offsets[k])
                                {
                                    positions[j] += step;
                                }
                                else
                                {
                                    positions[k] += step;
                                }
                            }
                        }
                        for (int j = 0; j < loweredEdges.Count; j++)
                        {
                            ABE edge = (ABE) loweredEdges.NS(j);
                            NQE path = graph.ZC(edge);
                            path.V();
                            path.Z = new RY(0d, 0d);
                            double position = positions[j];
                            FQE targetLayout = graph.IC(edge.G);
                            double targetY = targetLayout.K + targetLayout.V / 2d;
                            FQE sourceLayout = graph.IC(individual);
                            path.I = new RY(position - sourceLayout.F / 2d, 0d);
                            // Each lowered edge gets one bend straight below its start point, at
                            // the vertical center of its family node.
                            path.F(sourceLayout.R + position, targetY);
                        }
                    }
                }
                // The first individual's entry is the one GDE uses for the group, so only it is
                // replaced. Centered rows grow the top inset by the depth of the lowered families,
                // and bottom-aligned rows get a negative bottom inset of lineY - lowestY.
                MY insets = (MY) owner.groupInsetsMap.Q(individualNodes.NS(0));
                double topInset = insets.S;
                double bottomInset = insets.L;
                if (owner.alignment == 0)
                {
                    topInset = lowestY - lineY;
                }
                else if (owner.alignment == 1)
                {
                    bottomInset = lineY - lowestY;
                }
                owner.groupInsetsMap.H(individualNodes.NS(0), new MY(topInset, insets.P, bottomInset, insets.T));
            }
            /// <summary>
            /// Takes the individual's families that are not yet placed and sorts them by relative
            /// count, then by the stored family count. It inserts them into order according to
            /// sortingPolicy, places each family's unplaced partner beside it, and recurses from
            /// each new partner.
            /// </summary>
            private void ArrangeFamilies(VSE individuals, VSE families, VSE order, KSE individual)
            {
                VSE ownFamilies = new VSE();
                for (REE successors = individual.YE(); successors.O; successors.G())
                {
                    KSE family = successors.RE;
                    if (families.Remove(family))
                    {
                        int count = CountRelatives(family, individual, new VSE(individual));
                        this.relativeCounts.G(family, count);
                        ownFamilies.M((object) family);
                    }
                }
                ownFamilies.XE(this.familyComparer);
                OBE types = individual.H.RE(UCE.GE);
                bool appendAfter = false;
                // A lone family of the individual that is currently last in the order goes after
                // it, so the row grows to the right.
                if (ownFamilies.Count == 1 && order.IndexOf(individual) == order.Count - 1)
                {
                    appendAfter = true;
                }
                if (this.owner.sortingPolicy == 2 || this.owner.sortingPolicy == 4)
                {
                    for (int i = 0; i < ownFamilies.Count; i++)
                    {
                        // Policies 2 and 4 put families at the front or the back. For example,
                        // under policy 2 an XE individual gives false != true, so each family is
                        // put at index 0.
                        if (this.owner.sortingPolicy == 4 != UCE.XE.Equals(types.Q(individual)))
                        {
                            order.M(0, ownFamilies.NS(i));
                        }
                        else
                        {
                            order.M(ownFamilies.NS(i));
                        }
                    }
                }
                else if (this.owner.sortingPolicy != 0 && order.Count == 1 && ownFamilies.Count == 1)
                {
                    if (this.owner.sortingPolicy == 3 != UCE.XE.Equals(types.Q(individual)))
                    {
                        order.M(0, ownFamilies.NS(0));
                    }
                    else
                    {
                        order.M(ownFamilies.NS(0));
                    }
                }
                else
                {
                    // Families alternate around the individual, nearest first. Starting from [A],
                    // four families give [F2, F0, A, F1, F3]. after grows on every step because an
                    // insert at before also pushes A one place right.
                    int before = order.IndexOf(individual);
                    int after = order.IndexOf(individual) + 1;
                    for (int i = 0; i < ownFamilies.Count; i++, after++)
                    {
                        if (i % 2 != 0 || appendAfter)
                        {
                            order.M(after, ownFamilies.NS(i));
                        }
                        else
                        {
                            order.M(before, ownFamilies.NS(i));
                        }
                    }
                }
                VSE partners = new VSE();
                for (int i = 0; i < ownFamilies.Count; i++)
                {
                    bool hasPartner = false;
                    KSE family = (KSE) ownFamilies.NS(i);
                    KSE partner = null;
                    for (REE parents = family.UE(); parents.O; parents.G())
                    {
                        partner = parents.RE;
                        if (partner != individual)
                        {
                            hasPartner = true;
                            break;
                        }
                    }
                    // A partner that is not placed yet goes on the far side of the family. For
                    // example, [F0, A] with partner B becomes [B, F0, A].
                    if (individuals.Remove(partner))
                    {
                        partners.M((object) partner);
                        int familyIndex = order.IndexOf(family);
                        if (order.IndexOf(individual) > familyIndex)
                        {
                            order.M(order.IndexOf(family), (object) partner);
                        }
                        else
                        {
                            order.M(order.IndexOf(family) + 1, (object) partner);
                        }
                    }
                    else if (hasPartner)
                    {
                        // Both parents are already placed, so the family is moved to the largest
                        // index among its parents after its own removal, which is just in front of
                        // its rightmost parent.
                        int position = 0;
                        order.Remove(family);
                        for (REE parents = family.UE(); parents.O; parents.G())
                        {
                            position = Math.Max(order.IndexOf(parents.RE), position);
                        }
                        order.M(position, (object) family);
                    }
                }
                for (int i = 0; i < partners.Count; i++)
                {
                    ArrangeFamilies(individuals, families, order, (KSE) partners.NS(i));
                }
            }
            /// <summary>
            /// Counts this family plus every family reached through its other parents, recursively,
            /// with seenParents stopping repeats. For example, if co-parent B has one more family G
            /// with no further parents, the count is 2.
            /// </summary>
            private int CountRelatives(KSE family, KSE parent, VSE seenParents)
            {
                int count = 1;
                for (REE parents = family.UE(); parents.O; parents.G())
                {
                    KSE other = parents.RE;
                    if (other == parent || seenParents.IndexOf(other) != -1)
                    {
                        continue;
                    }
                    seenParents.M((object) other);
                    for (REE otherFamilies = other.YE(); otherFamilies.O; otherFamilies.G())
                    {
                        KSE next = otherFamilies.RE;
                        if (next != family)
                        {
                            count += CountRelatives(next, other, seenParents);
                        }
                    }
                }
                return count;
            }
            /// <summary>
            /// Orders families by their relativeCounts value and breaks ties with the
            /// familyInDegrees value, both read through J and compared with TLE.I.
            /// </summary>
            internal class DCE : IComparer
            {
                private OBE primaryKeys;
                private OBE secondaryKeys;
                private readonly UCE.HCE owner;
                internal DCE(UCE.HCE owner, OBE primaryKeys, OBE secondaryKeys)
                {
                    this.owner = owner;
                    this.primaryKeys = primaryKeys;
                    this.secondaryKeys = secondaryKeys;
                }
                public virtual int Compare(object o1, object o2)
                {
                    int result = TLE.I(primaryKeys.J(o1), primaryKeys.J(o2));
                    if (result != 0)
                    {
                        return result;
                    }
                    return TLE.I(secondaryKeys.J(o1), secondaryKeys.J(o2));
                }
            }
            /// <summary>
            /// Orders nodes by their YC value from the previous pass; HCE uses it when
            /// sortByPosition is set.
            /// </summary>
            internal class JCE : IComparer
            {
                private FZE graph;
                private readonly UCE.HCE owner;
                internal JCE(UCE.HCE owner, FZE graph)
                {
                    this.owner = owner;
                    this.graph = graph;
                }
                public virtual int Compare(object o1, object o2)
                {
                    return TLE.I(graph.YC((KSE) o1), graph.YC((KSE) o2));
                }
            }
        }
    }
}
