/*
 * Splits edges that span more than one layer into chains of dummy nodes, and later turns such
 * chains back into point paths for the original edges. The first S hands each long edge to the
 * six-argument S with collect set to false. That method asks the factory for one node per
 * intermediate layer, and the static S, falling back to ResolveLane, picks the lane. The
 * two-argument S runs afterwards: for P-type nodes whose original edge fails the PS check, it
 * collects the points along the whole chain and passes them to ZN, and then it passes every P node
 * to QE. The five-argument S joins a single dummy's in-edge and out-edge into one.
 */
using System;
namespace A
{
    internal sealed class XTS
    {
        public XTS()
        {
        }
        public void S(FZE graph, WVE layers, GVE itemData, YVE factory)
        {
            // The edge array is taken before any splitting. A gap of exactly one layer is left
            // alone: layers 2 to 5 give a gap of 3 and are split, while 2 to 3 give 1 and are not.
            ABE[] edges = graph.AS();
            for (int i = 0; i < edges.Length; i++)
            {
                ABE edge = edges[i];
                HVE sourceData = itemData.T(edge.O);
                HVE targetData = itemData.T(edge.G);
                if (targetData.M - sourceData.M > 1)
                {
                    S(graph, edge, layers, itemData, factory, false);
                }
            }
        }
        public void S(FZE graph, GVE itemData)
        {
            REE nodes = graph.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                HVE nodeData = itemData.T(node);
                if (nodeData.SE == GRE.P && !graph.PS(nodeData.Z))
                {
                    KSE first = node;
                    // Steps back along the single in-edge of each P node until the predecessor is
                    // not P, so first is the head of the chain no matter which P node the
                    // iteration reached.
                    KSE source = first.IE.O;
                    while (itemData.T(source).SE == GRE.P)
                    {
                        first = source;
                        source = first.IE.O;
                    }
                    graph.OE(nodeData.Z);
                    ABE segment = first.IE;
                    // Each segment adds its start point and its VN points, and adds its end point
                    // only when it differs from the start, so a coinciding start and end is not
                    // added twice.
                    MBE path = new MBE();
                    while (itemData.T(segment.G).SE == GRE.P)
                    {
                        RY start = graph.YN(segment);
                        path.M(start);
                        path.BS(graph.VN(segment));
                        RY end = graph.ON(segment);
                        if (!end.Equals(start))
                        {
                            path.M(end);
                        }
                        // Moves on through the target's single out-edge, and stops at the first
                        // segment whose target is not P; that segment is handled after the loop.
                        segment = segment.G.AE;
                    }
                    RY lastStart = graph.YN(segment);
                    path.M(lastStart);
                    path.BS(graph.VN(segment));
                    RY lastEnd = graph.ON(segment);
                    if (!lastEnd.Equals(lastStart))
                    {
                        path.M(lastEnd);
                    }
                    graph.ZN(nodeData.Z, path);
                }
                nodes.G();
            }
            // P nodes go to QE only in this second pass, so every chain walk above still finds all
            // P nodes and their edges.
            REE remaining = graph.IS();
            while (remaining.O)
            {
                if (itemData.T(remaining.RE).SE == GRE.P)
                {
                    graph.QE(remaining.RE);
                }
                remaining.G();
            }
        }
        public void S(FZE graph, WVE layers, KSE dummy, GVE itemData, YVE factory)
        {
            ABE inEdge = dummy.IE;
            ABE outEdge = dummy.AE;
            NQE inPath = graph.ZC(inEdge);
            NQE outPath = graph.ZC(outEdge);
            RY inEnd = graph.ON(inEdge);
            // Adds the in-edge end, then the out-edge start only if its coordinates differ, then
            // every out-path point, giving one continuous path through the dummy's position.
            inPath.F(inEnd.S, inEnd.P);
            RY outStart = graph.YN(outEdge);

            if (outStart.S != inEnd.S || outStart.P != inEnd.P)
            {
                inPath.F(outStart.S, outStart.P);
            }
            int index = 0;
            while (index < outPath.T())
            {
                RY point = outPath.R(index);
                inPath.F(point.S, point.P);
                ++index;
            }
            // Points and Z are read from outEdge before it is passed to ME.
            inPath.Z = outPath.Z;
            graph.HE(inEdge, inEdge.O, outEdge.G);
            graph.ME(outEdge);
            graph.QE(dummy);
        }
        private static KIE ResolveLane(ABE edge, WVE layers, GVE itemData)
        {
            HVE sourceData;
            HVE targetData;

            sourceData = itemData.T(edge.O);
            targetData = itemData.T(edge.G);

            KIE.RIE sourceRange;
            KIE.RIE targetRange;

            sourceRange = GetRange(sourceData, layers);
            targetRange = GetRange(targetData, layers);

            if (sourceRange == null)
            {
                return null;
            }

            if (targetRange == null)
            {
                return null;
            }

            // Returns null when either side has no range, or when neither range has positive
            // extent (P greater than S).
            if (!HasExtent(sourceRange) && !HasExtent(targetRange))
            {
                return null;
            }


            // Otherwise the range that starts later decides: a source starting at 10 and a target
            // at 40 give the target's lane, and equal starts give the source's lane.
            if (sourceRange.S() < targetRange.S())
            {
                return targetData.V;
            }
            else
            {
                return sourceData.V;
            }
        }

