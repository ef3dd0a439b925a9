/*
 * Supplies edge bookkeeping and position arithmetic for splitting nodes of the graph taken from
 * Mapping into parts of fixed size. CreateEdgePair adds two opposite edges to splitGraph and pairs
 * them in resultMapping. FillMaps maps each edge to its split node and to the split node of its
 * reverse. CenteredPosition picks where a part of given size sits inside a range. Mapping must be
 * set before FillMaps or ApplyToBothDirections runs.
 */
using System;
using System.Collections;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Splits nodes and centres parts of a fixed size between the given bounds.
    /// </summary>
    internal sealed partial class FixedSizeNodeSplitter : Yqd
    {
        public static readonly string NodeSizeDpKey = "y.layout.orthogonal.ring.FixedSizeNodeSplitter#NODE_SIZE";

        private RW graph;
        private YRM reversal;
        private RW splitGraph;
        private YOq resultMapping;
        private short strategy;
        private int spacing;
        private Rb nodeData;
        private Yz firstEdgeData;
        private Yz secondEdgeData;
        private Yz thirdEdgeData;
        private Rb secondNodeData;
        /// <summary>
        /// Defaults to 4, the number of direction cases (0 to 3) that EdgePointComparer handles.
        /// </summary>
        private int directionCount = 4;

        public YOq Mapping
        {
            // The mapping doubles as the reversal lookup: the graph comes from value.k(), and the
            // same object answers reversal.u(edge) later.
            set
            {
                graph = (RW)value.k();
                reversal = value;
            }
        }

        public short Strategy
        {
            set { strategy = value; }
        }

        public int Spacing
        {
            set { spacing = value; }
        }

        public YOq ResultMapping
        {
            get { return resultMapping; }
        }

        private Yh CreateEdgePair(RL source, RL target)
        {
            // When the UW.YS.l check on the two nodes holds, nothing is created and null is
            // returned, so callers must expect null.
            if (UW.YS.l<object, object>(source, target, 720, 'ʪ'))
            {
                return null;
            }
            Yh forward = splitGraph.o(source, target);
            Yh backward;
            // If target already has out-edges, the reverse edge is created through splitGraph.s
            // next to the out-edge the cursor reaches after one step; otherwise it is a plain edge
            // from target to source.
            Rq outEdges = target.yI();
            if (outEdges.h)
            {
                outEdges.G();
                Yh neighbourEdge = outEdges.S;
                backward = splitGraph.s(target, neighbourEdge, source, null, Ri.G, Ri.f);
            }
            else
            {
                backward = splitGraph.o(target, source);
            }
            // The pair is registered in resultMapping, and the reverse edge, not the forward one,
            // is returned.
            resultMapping.u(forward, backward);
            return backward;
        }

        private void FillMaps(Yz edgeNodes, Yz reverseEdgeNodes)
        {
            // First pass: each out-edge of each node gets the node Y(edge) returns. The second
            // pass reads these entries for reverses, so it must run after this one.
            for (RR nodes = graph.fu(); nodes.h; nodes.G())
            {
                RL node = nodes.d;
                for (Rq edges = node.yI(); edges.h; edges.G())
                {
                    Yh edge = edges.S;
                    RL splitNode = Y(edge);
                    edgeNodes.j(edge, splitNode);
                }
            }
            for (Rq edges = graph.fp(); edges.h; edges.G())
            {
                Yh edge = edges.S;
                Yh reverse = reversal.u(edge);
                // When both edges of a pair appear in graph.fp(), the pair is written twice with
                // the same values.
                reverseEdgeNodes.j(edge, edgeNodes.j(reverse));
                reverseEdgeNodes.j(reverse, edgeNodes.j(edge));
            }
        }

        internal void ApplyToBothDirections(Yh edge, Yf points)
        {
            // The same points object is used for both writes, with points.O() called between them,
            // so the reverse edge receives the list as it stands after that call.
            graph.O(edge, points);
            edge = reversal.u(edge);
            points.O();
            graph.O(edge, points);
        }

        private int MergedMedian(Yf first, Yf second, int low, int high)
        {
            Yf all = new Yf();
            all.x((RE)first);
            all.x((RE)second);
            // With no values at all, the midpoint of the range is returned, e.g. low 10 and high
            // 30 give 20; integer division drops any remainder.
            if (all.C == 0)
            {
                return (high + low) / 2;
            }
            all.p();
            return Median(all);
        }

        private int CenteredPosition(Yf first, Yf second, int low, int high, int size)
        {
            // A part at least as wide as the range ignores the positions: low 0, high 30, size 40
            // gives 20.
            if (size >= high - low)
            {
                return low + size / 2;
            }
            int position = MergedMedian(first, second, low, high);
            // Otherwise the median is clamped so the half-width fits: with low 0, high 100 and
            // size 40, a median of 90 would reach 110 and becomes 80, and a median of 5 would
            // start at -15 and becomes 20.
            if (position - size / 2 < low)
            {
                position = low + size / 2;
            }
            else if (position + size / 2 > high)
            {
                position = high - size / 2;
            }
            return position;
        }

        private int Median(Yf values)
        {
            // Sorts the given list in place and steps C/2 times from its start, returning index
            // C/2: the middle of 3 values, the upper middle of 4. MergedMedian returns before
            // calling this on an empty list.
            values.ts(new IntComparer(this));
            Yk cursor = values.v();
            for (int i = 0; i < values.C / 2; i++)
            {
                cursor.G();
            }
            return RO.HI((IConvertible)cursor.U);
        }

        /// <summary>
        /// Resolves faces and nodes from their respective maps.
        /// </summary>
        internal sealed class FaceOrNodeProvider : bR
        {
            internal Yfq faceData;
            internal Rb nodeData;

            internal FaceOrNodeProvider(Yfq faceData, Rb nodeData)
            {
                this.faceData = faceData;
                this.nodeData = nodeData;
            }

            public override object j(object key)
            {
                // Dispatches on the key's runtime type; any other key, null included, throws
                // InvalidOperationException.
                if (key is YfR)
                {
                    return faceData.j(key);
                }
                if (key is RL)
                {
                    return nodeData.j(key);
                }
                throw new InvalidOperationException(jO.G<object, object>("Illegal Type ", key, '\u0382', 899));
            }
        }

        /// <summary>
        /// Compares edges by the coordinates of their points according to a direction.
        /// </summary>
        internal sealed class EdgePointComparer : IComparer
        {
            internal zaldaNia.jalsaTro.Algorithms.Graph layoutGraph;
            internal int direction;
            private readonly FixedSizeNodeSplitter owner;

            internal EdgePointComparer(FixedSizeNodeSplitter owner)
            {
                this.owner = owner;
            }

            public int Compare(object first, object second)
            {
                Yb firstPoint = owner.graph.lY((Yh)first);
                Yb secondPoint = owner.graph.lY((Yh)second);
                int result = 0;
                // Cases 0 and 2 compare the bt coordinates with the arguments swapped relative to
                // each other, giving opposite orders, and cases 3 and 1 do the same for Y. Any
                // other direction makes all edges compare equal.
                switch (direction)
                {
                    case 2:
                        result = YM.F(secondPoint.bt, firstPoint.bt);
                        break;
                    case 3:
                        result = YM.F(firstPoint.Y, secondPoint.Y);
                        break;
                    case 1:
                        result = YM.F(secondPoint.Y, firstPoint.Y);
                        break;
                    case 0:
                        result = YM.F(firstPoint.bt, secondPoint.bt);
                        break;
                }
                return result;
            }
        }

        internal sealed class IntComparer : IComparer
        {
            private readonly FixedSizeNodeSplitter owner;

            internal IntComparer(FixedSizeNodeSplitter owner)
            {
                this.owner = owner;
            }

            public int Compare(object first, object second)
            {
                int? firstValue = (int?)first;
                int? secondValue = (int?)second;
                return YM.h(RO.HI((IConvertible)firstValue), RO.HI((IConvertible)secondValue));
            }
        }
    }
}
