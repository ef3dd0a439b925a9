/*
 * Turns group nesting, stored per-node layer entries, partition bands and graph edges into calls
 * on an HSR.PSR collector for a layered graph. For each group, the dispatching R asks a recursive
 * check whether the group, any node reached from it through groups.J, or else the graph is marked
 * in hy. Unmarked groups get two fresh dummy corner nodes bound around their members. Marked
 * groups reuse their lowest and highest member nodes as corners and tie together descendants that
 * share a layer. Both paths work bottom-up and fill the shared lowerCorners, upperCorners and
 * cornerLayers maps, which the band-separator method and the stored-entry method read to stand in
 * for group nodes, so corners must exist before those two run. The nested types are small helpers:
 * value lookups that filter or redirect, comparers over int maps or layer indices, GTR, which
 * builds a group tree from id and parent-id maps and pushes values down it, and FTR, which checks
 * an alias map before its provider.
 */
using System;

namespace A
{
    public partial class DTR : SB
    {
        private partial class CTR
        {
            /// <summary>
            /// Dispatches one group to a corner-building path. It builds a fresh EKL view of the
            /// graph and calls the marking check. If the group or a node above it is marked, it
            /// takes the path that reuses existing member nodes as corners. Otherwise it takes the
            /// path that creates two dummy corners. Nested groups re-enter here one by one, so each
            /// can take a different path from its parent.
            /// </summary>
            protected virtual void R(JCR graph, HSR.PSR constraints, ETR layers, VAR group, KRR lowerCorners, KRR upperCorners, TAR dummies, KRR cornerLayers)
            {
                EKL groups = new EKL(graph);
                if (this.R(group, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups))
                {
                    this.R(graph, constraints, groups, layers, group, lowerCorners, upperCorners, dummies, cornerLayers);
                }
                else
                {
                    this.R(groups, group, graph, constraints, layers, lowerCorners, upperCorners, dummies, cornerLayers);
                }
                // H is called on the EKL built for this call after either path has returned.
                groups.H();
            }

            /// <summary>
            /// Creates dummy corners for an unmarked group, working bottom-up. Every nested child
            /// group is sent back through the dispatcher before this group's own corners are made.
            /// That order matters: the member loop below reads each child's corners and layers from
            /// lowerCorners, upperCorners and cornerLayers, which the dispatch has just filled.
            /// </summary>
            private void R(EKL groups, VAR group, JCR graph, HSR.PSR constraints, ETR layers, KRR lowerCorners, KRR upperCorners, TAR dummies, KRR cornerLayers)
            {
                // handle the nested groups first
                IRR children = groups.O(group).EA();
                while (children.Q)
                {
                    VAR child = children.IR;
                    if (groups.G(child))
                    {
                        this.R(graph, constraints, layers, child, lowerCorners, upperCorners, dummies, cornerLayers);
                    }
                    children.P();
                }

                // A null group only serves to recurse into its children; it gets no corners and no
                // entries in the shared maps.
                if (group == null)
                {
                    return;
                }

                // adding two dummies as lower and upper corner of the group
                VAR lower = graph.KR();
                graph.WS(lower, 0d, 0d);
                VAR upper = graph.KR();
                graph.WS(upper, 0d, 0d);
                lowerCorners.D(group, lower);
                upperCorners.D(group, upper);
                dummies.K((object) lower);
                dummies.K((object) upper);
                // Layer bounds start at int.MaxValue and 0. With no members, cornerLayers would
                // record int.MaxValue for the lower corner and 0 for the upper one.
                int minLayer = int.MaxValue;
                int maxLayer = 0;

                IRR members = groups.O(group).EA();
                while (members.Q)
                {
                    VAR member = members.IR;
                    if (groups.G(member))
                    {
                        // A nested group is represented by its own corners: the outer lower corner
                        // is linked to the inner lower corner through W, and the outer upper
                        // corner to the inner upper corner through M. Both use a value of 0, and
                        // every endpoint first passes through this.L.O.
                        VAR memberLower = (VAR) lowerCorners.O(member);
                        constraints.W(this.L.O(lower), this.L.O(memberLower), 0);
                        VAR memberUpper = (VAR) upperCorners.O(member);
                        constraints.M(this.L.O(upper), this.L.O(memberUpper), 0);
                        // Nested bounds come from cornerLayers rather than layers, because a dummy
                        // corner may have no entry in layers. Example: inner corners recorded at 2
                        // and 5 widen the range to at least 2..5.
                        minLayer = System.Math.Min(minLayer, cornerLayers.F(memberLower));
                        maxLayer = System.Math.Max(maxLayer, cornerLayers.F(memberUpper));
                    }
                    else
                    {
                        // A plain member is bound to both corners directly, and its single layer
                        // index updates both bounds. For example, members on layers 3 and 7 give
                        // minLayer 3 and maxLayer 7.
                        constraints.W(this.L.O(lower), this.L.O(member), 0);
                        constraints.M(this.L.O(upper), this.L.O(member), 0);
                        minLayer = System.Math.Min(minLayer, layers.U(member).K);
                        maxLayer = System.Math.Max(maxLayer, layers.U(member).K);
                    }
                    members.P();
                }

                // Links the two corners of this group with W, a value of 0 and a fourth argument
                // of graph.AA times 1000. For example, an AA of 4 gives 4000.
                constraints.W(this.L.O(lower), this.L.O(upper), 0, graph.AA * 1000);
                // Storing the range on the corner nodes lets an enclosing group read it through
                // cornerLayers when it processes this group as a member.
                cornerLayers.P(lower, minLayer);
                cornerLayers.P(upper, maxLayer);
            }

