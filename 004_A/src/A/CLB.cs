/*
 * Computes, for each node in a layering, a distance to keep to the node that follows it in its
 * layer, and answers W queries from that cached result. O allocates a per-node map and fills it
 * through Compute, W reads it, and T drops it, so W only works between O and T. Compute first maps
 * each edge on a run of CRC.M nodes back to the edge at a real endpoint. It then checks adjacent
 * pairs whose kinds pass RequiresSeparation and whose single AC or FC edge traces back to the same
 * node. For such a pair it stores the absolute difference of the G values returned by graph.OY or
 * graph.NY.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;

namespace A
{

    /// <inheritdoc />
    internal class CLB : MUC
    {
        internal double ait;

        private OCC nodeValues;

        public CLB()
        {
        }

        /// <inheritdoc />
        public virtual void G(double value)
        {
            ait = value;
        }

        /// <inheritdoc />
        public virtual void O(OFC graph, BSC layers, CSC dataProvider)
        {
            // The array is sized by graph.CB so every node has a slot; Compute fills it here and W
            // reads it until T sets it to null.
            nodeValues = DNM.G(new double[graph.CB]);
            Compute(graph, layers, dataProvider, nodeValues);
        }

        /// <inheritdoc />
        public virtual void T(OFC graph, BSC layers, CSC dataProvider)
        {
            nodeValues = null;
        }

        /// <summary>Computes the distance values for the nodes of all layers.</summary>
        private void Compute(OFC graph, BSC layers, CSC dataProvider, OCC values)
        {
            // Both arrays are indexed by an edge's Z value, so they need graph.MB entries; each
            // edge is first mapped to itself.
            KGC[] sourceEdges = new KGC[graph.MB];
            KGC[] targetEdges = new KGC[graph.MB];
            for (VGC edges = graph.KB(); edges.J; edges.Q())
            {
                sourceEdges[edges.EC.Z] = edges.EC;
                targetEdges[edges.EC.Z] = edges.EC;
            }
            for (int index = 0; index < layers.H(); index++)
            {
                for (WCC cell = layers.U(index).F.UC; cell != null; cell = cell.P())
                {
                    DBC node = (DBC)cell.R;
                    // Every node starts at -1, including the CRC.M nodes skipped just below, so W
                    // yields -1 for any node that never receives a distance.
                    values.J(node, -1.0d);
                    QHC nodeData = dataProvider.P(node);
                    if (nodeData.YC == CRC.M)
                    {
                        continue;
                    }
                    for (KGC inEdge = node.AC; inEdge != null; inEdge = inEdge.IC)
                    {
                        KGC edge = inEdge;
                        DBC source = edge.J;
                        // Walks back through a run of CRC.M nodes via their AC edges and maps each
                        // edge on that run to this node's in-edge; for A→m1→m2→B, targetEdges maps
                        // A→m1 and m1→m2 to m2→B.
                        while (dataProvider.P(source).YC == CRC.M)
                        {
                            edge = source.AC;
                            targetEdges[edge.Z] = inEdge;
                            source = edge.J;
                        }
                    }
                    for (KGC outEdge = node.FC; outEdge != null; outEdge = outEdge.YC)
                    {
                        KGC edge = outEdge;
                        DBC target = edge.Q;
                        // Mirror of the walk above: each edge on the run of CRC.M nodes after this
                        // node maps to its out-edge, so for A→m1→m2→B, sourceEdges maps m1→m2 and
                        // m2→B to A→m1.
                        while (dataProvider.P(target).YC == CRC.M)
                        {
                            edge = target.FC;
                            sourceEdges[edge.Z] = outEdge;
                            target = edge.Q;
                        }
                    }
                }
            }
            // Second pass: compares each node with the next one in its layer and stores any
            // distance on the earlier node.
            for (int index = 0; index < layers.H(); index++)
            {
                WCC cell = layers.U(index).F.UC;
                if (cell == null)
                {
                    continue;
                }
                DBC previous = (DBC)cell.R;
                QHC previousData = dataProvider.P(previous);
                for (cell = cell.P(); cell != null; cell = cell.P())
                {
                    DBC current = (DBC)cell.R;
                    QHC currentData = dataProvider.P(current);
                    if (RequiresSeparation(currentData, previousData))
                    {
                        bool sameSource = false;
                        if (current.SC == 1 && previous.SC == 1)
                        {
                            // After the mapping, first.J and second.J are the nodes where the two
                            // chains start, so the test asks whether both edges come from the same
                            // non-CRC.M node.
                            KGC first = sourceEdges[previous.AC.Z];
                            KGC second = sourceEdges[current.AC.Z];
                            if ((object)first.J == (object)second.J)
                            {
                                // For example, G values of 4 and 10 for the two edges give a
                                // distance of 6, stored on previous.
                                double distance = System.Math.Abs(graph.OY(first).G - graph.OY(second).G);
                                values.J(previous, distance);
                                sameSource = true;
                            }
                        }
                        if (current.DC == 1 && previous.DC == 1)
                        {
                            KGC first = targetEdges[previous.FC.Z];
                            KGC second = targetEdges[current.FC.Z];
                            if ((object)first.Q == (object)second.Q)
                            {
                                double distance = System.Math.Abs(graph.NY(first).G - graph.NY(second).G);
                                if (!sameSource)
                                {
                                    values.J(previous, distance);
                                }
                                else
                                {
                                    // When both the shared-source and shared-target tests match,
                                    // the larger distance wins: stored 6 and new 9 store 9, while
                                    // stored 9 and new 6 keep 9.
                                    double existing = values.O(previous);
                                    distance = System.Math.Max(distance, existing);
                                    if (existing < distance)
                                    {
                                        values.J(previous, distance);
                                    }
                                }
                            }
                        }
                    }
                    previous = current;
                    previousData = currentData;
                }
            }
        }

        /// <summary>Returns true if both nodes are of types that require separation.</summary>
        private bool RequiresSeparation(QHC first, QHC second)
        {
            // Only the values 1, 2, 3, 8 and 9 count, and both sides need one, so 1 with 4 and 4
            // with 1 both give false.
            sbyte type = (sbyte)first.YC;
            switch (type)
            {
                case 1:
                case 2:
                case 3:
                case 8:
                case 9:
                    switch ((sbyte)second.YC)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 8:
                        case 9:
                            return true;
                    }
                    break;
                case 4:
                case 6:
                case 7:
                default:
                    return false;
            }
            return false;
        }

        /// <inheritdoc />
        public virtual double W(OFC graph, MSC layer, CSC dataProvider, DBC first, DBC second)
        {
            // A missing neighbour gives 0; otherwise the value stored on first is returned and
            // second is not consulted.
            if (first == null || second == null)
            {
                return 0.0d;
            }
            return nodeValues.O(first);
        }

    }
}
