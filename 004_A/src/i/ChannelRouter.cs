/*
 * Places groups of nodes on horizontal channel lines and builds regions and paths around those
 * channels. AssignChannels handles the groups in order. For each group, CreateChannelLines
 * rebuilds the shared layerIndices and layerCoordinates through AssignLayers. It then picks lines
 * at layers between the layers of nodes that group members reach through pD and pb, and may grow
 * the layer list through AddLayer. The first of those lines sets the offset passed to OQ.R.
 * GetRegion picks a vertical band, either from edges around a targeted node or by voting over
 * boundaries from edges to marked nodes. CreatePath turns that band into one segment or hands it
 * to Router.
 */
using System;
using System.Collections;

namespace i
{
    internal sealed class ChannelRouter
    {
        /// <summary>
        /// Spacing that AddLayer uses when fewer than two layer coordinates exist to measure a gap
        /// from.
        /// </summary>
        private static double defaultLayerDistance = 30;
        /// <summary>
        /// These four values feed the extent computed in GetTop, GetBottom, GetLeft and GetRight.
        /// With the defaults, margin adds nothing and sizeFactor leaves box sizes unscaled.
        /// </summary>
        private double minimumExtent;
        private double sizeFactor = 1;
        private double margin;
        /// <summary>
        /// Rebuilt by every AssignLayers call, so layer numbers and centres that AddLayer shifted
        /// or appended on an earlier call are discarded. CreateChannelLines reads them only after
        /// its own AssignLayers call.
        /// </summary>
        private Nw layerIndices;
        /// <summary>
        /// Centre of each layer by layer index, in the order AssignLayers sorts nodes by GetTop.
        /// AddLayer extends it at either end.
        /// </summary>
        private BM layerCoordinates;
        private double maximumExtent = 1.7976931348623157E+308;
        /// <summary>
        /// Gap that GetRegion keeps between a band and the node or edge end it is measured from.
        /// </summary>
        private double distance = 30;
        internal RegionPathRouter Router;

