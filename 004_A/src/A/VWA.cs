/*
 * Orders the nodes of nested layered groups, so that the boundary layers of each group follow the
 * order of the matching edges at its group node in the parent. Each group is first registered with
 * the many-argument R, which copies its graph and builds id lookups. The single-argument R then
 * links child groups to the parent edges at their boundary and records which child groups sit on
 * each layer. The parameterless R alternates downward and upward sweeps over the whole hierarchy,
 * recursing into child groups layer by layer. It finally returns each node id's position within
 * its own group. One shared MWA comparer is reconfigured before each boundary-layer sort.
 */
namespace A
{
    using B.DR;
    using B.OR;
    using B.OR.PR;
    using B.PR;
    using global::A.OR;
    using Pair = global::zaldaNia.jalsaTro.Algorithms.Util.Tuple;

    #region Using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ArrayList = ArrayList2;
    using Hashtable = Hashtable2;
    using zaldaNia.jalsaTro.Algorithms;
    using zaldaNia.jalsaTro.Algorithms.Util;
    using zaldaNia.jalsaTro.Geometry;
    using zaldaNia.jalsaTro.Algorithms.heaps.order;

    #endregion

    internal class VWA
    {
        /// <summary>
        /// Registered groups, keyed by group id. A node whose id matches a key is a group node with
        /// a nested group behind it.
        /// </summary>
        private CTL infoMap;
        /// <summary>
        /// Set by the first single-argument R call. It is the top of every sweep and of the final
        /// collection, so the parameterless R relies on it being set.
        /// </summary>
        private VWA.IWA rootInfo;
        private JSR config;
        /// <summary>
        /// A single comparer instance reused by both sweeps. Its fields are overwritten before each
        /// sort.
        /// </summary>
        private VWA.MWA comparer;

        public VWA(JSR config)
        {
            infoMap = new OOL();
            comparer = new VWA.MWA();
            this.config = config;
        }

