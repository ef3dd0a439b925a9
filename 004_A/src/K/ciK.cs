/*
 * Lays out a graph component by component and rotates node sets about the origin. Arrange stores a
 * bounds map and a filter for the graph and gets the arrays y and cjw from NS. For each component
 * it runs a Bc layouter, moves the node from the matching y entry to the bounds corner, and
 * records resized bounds for it in BoundsMap. Afterwards, for each entry of y, every node after
 * the first is passed to Filter.KN. Rotate rewrites node coordinates in place.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
    internal sealed partial class ciK
    {
        internal Xa TargetGraph;
        internal He BoundsMap;
        internal XQ Filter;

        internal ciK(Xa graph)
        {
            this.TargetGraph = graph;
        }

        internal void Arrange()
        {
            BoundsMap = TargetGraph.HK();
            Filter = new XQ(TargetGraph);
            y = NS.n((zaldaNia.jalsaTro.Algorithms.Graph)TargetGraph);
            cjw = NS.R((zaldaNia.jalsaTro.Algorithms.Graph)TargetGraph, y);
            Bc layouter = new Bc();
            if (y.Length == 1 && ((cN)y[0]).j == TargetGraph.S)
            {
                layouter.w = 360;
            }
            else
            {
                layouter.w = 360;
            }
            Filter.W();
            // y[index] is read inside this loop, so y needs at least as many entries as cjw.
            for (int index = 0; index < cjw.Length; index++)
            {
                HU component = cjw[index];
                j(component.Y());
                layouter.XD(TargetGraph);
                Hg node = y[index].n();
                Hi size = TargetGraph.p(node);
                Xi bounds = TargetGraph.Nh();
                TargetGraph.e(node, (double)bounds.fr, (double)bounds.B);
                // The bounds are resized from the node's size through Hr.GD before being stored
                // under the node.
                bounds.O(Hr.GD(size.N), Hr.GD(size.u));
                BoundsMap.D(node, bounds);
                while (!TargetGraph.q)
                {
                    TargetGraph.z(((zaldaNia.jalsaTro.Algorithms.Graph)TargetGraph).y);
                }
            }
            Filter.d();
            for (int index = 0; index < y.Length; index++)
            {
                Ht part = y[index];
                HN cursor = part.R();
                // The first node of each part is read and passed over; only the nodes after it
                // reach Filter.KN.
                if (cursor.j)
                {
                    _ = cursor.W;
                    cursor.G();
                    while (cursor.j)
                    {
                        Filter.KN(cursor.W);
                        cursor.G();
                    }
                }
            }
        }

        /// <summary>
        /// Rotates each node about the origin: x' = x·cos − y·sin and y' = x·sin + y·cos, so cos 0
        /// and sin 1 turn (1, 0) into (0, 1). A cosine and sine pair that is not of unit length
        /// also scales the coordinates.
        /// </summary>
        internal void Rotate(HN nodes, double cosine, double sine)
        {
            nodes.h();
            while (nodes.j)
            {
                Hg node = nodes.W;
                double oldX = TargetGraph.d(node);
                double oldY = TargetGraph.u(node);
                TargetGraph.j(nodes.W, oldX * cosine - sine * oldY, oldX * sine + cosine * oldY);
                nodes.G();
            }
        }
    }
}
