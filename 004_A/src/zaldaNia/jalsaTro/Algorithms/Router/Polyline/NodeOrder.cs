/*
 * Moves nodes of a layout graph toward the centers held by matching YNode objects from a
 * YNodeGraph. Both subclasses walk the same node set: for a YCoreLayouterGraph, the node objects
 * and their layouts come from its GraphInterface and GraphLayout, and otherwise from the graph
 * itself. FixedNodesLayout puts each matched node on its target in one pass. FlaggedNodesLayout
 * moves each node only part of the way per call and returns the largest step, so a caller can
 * repeat it until that value is small. Nodes with no YNode stay where they are.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.jalsaTro.Algorithms.Router.Polyline
{
    abstract class NodeOrder
    {

        protected YNodeGraph Layouter;
        protected LayoutGraph Graph;

        /// <summary>
        /// Rejects a null argument with ArgumentException, checking the graph before the layouter.
        /// </summary>
        protected NodeOrder(YNodeGraph layouter, LayoutGraph graph)
        {
            if (graph == null)
                throw new System.ArgumentException("LayoutGraph must not be null");
            if (layouter == null)
                throw new System.ArgumentException("Layouter must not be null");

            this.Layouter = layouter;
            Graph = graph;
        }

        /// <summary>
        /// Moves the layout nodes to the positions of their known nodes.
        /// </summary>
        public sealed class FixedNodesLayout : NodeOrder
        {
            public FixedNodesLayout(YNodeGraph layouter, LayoutGraph graph)
                : base(layouter, graph)
            {
            }

            public void Apply()
            {
                IObjectIterator cursor;
                IGraphLayout graphLayout;
                if (Graph is YCoreLayouterGraph)
                {
                    IGraphInterface graphInterface = ((YCoreLayouterGraph)Graph).GraphInterface;
                    graphLayout = ((YCoreLayouterGraph)Graph).GraphLayout;
                    cursor = graphInterface.NodeObjects();
                }
                else
                {
                    cursor = Graph.NodeObjects();
                    graphLayout = Graph;
                }
                while (cursor.HasNext)
                {
                    object item = cursor.Next();
                    // Objects the layouter does not know map to null and keep their current
                    // layout.
                    YNode gNode = Layouter.GetNode(item);
                    if (gNode == null)
                        continue;
                    INodeLayout nodeLayout = graphLayout.GetNodeLayout(item);
                    double height = nodeLayout.Height;
                    double width = nodeLayout.Width;
                    // SetLocation takes the upper-left corner, so half the size is subtracted from
                    // the target center: a 40×20 node aimed at (100, 50) lands at (80, 40).
                    nodeLayout.SetLocation(gNode.GetCenterX() - width / 2.0, gNode.GetCenterY() - height / 2.0);
                }
            }
        }

        public sealed class FlaggedNodesLayout : NodeOrder
        {
            public FlaggedNodesLayout(YNodeGraph layouter, LayoutGraph graph)
                : base(layouter, graph)
            {
            }

            public double getLength(double maxStep, double ratio)
            {
                IObjectIterator cursor;
                IGraphLayout graphLayout;
                if (Graph is YCoreLayouterGraph)
                {
                    IGraphInterface graphInterface = ((YCoreLayouterGraph)Graph).GraphInterface;
                    graphLayout = ((YCoreLayouterGraph)Graph).GraphLayout;
                    cursor = graphInterface.NodeObjects();
                }
                else
                {
                    cursor = Graph.NodeObjects();
                    graphLayout = Graph;
                }
                double maxMove = 0.0;
                while (cursor.HasNext)
                {
                    object item = cursor.Next();
                    YNode gNode = Layouter.GetNode(item);
                    if (gNode == null)
                        continue;
                    INodeLayout nodeLayout = graphLayout.GetNodeLayout(item);
                    double centerX = nodeLayout.X + nodeLayout.Width / 2.0;
                    double centerY = nodeLayout.Y + nodeLayout.Height / 2.0;
                    double dx = gNode.GetCenterX() - centerX;
                    double dy = gNode.GetCenterY() - centerY;
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    // Nodes within 1.5 of their target count as arrived and are not moved, which
                    // also keeps the division by distance below away from zero.
                    if (!(distance > 1.5))
                        continue;
                    // The step is a fraction of the remaining distance, capped at maxStep:
                    // distance 10, ratio 0.3 and maxStep 5 give 3, while distance 40 gives min(5,
                    // 12) = 5.
                    double step = Math.Min(maxStep, distance * ratio);
                    maxMove = Math.Max(maxMove, step);
                    // Moves the center along the unit vector (dx, dy)/distance by step, then
                    // converts the result back to a corner position.
                    double x = centerX + step * dx / distance - nodeLayout.Width / 2.0;
                    double y = centerY + step * dy / distance - nodeLayout.Height / 2.0;
                    nodeLayout.SetLocation(x, y);
                }
                // Stays 0.0 when no node was moved.
                return maxMove;
            }
        }

    }
}
