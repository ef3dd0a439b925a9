/*
 * Works out which nodes can be reached from a set of start nodes. Run and RunAsync validate
 * StartNodes through PrepareData. ExecuteAlgorithm then hands the start nodes to a Bfs run, which
 * follows only successors when Directed is set and edges in both directions otherwise. From the
 * Bfs result's NodeLayers it keeps every node whose layer value is not null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Analysis;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
    public class Reachability {

        private ItemCollection<INode> startNodes_;
        [NotNull]
        public ItemCollection<INode> StartNodes {
            // Created empty on first read, so callers can add start nodes without assigning a
            // collection first.
            get { return startNodes_ ?? (startNodes_ = new ItemCollection<INode>()); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                startNodes_ = value;
            }
        }

        /// <summary>
        /// When true, only outgoing edges are followed; when false, edge direction is ignored.
        /// </summary>
        [DefaultValue(true)]
        public bool Directed {
            get { return directed_; }
            set { directed_ = value; }
        }

        private sealed class Data {
            public List<INode> StartNodes;
        }

        public sealed class Result {
            private ResultItemCollection<INode> reachableNodes_;

            internal Result() {
            }

            [NotNull]
            public ResultItemCollection<INode> ReachableNodes {
                get { return reachableNodes_; }
                internal set { reachableNodes_ = value; }
            }

            /// <summary>
            /// Checks membership in the collection computed by the run, so it tells only about the
            /// graph and start nodes of that run.
            /// </summary>
            public bool IsReachable([NotNull] INode node) {
                return ReachableNodes.Contains(node);
            }
        }

        private bool directed_ = true;

        [NotNull]
        public Result Run([NotNull] IGraph graph) {
            var data = new Data();
            PrepareData(graph, data);
            return ExecuteAlgorithm(graph, data);
        }

        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph) {
            var data = new Data();
            PrepareData(graph, data);
            // PrepareData runs before the task exists, so a missing StartNodes throws from this
            // call rather than inside the returned task.
            return TaskUtilities.TaskFromResult(() => ExecuteAlgorithm(graph, data));
        }

        private void PrepareData([NotNull] IGraph graph, [NotNull] Data data) {
            if (startNodes_ == null || !startNodes_.HasItems()) {
                throw new InvalidOperationException("StartNodes must be specified.");
            }
            // The start nodes are copied into a list here, so later changes to StartNodes do not
            // affect this run.
            data.StartNodes = startNodes_.AsEnumeration(graph.Nodes).ToList();
        }

        [NotNull]
        private Result ExecuteAlgorithm([NotNull] IGraph graph, [NotNull] Data data) {
            try {
                var startNodes = data.StartNodes;
                // If the resolved start list is empty, an empty result is returned and Bfs is not
                // run.
                if (!startNodes.Any()) {
                    return new Result {ReachableNodes = ResultItemCollection<INode>.Empty};
                }
                var bfs = new Bfs();
                bfs.CoreNodes.Source = startNodes;
                bfs.TraversalDirection = Directed ? TraversalDirection.Successor : TraversalDirection.Both;
                var result = bfs.Run(graph);

                var reachables = new HashSet<INode>();
                // The set drops duplicate keys, and entries whose layer value is null are not
                // counted as reachable.
                foreach (var nl in result.NodeLayers) {
                    if (nl.Value != null) {
                        reachables.Add(nl.Key);
                    }
                }

                return new Result {
                    ReachableNodes = ResultItemCollection<INode>.Create(reachables)
                };
            } catch (Exception ex) {
                // Failures inside Bfs reach the caller as an InvalidOperationException that keeps
                // the original message and inner exception.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }
    }
}
