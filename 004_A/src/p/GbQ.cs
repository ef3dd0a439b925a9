/*
 * Splits the edges around each node of a layout graph into groups and stores each node's groups in
 * the WQ map passed to a(WQ). Both setters must run first: a(GfR) supplies the layout and its
 * graph, and a(Glb) supplies the layerer. For each node a reference edge is chosen. The node's
 * cyclic edge order is then cut at runs of equally labelled edges. Each group gets a count of h()
 * steps between its end edges and a weight.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
    internal sealed class GbQ
    {
        protected Graph graph;
        protected GfR layout;
        protected Glb layerer;

        public GbQ()
        {
        }

        public void a(GfR orthLayout)
        {
            layout = orthLayout;
            graph = orthLayout.p();
        }

        public void a(Glb layerer)
        {
            this.layerer = layerer;
        }

        public void a(WQ edgeCoords)
        {
            // This pass over all edges finishes before any node is grouped: each edge that has a
            // label and for which layout.M is false goes to layout.ET.
            GZ[] edgeArray = graph.UN();
            for (int index = 0; index < edgeArray.Length; ++index)
            {
                GZ edge = edgeArray[index];
                if (!layout.M(edge) && layout.YJ(edge) != null)
                    layout.ET(edge);
            }
            // The reference edge is the first non-null of layerer.E and layerer.a. For YY nodes
            // only, it falls back to the first labelled edge in cursor order. A node with no
            // reference edge is still stored, with an empty Gd.
            for (Wu nodeCursor = graph.Ug(); nodeCursor.e; nodeCursor.V())
            {
                Wc node = nodeCursor.h;
                GZ p1 = layerer.E(node);
                GZ p2 = layerer.a(node);
                GZ other = null;
                if (p1 != null)
                    other = p1;
                else if (p2 != null)
                    other = p2;
                else if (layout.YY(node))
                {
                    for (WG edgeCursor = node.wk(); ((GA)edgeCursor).e; edgeCursor.V())
                    {
                        GZ edge = edgeCursor.e;
                        if (layout.YJ(edge) != null && other == null)
                            other = edge;
                    }
                }
                Gd groups = new Gd();
                if (other != null)
                {
                    // The cursor is rotated to the reference edge so that u starts there. u walks
                    // a full turn, and the second E leaves the cursor on the reference edge before
                    // the groups are walked.
                    WG cursor = node.wk();
                    E(cursor, other);
                    Wf groupEdges = u(cursor);
                    WG groupCursor = groupEdges.I();
                    GZ groupEnd = groupCursor.e;
                    groupCursor.V();
                    E(cursor, other);
                    // Each pass covers the edges from one boundary to the next, both ends
                    // included, so neighbouring groups share their boundary edge. The boundaries
                    // other, e1, e2, e3, other yield four groups.
                    while (((GA)groupCursor).e)
                    {
                        GZ groupStart = groupEnd;
                        groupEnd = groupCursor.e;
                        GkX group = new GkX();
                        group.a(cursor.e);
                        do
                        {
                            cursor.lb();
                            group.a(cursor.e);
                        }
                        while (cursor.e != groupEnd);
                        int num = s(groupStart, groupEnd, other);
                        group.a(num);
                        // The weight is 5000 for nodes that are not YY. For YY nodes it is 0 when
                        // the step count is nonzero and 500 when it is zero.
                        if (!layout.YY(node))
                            group.a(new int?(5000));
                        else if (num != 0)
                            group.a(new int?(0));
                        else
                            group.a(new int?(500));
                        groups.Add(group);
                        groupCursor.V();
                    }
                }
                edgeCoords.V(node, groups);
            }
        }

        /// <summary>
        /// Returns the cyclic group boundaries, starting and ending at the cursor's edge. For each
        /// run of consecutive edges sharing a non-null label, it adds the run's first edge and, if
        /// different, its last. Unlabelled edges are skipped without ending a run, and string !=
        /// compares values. Example: other(A), e1(A), e2(B), e3(B), e4(null) gives other, e1, e2,
        /// e3, other. The cursor ends where it started.
        /// </summary>
        private Wf u(WG p0)
        {
            Wf bQ = new Wf();
            GZ currentEdge = p0.e;
            bQ.Add(currentEdge);
            p0.lb();
            GZ edge = currentEdge;
            GZ fromDummy = currentEdge;
            while (p0.e != currentEdge)
            {
                GZ e = p0.e;
                string label = layout.YJ(e);
                if (label != null)
                {
                    if (layout.YJ(fromDummy) != label)
                    {
                        if (edge != fromDummy)
                            bQ.Add(edge);
                        bQ.Add(e);
                        fromDummy = e;
                    }
                    edge = e;
                }
                p0.lb();
            }
            if (edge != fromDummy)
                bQ.Add(edge);
            bQ.Add(currentEdge);
            return bQ;
        }

        /// <summary>
        /// Advances the cursor with lb until it is on p1, and does not move it if it already is.
        /// Coming back round to the start means p1 is not in the cycle, which raises
        /// ArgumentException.
        /// </summary>
        private void E(WG p0, GZ p1)
        {
            GZ currentEdge = p0.e;
            while (p0.e != p1)
            {
                p0.lb();
                if (p0.e == currentEdge)
                    throw new ArgumentException("edge is not in EdgeCursor");
            }
        }

        /// <summary>
        /// Counts the h() steps from p1's Gkf to p0's Gkf, minus one: equal values give -1, one
        /// step gives 0 and two steps give 1. A -1 result becomes 3 when p1 is the reference edge
        /// p2, which happens for the group that closes the cycle. The loop has no bound, so p0's
        /// Gkf must be reachable from p1's by h().
        /// </summary>
        private int s(GZ p0, GZ p1, GZ p2)
        {
            Gkf port1_1 = layout.G(p0);
            Gkf port1_2 = layout.G(p1);
            int num = -1;
            while (port1_1 != port1_2)
            {
                port1_2 = port1_2.h();
                ++num;
            }
            if (num == -1 && p1 == p2)
                num = 3;
            return num;
        }
    }
}
