/*
 * Wraps a routing step run through the base class Yqa. sv prepares a per-node map and an edge map
 * before handing the edge map to c, and the work then reaches y. y runs bmk.x between the first
 * two terminals. It then turns the resulting weights into a text label and an adjusted value for
 * each edge. Finally it moves labels of flagged edges onto neighbouring edges and releases its
 * working maps. The setters only store collaborators (edge data, flagged edges, a value provider,
 * a node map, a flag) that sv and y read later. Without a call to a(Yx), byl is a provider that
 * gives every item the value 1.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal class YfL : Yqa {
        protected static readonly System.Int32? byk = 2;
        
        public virtual void a (Yz value)
        {
            edgeData = value;
        }
        
        public virtual void b (Yz value)
        {
            flaggedEdges = value;
        }
        
        public virtual void a (Yx value)
        {
            byl = value;
        }
        
        public virtual void a (Rb value)
        {
            G = value;
        }
        
        public virtual void a (Boolean value)
        {
            q = value;
        }
        
        /// <summary>
        /// The order matters: nodeEdges must exist before c hands work on, since y reads it, and it
        /// is released only at the end. With no edgeData a temporary edge map is made, filled
        /// through bmg.F and released once c returns.
        /// </summary>
        public override void sv ()
        {
            c (false);
            nodeEdges = bmf.fY();
            if (edgeData != null)
                c (edgeData);
            else {
                Yz temporary = bmf.fx();
                c (temporary);
                bmg.F(temporary, bmf.fp().S, Yia.w);
                bmf.kX(temporary);
            }
            bmf.kv(nodeEdges);
        }
        
        /// <summary>
        /// terminals must hold at least two nodes, because only the first two are passed to bmk.x.
        /// weights is a graph-owned map filled by bmk.x and released on the last line. The method
        /// returns whatever bmk.x returned.
        /// </summary>
        protected override double y (zaldaNia.jalsaTro.Algorithms.Graph graph, Int32 parameter, Yz edgeMap, RL[] terminals, Rt sourceData, Rt targetData, Yz edgeLabels, Rb nodeData)
        {
            Ys timer = new Ys();
            
            Yz weights = graph.fx();
            
            Double result = -1;
            result = bmk.x(graph, terminals [0], terminals [1], edgeMap, weights, parameter, sourceData, targetData, w, S);
            timer.yC();
            Rq edges = bmf.fp();
            while (edges.h) {
                Yh edge = edges.S;
                Yh twin = bmg.TT(edges.S);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                object first = I.j(edge);
                object second = F.j(edge);
                int firstValue = first == null ? 0 : weights.T(first);
                int secondValue = second == null ? 0 : weights.T(second);
                Yqa.bD(builder, secondValue, '<');
                Yqa.bD(builder, firstValue, '>');
                int edgeValue = weights.T(this.L.j(edge));
                int twinValue = weights.T(this.L.j(twin));
                Yqa.bD(builder, twinValue, '>');
                Yqa.bD(builder, edgeValue, '<');
                first = I.j(twin);
                second = F.j(twin);
                firstValue = first == null ? 0 : weights.T(first);
                secondValue = second == null ? 0 : weights.T(second);
                Yqa.bD(builder, firstValue, '<');
                Yqa.bD(builder, secondValue, '>');
                // bmh is summed over every edge here and halved once after both loops.
                bmh += VY.j<System.Text.StringBuilder>(builder, 967, 957);
                edgeLabels.j(edge, Cs.R<object>(builder, 'þ', 152));
                // The stored value is total minus offset plus one. For example, total 5 with
                // offset 2 gives 4. When the edge's R node is flagged, offset stays 0 and the
                // value is 6.
                int total = weights.T(U.j(edge));
                int offset = 0;
                if (!IsFlagged(edge.R))
                    offset = weights.T(v.j(edge));
                bmg.Rn(edge, total - offset + 1);
                edges.G();
            }
            RR nodes = bmf.fu();
            while (nodes.h) {
                RL node = nodes.d;
                // Only nodes where bmg.Th holds are visited. For each of their outgoing edges
                // whose TT counterpart is in flaggedEdges and has a positive count, the count is
                // added to the node's own edge from nodeEdges.
                if (bmg.Th(node)) {
                    Rq outEdges = node.yI();
                    while (outEdges.h) {
                        Yh edge = bmg.TT(outEdges.S);
                        if (flaggedEdges.V(edge)) {
                            Yh nodeEdge = (Yh) nodeEdges.j(node);
                            Yh counted = (Yh) edgeCounts.j(edge);
                            if (counted != null) {
                                int count = weights.T(counted);
                                if (count > 0) {
                                    bmg.Rn(nodeEdge, bmg.TE(nodeEdge) + count);
                                    Yh twin = bmg.TT(edge);
                                    string label = (string) edgeLabels.j(edge);
                                    string twinLabel = (string) edgeLabels.j(twin);
                                    // The cursor starts at twin and yU moves it one step. The edge
                                    // it lands on and that edge's twin take the merged labels. The
                                    // original pair's labels are then emptied, so their text
                                    // survives only in the neighbour.
                                    Rq cursor = node.H(twin);
                                    cursor.yU();
                                    Yh previous = cursor.S;
                                    Yh previousTwin = bmg.TT(cursor.S);
                                    string previousLabel = (string) edgeLabels.j(previous);
                                    string previousTwinLabel = (string) edgeLabels.j(previousTwin);
                                    edgeLabels.j(previous, za.D<string, string>(label, previousLabel, 704, '˸'));
                                    edgeLabels.j(previousTwin, za.D<string, string>(previousTwinLabel, twinLabel, 63, '\u0007'));
                                    edgeLabels.j(edge, string.Empty);
                                    edgeLabels.j(twin, string.Empty);
                                }
                            }
                        }
                        outEdges.G();
                    }
                }
                nodes.G();
            }
            // The working maps are released only after both loops, because both loops read them.
            bmh /= 2;
            bmf.kX(U);
            bmf.kX(v);
            bmf.kX(this.L);
            bmf.kX(F);
            bmf.kX(I);
            bmf.kX(edgeCounts);
            graph.kX(weights);
            return result;
        }
        
        protected Rb G;
        
        protected Yx byl;
        
        protected bool q;
        
        private Yz edgeCounts;
        private Rb nodeEdges;
        private Yz edgeData;
        private Yz flaggedEdges;
        
        public YfL ()
        {
            byl = new UnitValueProvider();
        }
        
        /// <summary>
        /// Tests a node, not an edge. It is true when either bmg.TW or bmg.Th holds for it.
        /// </summary>
        private Boolean IsFlagged (RL node)
        {
            return (bmg.TW(node) || bmg.Th(node));
        }
        
        /// <summary>
        /// The default provider set by the constructor: every item weighs 1.
        /// </summary>
        private sealed class UnitValueProvider : bR {
            public UnitValueProvider()
            {
            }

            public override Int32 T (Object item)
            {
                return 1;
            }
        }
    }
}