            private void R(JCR graph, HSR.PSR constraints, EKL groups, ETR layers, VAR group, KRR lowerCorners, KRR upperCorners, TAR dummies, KRR cornerLayers)
            {
                this.R(graph, group, groups, layers, lowerCorners, upperCorners, cornerLayers);

                // nodes in the same layer are kept together
                TAR descendants = groups.K(group);
                OOL firstInLayer = new OOL();
                IRR cursor = descendants.EA();
                while (cursor.Q)
                {
                    VAR node = cursor.IR;
                    if (!groups.G(node))
                    {
                        // The boxed layer index is the map key, so all descendants on one layer
                        // share one entry.
                        object layer = layers.U(node).K;
                        VAR first = (VAR) firstInLayer.K(layer);
                        if (first == null)
                        {
                            firstInLayer.G(layer, node);
                        }
                        else
                        {
                            // Each later node on a layer is related to the same first node,
                            // forming a star rather than a chain. For example, a, b and c on layer
                            // 3 yield I(a, b) and I(a, c).
                            constraints.I(this.L.O(first), this.L.O(node));
                        }
                    }
                    cursor.P();
                }

                // the layers keep their order
                if (firstInLayer.V() > 0)
                {
                    DRA values = firstInLayer.P();
                    VAR[] sorted = (VAR[]) values.HR(new VAR[values.Count]);
                    // KTR orders the representatives by comparing their layer indices through
                    // MWR.J.
                    MWR.T(sorted, new KTR(layers));
                    for (int i = 1; i < sorted.Length; i++)
                    {
                        VAR next = sorted[i];
                        // Consecutive representatives get W with 1 and a fourth argument capped at
                        // 2147483646. For example, representatives on layers 1, 4 and 6 give two
                        // links, from the layer-1 node to the layer-4 node and from that to the
                        // layer-6 node.
                        constraints.W(this.L.O(sorted[i - 1]), this.L.O(next), 1, System.Math.Min(1000 * graph.AA, 2147483646));
                    }
                }
            }

