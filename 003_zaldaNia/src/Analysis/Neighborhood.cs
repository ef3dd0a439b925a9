/*
 * Finds the nodes that lie within a given number of edge steps of a set of start nodes, using a
 * breadth-first expansion one layer at a time. Run and RunAsync both call PrepareData, which
 * checks that StartNodes is set and copies the start nodes into a Data holder. ExecuteAlgorithm
 * then grows outward along out-edges, in-edges or both, as TraversalDirection says, and stops when
 * a layer finds no new nodes or the step budget is used up. Start nodes are marked before the walk
 * begins, so they are never reported, and each other node is reported once, in the order it was
 * first reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Analysis;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
    public class Neighborhood {
        /// <summary>
        /// Stays null until the StartNodes getter or setter is used; PrepareData rejects a null
        /// collection and an empty one in the same way.
        /// </summary>
        private ItemCollection<INode> startNodes_;
        private int maximumDistance_;
        [NotNull]
        public ItemCollection<INode> StartNodes {
            // The getter creates an empty collection on first read, so callers can add items to
            // StartNodes without assigning it first.
            get { return startNodes_ ?? (startNodes_ = new ItemCollection<INode>()); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                startNodes_ = value;
            }
        }
        /// <summary>
        /// Zero or a negative value means no limit: ExecuteAlgorithm then uses the node count as
        /// the budget, which is always enough to exhaust the graph.
        /// </summary>
        [DefaultValue(0)]
        public int MaximumDistance {
            get { return maximumDistance_; }
            set { maximumDistance_ = value; }
        }
        [DefaultValue(TraversalDirection.Both)]
        public TraversalDirection TraversalDirection {
            get { return traversalDirection_; }
            set {
                // Only the three named values are accepted, so the switch in ExecuteAlgorithm can
                // let its default branch stand for Both.
                if (value != TraversalDirection.Both && value != TraversalDirection.Predecessor &&
                    value != TraversalDirection.Successor) {
                    throw new ArgumentException("Direction must be one of Predecessor, Successor, or Both", "value");
                }
                traversalDirection_ = value;
            }
        }
        private TraversalDirection traversalDirection_ = TraversalDirection.Both;
        /// <summary>
        /// Carries the start nodes from PrepareData to ExecuteAlgorithm, so each run works on its
        /// own copy.
        /// </summary>
        private sealed class Data {
            public List<INode> CurrentLayer;
        }
        public sealed class Result {
            private ResultItemCollection<INode> neighbors_;
            internal Result() {
            }
            [NotNull]
            public ResultItemCollection<INode> Neighbors {
                get { return neighbors_; }
                internal set { neighbors_ = value; }
            }
        }
        [NotNull]
        public Result Run([NotNull] IGraph graph) {
            var data = new Data();
            PrepareData(graph, data);
            return ExecuteAlgorithm(graph, data);
        }
        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph) {
            var data = new Data();
            // PrepareData runs before the task is created, so a missing StartNodes throws from
            // RunAsync itself and not through the returned task.
            PrepareData(graph, data);
            return TaskUtilities.TaskFromResult(() => ExecuteAlgorithm(graph, data));
        }
        private void PrepareData([NotNull] IGraph graph, [NotNull] Data data) {
            if (startNodes_ == null || !startNodes_.HasItems()) {
                throw new InvalidOperationException("StartNodes have to be specified.");
            }
            // ToList copies the start nodes at this point, so changes made to StartNodes later do
            // not affect a run that is already prepared.
            data.CurrentLayer = startNodes_.AsEnumeration(graph.Nodes).ToList();
        }
        [NotNull]
        private Result ExecuteAlgorithm([NotNull] IGraph graph, [NotNull] Data data) {
            startNodes_.AsEnumeration(graph.Nodes);
            // For example, MaximumDistance 2 expands two layers, while MaximumDistance 0 on a
            // 10-node graph sets the budget to 10.
            int steps = maximumDistance_ <= 0 ? graph.Nodes.Count : maximumDistance_;
            // Marking the start nodes first keeps them out of the result and stops edges that lead
            // back to them from adding them again.
            var markedNodes = new HashSet<INode>(data.CurrentLayer);
            var currentLayer = new List<INode>(data.CurrentLayer);
            var neighbors = new List<INode>();
            try {
                while (currentLayer.Count > 0) {
                    if (steps <= 0) {
                        break;
                    }
                    // The layer that was just found becomes the one expanded now, and currentLayer
                    // is reset to collect the nodes found in this pass.
                    var nextLayer = currentLayer;
                    currentLayer = new List<INode>();
                    foreach (var node in nextLayer) {
                        IEnumerable<IEdge> incidentEdges;
                        switch (TraversalDirection) {
                            case TraversalDirection.Successor:
                                incidentEdges = graph.OutEdgesAt(node);
                                break;
                            case TraversalDirection.Predecessor:
                                incidentEdges = graph.InEdgesAt(node);
                                break;
                            default:
                                incidentEdges = graph.EdgesAt(node, AdjacencyTypes.All);
                                break;
                        }

                        // traverse all edges of current layer node
                        foreach (var edge in incidentEdges) {
                            // Opposite can return something other than a node when an edge ends at
                            // another edge, which this algorithm does not support.
                            var opposite = edge.Opposite(node) as INode;
                            if (opposite == null) {
                                throw new InvalidGraphStructureException("Graph contains edge to edge connections");
                            }
                            // HashSet.Add returns false for a node that is already marked, so each
                            // node enters neighbors and the next layer at most once.
                            if (markedNodes.Add(opposite)) {
                                // node was not marked yet - add opposite node to neighbors
                                neighbors.Add(opposite);
                                // add opposite to next layer
                                currentLayer.Add(opposite);
                            }
                        }
                    }
                    // Each expanded layer uses up one step; with MaximumDistance 1 the budget
                    // falls to 0 after the start layer, so only direct neighbors are returned.
                    steps--;
                }

            } catch (Exception ex) {
                // Any failure in the walk, including the edge-to-edge check, reaches the caller as
                // an InvalidOperationException that keeps the original message and inner
                // exception.
                throw new InvalidOperationException(ex.Message, ex);
            }
            return new Result {Neighbors = ResultItemCollection<INode>.Create(neighbors)};
        }
    }
}
