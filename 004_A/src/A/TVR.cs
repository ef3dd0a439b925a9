/*
 * Keeps a tree of group records over a layered graph and applies it at many stages of a layout:
 * moving group members and crossing nodes onto new layers, ordering nodes within layers by group
 * nesting, and adding, linking, sizing and removing begin and end marker nodes. The constructor
 * stores the graph (S), the node and edge data (U) and an optional map (W). It builds rootGroup,
 * whose agz table maps each node to its record and whose aha list holds the records, and it swaps
 * the graph's HKL.S value for a group-node predicate that FR later puts back. Several methods pair
 * up through shared fields: OA fills hb for KA, KA records JVR actions in restoreActions for TA,
 * and GA fills replacedSources and replacedTargets for CA. The SR method stores each record's box
 * in the record's SR field, which DA then clips against. Almost every method returns at once when
 * RL is false, and since RL reads rootGroup, FR, which nulls rootGroup, has to come after every
 * call that reads RL.
 */
using System;
using System.Collections;
using System.Text;

namespace A
{
    public partial class TVR
    {
        /// <summary>
        /// Tolerance shared by IsDiagonal, which treats a segment as diagonal when its two
        /// coordinate spans differ by less than this, and by the MP.LL call in ClipToBounds.
        /// </summary>
        private const double Epsilon = 0.001;

        /// <summary>
        /// Edges picked out by OA; OA clears it first, so it only holds the edges of the latest OA
        /// call, and KA walks them to put each onto a begin or end marker.
        /// </summary>
        internal readonly YXR hb;

        /// <summary>
        /// Graph passed to the constructor; most graph reads and changes here go through it, though
        /// OA and CA work on a graph passed in as an argument.
        /// </summary>
        internal JCR S;

        /// <summary>
        /// Node and edge data given to the constructor: U.U(node) yields the QTR whose AR kind, K
        /// layer index and Q group drive most branches here, and U.S(edge) yields the edge's YTR.
        /// </summary>
        internal ETR U;

        /// <summary>
        /// Optional map; when null, Q is false, so WR and MR return null and UR does nothing.
        /// Otherwise ComputeRange falls back to W.O(node) for a node whose data V is null, using
        /// the value only when it is a VKR.
        /// </summary>
        internal BXR W;

        /// <summary>
        /// Built by P only when RL is false and then used by H in that same mode, so in that mode P
        /// must have run before H.
        /// </summary>
        internal NKL M;

        /// <summary>
        /// Value the graph held under HKL.S before the constructor put a GroupNodePredicate there,
        /// kept so FR can write it back.
        /// </summary>
        internal BXR I;

        /// <summary>
        /// JVR actions that KA records while it moves edge ends onto markers; KA clears the list
        /// first and TA runs the actions in recorded order.
        /// </summary>
        private FXR restoreActions;

        /// <summary>
        /// Created anew by each P call when RL is true and released by H, which calls O on it
        /// first.
        /// </summary>
        private VDL hider;

        private CIA rootGroup;

        /// <summary>
        /// Backing field of the LA property.
        /// </summary>
        private double groupSpacing;

        /// <summary>
        /// Filled by GA with each edge whose source end was moved to a marker, mapped to the node
        /// that held that end; CA uses it to give the edge its old source back.
        /// </summary>
        private readonly NXR replacedSources;

        /// <summary>
        /// Filled by GA with each edge whose target end was moved to a marker, mapped to the node
        /// that held that end; CA uses it to give the edge its old target back.
        /// </summary>
        private readonly NXR replacedTargets;

        /// <summary>
        /// Cache from group node to a two-slot VKR array: slot 0 holds the range entry with the
        /// lowest IR below that group and slot 1 the highest. ComputeRange fills an entry once and
        /// later calls reuse it, so changes to V entries made afterwards are not seen.
        /// </summary>
        private readonly CTL rangeCache;

        /// <summary>
        /// Built once with the argument 0L and kept, so each IR call with usePositions false
        /// continues the same W() sequence instead of starting it over.
        /// </summary>
        private JKL random;

        /// <summary>
        /// Layer data set by VR and returned by JR; both IR overloads and KR pass it on to
        /// rootGroup.R.
        /// </summary>
        internal BXR Z;

        internal TVR(JCR graph, ETR layoutData, BXR groupIds)
        {
            hb = new YXR();
            restoreActions = new FXR();
            random = new JKL(0L);
            S = graph;
            U = layoutData;
            W = groupIds;
            rootGroup = new CIA(this, graph, layoutData);
            rangeCache = new OOL();
            replacedSources = UZL.W();
            replacedTargets = UZL.W();
            // Only when the graph already holds a value under HKL.S is it replaced; otherwise the
            // graph is left untouched and FR has nothing to restore.
            I = graph.IR(HKL.S);
            if (I != null)
            {
                BXR predicate = new GroupNodePredicate(this);
                graph.WL(HKL.S, predicate);
            }
        }

        /// <summary>
        /// True when a W map was supplied; WR, MR and UR check this before using ranges.
        /// </summary>
        internal virtual bool Q()
        {
            return !(W == null);
        }

        /// <summary>
        /// With RL true, a new hider gets the agu of every record whose agu and agu.D are both
        /// non-null; with RL false, a fresh NKL is built from S instead. H undoes whichever branch
        /// ran, and HR and JA call H first and P last around their own work.
        /// </summary>
        public virtual void P()
        {
            if (RL)
            {
                hider = new VDL(S);
                for (int i = 0; i < rootGroup.aha.get_Count(); i++)
                {
                    KIA group = (KIA)rootGroup.aha.UA(i);
                    // Records without a group node, or whose group node has a null D, are left
                    // out.
                    if (group.agu != null && group.agu.D != null)
                    {
                        hider.F(group.agu);
                    }
                }
            }
            else
            {
                M = new NKL();
                M.HV(S);
            }
        }

        /// <summary>
        /// Mirror of P. With RL true it calls O on the hider and drops it, so a second H in a row
        /// does nothing; with RL false it calls WMR on the NKL that P built.
        /// </summary>
        public virtual void H()
        {
            if (RL)
            {
                if (hider != null)
                {
                    hider.O();
                    hider = null;
                }
            }
            else
            {
                M.WMR(S);
            }
        }

        /// <summary>
        /// Same as the two-argument XR with no flags.
        /// </summary>
        internal virtual void XR(HTR layers)
        {
            XR(layers, (KRR)null);
        }

        internal virtual void XR(HTR layers, KRR flags)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.R(layers, flags);
        }

