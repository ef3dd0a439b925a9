/*
 * Runs the group-aware steps of a layered layout over graph I, using a hierarchy object built in
 * the constructor for group lookups such as CM, PM and LB. Most methods first read BM
 * (hierarchy.G()) and do nothing, or return null or false, when it is false. Layer passes walk
 * each BSC layer's F list, read node data from P by its YC type, and then either hand the layers
 * to the hierarchy or rebuild them, as EC and ArrangeGroup do when constrained nodes collide with
 * a group's layer span. Several steps share state in pairs: Q and V through groupHider or R, DB
 * with FB and SB through hb and pendingRestores, and KB with AB through originalSources and
 * originalTargets. OC drops the hierarchy and restores the PFM.I value the constructor replaced,
 * so it has to be the last call.
 */
using System;
using System.Collections;
using System.Text;

namespace A
{
    public partial class ARC
    {
        /// <summary>
        /// Tolerance used in two places. IsDiagonal uses it when comparing the two coordinate
        /// differences, and ClipToBounds passes it to HZ.YM.
        /// </summary>
        private const double Epsilon = 0.001;

        /// <summary>
        /// Edges collected by DB, which also passes each one to graph.QC. DB clears the list before
        /// each scan. FB later walks it, calls I.XC on each edge and re-attaches both of the edge's
        /// ends to a border node of the source's group.
        /// </summary>
        internal readonly XGC hb;
        internal OFC I;
        internal CSC P;
        internal GCC U;
        /// <summary>
        /// Created only by Q when BM is false and used by V in that same mode, so V needs an
        /// earlier Q there.
        /// </summary>
        internal EFM R;
        /// <summary>
        /// Value the graph held under PFM.I when the constructor ran. A non-null value means the
        /// constructor replaced it with a GroupNodeProvider, and OC registers it again.
        /// </summary>
        internal GCC L;
        /// <summary>
        /// FRC records queued by FB. Each one remembers an edge, the endpoint the edge had and the
        /// border node that replaced it. SB replays them, and FB clears the list when it starts.
        /// </summary>
        private TGC pendingRestores;
        /// <summary>
        /// Set by Q when BM is true and released by V, which calls F on it and then nulls it, so a
        /// second V in a row does nothing.
        /// </summary>
        private OOM groupHider;
        /// <summary>
        /// Built once in the constructor and set to null by OC. BM, CM, PM, LB and every layer pass
        /// read it, so no BM-gated method may run after OC.
        /// </summary>
        private JUB hierarchy;
        private double spacing;
        /// <summary>
        /// Edge-to-node map. KB fills it with the node an edge's source was detached from when that
        /// source moved to a border node, and AB reads it to move the source back. originalTargets
        /// does the same for target ends.
        /// </summary>
        private readonly MCC originalSources;
        private readonly MCC originalTargets;
        /// <summary>
        /// Holds one two-element ADC array per group: index 0 is the constraint with the lowest LC
        /// among its leaves and index 1 the highest. EnsureLayerRange fills it on first use, and LC
        /// and AC also hand it to the hierarchy.
        /// </summary>
        private readonly JHM rangeCache;
        /// <summary>
        /// Constructed with 0L. The array overload of LC draws one U value per node from it when
        /// usePositions is false.
        /// </summary>
        private NDM random;
        /// <summary>
        /// Provider stored by HC and returned by SC. LC and AC pass it to the hierarchy's ordering
        /// call, so HC has to run first if a provider is wanted there.
        /// </summary>
        internal GCC Z;

        /// <summary>
        /// Builds the hierarchy from the same graph and item data it stores. It then captures any
        /// existing PFM.I registration in L before installing a GroupNodeProvider in its place.
        /// When nothing was registered, the graph is left as it was and OC has nothing to restore.
        /// </summary>
        internal ARC(OFC graph, CSC itemData, GCC constraintProvider)
        {
            hb = new XGC();
            pendingRestores = new TGC();
            random = new NDM(0L);
            I = graph;
            P = itemData;
            U = constraintProvider;
            hierarchy = new JUB(this, graph, itemData);
            rangeCache = new TSM();
            originalSources = DNM.U();
            originalTargets = DNM.U();
            L = graph.LC(PFM.I);
            if (L != null)
            {
                GCC adapter = new GroupNodeProvider(this);
                graph.EM(PFM.I, adapter);
            }
        }

        /// <summary>
        /// Gates the constraint-based steps: without the constructor's constraintProvider, UC and
        /// RC return null and EC does nothing.
        /// </summary>
        internal virtual bool J()
        {
            return U != null;
        }

        /// <summary>
        /// Works in one of two modes, chosen by BM. When BM is false it creates R and calls GL on
        /// the whole graph. When BM is true it gives a new OOM the agu node of each hierarchy group
        /// whose agu has a non-null T. HB and both titled VC overloads call V before their work and
        /// Q after it, so Q is expected to be the state they return to.
        /// </summary>
        public virtual void Q()
        {
            if (!BM)
            {
                R = new EFM();
                R.GL(I);
                return;
            }
            groupHider = new OOM(I);
            for (int i = 0; i < hierarchy.aha.get_Count(); i++)
            {
                ZUB group = (ZUB)hierarchy.aha.PB(i);
                if (group.agu != null && group.agu.T != null)
                {
                    groupHider.W(group.agu);
                }
            }
        }

        /// <summary>
        /// Counterpart of Q. When BM is false it calls PEC on R, which only Q creates. When BM is
        /// true it calls F on groupHider once and clears the field, making a repeated call a no-op.
        /// </summary>
        public virtual void V()
        {
            if (!BM)
            {
                R.PEC(I);
                return;
            }
            if (groupHider != null)
            {
                groupHider.F();
                groupHider = null;
            }
        }

        internal virtual void BC(BSC layers)
        {
            BC(layers, (OCC)null);
        }

        /// <summary>
        /// Hands the layers and optional marks to the hierarchy's G. EB passes the marks it has
        /// just set, while ArrangeGroup and RB call the marks-free overload after they have changed
        /// the layers.
        /// </summary>
        internal virtual void BC(BSC layers, OCC marks)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.G(layers, marks);
        }