        public ChannelRouter()
        {
            this.distance = 30;
            this.Router = new RegionPathRouter();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetDistance(double value)
        {
            this.distance = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double GetDistance()
        {
            return this.distance;
        }

        /// <summary>
        /// Groups are handled in array order. Each group's lines are computed against remaining as
        /// it stands after the remaining.h calls for all earlier groups, so reordering groups can
        /// change the layers found. The offset is the first line's E.R minus graph.d of the group's
        /// s() node: a line at 120 and a node at 100 pass 20 to OQ.R.
        /// </summary>
        public BU AssignChannels(BI graph, NB[] groups, NB nodes)
        {
            NB remaining = new NB(nodes);
            BU result = new BT();
            for (int index = 0; index < groups.Length; index++)
            {
                NB group = groups[index];
                LF lines = this.CreateChannelLines(graph, group, remaining);
                result.O(group, lines);
                // Every branch of CreateChannelLines adds at least one line; the cast expects
                // lines.m to be an LT.
                LT first = (LT)lines.m;
                double offset = first.E.R - graph.d(group.s());
                OQ.R(graph, group.w(), 0, offset);
                remaining.h((BO)group);
            }

            return result;
        }

        /// <summary>
        /// Without the router, the path is one horizontal segment at the region anchor's y. It
        /// reaches one x-range width past each side of graph.kk(): with u 100 and e 300 it runs
        /// from -100 to 500. GetRegion runs in both cases, so its writes to nodeSizes and the graph
        /// happen even when useRouter is false.
        /// </summary>
        public Lxa CreatePath(BI graph, NB nodes, NB otherNodes, Nw markedNodes, BU edgeMap, LO point, bool useRouter, PlacementArea area, Nw nodeTargets, Nw nodeSizes)
        {
            Bx bounds = graph.kk();
            double minX = bounds.u;
            double maxX = bounds.e;
            NY edges = (NY)edgeMap.kM((object)nodes);
            ChannelRouter.Region region = this.GetRegion(graph, nodes, markedNodes, edges, point, area, nodeTargets, nodeSizes);
            Lxa path = null;
            if (!useRouter)
            {
                path = new LLw(Lxx.YXX.k);
                Lxx.YXX segment = new Lxx.YXX(new LO(minX - (maxX - minX), region.GetAnchor().R), new LO(maxX + (maxX - minX), region.GetAnchor().R), 0);
                path.Add(segment);
            }
            else
            {
                path = this.Router.r(graph, otherNodes, nodes, region, point, true);
            }

            return path;
        }

        /// <summary>
        /// Returns a band three times as wide as the kk() x range, matching CreatePath's segment.
        /// Its vertical place comes from one of two methods, chosen by whether nodeTargets holds
        /// the s() node of nodes. The first resizes that node and places the band against the
        /// nearest edges from ut and uL. The second scores boundary candidates and keeps the one
        /// with the most fitting boundaries on the correct sides.
        /// </summary>
        public ChannelRouter.Region GetRegion(BI graph, NB nodes, Nw markedNodes, NY edges, LO point, PlacementArea area, Nw nodeTargets, Nw nodeSizes)
        {
            Bx bounds = graph.kk();
            double minX = bounds.u;
            double maxX = bounds.e;
            double minY = bounds.c;
            double maxY = bounds.R;
            double height = maxY - minY;
            La nodeBounds = OQ.MA(graph, nodes.w());
            double nodeTop = nodeBounds.c;
            if (nodeTargets.m((object)nodes.s()))
            {
                wI analyzer = new wI(graph);
                NF node = nodes.s();
                NY edgesAbove = analyzer.ut(node);
                NY edgesBelow = analyzer.uL(node);
                // When both lists are missing or empty, the node's own pM() and pp() entries
                // become its two edge sets, so the scans below have something to read.
                if ((edgesAbove == null || edgesAbove.B == 0) && (edgesBelow == null || edgesBelow.B == 0))
                {
                    if (edgesAbove == null)
                    {
                        edgesAbove = new NY();
                    }
                    if (edgesBelow == null)
                    {
                        edgesBelow = new NY();
                    }
                    edgesAbove.h((LY)node.pM());
                    edgesBelow.h((LY)node.pp());
                }

                // lower ends as the largest graph.d of an edge's e end, starting from minY.
                // hasAbove turns true only when some value beats minY, so an end exactly at minY
                // does not count.
                double lower = minY;
                bool hasAbove = false;
                NL aboveCursor = edgesAbove.w();
                while (aboveCursor.D)
                {
                    Lz edge = aboveCursor.Y;
                    if (graph.d(edge.e) > lower)
                    {
                        lower = graph.d(edge.e);
                        hasAbove = true;
                    }

                    aboveCursor.Ph();
                }

                // upper ends as the smallest graph.d of an edge's c end, starting from maxY, with
                // the same strict test.
                double upper = maxY;
                bool hasBelow = false;
                NL belowCursor = edgesBelow.w();
                while (belowCursor.D)
                {
                    Lz edge = belowCursor.Y;
                    if (graph.d(edge.c) < upper)
                    {
                        upper = graph.d(edge.c);
                        hasBelow = true;
                    }

                    belowCursor.Ph();
                }

                double available = 0;
                LP size = (LP)nodeSizes.N((object)node);
                double oldHeight = size.d;

                // Only with edges on both sides is the gap between them passed to cP.M; otherwise
                // the node's current height is passed in both places.
                if (hasAbove && hasBelow)
                {
                    available = upper - lower;
                }
                else
                {
                    available = oldHeight;
                }

                double newHeight = cP.M(oldHeight, available, 82, '\n');
                // The new size keeps the old r and is written to both nodeSizes and the graph, so
                // later calls see the changed height.
                LP newSize = new LP(size.r, newHeight);
                nodeSizes.N((object)node, (object)newSize);
                graph.L(node, newSize);
                double y = 0;
                Lh insetsMap = graph.PW(MM.K);
                Bg insets = NP.Fi(insetsMap.N(node));
                // With both sides, the band is centred in the gap: lower 100 and upper 200 give y
                // 150. With one side, it sits half the new height plus distance plus the inset (em
                // or N) away from that side. With neither, y stays 0.
                if (hasAbove && hasBelow)
                {
                    y = lower + (upper - lower) / 2;
                }
                else if (hasAbove)
                {
                    y = lower + newSize.d / 2 + this.distance + insets.em;
                }
                else if (hasBelow)
                {
                    y = upper - newSize.d / 2 - this.distance - insets.N;
                }

                double x = minX - (maxX - minX);
                double width = (maxX - minX) * 3;
                // The band is newHeight tall and centred on y; the anchor takes its x from the
                // caller's point.m.
                ChannelRouter.Region region = new ChannelRouter.Region(x, y - newHeight / 2, width, newHeight, new LO(point.m, y));
                return region;
            }
            else
            {
                // One value per member of nodes: its uy R minus nodeTop. The boundary formulas
                // subtract it for the edge's other end.
                Nw offsets = graph.xd();
                NM nodeCursor = nodes.w();
                while (nodeCursor.D)
                {
                    NF member = nodeCursor.O;
                    double offset = graph.uy(member).R - nodeTop;
                    offsets.p((object)member, offset);
                    nodeCursor.Ph();
                }

                // One slot per edge. An edge touching no marked node leaves its slot null. An edge
                // with both ends marked ends up Upper, because that test runs second and
                // overwrites the slot.
                ChannelRouter.Boundary[] boundaries = new ChannelRouter.Boundary[edges.B];
                int index = 0;
                NL edgeCursor = edges.w();
                while (edgeCursor.D)
                {
                    Lz edge = edgeCursor.Y;
                    if (markedNodes.m((object)edge.e))
                    {
                        // Lower boundary: the marked e end's d plus half its ua plus distance,
                        // less the c end's offset.
                        double value = graph.d(edge.e) + graph.ua(edge.e) / 2 + this.distance - offsets.p((object)edge.c);
                        boundaries[index] = new ChannelRouter.Boundary(value, ChannelRouter.Boundary.Lower);
                    }

                    if (markedNodes.m((object)edge.c))
                    {
                        double sourceHeight = graph.ua(edge.e);
                        // Upper boundary: the marked c end's d less half its ua, less distance,
                        // less the full ua of the e end, less the e end's offset.
                        double value = graph.d(edge.c) - graph.ua(edge.c) / 2 - this.distance - sourceHeight - offsets.p((object)edge.e);
                        boundaries[index] = new ChannelRouter.Boundary(value, ChannelRouter.Boundary.Upper);
                    }

                    index++;
                    edgeCursor.Ph();
                }

                graph.KQ(offsets);
                // Each non-null value is tried in turn. It scores one for every Upper at or above
                // it and every Lower at or below it, itself included, and records the nearest such
                // gap on each side. Only a strictly higher score replaces the best, so ties keep
                // the earliest. Example: Lower 10, Lower 20 and Upper 50 score 2, 3 and 3, so 20
                // wins with gap 0 below and 30 above.
                int bestCount = 0;
                double bestValue = 0;
                double bestAbove = height;
                double bestBelow = height;
                for (int candidateIndex = 0; candidateIndex < boundaries.Length; candidateIndex++)
                {
                    if (boundaries[candidateIndex] != null)
                    {
                        double candidate = boundaries[candidateIndex].GetValue();
                        int count = 0;
                        double above = height;
                        double below = height;
                        for (int otherIndex = 0; otherIndex < boundaries.Length; otherIndex++)
                        {
                            ChannelRouter.Boundary other = boundaries[otherIndex];
                            if (other != null)
                            {
                                if (other.GetValue() >= candidate && other.GetKind() == ChannelRouter.Boundary.Upper)
                                {
                                    double gap = other.GetValue() - candidate;
                                    if (gap < above)
                                    {
                                        above = gap;
                                    }

                                    count++;
                                }

                                if (other.GetValue() <= candidate && other.GetKind() == ChannelRouter.Boundary.Lower)
                                {
                                    double gap = candidate - other.GetValue();
                                    if (gap < below)
                                    {
                                        below = gap;
                                    }

                                    count++;
                                }
                            }
                        }

                        if (count > bestCount)
                        {
                            bestCount = count;
                            bestValue = candidate;
                            bestBelow = below;
                            bestAbove = above;
                        }
                    }
                }

                // The chosen value is increased by half of nodeBounds.j, but the gaps are not.
                // With j 10 the example gives anchor y 25 and a band from 25 to 55. With no
                // candidates, the value stays 0 and both gaps stay height, making the band twice
                // height tall.
                bestValue += nodeBounds.j / 2;
                double x = minX - (maxX - minX);
                double y;
                double width = (maxX - minX) * 3;
                y = bestValue - bestBelow;
                return new ChannelRouter.Region(x, y, width, bestBelow + bestAbove, new LO(point.m, bestValue));
            }
        }

        /// <summary>
        /// Lines run from kk().u minus r to kk().u plus twice r: with u 0 and r 100, that is -100
        /// to 200. highestBefore is the largest layer among nodes reached through pD from the
        /// group, and lowestAfter the smallest reached through pb.
        /// </summary>
        private LF CreateChannelLines(BI graph, NB group, NB nodes)
        {
            double inset = graph.kk().r;
            double left = graph.kk().u - inset;
            double right = graph.kk().u + 2 * inset;
            LF lines = new LF();
            int highestBefore = 0;
            int layerCount = this.AssignLayers(graph, nodes);
            // AssignLayers returns the index of the last layer, not a count, so lowestAfter starts
            // at that index.
            int lowestAfter = layerCount;
            int predecessorCount = 0;
            int successorCount = 0;
            NM groupCursor = group.w();
            while (groupCursor.D)
            {
                NF node = groupCursor.O;
                NM predecessors = node.pD();
                while (predecessors.D)
                {
                    NF other = predecessors.O;
                    if (nodes.Contains(other))
                    {
                        predecessorCount++;
                        int layer = this.layerIndices.k((object)other);
                        if (layer > highestBefore)
                        {
                            highestBefore = layer;
                        }
                    }

                    predecessors.Ph();
                }

                NM successors = node.pb();
                while (successors.D)
                {
                    NF other = successors.O;
                    if (nodes.Contains(other))
                    {
                        successorCount++;
                        int layer = this.layerIndices.k((object)other);
                        if (layer < lowestAfter)
                        {
                            lowestAfter = layer;
                        }
                    }

                    successors.Ph();
                }

                groupCursor.Ph();
            }

            // There is room when at least one layer index lies strictly between the two:
            // highestBefore 1 and lowestAfter 4 give lines at layers 2 and 3. With no counted
            // nodes, highestBefore is 0 and lowestAfter the last index, so this branch needs at
            // least three layers. With fewer, control reaches the last branch, which uses layer 1.
            if (highestBefore < lowestAfter - 1)
            {
                if (predecessorCount != 0 || successorCount != 0)
                {
                    for (int layer = highestBefore + 1; layer < lowestAfter; layer++)
                    {
                        double y = NP.U((IConvertible)this.layerCoordinates.O(layer));
                        LT line = new LT(new LO(left, y), new LO(right, y));
                        lines.Add(line);
                    }

                    if (predecessorCount == 0 && lowestAfter - highestBefore > 2)
                    {
                        lines.o();
                    }
                }
                else
                {
                    // With nothing counted from pD or pb, the group takes layer 0.
                    double y = NP.U((IConvertible)this.layerCoordinates.O(0));
                    LT line = new LT(new LO(left, y), new LO(right, y));
                    lines.Add(line);
                }
            }
            else if (predecessorCount < successorCount)
            {
                // No layer index precedes lowestAfter 0, so one is added at the front. That shifts
                // every index up by one, hence the increment.
                if (lowestAfter <= 0)
                {
                    this.AddLayer(nodes, true, group);
                    lowestAfter++;
                }

                double y = NP.U((IConvertible)this.layerCoordinates.O(lowestAfter - 1));
                LT line = new LT(new LO(left, y), new LO(right, y));
                lines.Add(line);
            }
            else
            {
                // When highestBefore is already the last index, a layer is appended so that
                // highestBefore + 1 exists.
                if (highestBefore >= layerCount)
                {
                    this.AddLayer(nodes, false, group);
                    layerCount++;
                }

                double y = NP.U((IConvertible)this.layerCoordinates.O(highestBefore + 1));
                LT line = new LT(new LO(left, y), new LO(right, y));
                lines.Add(line);
            }

            return lines;
        }

        /// <summary>
        /// The new coordinate continues the spacing of the two end layers, or uses
        /// defaultLayerDistance when fewer than two exist. Coordinates 50 and 90 give 10 at the
        /// front or 130 at the end; a lone 50 gives 20 or 80.
        /// </summary>
        private void AddLayer(NB nodes, bool atStart, NB group)
        {
            double spacing = defaultLayerDistance;
            if (atStart)
            {
                // Every node's layer index rises by one, so indices still match the coordinate
                // list once a value sits at position 0.
                NM cursor = nodes.w();
                while (cursor.D)
                {
                    NF node = cursor.O;
                    int layer = this.layerIndices.k((object)node) + 1;
                    this.layerIndices.k((object)node, layer);
                    cursor.Ph();
                }

                double first = 0;
                if (this.layerCoordinates.Count > 0)
                {
                    first = NP.U((IConvertible)this.layerCoordinates.O(0));
                }

                if (this.layerCoordinates.Count > 1)
                {
                    double second = NP.U((IConvertible)this.layerCoordinates.O(1));
                    spacing = second - first;
                }

                double? coordinate = new double?(first - spacing);
                this.layerCoordinates.M(0, (object)coordinate);
            }
            else
            {
                double last = 0;
                if (this.layerCoordinates.Count > 0)
                {
                    last = NP.U((IConvertible)this.layerCoordinates.O(this.layerCoordinates.Count - 1));
                }

                if (this.layerCoordinates.Count > 1)
                {
                    double previous = NP.U((IConvertible)this.layerCoordinates.O(this.layerCoordinates.Count - 2));
                    spacing = last - previous;
                }

                double? coordinate = new double?(last + spacing);
                this.layerCoordinates.Add((object)coordinate);
            }
        }

        /// <summary>
        /// Sorts nodes by GetTop and sweeps them, starting a new layer when a node's top exceeds
        /// the current layer's bottom; otherwise the node widens that layer. Each finished layer
        /// stores the midpoint of its span. Spans 0–20, 10–30 and 40–60 give centres 15 and 50 and
        /// return 1. A top equal to the bottom stays in the same layer. An empty set still stores
        /// one coordinate at index 0 and returns 0.
        /// </summary>
        private int AssignLayers(BI graph, NB nodes)
        {
            int layer = 0;
            this.layerIndices = BS.o();
            this.layerCoordinates = new BM();
            NF[] sorted = nodes.U();
            Og.T(sorted, new ChannelRouter.TopComparer(this, graph));
            if (sorted != null && sorted.Length > 0)
            {
                // The first node seeds the span with graph.K and graph.ua rather than GetTop and
                // GetBottom.
                double top = graph.K(sorted[0]);
                double bottom = graph.ua(sorted[0]) + top;
                this.layerIndices.k((object)sorted[0], 0);
                for (int index = 1; index < sorted.Length; index++)
                {
                    NF node = sorted[index];
                    double nodeTop = this.GetTop(graph, node);
                    double nodeBottom = this.GetBottom(graph, node);
                    if (nodeTop > bottom)
                    {
                        double center = top + (bottom - top) / 2;
                        this.layerCoordinates.M(layer, (object)center);
                        layer++;
                        top = nodeTop;
                        bottom = nodeBottom;
                    }
                    else if (nodeBottom > bottom)
                    {
                        bottom = nodeBottom;
                    }

                    this.layerIndices.k((object)node, layer);
                }

                double lastCenter = top + (bottom - top) / 2;
                this.layerCoordinates.M(layer, (object)lastCenter);
            }
            else
            {
                this.layerCoordinates.M(layer, (object)LLD.YCw.J(0, 587, 558));
            }

            return layer;
        }

        /// <summary>
        /// Returns box.W plus half of (box.a minus extent). extent comes from margin*2 +
        /// box.a*sizeFactor, passed with maximumExtent and minimumExtent through OL.wi.P and cP.M.
        /// With W 100, a 40 and extent 60 this gives 90.
        /// </summary>
        protected double GetTop(BI graph, NF node)
        {
            OF box = graph.Pe(node);
            double extent = cP.M(this.minimumExtent, OL.wi.P(this.maximumExtent, this.margin * 2 + box.a * this.sizeFactor, 878, 830), 936, 'ϰ');
            return box.W + 0.5 * (box.a - extent);
        }

        /// <summary>
        /// Adds the extent instead: with the same W 100, a 40 and extent 60 this gives 150.
        /// </summary>
        protected double GetBottom(BI graph, NF node)
        {
            OF box = graph.Pe(node);
            double extent = cP.M(this.minimumExtent, OL.wi.P(this.maximumExtent, this.margin * 2 + box.a * this.sizeFactor, 314, 362), 88, '\0');
            return box.W + 0.5 * (box.a + extent);
        }

        /// <summary>
        /// Horizontal form of GetTop, using box.i and box.h.
        /// </summary>
        protected double GetLeft(BI graph, NF node)
        {
            OF box = graph.Pe(node);
            double extent = cP.M(this.minimumExtent, OL.wi.P(this.maximumExtent, this.margin * 2 + box.h * this.sizeFactor, 667, 715), 219, '\u0083');
            return box.i + 0.5 * (box.h - extent);
        }

        /// <summary>
        /// Horizontal form of GetBottom, using box.i and box.h.
        /// </summary>
        protected double GetRight(BI graph, NF node)
        {
            OF box = graph.Pe(node);
            double extent = cP.M(this.minimumExtent, OL.wi.P(this.maximumExtent, this.margin * 2 + box.h * this.sizeFactor, 375, 295), 334, 'Ė');
            return box.i + 0.5 * (box.h + extent);
        }

        /// <summary>
        /// Orders nodes for AssignLayers by GetTop through Lj.w, calling back into owner so its
        /// extent fields apply.
        /// </summary>
        private sealed class TopComparer : IComparer
        {
            private readonly BI graph;

            readonly ChannelRouter owner;

            public TopComparer(ChannelRouter owner, BI graph)
            {
                this.owner = owner;
                this.graph = graph;
            }

            public int Compare(object first, object second)
            {
                return Lj.w(this.owner.GetTop(this.graph, (NF)first), this.owner.GetTop(this.graph, (NF)second));
            }
        }

        /// <summary>
        /// A value tagged with a kind. GetRegion creates only Lower and Upper, and its vote reads
        /// Upper entries at or above a candidate and Lower entries at or below it.
        /// </summary>
        internal sealed class Boundary
        {
            public static sbyte Lower = 0;
            public static sbyte Upper = 1;
            public static sbyte Left = 2;
            public static sbyte Right = 3;
            private double value;
            private sbyte kind;

            internal Boundary(double value, sbyte kind)
            {
                this.kind = kind;
                this.value = value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public sbyte GetKind()
            {
                return this.kind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetKind(sbyte kind)
            {
                this.kind = kind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double GetValue()
            {
                return this.value;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetValue(double value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Rectangle from the Lk base plus an anchor point. GetRegion sets the anchor's x from the
        /// caller's point and its y to the chosen channel; CreatePath reads that y.
        /// </summary>
        public sealed class Region : Lk
        {
            private LO anchor;

            public Region(double x, double y, double width, double height, LO anchor) : base(x, y, width, height)
            {
                this.anchor = anchor;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public LO GetAnchor()
            {
                return this.anchor;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetAnchor(LO anchor)
            {
                this.anchor = anchor;
            }

            /// <summary>
            /// Builds an La.jQ from the m, R, r and d of each rectangle and joins them with PV. The
            /// result keeps this region's anchor, so any anchor on other is not carried over.
            /// </summary>
            public ChannelRouter.Region Combine(Lk other)
            {
                La.jQ own = new La.jQ(this.m, this.R, ((LP)this).r, this.d);
                La.jQ second = new La.jQ(other.m, other.R, ((LP)other).r, other.d);
                La result = own.PV(second);
                return new ChannelRouter.Region(result.m, result.L, result.r, result.j, this.GetAnchor());
            }
        }
    }
}