        /// <summary>
        /// Builds an independent copy of one group's graph and stores it, with its layers and
        /// boundary nodes, as an IWA under groupId. Each original node's id is the key used to find
        /// its copy for edges, in-nodes, out-nodes and layers.
        /// </summary>
        public virtual void R(object groupId, JCR graph, KRR layers, int layerCount, TAR inNodes, TAR outNodes, BXR nodeIds, BXR edgeIds, BXR sourceData, BXR targetData, BXR extraData1, BXR extraData2)
        {
            TCR copy = new TCR();
            KRR nodeIdMap = copy.XL();
            NXR edgeIdMap = copy.RL();
            CTL nodeById = new OOL();
            CTL edgeById = new OOL();
            // The source and target data maps exist only when data is given. They are registered
            // on the copy under TQR.R and TQR.L.
            KRR sourceMap = null;
            if (sourceData != null)
            {
                sourceMap = copy.XL();
                copy.WL(TQR.R, sourceMap);
            }
            KRR targetMap = null;
            if (targetData != null)
            {
                targetMap = copy.XL();
                copy.WL(TQR.L, targetMap);
            }
            // Id maps are registered so that LinkChild, CollectChildren and CollectOrder can read
            // node ids back through IR(ODR.R); LinkChild also reads edge ids through IR(ODR.L).
            copy.WL(ODR.R, nodeIdMap);
            copy.WL(ODR.L, edgeIdMap);
            IRR nodeCursor = graph.CA();
            while (nodeCursor.Q)
            {
                VAR node = nodeCursor.IR;
                VAR newNode = copy.KR();
                object nodeId = nodeIds.O(node);
                nodeIdMap.D(newNode, nodeId);
                nodeById.G(nodeId, newNode);
                copy.NS(newNode, graph.KL(node));
                nodeCursor.P();
            }
            PXR edgeCursor = graph.GA();
            while (edgeCursor.Q)
            {
                OXR edge = edgeCursor.UR;
                // Edge ends are resolved through their node ids, so both endpoints must be nodes
                // of the graph whose nodes were just copied.
                VAR newSource = (VAR)nodeById.K(nodeIds.O(edge.Q));
                VAR newTarget = (VAR)nodeById.K(nodeIds.O(edge.P));
                OXR newEdge = copy.GR(newSource, newTarget);
                copy.NS(newEdge, graph.CL(edge));
                object edgeId = edgeIds.O(edge);
                edgeIdMap.D(newEdge, edgeId);
                edgeById.G(edgeId, newEdge);
                if (sourceData != null)
                {
                    // Null values are skipped, so an edge without data has no entry in the copy's
                    // map.
                    object sourceValue = sourceData.O(edge);
                    if (sourceValue != null)
                    {
                        sourceMap.D(newEdge, sourceValue);
                    }
                }
                if (targetData != null)
                {
                    object targetValue = targetData.O(edge);
                    if (targetValue != null)
                    {
                        targetMap.D(newEdge, targetValue);
                    }
                }
                edgeCursor.P();
            }
            // In-node and out-node copies keep the order of the given lists. LinkChild walks them
            // by index.
            VAR[] inCopies = new VAR[inNodes.Count];
            int index = 0;
            GRR inCell = inNodes.WR;
            while (inCell != null)
            {
                inCopies[index] = (VAR)nodeById.K(nodeIds.O(inCell.M));
                inCell = inCell.U();
                index++;
            }
            VAR[] outCopies = new VAR[outNodes.Count];
            index = 0;
            GRR outCell = outNodes.WR;
            while (outCell != null)
            {
                outCopies[index] = (VAR)nodeById.K(nodeIds.O(outCell.M));
                outCell = outCell.U();
                index++;
            }
            // Layers are re-keyed from the original nodes to their copies through the same ids.
            KRR layerMap = copy.XL();
            IRR layerCursor = graph.CA();
            while (layerCursor.Q)
            {
                VAR original = layerCursor.IR;
                object id = nodeIds.O(original);
                layerMap.D(nodeById.K(id), layers.O(original));
                layerCursor.P();
            }
            // The IWA constructor sets up the sequencer at once, so the copy and its layer map
            // must be complete here.
            VWA.IWA info = new VWA.IWA(config, groupId, copy, layerMap, layerCount, inCopies, outCopies, nodeById, edgeById);
            infoMap.G(groupId, info);
        }

        /// <summary>
        /// Attaches the nested groups of an already registered group. LinkChild recurses, so every
        /// group reachable from this one must be registered before this call; nested groups are
        /// found by looking node ids up among the registered groups. CollectChildren(rootInfo)
        /// reruns on each call.
        /// </summary>
        public virtual void R(object groupId)
        {
            VWA.IWA info = (VWA.IWA)infoMap.K(groupId);
            if (rootInfo == null)
            {
                rootInfo = info;
            }
            BXR ids = info.L.IR(ODR.R);
            IRR cursor = info.L.CA();
            while (cursor.Q)
            {
                VAR node = cursor.IR;
                object id = ids.O(node);
                VWA.IWA child = (VWA.IWA)infoMap.K(id);
                if (child != null)
                {
                    LinkChild(info, child);
                }
                cursor.P();
            }
            CollectChildren(rootInfo);
        }

