/*
 * Turns a min-cost flow over a helper flow graph into bend and angle data for the edges of a
 * network graph. Solve clears validity, creates the per-node map nodeEdges, and passes an
 * edge-value map to SetEdgeValues. When no map was supplied, it creates a temporary one and
 * disposes it afterwards. SolveFlow runs the flow and reads the arc maps angleArcs, crossArcs,
 * leftBendArcs, rightBendArcs and reverseAngleArcs. From them it writes a bend string per edge
 * into shapes and an angle value per edge into the network. It then merges shapes around sink
 * nodes and disposes every arc map it read. Arc costs default to one through UnitCostProvider.
 */
using System.Text;

namespace Algorithms.Internal
{
    internal class BendFlowSolver : FlowNetworkSolverBase
    {
        protected INodeMap nodeData;
        /// <summary>
        /// Cost source for the flow arcs; it is UnitCostProvider until a caller sets CostProvider.
        /// </summary>
        protected IDataProvider costProvider;
        protected bool strict;
        /// <summary>
        /// Maps a marked edge to its extra flow arc; in the sink pass of SolveFlow, edges without
        /// such an arc are skipped.
        /// </summary>
        private IEdgeMap extraArcs;
        /// <summary>
        /// Maps a node to one of its edges; the map exists only inside Solve, between its creation
        /// and its disposal, so SolveFlow, which reads it, sees a live map only when called within
        /// that window.
        /// </summary>
        private INodeMap nodeEdges;
        private IEdgeMap edgeValues;
        /// <summary>
        /// Flags edges whose extra arc flow is folded into a sink node's edge value; SolveFlow
        /// reads it without a null check.
        /// </summary>
        private IEdgeMap markedEdges;

        public BendFlowSolver()
        {
            costProvider = new UnitCostProvider();
        }

        public virtual IEdgeMap EdgeValues
        {
            set { this.edgeValues = value; }
        }

        public virtual IEdgeMap MarkedEdges
        {
            set { markedEdges = value; }
        }

        public virtual IDataProvider CostProvider
        {
            set { costProvider = value; }
        }

        public virtual INodeMap NodeData
        {
            set { nodeData = value; }
        }

        public virtual bool Strict
        {
            set { strict = value; }
        }

        public override void Solve()
        {
            SetValid(false);
            nodeEdges = graph.CreateNodeMap();
            // A caller-supplied map is used as is and is not disposed here. Otherwise a temporary
            // map is filled, passed to network.Initialize with the first edge and the default
            // constant, and disposed right after.
            if (this.edgeValues != null)
            {
                SetEdgeValues(this.edgeValues);
            }
            else
            {
                IEdgeMap values = graph.CreateEdgeMap();
                SetEdgeValues(values);
                network.Initialize(values, graph.GetEdgeCursor().Edge, NetworkConstants.Default);
                graph.DisposeEdgeMap(values);
            }
            // The node map is disposed once edge values are set, so it never outlives this call.
            graph.DisposeNodeMap(nodeEdges);
        }

