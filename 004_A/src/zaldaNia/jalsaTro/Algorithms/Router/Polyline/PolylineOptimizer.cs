/*
 * Holds a layout graph and rotates node centers within it.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.jalsaTro.Algorithms.Router.Polyline
{
    sealed class PolylineOptimizer
    {

        internal LayoutGraph layout;
        internal IDataMap dataMap;
        internal GraphHider hider;

        internal PolylineOptimizer(LayoutGraph graph)
        {
            layout = graph;
        }

        /// <summary>
        /// Rotates each center counter-clockwise about (0, 0) by the angle with the given cosine
        /// and sine, so cosinus 0 and sinus 1 take (1, 0) to (0, 1). Reset rewinds the cursor so
        /// that every node is visited.
        /// </summary>
        internal void rotateCounterClockwise(NodeCursor nodes, double cosinus, double sinus)
        {
            nodes.Reset();
            while (nodes.ok)
            {
                Node node = nodes.Node;
                double x = layout.GetCenterX(node);
                double y = layout.GetCenterY(node);
                layout.SetCenter(nodes.Node, x * cosinus - sinus * y,
                    x * sinus + cosinus * y);
                nodes.Next();
            }
        }
    }
}