        /// <summary>
        /// For each boundary node of child, finds the edge at the parent's group node that it
        /// corresponds to and stores it in child.W. It then repeats this for the child's own nested
        /// groups. The group node is the parent's copy whose id equals child's group id. Only the
        /// first matching edge per boundary node is kept, and a node with no match gets no entry.
        /// </summary>
        private void LinkChild(VWA.IWA parent, VWA.IWA child)
        {
            BXR childIds = child.L.IR(ODR.R);
            VAR groupNode = (VAR)parent.J.K(child.R);
            BXR parentNodeIds = parent.L.IR(ODR.R);
            BXR parentEdgeIds = parent.L.IR(ODR.L);
            for (int i = 0; i < child.I.Length; i++)
            {
                VAR inNode = child.I[i];
                object key = childIds.O(inNode);
                OXR match = null;
                // These casts sit outside the try blocks. The id of every in-node must therefore
                // be a Pair whose second item is a Pair, or LinkChild throws.
                Pair keyPair = (Pair)key;
                // Kind ZUR.FR compares target with a value nested inside the edge's own id. Kind
                // ZUR.KA compares it against the edge's id or its source node's id. Any other kind
                // leaves the node unmatched.
                if (ZUR.FR.Equals(keyPair.o1))
                {
                    object target = ((Pair)keyPair.o2).o1;
                    // Scans the edge chain that starts at groupNode.KR and continues through LR.
                    OXR edge = groupNode.KR;
                    while (edge != null)
                    {
                        object edgeKey = parentEdgeIds.O(edge);
                        if (edgeKey is Pair)
                        {
                            // Edge ids come in several nested shapes. A failed cast or a missing
                            // part only means this edge does not match, and the loop moves on to
                            // the next edge.
                            try
                            {
                                Pair edgePair = (Pair)edgeKey;
                                if (XWA.JR.Equals(edgePair.o1))
                                {
                                    // The candidate must be a Pair whose first item is a Pair
                                    // starting with ZUR.KR, and whose second item equals target.
                                    object inner = ((Pair)((Pair)edgePair.o2).o1).o2;
                                    if (inner is Pair && ((Pair)inner).o1 is Pair)
                                    {
                                        Pair candidate = (Pair)((Pair)inner).o1;
                                        if (candidate.o1 is Pair && ZUR.KR.Equals(((Pair)candidate.o1).o1) && target.Equals(candidate.o2))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (InvalidCastException)
                            {
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }
                        edge = edge.LR;
                    }
                }
                else if (ZUR.KA.Equals(keyPair.o1))
                {
                    object target = ((Pair)keyPair.o2).o1;
                    OXR edge = groupNode.KR;
                    while (edge != null)
                    {
                        object edgeKey = parentEdgeIds.O(edge);
                        if (edgeKey is Pair)
                        {
                            try
                            {
                                Pair edgePair = (Pair)edgeKey;
                                // Edges whose id kind is TUR.UR are matched through the id of
                                // their source node edge.Q. All other edges are matched through
                                // their own id.
                                if (TUR.UR.Equals(edgePair.o1))
                                {
                                    Pair sourceKey = (Pair)parentNodeIds.O(edge.Q);
                                    // For an ATA.H source id, target is compared with the first
                                    // item of the second item's second item.
                                    if (ATA.H.Equals(sourceKey.o1))
                                    {
                                        object portValue = ((Pair)((Pair)sourceKey.o2).o2).o1;
                                        if (target.Equals(portValue))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                    // This is not an else. A TUR.SR source id is tried even after
                                    // the ATA.H check, and it matches either at the Pair nested
                                    // inside or at the nested value itself.
                                    if (TUR.SR.Equals(sourceKey.o1))
                                    {
                                        object nested = ((Pair)((Pair)((Pair)sourceKey.o2).o1).o2).o1;
                                        if (nested is Pair && ((Pair)nested).o2 is Pair)
                                        {
                                            object innerValue = ((Pair)((Pair)nested).o2).o1;
                                            if (target.Equals(innerValue))
                                            {
                                                match = edge;
                                                break;
                                            }
                                        }
                                        if (target.Equals(nested))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // The direct value is tried first. If it is a Pair of kind
                                    // ZUR.TR or ZUR.OR, its wrapped value is compared too.
                                    object value = ((Pair)edgePair.o2).o1;
                                    if (target.Equals(value))
                                    {
                                        match = edge;
                                        break;
                                    }
                                    if (value is Pair)
                                    {
                                        object kind = ((Pair)value).o1;
                                        if (ZUR.TR.Equals(kind) || ZUR.OR.Equals(kind))
                                        {
                                            value = ((Pair)((Pair)value).o2).o1;
                                            if (target.Equals(value))
                                            {
                                                match = edge;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (InvalidCastException)
                            {
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }
                        edge = edge.LR;
                    }
                }
                // child.W maps each boundary node to its matched parent edge. MWA reads it during
                // the boundary-layer sorts.
                if (match != null)
                {
                    child.W.D(inNode, match);
                }
            }
            // Out-nodes mirror the in-node loop. They use kinds ZUR.DR and ZUR.TA, the chain from
            // groupNode.OR through AR, and the target end edge.P in place of the source.
            for (int i = 0; i < child.V.Length; i++)
            {
                VAR outNode = child.V[i];
                object key = childIds.O(outNode);
                OXR match = null;
                Pair keyPair = (Pair)key;
                if (ZUR.DR.Equals(keyPair.o1))
                {
                    object target = ((Pair)keyPair.o2).o1;
                    OXR edge = groupNode.OR;
                    while (edge != null)
                    {
                        object edgeKey = parentEdgeIds.O(edge);
                        if (edgeKey is Pair)
                        {
                            try
                            {
                                Pair edgePair = (Pair)edgeKey;
                                if (XWA.VR.Equals(edgePair.o1))
                                {
                                    // Unlike the in-node case, the candidate sits under the second
                                    // item's second item's second item and must carry ZUR.GR.
                                    object inner = ((Pair)((Pair)edgePair.o2).o2).o2;
                                    if (inner is Pair && ((Pair)inner).o1 is Pair)
                                    {
                                        Pair candidate = (Pair)((Pair)inner).o1;
                                        if (candidate.o1 is Pair && ZUR.GR.Equals(((Pair)candidate.o1).o1) && target.Equals(candidate.o2))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (InvalidCastException)
                            {
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }
                        edge = edge.AR;
                    }
                }
                else if (ZUR.TA.Equals(keyPair.o1))
                {
                    object target = ((Pair)keyPair.o2).o1;
                    OXR edge = groupNode.OR;
                    while (edge != null)
                    {
                        object edgeKey = parentEdgeIds.O(edge);
                        if (edgeKey is Pair)
                        {
                            try
                            {
                                Pair edgePair = (Pair)edgeKey;
                                if (TUR.UR.Equals(edgePair.o1))
                                {
                                    Pair targetKey = (Pair)parentNodeIds.O(edge.P);
                                    // ATA.P target ids are read along the same path as the ATA.H
                                    // source ids above.
                                    if (ATA.P.Equals(targetKey.o1))
                                    {
                                        object portValue = ((Pair)((Pair)targetKey.o2).o2).o1;
                                        if (target.Equals(portValue))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                    if (TUR.SR.Equals(targetKey.o1))
                                    {
                                        object nested = ((Pair)((Pair)((Pair)targetKey.o2).o1).o2).o1;
                                        if (nested is Pair && ((Pair)nested).o2 is Pair)
                                        {
                                            object innerValue = ((Pair)((Pair)nested).o2).o1;
                                            if (target.Equals(innerValue))
                                            {
                                                match = edge;
                                                break;
                                            }
                                        }
                                        if (target.Equals(nested))
                                        {
                                            match = edge;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    object value = ((Pair)edgePair.o2).o1;
                                    if (target.Equals(value))
                                    {
                                        match = edge;
                                        break;
                                    }
                                    if (value is Pair)
                                    {
                                        object kind = ((Pair)value).o1;
                                        if (ZUR.TR.Equals(kind) || ZUR.OR.Equals(kind))
                                        {
                                            value = ((Pair)((Pair)value).o2).o1;
                                            if (target.Equals(value))
                                            {
                                                match = edge;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (InvalidCastException)
                            {
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }
                        edge = edge.AR;
                    }
                }
                if (match != null)
                {
                    child.W.D(outNode, match);
                }
            }
            // Recursion is depth-first, so a whole subtree is linked before CollectChildren
            // gathers this group's per-layer children.
            IRR cursor = child.L.CA();
            while (cursor.Q)
            {
                VAR node = cursor.IR;
                object id = childIds.O(node);
                VWA.IWA grandChild = (VWA.IWA)infoMap.K(id);
                if (grandChild != null)
                {
                    LinkChild(child, grandChild);
                }
                cursor.P();
            }
            CollectChildren(child);
        }

        /// <summary>
        /// Rebuilds info.O with one slot per layer of the group's sequencer. A slot holds the
        /// nested groups found on that layer, in list order, and stays null when there are none;
        /// both sweeps check for null before recursing.
        /// </summary>
        private void CollectChildren(VWA.IWA info)
        {
            BXR ids = info.L.IR(ODR.R);
            info.O = new FXR[info.S.XR.Length];
            for (int layer = 0; layer < info.S.XR.Length; layer++)
            {
                TAR nodes = info.S.XR[layer];
                GRR cell = nodes.WR;
                while (cell != null)
                {
                    VAR node = (VAR)cell.M;
                    object id = ids.O(node);
                    VWA.IWA child = (VWA.IWA)infoMap.K(id);
                    if (child != null)
                    {
                        if (info.O[layer] == null)
                        {
                            info.O[layer] = new FXR();
                        }
                        info.O[layer].K((object)child);
                    }
                    cell = cell.U();
                }
            }
        }

        /// <summary>
        /// Runs at most 20 rounds, each a downward sweep followed by an upward one, and stops as
        /// soon as a sweep reports zero crossings. For example, if the first downward sweep returns
        /// 0, the loop breaks before any upward sweep. The crossing count serves only as the stop
        /// test. The result maps every node id in every group to the position held in its own
        /// group's sequencer.
        /// </summary>
        public virtual CTL R()
        {
            VWA.IWA root = rootInfo;
            int crossings = int.MaxValue;
            int rounds = 20;
            // Post-decrement: starting from rounds=20, the body runs at most 20 times.
            while (rounds-- > 0 && crossings > 0)
            {
                crossings = SweepDown(null, root);
                if (crossings == 0) break;
                crossings = S(null, root);
            }
            CTL result = new OOL();
            CollectOrder(root, result);
            return result;
        }

        /// <summary>
        /// Walks groups depth-first from root. A group node's own position is added before the
        /// entries of the group nested behind it.
        /// </summary>
        private void CollectOrder(VWA.IWA info, CTL result)
        {
            BXR ids = info.L.IR(ODR.R);
            IRR cursor = info.L.CA();
            while (cursor.Q)
            {
                object id = ids.O(cursor.IR);
                result.G(id, (object)info.S.es[cursor.IR.Z]);
                VWA.IWA child = (VWA.IWA)infoMap.K(id);
                if (child != null)
                {
                    CollectOrder(child, result);
                }
                cursor.P();
            }
        }

        /// <summary>
        /// Orders a group from top to bottom and returns the sum of BC() over it and every group
        /// below. Only nested groups sort their first layer by the parent edges, run XG and pass
        /// ranks back; the root has no parent to follow.
        /// </summary>
        private int SweepDown(VWA.IWA parent, VWA.IWA info)
        {
            YSR parentSequencer = parent != null ? parent.S : null;
            YSR sequencer = info.S;
            info.L.IR(ODR.R);
            int crossings = 0;
            if (parent != null)
            {
                // Only when the group has in-nodes is its first layer sorted against the matched
                // parent edges, using the parent sequencer's DA. Unmatched nodes go first and are
                // ordered among themselves through MWR.J on their current positions.
                bool hasIn = info.I != null && info.I.Length > 0;
                if (hasIn)
                {
                    comparer.R = parent.S.DA;
                    comparer.S = sequencer.es;
                    comparer.L = info.W;
                    sequencer.XR[0].XA((IComparer)comparer);
                    // The sort reorders only the list, so the positions in es are rewritten as
                    // 0,1,2,... to follow it.
                    int position = 0;
                    GRR cell = sequencer.XR[0].WR;
                    while (cell != null)
                    {
                        sequencer.es[((VAR)cell.M).Z] = position;
                        cell = cell.U();
                        position++;
                    }
                }
                for (int layer = 0; layer < sequencer.XR.Length; layer++)
                {
                    // Layer 0 is either fixed by the sort above or left as it is; only the later
                    // layers call HC.
                    if (layer > 0)
                    {
                        sequencer.HC(layer);
                    }
                    // Nested groups on a layer are swept right after that layer is handled, so
                    // they see its updated order.
                    if (info.O[layer] != null)
                    {
                        for (GRR childCell = info.O[layer].WR; childCell != null; childCell = childCell.U())
                        {
                            crossings += SweepDown(info, (VWA.IWA)childCell.M);
                        }
                    }
                }
                if (sequencer.TC)
                {
                    // Skips the first layer when the parent already fixed it. With one layer and
                    // in-nodes, 1-1=0, so XG is not called.
                    if (sequencer.XR.Length - (hasIn ? 1 : 0) > 0)
                    {
                        sequencer.XG(hasIn ? 1 : 0, sequencer.XR.Length - 1);
                    }
                }
                // Exports the last layer's order to the parent. Each last-layer node with a
                // matched edge gets the next rank, 1,2,3,... in list order, stored in
                // parentSequencer.DR at that edge's index Z.
                if (info.V != null && info.V.Length > 0)
                {
                    int rank = 1;
                    for (GRR cell = sequencer.XR[sequencer.XR.Length - 1].WR; cell != null; cell = cell.U())
                    {
                        VAR node = (VAR)cell.M;
                        OXR edge = (OXR)info.W.O(node);
                        if (edge != null)
                        {
                            parentSequencer.DR[edge.Z] = rank++;
                        }
                    }
                }
                crossings += sequencer.BC();
            }
            else
            {
                // The root walks info.M layers, the count given at registration, and does no
                // boundary sort, XG call or rank export.
                for (int layer = 0; layer < info.M; layer++)
                {
                    if (layer > 0)
                    {
                        sequencer.HC(layer);
                    }
                    if (info.O[layer] != null)
                    {
                        for (GRR childCell = info.O[layer].WR; childCell != null; childCell = childCell.U())
                        {
                            crossings += SweepDown(info, (VWA.IWA)childCell.M);
                        }
                    }
                }
                crossings += sequencer.BC();
            }
            return crossings;
        }

        /// <summary>
        /// Upward counterpart of SweepDown. When the group has out-nodes, it sorts the last layer
        /// with the parent's FA comparer. It then walks the layers from last to first with NC and
        /// exports the first layer's ranks into parentSequencer.TA.
        /// </summary>
        public virtual int S(VWA.IWA parent, VWA.IWA info)
        {
            YSR parentSequencer = parent != null ? parent.S : null;
            YSR sequencer = info.S;
            info.L.IR(ODR.R);
            int crossings = 0;
            if (parent != null)
            {
                bool hasOut = info.V != null && info.V.Length > 0;
                if (hasOut)
                {
                    comparer.R = parent.S.FA;
                    comparer.S = sequencer.es;
                    comparer.L = info.W;
                    sequencer.XR[sequencer.XR.Length - 1].XA((IComparer)comparer);
                    int position = 0;
                    GRR cell = sequencer.XR[sequencer.XR.Length - 1].WR;
                    while (cell != null)
                    {
                        sequencer.es[((VAR)cell.M).Z] = position;
                        cell = cell.U();
                        position++;
                    }
                }
                for (int layer = sequencer.XR.Length - 1; layer >= 0; layer--)
                {
                    if (layer < sequencer.XR.Length - 1)
                    {
                        sequencer.NC(layer);
                    }
                    if (info.O[layer] != null)
                    {
                        for (GRR childCell = info.O[layer].WR; childCell != null; childCell = childCell.U())
                        {
                            crossings += S(info, (VWA.IWA)childCell.M);
                        }
                    }
                }
                if (sequencer.TC)
                {
                    if (sequencer.XR.Length - (hasOut ? 1 : 0) > 0)
                    {
                        // Starts one layer above the last when the sort fixed the last layer. With
                        // four layers and out-nodes this is XG(2, 0); with one layer and out-nodes
                        // the guard gives 1-1=0, so XG is skipped.
                        sequencer.XG(sequencer.XR.Length - (hasOut ? 2 : 1), 0);
                    }
                }
                // Ranks go to TA here, where SweepDown writes DR, so the two directions keep
                // separate rank tables in the parent.
                if (info.I != null && info.I.Length > 0)
                {
                    int rank = 1;
                    for (GRR cell = sequencer.XR[0].WR; cell != null; cell = cell.U())
                    {
                        VAR node = (VAR)cell.M;
                        OXR edge = (OXR)info.W.O(node);
                        if (edge != null)
                        {
                            parentSequencer.TA[edge.Z] = rank++;
                        }
                    }
                }
                crossings += sequencer.BC();
            }
            else
            {
                // As in SweepDown, the root walks its info.M layers without a boundary sort.
                for (int layer = info.M - 1; layer >= 0; layer--)
                {
                    if (layer < info.M - 1)
                    {
                        sequencer.NC(layer);
                    }
                    if (info.O[layer] != null)
                    {
                        for (GRR childCell = info.O[layer].WR; childCell != null; childCell = childCell.U())
                        {
                            crossings += S(info, (VWA.IWA)childCell.M);
                        }
                    }
                }
                crossings += sequencer.BC();
            }
            return crossings;
        }

        /// <summary>
        /// Orders boundary nodes. A node with no matched edge in L sorts before any node that has
        /// one. Two matched nodes compare their edges through R, and two unmatched nodes fall back
        /// to MWR.J on their positions in S.
        /// </summary>
        internal sealed class MWA : IComparer, MWR.EUR
        {
            internal IComparer R;
            internal BXR L;
            internal int[] S;

            public MWA()
            {
            }

            public int Compare(object o1, object o2)
            {
                VAR first = (VAR)o1;
                OXR firstEdge = (OXR)L.O(first);
                VAR second = (VAR)o2;
                OXR secondEdge = (OXR)L.O(second);
                if (firstEdge != null)
                {
                    if (secondEdge != null)
                    {
                        return R.Compare(firstEdge, secondEdge);
                    }
                    else
                    {
                        // Only the first node has an edge, so it sorts after the second.
                        return 1;
                    }
                }
                else if (secondEdge != null)
                {
                    return -1;
                }
                else
                {
                    return MWR.J(S[first.Z], S[second.Z]);
                }
            }
        }

        internal sealed class IWA
        {
            internal object R;
            internal JCR L;
            internal YSR S;
            internal BXR U;
            internal KRR W;
            internal int M;
            internal VAR[] I;
            internal VAR[] V;
            internal CTL J;
            internal CTL T;
            internal FXR[] O;

            public IWA(JSR config, object id, JCR graph, KRR layers, int layerCount, VAR[] inNodes, VAR[] outNodes, CTL nodeById, CTL edgeById)
            {
                this.S = new YSR();
                this.S.DC(config);
                this.L = graph;
                this.U = layers;
                this.M = layerCount;
                this.R = id;
                T = edgeById;
                this.J = nodeById;
                this.I = inNodes;
                this.V = outNodes;
                // W starts as a fresh map on the copied graph and stays empty until LinkChild adds
                // matched edges.
                this.W = graph.XL();
                this.S.QC(graph, layers, layerCount);
                this.S.PC(false);
                this.S.ZC();
            }
        }
    }
}
