namespace b
{
    /// <summary>
    /// Restores collapsed components: gives each representative node its original size and
    /// moves, and if needed rotates, the nodes of its component into place.
    /// </summary>
    internal sealed partial class ComponentRestorer
    {
        internal RW graph;
        internal Rb componentInfo;
        internal bh hider;

        internal ComponentRestorer(RW graph)
        {
            this.graph = graph;
        }

        /// <summary>
        /// hider, L and componentInfo are not set by the constructor. They must be assigned before
        /// this call.
        /// </summary>
        internal void restore()
        {
            this.hider.YY();
            // Ids are index + 1, so 0 marks a node in no component. The array is indexed by
            // node.U.
            int[] componentIds = new int[this.graph.a];
            for (int index = 0; index < this.L.Length; index++)
            {
                RY component = this.L[index];
                RR members = component.H();
                while (members.h)
                {
                    RL member = members.d;
                    componentIds[member.U] = index + 1;
                    members.G();
                }
            }
            for (int index = 0; index < this.L.Length; index++)
            {
                RY component = this.L[index];
                RL representative = component.e();
                Yb center = this.graph.Y(representative);
                // Needs an Rp for every representative. A missing entry gives null, and the field
                // reads throw NullReferenceException.
                Rp info = (Rp)this.componentInfo.j((object)representative);
                Yp size = this.graph.lh(representative);
                // Uses the collapsed size, so this must come before P resets the original size.
                // With center (100, 60), size 40 x 20, fw 10 and ge 5, the offset is (70, 45).
                double left = center.D - size.U / 2d;
                double top = center.i - size.T / 2d;
                double offsetX = left - info.fw;
                double offsetY = top - info.ge;
                this.graph.P(representative, info.gh, info.gf);
                // Puts the representative at the origin, so the rotation below keeps it fixed.
                this.graph.W(representative, 0d, 0d);
                int componentId = componentIds[representative.U];
                double directionX = 0d;
                double directionY = 0d;
                Rq edges = representative.ye();
                while (edges.h)
                {
                    Yh edge = edges.S;
                    RL opposite = edge.H(representative);
                    // Only neighbours outside this component count. The direction sums unit
                    // vectors from each of them toward the old center. A neighbour on the center
                    // gives length 0 and is left out.
                    if (componentIds[opposite.U] != componentId)
                    {
                        double edgeX = center.D - this.graph.l(opposite);
                        double edgeY = center.i - this.graph.Q(opposite);
                        double edgeLength = YkR.FDY.h(edgeX * edgeX + edgeY * edgeY, 290, 305);
                        if (edgeLength > 0d)
                        {
                            edgeX /= edgeLength;
                            edgeY /= edgeLength;
                            directionX += edgeX;
                            directionY += edgeY;
                        }
                    }
                    edges.G();
                }
                // Only a zero direction leaves the component unrotated.
                if (directionX != 0d || directionY != 0d)
                {
                    double length = YkR.FDY.h(directionX * directionX + directionY * directionY, 350, 333);
                    directionX /= length;
                    directionY /= length;
                    // The unit vector serves as cosine and sine. (3, 4) / 5 gives cos 0.6 and sin
                    // 0.8.
                    rotate(component.H(), directionX, directionY);
                }
                RR nodes = component.H();
                while (nodes.h)
                {
                    RL node = nodes.d;
                    this.graph.v(node, offsetX, offsetY);
                    nodes.G();
                }
            }
            // Clears the state, so a second restore needs L and hider set again.
            this.graph.kv(this.componentInfo);
            bxf = null;
            this.L = null;
            this.hider = null;
        }

        /// <summary>
        /// Rotates the centers of the given nodes by the angle with the given cosine and sine.
        /// </summary>
        internal void rotate(RR nodes, double cos, double sin)
        {
            nodes.C();
            while (nodes.h)
            {
                RL node = nodes.d;
                double x = this.graph.l(node);
                double y = this.graph.Q(node);
                this.graph.W(node, x * cos - sin * y, x * sin + cos * y);
                nodes.G();
            }
        }

        /// <summary>
        /// Reinserts the given edges and their end nodes where the graph does not contain them.
        /// </summary>
        internal void reinsertEdges(Rq edges)
        {
            edges.C();
            while (edges.h)
            {
                Yh edge = edges.S;
                // Both end nodes go in before the edge, so the edge joins nodes already in the
                // graph.
                if (!this.graph.yq(edge.R))
                {
                    this.graph.yP(edge.R);
                }
                if (!this.graph.yq(edge.e))
                {
                    this.graph.yP(edge.e);
                }
                if (!this.graph.yq(edge))
                {
                    this.graph.yP(edge);
                }
                edges.G();
            }
        }
    }
}