        private static bool HasExtent(KIE.RIE range)
        {
            return range.P() > range.S();
        }

        private static KIE.RIE GetRange(HVE data, WVE layers)
        {
            if (data == null)
            {
                return null;
            }
            if (data.V == null)
            {
                return null;
            }
            ACE layer;
            layer = layers.R(data.M).V;
            if (layer == null)
            {
                return null;
            }
            return data.V.TE(layer);

        }
        public UBE S(FZE graph, ABE edge, WVE layers, GVE itemData, YVE factory, bool collect)
        {
            HVE sourceData = itemData.T(edge.O);
            HVE targetData = itemData.T(edge.G);
            // Returns null unless at least one layer lies between the ends. For example, source
            // layer 1 and target layer 4 create nodes in layers 2 and 3, joined by three segments.
            if (sourceData.M + 1 >= targetData.M)
            {
                return null;
            }
            UBE created = null;
            if (collect)
            {
                created = new UBE();
            }
            KSE previous = edge.O;
            KIE lane = S(edge, graph, itemData, layers);
            for (Int32 layer = sourceData.M + 1; layer < targetData.M; ++layer)
            {
                KSE dummy = factory.DE(layers.R(layer), edge, lane);
                // The fourth argument is true only for the segment leaving the original source;
                // the last segment passes true as its fifth argument instead.
                ABE segment = factory.TS(previous, dummy, edge, previous == edge.O, false);
                if (created != null)
                {
                    created.I(segment);
                }

                previous = dummy;
            }
            ABE lastSegment = factory.TS(previous, edge.G, edge, false, true);
            if (created != null)
            {
                created.I(lastSegment);
            }
            if (graph.PS(edge))
            {
                graph.YE(edge);
            }
            return created;
        }
        internal static KIE S(ABE edge, FZE graph, GVE itemData, WVE layers)
        {
            if (edge == null)
            {
                return null;
            }
            // Without data under this key, the lane comes from ResolveLane. With it, M returning
            // true picks the source's lane and false picks the target's, and EE swaps that choice.
            OBE assignToSource = graph.RE("com.zaldania.jalsatro.bpmn.layout.BpmnLayouter.ASSIGN_DUMMIES_TO_SOURCE_LANE");
            if (assignToSource == null)
            {
                return ResolveLane(edge, layers, itemData);
            }
            UVE edgeData = itemData.L(edge);
            HVE sourceData = itemData.T(edge.O);
            HVE targetData = itemData.T(edge.G);
            if (assignToSource.M(edge))
            {
                if (edgeData.EE)
                {
                    return targetData.V;
                }
                return sourceData.V;
            }
            if (edgeData.EE)
            {
                return sourceData.V;
            }
            return targetData.V;
        }
    }
}