            /// <summary>
            /// Chooses existing nodes as the corners of a marked group and recurses into nested
            /// groups first. A plain member is its own lower and upper corner. A nested member
            /// contributes the corners this method has just stored for it. The strict comparisons
            /// keep the first member seen on ties. For example, a on layer 2, b on layer 2 and c on
            /// layer 4 give lowest a and highest c.
            /// </summary>
            private void R(JCR graph, VAR group, EKL groups, ETR layers, KRR lowerCorners, KRR upperCorners, KRR cornerLayers)
            {
                VAR lowest = null;
                VAR highest = null;
                int minLayer = int.MaxValue;
                // maxLayer starts at -1, so the first member with a layer of 0 or more becomes the
                // highest.
                int maxLayer = -1;
                IRR members = groups.O(group).EA();
                while (members.Q)
                {
                    VAR member = members.IR;
                    VAR lower;
                    VAR upper;
                    int lowerLayer;
                    int upperLayer;
                    if (groups.G(member))
                    {
                        // The recursive call writes the nested member's corners and their layers
                        // before the next lines read them back.
                        this.R(graph, member, groups, layers, lowerCorners, upperCorners, cornerLayers);
                        lower = (VAR) lowerCorners.O(member);
                        upper = (VAR) upperCorners.O(member);
                        lowerLayer = cornerLayers.F(lower);
                        upperLayer = cornerLayers.F(upper);
                    }
                    else
                    {
                        lower = upper = member;
                        lowerLayer = upperLayer = layers.U(member).K;
                    }

                    if (upperLayer > maxLayer)
                    {
                        highest = upper;
                        maxLayer = upperLayer;
                    }
                    if (lowerLayer < minLayer)
                    {
                        lowest = lower;
                        minLayer = lowerLayer;
                    }
                    members.P();
                }

                // Results are stored only for a real group; a null group leaves the maps
                // unchanged.
                if (group != null)
                {
                    lowerCorners.D(group, lowest);
                    upperCorners.D(group, highest);
                    cornerLayers.P(lowest, minLayer);
                    cornerLayers.P(highest, maxLayer);
                }
            }

            /// <summary>
            /// Returns the layer index used for a node. For a group node, the first non-group
            /// descendant that groups.K yields stands in for it. If there is none, the group node
            /// itself is looked up.
            /// </summary>
            private int R(VAR node, EKL groups, ETR layers)
            {
                VAR representative = node;
                if (groups != null && groups.G(node))
                {
                    IRR descendants = groups.K(node).EA();
                    while (descendants.Q)
                    {
                        VAR descendant = descendants.IR;
                        if (!groups.G(descendant))
                        {
                            representative = descendant;
                            break;
                        }
                        descendants.P();
                    }
                }
                QTR layer = layers.U(representative);
                // A missing layer yields -1. Two nodes that both lack a layer therefore compare as
                // equal in the callers' layer tests.
                if (layer == null)
                {
                    return -1;
                }
                return layer.K;
            }

            /// <summary>
            /// Builds separator nodes for the bands of the partition from TLR.LR. It returns null,
            /// without creating anything, when there is no partition. Consecutive separators are
            /// chained with W. Each node with a cell id is bound to the separators around its
            /// range. A group node is represented by its corner from the corner maps, so those must
            /// be filled first.
            /// </summary>
            private VAR[] R(JCR graph, KRR lowerCorners, KRR upperCorners, HSR.PSR constraints)
            {
                TLR partition = TLR.LR(graph);
                if (partition == null)
                {
                    return null;
                }

                EKL groups = new EKL(graph);
                VAR[] nodes = graph.OA();
                int bandCount = partition.Z.Count;
                // One fewer separator than bands. For example, 3 bands give separators s0 and s1,
                // with s0 linked to s1.
                VAR[] separators = new VAR[bandCount - 1];
                for (int i = 0; i < separators.Length; i++)
                {
                    separators[i] = graph.KR();
                    if (i > 0)
                    {
                        constraints.W((object) separators[i - 1], (object) separators[i]);
                    }
                }

                BXR cellIds = graph.IR(TLR.L);
                for (int i = 0; i < nodes.Length; i++)
                {
                    VAR node = nodes[i];
                    ILR cellId = (ILR) cellIds.O(node);
                    // Only nodes with a cell id under TLR.L take part; all others are skipped.
                    if (cellId == null)
                    {
                        continue;
                    }
                    NIA range = NIA.R(node, graph);
                    // For a range whose R() is 1 and L() is 1 in 3 bands, the node gets M(node,
                    // s0, 1) and then W(node, s1, 1). A range starting at 0 gets no M, and one
                    // ending at bandCount - 1 gets no W.
                    if (range.R() > 0)
                    {
                        object lower = groups.G(node) ? lowerCorners.O(node) : node;
                        constraints.M(lower, (object) separators[range.R() - 1], 1);
                    }
                    if (range.L() < bandCount - 1)
                    {
                        object upper = groups.G(node) ? upperCorners.O(node) : node;
                        constraints.W(upper, (object) separators[range.L()], 1);
                    }
                }

                groups.H();
                return separators;
            }

