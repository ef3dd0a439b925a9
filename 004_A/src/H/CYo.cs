/*
 * Collects one edge per marked node of a graph, then rewrites how each collected edge meets the
 * edges at its other end, using a Ys graph and a CCU network both taken from the zE value.
 * a(Graph) reads the mark map and fills t, so it must run before L, which walks t. For each
 * collected edge, L re-links it next to the first edge at target with a positive uQ count, passes
 * a direction string and counts to the representation, and derives halfSize from graph.T or
 * graph.i of source. When a(double) has set a positive grid size, L also writes a value derived
 * from halfSize to the edge next and its network reverse.
 */
namespace H
{
    using System;
    using zaldaNia.jalsaTro.Algorithms;

    sealed partial class CYo
    {
        zE representation;
        YB markedNodes;
        /// <summary>
        /// The negative default keeps the grid step at the end of L switched off until a(double)
        /// sets a positive value.
        /// </summary>
        double gridSize = -1;

        public void a(double value)
        {
            gridSize = value;
        }

        public void a(zE value)
        {
            representation = value;
        }

        public void a(Graph graph)
        {
            // marks may be null, in which case no node counts as marked and t stays empty.
            YM marks = graph.PF(ts.bif);

            // t is replaced rather than appended to, so each call starts a fresh collection.
            t = new YP();

            markedNodes = new YB(graph);
            YK nodes = graph.z();
            while (nodes.g)
            {
                Ya node = nodes.u;
                if (marks != null && marks.Pk(node))
                {
                    // Exactly one edge is collected per marked node: node.O when node.C is
                    // positive, otherwise node.u.
                    if (node.C > 0)
                        t.Add(node.O);
                    else
                        t.Add(node.u);

                    markedNodes.PJ(node);
                }
                nodes.e();
            }
        }

        public void L()
        {
            // Both casts throw unless the representation's p() and o() values really are a Ys and
            // a CCU.
            Ys graph = (Ys)representation.p();
            CCU network = (CCU)representation.o();

            // halfSize is set by whichever direction branch runs below and is then read by the
            // grid step.
            double halfSize = 0;
            YU edges = t.f();
            while (edges.g)
            {
                YC edge = edges.v;
                Ya source = edge.R;
                Ya target = edge.J;

                graph.Pt(source);

                YU targetEdges = target.G();
                while (targetEdges.g)
                {
                    YC bendEdge = targetEdges.v;
                    zn direction = representation.eb(bendEdge);
                    int count = representation.uQ(bendEdge);

                    // Only the first edge at target with a positive count is handled; the break
                    // after the branches ends the scan, so later edges at target are left
                    // unchanged.
                    if (count > 0)
                    {
                        YC opposite = network.R(((lK)network).w(bendEdge));
                        graph.Pt(edge);
                        network.tb(edge, opposite, null);
                        graph.c(edge, bendEdge, null, YW.p, YW.p);
                        // reverse is looked up only after tb and c have re-linked edge.
                        YC reverse = network.R(edge);
                        network.eW(edge);
                        network.T(reverse);

                        // The four branches differ only in the string and in whether T or i of
                        // source is halved (T for U and x, i for boe and w). Each leaves 1 on
                        // bendEdge, moves the rest of its count onto edge and gives reverse 4;
                        // count 3 leaves 1 and gives edge 2.
                        if (direction.R(zn.U))
                        {
                            representation.sJ(edge, "<^");
                            representation.sA(bendEdge, 1);
                            representation.sA(edge, count - 1);
                            representation.sA(reverse, 4);
                            halfSize = graph.T(source) * 0.5;
                        }
                        else if (direction.R(zn.x))
                        {
                            representation.sJ(edge, ">_");
                            representation.sA(bendEdge, 1);
                            representation.sA(edge, count - 1);
                            representation.sA(reverse, 4);
                            halfSize = graph.T(source) * 0.5;
                        }
                        else if (direction.R(zn.boe))
                        {
                            representation.sJ(edge, "^>");
                            representation.sA(bendEdge, 1);
                            representation.sA(edge, count - 1);
                            representation.sA(reverse, 4);
                            halfSize = graph.i(source) * 0.5;
                        }
                        else if (direction.R(zn.w))
                        {
                            representation.sJ(edge, "_<");
                            representation.sA(bendEdge, 1);
                            representation.sA(edge, count - 1);
                            representation.sA(reverse, 4);
                            halfSize = graph.i(source) * 0.5;
                        }
                        else throw new System.InvalidOperationException("Unknown direction!");

                        representation.uy(edge);
                        break;
                    }
                    targetEdges.e();
                }

                if (gridSize > 0)
                {
                    representation.el(edge);

                    YC next = source.u.R.w(target);
                    // Example: halfSize 15 and gridSize 10 give Ceiling(1.5) = 2, which is written
                    // for next and for its network reverse.
                    int R = (int)System.Math.Ceiling(halfSize / gridSize);

                    representation.sJ(next, R);
                    representation.sJ(network.R(next), R);
                }

                edges.e();
            }
        }
    }
}
