/*
 * Puts each path in byh back into graph i: the path's first node is restored from data held in
 * byf, the path is rotated to face away from neighbors outside it, and then every node of the path
 * is shifted by the first node's offset. Node numbers built in W's first pass tell which neighbors
 * lie outside a path. W sets x, byg and byh to null at its end, so a second call would fail on x.
 */
namespace t
{
    internal sealed partial class FlZ
    {
            /// <summary>
            /// The graph in which the configuration should be changed.
            /// </summary>
            internal rt i;
            internal rY byf;
            internal lP x;

            /// <summary>
            /// Creates an instance for the given graph.
            /// </summary>
            /// <param name="graph">
            /// the graph in which the configuration should be changed.
            /// </param>
            internal FlZ(rt graph)
            {
                i = graph;
            }

            internal void W()
            {
                x.q();
                // nodeNr is indexed by a node's H and holds the 1-based index of the path
                // containing that node, or 0 for nodes on no path; a node on two paths keeps the
                // later index.
                int[] nodeNr = new int[i.y];
                for (int i1 = 0; i1 < byh.Length; i1++)
                {
                    rr paths = byh[i1];
                    rl edges = paths.m();
                    while (edges.V)
                    {
                        rB v = edges.D;
                        nodeNr[v.H] = i1 + 1;
                        edges.l();
                    }
                }

                for (int i1 = 0; i1 < byh.Length; i1++)
                {
                    rr path = byh[i1];
                    rB firstNode = path.j();
                    FY nodeLayout = i.V(firstNode);
                    re data =
                            (re)byf.t(firstNode);
                    Fe nodeData = i.YI(firstNode);
                    // ox and oy form the corner found by subtracting half of G and N from the
                    // center held in b and a_; dx and dy are its distance from B and V in data,
                    // and they are applied to every path node after the rotation.
                    double ox = nodeLayout.b - nodeData.G / 2.0;
                    double oy = nodeLayout.a_ - nodeData.N / 2.0;
                    double dx = ox - data.B;
                    double dy = oy - data.V;
                    i.v(firstNode, data.hq, data.hj);
                    i.h(firstNode, 0, 0);
                    int nr = nodeNr[firstNode.H];
                    double sumAngleX = 0;
                    double sumAngleY = 0;
                    rF octedges = firstNode.jY();
                    while (octedges.V)
                    {
                        FZ le = octedges.J;
                        rB opposite = le.q(firstNode);
                        // Only neighbors on a different path, or on none, count here; each one
                        // adds a unit vector pointing from the neighbor toward firstNode, and
                        // zero-length vectors are dropped.
                        if (nodeNr[opposite.H] != nr)
                        {
                            double angleX = nodeLayout.b - i.G(opposite);
                            double angleY = nodeLayout.a_ - i.q(opposite);
                            double alen = Ft.b(angleX * angleX + angleY * angleY, 712, 734);
                            if (alen > 0)
                            {
                                angleX /= alen;
                                angleY /= alen;
                                sumAngleX += angleX;
                                sumAngleY += angleY;
                            }
                        }
                        octedges.l();
                    }
                    // If both summed components are exactly 0, the rotation is skipped.
                    if (sumAngleX != 0 || sumAngleY != 0)
                    {
                        double slen = Ft.b(sumAngleX * sumAngleX + sumAngleY * sumAngleY, 767, 745);
                        // The normalized sum becomes the cos and sin passed to F; for example, a
                        // sum of (0, 2) gives (0, 1), a quarter turn.
                        sumAngleX /= slen;
                        sumAngleY /= slen;
                        F(path.m(), sumAngleX, sumAngleY);
                    }
                    rl pathNodes = path.m();
                    while (pathNodes.V)
                    {
                        rB v = pathNodes.D;
                        i.r(v, dx, dy);
                        pathNodes.l();
                    }
                }
                i.sU(byf);
                byg = null;
                byh = null;
                x = null;
            }

            internal void F(rl nodes, double cos, double sin)
            {
                // Resets the iterator so the rotation starts at the first node.
                nodes.r();
                while (nodes.V)
                {
                    rB v = nodes.D;
                    double xAlt = i.G(v);
                    double yAlt = i.q(v);
                    // Rotates about the origin: with cos 0 and sin 1, the point (1, 0) becomes (0,
                    // 1).
                    i.h(nodes.D, xAlt * cos - sin * yAlt, xAlt * sin + cos * yAlt);
                    nodes.l();
                }
            }

            internal void G(rF edges)
            {
                edges.r();
                while (edges.V)
                {
                    FZ edge = edges.J;
                    // The two nodes held in o and X are handled before the edge itself, and tI is
                    // called only where tc returns false.
                    if (!i.tc(edge.o))
                        i.tI(edge.o);
                    if (!i.tc(edge.X))
                        i.tI(edge.X);
                    if (!i.tc(edge))
                        i.tI(edge);
                    edges.l();
                }
            }
        
    }
}