        protected override double SolveFlow(zaldaNia.jalsaTro.Algorithms.Graph flowGraph, int supply, IEdgeMap capacities, Node[] terminals, INodeValues sourceValues, INodeValues sinkValues, IEdgeMap shapes, INodeMap nodeMap)
        {
            Timer timer = new Timer();
            IEdgeMap flow = flowGraph.CreateEdgeMap();
            double cost = -1d;
            // Flow of supply units is routed from terminals[0] to terminals[1] within capacities
            // and lowerBounds/upperBounds; the cost returned here is also the method's result.
            cost = MinCostFlow.Calculate(flowGraph, terminals[0], terminals[1], capacities, flow, supply, sourceValues, sinkValues, lowerBounds, upperBounds);
            timer.Start();

            for (EdgeCursor edges = graph.GetEdgeCursor(); edges.Ok; edges.Next())
            {
                Edge edge = edges.Edge;
                Edge reverse = network.GetReverseEdge(edges.Edge);
                StringBuilder shape = new StringBuilder();

                object leftArc = leftBendArcs.Get(edge);
                object rightArc = rightBendArcs.Get(edge);
                int leftFlow = leftArc == null ? 0 : flow.GetInt(leftArc);
                int rightFlow = rightArc == null ? 0 : flow.GetInt(rightArc);
                // Symbol order is fixed: this edge's right then left bend flow, then the reverse's
                // cross flow, then this edge's cross flow, then the reverse's left then right bend
                // flow, and a missing bend arc counts as zero. Example: right 1, left 0, cross 2,
                // reverse cross 0, reverse left 0, reverse right 1 gives "<<<>".
                AppendRepeated(shape, rightFlow, '<');
                AppendRepeated(shape, leftFlow, '>');

                int crossFlow = flow.GetInt(crossArcs.Get(edge));
                int reverseCrossFlow = flow.GetInt(crossArcs.Get(reverse));
                AppendRepeated(shape, reverseCrossFlow, '>');
                AppendRepeated(shape, crossFlow, '<');

                leftArc = leftBendArcs.Get(reverse);
                rightArc = rightBendArcs.Get(reverse);
                int reverseLeftFlow = leftArc == null ? 0 : flow.GetInt(leftArc);
                int reverseRightFlow = rightArc == null ? 0 : flow.GetInt(rightArc);
                AppendRepeated(shape, reverseLeftFlow, '<');
                AppendRepeated(shape, reverseRightFlow, '>');

                // Each symbol stands for one bend, so the string length is added to the running
                // bendCount.
                bendCount += shape.Length;
                shapes.Set(edge, shape.ToString());

                // The angle value is angle flow minus reverse angle flow plus one, so 2 and 0 give
                // 3. When the target is a source or sink, the reverse angle arc is not read and
                // counts as zero.
                int angleFlow = flow.GetInt(angleArcs.Get(edge));
                int reverseAngleFlow = 0;
                if (!IsTerminal(edge.Target))
                {
                    reverseAngleFlow = flow.GetInt(reverseAngleArcs.Get(edge));
                }
                network.SetValue(edge, angleFlow - reverseAngleFlow + 1);
            }

            // Second pass: at each sink node, this handles every out-edge whose reverse is marked
            // and has an extra arc with positive flow. That flow is added to the value of the
            // node's stored edge, and the bends of the edge pair move onto the neighbour that
            // precedes the edge cyclically at the node.
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                if (!network.IsSink(node))
                {
                    continue;
                }
                for (EdgeCursor edges = node.GetOutEdgeCursor(); edges.Ok; edges.Next())
                {
                    Edge reverse = network.GetReverseEdge(edges.Edge);
                    if (!markedEdges.GetBool(reverse))
                    {
                        continue;
                    }
                    Edge nodeEdge = (Edge)nodeEdges.Get(node);
                    Edge extraArc = (Edge)extraArcs.Get(reverse);
                    if (extraArc == null)
                    {
                        continue;
                    }
                    int extraFlow = flow.GetInt(extraArc);
                    if (extraFlow <= 0)
                    {
                        continue;
                    }
                    network.SetValue(nodeEdge, network.GetValue(nodeEdge) + extraFlow);

                    Edge original = network.GetReverseEdge(reverse);
                    string reverseShape = (string)shapes.Get(reverse);
                    string originalShape = (string)shapes.Get(original);

                    // The neighbour is found by stepping one place back, wrapping around, from
                    // original in the node's out-edge order.
                    EdgeCursor around = node.GetOutEdgeCursorAt(original);
                    around.CyclicPrevious();
                    Edge previous = around.Edge;
                    Edge previousReverse = network.GetReverseEdge(around.Edge);
                    string previousShape = (string)shapes.Get(previous);
                    string previousReverseShape = (string)shapes.Get(previousReverse);

                    // Reverse's bends are prefixed to the neighbour's shape and original's bends
                    // are appended to the neighbour's reverse. Both source shapes are then
                    // emptied, so the symbols are moved rather than copied.
                    shapes.Set(previous, string.Concat(reverseShape, previousShape));
                    shapes.Set(previousReverse, string.Concat(previousReverseShape, originalShape));
                    shapes.Set(reverse, string.Empty);
                    shapes.Set(original, string.Empty);
                }
            }

            // An edge's shape and its reverse's shape are built from the same arcs, so the total
            // gathered in the loop is halved.
            bendCount /= 2;
            // The arc maps are disposed here, so they must be built again before SolveFlow runs
            // another time.
            graph.DisposeEdgeMap(angleArcs);
            graph.DisposeEdgeMap(reverseAngleArcs);
            graph.DisposeEdgeMap(crossArcs);
            graph.DisposeEdgeMap(rightBendArcs);
            graph.DisposeEdgeMap(leftBendArcs);
            graph.DisposeEdgeMap(extraArcs);
            flowGraph.DisposeEdgeMap(flow);
            return cost;
        }

        /// <summary>
        /// True for nodes the network marks as a source or a sink.
        /// </summary>
        private bool IsTerminal(Node node)
        {
            return network.IsSource(node) || network.IsSink(node);
        }

        protected static readonly int? DefaultBound = 2;

        /// <summary>
        /// Default cost source that returns 1 for every arc, giving each unit of flow on any arc
        /// the same cost.
        /// </summary>
        private sealed class UnitCostProvider : DataProviderAdapter
        {
            public UnitCostProvider()
            {
            }

            public override int GetInt(object dataHolder)
            {
                return 1;
            }
        }
    }
}