        internal virtual void MC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.G(P);
        }

        /// <summary>
        /// EB and RB run this right after BC so the hierarchy sees both the layers and the item
        /// data.
        /// </summary>
        internal virtual void YC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.G(layers, P, hierarchy);
        }

        /// <summary>
        /// JB calls this once it has reassigned group membership on GRC.M layers.
        /// </summary>
        internal virtual void IC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.M(layers, P);
        }

        /// <summary>
        /// Builds one JZ value per group in groupInfo.PC from its CRC.O and CRC.W nodes, skipping
        /// layers of type GRC.I and GRC.P. It then writes that value onto the group's agu node with
        /// EY and UY. Each node feeds in a point whose x is VM, plus BY for CRC.W nodes, and whose
        /// y is GY. For example, a CRC.W node with VM 40 and BY 10 contributes x 50.
        /// </summary>
        internal virtual void PC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                if (layer.K == GRC.I || layer.K == GRC.P)
                {
                    continue;
                }
                for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    QHC data = P.P(node);
                    if (data.YC != CRC.O && data.YC != CRC.W)
                    {
                        continue;
                    }
                    double x = I.VM(node);
                    if (data.YC == CRC.W)
                    {
                        x += I.BY(node);
                    }
                    ZUB groupInfo = CM(data.J);
                    // A JZ left over from an earlier call is extended through Z rather than
                    // replaced, and a fresh one starts at the first point with two zero arguments.
                    if (groupInfo.PC != null)
                    {
                        groupInfo.PC.Z(x, I.GY(node));
                    }
                    else
                    {
                        groupInfo.PC = new JZ.ZZ(x, I.GY(node), 0d, 0d);
                    }
                    // On the group's LC layer, a CRC.O node adds a second point at y minus EC; on
                    // the HC layer it adds one at y plus UC. MB sets EC and UC, so MB must run
                    // first for these offsets to count. Example: GY 100 with EC 30 adds a point at
                    // y 70.
                    if (data.YC == CRC.O && groupInfo.LC == layer)
                    {
                        groupInfo.PC.Z(x, I.GY(node) - groupInfo.EC);
                    }
                    if (data.YC == CRC.O && groupInfo.HC == layer)
                    {
                        groupInfo.PC.Z(x, I.GY(node) + groupInfo.UC);
                    }
                }
            }
            // Each group in aha except the root writes back its JZ. EY receives PC.V and PC.BC,
            // and UY receives PC.J and PC.Q.
            QQ groups = hierarchy.aha.ZC();
            while (groups.S)
            {
                ZUB groupInfo = (ZUB)groups.D();
                if (groupInfo == hierarchy)
                {
                    continue;
                }
                I.EY(groupInfo.agu, groupInfo.PC.V, groupInfo.PC.BC);
                I.UY(groupInfo.agu, groupInfo.PC.J, groupInfo.PC.Q);
            }
        }

        /// <summary>
        /// Runs ArrangeGroup once per outermost group, then removes the layers left with an empty F
        /// list.
        /// </summary>
        internal virtual void EC(BSC layers)
        {
            if (!BM || !J())
            {
                return;
            }
            ABC topLevel = new ABC();
            // TopLevelCollector turns each leaf into its topmost ancestor, so a top group is
            // collected once for each leaf it holds and visited keeps only the first. A leaf
            // directly under the root is collected as itself and then skipped by LB.
            VisitLeaves((ZUB)hierarchy, (ARC.URC)new TopLevelCollector(this, topLevel));
            XHM visited = new JSM();
            QQ nodes = topLevel.ZC();
            while (nodes.S)
            {
                DBC node = (DBC)nodes.D();
                if (visited.Contains(node))
                {
                    continue;
                }
                visited.K(node);
                if (LB(node))
                {
                    ArrangeGroup(node, layers);
                }
            }
            // Counts down so that removing a layer does not shift the indices still to be visited.
            // For example, with empty layers 1 and 3 among 0..4, layer 3 goes first and then layer
            // 1.
            int index = layers.H();
            while (index-- > 0)
            {
                MSC layer = layers.U(index);
                if (layer.F.Q)
                {
                    layers.L(index);
                }
            }
        }

        /// <summary>
        /// Finds non-member nodes whose layer constraint falls inside the range spanned by the
        /// group's constrained leaves. If there are any, it moves the group's members, plus the
        /// leaves of outer groups holding those nodes, into new GRC.G layers placed around them. It
        /// then recurses into child groups. minLayer and maxLayer are the LC values of UC and RC,
        /// or 0 when the group has no such constraint.
        /// </summary>
        private void ArrangeGroup(DBC group, BSC layers)
        {
            ZUB groupInfo = CM(group);
            if (groupInfo == null)
            {
                return;
            }
            DBC parent = PM(group);
            ADC lowerRange = UC(group);
            int minLayer = lowerRange != null ? lowerRange.LC : 0;
            ADC upperRange = RC(group);
            int maxLayer = upperRange != null ? upperRange.LC : 0;
            int lastLayer = groupInfo.L.D;
            int firstLayer = groupInfo.agw.D;
            // One bucket per layer from firstLayer to lastLayer. A group spanning layers 3..6 gets
            // four buckets, with index 0 for layer 3.
            TGC[] memberLayers = new TGC[lastLayer - firstLayer + 1];
            // These start inverted so that, when no outer group is recorded, outerCount below
            // comes out as 0.
            int outerFirst = int.MaxValue;
            int outerLast = int.MinValue;
            ABC conflicting = new ABC();
            XHM conflictingSet = new JSM();
            ABC outerGroups = new ABC();
            XHM outerGroupSet = new JSM();
            for (int layerIndex = firstLayer; layerIndex < lastLayer + 1; layerIndex++)
            {
                memberLayers[layerIndex - firstLayer] = new TGC();
                MSC layer = layers.U(layerIndex);
                for (SCC cursor = layer.F.XB(); cursor.J; cursor.Q())
                {
                    DBC node = cursor.LC;
                    ADC constraint = P.P(node).H;
                    // EM is true when group is any ancestor of node, so descendants at every depth
                    // count as members.
                    if (EM(node, group))
                    {
                        memberLayers[layerIndex - firstLayer].K((object)node);
                        continue;
                    }
                    if (constraint == null)
                    {
                        continue;
                    }
                    int constrainedLayer = constraint.LC;
                    bool conflicts = false;
                    // A constraint strictly inside the range is a conflict. For example, with
                    // minLayer 2 and maxLayer 5, a node constrained to layer 3 conflicts.
                    if (minLayer < constrainedLayer && maxLayer > constrainedLayer)
                    {
                        conflicts = true;
                    }
                    else if (minLayer != maxLayer)
                    {
                        // At an end of the range, a node conflicts only if its parent's range
                        // reaches past that end. With minLayer 2, a node constrained to 2 whose
                        // parent's RC has LC 4 conflicts. When minLayer equals maxLayer, this end
                        // test is skipped.
                        DBC nodeParent = PM(node);
                        if (nodeParent != null)
                        {
                            if (minLayer == constrainedLayer)
                            {
                                ADC parentUpper = RC(nodeParent);
                                conflicts = conflicts | (parentUpper != null && parentUpper.LC > minLayer);
                            }
                            if (maxLayer == constrainedLayer)
                            {
                                ADC parentLower = UC(nodeParent);
                                conflicts = conflicts | (parentLower != null && parentLower.LC < maxLayer);
                            }
                        }
                    }
                    if (!conflicts || conflictingSet.Contains(node))
                    {
                        continue;
                    }
                    conflicting.K((object)node);
                    conflictingSet.K(node);
                    // The parent of each new conflicting node becomes an outer group, except when
                    // the parent is null, equals this group's parent or is already recorded.
                    // outerFirst and outerLast widen to cover that outer group's layer span.
                    DBC outer = PM(node);
                    if (outer == null || outer == parent || outerGroupSet.Contains(outer))
                    {
                        continue;
                    }
                    outerGroups.K((object)outer);
                    outerGroupSet.K(outer);
                    ZUB outerInfo = CM(outer);
                    if (outerInfo == null)
                    {
                        continue;
                    }
                    if (outerFirst > outerInfo.agw.D)
                    {
                        outerFirst = outerInfo.agw.D;
                    }
                    if (outerLast < outerInfo.L.D)
                    {
                        outerLast = outerInfo.L.D;
                    }
                }
            }

            // conflicting.Q is true for an empty list, so the rearrangement only runs when at
            // least one conflicting node was found.
            if (!conflicting.Q)
            {
                bool before = false;
                bool after = false;
                int beforeLimit = int.MinValue;
                int afterLimit = int.MaxValue;
                XHM memberSet = new JSM();
                // memberSet gathers the members of all buckets so that HasMoreMemberSuccessors can
                // test membership directly.
                for (int i = 0; i < memberLayers.Length; i++)
                {
                    memberSet.O(memberLayers[i]);
                }
                QQ nodes = conflicting.ZC();
                while (nodes.S)
                {
                    DBC node = (DBC)nodes.D();
                    DBC nodeParent = PM(node);
                    // Only conflicting nodes at the top level or sharing this group's parent
                    // decide where the members go. Nodes inside other groups move with those outer
                    // groups instead.
                    if (nodeParent != null && nodeParent != parent)
                    {
                        continue;
                    }
                    int layerIndex = P.P(node).K;
                    // A node with at least as many edges into members as out of them must precede
                    // the group, so beforeLimit keeps the highest such layer. The other nodes set
                    // afterLimit to the lowest of their layers.
                    if (HasMoreMemberSuccessors(memberSet, node))
                    {
                        before = true;
                        if (beforeLimit < layerIndex)
                        {
                            beforeLimit = layerIndex;
                        }
                    }
                    else
                    {
                        after = true;
                        if (afterLimit > layerIndex)
                        {
                            afterLimit = layerIndex;
                        }
                    }
                }

                // The outer span sets the bucket count. For example, outerFirst 1 and outerLast 4
                // give four buckets.
                int outerCount = outerFirst > outerLast ? 0 : outerLast - outerFirst + 1;
                TGC[] outerBefore = new TGC[outerCount];
                TGC[] outerAfter = new TGC[outerCount];
                for (int i = 0; i < outerCount; i++)
                {
                    outerBefore[i] = new TGC();
                    outerAfter[i] = new TGC();
                }
                QQ groups = outerGroups.ZC();
                while (groups.S)
                {
                    DBC outer = (DBC)groups.D();
                    // An outer group nested inside another collected outer group is skipped,
                    // because AddLeaves on the ancestor already reaches its leaves.
                    if (HasAncestorIn(outer, outerGroupSet))
                    {
                        continue;
                    }
                    // All leaves of an outer group go before or after together. The choice is made
                    // by counting their edges to nodes within this group's layer span.
                    if (HasMoreOuterSuccessors(YM(outer), firstLayer, lastLayer))
                    {
                        AddLeaves(outer, layers, outerBefore, outerFirst);
                    }
                    else
                    {
                        AddLeaves(outer, layers, outerAfter, outerFirst);
                    }
                }

                int insertAt;
                // When both kinds of node exist, the members start at the midpoint, rounded up.
                // For example, beforeLimit 3 with afterLimit 6 gives a sum of 9 and insertAt 5,
                // and 3 with 7 also gives 5.
                if (before && after)
                {
                    int sum = beforeLimit + afterLimit;
                    insertAt = sum % 2 == 0 ? sum / 2 : sum / 2 + 1;
                }
                else if (before)
                {
                    // Right after the last node that has to precede the group; for example,
                    // beforeLimit 4 gives 5.
                    insertAt = beforeLimit + 1;
                }
                else if (after)
                {
                    // At the layer of the earliest node that has to follow the group.
                    insertAt = afterLimit;
                }
                else
                {
                    // No node decided a side, so the members stay where they are and insertAt only
                    // places the outer-before buckets.
                    insertAt = firstLayer;
                }

                int next;
                if (before || after)
                {
                    // All members are detached from their old layers before any layer is created.
                    // This keeps firstLayer + i pointing at the original layers while this loop
                    // runs.
                    for (int i = 0; i < memberLayers.Length; i++)
                    {
                        if (memberLayers[i].Q)
                        {
                            continue;
                        }
                        MSC layer = layers.U(firstLayer + i);
                        for (JT member = memberLayers[i].TC(); member.J; member.Q())
                        {
                            layer.L((DBC)member.YC);
                        }
                    }
                    // Each non-empty bucket becomes one new GRC.G layer at insertAt, insertAt + 1
                    // and so on, in bucket order. Empty buckets create no layer, so next ends as
                    // insertAt plus the number of layers created.
                    next = 0;
                    for (int i = 0; i < memberLayers.Length; i++)
                    {
                        if (memberLayers[i].Q)
                        {
                            continue;
                        }
                        MSC newLayer = layers.R(GRC.G, insertAt + next);
                        for (JT member = memberLayers[i].TC(); member.J; member.Q())
                        {
                            newLayer.S((DBC)member.YC);
                        }
                        next++;
                    }
                    next += insertAt;
                }
                else
                {
                    // When no members moved, the outer-after leaves go into new layers just past
                    // the group's last layer.
                    next = lastLayer + 1;
                }

                // The outer-after buckets fill outerCount new layers starting at next. Unlike the
                // member buckets, an empty bucket still gets a layer here.
                for (int i = 0; i < outerCount; i++)
                {
                    MSC newLayer = layers.R(GRC.G, next + i);
                    for (JT member = outerAfter[i].TC(); member.J; member.Q())
                    {
                        newLayer.S((DBC)member.YC);
                    }
                }
                // The outer-before buckets get new layers at insertAt + i, created after the
                // member layers and the outer-after layers.
                for (int i = 0; i < outerCount; i++)
                {
                    MSC newLayer = layers.R(GRC.G, insertAt + i);
                    for (JT member = outerBefore[i].TC(); member.J; member.Q())
                    {
                        newLayer.S((DBC)member.YC);
                    }
                }
                // BC hands the rebuilt layers to the hierarchy before any child group is examined.
                BC(layers);
            }

            // Child groups are handled after this one whether or not anything moved, so nesting is
            // processed from the outside in.
            for (SCC children = IM(group).XB(); children.J; children.Q())
            {
                if (LB(children.LC))
                {
                    ArrangeGroup(children.LC, layers);
                }
            }
        }

        /// <summary>
        /// Counts edges from members at a layer index not above the node's as predecessors, and
        /// edges to members at an index not below it as successors. A tie returns true, so one edge
        /// of each kind places the node before the group.
        /// </summary>
        private bool HasMoreMemberSuccessors(XHM members, DBC node)
        {
            int predecessors = 0;
            int successors = 0;
            int layerIndex = P.P(node).K;
            for (VGC inEdges = node.WC(); inEdges.J; inEdges.Q())
            {
                DBC source = inEdges.EC.J;
                if (!members.Contains(source))
                {
                    continue;
                }
                if (P.P(source).K > layerIndex)
                {
                    continue;
                }
                predecessors++;
            }
            for (VGC outEdges = node.TC(); outEdges.J; outEdges.Q())
            {
                DBC target = outEdges.EC.Q;
                if (!members.Contains(target))
                {
                    continue;
                }
                if (P.P(target).K < layerIndex)
                {
                    continue;
                }
                successors++;
            }
            return predecessors <= successors;
        }

        /// <summary>
        /// Applies the same count to a whole set of leaves. Edges inside the set are ignored. A
        /// predecessor's other end must lie between firstLayer and the leaf's layer, and a
        /// successor's between the leaf's layer and lastLayer. A tie returns true.
        /// </summary>
        private bool HasMoreOuterSuccessors(ABC nodes, int firstLayer, int lastLayer)
        {
            int predecessors = 0;
            int successors = 0;
            XHM nodeSet = new JSM((VCB)nodes);
            for (SCC cursor = nodes.XB(); cursor.J; cursor.Q())
            {
                int layerIndex = P.P(cursor.LC).K;
                for (VGC inEdges = cursor.LC.WC(); inEdges.J; inEdges.Q())
                {
                    DBC source = inEdges.EC.J;
                    if (nodeSet.Contains(source))
                    {
                        continue;
                    }
                    int sourceLayer = P.P(source).K;
                    if (sourceLayer < firstLayer || sourceLayer > layerIndex)
                    {
                        continue;
                    }
                    predecessors++;
                }
                for (VGC outEdges = cursor.LC.TC(); outEdges.J; outEdges.Q())
                {
                    DBC target = outEdges.EC.Q;
                    if (nodeSet.Contains(target))
                    {
                        continue;
                    }
                    int targetLayer = P.P(target).K;
                    if (targetLayer > lastLayer || targetLayer < layerIndex)
                    {
                        continue;
                    }
                    successors++;
                }
            }
            return predecessors <= successors;
        }

        /// <summary>
        /// Recurses through nested groups. Each leaf is passed to L on the layer its K names and
        /// added to the bucket at K minus offset; for example, K 5 with offset 3 lands in bucket 2.
        /// The buckets must cover every leaf layer.
        /// </summary>
        private void AddLeaves(DBC group, BSC layers, TGC[] buckets, int offset)
        {
            for (SCC cursor = IM(group).XB(); cursor.J; cursor.Q())
            {
                DBC child = cursor.LC;
                if (LB(child))
                {
                    AddLeaves(child, layers, buckets, offset);
                    continue;
                }
                int layerIndex = this.P.P(child).K;
                layers.U(layerIndex).L(child);
                buckets[layerIndex - offset].K((object)child);
            }
        }

        /// <summary>
        /// The walk starts at the node's parent, so the node itself is never tested against groups.
        /// </summary>
        private bool HasAncestorIn(DBC node, XHM groups)
        {
            for (DBC ancestor = PM(node); ancestor != null; ancestor = PM(ancestor))
            {
                if (groups.Contains(ancestor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the constraint with the lowest LC among the group's leaves, at index 0 of the
        /// cached pair. It is null when J is false or when no leaf is constrained. RC returns index
        /// 1, the highest.
        /// </summary>
        internal virtual ADC UC(DBC group)
        {
            if (J())
            {
                EnsureLayerRange(group);
                return ((ADC[])rangeCache.K(group))[0];
            }
            return null;
        }

        internal virtual ADC RC(DBC group)
        {
            if (J())
            {
                EnsureLayerRange(group);
                return ((ADC[])rangeCache.K(group))[1];
            }
            return null;
        }

        /// <summary>
        /// Fills rangeCache for a group once. Nested groups are resolved first and merged in. Each
        /// leaf contributes its own H constraint or, when that is null, U.F(child) if it is an ADC.
        /// Example: leaves at LC 4 and 2 plus a child group ranging 1..3 give index 0 at LC 1 and
        /// index 1 at LC 4. A group with no constrained leaves caches {null, null}.
        /// </summary>
        private void EnsureLayerRange(DBC group)
        {
            if (rangeCache.F(group))
            {
                return;
            }
            ADC[] range = new ADC[2];
            for (SCC cursor = IM(group).XB(); cursor.J; cursor.Q())
            {
                DBC child = cursor.LC;
                if (LB(child))
                {
                    EnsureLayerRange(child);
                    ADC[] childRange = (ADC[])rangeCache.K(child);
                    if (childRange[0] != null && (range[0] == null || range[0].LC > childRange[0].LC))
                    {
                        range[0] = childRange[0];
                    }
                    if (childRange[1] != null && (range[1] == null || range[1].LC < childRange[1].LC))
                    {
                        range[1] = childRange[1];
                    }
                    continue;
                }
                // U is read only on this path, which UC and RC reach after checking J, so it is
                // set whenever this line runs.
                ADC constraint = P.P(child).H;
                if (constraint == null)
                {
                    constraint = U.F(child) as ADC;
                }
                if (constraint == null)
                {
                    continue;
                }
                if (range[0] == null || range[0].LC > constraint.LC)
                {
                    range[0] = constraint;
                }
                if (range[1] == null || range[1].LC < constraint.LC)
                {
                    range[1] = constraint;
                }
            }
            rangeCache.O(group, range);
        }

        /// <summary>
        /// Records each node's index in its layer in order[node.Z], then runs the hierarchy's three
        /// ordering calls for each layer in the root's span. FC resets Z on groups first, and ZC
        /// runs at the end. The order array is sized by I.CB, so each node's Z must be below that
        /// count.
        /// </summary>
        internal virtual void LC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            float[] order = new float[I.CB];
            FC(0, layers.H());
            // With no first or last layer on the root there is nothing to order, though FC has
            // already run.
            if (hierarchy.agw == null || hierarchy.L == null)
            {
                return;
            }
            int first = hierarchy.agw.D;
            int last = hierarchy.L.D;
            for (int i = first; i <= last; i++)
            {
                TGC list = layers.U(i).F;
                int position = 0;
                for (WCC cell = list.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    order[node.Z] = position;
                    position++;
                }
                hierarchy.G(i, order, SC(), P, true);
                hierarchy.G(i, true, rangeCache);
                ((ZUB)hierarchy).G(i, list.UC);
            }
            ZC();
        }

        internal virtual void HC(GCC provider)
        {
            Z = provider;
        }

        internal virtual GCC SC()
        {
            return Z;
        }

        internal virtual void DC(int layer)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.M(layer);
        }

        /// <summary>
        /// Like the BSC overload, but the per-node values come from positions when usePositions is
        /// true and from random otherwise. After each layer is ordered, its new indices are written
        /// back into positions.
        /// </summary>
        internal virtual void LC(TGC[] layerLists, int[] positions, bool usePositions)
        {
            if (!BM)
            {
                return;
            }
            GCC provider = SC();
            float[] values = new float[I.CB];
            if (usePositions)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = positions[i];
                }
            }
            else
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = random.U();
                }
            }
            FC(0, layerLists.Length);
            int first = hierarchy.agw.D;
            int last = hierarchy.L.D;
            for (int i = first; i <= last; i++)
            {
                TGC layer = layerLists[i];
                hierarchy.G(i, values, provider, P, true);
                hierarchy.G(i, true, rangeCache);
                ((ZUB)hierarchy).G(i, layer.UC);
                WritePositions(layer, positions);
            }
            ZC();
        }

        /// <summary>
        /// Sets Z to -1 on each group whose agw..L span lies within firstLayer..lastLayer, with
        /// both ends inclusive. Groups lacking agw or L keep their Z. Example: with bounds 0..5, a
        /// span of 2..4 is reset but 2..6 is not.
        /// </summary>
        internal virtual void FC(int firstLayer, int lastLayer)
        {
            if (!BM)
            {
                return;
            }
            ZCB groups = hierarchy.aha;
            for (int i = groups.get_Count() - 1; i >= 0; i--)
            {
                ZUB groupInfo = (ZUB)groups.PB(i);
                if (groupInfo.agw == null || groupInfo.L == null)
                {
                    continue;
                }
                if (groupInfo.agw.D < firstLayer || groupInfo.L.D > lastLayer)
                {
                    continue;
                }
                groupInfo.Z = -1;
            }
        }

        /// <summary>
        /// Writes each node's index in the list into positions[node.Z], starting with 0 for the
        /// first node.
        /// </summary>
        private void WritePositions(TGC layer, int[] positions)
        {
            if (!BM)
            {
                return;
            }
            int position = 0;
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC)cell.R;
                positions[node.Z] = position;
                position++;
            }
        }

        /// <summary>
        /// Single-layer form of the LC loop body, with the values and the flag supplied by the
        /// caller.
        /// </summary>
        internal virtual void AC(TGC layer, int index, float[] values, int[] positions, bool flag)
        {
            if (!BM)
            {
                return;
            }
            GCC provider = SC();
            hierarchy.G(index, values, provider, P, flag);
            hierarchy.G(index, flag, rangeCache);
            ((ZUB)hierarchy).G(index, layer.UC);
            WritePositions(layer, positions);
        }

        internal virtual void KC()
        {
            if (!BM)
            {
                return;
            }
            hierarchy.I();
        }

        /// <summary>
        /// Drops the hierarchy and re-registers the saved PFM.I value. After this, BM would
        /// dereference null, so no BM-gated method may follow.
        /// </summary>
        internal virtual void OC()
        {
            hierarchy = null;
            if (L != null)
            {
                I.EM(PFM.I, L);
            }
        }

        /// <summary>
        /// For each node that QB accepts, passes node.AC to I.NC while SC is positive and node.FC
        /// while DC is positive. Each loop ends only if every I.NC call lowers the count it tests.
        /// </summary>
        internal virtual void NC()
        {
            if (!BM)
            {
                return;
            }
            SCC cursor = I.AB();
            while (cursor.J)
            {
                DBC node = cursor.LC;
                if (QB(node))
                {
                    while (node.SC > 0)
                    {
                        I.NC(node.AC);
                    }
                    while (node.DC > 0)
                    {
                        I.NC(node.FC);
                    }
                }
                cursor.Q();
            }
        }

        /// <summary>
        /// Chains CRC.O nodes that share one data.F key across layers in index order, and does the
        /// same for CRC.W nodes. factory.EB is called for each consecutive pair unless
        /// previous.XC(node) already returns an edge. Example: CRC.O nodes with the same key in
        /// layers 1, 2 and 4 give EB(n1, n2) and EB(n2, n4).
        /// </summary>
        internal virtual void WC(BSC layers, VHC factory)
        {
            if (!BM)
            {
                return;
            }
            TSM lastBegin = new TSM();
            TSM lastEnd = new TSM();
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                ABC list = layer.F;
                for (WCC cell = list.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    QHC data = P.P(node);
                    if (data.YC == CRC.O)
                    {
                        object key = data.F;
                        DBC previous = (DBC)lastBegin.K(key);
                        if (previous != null && previous.XC(node) == null)
                        {
                            factory.EB(previous, node);
                        }
                        lastBegin.O(key, node);
                    }
                    if (data.YC == CRC.W)
                    {
                        object key = data.F;
                        DBC previous = (DBC)lastEnd.K(key);
                        if (previous != null && previous.XC(node) == null)
                        {
                            factory.EB(previous, node);
                        }
                        lastEnd.O(key, node);
                    }
                }
            }
        }

        /// <summary>
        /// ZC runs before the hierarchy receives the layers and the factory.
        /// </summary>
        internal virtual void TC(BSC layers, VHC factory)
        {
            if (!BM)
            {
                return;
            }
            ZC();
            hierarchy.G(layers, factory);
        }

        /// <summary>
        /// Calls P on the root and then on each group in aha. Unlike most methods here, it does not
        /// check BM.
        /// </summary>
        internal virtual void ZC()
        {
            hierarchy.P();
            QQ groups = hierarchy.aha.ZC();
            while (groups.S)
            {
                ZUB groupInfo = (ZUB)groups.D();
                groupInfo.P();
            }
        }

        internal virtual void JC(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                ABC list = layer.F;
                WCC cell = list.UC;
                while (cell != null)
                {
                    DBC node = (DBC)cell.R;
                    if (QB(node))
                    {
                        list.NC(cell);
                    }
                    cell = cell.P();
                }
                layer.O(list);
            }
            hierarchy.M(P);
            SCC cursor = I.AB();
            while (cursor.J)
            {
                DBC node = cursor.LC;
                if (QB(node))
                {
                    I.OC(node);
                }
                cursor.Q();
            }
        }

        /// <summary>
        /// Writes the XC text of each node to the console, each followed by a space, then ends the
        /// line.
        /// </summary>
        internal virtual void QC(ABC nodes)
        {
            for (SCC cursor = nodes.XB(); cursor.J; cursor.Q())
            {
                Console.Out.Write(XC(cursor.LC) + " ");
            }
            Console.Out.WriteLine();
        }

        /// <summary>
        /// Returns "&lt;null&gt;" for a null node. Otherwise it uses the PFM.G provider's value for
        /// the node, falling back to node.ToString() when that value is null.
        /// </summary>
        internal virtual string XC(DBC node)
        {
            GCC names = I.LC(PFM.G);
            if (node == null)
            {
                return "<null>";
            }
            if (names.F(node) == null)
            {
                return node.ToString();
            }
            return names.F(node).ToString();
        }

        /// <summary>
        /// V runs before the text is built and Q after, so the state Q sets up is back in place on
        /// return.
        /// </summary>
        internal virtual string VC(BSC layers, string title)
        {
            V();
            StringBuilder builder = new StringBuilder();
            builder.Append(title + "\n");
            for (int i = 0; i < layers.H(); i++)
            {
                builder.Append(VC(layers.U(i)));
                builder.Append('\n');
            }
            Q();
            return builder.ToString();
        }

        internal virtual string VC(TGC[] layerLists, string title)
        {
            V();
            StringBuilder builder = new StringBuilder();
            builder.Append(title + "\n");
            for (int i = 0; i < layerLists.Length; i++)
            {
                builder.Append(VC(layerLists[i]));
                builder.Append('\n');
            }
            Q();
            return builder.ToString();
        }

        internal virtual string VC(TGC layer)
        {
            StringBuilder builder = new StringBuilder();
            for (JT cursor = layer.TC(); cursor.J; cursor.Q())
            {
                DBC node = (DBC)cursor.YC;
                QHC data = P.P(node);
                builder.Append(VC(node, data) + "  ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Starts with the layer's K cast to sbyte, followed by each node's text and two spaces.
        /// </summary>
        internal virtual string VC(MSC layer)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("TYPE=" + (sbyte)layer.K + ": ");
            for (SCC cursor = layer.F.XB(); cursor.J; cursor.Q())
            {
                DBC node = cursor.LC;
                QHC data = P.P(node);
                builder.Append(VC(node, data) + "  ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns an empty string when no PFM.G provider exists. Otherwise the text starts as
        /// ?(node)[label], where the label stays ? unless the node's hierarchy entry has an agu.
        /// Type 0 becomes N(name)[label], and types 12 and 13 become BEGIN(...) and END(...),
        /// naming the node returned by the border data's get_F.
        /// </summary>
        internal virtual string VC(DBC node, QHC data)
        {
            GCC names = I.LC(PFM.G);
            if (names == null)
            {
                return string.Empty;
            }
            string text = "?(" + node.ToString() + ")";
            ZUB groupInfo = hierarchy.G((object)node);
            object groupName = "?";
            if (groupInfo != null && groupInfo.agu != null)
            {
                groupName = names.F(groupInfo.agu);
            }
            text = text + "[" + groupName + "]";
            sbyte type = (sbyte)data.YC;
            if (type == 0)
            {
                text = "N(" + names.F(node) + ")[" + groupName + "]";
            }
            else if (type == 12)
            {
                ZHC.RLC border = (ZHC.RLC)(object)data;
                text = "BEGIN(" + names.F(border.get_F()) + ")";
            }
            else if (type == 13)
            {
                ZHC.RLC border = (ZHC.RLC)(object)data;
                text = "END(" + names.F(border.get_F()) + ")";
            }
            return text;
        }

        /// <summary>
        /// Concatenating with string.Empty turns a null label into an empty string.
        /// </summary>
        internal virtual string GB(DBC node)
        {
            GCC names = I.LC(PFM.G);
            return string.Concat(string.Empty, names.F(node));
        }

        /// <summary>
        /// Returns null when BM is false. Otherwise it returns VSM.G applied to the PFM.P
        /// provider's value for the group, or a TZ of four zeros when there is no provider or VSM.G
        /// gives null.
        /// </summary>
        internal virtual TZ CB(DBC group)
        {
            if (!BM)
            {
                return null;
            }
            TZ insets = null;
            GCC provider = I.LC(PFM.P);
            if (provider != null)
            {
                insets = VSM.G(provider.F(group));
            }
            if (insets == null)
            {
                insets = new TZ(0d, 0d, 0d, 0d);
            }
            return insets;
        }

        internal virtual void BB(ORB shapes, MSC layer, bool top, double distance)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.G(shapes, layer, top, distance);
        }

        /// <summary>
        /// For each CRC.O node in the layer whose group shapes.R accepts, sets the group's offsets
        /// from position, which is shapes.U of that group. On the top side this only happens on the
        /// group's LC layer; on the bottom side only on its HC layer. EC and UC feed the extra
        /// points PC adds on those layers. When shapes.D() is non-null, its L receives the group's
        /// shape R and L plus an offset: the inset G on top, the label U below.
        /// </summary>
        internal virtual void MB(ORB shapes, MSC layer, bool top, double distance)
        {
            if (!BM)
            {
                return;
            }
            WT border = shapes.D();
            for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
            {
                DBC node = (DBC)cell.R;
                QHC data = P.P(node);
                if (data.YC != CRC.O)
                {
                    continue;
                }
                ZUB groupInfo = CM(data.J);
                if (!shapes.R((object)groupInfo))
                {
                    continue;
                }
                double position = shapes.U((object)groupInfo);
                TZ insets = CB(groupInfo.agu);
                LNC labels = LNC.D(I, groupInfo.agu);
                if (top)
                {
                    if (groupInfo.LC != layer)
                    {
                        continue;
                    }
                    // For example, GY 100 with distance 10 and position 80 gives EC 30.
                    groupInfo.EC = I.GY(node) + distance - position;
                    groupInfo.FC = position;
                    if (border != null)
                    {
                        ORB.KRB shape = shapes.L((object)groupInfo);
                        border.L(shape.R, shape.L, position + insets.G);
                    }
                }
                else
                {
                    if (groupInfo.HC != layer)
                    {
                        continue;
                    }
                    // For example, position 200 with distance 10 and GY 180 gives AC 210 and UC
                    // 30.
                    groupInfo.AC = position + distance;
                    groupInfo.UC = position + distance - I.GY(node);
                    if (border != null)
                    {
                        ORB.KRB shape = shapes.L((object)groupInfo);
                        border.L(shape.R, shape.L, position + labels.U);
                    }
                }
            }
        }

        public virtual double YB
        {
            get
            {
                return spacing;
            }
            set
            {
                spacing = value;
            }
        }

        internal virtual void IB(BSC layers)
        {
            if (BM)
            {
                hierarchy.P(layers, P);
            }
        }

        internal virtual void PB(BSC layers)
        {
            if (BM)
            {
                hierarchy.G(layers, P);
            }
        }

        /// <summary>
        /// Marks every CRC.O and CRC.W node true before BC and YC see the marks. Afterwards it
        /// resets the mark to false for those whose layer K lies within their group's agw..L span.
        /// </summary>
        internal virtual void EB(BSC layers, OCC marks)
        {
            if (!BM)
            {
                return;
            }
            for (SCC cursor = I.AB(); cursor.J; cursor.Q())
            {
                DBC node = cursor.LC;
                QHC data = P.P(node);
                if (data.YC == CRC.O || data.YC == CRC.W)
                {
                    marks.Z(node, true);
                }
            }
            BC(layers, marks);
            YC(layers);
            for (SCC cursor = I.AB(); cursor.J; cursor.Q())
            {
                DBC node = cursor.LC;
                QHC data = P.P(node);
                if (data.YC != CRC.O && data.YC != CRC.W)
                {
                    continue;
                }
                ZUB groupInfo = CM(data.J);
                if (groupInfo.agw == null || groupInfo.L == null)
                {
                    continue;
                }
                // Only nodes outside their group's span stay marked. For example, a group spanning
                // 2..5 keeps a node at K 6 marked but unmarks one at K 4.
                if (groupInfo.agw.D <= data.K && groupInfo.L.D >= data.K)
                {
                    marks.Z(node, false);
                }
            }
        }

        public virtual void UB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.G(layers);
        }

        /// <summary>
        /// For each CRC.L or CRC.H node, clears its border data with I(null) and registers it under
        /// the root. It then rebuilds with BC and YC.
        /// </summary>
        public virtual void RB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (SCC cursor = I.AB(); cursor.J; cursor.Q())
            {
                DBC node = cursor.LC;
                QHC data = P.P(node);
                if (data.YC == CRC.L || data.YC == CRC.H)
                {
                    ZHC.GLC borderData = (ZHC.GLC)(object)data;
                    borderData.I(null);
                    hierarchy.G(node, (ZUB)hierarchy);
                }
            }
            BC(layers);
            YC(layers);
        }

        /// <summary>
        /// True when the hierarchy's agz has an entry for the node. GroupNodeProvider, EC,
        /// ArrangeGroup, AddLeaves, HB and XB use it to tell groups apart from leaves.
        /// </summary>
        public virtual bool LB(DBC node)
        {
            if (!BM)
            {
                return false;
            }
            return hierarchy.agz.F(node) != null;
        }

        /// <summary>
        /// Replaces each edge end that sits on a group (per LB) with a dummy inside that group. The
        /// dummy's layer is chosen from the end's constraint and the other end's layers. The edge
        /// is then re-attached to the dummy and its end point set to SZ.I. V and Q bracket the
        /// rewiring, and each new dummy then gets leading and trailing space.
        /// </summary>
        internal virtual void HB(BSC layers, VHC factory)
        {
            if (!BM)
            {
                return;
            }
            V();
            JHM dummiesByKey = new TSM();
            ABC dummies = new ABC();
            for (VGC cursor = I.KB(); cursor.J; cursor.Q())
            {
                KGC edge = cursor.EC;
                XHC edgeData = P.I(edge);
                DBC source = edge.J;
                DBC target = edge.Q;

                if (LB(source))
                {
                    DBC sourceDummy = null;
                    object sourceKey = null;
                    if (edgeData.Z != null)
                    {
                        // DRC compares by value, so edges leaving the same group with equal Z
                        // values share one dummy. An edge with no Z value gets a dummy of its own.
                        sourceKey = new DRC(this, source, edgeData.Z);
                        sourceDummy = (DBC)dummiesByKey.K(sourceKey);
                    }
                    if (sourceDummy == null)
                    {
                        ZUB groupInfo = CM(source);
                        MSC firstLayer = groupInfo.agw;
                        MSC lastLayer = groupInfo.L;
                        QHC targetData = P.P(target);
                        if (targetData == null)
                        {
                            throw new InvalidOperationException("nodeData == null for node " + target);
                        }
                        // A source constraint counts only when it is present and its V is false.
                        // It is also passed to factory.NB for this end.
                        AWC sourceConstraint = edgeData.W != null && !edgeData.W.V ? edgeData.W : null;
                        if (sourceConstraint != null)
                        {
                            factory.NB(edge, true, AWC.EC(sourceConstraint.W));
                        }
                        MSC layer;
                        // T places the dummy on the group's first layer and Z on its last.
                        if (sourceConstraint != null && sourceConstraint.T)
                        {
                            layer = firstLayer;
                        }
                        else if (sourceConstraint != null && sourceConstraint.Z)
                        {
                            layer = lastLayer;
                        }
                        else if (LB(target))
                        {
                            ZUB targetInfo = CM(target);
                            // When target descends from source, or source descends from
                            // targetInfo.agu, the dummy takes the source group's last layer. An
                            // unconstrained end then gets an NB constraint built from (XKC)2.
                            if (EM(target, source) || EM(source, targetInfo.agu))
                            {
                                layer = lastLayer;
                                if (sourceConstraint == null)
                                {
                                    factory.NB(edge, true, AWC.EC((XKC)2));
                                }
                            }
                            else if (source == targetInfo.agu)
                            {
                                AWC targetConstraint = edgeData.J != null && !edgeData.J.V ? edgeData.J : null;
                                // The first layer is used unless both ends are constrained, the
                                // target's constraint has Z set, and the source's has J or Q set.
                                layer = sourceConstraint != null && targetConstraint != null && targetConstraint.Z && (sourceConstraint.J || sourceConstraint.Q) ? lastLayer : firstLayer;
                                if (sourceConstraint == null)
                                {
                                    factory.NB(edge, true, AWC.EC((XKC)2));
                                }
                            }
                            else if (firstLayer.D > targetInfo.L.D)
                            {
                                // With disjoint spans, a source group whose first layer comes
                                // after the target's last uses its own first layer, and one ending
                                // before the target starts uses its last.
                                layer = firstLayer;
                            }
                            else if (lastLayer.D < targetInfo.agw.D)
                            {
                                layer = lastLayer;
                            }
                            else
                            {
                                // Overlapping spans use the middle of the overlap, rounded down:
                                // source 2..8 and target 5..12 give from 5, to 8 and layer 6.
                                // After the two checks above, from can exceed to only if a group's
                                // first layer lies after its last, which is when the exception
                                // fires.
                                int from = Math.Max(firstLayer.D, targetInfo.agw.D);
                                int to = Math.Min(lastLayer.D, targetInfo.L.D);
                                if (to < from)
                                {
                                    throw new InvalidOperationException("huh?");
                                }
                                layer = layers.U((from + to) / 2);
                            }
                        }
                        else if (firstLayer.D > targetData.K)
                        {
                            // For a target that is not a group, its layer K outside the group's
                            // span is clamped to the nearer end. For example, span 3..7 with K 9
                            // gives layer 7.
                            layer = firstLayer;
                        }
                        else if (lastLayer.D < targetData.K)
                        {
                            layer = lastLayer;
                        }
                        else if (sourceConstraint != null || !EM(target, source))
                        {
                            // Inside the span, the target's own layer is used, unless the target
                            // descends from source and there is no source constraint.
                            layer = layers.U(targetData.K);
                        }
                        else
                        {
                            // In that nested case the last layer is used, NB adds a source-side
                            // constraint built from (XKC)2 and, when the target end has no
                            // constraint, a target-side one built from (XKC)1.
                            layer = lastLayer;
                            factory.NB(edge, true, AWC.EC((XKC)2));
                            AWC targetConstraint = edgeData.J != null && !edgeData.J.V ? edgeData.J : null;
                            if (targetConstraint == null)
                            {
                                factory.NB(edge, false, AWC.EC((XKC)1));
                            }
                        }
                        // The factory creates the dummy on the chosen layer. The dummy is stored
                        // under its key when there is one, kept for the spacing step below, and
                        // registered in the hierarchy under this group.
                        sourceDummy = factory.UB(source, groupInfo, layer, edge);
                        if (sourceKey != null)
                        {
                            dummiesByKey.O(sourceKey, sourceDummy);
                        }
                        dummies.K((object)sourceDummy);
                        hierarchy.G((object)sourceDummy, groupInfo);
                    }
                    // The edge's source point is read before re-attaching. PY then moves it onto
                    // the dummy, and the edge's own source point becomes SZ.I.
                    SZ sourcePoint = I.ZY(edge);
                    I.ZC(edge, sourceDummy, edge.Q);
                    I.PY(sourceDummy, sourcePoint);
                    I.WY(edge, SZ.I);
                }

                // Mirror of the source branch for a group target: first and last layers swap
                // roles, the NB side flag is false, and the (XKC)1 and (XKC)2 roles swap to match.
                if (LB(target))
                {
                    DBC targetDummy = null;
                    object targetKey = null;
                    if (edgeData.V != null)
                    {
                        targetKey = new DRC(this, target, edgeData.V);
                        targetDummy = (DBC)dummiesByKey.K(targetKey);
                    }
                    if (targetDummy == null)
                    {
                        ZUB groupInfo = CM(target);
                        MSC firstLayer = groupInfo.agw;
                        MSC lastLayer = groupInfo.L;
                        QHC sourceData = P.P(source);
                        if (sourceData == null)
                        {
                            throw new InvalidOperationException("nodeData == null for node " + source);
                        }
                        AWC targetConstraint = edgeData.J != null && !edgeData.J.V ? edgeData.J : null;
                        if (targetConstraint != null)
                        {
                            factory.NB(edge, false, AWC.EC(targetConstraint.W));
                        }
                        MSC layer;
                        if (targetConstraint != null && targetConstraint.T)
                        {
                            layer = firstLayer;
                        }
                        else if (targetConstraint != null && targetConstraint.Z)
                        {
                            layer = lastLayer;
                        }
                        else if (LB(source))
                        {
                            ZUB sourceInfo = CM(source);
                            if (EM(source, target) || EM(target, sourceInfo.agu))
                            {
                                layer = firstLayer;
                                if (targetConstraint == null)
                                {
                                    factory.NB(edge, false, AWC.EC((XKC)1));
                                }
                            }
                            else if (target == sourceInfo.agu)
                            {
                                AWC sourceConstraint = edgeData.W != null && !edgeData.W.V ? edgeData.W : null;
                                layer = sourceConstraint != null && targetConstraint != null && sourceConstraint.Z && (targetConstraint.J || targetConstraint.Q) ? lastLayer : firstLayer;
                                if (targetConstraint == null)
                                {
                                    factory.NB(edge, false, AWC.EC((XKC)1));
                                }
                            }
                            else if (firstLayer.D > sourceInfo.L.D)
                            {
                                layer = firstLayer;
                            }
                            else if (lastLayer.D < sourceInfo.agw.D)
                            {
                                layer = lastLayer;
                            }
                            else
                            {
                                int from = Math.Max(firstLayer.D, sourceInfo.agw.D);
                                int to = Math.Min(lastLayer.D, sourceInfo.L.D);
                                if (to < from)
                                {
                                    throw new InvalidOperationException("huh?");
                                }
                                layer = layers.U((from + to) / 2);
                            }
                        }
                        else if (firstLayer.D > sourceData.K)
                        {
                            layer = firstLayer;
                        }
                        else if (lastLayer.D < sourceData.K)
                        {
                            layer = lastLayer;
                        }
                        else if (targetConstraint != null || !EM(source, target))
                        {
                            layer = layers.U(sourceData.K);
                        }
                        else
                        {
                            layer = firstLayer;
                            AWC sourceConstraint = edgeData.W != null && !edgeData.W.V ? edgeData.W : null;
                            if (sourceConstraint == null)
                            {
                                factory.NB(edge, true, AWC.EC((XKC)2));
                            }
                            factory.NB(edge, false, AWC.EC((XKC)1));
                        }
                        targetDummy = factory.UB(target, groupInfo, layer, edge);
                        if (targetKey != null)
                        {
                            dummiesByKey.O(targetKey, targetDummy);
                        }
                        dummies.K((object)targetDummy);
                        hierarchy.G((object)targetDummy, groupInfo);
                    }
                    SZ targetPoint = I.JY(edge);
                    I.ZC(edge, edge.J, targetDummy);
                    I.PY(targetDummy, targetPoint);
                    I.TY(edge, SZ.I);
                }
            }
            // Pairs with the V at the start of the method.
            Q();
            LZ size = GetDummySize();
            if (size == null)
            {
                return;
            }
            // Each dummy gets half of the dummy size's G as both leading and trailing space; for
            // example, G 10 gives 5 on each side. Without a size provider, no spacing is set.
            double half = size.G * 0.5;
            OCC leadingSpace = (OCC)(object)I.LC(JPB.G);
            OCC trailingSpace = (OCC)(object)I.LC(JPB.M);
            for (SCC cursor = dummies.XB(); cursor.J; cursor.Q())
            {
                DBC dummy = cursor.LC;
                leadingSpace.J(dummy, half);
                trailingSpace.J(dummy, half);
            }
        }

        /// <summary>
        /// Returns the value the ZHC.D provider gives for graph I, or null when no such provider is
        /// registered.
        /// </summary>
        private LZ GetDummySize()
        {
            GCC provider = I.LC(ZHC.D);
            if (provider == null)
            {
                return null;
            }
            return (LZ)provider.F(I);
        }

        /// <summary>
        /// The leading and trailing checks differ only in the fixed side value passed to
        /// HasPortSide.
        /// </summary>
        private bool HasLeadingPortSide(DBC node, KGC edge, CSC data)
        {
            return HasPortSide(node, edge, data, (sbyte)8);
        }

        private bool HasTrailingPortSide(DBC node, KGC edge, CSC data)
        {
            return HasPortSide(node, edge, data, (sbyte)4);
        }

        /// <summary>
        /// Reads the constraint at the end the node occupies (W at the source, J at the target) and
        /// compares its W with side. When there is no constraint, the result is false.
        /// </summary>
        private bool HasPortSide(DBC node, KGC edge, CSC data, sbyte side)
        {
            bool atSource = node == edge.J;
            XHC edgeData = data.I(edge);
            AWC constraint = atSource ? edgeData.W : edgeData.J;
            if (constraint == null)
            {
                return false;
            }
            return (sbyte)constraint.W == side;
        }

        /// <summary>
        /// Takes the layer's first node when its type is CRC.O; otherwise it searches the layer for
        /// a node of this group with type 12. GetTrailingBorder does the same with the last node,
        /// CRC.W and type 13.
        /// </summary>
        private DBC GetLeadingBorder(DBC group, TGC layer, CSC data)
        {
            DBC first = (DBC)layer.V;
            if (data.P(first).YC == CRC.O)
            {
                return first;
            }
            return FindBorderNode(group, layer, data, (sbyte)12);
        }

        private DBC GetTrailingBorder(DBC group, TGC layer, CSC data)
        {
            DBC last = (DBC)layer.IC;
            if (data.P(last).YC == CRC.W)
            {
                return last;
            }
            return FindBorderNode(group, layer, data, (sbyte)13);
        }

        /// <summary>
        /// Returns the first DBC in the layer whose data has J equal to the group and whose type
        /// matches, skipping entries that are not DBC. It returns null when nothing matches.
        /// </summary>
        private DBC FindBorderNode(DBC group, TGC layer, CSC data, sbyte type)
        {
            for (WCC cell = layer.UC; cell != null; cell = cell.P())
            {
                if (!(cell.R is DBC))
                {
                    continue;
                }
                DBC node = (DBC)cell.R;
                QHC nodeData = data.P(node);
                if (nodeData.J != group)
                {
                    continue;
                }
                if ((sbyte)nodeData.YC != type)
                {
                    continue;
                }
                return node;
            }
            return null;
        }

        /// <summary>
        /// Replays the FRC records queued by FB. The list is not cleared here; FB's Clear is what
        /// starts a fresh set.
        /// </summary>
        internal virtual void SB()
        {
            if (!BM)
            {
                return;
            }
            for (JT cursor = pendingRestores.TC(); cursor.J; cursor.Q())
            {
                FRC restore = (FRC)cursor.YC;
                restore.G();
            }
        }

        /// <summary>
        /// Collects the edges whose two ends both have type CRC.Z and the same J, and whose W and J
        /// constraints are equal under != with J or Q set. Each such edge is added to hb and passed
        /// to graph.QC.
        /// </summary>
        internal virtual void DB(OFC graph, CSC data)
        {
            hb.Clear();
            for (VGC cursor = graph.KB(); cursor.J; cursor.Q())
            {
                KGC edge = cursor.EC;
                XHC edgeData = data.I(edge);
                QHC sourceData = data.P(edge.J);
                QHC targetData = data.P(edge.Q);
                AWC constraint = edgeData.W;
                if (sourceData.YC != CRC.Z || targetData.YC != sourceData.YC)
                {
                    continue;
                }
                if (sourceData.J != targetData.J || constraint == null || constraint != edgeData.J)
                {
                    continue;
                }
                if (constraint.J || constraint.Q)
                {
                    hb.K((object)edge);
                    graph.QC(edge);
                }
            }
        }

        /// <summary>
        /// The length is the larger of D and F from the edge's spacing data (15 without data),
        /// raised to the widest label's ZC. The result adds half the dummy size's G and the O
        /// distance (5 without data). Example: no data, no labels and a dummy G of 10 give 5 + 5 +
        /// 15 = 25.
        /// </summary>
        private double GetSelfLoopDistance(KGC edge)
        {
            JUC spacingData = P.I(edge).D;
            double length = spacingData != null ? Math.Max(spacingData.D, spacingData.F) : 15d;
            double labelSize = 0d;
            CKC[] labels = I.OM(edge);
            if (labels != null)
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    labelSize = Math.Max(labelSize, labels[i].U.ZC);
                }
            }
            double distance = spacingData != null ? spacingData.O : 5d;
            LZ size = GetDummySize();
            double half = size != null ? size.G * 0.5 : 0d;
            return half + distance + Math.Max(labelSize, length);
        }

        /// <summary>
        /// Uses D when the node is the edge's source and the edge is not reversed, or its target
        /// and the edge is reversed; otherwise F. Without spacing data the length is 0. Example: D
        /// 20, O 8 and dummy G 6 give 3 + 8 + 20 = 31.
        /// </summary>
        private double GetPortDistance(KGC edge, DBC node)
        {
            double length = 0d;
            JUC spacingData = P.I(edge).D;
            if (spacingData != null)
            {
                bool reversed = P.I(edge).MC;
                if ((edge.J == node && !reversed) || (edge.Q == node && reversed))
                {
                    length = spacingData.D;
                }
                else
                {
                    length = spacingData.F;
                }
            }
            double distance = spacingData != null ? spacingData.O : 5d;
            LZ size = GetDummySize();
            double half = size != null ? size.G * 0.5 : 0d;
            return half + distance + length;
        }

        /// <summary>
        /// Moves port-constrained edge ends onto group border nodes. The first loop handles the
        /// edges DB set aside: it calls I.XC on each, picks the leading or trailing border in the
        /// source's group layer, queues an FRC for each end and re-attaches both ends to that
        /// border. Ends left with HC 0 and V() 0 leave the graph, their layer and their group
        /// layer. Border spacing grows to fit, and router.M receives the edge.
        /// </summary>
        internal virtual void FB(BSC layers, FLB router)
        {
            if (!BM)
            {
                return;
            }
            pendingRestores.Clear();
            // These are the same leading and trailing space maps HB fills for dummies. Here they
            // only ever grow.
            OCC leadingSpace = (OCC)(object)I.LC(JPB.G);
            OCC trailingSpace = (OCC)(object)I.LC(JPB.M);
            for (VGC cursor = hb.WB(); cursor.J; cursor.Q())
            {
                KGC edge = cursor.EC;
                I.XC(edge);
                DBC source = edge.J;
                QHC sourceData = P.P(source);
                DBC target = edge.Q;
                QHC targetData = P.P(target);
                bool leading = HasLeadingPortSide(source, edge, P);
                DBC group = sourceData.F;
                ZUB groupInfo = CM(group);
                TGC groupLayer = groupInfo.G(sourceData.K);
                DBC border = leading ? GetLeadingBorder(group, groupLayer, P) : GetTrailingBorder(group, groupLayer, P);
                pendingRestores.K((object)new FRC(this, edge, source, border));
                pendingRestores.K((object)new FRC(this, edge, target, border));
                // Both ends move to one border only after the two FRC records have captured them.
                // This lets SB bring each end back separately.
                I.ZC(edge, border, border);
                MSC sourceLayer = layers.U(sourceData.K);
                // A source left with HC 0 and V() 0 goes to I.QC and is removed from its layer
                // list and its owner's group layer. The layer list is re-applied with O in either
                // case.
                if (source.HC == 0 && sourceData.V() == 0)
                {
                    I.QC(source);
                    sourceLayer.F.Remove(source);
                    ZUB ownerInfo = CM(sourceData.J);
                    IRB ownerLayer = ownerInfo.G(sourceData.K);
                    ownerLayer.Remove(source);
                }
                sourceLayer.O(sourceLayer.F);
                MSC targetLayer = layers.U(targetData.K);
                if (target.HC == 0 && targetData.V() == 0)
                {
                    I.QC(target);
                    targetLayer.F.Remove(target);
                    ZUB ownerInfo = CM(targetData.J);
                    IRB ownerLayer = ownerInfo.G(targetData.K);
                    ownerLayer.Remove(target);
                }
                targetLayer.O(targetLayer.F);
                // Border space becomes the larger of its current value and the loop distance, so
                // several loops on one border keep the widest.
                if (leading)
                {
                    double current = leadingSpace.O(border);
                    leadingSpace.J(border, Math.Max(current, GetSelfLoopDistance(edge)));
                }
                else
                {
                    double current = trailingSpace.O(border);
                    trailingSpace.J(border, Math.Max(current, GetSelfLoopDistance(edge)));
                }
                router.M(I, edge);
            }

            // Second pass over CRC.Z nodes. Each edge whose end at the node has a leading or
            // trailing side is moved to the matching border of the node's group layer, with a
            // restore record and spacing growth.
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                bool changed = false;
                for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    QHC data = P.P(node);
                    if (data.YC != CRC.Z)
                    {
                        continue;
                    }
                    ZHC.GLC connector = (ZHC.GLC)(object)data;
                    for (VGC edges = new XGC(node.NC()).WB(); edges.J; edges.Q())
                    {
                        KGC edge = edges.EC;
                        bool leading = HasLeadingPortSide(node, edge, P);
                        bool trailing = HasTrailingPortSide(node, edge, P);
                        if (!leading && !trailing)
                        {
                            continue;
                        }
                        DBC group = connector.F;
                        ZUB groupInfo = CM(group);
                        TGC groupLayer = groupInfo.G(connector.K);
                        DBC border = leading ? GetLeadingBorder(group, groupLayer, P) : GetTrailingBorder(group, groupLayer, P);
                        pendingRestores.K((object)new FRC(this, edge, node, border));
                        if (edge.J == node)
                        {
                            I.ZC(edge, border, edge.Q);
                        }
                        else
                        {
                            I.ZC(edge, edge.J, border);
                        }
                        if (leading)
                        {
                            double current = leadingSpace.O(border);
                            leadingSpace.J(border, Math.Max(current, GetPortDistance(edge, node)));
                        }
                        else
                        {
                            double current = trailingSpace.O(border);
                            trailingSpace.J(border, Math.Max(current, GetPortDistance(edge, node)));
                        }
                        // Once HC and V() are both 0, the node is dropped from the graph, its
                        // layer list and its owner's group layer. changed makes the layer list be
                        // re-applied after the layer is done.
                        if (node.HC == 0 && data.V() == 0)
                        {
                            I.QC(node);
                            layer.F.NC(cell);
                            changed = true;
                            ZUB ownerInfo = CM(connector.J);
                            IRB ownerLayer = ownerInfo.G(connector.K);
                            ownerLayer.Remove(node);
                        }
                    }
                    // Edges listed in data.Q get the same treatment. They are also registered on
                    // the border's data through R and removed from the connector through U, and
                    // the walk continues through edgeCell.P() afterwards.
                    for (WCC edgeCell = data.Q; edgeCell != null; edgeCell = edgeCell.P())
                    {
                        KGC edge = (KGC)edgeCell.R;
                        bool leading = HasLeadingPortSide(node, edge, P);
                        bool trailing = HasTrailingPortSide(node, edge, P);
                        if (!leading && !trailing)
                        {
                            continue;
                        }
                        DBC group = connector.F;
                        ZUB groupInfo = CM(group);
                        TGC groupLayer = groupInfo.G(connector.K);
                        DBC border = leading ? GetLeadingBorder(group, groupLayer, P) : GetTrailingBorder(group, groupLayer, P);
                        ZHC.GLC borderData = (ZHC.GLC)(object)P.P(border);
                        borderData.R(edge);
                        connector.U(edgeCell);
                        pendingRestores.K((object)new FRC(this, edge, node, border));
                        if (edge.J == node)
                        {
                            I.ZC(edge, border, edge.Q);
                        }
                        else
                        {
                            I.ZC(edge, edge.J, border);
                        }
                        if (leading)
                        {
                            double current = leadingSpace.O(border);
                            leadingSpace.J(border, Math.Max(current, GetPortDistance(edge, node)));
                        }
                        else
                        {
                            double current = trailingSpace.O(border);
                            trailingSpace.J(border, Math.Max(current, GetPortDistance(edge, node)));
                        }
                        if (node.HC == 0 && data.V() == 0)
                        {
                            I.QC(node);
                            layer.F.NC(cell);
                            changed = true;
                            ZUB ownerInfo = CM(connector.J);
                            IRB ownerLayer = ownerInfo.G(connector.K);
                            ownerLayer.Remove(node);
                        }
                    }
                }
                if (changed)
                {
                    layer.O(layer.F);
                }
            }
        }

        /// <summary>
        /// Reverses KB. For each edge with a recorded original source, the node is re-added through
        /// XC when EB reports false, gets the current source's XM through PY, and is re-attached,
        /// with the source point read beforehand put back through QY. Targets are handled the same
        /// way with XY.
        /// </summary>
        internal virtual void AB(OFC graph)
        {
            if (!BM)
            {
                return;
            }
            for (VGC cursor = graph.KB(); cursor.J; cursor.Q())
            {
                KGC edge = cursor.EC;
                DBC originalSource = (DBC)originalSources.F(edge);
                if (originalSource != null)
                {
                    if (!graph.EB(originalSource))
                    {
                        graph.XC(originalSource);
                    }
                    SZ sourcePoint = graph.ZY(edge);
                    graph.PY(originalSource, graph.XM(edge.J));
                    graph.ZC(edge, originalSource, edge.Q);
                    graph.QY(edge, sourcePoint);
                }
                DBC originalTarget = (DBC)originalTargets.F(edge);
                if (originalTarget != null)
                {
                    if (!graph.EB(originalTarget))
                    {
                        graph.XC(originalTarget);
                    }
                    SZ targetPoint = graph.JY(edge);
                    graph.PY(originalTarget, graph.XM(edge.Q));
                    graph.ZC(edge, edge.J, originalTarget);
                    graph.XY(edge, targetPoint);
                }
            }
        }

        /// <summary>
        /// Moves the edge ends on CRC.Z nodes that have a data.Q edge list onto the first or last
        /// node of the group's layer. It skips a node when its first edge leads into the same group
        /// or to a CRC.S or CRC.D node, has a T or Z constraint, or, when BC is not XUC.U, sits on
        /// the group's first layer with YC set or on its last layer without it.
        /// </summary>
        internal virtual void KB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                TGC groupLayer = null;
                bool removed = false;
                for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    QHC data = P.P(node);
                    if (data.YC != CRC.Z)
                    {
                        continue;
                    }
                    WCC edgeCell = data.Q;
                    if (edgeCell == null)
                    {
                        continue;
                    }
                    ZHC.YLC connector = (ZHC.YLC)(object)data;
                    ZUB groupInfo = CM(connector.get_J());
                    KGC edge = (KGC)edgeCell.R;
                    XHC edgeData = P.I(edge);
                    // Only the first edge in the list is tested; once it passes, every edge in the
                    // list is moved.
                    AWC constraint = edge.J == node ? edgeData.W : edgeData.J;
                    ZHC.GLC oppositeData = (ZHC.GLC)(object)P.P(edge.V(node));
                    if (oppositeData.J == groupInfo.agu || oppositeData.YC == CRC.S || oppositeData.YC == CRC.D)
                    {
                        continue;
                    }
                    if (constraint != null && (constraint.T || constraint.Z))
                    {
                        continue;
                    }
                    if (edgeData.BC != XUC.U)
                    {
                        if (groupInfo.agw.D == connector.get_K() && edgeData.YC)
                        {
                            continue;
                        }
                        if (groupInfo.L.D == connector.get_K() && !edgeData.YC)
                        {
                            continue;
                        }
                    }
                    // groupLayer is the group's list for the connector's layer K. Its first and
                    // last entries are the two candidate borders.
                    groupLayer = groupInfo.G(connector.get_K());
                    DBC first = (DBC)groupLayer.V;
                    DBC last = (DBC)groupLayer.IC;
                    ZHC.GLC firstData = (ZHC.GLC)(object)P.P(first);
                    ZHC.GLC lastData = (ZHC.GLC)(object)P.P(last);
                    for (; edgeCell != null; edgeCell = edgeCell.P())
                    {
                        edge = (KGC)edgeCell.R;
                        DBC opposite = edge.V(node);
                        ZHC.GLC otherData = (ZHC.GLC)(object)P.P(opposite);
                        DBC border;
                        ZHC.GLC borderData;
                        // W values choose the border. An opposite end whose W is below the first
                        // border's goes to first, one above the last border's goes to last, and
                        // one in between is placed by comparing it with the connector's own W.
                        // Example: first 0, last 9, connector 4: opposite 6 goes to first,
                        // opposite 2 to last.
                        if (otherData.W < firstData.W)
                        {
                            border = first;
                            borderData = firstData;
                        }
                        else if (otherData.W > lastData.W)
                        {
                            border = last;
                            borderData = lastData;
                        }
                        else if (connector.get_W() <= otherData.W)
                        {
                            border = first;
                            borderData = firstData;
                        }
                        else
                        {
                            border = last;
                            borderData = lastData;
                        }
                        // The edge is registered on the chosen border's data and taken off the
                        // connector, then its end is moved. The node it left is recorded for AB.
                        borderData.R(edge);
                        connector.U(edgeCell);
                        if (edge.J != node)
                        {
                            I.ZC(edge, edge.J, border);
                            originalTargets.T(edge, node);
                        }
                        else
                        {
                            I.ZC(edge, border, edge.Q);
                            originalSources.T(edge, node);
                        }
                    }
                    // A node left with HC 0 and V() 0 is passed to I.QC and removed from the layer
                    // list and the group layer.
                    if (node.HC == 0 && connector.V() == 0)
                    {
                        I.QC(node);
                        layer.F.NC(cell);
                        groupLayer.Remove(node);
                        removed = true;
                    }
                }
                // After a removal, the layer list is re-applied. groupLayer, the last group layer
                // this layer touched, then loses member cells whose node has a null T.
                if (removed)
                {
                    layer.O(layer.F);
                    for (WCC member = groupLayer.UC; member != null; member = member.P())
                    {
                        if (!(member.R is DBC))
                        {
                            continue;
                        }
                        DBC memberNode = (DBC)member.R;
                        if (memberNode.T != null)
                        {
                            continue;
                        }
                        groupLayer.NC(member);
                    }
                }
            }
            OB(layers);
        }

        /// <summary>
        /// Rebuilds the hierarchy's data with I(layers, P). It then gives the root each layer's
        /// first cell and re-applies that layer's list.
        /// </summary>
        internal virtual void OB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            hierarchy.I(layers, P);
            for (int i = 0; i < layers.H(); i++)
            {
                TGC list = layers.U(i).F;
                ((ZUB)hierarchy).G(i, list.UC);
                layers.U(i).O(list);
            }
        }

        /// <summary>
        /// Moves edge ends back to group nodes. For each CRC.Z node, in-edges have their path end
        /// clipped to the group bounds and their target set to the group's agu, and out-edges get
        /// that source with the path start clipped; the node then goes to I.OC. CRC.O and CRC.W
        /// nodes get the same treatment for every edge except those whose BC is XUC.L, without the
        /// OC call.
        /// </summary>
        internal virtual void NB()
        {
            if (!BM)
            {
                return;
            }
            SCC cursor = I.AB();
            while (cursor.J)
            {
                DBC node = cursor.LC;
                QHC data = P.P(node);
                if (data.YC == CRC.Z)
                {
                    for (VGC edges = new XGC(node.WC()).WB(); edges.J; edges.Q())
                    {
                        KGC edge = edges.EC;
                        ZUB groupInfo = CM(data.J);
                        DBC group = groupInfo.agu;
                        JZ bounds = groupInfo.PC;
                        TGC path = I.DY(edge);
                        // The clip bounds come from groupInfo.PC, which the PC pass fills, so that
                        // pass has to have run first.
                        ZB(path, false, true, new KZ(bounds.J, bounds.Q, bounds.V, bounds.BC));
                        I.ZC(edge, edge.J, group);
                        I.FY(edge, path);
                    }
                    for (VGC edges = new XGC(node.TC()).WB(); edges.J; edges.Q())
                    {
                        KGC edge = edges.EC;
                        ZUB groupInfo = CM(data.J);
                        DBC group = groupInfo.agu;
                        TGC path = I.DY(edge);
                        JZ bounds = groupInfo.PC;
                        I.ZC(edge, group, edge.Q);
                        ZB(path, true, false, new KZ(bounds.J, bounds.Q, bounds.V, bounds.BC));
                        I.FY(edge, path);
                    }
                    I.OC(node);
                }
                else if (data.YC == CRC.O || data.YC == CRC.W)
                {
                    for (VGC edges = new XGC(node.NC()).WB(); edges.J; edges.Q())
                    {
                        KGC edge = edges.EC;
                        XHC edgeData = P.I(edge);
                        if (edgeData.BC == XUC.L)
                        {
                            continue;
                        }
                        ZUB groupInfo = CM(data.J);
                        DBC group = groupInfo.agu;
                        if (edge.Q == node)
                        {
                            TGC path = I.DY(edge);
                            JZ bounds = groupInfo.PC;
                            ZB(path, false, true, new KZ(bounds.J, bounds.Q, bounds.V, bounds.BC));
                            I.ZC(edge, edge.J, group);
                            I.FY(edge, path);
                        }
                        else if (edge.J == node)
                        {
                            TGC path = I.DY(edge);
                            JZ bounds = groupInfo.PC;
                            I.ZC(edge, group, edge.Q);
                            ZB(path, true, false, new KZ(bounds.J, bounds.Q, bounds.V, bounds.BC));
                            I.FY(edge, path);
                        }
                    }
                }
                cursor.Q();
            }
        }

        /// <summary>
        /// After the root processes each layer, each QB node gets a height of at least its size's M
        /// times the number of its edges whose BC is not 6. Without a size provider only the first
        /// loop runs.
        /// </summary>
        internal virtual void WB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (int i = 0; i < layers.H(); i++)
            {
                ((ZUB)hierarchy).G(layers.U(i), I);
            }
            LZ size = GetDummySize();
            if (size == null)
            {
                return;
            }
            for (SCC cursor = I.AB(); cursor.J; cursor.Q())
            {
                DBC node = cursor.LC;
                if (!QB(node))
                {
                    continue;
                }
                int count = 0;
                for (VGC edges = node.NC(); edges.J; edges.Q())
                {
                    KGC edge = edges.EC;
                    if ((sbyte)P.I(edge).BC != 6)
                    {
                        count++;
                    }
                }
                // For example, 3 counted edges with M 4 and a current MY of 10 give 12. The width
                // stays BY.
                double height = Math.Max(count * size.M, I.MY(node));
                I.EY(node, new LZ(I.BY(node), height));
            }
        }

        /// <summary>
        /// Stores each border-data node's index within its layer through M. The index counts every
        /// node in the layer, so a border node that follows two others gets 2.
        /// </summary>
        internal virtual void TB(BSC layers)
        {
            if (!BM)
            {
                return;
            }
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                int position = 0;
                for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    QHC data = P.P(node);
                    if (data is ZHC.GLC)
                    {
                        ZHC.GLC borderData = (ZHC.GLC)(object)data;
                        borderData.M(position);
                    }
                    position++;
                }
            }
        }

        /// <summary>
        /// Trims the leading run (clipStart) and the trailing run (clipEnd) of points that
        /// bounds.RC accepts. Each trimmed run is replaced by one point from ClipToBounds, computed
        /// from the last dropped point and the first kept one. Example: if A and B are accepted and
        /// C is not, A and B go and the clip point between B and C is added through H. When every
        /// point goes, the partner is null and no point is added.
        /// </summary>
        internal virtual void ZB(TGC points, bool clipStart, bool clipEnd, KZ bounds)
        {
            // Paths with fewer than two points are returned untouched.
            if (points.Count < 2)
            {
                return;
            }
            TGC original = new TGC(points.TC());
            if (clipStart)
            {
                SZ removed = null;
                SZ next = null;
                while (!points.Q)
                {
                    if (!bounds.RC((SZ)points.V))
                    {
                        next = (SZ)points.V;
                        break;
                    }
                    removed = (SZ)points.BC();
                }
                if (removed != null)
                {
                    SZ clipped = ClipToBounds(removed, next, bounds);
                    if (clipped != null)
                    {
                        points.H(clipped);
                    }
                }
            }
            if (clipEnd)
            {
                SZ removed = null;
                SZ previous = null;
                while (!points.Q)
                {
                    if (!bounds.RC((SZ)points.IC))
                    {
                        previous = (SZ)points.IC;
                        break;
                    }
                    removed = (SZ)points.PC();
                }
                if (removed != null)
                {
                    SZ clipped = ClipToBounds(removed, previous, bounds);
                    if (clipped != null)
                    {
                        points.S(clipped);
                    }
                }
            }
            // If clipping leaves fewer than two points, the path saved in original is restored.
            if (points.Count < 2)
            {
                points.Clear();
                points.BB(original);
            }
        }

        /// <summary>
        /// True when the absolute G difference and the absolute M difference differ by less than
        /// Epsilon. For example, differences of 5 and 5.0005 qualify.
        /// </summary>
        private static bool IsDiagonal(SZ first, SZ second)
        {
            double dx = Math.Abs(first.G - second.G);
            double dy = Math.Abs(first.M - second.M);
            return Math.Abs(dx - dy) < Epsilon;
        }

        /// <summary>
        /// Returns null when either point is missing. Diagonal pairs go to HZ.YM against the
        /// bounds. Otherwise the result starts from inside.P and inside.U: x becomes HB or HB + ZC
        /// when outside.G lies before or past that span, and y becomes SB or SB + JC likewise for
        /// M. Example: HB 0, ZC 100 and outside.G 150 give x 100.
        /// </summary>
        private SZ ClipToBounds(SZ inside, SZ outside, KZ bounds)
        {
            if (inside == null || outside == null)
            {
                return null;
            }
            if (IsDiagonal(inside, outside))
            {
                return HZ.YM(new HZ(bounds), new EZ(inside, outside), Epsilon);
            }
            double x = inside.P;
            double y = inside.U;
            if (outside.G < bounds.HB)
            {
                x = bounds.HB;
            }
            else if (outside.G > bounds.HB + bounds.ZC)
            {
                x = bounds.HB + bounds.ZC;
            }
            if (outside.M < bounds.SB)
            {
                y = bounds.SB;
            }
            else if (outside.M > bounds.SB + bounds.JC)
            {
                y = bounds.SB + bounds.JC;
            }
            return new SZ(x, y);
        }

        /// <summary>
        /// On each GRC.M layer, walks the nodes left to right with a stack of open groups that
        /// starts at the root. A CRC.O node makes its group current and pushes it, and a CRC.W node
        /// pops back to the group below it. Each CRC.M or CRC.U node is reassigned to the current
        /// group. If any such layer exists, IC and TB then refresh the hierarchy and the border
        /// indices.
        /// </summary>
        public virtual void JB(BSC layers, VHC factory)
        {
            if (!BM)
            {
                return;
            }
            bool found = false;
            for (int i = 0; i < layers.H(); i++)
            {
                MSC layer = layers.U(i);
                if (layer.K != GRC.M)
                {
                    continue;
                }
                found = true;
                ZUB current = hierarchy;
                TGC stack = new TGC();
                stack.K((object)current);
                for (WCC cell = layer.F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    ZHC.GLC data = (ZHC.GLC)(object)P.P(node);
                    if (data.YC == CRC.M || data.YC == CRC.U)
                    {
                        data.I(current.agu);
                        current.M((object)node);
                        hierarchy.G(current.agu, data);
                    }
                    else if (data.YC == CRC.O)
                    {
                        current = CM(data.J);
                        stack.MC(current);
                    }
                    else if (data.YC == CRC.W)
                    {
                        stack.BC();
                        current = (ZUB)stack.YC();
                    }
                }
            }
            if (found)
            {
                IC(layers);
                TB(layers);
            }
        }

        /// <summary>
        /// True for node data types 12 and 13. NC, JC and WB use it to choose which nodes they
        /// handle.
        /// </summary>
        internal virtual bool QB(DBC node)
        {
            sbyte type = (sbyte)P.P(node).YC;
            return type == 12 || type == 13;
        }

        /// <summary>
        /// For each edge with a group end (per LB), clears that end's data. The source side gets
        /// S(true, null), the target side gets S(false, null), and MHC data also gets M(null) or
        /// G(null) respectively.
        /// </summary>
        internal virtual void XB()
        {
            for (VGC cursor = I.KB(); cursor.J; cursor.Q())
            {
                KGC edge = cursor.EC;
                bool touchesGroup = LB(edge.J) || LB(edge.Q);
                if (touchesGroup && LB(edge.J))
                {
                    XHC data = P.I(edge);
                    if (data is ZHC.MHC)
                    {
                        ZHC.MHC groupData = (ZHC.MHC)(object)data;
                        groupData.S(true, null);
                        groupData.M(null);
                    }
                    else if (data is ZHC.BHC)
                    {
                        ZHC.BHC groupData = (ZHC.BHC)(object)data;
                        groupData.S(true, null);
                    }
                }
                if (touchesGroup && LB(edge.Q))
                {
                    XHC data = P.I(edge);
                    if (data is ZHC.MHC)
                    {
                        ZHC.MHC groupData = (ZHC.MHC)(object)data;
                        groupData.S(false, null);
                        groupData.G(null);
                    }
                    else if (data is ZHC.BHC)
                    {
                        ZHC.BHC groupData = (ZHC.BHC)(object)data;
                        groupData.S(false, null);
                    }
                }
            }
        }

        /// <summary>
        /// Measures AC between the U(false, false) forms of shapes.D() and shapes.W(). When that
        /// distance is below minimum, the shapes are shifted by the shortfall and offset grows by
        /// the same amount. Example: minimum 20 and distance 12 give a shift of 8. With BM false,
        /// offset comes back unchanged.
        /// </summary>
        internal virtual double VB(ORB shapes, double minimum, double offset)
        {
            if (BM)
            {
                WT upper = shapes.D().U(false, false);
                WT lower = shapes.W().U(false, false);
                double distance = upper.AC(lower);
                if (distance < minimum)
                {
                    double delta = minimum - distance;
                    shapes.U(delta);
                    offset += delta;
                }
            }
            return offset;
        }

        /// <summary>
        /// Numbers each group through YC so it can index minPositions and maxPositions. Then, for
        /// each layer, it computes every group's position span and adds the CountGroupCrossings
        /// total to crossings[layer]. The comparer shares positions, which CountGroupCrossings
        /// updates in place.
        /// </summary>
        internal virtual void GM(TGC[] layerLists, int[] positions, int[] crossings)
        {
            int[] minPositions = new int[hierarchy.aha.get_Count()];
            int[] maxPositions = new int[hierarchy.aha.get_Count()];
            IComparer comparer = new LayerRangeComparer(positions, minPositions, maxPositions);
            for (int i = 0; i < hierarchy.aha.get_Count(); i++)
            {
                ZUB groupInfo = (ZUB)hierarchy.aha.PB(i);
                groupInfo.YC = i;
            }
            for (int layer = 0; layer < layerLists.Length; layer++)
            {
                ZUB root = hierarchy;
                ComputePositionRanges(root, positions, layer, minPositions, maxPositions);
                crossings[layer] += CountGroupCrossings(root, layer, positions, minPositions, maxPositions, comparer, 0);
            }
        }

        /// <summary>
        /// Sorts the group's entries on the layer with the comparer and walks them with a running
        /// count. Each leaf with a non-negative position gets count added to it, in place. Nested
        /// groups are walked with the running count, and the final count is returned.
        /// </summary>
        private int CountGroupCrossings(ZUB groupInfo, int layer, int[] positions, int[] minPositions, int[] maxPositions, IComparer comparer, int count)
        {
            IRB members = groupInfo.G(layer);
            ZCB sorted = new ZCB((VCB)members);
            HPC.D((ZGC)sorted, comparer);
            for (int i = 0; i < sorted.get_Count(); i++)
            {
                object item = sorted.PB(i);
                if (!(item is ZUB))
                {
                    DBC node = (DBC)item;
                    int position = positions[node.Z];
                    if (position >= 0)
                    {
                        position += count;
                        positions[node.Z] = position;
                    }
                    continue;
                }
                ZUB child = (ZUB)item;
                // A group spanning several positions raises count when the entry before it touches
                // its start: either a leaf whose position minus count is -1 or equals the group's
                // min, or a group whose max equals that min.
                bool spans = minPositions[child.YC] != maxPositions[child.YC];
                if (spans && i > 0)
                {
                    object previous = sorted.PB(i - 1);
                    if (previous is DBC)
                    {
                        int delta = positions[((DBC)previous).Z] - count;
                        if (delta == -1 || delta == minPositions[child.YC])
                        {
                            count++;
                        }
                    }
                    else if (maxPositions[((ZUB)previous).YC] == minPositions[child.YC])
                    {
                        count++;
                    }
                }
                count = CountGroupCrossings(child, layer, positions, minPositions, maxPositions, comparer, count);
                // After the nested walk, a spanning group raises count again when the next entry
                // starts at or before its max.
                if (!spans || i >= sorted.get_Count() - 1)
                {
                    continue;
                }
                object following = sorted.PB(i + 1);
                if (following is DBC)
                {
                    if (positions[((DBC)following).Z] <= maxPositions[child.YC])
                    {
                        count++;
                    }
                }
                else if (minPositions[((ZUB)following).YC] <= maxPositions[child.YC])
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sets the group's span to the lowest and highest non-negative positions of its leaves and
        /// nested groups on the layer. A group with none keeps int.MaxValue and -1. Example: leaves
        /// at 3 and 7 plus a child spanning 5..9 give 3..9.
        /// </summary>
        private void ComputePositionRanges(ZUB groupInfo, int[] positions, int layer, int[] minPositions, int[] maxPositions)
        {
            minPositions[groupInfo.YC] = int.MaxValue;
            maxPositions[groupInfo.YC] = -1;
            TGC members = groupInfo.G(layer);
            for (WCC cell = members.UC; cell != null; cell = cell.P())
            {
                if (cell.R is ZUB)
                {
                    ZUB child = (ZUB)cell.R;
                    ComputePositionRanges(child, positions, layer, minPositions, maxPositions);
                    int childMin = minPositions[child.YC];
                    if (childMin >= 0)
                    {
                        minPositions[groupInfo.YC] = Math.Min(minPositions[groupInfo.YC], childMin);
                    }
                    int childMax = maxPositions[child.YC];
                    if (childMax >= 0)
                    {
                        maxPositions[groupInfo.YC] = Math.Max(maxPositions[groupInfo.YC], childMax);
                    }
                    continue;
                }
                DBC node = (DBC)cell.R;
                int position = positions[node.Z];
                if (position >= 0)
                {
                    minPositions[groupInfo.YC] = Math.Min(minPositions[groupInfo.YC], position);
                    maxPositions[groupInfo.YC] = Math.Max(maxPositions[groupInfo.YC], position);
                }
            }
        }

        /// <summary>
        /// Looks the node up in the hierarchy's agz. It returns null when BM is false or there is
        /// no entry.
        /// </summary>
        internal virtual ZUB CM(DBC node)
        {
            if (!BM)
            {
                return null;
            }
            ZUB groupInfo = (ZUB)hierarchy.agz.F(node);
            return groupInfo;
        }

        public virtual bool BM
        {
            get
            {
                return hierarchy.G();
            }
        }

        /// <summary>
        /// Visits every leaf below G's group, passing each leaf together with the node of the group
        /// directly enclosing it.
        /// </summary>
        public virtual void MM(DBC G, ARC.URC M)
        {
            if (!BM)
            {
                return;
            }
            ZUB groupInfo = CM(G);
            VisitLeaves(groupInfo, M);
        }

        /// <summary>
        /// Walks groupInfo.U() depth first. Leaves are reported with groupInfo.agu, and nested
        /// groups are walked where they appear.
        /// </summary>
        private void VisitLeaves(ZUB groupInfo, ARC.URC visitor)
        {
            if (!BM)
            {
                return;
            }
            QQ children = groupInfo.U().ZC();
            while (children.S)
            {
                object child = children.D();
                if (child is DBC)
                {
                    visitor.I((DBC)child, groupInfo.agu);
                }
                else if (child is ZUB)
                {
                    VisitLeaves((ZUB)child, visitor);
                }
            }
        }

        /// <summary>
        /// Returns all leaves at any depth below G, or null when BM is false.
        /// </summary>
        public virtual ABC YM(DBC G)
        {
            if (!BM)
            {
                return null;
            }
            ABC leaves = new ABC();
            VisitLeaves(CM(G), (ARC.URC)new NodeCollector(leaves));
            return leaves;
        }

        /// <summary>
        /// Returns G's direct children, with leaves as themselves and nested groups as their agu
        /// node.
        /// </summary>
        public virtual ABC IM(DBC G)
        {
            if (!BM)
            {
                return null;
            }
            ZUB groupInfo = CM(G);
            ABC children = new ABC();
            QQ cursor = groupInfo.U().ZC();
            while (cursor.S)
            {
                object child = cursor.D();
                if (child is DBC)
                {
                    children.K(child);
                }
                else
                {
                    ZUB childInfo = (ZUB)child;
                    children.K((object)childInfo.agu);
                }
            }
            return children;
        }

        /// <summary>
        /// Returns the agu of the hierarchy entry that G resolves to, or null when BM is false.
        /// </summary>
        public virtual DBC PM(DBC G)
        {
            if (!BM)
            {
                return null;
            }
            return hierarchy.G((object)G).agu;
        }

        /// <summary>
        /// Walks the ancestors of G, excluding G itself, until M or a null parent is reached. EM(x,
        /// x) is therefore false unless x appears among its own ancestors, and EM(x, null) is true
        /// because the walk ends at null.
        /// </summary>
        public virtual bool EM(DBC G, DBC M)
        {
            DBC ancestor = PM(G);
            while (M != ancestor && ancestor != null)
            {
                ancestor = PM(ancestor);
            }
            return ancestor == M;
        }

        /// <summary>
        /// A null group counts as containing every edge. Otherwise both ends must be descendants of
        /// the group.
        /// </summary>
        internal virtual bool UM(DBC group, KGC edge)
        {
            if (group == null)
            {
                return true;
            }
            if (!EM(edge.J, group))
            {
                return false;
            }
            return EM(edge.Q, group);
        }

        /// <summary>
        /// Installed under PFM.I by the constructor; K answers through LB.
        /// </summary>
        private sealed class GroupNodeProvider : RJ
        {
            private readonly ARC owner;

            public GroupNodeProvider(ARC owner)
            {
                this.owner = owner;
            }

            public override bool K(object item)
            {
                return owner.LB((DBC)item);
            }
        }

        /// <summary>
        /// Climbs from a leaf's enclosing group through PM until the parent is null and adds the
        /// node reached. A leaf reported with a null group is added as itself.
        /// </summary>
        private sealed class TopLevelCollector : ARC.URC
        {
            private readonly ZGC list;
            private readonly ARC owner;

            public TopLevelCollector(ARC owner, ZGC list)
            {
                this.owner = owner;
                this.list = list;
            }

            public void I(DBC G, DBC M)
            {
                if (M == null)
                {
                    list.K((object)G);
                    return;
                }
                I(M, owner.PM(M));
            }
        }

        /// <summary>
        /// Orders leaves and groups by where they sit on one layer. A leaf is the single position
        /// positions[Z], and a group is the span minPositions..maxPositions at its YC. Two single
        /// positions compare through HPC.S, and disjoint spans sort by position.
        /// </summary>
        private sealed class LayerRangeComparer : ARC.LRC
        {
            private readonly int[] positions;
            private readonly int[] minPositions;
            private readonly int[] maxPositions;

            public LayerRangeComparer(int[] positions, int[] minPositions, int[] maxPositions)
            {
                this.positions = positions;
                this.minPositions = minPositions;
                this.maxPositions = maxPositions;
            }

            public int Compare(object o1, object o2)
            {
                int min1, max1, min2, max2;
                bool spans1, spans2;
                if (o1 is DBC)
                {
                    min1 = max1 = positions[((DBC)o1).Z];
                    spans1 = false;
                }
                else
                {
                    ZUB group1 = (ZUB)o1;
                    min1 = minPositions[group1.YC];
                    max1 = maxPositions[group1.YC];
                    spans1 = min1 != max1;
                }
                if (o2 is DBC)
                {
                    min2 = max2 = positions[((DBC)o2).Z];
                    spans2 = false;
                }
                else
                {
                    ZUB group2 = (ZUB)o2;
                    min2 = minPositions[group2.YC];
                    max2 = maxPositions[group2.YC];
                    spans2 = min2 != max2;
                }
                if (!spans1 && !spans2)
                {
                    return HPC.S(max1, max2);
                }
                if (max1 < min2)
                {
                    return -1;
                }
                if (max2 < min1)
                {
                    return 1;
                }
                // For two spanning groups, touching spans such as 2..5 and 5..8 order by start,
                // while properly overlapping ones such as 2..6 and 5..8 compare as 0.
                if (spans1 && spans2)
                {
                    if (max1 > min2)
                    {
                        return max2 > min1 ? 0 : 1;
                    }
                    return -1;
                }
                // For a group spanning 2..5 against a leaf: leaf 3 gives 0, leaf 5 puts the group
                // first, and leaf 2 puts it second.
                if (spans1)
                {
                    if (min2 < max1)
                    {
                        return max2 > min1 ? 0 : 1;
                    }
                    return -1;
                }
                if (min1 < max2)
                {
                    return max1 > min2 ? 0 : -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// Adds each visited leaf to the list and ignores the group argument.
        /// </summary>
        private sealed class NodeCollector : ARC.URC
        {
            private readonly ABC list;

            public NodeCollector(ABC list)
            {
                this.list = list;
            }

            public void I(DBC G, DBC M)
            {
                list.K((object)G);
            }
        }

        /// <summary>
        /// Key pairing two objects, with null-safe equality on both parts and a hash built with
        /// factor 31; owner plays no part in either. Example: part hashes 3 and 4 give 31 * 3 + 4 =
        /// 97.
        /// </summary>
        internal class DRC
        {
            internal readonly object G;
            internal readonly object M;
            private readonly ARC owner;

            internal DRC(ARC owner, object first, object second)
            {
                this.owner = owner;
                G = first;
                M = second;
            }

            public override bool Equals(object obj)
            {
                if ((object)this == obj)
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                // Requires an exact type match, so an instance of a subclass never equals a plain
                // DRC.
                if (GetType() != obj.GetType())
                {
                    return false;
                }
                DRC other = (DRC)obj;
                if (G == null ? other.G != null : !G.Equals(other.G))
                {
                    return false;
                }
                if (M == null)
                {
                    return other.M == null;
                }
                return M.Equals(other.M);
            }

            public override int GetHashCode()
            {
                int hash = G != null ? G.GetHashCode() : 0;
                hash = 31 * hash + (M != null ? M.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Restore record. G throws unless the border is still one of the edge's ends. It then puts
        /// the original node into the graph when EB reports false, gives it the border's YY through
        /// EY and XM through PY, and re-attaches the end that sits on the border.
        /// </summary>
        internal class FRC
        {
            internal readonly KGC hc;
            internal readonly DBC M;
            internal readonly DBC I;
            private readonly ARC owner;

            internal FRC(ARC owner, KGC edge, DBC original, DBC border)
            {
                this.owner = owner;
                hc = edge;
                M = original;
                I = border;
            }

            internal void G()
            {
                if (hc.J != I && hc.Q != I)
                {
                    throw new Exception("Edge should contain endpoint " + I);
                }
                if (!owner.I.EB(M))
                {
                    owner.I.XC(M);
                }
                owner.I.EY(M, owner.I.YY(I));
                owner.I.PY(M, owner.I.XM(I));
                // When FB turned an edge into a loop on the border, both of its records see the
                // border at the source first. The first record restores the source, which leaves
                // the border at the target for the second.
                bool atSource = hc.J == I;
                if (atSource)
                {
                    owner.I.ZC(hc, M, hc.Q);
                }
                else
                {
                    owner.I.ZC(hc, hc.J, M);
                }
            }
        }

        /// <summary>
        /// Callback used by VisitLeaves. It receives a leaf and the node of the group directly
        /// enclosing it.
        /// </summary>
        public interface URC
        {
            void I(DBC G, DBC M);
        }
    }
}
