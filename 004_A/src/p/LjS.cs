/*
 * Splits every edge whose measured length exceeds X into a chain of evenly spaced dummy nodes,
 * runs the core layouter g on the split graph, then rebuilds one path per original edge from its
 * chain. rm drives the steps. SplitEdges fills node and edge origin maps that tie each dummy and
 * segment to the edge it came from, and a DummyAwareDataProvider sits under key G during the
 * layout run. RestoreEdges then reads those maps before the dummies are passed to Graph.p. Nothing
 * happens when g is null.
 */
namespace p
{
    public class LjS : yD
    {
        internal object w;
        internal object cmm;
        /// <summary>
        /// Width and height given to every dummy node, exposed as t; zero unless set.
        /// </summary>
        internal double u;
        internal yr g;
        internal double E = 100d;

        /// <summary>
        /// The two provider keys start as DS.t (G) and DS.P (O); their setters reject null with
        /// ArgumentException. E, the maximum segment length exposed as X, starts at 100.
        /// </summary>
        public LjS()
        {
            w = DS.t;
            cmm = DS.P;
        }

        public virtual object O
        {
            get
            {
                return cmm;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException("null");
                }

                cmm = value;
            }
        }

        public virtual object G
        {
            get
            {
                return w;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException("null");
                }

                w = value;
            }
        }

        public virtual double X
        {
            get
            {
                return E;
            }

            set
            {
                E = value;
            }
        }

        public virtual double t
        {
            get
            {
                return u;
            }

            set
            {
                u = value;
            }
        }

        public virtual bool rG(aq graph)
        {
            return true;
        }

        /// <summary>
        /// The order matters. The provider under G is installed only after the dummies exist. The
        /// previous provider is registered again before RestoreEdges runs. The origin maps are
        /// released with RS and RY only after RestoreEdges has read them.
        /// </summary>
        public virtual void rm(aq graph)
        {
            if (g != null)
            {
                ny nodeOrigins = graph.gn();
                nT edgeOrigins = graph.gx();
                SplitEdges(graph, nodeOrigins, edgeOrigins, X);
                object key = G;
                Lc edgeProvider = graph.nh(O);
                Lc previousProvider = graph.nh(key);
                // Wraps the provider under O and the one already under G, so a dummy answers for
                // its original edge and any other item falls through to the previous provider.
                Lc provider = new LjS.DummyAwareDataProvider(nodeOrigins, edgeProvider, previousProvider);
                graph.X(key, provider);
                g.rm(graph);
                graph.RI(key);
                if (previousProvider != null)
                {
                    graph.X(key, previousProvider);
                }

                RestoreEdges(graph, nodeOrigins);
                graph.RS(nodeOrigins);
                graph.RY(edgeOrigins);
            }
        }

        private void SplitEdges(aq graph, ny nodeOrigins, nT edgeOrigins, double maxLength)
        {
            LZ[] edges = graph.ge();
            for (int index = 0; index < edges.Length; index++)
            {
                SplitEdge(graph, edges[index], nodeOrigins, edgeOrigins, maxLength);
            }
        }

        /// <summary>
        /// Walks the edge's point path leg by leg and places a dummy each time segmentLength of
        /// path is covered. New edges link edge.b through the dummies to edge.w. Example: if nS.Ep
        /// gives 3 for length 240, segmentLength is 80. With legs of 100 and 140, a dummy lands 80
        /// into the first leg with 20 carried, then 60 into the second. The strict less-than test
        /// keeps a dummy off the end point.
        /// </summary>
        private void SplitEdge(aq graph, LZ edge, ny nodeOrigins, nT edgeOrigins, double maxLength)
        {
            double length = yx.l(graph, edge);
            int segmentCount = nS.Ep(length / maxLength);
            if (segmentCount <= 1)
            {
                return;
            }

            double segmentLength = length / segmentCount;
            Lr points = graph.ak(edge);
            Ly current = (Ly)points.c();
            nD lastNode = edge.b;
            // Using the recorded origin keeps every segment and dummy pointing at the first edge,
            // even when this edge came from an earlier split.
            LZ original = (LZ)edgeOrigins.n((object)edge);
            if (original == null)
            {
                original = edge;
            }

            // Path length covered since the last dummy, carried into the next leg.
            double carried = 0d;
            while (!points.P)
            {
                Ly previous = current;
                current = (Ly)points.c();
                double distance = Ly.s(previous, current);
                double directionX = (current.V - previous.V) / distance;
                double directionY = (current.bi - previous.bi) / distance;
                double offset = segmentLength - carried;
                if (offset < distance)
                {
                    while (offset < distance)
                    {
                        double x = previous.V + offset * directionX;
                        double y = previous.bi + offset * directionY;
                        nD dummy = graph.U();
                        graph.j(dummy, u, u);
                        graph.m(dummy, x, y);
                        nodeOrigins.n((object)dummy, (object)original);
                        LZ segment = graph.t(lastNode, dummy);
                        edgeOrigins.n((object)segment, (object)original);
                        lastNode = dummy;
                        offset += segmentLength;
                    }

                    // offset has overshot by one segmentLength, so this is the distance from the
                    // last dummy to the end of the leg.
                    carried = distance - (offset - segmentLength);
                }
                else
                {
                    carried += distance;
                }
            }

            // Closes the chain at the original target. The split edge then goes to graph.nL, and
            // RestoreEdges later hands it to graph.nw.
            LZ lastSegment = graph.t(lastNode, edge.w);
            edgeOrigins.n((object)lastSegment, (object)original);
            graph.nL(edge);
        }

        /// <summary>
        /// For each dummy, steps back along first.sX().X.b to the first dummy of its chain. It then
        /// follows each segment's target to the next segment, joining source point, aG bend points
        /// and target point into one path for the original edge.
        /// </summary>
        private void RestoreEdges(aq graph, ny nodeOrigins)
        {
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s())
            {
                nD node = nodes.u;
                LZ original = (LZ)nodeOrigins.n((object)node);
                if (original == null || graph.nx(original))
                {
                    continue;
                }

                nD first = node;
                nD predecessor = first.sX().X.b;
                while (nodeOrigins.n((object)predecessor) != null)
                {
                    first = predecessor;
                    predecessor = first.sX().X.b;
                }

                graph.nw(original);
                LZ segment = first.P;
                Lr path = new Lr();
                Ly target = null;
                while (true)
                {
                    // The chain ends at the segment whose target has no origin, which is the
                    // original edge's target.
                    bool isLast = nodeOrigins.n((object)segment.w) == null;
                    Ly source = graph.aX(segment);
                    bool sameSource = isLast
                        ? vE.oU.r<object, object>(source, target, '\u0082', 199)
                        : vE.oU.r<object, object>(source, target, ',', 105);
                    if (!sameSource)
                    {
                        path.Add(source);
                    }

                    path.yu(graph.aG(segment));
                    target = graph.ac(segment);
                    bool sameTarget = isLast
                        ? vE.oU.r<object, object>(target, source, 'ϫ', 942)
                        : vE.oU.r<object, object>(target, source, '²', 247);
                    if (!sameTarget)
                    {
                        path.Add(target);
                    }

                    if (isLast)
                    {
                        break;
                    }

                    segment = segment.w.v;
                }

                graph.h(original, path);
            }

            // Runs only after all paths are rebuilt, because the walk above needs the dummies in
            // place.
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s())
            {
                if (nodeOrigins.n((object)nodes.u) != null)
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph)graph).p(nodes.u);
                }
            }
        }

        internal virtual double z(aq graph)
        {
            double total = 0d;
            nL edges = graph.gD();
            while (edges.u)
            {
                total += Y(graph, edges.X);
                edges.s();
            }

            // Average edge length; a graph with no edges divides by zero.
            return total / ((zaldaNia.jalsaTro.Algorithms.Graph)graph).t;
        }

        /// <summary>
        /// Measures an edge as yx.P between its two end nodes; z sums these.
        /// </summary>
        internal virtual double Y(aq graph, LZ edge)
        {
            return yx.P(graph, edge.b, edge.w);
        }

        public virtual yr L
        {
            get
            {
                return g;
            }

            set
            {
                g = value;
            }
        }

        private sealed class DummyAwareDataProvider : gD
        {
            private readonly ny nodeOrigins;
            private readonly Lc edgeProvider;
            private readonly Lc fallbackProvider;

            public DummyAwareDataProvider(ny origins, Lc edgeProvider, Lc fallbackProvider)
            {
                nodeOrigins = origins;
                this.edgeProvider = edgeProvider;
                this.fallbackProvider = fallbackProvider;
            }

            /// <summary>
            /// A missing provider on either branch makes the answer false.
            /// </summary>
            public override bool L(object item)
            {
                object original = nodeOrigins.n(item);
                if (original != null)
                {
                    return edgeProvider != null && edgeProvider.L(original);
                }

                return fallbackProvider != null && fallbackProvider.L(item);
            }
        }
    }
}
