/*
 * Turns graph change notifications into deferred operations queued on a YNodeGraph through
 * AddGenericOperation. The copy graph held in a YCoreLayouterGraph changes only when a queued
 * operation's Execute runs. Additions copy the added node or edge into that graph. Removals look
 * up the item's copy, remove it, and raise the weights of the original's neighbors in the
 * layouter's weight map. Each operation keeps a reference to this context to reach both shared
 * fields.
 */
using System;


using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.jalsaTro.Algorithms.Router.Polyline
{
    sealed partial class NodeRemovalFixPortsUpdateContext : GraphUpdateContext
    {
        YNodeGraph layouter;
        YCoreLayouterGraph graph;

        /// <summary>
        /// Rejects a null argument with ArgumentNullException, checking the layouter first.
        /// </summary>
        public NodeRemovalFixPortsUpdateContext(YNodeGraph layouter, YCoreLayouterGraph graph)
        {
            if (layouter == null)
                throw new System.ArgumentNullException("layouter must not be null");
            if (graph == null)
                throw new System.ArgumentNullException("graph must not be null");

            this.layouter = layouter;
            this.graph = graph;
        }

        /// <summary>
        /// Nothing changes at notification time; the operation captures the edge and acts only when
        /// executed.
        /// </summary>
        protected void OnEdgeRemoved(Edge edge)
        {
            this.layouter.AddGenericOperation(new EdgeRemovalOperation(this, edge));
        }

        protected void OnNodeRemoved(Node node)
        {
            this.layouter.AddGenericOperation(new NodeRemovalOperation(this, node));
        }

        /// <summary>
        /// The copy is removed before the neighbor weights are raised, and the neighbors are read
        /// from the original, not from the removed copy.
        /// </summary>
        protected void RemoveCopy(Node copy, Node original)
        {
            graph.RemoveNode(copy);
            UpdateNeighbors(original);
        }

        protected void OnEdgeAdded(Edge edge)
        {
            this.layouter.AddGenericOperation(new EdgeAdditionOperation(this, edge));
        }

        protected void OnNodeAdded(Node node)
        {
            this.layouter.AddGenericOperation(new NodeAdditionOperation(this, node));
        }

        /// <summary>
        /// Each neighbor's weight becomes min(1, weight + 0.5), with the weight taken from its
        /// YNode and 0 when it has none: a neighbor without a YNode gets 0.5, and one at 0.7 is
        /// capped at 1.0.
        /// </summary>
        protected void UpdateNeighbors(Node node)
        {
            NodeCursor neighbors = node.GetNeighbors();
            while (neighbors.ok)
            {
                Node neighbor = neighbors.Node;
                double weight = 0.0;
                YNode yNode = this.layouter.GetNode(neighbor);
                if (yNode != null)
                    weight = yNode.GetWeight();
                this.layouter.GetWeightMap().SetWeight(neighbor, Math.Min(1.0, weight + 0.5));
                neighbors.Next();
            }
        }

        private sealed class EdgeRemovalOperation : IGenericOperation
        {
            private readonly Edge item;
            private readonly NodeRemovalFixPortsUpdateContext context;

            public EdgeRemovalOperation(NodeRemovalFixPortsUpdateContext context, Edge item)
            {
                this.context = context;
                this.item = item;
            }

            public void Execute()
            {
                // Does nothing when the edge has no copy or its copy is no longer in the graph, so
                // a removal already carried out is not repeated.
                Edge copy = context.graph.GetCopy(item);
                if (copy == null)
                    return;
                if (!context.graph.Contains(copy))
                    return;
                context.RemoveCopy(copy, item);
            }
        }

        private sealed class NodeRemovalOperation : IGenericOperation
        {
            private readonly Node item;
            private readonly NodeRemovalFixPortsUpdateContext context;

            public NodeRemovalOperation(NodeRemovalFixPortsUpdateContext context, Node item)
            {
                this.context = context;
                this.item = item;
            }

            public void Execute()
            {
                // Only a missing copy is skipped here; there is no check that the copy is still in
                // the graph.
                Node copy = context.graph.GetCopy(item);
                if (copy == null)
                    return;
                context.RemoveCopy(copy, item);
            }
        }

        private sealed class EdgeAdditionOperation : IGenericOperation
        {
            private readonly Edge item;
            private readonly NodeRemovalFixPortsUpdateContext context;

            public EdgeAdditionOperation(NodeRemovalFixPortsUpdateContext context, Edge item)
            {
                this.context = context;
                this.item = item;
            }

            public void Execute()
            {
                // The copy is made when the operation runs, not when the edge was reported.
                context.graph.CopyEdge(item);
            }
        }

        private sealed class NodeAdditionOperation : IGenericOperation
        {
            private readonly Node item;
            private readonly NodeRemovalFixPortsUpdateContext context;

            public NodeAdditionOperation(NodeRemovalFixPortsUpdateContext context, Node item)
            {
                this.context = context;
                this.item = item;
            }

            public void Execute()
            {
                context.graph.CopyNode(item);
            }
        }
    }
}
