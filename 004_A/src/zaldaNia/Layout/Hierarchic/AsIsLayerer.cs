using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Hierarchic
{
    /// <summary>
    /// This algorithm creates layers according to the existing node coordinates.
    /// </summary>
    public class AsIsLayerer : INodeLayerAssigner, ILayerer
    {
        private double nodeScalingFactor = 1;
        private double minimumNodeSize;
        private double maximumNodeSize = double.MaxValue;
        private double nodeHalo;

        /// <summary> Gets or sets the scaling factor with which node heights are multiplied.</summary>
        public virtual double NodeScalingFactor
        {
            get { return nodeScalingFactor; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Scaling factor should be non-negative: " + value);
                }
                nodeScalingFactor = value;
            }
        }

        /// <summary> Specifies the maximum node size.</summary>
        public virtual double MaximumNodeSize
        {
            get { return maximumNodeSize; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Maximum node size must be non-negative: " + value);
                }
                maximumNodeSize = value;
            }
        }

        /// <summary> Specifies the minimum node size.</summary>
        public virtual double MinimumNodeSize
        {
            get { return minimumNodeSize; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Minimum node size must be non-negative: " + value);
                }
                minimumNodeSize = value;
            }
        }

        /// <summary> Specifies the node halo.</summary>
        /// <remarks> This value is added at the top and bottom of the node rectangle before determining 
        /// the node layers.
        /// </remarks>
        public virtual double NodeHalo
        {
            set { nodeHalo = value; }
            get { return nodeHalo; }
        }

        int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
        {
            return AssignNodeLayer(graph, layerID, reversedEdges);
        }

        internal virtual int AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
        {
            // An empty graph has no layers and leaves both maps untouched.
            if (graph.Empty)
            {
                return 0;
            }
            Node[] nodes = graph.GetNodeArray();
            LayoutGraph layoutGraph = graph;
            // Nodes are processed by ascending top so that each node can only join the current
            // layer or open the next one.
            ArraySorter.SortArrayWithComparer(nodes, new MinimumNodeComparer(this, layoutGraph));

            int layer = 0;
            double maxLayerCoordinate = GetMax(graph, nodes[0]);
            layerID.SetInt(nodes[0], 0);
            for (int i = 1; i < nodes.Length; i++)
            {
                Node node = nodes[i];
                double mi = GetMin(graph, node);
                double ma = GetMax(graph, node);
                // A node opens a new layer only when its top lies strictly below the lowest bottom
                // seen in the current layer; touching extents stay in the same layer.
                if (mi > maxLayerCoordinate)
                {
                    layer++;
                    maxLayerCoordinate = ma;
                }
                else if (ma > maxLayerCoordinate)
                {
                    maxLayerCoordinate = ma;
                }
                layerID.SetInt(node, layer);
            }
            // fix back edge direction
            reversedEdges.Splice(BackEdgeReverser.ReverseBackEdges(graph, layerID));
            // Layers are numbered from 0, so the count is one more than the last index.
            return layer + 1;
        }

        /// <summary>Returns the minimum coordinate of this node.</summary>
        /// <remarks>This implementation returns the top coordinate of the given node.</remarks>
        /// <param name="graph">The graph that node belongs to.</param>
        /// <param name="node">The node to examine.</param>
        /// <returns> the top coordinate of this node.</returns>
        protected virtual double GetMin(LayoutGraph graph, Node node)
        {
            YRectangle r = graph.GetBoundingBox(node);
            // Effective height is halo on both sides plus the scaled height, capped by
            // MaximumNodeSize and then raised to MinimumNodeSize, so the minimum wins when the two
            // conflict. Example: height 20, factor 1.5, halo 5 gives 40, clamped to [0, MaxValue]
            // stays 40.
            double h = Math.Max(minimumNodeSize, Math.Min(maximumNodeSize, nodeHalo * 2 + r.Height * this.nodeScalingFactor));
            // The effective extent is centered on the node's own center, so with y 100, height 20
            // and effective height 40 the top is 100 + 0.5 * (20 - 40) = 90.
            return r.Y + (0.5 * (r.Height - h));
        }

        /// <summary> Returns the maximum coordinate of this node.</summary>
        /// <remarks> This implementation returns the bottom coordinate of the given node.</remarks>
        /// <param name="graph">The graph that node belongs to.</param>
        /// <param name="node">The node to examine.</param>
        /// <returns> the bottom coordinate of this node.</returns>
        protected virtual double GetMax(LayoutGraph graph, Node node)
        {
            YRectangle r = graph.GetBoundingBox(node);
            double h = Math.Max(minimumNodeSize, Math.Min(maximumNodeSize, nodeHalo * 2 + r.Height * this.nodeScalingFactor));
            // Mirrors GetMin around the node center; for the same example the bottom is 100 + 0.5
            // * (20 + 40) = 130.
            return r.Y + (0.5 * (r.Height + h));
        }

        public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp)
        {
            // Delegates to a breadth-first assigner that calls back into this instance for the
            // actual layer assignment.
            new BfsLayerAssigner(this).AssignLayers(graph, layers, ldp);
        }

        private sealed class MinimumNodeComparer : IComparer<object>
        {
            private readonly LayoutGraph layoutGraph;
            private readonly AsIsLayerer layerer;

            public MinimumNodeComparer(AsIsLayerer layerer, LayoutGraph layoutGraph)
            {
                this.layerer = layerer;
                this.layoutGraph = layoutGraph;
            }

            public int Compare(object edge1, object edge2)
            {
                return Comparers.Compare(layerer.GetMin(layoutGraph, (Node)edge1), layerer.GetMin(layoutGraph, (Node)edge2));
            }
        }
    }
}