        /// <summary>
        /// The layers argument is not used; only U reaches rootGroup.R.
        /// </summary>
        internal virtual void RR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.R(U);
        }

        internal virtual void AR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.R(layers, U, rootGroup);
        }

        internal virtual void LR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.L(layers, U);
        }

        /// <summary>
        /// Builds each group's box from its begin and end markers, then writes the box to the group
        /// node. Layers of kind BIR.S or BIR.U are skipped and every other layer is scanned.
        /// </summary>
        internal virtual void SR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                if (layer.K == BIR.S || layer.K == BIR.U)
                {
                    continue;
                }

                for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    QTR data = U.U(node);
                    // Only begin (EIR.G) and end (EIR.F) markers contribute points.
                    if (data.AR != EIR.G && data.AR != EIR.F)
                    {
                        continue;
                    }

                    // An end marker's x adds RS(node) to HL(node), so its point lies RS(node)
                    // further along than a begin marker with the same HL value.
                    double x = S.HL(node);
                    if (data.AR == EIR.F)
                    {
                        x += S.RS(node);
                    }

                    KIA group = XL(data.Q);
                    // The first point creates the box with zero extent; later points go to Z. A
                    // box left over from an earlier SR call is non-null and is therefore extended,
                    // not replaced.
                    if (group.SR != null)
                    {
                        group.SR.Z(x, S.NL(node));
                    }
                    else
                    {
                        group.SR = new ZP.DP(x, S.NL(node), 0d, 0d);
                    }

                    // A begin marker on the group's IR layer adds a second point at NL(node) - UR,
                    // and one on the group's VR layer a point at NL(node) + WR; UR and WR are the
                    // values AA sets.
                    if (data.AR == EIR.G)
                    {
                        if (group.IR == layer)
                        {
                            group.SR.Z(x, S.NL(node) - group.UR);
                        }

                        if (group.VR == layer)
                        {
                            group.SR.Z(x, S.NL(node) + group.WR);
                        }
                    }
                }
            }

            // Every record except the root must have received at least one marker point above,
            // because group.SR is read here without a null check; the box's H and XR go to WS and
            // its Q and P to MS.
            QE groups = rootGroup.aha.YR();
            while (groups.J)
            {
                KIA group = (KIA)groups.T();
                if (group == rootGroup)
                {
                    continue;
                }

                S.WS(group.agu, group.SR.H, group.SR.XR);
                S.MS(group.agu, group.SR.Q, group.SR.P);
            }
        }

        /// <summary>
        /// Runs AssignGroupLayers on each top-level group node, then drops layers whose node list
        /// reports P. Nothing happens unless both RL and Q hold.
        /// </summary>
        internal virtual void UR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            if (!Q())
            {
                return;
            }

            DXR topLevel = new TAR();
            // TopLevelCollector climbs from each reported node to its topmost ancestor, so
            // topLevel can hold the same group many times; the visited set makes each one run only
            // once.
            VisitChildren((KIA)rootGroup, new TopLevelCollector(this, topLevel));
            FTL visited = new COL();
            QE nodes = topLevel.YR();
            while (nodes.J)
            {
                VAR node = (VAR)nodes.T();
                if (visited.Contains(node))
                {
                    continue;
                }

                visited.K(node);
                // A top-level entry can be a plain node when it sits straight under the root; VA
                // filters those out.
                if (VA(node))
                {
                    AssignGroupLayers(node, layers);
                }
            }

            int index = layers.V();
            while (index-- > 0)
            {
                NTR layer = layers.W(index);
                if (layer.O.P)
                {
                    layers.I(index);
                }
            }
        }

        /// <summary>
        /// Moves the members of one group onto a packed run of layers and sets aside nodes of other
        /// groups that cross its layer span, then recurses into child groups, so outer groups are
        /// handled before inner ones.
        /// </summary>
        private void AssignGroupLayers(VAR group, HTR layers)
        {
            KIA groupInfo = XL(group);
            if (groupInfo == null)
            {
                return;
            }

            VAR parent = UL(group);
            VKR range = WR(group);
            // firstLayer and lastLayer are the lowest and highest IR of range entries below the
            // group, 0 when there is none; minLayer and maxLayer below are the layer indices of
            // the record's agw and I.
            int firstLayer = range != null ? range.IR : 0;
            range = MR(group);
            int lastLayer = range != null ? range.IR : 0;
            int maxLayer = groupInfo.I.T;
            int minLayer = groupInfo.agw.T;
            // One bucket per layer of the record's span, indexed by layer minus minLayer: minLayer
            // 3 and maxLayer 5 give three buckets.
            FXR[] members = new FXR[maxLayer - minLayer + 1];
            int minOuterLayer = int.MaxValue;
            int maxOuterLayer = int.MinValue;
            DXR crossingNodes = new TAR();
            FTL crossingSet = new COL();
            DXR outerGroups = new TAR();
            FTL outerGroupSet = new COL();
            int endLayer = maxLayer + 1;
            for (int layerIndex = minLayer; layerIndex < endLayer; layerIndex++)
            {
                members[layerIndex - minLayer] = new FXR();
                NTR layer = layers.W(layerIndex);
                IRR nodes = layer.O.EA();
                while (nodes.Q)
                {
                    VAR node = nodes.IR;
                    range = U.U(node).V;
                    // Descendants of the group at any depth go to their layer's bucket; other
                    // nodes are only looked at when they carry a range entry V.
                    if (WL(node, group))
                    {
                        members[layerIndex - minLayer].K(node);
                    }
                    else if (range != null)
                    {
                        int nodeLayer = range.IR;
                        bool crosses = false;
                        // A node crosses when its IR lies strictly between firstLayer and
                        // lastLayer, e.g. 4 within a 2..6 span. On an end layer it still crosses
                        // when its parent's own range reaches into the span: at layer 2, a parent
                        // whose highest IR is 5 counts. When firstLayer equals lastLayer the span
                        // has no interior and nothing crosses.
                        if (firstLayer < nodeLayer && lastLayer > nodeLayer)
                        {
                            crosses = true;
                        }
                        else if (firstLayer != lastLayer)
                        {
                            VAR nodeParent = UL(node);
                            if (nodeParent != null)
                            {
                                if (firstLayer == nodeLayer)
                                {
                                    VKR last = MR(nodeParent);
                                    crosses = crosses | (last != null && last.IR > firstLayer);
                                }

                                if (lastLayer == nodeLayer)
                                {
                                    VKR first = WR(nodeParent);
                                    crosses = crosses | (first != null && first.IR < lastLayer);
                                }
                            }
                        }

                        // The crossingSet guard keeps crossingNodes free of duplicates.
                        if (crosses && !crossingSet.Contains(node))
                        {
                            crossingNodes.K(node);
                            crossingSet.K(node);
                            // The parent of a crossing node becomes an outer group unless it is
                            // the group's own parent; minOuterLayer and maxOuterLayer widen to
                            // cover the layer spans of all such parents that have a record.
                            VAR outer = UL(node);
                            if (outer != null && outer != parent && !outerGroupSet.Contains(outer))
                            {
                                outerGroups.K(outer);
                                outerGroupSet.K(outer);
                                KIA outerInfo = XL(outer);
                                if (outerInfo != null)
                                {
                                    if (minOuterLayer > outerInfo.agw.T)
                                    {
                                        minOuterLayer = outerInfo.agw.T;
                                    }

                                    if (maxOuterLayer < outerInfo.I.T)
                                    {
                                        maxOuterLayer = outerInfo.I.T;
                                    }
                                }
                            }
                        }
                    }

                    nodes.P();
                }
            }

            // The rearrangement below runs only when crossingNodes.P is false; the recursion into
            // child groups after it runs in either case.
            if (!crossingNodes.P)
            {
                bool hasNodesBefore = false;
                bool hasNodesAfter = false;
                int lastBefore = int.MinValue;
                int firstAfter = int.MaxValue;
                FTL memberSet = new COL();
                // memberSet joins all buckets so LeansForward can test membership across the whole
                // span.
                for (int i = 0; i < members.Length; i++)
                {
                    memberSet.G(members[i]);
                }

                QE crossing = crossingNodes.YR();
                while (crossing.J)
                {
                    VAR node = (VAR)crossing.T();
                    VAR nodeParent = UL(node);
                    // Only crossing nodes with no parent or with the group's own parent decide
                    // where the members go; nodes of outer groups are moved as whole groups
                    // further down.
                    if (nodeParent != null && nodeParent != parent)
                    {
                        continue;
                    }

                    int nodeLayer = U.U(node).K;
                    // lastBefore ends as the highest layer K among nodes for which LeansForward is
                    // true, and firstAfter as the lowest layer K among the rest.
                    if (LeansForward(memberSet, node))
                    {
                        hasNodesBefore = true;
                        if (lastBefore < nodeLayer)
                        {
                            lastBefore = nodeLayer;
                        }
                    }
                    else
                    {
                        hasNodesAfter = true;
                        if (firstAfter > nodeLayer)
                        {
                            firstAfter = nodeLayer;
                        }
                    }
                }

                // When no outer group was recorded, minOuterLayer stays int.MaxValue and
                // maxOuterLayer int.MinValue, so outerCount is set to 0, leaving both bucket
                // arrays empty.
                int outerCount = minOuterLayer > maxOuterLayer ? 0 : maxOuterLayer - minOuterLayer + 1;
                FXR[] upperOuter = new FXR[outerCount];
                FXR[] lowerOuter = new FXR[outerCount];
                for (int i = 0; i < outerCount; i++)
                {
                    upperOuter[i] = new FXR();
                    lowerOuter[i] = new FXR();
                }

                // Only the topmost outer groups are moved; a nested one is skipped because
                // DetachMembers on its ancestor already recurses into it.
                QE outers = outerGroups.YR();
                while (outers.J)
                {
                    VAR outerGroup = (VAR)outers.T();
                    if (HasAncestorIn(outerGroup, outerGroupSet))
                    {
                        continue;
                    }

                    // Each outer group's leaves go to the upper or lower buckets by whether its
                    // outside edges within minLayer..maxLayer lean forward; the bucket index is
                    // the leaf's layer minus minOuterLayer.
                    if (LeansForwardWithin(LL(outerGroup), minLayer, maxLayer))
                    {
                        DetachMembers(outerGroup, layers, upperOuter, minOuterLayer);
                    }
                    else
                    {
                        DetachMembers(outerGroup, layers, lowerOuter, minOuterLayer);
                    }
                }

                int targetLayer;
                // targetLayer is where the first non-empty bucket goes. With nodes on both sides
                // it is the average rounded up: lastBefore 3 and firstAfter 6 give 9, odd, so 4 +
                // 1 = 5; 3 and 7 give 5. With only nodes before it is lastBefore + 1, with only
                // nodes after it is firstAfter, and with neither it stays minLayer.
                if (hasNodesBefore && hasNodesAfter)
                {
                    int sum = lastBefore + firstAfter;
                    if (sum % 2 == 0)
                    {
                        targetLayer = sum / 2;
                    }
                    else
                    {
                        targetLayer = sum / 2 + 1;
                    }
                }
                else if (hasNodesBefore)
                {
                    targetLayer = lastBefore + 1;
                }
                else if (hasNodesAfter)
                {
                    targetLayer = firstAfter;
                }
                else
                {
                    targetLayer = minLayer;
                }

                int offset;
                // When neither side had nodes the members stay on their layers and offset points
                // just past maxLayer for the lower outer buckets.
                if (hasNodesBefore || hasNodesAfter)
                {
                    // All members are taken off their old layers before any is placed on a new
                    // one; the old and new layer ranges can overlap.
                    for (int i = 0; i < members.Length; i++)
                    {
                        if (members[i].P)
                        {
                            continue;
                        }

                        NTR layer = layers.W(minLayer + i);
                        ZY moved = members[i].QR();
                        while (moved.Q)
                        {
                            layer.I((VAR)moved.AR);
                            moved.P();
                        }
                    }

                    // offset counts only non-empty buckets, so empty layers in the span are
                    // squeezed out: buckets [a], [], [b] with targetLayer 5 place a on 5 and b on
                    // 6, leaving offset 2 and then 7 once targetLayer is added.
                    offset = 0;
                    for (int i = 0; i < members.Length; i++)
                    {
                        if (members[i].P)
                        {
                            continue;
                        }

                        // The layer comes from layers.M with kind BIR.R at the computed index.
                        NTR layer = layers.M(BIR.R, targetLayer + offset);
                        ZY moved = members[i].QR();
                        while (moved.Q)
                        {
                            layer.J((VAR)moved.AR);
                            moved.P();
                        }

                        offset++;
                    }

                    offset += targetLayer;
                }
                else
                {
                    offset = maxLayer + 1;
                }

                // Lower outer buckets go on layers starting at offset, just after the last placed
                // member layer or after maxLayer; upper buckets start at targetLayer, alongside
                // the first member layer.
                for (int i = 0; i < outerCount; i++)
                {
                    NTR layer = layers.M(BIR.R, offset + i);
                    ZY moved = lowerOuter[i].QR();
                    while (moved.Q)
                    {
                        layer.J((VAR)moved.AR);
                        moved.P();
                    }
                }

                for (int i = 0; i < outerCount; i++)
                {
                    NTR layer = layers.M(BIR.R, targetLayer + i);
                    ZY moved = upperOuter[i].QR();
                    while (moved.Q)
                    {
                        layer.J((VAR)moved.AR);
                        moved.P();
                    }
                }

                // XR runs once per group that took this branch, after all of its moves.
                XR(layers);
            }

            // Recurses depth first into every child that is itself a group node.
            IRR children = SL(group).EA();
            while (children.Q)
            {
                if (VA(children.IR))
                {
                    AssignGroupLayers(children.IR, layers);
                }

                children.P();
            }
        }

        /// <summary>
        /// Counts in-edges from member nodes on the same or a lower layer as backward and out-edges
        /// to members on the same or a higher layer as forward, and returns backward &lt;= forward.
        /// One backward and two forward edges give true; a node with no edges to members gives 0
        /// &lt;= 0, also true.
        /// </summary>
        private bool LeansForward(FTL members, VAR node)
        {
            int backward = 0;
            int forward = 0;
            int nodeLayer = U.U(node).K;
            PXR inEdges = node.ZR();
            while (inEdges.Q)
            {
                VAR source = inEdges.UR.Q;
                if (members.Contains(source))
                {
                    int sourceLayer = U.U(source).K;
                    if (sourceLayer <= nodeLayer)
                    {
                        backward++;
                    }
                }

                inEdges.P();
            }

            PXR outEdges = node.QR();
            while (outEdges.Q)
            {
                VAR target = outEdges.UR.P;
                if (members.Contains(target))
                {
                    int targetLayer = U.U(target).K;
                    if (targetLayer >= nodeLayer)
                    {
                        forward++;
                    }
                }

                outEdges.P();
            }

            return backward <= forward;
        }

        /// <summary>
        /// Same count as LeansForward, but for a whole node set and over edges whose other end is
        /// outside the set: sources count only from minLayer up to the node's layer, targets only
        /// from the node's layer up to maxLayer. Ties return true.
        /// </summary>
        private bool LeansForwardWithin(TAR nodes, int minLayer, int maxLayer)
        {
            int backward = 0;
            int forward = 0;
            // nodeSet is built once from nodes and used for every membership test below.
            FTL nodeSet = new COL((DRA)nodes);
            IRR it = nodes.EA();
            while (it.Q)
            {
                int nodeLayer = U.U(it.IR).K;
                PXR inEdges = it.IR.ZR();
                while (inEdges.Q)
                {
                    VAR source = inEdges.UR.Q;
                    if (!nodeSet.Contains(source))
                    {
                        int sourceLayer = U.U(source).K;
                        if (sourceLayer >= minLayer && sourceLayer <= nodeLayer)
                        {
                            backward++;
                        }
                    }

                    inEdges.P();
                }

                PXR outEdges = it.IR.QR();
                while (outEdges.Q)
                {
                    VAR target = outEdges.UR.P;
                    if (!nodeSet.Contains(target))
                    {
                        int targetLayer = U.U(target).K;
                        if (targetLayer <= maxLayer && targetLayer >= nodeLayer)
                        {
                            forward++;
                        }
                    }

                    outEdges.P();
                }

                it.P();
            }

            return backward <= forward;
        }

        /// <summary>
        /// Takes every leaf below group off its layer K and puts it in buckets[K - offset],
        /// recursing through nested groups. The index stays in range only if each leaf's layer lies
        /// within the agw..I spans recorded for the outer groups.
        /// </summary>
        private void DetachMembers(VAR group, HTR layers, FXR[] buckets, int offset)
        {
            IRR children = SL(group).EA();
            while (children.Q)
            {
                VAR child = children.IR;
                if (!VA(child))
                {
                    int layerIndex = U.U(child).K;
                    layers.W(layerIndex).I(child);
                    buckets[layerIndex - offset].K(child);
                }
                else
                {
                    DetachMembers(child, layers, buckets, offset);
                }

                children.P();
            }
        }

        /// <summary>
        /// Climbs UL from the node's parent to the top; only ancestors are tested, never the node
        /// itself.
        /// </summary>
        private bool HasAncestorIn(VAR node, FTL groups)
        {
            VAR ancestor = UL(node);
            while (ancestor != null)
            {
                if (groups.Contains(ancestor))
                {
                    return true;
                }

                ancestor = UL(ancestor);
            }

            return false;
        }

        /// <summary>
        /// Lowest range entry below node. Null when Q is false, and also when no leaf below has an
        /// entry; WR and MR return slots 0 and 1 of the same cached array.
        /// </summary>
        internal virtual VKR WR(VAR node)
        {
            if (Q())
            {
                ComputeRange(node);
                return ((VKR[])rangeCache.K(node))[0];
            }

            return null;
        }

        internal virtual VKR MR(VAR node)
        {
            if (Q())
            {
                ComputeRange(node);
                return ((VKR[])rangeCache.K(node))[1];
            }

            return null;
        }

        /// <summary>
        /// Breadth-first walk from the top-level children given by SL(null): entries come off
        /// pending through XL, non-group nodes are dropped without expanding, and each group node
        /// is kept and its children appended. Returns null when SL(null) does.
        /// </summary>
        private TAR CollectGroupNodes()
        {
            TAR topLevel = SL(null);
            if (topLevel == null)
            {
                return null;
            }

            TAR result = new TAR();
            TAR pending = new TAR(topLevel);
            while (!pending.P)
            {
                VAR node = pending.XL();
                if (!VA(node))
                {
                    continue;
                }

                result.V(node);
                pending.G((DRA)SL(node));
            }

            return result;
        }

        /// <summary>
        /// Entry V from the node's data, falling back to W.O(node) when V is null and the stored
        /// value is a VKR; otherwise null.
        /// </summary>
        private VKR GetRangeEntry(VAR node)
        {
            QTR data = U.U(node);
            VKR entry = data.V;
            if (entry == null)
            {
                object stored = W.O(node);
                if (stored is VKR)
                {
                    entry = (VKR)stored;
                }
            }

            return entry;
        }

        /// <summary>
        /// Post-order: child groups are computed first and contribute their cached slots, while
        /// leaves contribute their own entry through the same V-then-W lookup as GetRangeEntry.
        /// Slots compare by IR: leaf entries 4 and 2 plus a child group spanning 3..7 give slot 0
        /// the IR 2 entry and slot 1 the IR 7 entry. A group with no entries caches two nulls.
        /// </summary>
        private void ComputeRange(VAR group)
        {
            // A cached group returns at once, so each group is computed once per TVR.
            if (rangeCache.O(group))
            {
                return;
            }

            VKR[] range = new VKR[2];
            IRR children = SL(group).EA();
            while (children.Q)
            {
                if (VA(children.IR))
                {
                    ComputeRange(children.IR);
                    VKR[] childRange = (VKR[])rangeCache.K(children.IR);
                    if (childRange[0] != null && (range[0] == null || range[0].IR > childRange[0].IR))
                    {
                        range[0] = childRange[0];
                    }

                    if (childRange[1] != null && (range[1] == null || range[1].IR < childRange[1].IR))
                    {
                        range[1] = childRange[1];
                    }
                }
                else
                {
                    QTR data = U.U(children.IR);
                    VKR entry = data.V;
                    if (entry == null)
                    {
                        object stored = W.O(children.IR);
                        if (stored is VKR)
                        {
                            entry = (VKR)stored;
                        }
                    }

                    if (entry != null)
                    {
                        if (range[0] == null || range[0].IR > entry.IR)
                        {
                            range[0] = entry;
                        }

                        if (range[1] == null || range[1].IR < entry.IR)
                        {
                            range[1] = entry;
                        }
                    }
                }

                children.P();
            }

            rangeCache.G(group, range);
        }

        /// <summary>
        /// Orders nodes in every layer of the root's span: each node's index in its layer is
        /// written to positions[node.Z], then rootGroup gets those positions, the layer data from
        /// JR, rangeCache and the layer's first cell.
        /// </summary>
        internal virtual void IR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            // positions has S.XA entries and is indexed by node.Z, so every node's Z must be below
            // S.XA.
            float[] positions = new float[S.XA];
            // OR resets Z to -1 on every record whose span lies within 0..layers.V() before any
            // layer is processed.
            OR(0, layers.V());
            // Without both ends of the root's span nothing is ordered and YR is not called.
            if (rootGroup.agw == null)
            {
                return;
            }

            if (rootGroup.I == null)
            {
                return;
            }

            int minIndex = rootGroup.agw.T, maxIndex = rootGroup.I.T;
            for (int index = minIndex; index <= maxIndex; index++)
            {
                FXR nodes = layers.W(index).O;
                int indexInLayer = 0;
                for (GRR cell = nodes.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    positions[node.Z] = indexInLayer;
                    indexInLayer++;
                }

                rootGroup.R(index, positions, JR(), U, true);
                rootGroup.R(index, true, rangeCache);
                ((KIA)rootGroup).R(index, nodes.WR);
            }

            YR();
        }

        internal virtual void VR(BXR layerData)
        {
            Z = layerData;
        }

        internal virtual BXR JR()
        {
            return Z;
        }

        internal virtual void TR(int layer)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.L(layer);
        }

        /// <summary>
        /// Like IR(HTR) but starting from float positions: random draws when usePositions is false,
        /// or a copy of positions, which then needs at least S.XA entries, when true. After each
        /// layer StorePositions overwrites positions with the new indices, so positions is both
        /// input and output and must not be null even when usePositions is false.
        /// </summary>
        internal virtual void IR(FXR[] layers, int[] positions, bool usePositions)
        {
            if (!RL)
            {
                return;
            }

            BXR layerData = JR();
            float[] initialPositions = new float[S.XA];
            if (!usePositions)
            {
                for (int i = 0; i < initialPositions.Length; i++)
                {
                    initialPositions[i] = random.W();
                }
            }
            else
            {
                for (int i = 0; i < initialPositions.Length; i++)
                {
                    initialPositions[i] = positions[i];
                }
            }

            OR(0, layers.Length);
            int minIndex = rootGroup.agw.T, maxIndex = rootGroup.I.T;
            for (int index = minIndex; index <= maxIndex; index++)
            {
                FXR nodes = layers[index];
                rootGroup.R(index, initialPositions, layerData, U, true);
                rootGroup.R(index, true, rangeCache);
                ((KIA)rootGroup).R(index, nodes.WR);
                StorePositions(nodes, positions);
            }

            YR();
        }

        /// <summary>
        /// Sets Z to -1 on each record whose span agw.T..I.T lies inside min..max; records missing
        /// either layer, or reaching outside, keep their Z. With min 0 and max 10, a record on 2..5
        /// is reset and one on 8..12 is not. Records are visited from last to first.
        /// </summary>
        internal virtual void OR(int min, int max)
        {
            if (!RL)
            {
                return;
            }

            KRA groups = rootGroup.aha;
            for (int i = groups.get_Count() - 1; i >= 0; i--)
            {
                KIA group = (KIA)groups.UA(i);
                if (group.agw == null)
                {
                    continue;
                }

                if (group.I == null)
                {
                    continue;
                }

                if (group.agw.T < min)
                {
                    continue;
                }

                if (group.I.T > max)
                {
                    continue;
                }

                group.Z = -1;
            }
        }

        /// <summary>
        /// Writes each node's index within the list to positions[node.Z]: the head gets 0, the next
        /// 1, and so on.
        /// </summary>
        private void StorePositions(FXR nodes, int[] positions)
        {
            if (!RL)
            {
                return;
            }

            int i = 0;
            for (GRR cell = nodes.WR; cell != null; cell = cell.U())
            {
                VAR node = (VAR)cell.M;
                positions[node.Z] = i;
                i++;
            }
        }

        /// <summary>
        /// Single-layer form of the IR loop body: positions supplies the start values and order
        /// receives the resulting indices.
        /// </summary>
        internal virtual void KR(FXR nodes, int layer, float[] positions, int[] order, bool onlyVisible)
        {
            if (!RL)
            {
                return;
            }

            BXR layerData = JR();
            rootGroup.R(layer, positions, layerData, U, onlyVisible);
            rootGroup.R(layer, onlyVisible, rangeCache);
            ((KIA)rootGroup).R(layer, nodes.WR);
            StorePositions(nodes, order);
        }

        internal virtual void GR()
        {
            if (!RL)
            {
                return;
            }

            rootGroup.S();
        }

        internal virtual void FR()
        {
            rootGroup = null;
            if (I != null)
            {
                S.WL(HKL.S, I);
            }
        }

        /// <summary>
        /// For each begin and end marker, repeatedly calls S.DR on node.KR while node.JR &gt; 0 and
        /// on node.OR while node.TR &gt; 0; each loop ends only once that count reaches 0.
        /// </summary>
        internal virtual void DR()
        {
            if (!RL)
            {
                return;
            }

            IRR nodes = S.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                QTR data = U.U(node);
                if (data.AR == EIR.G || data.AR == EIR.F)
                {
                    while (node.JR > 0)
                    {
                        S.DR(node.KR);
                    }

                    while (node.TR > 0)
                    {
                        S.DR(node.OR);
                    }
                }

                nodes.P();
            }
        }

        /// <summary>
        /// Scans layers in index order and, per key data.O, links each begin marker to the previous
        /// begin marker with that key through graphAdapter.WA, and likewise for end markers. Begin
        /// markers of one key on layers 2, 3 and 4 give WA(b2, b3) and WA(b3, b4).
        /// </summary>
        internal virtual void ZR(HTR layers, PTR graphAdapter)
        {
            if (!RL)
            {
                return;
            }

            OOL lastBegin = new OOL();
            OOL lastEnd = new OOL();
            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                TAR nodes = layer.O;
                for (GRR cell = nodes.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    QTR data = U.U(node);
                    if (data.AR == EIR.G)
                    {
                        object key = data.O;
                        VAR previous = (VAR)lastBegin.K(key);
                        // No link is added when previous.ER(node) is non-null.
                        if (previous != null && previous.ER(node) == null)
                        {
                            graphAdapter.WA(previous, node);
                        }

                        // The map always moves on to the newest marker, linked or not.
                        lastBegin.G(key, node);
                    }

                    if (data.AR == EIR.F)
                    {
                        object key = data.O;
                        VAR previous = (VAR)lastEnd.K(key);
                        if (previous != null && previous.ER(node) == null)
                        {
                            graphAdapter.WA(previous, node);
                        }

                        lastEnd.G(key, node);
                    }
                }
            }
        }

        /// <summary>
        /// YR runs first so every record's U has been called before rootGroup.R uses the adapter.
        /// </summary>
        internal virtual void QR(HTR layers, PTR graphAdapter)
        {
            if (!RL)
            {
                return;
            }

            YR();
            rootGroup.R(layers, graphAdapter);
        }

        /// <summary>
        /// The root's U runs before that of each record in aha, in list order.
        /// </summary>
        internal virtual void YR()
        {
            rootGroup.U();
            QE groups = rootGroup.aha.YR();
            while (groups.J)
            {
                KIA group = (KIA)groups.T();
                group.U();
            }
        }

        /// <summary>
        /// Clears begin and end markers out in three steps: first from each layer's node list, then
        /// from the records through rootGroup.L(U), then from the graph with S.FR. Each layer is
        /// given its pruned list back through G.
        /// </summary>
        internal virtual void PR(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                TAR nodes = layer.O;
                for (GRR cell = nodes.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    EIR kind = U.U(node).AR;
                    if (kind == EIR.G || kind == EIR.F)
                    {
                        nodes.DR(cell);
                    }
                }

                layer.G(nodes);
            }

            rootGroup.L(U);
            IRR allNodes = S.CA();
            while (allNodes.Q)
            {
                VAR node = allNodes.IR;
                EIR kind = U.U(node).AR;
                if (kind == EIR.G || kind == EIR.F)
                {
                    S.FR(node);
                }

                allNodes.P();
            }
        }

        /// <summary>
        /// Writes each node's ER text followed by a space on one line of Console.Out.
        /// </summary>
        internal virtual void BR(TAR nodes)
        {
            IRR it = nodes.EA();
            while (it.Q)
            {
                Console.Out.Write(ER(it.IR) + ' ');
                it.P();
            }

            Console.Out.WriteLine();
        }

        /// <summary>
        /// Text for a node: "&lt;null&gt;" for null, the label stored under HKL.R when present,
        /// else the node's ToString().
        /// </summary>
        internal virtual string ER(VAR node)
        {
            BXR labels = S.IR(HKL.R);
            if (node == null)
            {
                return "<null>";
            }

            if (labels.O(node) == null)
            {
                return node.ToString();
            }

            return labels.O(node).ToString();
        }

        /// <summary>
        /// H runs before and P after building the text, so the text is built between an H and a P
        /// call. Each layer gives one line after the title.
        /// </summary>
        internal virtual string HR(HTR layers, string title)
        {
            H();
            StringBuilder text = new StringBuilder();
            text.Append(title + "\n");
            for (int i = 0; i < layers.V(); i++)
            {
                text.Append(HR(layers.W(i)));
                text.Append('\n');
            }

            P();
            return text.ToString();
        }

        internal virtual string HR(FXR[] layers, string title)
        {
            H();
            StringBuilder text = new StringBuilder();
            text.Append(title + "\n");
            for (int i = 0; i < layers.Length; i++)
            {
                text.Append(HR(layers[i]));
                text.Append('\n');
            }

            P();
            return text.ToString();
        }

        /// <summary>
        /// Each entry is followed by two spaces.
        /// </summary>
        internal virtual string HR(FXR nodes)
        {
            StringBuilder text = new StringBuilder();
            ZY it = nodes.QR();
            while (it.Q)
            {
                VAR node = (VAR)it.AR;
                QTR data = U.U(node);
                text.Append(HR(node, data) + "  ");
                it.P();
            }

            return text.ToString();
        }

        /// <summary>
        /// Starts with the layer kind as a number, e.g. "TYPE=2: " for a kind whose value is 2,
        /// then each node's text.
        /// </summary>
        internal virtual string HR(NTR layer)
        {
            StringBuilder text = new StringBuilder();
            text.Append("TYPE=" + (sbyte)layer.K + ": ");
            IRR it = layer.O.EA();
            while (it.Q)
            {
                VAR node = it.IR;
                QTR data = U.U(node);
                text.Append(HR(node, data) + "  ");
                it.P();
            }

            return text.ToString();
        }

        /// <summary>
        /// Returns empty when there is no HKL.R label map. Plain nodes of the default kind give
        /// "N(label)[group label]", begin markers "BEGIN(label of O)", end markers "END(label of
        /// O)", and any other kind keeps "?(node)[group label]".
        /// </summary>
        internal virtual string HR(VAR node, QTR data)
        {
            BXR labels = S.IR(HKL.R);
            if (labels == null)
            {
                return string.Empty;
            }

            string text = "?(" + node.ToString() + ")";
            KIA group = rootGroup.R((object)node);
            // The group label stays "?" when the node has no record or the record has no group
            // node.
            object groupLabel = "?";
            if (group != null && group.agu != null)
            {
                groupLabel = labels.O(group.agu);
            }

            text = text + "[" + groupLabel + "]";
            if (data.AR == default(EIR))
            {
                text = "N(" + labels.O(node) + ")[" + groupLabel + "]";
            }
            else if (data.AR == EIR.G)
            {
                DTR.UJR begin = (DTR.UJR)data;
                text = "BEGIN(" + labels.O(begin.O) + ")";
            }
            else if (data.AR == EIR.F)
            {
                DTR.UJR end = (DTR.UJR)data;
                text = "END(" + labels.O(end.O) + ")";
            }

            return text;
        }

        /// <summary>
        /// string.Concat turns a null label into an empty string.
        /// </summary>
        internal virtual string NR(VAR node)
        {
            BXR labels = S.IR(HKL.R);
            return string.Concat(string.Empty, labels.O(node));
        }

        /// <summary>
        /// Insets stored under HKL.U for the node, converted by DOL.R; a missing map or a null
        /// result gives zero insets. Null only when RL is false.
        /// </summary>
        internal virtual FP XA(VAR node)
        {
            if (!RL)
            {
                return null;
            }

            FP insets = null;
            BXR insetsMap = S.IR(HKL.U);
            if (insetsMap != null)
            {
                insets = DOL.R(insetsMap.O(node));
            }

            if (insets == null)
            {
                insets = new FP(0d, 0d, 0d, 0d);
            }

            return insets;
        }

        internal virtual void RA(VVA partition, NTR layer, bool upper, double margin)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.R(partition, layer, upper, margin);
        }

        /// <summary>
        /// Sets vertical margins for groups whose begin markers lie on this layer and that the
        /// partition holds. On the upper side at the group's IR layer, UR = NL(node) + margin -
        /// position: NL 100, margin 10 and position 80 give 30. On the lower side at the VR layer,
        /// KR = position + margin and WR = KR - NL(node): position 200, margin 10 and NL 150 give
        /// KR 210 and WR 60.
        /// </summary>
        internal virtual void AA(VVA partition, NTR layer, bool upper, double margin)
        {
            if (!RL)
            {
                return;
            }

            GY grid = partition.T();
            for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
            {
                VAR node = (VAR)cell.M;
                QTR data = U.U(node);
                if (data.AR != EIR.G)
                {
                    continue;
                }

                KIA group = XL(data.Q);
                if (!partition.M(group))
                {
                    continue;
                }

                double position = partition.W(group);
                FP insets = XA(group.agu);
                LZR labelInsets = LZR.T(S, group.agu);
                // If SR later runs with the same NL values, its points NL - UR and NL + WR come
                // out at position - margin and position + margin.
                if (upper)
                {
                    if (group.IR == layer)
                    {
                        group.UR = S.NL(node) + margin - position;
                        group.OR = position;
                        // The grid is updated only when the partition has one from T(); the upper
                        // edge adds insets.R, the lower edge labelInsets.W.
                        if (grid != null)
                        {
                            VVA.IVA gridCell = partition.I(group);
                            grid.I(gridCell.M, gridCell.I, position + insets.R);
                        }
                    }
                }
                else if (group.VR == layer)
                {
                    group.KR = position + margin;
                    group.WR = position + margin - S.NL(node);
                    if (grid != null)
                    {
                        VVA.IVA gridCell = partition.I(group);
                        grid.I(gridCell.M, gridCell.I, position + labelInsets.W);
                    }
                }
            }
        }

        public virtual double LA
        {
            get { return groupSpacing; }
            set { groupSpacing = value; }
        }

        internal virtual void SA(HTR layers)
        {
            if (RL)
            {
                rootGroup.U(layers, U);
            }
        }

        internal virtual void UA(HTR layers)
        {
            if (RL)
            {
                rootGroup.R(layers, U);
            }
        }

        /// <summary>
        /// Marks every begin and end marker true in flags, runs XR with those flags and AR, then
        /// clears the flag again on markers whose layer K lies inside their group's agw..I span.
        /// For a group on 2..6, a marker on layer 7 stays true and one on 4 goes back to false.
        /// </summary>
        internal virtual void WA(HTR layers, KRR flags)
        {
            if (!RL)
            {
                return;
            }

            IRR nodes = S.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                QTR data = U.U(node);
                if (data.AR == EIR.G || data.AR == EIR.F)
                {
                    flags.Z(node, true);
                }

                nodes.P();
            }

            XR(layers, flags);
            AR(layers);
            IRR markers = S.CA();
            while (markers.Q)
            {
                VAR node = markers.IR;
                QTR data = U.U(node);
                if (data.AR == EIR.G || data.AR == EIR.F)
                {
                    KIA group = XL(data.Q);
                    if (group.agw != null && group.I != null && group.agw.T <= data.K && group.I.T >= data.K)
                    {
                        flags.Z(node, false);
                    }
                }

                markers.P();
            }
        }

        public virtual void MA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.R(layers);
        }

        /// <summary>
        /// Nodes of kind EIR.I or EIR.V lose their group through S(null) and are put under the root
        /// record; XR and AR then run on the new assignment.
        /// </summary>
        public virtual void IA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            IRR nodes = S.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                QTR data = U.U(node);
                if (data.AR == EIR.I || data.AR == EIR.V)
                {
                    DTR.BVR nodeData = (DTR.BVR)data;
                    nodeData.S(null);
                    rootGroup.R(node, (KIA)rootGroup);
                }

                nodes.P();
            }

            XR(layers);
            AR(layers);
        }

        /// <summary>
        /// True when the agz table has a record for the node; false whenever RL is false.
        /// </summary>
        public virtual bool VA(VAR node)
        {
            if (!RL)
            {
                return false;
            }

            return !(rootGroup.agz.O(node) == null);
        }

        /// <summary>
        /// Gives every edge end at a group node a marker node made by graphAdapter.MA on a chosen
        /// layer of that group, and moves the end to it. Ends whose edge data has a Z (source) or H
        /// (target) value share one marker per group node and value through the VVR-keyed map. Runs
        /// between H and P, then sets each new marker's begin and end spacing to half of
        /// GetSpacingSize().R.
        /// </summary>
        internal virtual void JA(HTR layers, PTR graphAdapter)
        {
            if (!RL)
            {
                return;
            }

            H();
            CTL markers = new OOL();
            TAR createdMarkers = new TAR();
            PXR edges = S.GA();
            while (edges.Q)
            {
                OXR edge = edges.UR;
                YTR edgeData = U.S(edge);
                VAR source = edge.Q;
                VAR target = edge.P;
                if (VA(source))
                {
                    VAR marker = null;
                    object key = null;
                    if (edgeData.Z != null)
                    {
                        // Edges from the same group node with equal Z values map to one key, so
                        // the second one reuses the first one's marker.
                        key = new VVR(this, source, edgeData.Z);
                        marker = (VAR)markers.K(key);
                    }

                    if (marker == null)
                    {
                        KIA groupInfo = XL(source);
                        NTR firstLayer = groupInfo.agw;
                        NTR lastLayer = groupInfo.I;
                        QTR otherData = U.U(target);
                        if (otherData == null)
                        {
                            throw new InvalidOperationException("nodeData == null for node " + target);
                        }

                        // A constraint flagged H is treated as absent; a usable one is also passed
                        // to graphAdapter.DA with its F value.
                        IQR sourceConstraint = edgeData.F != null && !edgeData.F.H ? edgeData.F : null;
                        if (sourceConstraint != null)
                        {
                            graphAdapter.DA(edge, true, IQR.UR(sourceConstraint.F));
                        }

                        NTR layer;
                        // Layer choice, first match wins: a D constraint picks the group's first
                        // layer and a Z constraint its last; otherwise it depends on whether the
                        // target is a group node and on how the two layer spans relate.
                        if (sourceConstraint != null && sourceConstraint.D)
                        {
                            layer = firstLayer;
                        }
                        else if (sourceConstraint != null && sourceConstraint.Z)
                        {
                            layer = lastLayer;
                        }
                        else if (VA(target))
                        {
                            KIA otherInfo = XL(target);
                            // When target lies below source, or source below the target record's
                            // group node, the marker goes on the last layer and, lacking a
                            // constraint, the edge gets DA with (DFR)2.
                            if (WL(target, source) || WL(source, otherInfo.agu))
                            {
                                layer = lastLayer;
                                if (sourceConstraint == null)
                                {
                                    graphAdapter.DA(edge, true, IQR.UR((DFR)2));
                                }
                            }
                            else if (source == otherInfo.agu)
                            {
                                // Here source equals the target record's group node: the last
                                // layer is chosen only when the source constraint has Q or P and
                                // the target constraint has Z, otherwise the first.
                                IQR targetConstraint = edgeData.Q != null && !edgeData.Q.H ? edgeData.Q : null;
                                if (sourceConstraint != null && targetConstraint != null && targetConstraint.Z
                                    && (sourceConstraint.Q || sourceConstraint.P))
                                {
                                    layer = lastLayer;
                                }
                                else
                                {
                                    layer = firstLayer;
                                }

                                if (sourceConstraint == null)
                                {
                                    graphAdapter.DA(edge, true, IQR.UR((DFR)2));
                                }
                            }
                            else if (firstLayer.T > otherInfo.I.T)
                            {
                                // Spans that do not overlap pick the nearer end: a source span
                                // 8..10 against a target span ending at 5 picks firstLayer.
                                layer = firstLayer;
                            }
                            else if (lastLayer.T < otherInfo.agw.T)
                            {
                                layer = lastLayer;
                            }
                            else
                            {
                                // Overlapping spans pick the middle of the overlap, rounded down:
                                // source 2..8 and target 5..12 give low 5, high 8, layer 6. The
                                // earlier branches leave low <= high whenever each span has agw at
                                // or below I; the exception fires otherwise.
                                int low = Math.Max(firstLayer.T, otherInfo.agw.T);
                                int high = Math.Min(lastLayer.T, otherInfo.I.T);
                                if (high < low)
                                {
                                    throw new InvalidOperationException("huh?");
                                }

                                layer = layers.W((low + high) / 2);
                            }
                        }
                        else if (firstLayer.T > otherData.K)
                        {
                            // A plain target outside the span picks the nearer end layer: a target
                            // on layer 1 with the group on 3..6 gives layer 3.
                            layer = firstLayer;
                        }
                        else if (lastLayer.T < otherData.K)
                        {
                            layer = lastLayer;
                        }
                        else if (sourceConstraint == null && WL(target, source))
                        {
                            // A plain target inside the source group, with no source constraint,
                            // gets the last layer plus DA (DFR)2 on the source side and, if the
                            // target side is unconstrained too, DA (DFR)1 on the target side.
                            layer = lastLayer;
                            graphAdapter.DA(edge, true, IQR.UR((DFR)2));
                            IQR targetConstraint = edgeData.Q != null && !edgeData.Q.H ? edgeData.Q : null;
                            if (targetConstraint == null)
                            {
                                graphAdapter.DA(edge, false, IQR.UR((DFR)1));
                            }
                        }
                        else
                        {
                            // Otherwise the marker shares the plain target's layer K.
                            layer = layers.W(otherData.K);
                        }

                        marker = graphAdapter.MA(source, groupInfo, layer, edge);
                        if (key != null)
                        {
                            markers.G(key, marker);
                        }

                        // Every new marker goes into createdMarkers for the spacing pass at the
                        // end and is passed with groupInfo to rootGroup.R.
                        createdMarkers.K(marker);
                        rootGroup.R((object)marker, groupInfo);
                    }

                    // The port value is read with YS before YR changes the edge, handed to the
                    // marker through US, and ZS then sets IP.S on the edge.
                    IP port = S.YS(edge);
                    S.YR(edge, marker, edge.P);
                    S.US(marker, port);
                    S.ZS(edge, IP.S);
                }

                // The target side mirrors the source side with first and last layers swapped in
                // the nesting cases and (DFR)1 on the target end. It passes edge.Q as it stands
                // after the source-side block, not the local source.
                if (VA(target))
                {
                    VAR marker = null;
                    object key = null;
                    if (edgeData.H != null)
                    {
                        key = new VVR(this, target, edgeData.H);
                        marker = (VAR)markers.K(key);
                    }

                    if (marker == null)
                    {
                        KIA groupInfo = XL(target);
                        NTR firstLayer = groupInfo.agw;
                        NTR lastLayer = groupInfo.I;
                        QTR otherData = U.U(source);
                        if (otherData == null)
                        {
                            throw new InvalidOperationException("nodeData == null for node " + source);
                        }

                        IQR targetConstraint = edgeData.Q != null && !edgeData.Q.H ? edgeData.Q : null;
                        if (targetConstraint != null)
                        {
                            graphAdapter.DA(edge, false, IQR.UR(targetConstraint.F));
                        }

                        NTR layer;
                        if (targetConstraint != null && targetConstraint.D)
                        {
                            layer = firstLayer;
                        }
                        else if (targetConstraint != null && targetConstraint.Z)
                        {
                            layer = lastLayer;
                        }
                        else if (VA(source))
                        {
                            KIA otherInfo = XL(source);
                            if (WL(source, target) || WL(target, otherInfo.agu))
                            {
                                layer = firstLayer;
                                if (targetConstraint == null)
                                {
                                    graphAdapter.DA(edge, false, IQR.UR((DFR)1));
                                }
                            }
                            else if (target == otherInfo.agu)
                            {
                                IQR sourceConstraint = edgeData.F != null && !edgeData.F.H ? edgeData.F : null;
                                if (sourceConstraint != null && targetConstraint != null && sourceConstraint.Z
                                    && (targetConstraint.Q || targetConstraint.P))
                                {
                                    layer = lastLayer;
                                }
                                else
                                {
                                    layer = firstLayer;
                                }

                                if (targetConstraint == null)
                                {
                                    graphAdapter.DA(edge, false, IQR.UR((DFR)1));
                                }
                            }
                            else if (firstLayer.T > otherInfo.I.T)
                            {
                                layer = firstLayer;
                            }
                            else if (lastLayer.T < otherInfo.agw.T)
                            {
                                layer = lastLayer;
                            }
                            else
                            {
                                int low = Math.Max(firstLayer.T, otherInfo.agw.T);
                                int high = Math.Min(lastLayer.T, otherInfo.I.T);
                                if (high < low)
                                {
                                    throw new InvalidOperationException("huh?");
                                }

                                layer = layers.W((low + high) / 2);
                            }
                        }
                        else if (firstLayer.T > otherData.K)
                        {
                            layer = firstLayer;
                        }
                        else if (lastLayer.T < otherData.K)
                        {
                            layer = lastLayer;
                        }
                        else if (targetConstraint == null && WL(source, target))
                        {
                            layer = firstLayer;
                            IQR sourceConstraint = edgeData.F != null && !edgeData.F.H ? edgeData.F : null;
                            if (sourceConstraint == null)
                            {
                                graphAdapter.DA(edge, true, IQR.UR((DFR)2));
                            }

                            graphAdapter.DA(edge, false, IQR.UR((DFR)1));
                        }
                        else
                        {
                            layer = layers.W(otherData.K);
                        }

                        marker = graphAdapter.MA(target, groupInfo, layer, edge);
                        if (key != null)
                        {
                            markers.G(key, marker);
                        }

                        createdMarkers.K(marker);
                        rootGroup.R((object)marker, groupInfo);
                    }

                    IP port = S.PS(edge);
                    S.YR(edge, edge.Q, marker);
                    S.US(marker, port);
                    S.QS(edge, IP.S);
                }

                edges.P();
            }

            // P runs before the spacing pass; without a size stored for the graph under DTR.T the
            // markers get no spacing.
            P();
            WP markerSize = GetSpacingSize();
            if (markerSize == null)
            {
                return;
            }

            // Half the size's R goes to both spacing maps: R 20 gives 10 on each side.
            double halfWidth = markerSize.R * 0.5;
            KRR beginSpacing = (KRR)S.IR(CWA.R);
            KRR endSpacing = (KRR)S.IR(CWA.L);
            IRR created = createdMarkers.EA();
            while (created.Q)
            {
                VAR marker = created.IR;
                beginSpacing.Q(marker, halfWidth);
                endSpacing.Q(marker, halfWidth);
                created.P();
            }
        }

        /// <summary>
        /// Value stored for the graph object itself under DTR.T, or null when no such map exists.
        /// </summary>
        private WP GetSpacingSize()
        {
            BXR sizeMap = S.IR(DTR.T);
            if (sizeMap == null)
            {
                return null;
            }

            return (WP)sizeMap.O(S);
        }

        private bool IsPortKindEight(VAR node, OXR edge, ETR data)
        {
            return IsPortKind(node, edge, data, (sbyte)8);
        }

        private bool IsPortKindFour(VAR node, OXR edge, ETR data)
        {
            return IsPortKind(node, edge, data, (sbyte)4);
        }

        /// <summary>
        /// Picks the constraint at the end where node sits, F at the source and Q otherwise, and
        /// compares its F as an sbyte with kind; no constraint gives false.
        /// </summary>
        private bool IsPortKind(VAR node, OXR edge, ETR data, sbyte kind)
        {
            bool atSource = node == edge.Q;
            YTR edgeData = data.S(edge);
            IQR constraint = atSource ? edgeData.F : edgeData.Q;
            if (constraint == null)
            {
                return false;
            }

            return (sbyte)constraint.F == kind;
        }

        /// <summary>
        /// A head of kind EIR.G is returned on kind alone; otherwise the list is scanned for an
        /// EIR.G node whose data Q is group.
        /// </summary>
        private VAR FindBeginMarker(VAR group, FXR nodes, ETR data)
        {
            VAR first = (VAR)nodes.H;
            if (data.U(first).AR == EIR.G)
            {
                return first;
            }

            return FindMarker(group, nodes, data, EIR.G);
        }

        /// <summary>
        /// Same as FindBeginMarker, using the list's last element and kind EIR.F.
        /// </summary>
        private VAR FindEndMarker(VAR group, FXR nodes, ETR data)
        {
            VAR last = (VAR)nodes.LR;
            if (data.U(last).AR == EIR.F)
            {
                return last;
            }

            return FindMarker(group, nodes, data, EIR.F);
        }

        /// <summary>
        /// Returns the first node cell, in list order, with matching group and kind; entries that
        /// are not nodes are skipped, and null means none matched.
        /// </summary>
        private VAR FindMarker(VAR group, FXR nodes, ETR data, EIR kind)
        {
            for (GRR cell = nodes.WR; cell != null; cell = cell.U())
            {
                if (!(cell.M is VAR))
                {
                    continue;
                }

                VAR node = (VAR)cell.M;
                QTR nodeData = data.U(node);
                if (nodeData.Q != group)
                {
                    continue;
                }

                if (nodeData.AR != kind)
                {
                    continue;
                }

                return node;
            }

            return null;
        }

        /// <summary>
        /// Runs each JVR recorded by the latest KA, in recorded order; the list itself is left as
        /// it is.
        /// </summary>
        internal virtual void TA()
        {
            if (!RL)
            {
                return;
            }

            ZY actions = restoreActions.QR();
            while (actions.Q)
            {
                JVR action = (JVR)actions.AR;
                action.R();
                actions.P();
            }
        }

        /// <summary>
        /// Collects edges whose ends are both EIR.Z nodes of the same group Q and whose source and
        /// target constraint are the same object with Q or P set; each such edge goes into hb and
        /// is passed to graph.BR. hb is cleared first.
        /// </summary>
        internal virtual void OA(JCR graph, ETR layoutData)
        {
            hb.Clear();
            PXR edges = graph.GA();
            while (edges.Q)
            {
                OXR edge = edges.UR;
                YTR edgeData = layoutData.S(edge);
                QTR sourceData = layoutData.U(edge.Q);
                QTR targetData = layoutData.U(edge.P);
                IQR sourceConstraint = edgeData.F;
                if (sourceData.AR == EIR.Z && targetData.AR == sourceData.AR && sourceData.Q == targetData.Q
                    && sourceConstraint != null && sourceConstraint == edgeData.Q
                    && (sourceConstraint.Q || sourceConstraint.P))
                {
                    hb.K(edge);
                    graph.BR(edge);
                }

                edges.P();
            }
        }

        /// <summary>
        /// Clearance for an edge moved onto a marker: half the marker size, plus the spacing
        /// distance G, plus the larger of the longest label YR and the spacing minimum. Without
        /// spacing data the minimum is 15 and the distance 5: marker R 20 and a label of 12 give 10
        /// + 5 + 15 = 30, a label of 22 gives 37.
        /// </summary>
        private double GetEdgeClearance(OXR edge)
        {
            ZIR spacingData = U.S(edge).T;
            double minimum = spacingData != null ? Math.Max(spacingData.T, spacingData.O) : 15d;
            double labelExtent = 0d;
            YGR[] labels = S.FL(edge);
            if (labels != null)
            {
                for (int i = 0; i < labels.Length; i++)
                {
                    labelExtent = Math.Max(labelExtent, labels[i].W.YR);
                }
            }

            double distance = spacingData != null ? spacingData.G : 5d;
            WP markerSize = GetSpacingSize();
            double halfWidth = markerSize != null ? markerSize.R * 0.5 : 0d;
            return halfWidth + distance + Math.Max(labelExtent, minimum);
        }

        /// <summary>
        /// Like GetEdgeClearance but the length is one end's value: T when node is the source of an
        /// unreversed edge or the target of a reversed one, O otherwise, and 0 with no spacing
        /// data. Marker R 20, G 5 and T 8 give 10 + 5 + 8 = 23.
        /// </summary>
        private double GetEdgeEndClearance(OXR edge, VAR node)
        {
            double length = 0d;
            ZIR spacingData = U.S(edge).T;
            if (spacingData != null)
            {
                bool reversed = U.S(edge).RR;
                if ((edge.Q == node && !reversed) || (edge.P == node && reversed))
                {
                    length = spacingData.T;
                }
                else
                {
                    length = spacingData.O;
                }
            }

            double distance = spacingData != null ? spacingData.G : 5d;
            WP markerSize = GetSpacingSize();
            double halfWidth = markerSize != null ? markerSize.R * 0.5 : 0d;
            return halfWidth + distance + length;
        }

        /// <summary>
        /// Moves edges onto begin or end markers and records a JVR per moved end so TA can undo it.
        /// First each edge in hb goes through S.ER and has both ends put on one marker of the
        /// source's group; then the kind-8 or kind-4 edges of EIR.Z nodes in each layer are moved.
        /// Marker spacing grows to fit each edge, and ends left with VR and H() both 0 are dropped
        /// from the graph, the layer list and the group list.
        /// </summary>
        internal virtual void KA(HTR layers, WJA listener)
        {
            if (!RL)
            {
                return;
            }

            restoreActions.Clear();
            KRR beginSpacing = (KRR)S.IR(CWA.R);
            KRR endSpacing = (KRR)S.IR(CWA.L);
            PXR hiddenEdges = hb.ZA();
            while (hiddenEdges.Q)
            {
                OXR edge = hiddenEdges.UR;
                S.ER(edge);
                VAR source = edge.Q;
                QTR sourceData = U.U(source);
                VAR target = edge.P;
                QTR targetData = U.U(target);
                // A kind-8 constraint at the source picks the group's begin marker on the source's
                // layer, anything else the end marker.
                bool atBegin = IsPortKindEight(source, edge, U);
                VAR group = sourceData.O;
                KIA groupInfo = XL(group);
                FXR groupNodes = groupInfo.R(sourceData.K);
                VAR marker = atBegin ? FindBeginMarker(group, groupNodes, U) : FindEndMarker(group, groupNodes, U);
                // Two actions, source first and target second, both naming the same marker since
                // YR gets the marker for both ends; JVR.R then replays them so each end is
                // restored in turn.
                restoreActions.K(new JVR(this, edge, source, marker));
                restoreActions.K(new JVR(this, edge, target, marker));
                S.YR(edge, marker, marker);
                NTR sourceLayer = layers.W(sourceData.K);
                // A source with VR and H() both 0 is passed to S.BR and taken out of its layer
                // list and its group's list for that layer; the layer gets its list back through G
                // either way.
                if (source.VR == 0 && sourceData.H() == 0)
                {
                    S.BR(source);
                    sourceLayer.O.Remove(source);
                    KIA sourceGroup = XL(sourceData.Q);
                    EIA sourceGroupNodes = sourceGroup.R(sourceData.K);
                    sourceGroupNodes.Remove(source);
                }

                sourceLayer.G(sourceLayer.O);
                NTR targetLayer = layers.W(targetData.K);
                if (target.VR == 0 && targetData.H() == 0)
                {
                    S.BR(target);
                    targetLayer.O.Remove(target);
                    KIA targetGroup = XL(targetData.Q);
                    EIA targetGroupNodes = targetGroup.R(targetData.K);
                    targetGroupNodes.Remove(target);
                }

                targetLayer.G(targetLayer.O);
                // Spacing only grows: the larger of the marker's current value and this edge's
                // clearance is kept.
                if (atBegin)
                {
                    double current = beginSpacing.G(marker);
                    beginSpacing.Q(marker, Math.Max(current, GetEdgeClearance(edge)));
                }
                else
                {
                    double current = endSpacing.G(marker);
                    endSpacing.Q(marker, Math.Max(current, GetEdgeClearance(edge)));
                }

                // The listener is told of each edge after it has been moved.
                listener.L(S, edge);
                hiddenEdges.P();
            }

            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                bool removed = false;
                for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    QTR data = U.U(node);
                    if (data.AR != EIR.Z)
                    {
                        continue;
                    }

                    DTR.BVR portData = (DTR.BVR)data;
                    // Iterates a YXR copy of node.DR(), so changing the node's edges inside the
                    // loop does not disturb the walk.
                    PXR nodeEdges = new YXR(node.DR()).ZA();
                    while (nodeEdges.Q)
                    {
                        OXR edge = nodeEdges.UR;
                        bool atBegin = IsPortKindEight(node, edge, U);
                        bool atEnd = IsPortKindFour(node, edge, U);
                        // Kind 8 picks the begin marker, kind 4 the end marker; other edges stay
                        // on the node.
                        if (atBegin || atEnd)
                        {
                            VAR group = portData.O;
                            KIA groupInfo = XL(group);
                            FXR groupNodes = groupInfo.R(portData.K);
                            VAR marker = atBegin ? FindBeginMarker(group, groupNodes, U) : FindEndMarker(group, groupNodes, U);
                            restoreActions.K(new JVR(this, edge, node, marker));
                            // Only the end at node is replaced by the marker; the other end is
                            // kept.
                            if (edge.Q != node)
                            {
                                S.YR(edge, edge.Q, marker);
                            }
                            else
                            {
                                S.YR(edge, marker, edge.P);
                            }

                            if (atBegin)
                            {
                                double current = beginSpacing.G(marker);
                                beginSpacing.Q(marker, Math.Max(current, GetEdgeEndClearance(edge, node)));
                            }
                            else
                            {
                                double current = endSpacing.G(marker);
                                endSpacing.Q(marker, Math.Max(current, GetEdgeEndClearance(edge, node)));
                            }

                            if (node.VR == 0 && data.H() == 0)
                            {
                                S.BR(node);
                                layer.O.DR(cell);
                                removed = true;
                                KIA ownerGroup = XL(portData.Q);
                                EIA ownerNodes = ownerGroup.R(portData.K);
                                ownerNodes.Remove(node);
                            }
                        }

                        nodeEdges.P();
                    }

                    // Edges listed in data.P move too: the marker's data takes the edge through M
                    // and the node's data drops the cell through W, before the same endpoint and
                    // spacing steps.
                    for (GRR edgeCell = data.P; edgeCell != null; edgeCell = edgeCell.U())
                    {
                        OXR edge = (OXR)edgeCell.M;
                        bool atBegin = IsPortKindEight(node, edge, U);
                        bool atEnd = IsPortKindFour(node, edge, U);
                        if (!atBegin && !atEnd)
                        {
                            continue;
                        }

                        VAR group = portData.O;
                        KIA groupInfo = XL(group);
                        FXR groupNodes = groupInfo.R(portData.K);
                        VAR marker = atBegin ? FindBeginMarker(group, groupNodes, U) : FindEndMarker(group, groupNodes, U);
                        DTR.BVR markerData = (DTR.BVR)U.U(marker);
                        markerData.M(edge);
                        portData.W(edgeCell);
                        restoreActions.K(new JVR(this, edge, node, marker));
                        if (edge.Q != node)
                        {
                            S.YR(edge, edge.Q, marker);
                        }
                        else
                        {
                            S.YR(edge, marker, edge.P);
                        }

                        if (!atBegin)
                        {
                            double current = endSpacing.G(marker);
                            endSpacing.Q(marker, Math.Max(current, GetEdgeEndClearance(edge, node)));
                        }
                        else
                        {
                            double current = beginSpacing.G(marker);
                            beginSpacing.Q(marker, Math.Max(current, GetEdgeEndClearance(edge, node)));
                        }

                        if (node.VR == 0 && data.H() == 0)
                        {
                            S.BR(node);
                            layer.O.DR(cell);
                            removed = true;
                            KIA ownerGroup = XL(portData.Q);
                            EIA ownerNodes = ownerGroup.R(portData.K);
                            ownerNodes.Remove(node);
                        }
                    }
                }

                // The layer's list is handed back through G only when a node was removed from it.
                if (removed)
                {
                    layer.G(layer.O);
                }
            }
        }

        /// <summary>
        /// Reverses GA: for each edge with an entry in replacedSources or replacedTargets, the
        /// original node is re-added with ER when graph.WA is false, takes the EL value of the
        /// current end through US, gets the edge end back through YR, and the port read before YR
        /// is set again with BS or ES.
        /// </summary>
        internal virtual void CA(JCR graph)
        {
            if (!RL)
            {
                return;
            }

            PXR edges = graph.GA();
            while (edges.Q)
            {
                OXR edge = edges.UR;
                VAR originalSource = (VAR)replacedSources.O(edge);
                if (originalSource != null)
                {
                    if (!graph.WA(originalSource))
                    {
                        graph.ER(originalSource);
                    }

                    IP sourcePort = graph.YS(edge);
                    graph.US(originalSource, graph.EL(edge.Q));
                    graph.YR(edge, originalSource, edge.P);
                    graph.BS(edge, sourcePort);
                }

                VAR originalTarget = (VAR)replacedTargets.O(edge);
                if (originalTarget != null)
                {
                    if (!graph.WA(originalTarget))
                    {
                        graph.ER(originalTarget);
                    }

                    IP targetPort = graph.PS(edge);
                    graph.US(originalTarget, graph.EL(edge.P));
                    graph.YR(edge, edge.Q, originalTarget);
                    graph.ES(edge, targetPort);
                }

                edges.P();
            }
        }

        /// <summary>
        /// Moves edges of EIR.Z nodes that have an edge list onto the group's begin or end marker
        /// on the node's layer, recording the original end for CA, then drops nodes left with VR
        /// and H() both 0 and finishes with FA.
        /// </summary>
        internal virtual void GA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                FXR groupNodes = null;
                bool removed = false;
                for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    QTR nodeData = U.U(node);
                    if (nodeData.AR != EIR.Z)
                    {
                        continue;
                    }

                    GRR edgeCell = nodeData.P;
                    if (edgeCell == null)
                    {
                        continue;
                    }

                    DTR.XJR portData = (DTR.XJR)nodeData;
                    KIA groupInfo = XL(portData.get_Q());
                    OXR edge = (OXR)edgeCell.M;
                    YTR edgeData = U.S(edge);
                    IQR constraint = edge.Q == node ? edgeData.F : edgeData.Q;
                    DTR.BVR otherData = (DTR.BVR)U.U(edge.H(node));
                    // Only the first edge of the list decides whether the node is handled; if it
                    // is, every edge in the list from there on is moved. Skipped: the other end's
                    // group Q is this group's node, the other end is of kind EIR.J or EIR.T, or
                    // the constraint at this end has D or Z.
                    if (otherData.Q == groupInfo.agu)
                    {
                        continue;
                    }

                    if (otherData.AR == EIR.J || otherData.AR == EIR.T)
                    {
                        continue;
                    }

                    if (constraint != null && (constraint.D || constraint.Z))
                    {
                        continue;
                    }

                    // Unless the edge kind is YIR.W, a node on the group's first layer is skipped
                    // when edgeData.AR is true, and one on the last layer when it is false.
                    if (edgeData.XR != YIR.W)
                    {
                        if (groupInfo.agw.T == portData.get_K() && edgeData.AR)
                        {
                            continue;
                        }

                        if (groupInfo.I.T == portData.get_K() && !edgeData.AR)
                        {
                            continue;
                        }
                    }

                    groupNodes = groupInfo.R(portData.get_K());
                    // The head and tail of the group's list for this layer act as the begin and
                    // end markers.
                    VAR begin = (VAR)groupNodes.H;
                    VAR end = (VAR)groupNodes.LR;
                    DTR.BVR beginData = (DTR.BVR)U.U(begin);
                    DTR.BVR endData = (DTR.BVR)U.U(end);
                    for (; edgeCell != null; edgeCell = edgeCell.U())
                    {
                        edge = (OXR)edgeCell.M;
                        VAR other = edge.H(node);
                        DTR.BVR otherPortData = (DTR.BVR)U.U(other);
                        VAR marker;
                        DTR.BVR markerData;
                        // Marker choice by F: outside the begin..end range the nearer marker wins,
                        // inside it the begin marker when node's F <= the other end's F. With
                        // begin F 0, end F 9 and node F 4, another end at 6 picks begin and one at
                        // 2 picks end.
                        if (otherPortData.F < beginData.F)
                        {
                            marker = begin;
                            markerData = beginData;
                        }
                        else if (otherPortData.F > endData.F)
                        {
                            marker = end;
                            markerData = endData;
                        }
                        else if (portData.get_F() <= otherPortData.F)
                        {
                            marker = begin;
                            markerData = beginData;
                        }
                        else
                        {
                            marker = end;
                            markerData = endData;
                        }

                        markerData.M(edge);
                        portData.W(edgeCell);
                        if (edge.Q != node)
                        {
                            S.YR(edge, edge.Q, marker);
                            // The node whose end was replaced is stored per edge for CA.
                            replacedTargets.D(edge, node);
                        }
                        else
                        {
                            S.YR(edge, marker, edge.P);
                            replacedSources.D(edge, node);
                        }
                    }

                    if (node.VR == 0 && portData.H() == 0)
                    {
                        S.BR(node);
                        layer.O.DR(cell);
                        groupNodes.Remove(node);
                        removed = true;
                    }
                }

                // After a removal the layer gets its list back, and members of groupNodes whose
                // node has a null D are taken out of that list.
                if (removed)
                {
                    layer.G(layer.O);
                    for (GRR member = groupNodes.WR; member != null; member = member.U())
                    {
                        if (member.M is VAR && ((VAR)member.M).D == null)
                        {
                            groupNodes.DR(member);
                        }
                    }
                }
            }

            FA(layers);
        }

        /// <summary>
        /// Calls rootGroup.S(layers, U), then for each layer hands the root record the layer's
        /// first cell and gives the layer its node list back through G.
        /// </summary>
        internal virtual void FA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            rootGroup.S(layers, U);
            for (int i = 0; i < layers.V(); i++)
            {
                FXR nodes = layers.W(i).O;
                ((KIA)rootGroup).R(i, nodes.WR);
                layers.W(i).G(nodes);
            }
        }

        /// <summary>
        /// Puts edge ends back on group nodes: edges at an EIR.Z node or at a marker are clipped
        /// against the group's box SR and their end moved to the group node, and EIR.Z nodes are
        /// then passed to S.FR. Each record's SR must already be set, as the SR method does.
        /// </summary>
        internal virtual void DA()
        {
            if (!RL)
            {
                return;
            }

            IRR nodes = S.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                QTR data = U.U(node);
                if (data.AR == EIR.Z)
                {
                    // YXR copies of the edge lists are walked, since the edges' ends change inside
                    // the loops.
                    PXR inEdges = new YXR(node.ZR()).ZA();
                    while (inEdges.Q)
                    {
                        OXR edge = inEdges.UR;
                        U.S(edge);
                        KIA groupInfo = XL(data.Q);
                        VAR group = groupInfo.agu;
                        ZP bounds = groupInfo.SR;
                        FXR path = S.OS(edge);
                        // Incoming edges have their path's end clipped, outgoing ones its start;
                        // the new path is stored with KS once the end has moved.
                        YA(path, false, true, new OP(bounds.Q, bounds.P, bounds.H, bounds.XR));
                        S.YR(edge, edge.Q, group);
                        S.KS(edge, path);
                        inEdges.P();
                    }

                    PXR outEdges = new YXR(node.QR()).ZA();
                    while (outEdges.Q)
                    {
                        OXR edge = outEdges.UR;
                        U.S(edge);
                        KIA groupInfo = XL(data.Q);
                        VAR group = groupInfo.agu;
                        FXR path = S.OS(edge);
                        ZP bounds = groupInfo.SR;
                        S.YR(edge, group, edge.P);
                        YA(path, true, false, new OP(bounds.Q, bounds.P, bounds.H, bounds.XR));
                        S.KS(edge, path);
                        outEdges.P();
                    }

                    S.FR(node);
                }
                else if (data.AR == EIR.G || data.AR == EIR.F)
                {
                    PXR edges = new YXR(node.DR()).ZA();
                    while (edges.Q)
                    {
                        OXR edge = edges.UR;
                        VAR other = edge.H(node);
                        U.U(other);
                        YTR edgeData = U.S(edge);
                        // Edges of kind YIR.I keep their ends; for the others the marker end is
                        // found by whether the marker is edge.P or edge.Q.
                        if (edgeData.XR != YIR.I)
                        {
                            KIA groupInfo = XL(data.Q);
                            VAR group = groupInfo.agu;
                            if (edge.P == node)
                            {
                                FXR path = S.OS(edge);
                                ZP bounds = groupInfo.SR;
                                YA(path, false, true, new OP(bounds.Q, bounds.P, bounds.H, bounds.XR));
                                S.YR(edge, edge.Q, group);
                                S.KS(edge, path);
                            }
                            else if (edge.Q == node)
                            {
                                FXR path = S.OS(edge);
                                ZP bounds = groupInfo.SR;
                                S.YR(edge, group, edge.P);
                                YA(path, true, false, new OP(bounds.Q, bounds.P, bounds.H, bounds.XR));
                                S.KS(edge, path);
                            }
                        }

                        edges.P();
                    }
                }

                nodes.P();
            }
        }

        /// <summary>
        /// Runs rootGroup's R on each layer, then, if a size is stored for the graph, makes each
        /// marker at least edgeCount × markerSize.L tall while keeping its RS width. Edges whose XR
        /// kind is 6 are not counted: 3 counted edges with L 10 and AS 20 give max(30, 20) = 30.
        /// </summary>
        internal virtual void ZA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            for (int i = 0; i < layers.V(); i++)
            {
                ((KIA)rootGroup).R(layers.W(i), S);
            }

            WP markerSize = GetSpacingSize();
            if (markerSize == null)
            {
                return;
            }

            IRR nodes = S.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                EIR kind = U.U(node).AR;
                if (kind == EIR.G || kind == EIR.F)
                {
                    int edgeCount = 0;
                    PXR edges = node.DR();
                    while (edges.Q)
                    {
                        OXR edge = edges.UR;
                        if ((sbyte)U.S(edge).XR != 6)
                        {
                            edgeCount++;
                        }

                        edges.P();
                    }

                    double height = Math.Max(edgeCount * markerSize.L, S.AS(node));
                    S.WS(node, new WP(S.RS(node), height));
                }

                nodes.P();
            }
        }

        /// <summary>
        /// Stores each BVR node's index within its layer through L; the index counts every node in
        /// the list, BVR or not, so it matches the list position.
        /// </summary>
        internal virtual void QA(HTR layers)
        {
            if (!RL)
            {
                return;
            }

            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                int position = 0;
                for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    QTR data = U.U(node);
                    if (data is DTR.BVR)
                    {
                        DTR.BVR nodeData = (DTR.BVR)data;
                        nodeData.L(position);
                    }

                    position++;
                }
            }
        }

        /// <summary>
        /// Clips a path at its start, end or both. Points for which bounds.MR is true are taken off
        /// that end with XR or SR until the first point where MR is false, and a point from
        /// ClipToBounds between the last removed point and that one is put on that end. With a, b
        /// inside and c, d outside, clipping the start gives [clip(b, c), c, d].
        /// </summary>
        internal virtual void YA(FXR path, bool clipStart, bool clipEnd, OP bounds)
        {
            // Paths with fewer than two points are left as they are.
            if (path.Count < 2)
            {
                return;
            }

            FXR original = new FXR(path.QR());
            if (clipStart)
            {
                IP inside = null;
                IP outside = null;
                while (!path.P)
                {
                    if (!bounds.MR((IP)path.H))
                    {
                        outside = (IP)path.H;
                        break;
                    }

                    inside = (IP)path.XR();
                }

                // When no point was removed, or every point was so outside stays null and
                // ClipToBounds returns null, nothing is added.
                if (inside != null)
                {
                    IP clipped = ClipToBounds(inside, outside, bounds);
                    if (clipped != null)
                    {
                        path.V(clipped);
                    }
                }
            }

            if (clipEnd)
            {
                IP inside = null;
                IP outside = null;
                while (!path.P)
                {
                    if (!bounds.MR((IP)path.LR))
                    {
                        outside = (IP)path.LR;
                        break;
                    }

                    inside = (IP)path.SR();
                }

                if (inside != null)
                {
                    IP clipped = ClipToBounds(inside, outside, bounds);
                    if (clipped != null)
                    {
                        path.J(clipped);
                    }
                }
            }

            // If clipping leaves fewer than two points, the original points are put back.
            if (path.Count < 2)
            {
                path.Clear();
                path.RA(original);
            }
        }

        /// <summary>
        /// True when the R and L spans differ by less than Epsilon, so the segment runs at 45
        /// degrees: (0, 0) to (5, 5.0005) counts.
        /// </summary>
        private static bool IsDiagonal(IP first, IP second)
        {
            double dx = Math.Abs(first.R - second.R);
            double dy = Math.Abs(first.L - second.L);
            return Math.Abs(dx - dy) < Epsilon;
        }

        /// <summary>
        /// Diagonal segments are cut with MP.LL against the box; others start from inside's U and W
        /// values and, on each axis where outside lies beyond the box, take that box edge. With JA
        /// 10 and YR 50, an outside R of 70 sets x to 60 and one of 5 sets it to 10.
        /// </summary>
        private IP ClipToBounds(IP inside, IP outside, OP bounds)
        {
            if (inside == null || outside == null)
            {
                return null;
            }

            if (IsDiagonal(inside, outside))
            {
                return MP.LL(new MP(bounds), new LP(inside, outside), Epsilon);
            }

            double x = inside.U;
            double y = inside.W;
            if (outside.R < bounds.JA)
            {
                x = bounds.JA;
            }
            else if (outside.R > bounds.JA + bounds.YR)
            {
                x = bounds.JA + bounds.YR;
            }

            if (outside.L < bounds.TA)
            {
                y = bounds.TA;
            }
            else if (outside.L > bounds.TA + bounds.PR)
            {
                y = bounds.TA + bounds.PR;
            }

            return new IP(x, y);
        }

        /// <summary>
        /// Assigns nodes of kind EIR.L or EIR.W in BIR.L layers to the group whose begin and end
        /// markers enclose them in layer order, tracking open groups in openGroups starting from
        /// the root record. When any such layer exists, LR and QA run afterwards.
        /// </summary>
        public virtual void PA(HTR layers, PTR graphAdapter)
        {
            if (!RL)
            {
                return;
            }

            bool found = false;
            for (int i = 0; i < layers.V(); i++)
            {
                NTR layer = layers.W(i);
                if (layer.K != BIR.L)
                {
                    continue;
                }

                found = true;
                KIA current = rootGroup;
                FXR openGroups = new FXR();
                openGroups.K(current);
                for (GRR cell = layer.O.WR; cell != null; cell = cell.U())
                {
                    VAR node = (VAR)cell.M;
                    DTR.BVR data = (DTR.BVR)U.U(node);
                    if (data.AR == EIR.L || data.AR == EIR.W)
                    {
                        data.S(current.agu);
                        current.L(node);
                        rootGroup.R(current.agu, data);
                    }
                    else if (data.AR == EIR.G)
                    {
                        // A begin marker makes its group current and adds it to openGroups with
                        // RR; an end marker calls XR on openGroups and takes AR as the current
                        // group again.
                        current = XL(data.Q);
                        openGroups.RR(current);
                    }
                    else if (data.AR == EIR.F)
                    {
                        openGroups.XR();
                        current = (KIA)openGroups.AR();
                    }
                }
            }

            if (found)
            {
                LR(layers);
                QA(layers);
            }
        }

        /// <summary>
        /// True for begin and end markers.
        /// </summary>
        internal virtual bool BA(VAR node)
        {
            EIR kind = U.U(node).AR;
            return kind == EIR.G || kind == EIR.F;
        }

        /// <summary>
        /// Clears edge data at group-node ends: NJR data gets J(true or false, null) plus L(null)
        /// at the source or R(null) at the target, HJR data only the J call.
        /// </summary>
        internal virtual void EA()
        {
            PXR edges = S.GA();
            while (edges.Q)
            {
                OXR edge = edges.UR;
                if (VA(edge.Q))
                {
                    YTR edgeData = U.S(edge);
                    if (edgeData is DTR.NJR)
                    {
                        DTR.NJR groupEdge = (DTR.NJR)edgeData;
                        groupEdge.J(true, null);
                        groupEdge.L(null);
                    }
                    else if (edgeData is DTR.HJR)
                    {
                        DTR.HJR groupEdge = (DTR.HJR)edgeData;
                        groupEdge.J(true, null);
                    }
                }

                // Only the end that lies at a group node is reset.
                if (VA(edge.P))
                {
                    YTR edgeData = U.S(edge);
                    if (edgeData is DTR.NJR)
                    {
                        DTR.NJR groupEdge = (DTR.NJR)edgeData;
                        groupEdge.J(false, null);
                        groupEdge.R(null);
                    }
                    else if (edgeData is DTR.HJR)
                    {
                        DTR.HJR groupEdge = (DTR.HJR)edgeData;
                        groupEdge.J(false, null);
                    }
                }

                edges.P();
            }
        }

        /// <summary>
        /// Widens the partition when the distance KR between its left and right grids is below
        /// minimumWidth and adds the same amount to scale: width 40 against 60 gives
        /// partition.W(20) and scale + 20. The scale passes through unchanged when RL is false.
        /// </summary>
        internal virtual double HA(VVA partition, double minimumWidth, double scale)
        {
            if (RL)
            {
                GY left = partition.T().W(false, false);
                GY right = partition.F().W(false, false);
                double width = left.KR(right);
                if (width < minimumWidth)
                {
                    double delta = minimumWidth - width;
                    partition.W(delta);
                    scale += delta;
                }
            }

            return scale;
        }

        /// <summary>
        /// Numbers every record by its aha index in AR, so mins and maxs can be indexed by record,
        /// then per layer computes each record's position range and shifts positions, adding the
        /// shift count to counts[layer]. counts needs at least layers.Length entries.
        /// </summary>
        internal virtual void NA(FXR[] layers, int[] positions, int[] counts)
        {
            int[] mins = new int[rootGroup.aha.get_Count()];
            int[] maxs = new int[rootGroup.aha.get_Count()];
            IComparer comparer = new LayerRangeComparer(positions, mins, maxs);
            for (int i = 0; i < rootGroup.aha.get_Count(); i++)
            {
                KIA group = (KIA)rootGroup.aha.UA(i);
                group.AR = i;
            }

            for (int layer = 0; layer < layers.Length; layer++)
            {
                KIA root = rootGroup;
                ComputePositionRange(root, positions, layer, mins, maxs);
                counts[layer] += AdjustPositions(root, layer, positions, mins, maxs, comparer, 0);
            }
        }

        /// <summary>
        /// Sorts a copy of the record's items for this layer with LayerRangeComparer and walks
        /// them. Each node with a position of 0 or more is moved up by the running count; a
        /// spanning child record adds 1 before it when the item before touches its min, and 1 after
        /// it when the item after starts at or below its max. The count is threaded through the
        /// recursion and returned.
        /// </summary>
        private int AdjustPositions(KIA group, int layer, int[] positions, int[] mins, int[] maxs, IComparer comparer, int count)
        {
            EIA layerNodes = group.R(layer);
            KRA sorted = new KRA((DRA)layerNodes);
            MWR.T((DXR)sorted, comparer);
            for (int i = 0; i < sorted.get_Count(); i++)
            {
                object item = sorted.UA(i);
                if (!(item is KIA))
                {
                    VAR node = (VAR)item;
                    int position = positions[node.Z];
                    if (position >= 0)
                    {
                        position += count;
                        positions[node.Z] = position;
                    }

                    continue;
                }

                KIA child = (KIA)item;
                bool spans = !(mins[child.AR] == maxs[child.AR]);
                if (spans && i > 0)
                {
                    object previous = sorted.UA(i - 1);
                    if (previous is VAR)
                    {
                        VAR previousNode = (VAR)previous;
                        // The previous node's stored position already includes count, so count is
                        // subtracted before comparing it with -1 and with the child's min.
                        // Previous node at 3, count 0 and a child range 3..5 make count 1.
                        int previousPosition = positions[previousNode.Z] - count;
                        if (previousPosition == -1 || previousPosition == mins[child.AR])
                        {
                            count++;
                        }
                    }
                    else if (maxs[((KIA)previous).AR] == mins[child.AR])
                    {
                        count++;
                    }
                }

                count = AdjustPositions(child, layer, positions, mins, maxs, comparer, count);
                if (!spans)
                {
                    continue;
                }

                if (i >= sorted.get_Count() - 1)
                {
                    continue;
                }

                object next = sorted.UA(i + 1);
                if (next is VAR)
                {
                    VAR nextNode = (VAR)next;
                    // After the child, a next node at or below the child's max, or a next record
                    // whose min is, adds 1: child 3..5 and a next node at 5 give one more.
                    if (positions[nextNode.Z] <= maxs[child.AR])
                    {
                        count++;
                    }
                }
                else if (mins[((KIA)next).AR] <= maxs[child.AR])
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Post-order: a record's range is the min and max position of its nodes and of its child
        /// records' ranges; nodes with negative positions are left out. A record with no positioned
        /// node keeps min int.MaxValue and max -1.
        /// </summary>
        private void ComputePositionRange(KIA group, int[] positions, int layer, int[] mins, int[] maxs)
        {
            mins[group.AR] = int.MaxValue;
            maxs[group.AR] = -1;
            FXR layerNodes = group.R(layer);
            for (GRR cell = layerNodes.WR; cell != null; cell = cell.U())
            {
                if (cell.M is KIA)
                {
                    KIA child = (KIA)cell.M;
                    ComputePositionRange(child, positions, layer, mins, maxs);
                    int childMin = mins[child.AR];
                    if (childMin >= 0)
                    {
                        mins[group.AR] = Math.Min(mins[group.AR], childMin);
                    }

                    int childMax = maxs[child.AR];
                    if (childMax >= 0)
                    {
                        maxs[group.AR] = Math.Max(maxs[group.AR], childMax);
                    }

                    continue;
                }

                VAR node = (VAR)cell.M;
                int position = positions[node.Z];
                if (position < 0)
                {
                    continue;
                }

                mins[group.AR] = Math.Min(mins[group.AR], position);
                maxs[group.AR] = Math.Max(maxs[group.AR], position);
            }
        }

        /// <summary>
        /// Record for the node from agz; null when RL is false or the node has none.
        /// </summary>
        internal virtual KIA XL(VAR node)
        {
            if (!RL)
            {
                return null;
            }

            KIA group = (KIA)rootGroup.agz.O(node);
            return group;
        }

        /// <summary>
        /// Reads rootGroup, so it throws once FR has nulled it.
        /// </summary>
        public virtual bool RL
        {
            get { return rootGroup.R(); }
        }

        /// <summary>
        /// Reports the nodes under the node's record to visitor, as VisitChildren does.
        /// </summary>
        public virtual void AL(VAR node, TVR.SVR visitor)
        {
            if (!RL)
            {
                return;
            }

            KIA group = XL(node);
            VisitChildren(group, visitor);
        }

        /// <summary>
        /// Depth first in W() order: node items are reported with the record's group node as
        /// parent, and child records are entered but not reported themselves.
        /// </summary>
        private void VisitChildren(KIA group, TVR.SVR visitor)
        {
            if (!RL)
            {
                return;
            }

            QE children = group.W().YR();
            while (children.J)
            {
                object child = children.T();
                if (child is VAR)
                {
                    visitor.S((VAR)child, group.agu);
                }
                else if (child is KIA)
                {
                    VisitChildren((KIA)child, visitor);
                }
            }
        }

        /// <summary>
        /// Gathers the nodes of the tree rooted at the specified node.
        /// </summary>
        public virtual TAR LL(VAR node)
        {
            if (!RL)
            {
                return null;
            }

            // Only node items reach NodeCollector, so nested group records add their nodes but no
            // entry of their own; null when RL is false.
            TAR descendants = new TAR();
            VisitChildren(XL(node), new NodeCollector(descendants));
            return descendants;
        }

        /// <summary>
        /// Direct children of the node's record, in W() order: nodes as they are and child records
        /// as their group nodes. A record holding n1 and a child record g gives [n1, g.agu].
        /// </summary>
        public virtual TAR SL(VAR node)
        {
            if (!RL)
            {
                return null;
            }

            KIA group = XL(node);
            TAR children = new TAR();
            QE it = group.W().YR();
            while (it.J)
            {
                object child = it.T();
                if (child is VAR)
                {
                    children.K(child);
                }
                else
                {
                    KIA childGroup = (KIA)child;
                    children.K(childGroup.agu);
                }
            }

            return children;
        }

        public virtual VAR UL(VAR node)
        {
            if (!RL)
            {
                return null;
            }

            // Group node of the record that rootGroup.R returns for node; null when RL is false.
            return rootGroup.R((object)node).agu;
        }

        /// <summary>
        /// Determines if the specified node is a descendant of a given node in the node hierarchy.
        /// </summary>
        public virtual bool WL(VAR node, VAR ancestor)
        {
            // Starts from the node's parent, so a node is not its own descendant. With ancestor
            // null, the climb ends at null and every node counts as a descendant.
            VAR current = UL(node);
            while (ancestor != current && current != null)
            {
                current = UL(current);
            }

            return current == ancestor;
        }

        /// <summary>
        /// Determines if both end nodes of the specified edge are descendants of the given node.
        /// </summary>
        internal virtual bool ML(VAR group, OXR edge)
        {
            // A null group contains every edge.
            if (group == null)
            {
                return true;
            }

            VAR source = edge.Q;
            VAR target = edge.P;
            if (!WL(source, group))
            {
                return false;
            }

            return WL(target, group);
        }

        /// <summary>
        /// Installed under HKL.S by the constructor; K answers VA for the item, so items must be
        /// VAR.
        /// </summary>
        private sealed class GroupNodePredicate : UB
        {
            private readonly TVR owner;

            public GroupNodePredicate(TVR owner)
            {
                this.owner = owner;
            }

            public override bool K(object item)
            {
                return owner.VA((VAR)item);
            }
        }

        /// <summary>
        /// Adds the node it is given only when parent is null; otherwise it climbs by UL until the
        /// parent is null and adds that topmost node, so a node three levels deep adds its
        /// top-level ancestor.
        /// </summary>
        private sealed class TopLevelCollector : TVR.SVR
        {
            private readonly DXR result;

            private readonly TVR owner;

            public TopLevelCollector(TVR owner, DXR result)
            {
                this.owner = owner;
                this.result = result;
            }

            public void S(VAR node, VAR parent)
            {
                if (parent == null)
                {
                    result.K(node);
                    return;
                }

                S(parent, owner.UL(parent));
            }
        }

        /// <summary>
        /// Orders record items by position range: a node is the single point positions[Z], a record
        /// its mins..maxs range, spanning when the two differ.
        /// </summary>
        private sealed class LayerRangeComparer : TVR.WVR
        {
            private readonly int[] positions;

            private readonly int[] mins;

            private readonly int[] maxs;

            public LayerRangeComparer(int[] positions, int[] mins, int[] maxs)
            {
                this.positions = positions;
                this.mins = mins;
                this.maxs = maxs;
            }

            public int Compare(object o1, object o2)
            {
                int firstMin, firstMax, secondMin, secondMax;
                bool firstSpans, secondSpans;
                if (o1 is VAR)
                {
                    firstMin = firstMax = positions[((VAR)o1).Z];
                    firstSpans = false;
                }
                else
                {
                    KIA group = (KIA)o1;
                    firstMin = mins[group.AR];
                    firstMax = maxs[group.AR];
                    firstSpans = !(firstMin == firstMax);
                }

                if (o2 is VAR)
                {
                    secondMin = secondMax = positions[((VAR)o2).Z];
                    secondSpans = false;
                }
                else
                {
                    KIA group = (KIA)o2;
                    secondMin = mins[group.AR];
                    secondMax = maxs[group.AR];
                    secondSpans = !(secondMin == secondMax);
                }

                // Two single points compare by position through MWR.J; disjoint ranges compare by
                // their order.
                if (!firstSpans && !secondSpans)
                {
                    return MWR.J(firstMax, secondMax);
                }

                if (firstMax < secondMin)
                {
                    return -1;
                }

                if (secondMax < firstMin)
                {
                    return 1;
                }

                // Overlapping cases: node 4 against record 2..6 gives 0, node 6 against 2..6 gives
                // 1, and record 2..6 against node 2 gives 1.
                if (firstSpans)
                {
                    if (firstMax > secondMin)
                    {
                        return secondMax > firstMin ? 0 : 1;
                    }

                    return -1;
                }

                if (firstMin < secondMax)
                {
                    return firstMax > secondMin ? 0 : -1;
                }

                return 1;
            }
        }

        /// <summary>
        /// Adds every node it is given, ignoring parent.
        /// </summary>
        private sealed class NodeCollector : TVR.SVR
        {
            private readonly TAR result;

            public NodeCollector(TAR result)
            {
                this.result = result;
            }

            public void S(VAR node, VAR parent)
            {
                result.K(node);
            }
        }

        /// <summary>
        /// Map key pairing a node with an id; Equals and GetHashCode use both parts through their
        /// own Equals and GetHashCode, so JA reuses one marker per node and id.
        /// </summary>
        internal class VVR
        {
            internal readonly object R;

            internal readonly object L;

            private readonly TVR owner;

            internal VVR(TVR owner, object node, object id)
            {
                this.owner = owner;
                R = node;
                L = id;
            }

            public override bool Equals(object obj)
            {
                if (this == obj)
                {
                    return true;
                }

                // The exact runtime type must match, so a subclass instance never equals a VVR.
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }

                VVR other = (VVR)obj;
                if (R != null ? !R.Equals(other.R) : other.R != null)
                {
                    return false;
                }

                return L != null ? L.Equals(other.L) : other.L == null;
            }

            /// <summary>
            /// Hash 31 × hash(R) + hash(L), a null part counting as 0.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = R != null ? R.GetHashCode() : 0;
                hash = 31 * hash + (L != null ? L.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Undo record for one edge end moved to a marker: hc is the edge, L the node that held the
        /// end and S the marker.
        /// </summary>
        internal class JVR
        {
            internal readonly OXR hc;

            internal readonly VAR L;

            internal readonly VAR S;

            private readonly TVR owner;

            internal JVR(TVR owner, OXR edge, VAR originalNode, VAR marker)
            {
                this.owner = owner;
                hc = edge;
                L = originalNode;
                S = marker;
            }

            /// <summary>
            /// Puts L back at whichever end of hc now holds S, the source when both do. L is
            /// re-added through ER when WA is false and takes S's LS and EL values before the edge
            /// changes. For an edge KA gave the marker at both ends, the source action restores the
            /// source, and the target action then finds S only at the target. Throws when neither
            /// end is S.
            /// </summary>
            internal void R()
            {
                if (hc.Q != S && hc.P != S)
                {
                    throw new Exception("Edge should contain endpoint " + S);
                }

                if (!owner.S.WA(L))
                {
                    owner.S.ER(L);
                }

                owner.S.WS(L, owner.S.LS(S));
                owner.S.US(L, owner.S.EL(S));
                if (hc.Q == S)
                {
                    owner.S.YR(hc, L, hc.P);
                }
                else
                {
                    owner.S.YR(hc, hc.Q, L);
                }
            }
        }

        /// <summary>
        /// Visitor callback: receives a node and the group node of the record holding it.
        /// </summary>
        public interface SVR
        {
            void S(VAR node, VAR parent);
        }
    }
}