            /// <summary>
            /// Turns the stored per-node entries found under LOR.R into collector calls. It returns
            /// early when the data provider or the entry map for this graph is missing. Nodes are
            /// matched by the ids from ODR.R, or by identity when there is no id map. Group nodes
            /// are replaced by their lower or upper corner, so the corner maps must already be
            /// filled.
            /// </summary>
            private void R(JCR graph, KRR lowerCorners, KRR upperCorners, HSR.PSR constraints, ETR layers, int layerCount)
            {
                BXR mementos = graph.IR(LOR.R);
                if (mementos == null)
                {
                    return;
                }
                // The entry map is stored under the graph itself as the key.
                BXR constraintMap = (BXR) mementos.O(graph);
                if (constraintMap == null)
                {
                    return;
                }

                BXR nodeIds = graph.IR(ODR.R);
                OOL nodesById = new OOL();
                if (nodeIds == null)
                {
                    IRR nodes = graph.CA();
                    while (nodes.Q)
                    {
                        VAR node = nodes.IR;
                        nodesById.G(node, node);
                        nodes.P();
                    }
                }
                else
                {
                    IRR nodes = graph.CA();
                    while (nodes.Q)
                    {
                        VAR node = nodes.IR;
                        // A node without an id is keyed by itself, matching the lookup used for
                        // its own entries below.
                        object id = nodeIds.O(node) != null ? nodeIds.O(node) : node;
                        nodesById.G(id, node);
                        nodes.P();
                    }
                }

                EKL groups = new EKL(graph);
                IRR cursor = graph.CA();
                while (cursor.Q)
                {
                    VAR node = cursor.IR;
                    object nodeId = (nodeIds != null && nodeIds.O(node) != null) ? nodeIds.O(node) : node;
                    FXR nodeConstraints = (FXR) constraintMap.O(nodeId);
                    if (nodeConstraints != null)
                    {
                        // The node's layer comes from the helper above, so a group uses a
                        // representative descendant and a node with no layer gets -1.
                        int nodeLayer = this.R(node, groups, layers);
                        ZY entries = nodeConstraints.QR();
                        while (entries.Q)
                        {
                            object entry = entries.AR;
                            // Only YVA entries are handled; other entry types are skipped, as is
                            // any type value outside the five cases.
                            if (entry is YVA)
                            {
                                YVA constraint = (YVA) entry;
                                // other is null when the referenced id matches no node; the cases
                                // that relate two nodes test for this before adding anything.
                                VAR other = (VAR) nodesById.K(constraint.R());
                                sbyte type = constraint.U();
                                switch (type)
                                {
                                    // Applies only when both nodes have the same layer index. Each
                                    // group side is replaced by its lower corner, and the call is
                                    // skipped when a needed corner is missing.
                                    case 0:
                                    {
                                        // same layer
                                        if (other != null && this.R(other, groups, layers) == nodeLayer)
                                        {
                                            if (groups.G(node) && groups.G(other))
                                            {
                                                VAR nodeLower = (VAR) lowerCorners.O(node);
                                                VAR otherLower = (VAR) lowerCorners.O(other);
                                                if (nodeLower != null && otherLower != null)
                                                {
                                                    constraints.I(otherLower, nodeLower);
                                                }
                                            }
                                            else if (groups.G(node))
                                            {
                                                VAR nodeLower = (VAR) lowerCorners.O(node);
                                                if (nodeLower != null)
                                                {
                                                    constraints.I(other, nodeLower);
                                                }
                                            }
                                            else if (groups.G(other))
                                            {
                                                VAR otherLower = (VAR) lowerCorners.O(other);
                                                if (otherLower != null)
                                                {
                                                    constraints.I(otherLower, node);
                                                }
                                            }
                                            else
                                            {
                                                constraints.I(other, node);
                                            }
                                        }
                                        break;
                                    }
                                    // Applies only when the other node's layer is not below this
                                    // node's. The distance is the smaller of L() and the layer
                                    // gap. For example, L() of 3 with layers 2 and 4 gives 2. This
                                    // node's upper corner and the other's lower corner stand in
                                    // for groups.
                                    case -1:
                                    {
                                        // node lies above the other node
                                        int otherLayer = this.R(other, groups, layers);
                                        if (other != null && otherLayer >= nodeLayer)
                                        {
                                            int distance = System.Math.Min(constraint.L(), otherLayer - nodeLayer);
                                            if (groups.G(node) && groups.G(other))
                                            {
                                                VAR nodeUpper = (VAR) upperCorners.O(node);
                                                VAR otherLower = (VAR) lowerCorners.O(other);
                                                if (nodeUpper != null && otherLower != null)
                                                {
                                                    constraints.M((object) otherLower, (object) nodeUpper, distance, constraint.S());
                                                }
                                            }
                                            else if (groups.G(node))
                                            {
                                                VAR nodeUpper = (VAR) upperCorners.O(node);
                                                if (nodeUpper != null)
                                                {
                                                    constraints.M((object) other, (object) nodeUpper, distance, constraint.S());
                                                }
                                            }
                                            else if (groups.G(other))
                                            {
                                                VAR otherLower = (VAR) lowerCorners.O(other);
                                                if (otherLower != null)
                                                {
                                                    constraints.M((object) otherLower, (object) node, distance, constraint.S());
                                                }
                                            }
                                            else
                                            {
                                                constraints.M((object) other, (object) node, distance, constraint.S());
                                            }
                                        }
                                        break;
                                    }
                                    // Applies only when the other node's layer is not above this
                                    // node's. For example, L() of 1 with this node on layer 5 and
                                    // the other on 2 gives a distance of 1. This node's lower
                                    // corner and the other's upper corner stand in for groups.
                                    case 1:
                                    {
                                        // node lies below the other node
                                        int otherLayer = this.R(other, groups, layers);
                                        if (other != null && otherLayer <= nodeLayer)
                                        {
                                            int distance = System.Math.Min(constraint.L(), nodeLayer - otherLayer);
                                            if (groups.G(node) && groups.G(other))
                                            {
                                                VAR nodeLower = (VAR) lowerCorners.O(node);
                                                VAR otherUpper = (VAR) upperCorners.O(other);
                                                if (nodeLower != null && otherUpper != null)
                                                {
                                                    constraints.W((object) otherUpper, (object) nodeLower, distance, constraint.S());
                                                }
                                            }
                                            else if (groups.G(node))
                                            {
                                                VAR nodeLower = (VAR) lowerCorners.O(node);
                                                if (nodeLower != null)
                                                {
                                                    constraints.W((object) other, (object) nodeLower, distance, constraint.S());
                                                }
                                            }
                                            else if (groups.G(other))
                                            {
                                                VAR otherUpper = (VAR) upperCorners.O(other);
                                                if (otherUpper != null)
                                                {
                                                    constraints.W((object) otherUpper, (object) node, distance, constraint.S());
                                                }
                                            }
                                            else
                                            {
                                                constraints.W((object) other, (object) node, distance, constraint.S());
                                            }
                                        }
                                        break;
                                    }
                                    // Applies only when the node is on layer 0 and groups.J
                                    // returns null for it. A group passes its lower corner to V.
                                    case 2:
                                    {
                                        // first layer
                                        if (nodeLayer == 0 && groups.J(node) == null)
                                        {
                                            if (groups.G(node))
                                            {
                                                VAR nodeLower = (VAR) lowerCorners.O(node);
                                                constraints.V(nodeLower);
                                            }
                                            else
                                            {
                                                constraints.V(node);
                                            }
                                        }
                                        break;
                                    }
                                    // Applies only when the node is on the last layer, layerCount
                                    // - 1, and groups.J returns null for it. A group passes its
                                    // upper corner to J.
                                    case -2:
                                    {
                                        // last layer
                                        if (nodeLayer == layerCount - 1 && groups.J(node) == null)
                                        {
                                            if (groups.G(node))
                                            {
                                                VAR nodeUpper = (VAR) upperCorners.O(node);
                                                constraints.J(nodeUpper);
                                            }
                                            else
                                            {
                                                constraints.J(node);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            entries.P();
                        }
                    }
                    cursor.P();
                }
                groups.H();
            }

            /// <summary>
            /// Adds one relation for each edge whose two ends both have a layer and are not group
            /// nodes. The direction follows the layer indices: a forward edge gets W with 1, an
            /// edge within one layer gets I, and a backward edge gets W from target to source with
            /// 1.
            /// </summary>
            protected virtual void R(JCR graph, HSR.PSR constraints, ETR layers)
            {
                EKL groups = new EKL(graph);
                PXR edges = graph.GA();
                while (edges.Q)
                {
                    OXR edge = edges.UR;
                    VAR source = edge.Q;
                    VAR target = edge.P;
                    QTR sourceLayer = layers.U(source);
                    QTR targetLayer = layers.U(target);
                    if (sourceLayer != null && targetLayer != null && !groups.G(source) && !groups.G(target))
                    {
                        int sourceIndex = sourceLayer.K;
                        int targetIndex = targetLayer.K;
                        VAR sourceGroup = groups.J(source);
                        VAR targetGroup = groups.J(target);
                        object sourceNode = this.L.O(source);
                        object targetNode = this.L.O(target);
                        // When both ends return the same groups.J value, the relation is added
                        // only if that value is not marked. The forward case then also gets 100
                        // times graph.AA; for example, layers 1 and 3 with AA 2 give W(source,
                        // target, 1, 200).
                        if ((object) sourceGroup == (object) targetGroup)
                        {
                            if (!this.R(sourceGroup, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups))
                            {
                                if (sourceIndex < targetIndex)
                                {
                                    constraints.W(sourceNode, targetNode, 1, 100 * graph.AA);
                                }
                                else if (sourceIndex == targetIndex)
                                {
                                    constraints.I(sourceNode, targetNode);
                                }
                                else
                                {
                                    constraints.W(targetNode, sourceNode, 1);
                                }
                            }
                        }
                        else if (!this.R(sourceGroup, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups)
                                 || !this.R(targetGroup, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups))
                        {
                            if (sourceIndex < targetIndex)
                            {
                                constraints.W(sourceNode, targetNode, 1);
                            }
                            else if (sourceIndex == targetIndex)
                            {
                                constraints.I(sourceNode, targetNode);
                            }
                            else
                            {
                                constraints.W(targetNode, sourceNode, 1);
                            }
                        }
                    }
                    edges.P();
                }
                groups.H();
            }

            /// <summary>
            /// Marking check. It returns false when hy is null and tests hy.K(graph) for a null
            /// node. Otherwise it climbs through groups.J until hy.K holds. For example, n with
            /// J(n) = g and J(g) = null tests hy.K(n), then hy.K(g), then hy.K(graph).
            /// </summary>
            private bool R(VAR node, zaldaNia.jalsaTro.Algorithms.Graph graph, EKL groups)
            {
                if (hy == null)
                {
                    return false;
                }
                if (node == null)
                {
                    return hy.K(graph);
                }
                if (hy.K(node))
                {
                    return true;
                }
                return this.R(groups.J(node), graph, groups);
            }

            /// <summary>
            /// Passes VAR values through and maps any other value, including null, to null.
            /// </summary>
            private sealed class ITR : UB
            {
                public override object O(object R)
                {
                    return R is VAR ? R : null;
                }
            }

            /// <summary>
            /// Redirects a key to its mapped value when the mapping is set and holds a non-null
            /// value; otherwise the key itself is returned.
            /// </summary>
            private sealed class VTR : UB
            {
                private readonly BXR mapping;

                public VTR(BXR R)
                {
                    mapping = R;
                }

                public override object O(object R)
                {
                    if (mapping != null && mapping.O(R) != null)
                    {
                        return mapping.O(R);
                    }

                    return R;
                }
            }

            /// <summary>
            /// Orders two keys by their int values in a KRR, compared through MWR.J.
            /// </summary>
            private sealed class JTR : System.Collections.IComparer
            {
                private readonly KRR values;

                public JTR(KRR R)
                {
                    values = R;
                }

                public int Compare(object o1, object o2)
                {
                    return MWR.J(values.F(o1), values.F(o2));
                }
            }

            /// <summary>
            /// Orders two keys by the values F returns from an NXR, compared through MWR.J.
            /// </summary>
            private sealed class TTR : System.Collections.IComparer
            {
                private readonly NXR values;

                public TTR(NXR R)
                {
                    values = R;
                }

                public int Compare(object o1, object o2)
                {
                    return MWR.J(values.F(o1), values.F(o2));
                }
            }

            /// <summary>
            /// Same comparison as TTR, over its own NXR.
            /// </summary>
            private sealed class OTR : System.Collections.IComparer
            {
                private readonly NXR values;

                public OTR(NXR R)
                {
                    values = R;
                }

                public int Compare(object o1, object o2)
                {
                    return MWR.J(values.F(o1), values.F(o2));
                }
            }

            /// <summary>
            /// Orders two VAR objects by their layer indices from ETR, compared through MWR.J; both
            /// arguments must be VAR objects.
            /// </summary>
            private sealed class KTR : System.Collections.IComparer
            {
                private readonly ETR layers;

                public KTR(ETR R)
                {
                    layers = R;
                }

                public int Compare(object o1, object o2)
                {
                    return MWR.J(layers.U((VAR) o1).K, layers.U((VAR) o2).K);
                }
            }
        }

        /// <summary>
        /// Builds a group tree from node id and parent-id maps, then pushes values from groups down
        /// to their members. Leaf values are collected in ia.
        /// </summary>
        private sealed class GTR
        {
            private readonly BXR valueProvider;
            /// <summary>
            /// Holds the value stored for each non-group node, filled when the tree is built and
            /// when values are pushed down.
            /// </summary>
            internal readonly KRR ia;
            private readonly BXR groupFlags;
            /// <summary>
            /// Holds only group nodes whose parent id matches no node.
            /// </summary>
            private readonly TAR roots;
            /// <summary>
            /// Maps each group or parent node to the list of its child nodes. It is obtained from
            /// graph.XL and passed back to graph.AL by R(graph).
            /// </summary>
            private readonly KRR childLists;

            internal GTR(JCR graph, BXR values, BXR groupMarks)
            {
                valueProvider = values;
                ia = UZL.S();
                groupFlags = groupMarks;
                roots = new TAR();
                childLists = graph.XL();
            }

            internal VKR R(VAR node)
            {
                return (VKR) valueProvider.O(node);
            }

            internal void L(VAR node, VKR value)
            {
                ia.D(node, value);
            }

            internal IRR R()
            {
                return roots.EA();
            }

            /// <summary>
            /// Expects a child list to exist for the node; the tree-building pass creates one for
            /// every group node and every node that is named as a parent.
            /// </summary>
            internal IRR S(VAR node)
            {
                return ((TAR) childLists.O(node)).EA();
            }

            internal bool L(VAR node)
            {
                return groupFlags.K(node);
            }

            /// <summary>
            /// Two passes are needed: the first maps every id to its node, so the second can
            /// resolve parent ids that point to nodes appearing later in the graph's node order.
            /// </summary>
            internal void R(JCR graph, BXR ids, BXR parentIds)
            {
                CTL nodesById = new OOL();
                IRR nodes = graph.CA();
                while (nodes.Q)
                {
                    nodesById.G(ids.O(nodes.IR), nodes.IR);
                    nodes.P();
                }

                nodes = graph.CA();
                while (nodes.Q)
                {
                    VAR node = nodes.IR;
                    VAR parent = (VAR) nodesById.K(parentIds.O(node));
                    if (parent == null)
                    {
                        // A non-group node without a resolved parent is neither a root nor a child
                        // and keeps only its copied value.
                        if (L(node))
                        {
                            roots.K((object) node);
                        }
                    }
                    else
                    {
                        TAR siblings = (TAR) childLists.O(parent);
                        if (siblings == null)
                        {
                            siblings = new TAR();
                            childLists.D(parent, siblings);
                        }
                        siblings.K((object) node);
                    }

                    if (L(node))
                    {
                        // An empty list is added only when the node has none yet, so children
                        // attached in earlier iterations are kept.
                        if (childLists.O(node) == null)
                        {
                            childLists.D(node, new TAR());
                        }
                    }
                    else
                    {
                        ia.D(node, valueProvider.O(node));
                    }
                    nodes.P();
                }
            }

            internal void R(JCR graph)
            {
                graph.AL(childLists);
            }

            /// <summary>
            /// Pushes a value down one group. An empty group stores the value on itself. Otherwise
            /// each member keeps its own value from the provider, or inherits this one when it has
            /// none. Plain members store the result, and nested groups recurse with it. For
            /// example, group g with value v, member a with value w and member b without a value
            /// gives a the value w and b the value v.
            /// </summary>
            internal void R(VAR node, VKR value)
            {
                IRR members = S(node);
                if (members.LR == 0)
                {
                    L(node, value);
                    return;
                }
                while (members.Q)
                {
                    VAR member = members.IR;
                    VKR memberValue = R(member);
                    if (memberValue == null)
                    {
                        memberValue = value;
                    }
                    if (!L(member))
                    {
                        L(member, memberValue);
                    }
                    else
                    {
                        R(member, memberValue);
                    }
                    members.P();
                }
            }
        }

        /// <summary>
        /// Looks values up in an alias map first and falls back to the provider only when no alias
        /// is set. Any result that is not a YVR becomes null, so an alias to another value type
        /// hides the provider's value.
        /// </summary>
        internal sealed class FTR : UB
        {
            private BXR provider;
            private HXR aliases;

            internal FTR(BXR R)
            {
                provider = R;
                aliases = UZL.I();
            }

            /// <summary>
            /// Sets an alias for a key; O checks aliases before the provider.
            /// </summary>
            public void W(object R, object L)
            {
                aliases.D(R, L);
            }

            public override object O(object R)
            {
                object value;
                if (aliases.O(R) != null)
                {
                    value = aliases.O(R);
                }
                else
                {
                    value = provider.O(R);
                }

                return value is YVR ? value : null;
            }
        }

        internal interface BVR : QTR
        {
            void R(NTR R);
            void L(int R);
            void S(VAR R);
            void U(VKR R);
            GRR M(OXR R);
            void W(GRR R);
        }

        internal interface EVR : YTR
        {
            void V(bool R);
            YTR J(bool R, IQR L);
        }
    }
}
