/*
 * Supplies edge bookkeeping and median positions for splitting nodes of the graph taken from
 * Mapping. CreateEdgePair adds opposite edges to splitGraph and pairs them in resultMapping.
 * FillMaps maps each edge to its split node and to the split node of its reverse. MedianPosition
 * places a part at the median of two position lists with no size clamping.
 */
using System;
using System.Collections;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Splits nodes and places the parts at the median of the given positions.
    /// </summary>
    internal sealed partial class NodeSplitter : Yqd
    {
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

        /// <summary>
        /// Must be set before FillMaps, which reads both graph and reversal from it.
        /// </summary>
        public YOq Mapping
        {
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
            // Returns null, creating nothing, when the UW.YS.l check on the nodes holds.
            if (UW.YS.l<object, object>(source, target, 183, 'Í'))
            {
                return null;
            }
            Yh forward = splitGraph.o(source, target);
            Yh backward;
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
            // Returns the reverse edge after pairing it with the forward edge in resultMapping.
            resultMapping.u(forward, backward);
            return backward;
        }

        private void FillMaps(Yz edgeNodes, Yz reverseEdgeNodes)
        {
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
            // Runs after the first pass so that the node of each reverse is already in edgeNodes.
            for (Rq edges = graph.fp(); edges.h; edges.G())
            {
                Yh edge = edges.S;
                Yh reverse = reversal.u(edge);
                reverseEdgeNodes.j(edge, edgeNodes.j(reverse));
                reverseEdgeNodes.j(reverse, edgeNodes.j(edge));
            }
        }

        private int MedianPosition(Yf first, Yf second, int low, int high)
        {
            Yf all = new Yf();
            // Both lists empty: the midpoint of the range, e.g. low 0 and high 9 give 4.
            if (first.C == 0 && second.C == 0)
            {
                return (high + low) / 2;
            }
            // One list empty: the median of the other, which Median sorts in place. With first {9,
            // 3}, the sorted list is {3, 9} and index 1 gives 9.
            if (first.C > 0 && second.C == 0)
            {
                return Median(first);
            }
            if (first.C == 0 && second.C > 0)
            {
                return Median(second);
            }
            // Both lists non-empty: values are copied into a new list, so the caller's lists stay
            // unsorted. First {1, 5} and second {7} give {1, 5, 7} and a median of 5.
            for (Yk values = first.v(); values.h; values.G())
            {
                int? value = (int?)values.U;
                all.Add(value);
            }
            for (Yk values = second.v(); values.h; values.G())
            {
                int? value = (int?)values.U;
                all.Add(value);
            }
            return Median(all);
        }

        private int Median(Yf values)
        {
            values.ts(new IntComparer());
            Yk cursor = values.v();
            // Advancing C/2 times from the start selects index C/2, the upper middle for an even
            // count. Callers only pass non-empty lists.
            for (int i = 0; i < values.C / 2; i++)
            {
                cursor.G();
            }
            return RO.HI((IConvertible)cursor.U);
        }

        private sealed class IntComparer : IComparer
        {
            public int Compare(object first, object second)
            {
                int? firstValue = (int?)first;
                int? secondValue = (int?)second;
                return YM.h(RO.HI((IConvertible)firstValue), RO.HI((IConvertible)secondValue));
            }
        }
    }
}
