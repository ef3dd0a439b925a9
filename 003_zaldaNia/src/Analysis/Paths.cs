/*
 * Lists every path from each start node to each end node, without finding any of them up front.
 * Run validates both node sets in PrepareData. ExecuteAlgorithm then maps the nodes into the
 * TelriVanAdapter's graph and registers one lazy PathEnumerator for each start/end pair. Each time
 * a PathEnumerator is enumerated it asks Algorithms.Paths.FindAllPathsCursor for a fresh cursor,
 * and ConvertingEnum turns each EdgeList from that cursor into a Path that uses the original
 * graph's nodes and edges. Result keeps the enumerators in a table keyed by original (start, end)
 * pairs and also exposes all of them joined into one sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Analysis;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
    public sealed class Paths {
        private ItemCollection<INode> startNodes_;
        private ItemCollection<INode> endNodes_;
        /// <summary>
        /// Directed searches are the default, as the DefaultValue attribute on Directed also
        /// states.
        /// </summary>
        private bool directed_ = true;

        /// <summary>
        /// Gets or sets the source nodes for the path query.
        /// </summary>
        /// <value>
        /// The data provider of source nodes.
        /// </value>
        [NotNull]
        public ItemCollection<INode> StartNodes {
            get { return startNodes_ ?? (startNodes_ = new ItemCollection<INode>()); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                startNodes_ = value;
            }
        }

        [NotNull]
        public ItemCollection<INode> EndNodes {
            get { return endNodes_ ?? (endNodes_ = new ItemCollection<INode>()); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                endNodes_ = value;
            }
        }

        /// <summary>
        /// Specifies whether the algorithm should compute paths respecting edge directions.
        /// </summary>
        [DefaultValue(true)]
        public bool Directed {
            get { return directed_; }
            set { directed_ = value; }
        }

        private sealed class Data {
            public List<INode> StartNodes;
            public List<INode> EndNodes;
        }

        /// <summary>
        /// Runs the Paths algorithm.
        /// </summary>
        /// <param name="graph">The graph to perform the operation on.</param>
        [NotNull]
        public Result Run([NotNull] IGraph graph) {
            var data = new Data();
            PrepareData(graph, data);
            return ExecuteAlgorithm(graph, data);
        }

        /// <summary>
        /// Both StartNodes and EndNodes must hold at least one item; a null collection is rejected
        /// in the same way as an empty one.
        /// </summary>
        private void PrepareData([NotNull] IGraph graph, [NotNull] Data data) {
            if (startNodes_ == null || !startNodes_.HasItems()) {
                throw new InvalidOperationException("StartNodes has to be specified.");
            }
            if (endNodes_ == null || !endNodes_.HasItems()) {
                throw new InvalidOperationException("EndNodes has to be specified.");
            }
            data.StartNodes = startNodes_.AsEnumeration(graph.Nodes).ToList();
            data.EndNodes = endNodes_.AsEnumeration(graph.Nodes).ToList();
        }

        [NotNull]
        private Result ExecuteAlgorithm([NotNull] IGraph graph, [NotNull] Data data) {
            try {
                // The adapter pairs each original node with a node in its own graph;
                // GetOriginalNode maps them back so that result keys use the caller's nodes.
                var adapter = new TelriVanAdapter(graph);
                var sNodeList = adapter.CreateNodeList(data.StartNodes);
                var eNodeList = adapter.CreateNodeList(data.EndNodes);

                // For example, start nodes [A, B] and end nodes [C] produce two enumerators, keyed
                // (A, C) and (B, C). If a pair repeats, the indexer keeps only the last
                // enumerator, but allPaths still includes every one.
                var dictionary = new Dictionary<KeyValuePair<INode, INode>, IEnumerable<Path>>();
                IEnumerable<Path> allPaths = Enumerable.Empty<Path>();
                foreach (var startNode in sNodeList) {
                    foreach (var endNode in eNodeList) {
                        var pathEnumerator = new PathEnumerator(adapter, startNode, endNode, Directed);
                        // Concat is deferred, so no search runs here; the searches run only when
                        // the result is enumerated.
                        allPaths = allPaths.Concat(pathEnumerator);
                        dictionary[new KeyValuePair<INode, INode>(adapter.GetOriginalNode(startNode), adapter.GetOriginalNode(endNode))] = pathEnumerator;
                    }
                }
                var result = new Result(dictionary);
                result.Paths = ResultItemCollection<Path>.Create(allPaths);
                return result;
            } catch (Exception ex) {
                // Because the searches run later, exceptions raised while paths are enumerated are
                // not wrapped by this catch.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }
        internal class PathEnumerator : IEnumerable<Path> {
            private readonly TelriVanAdapter telrivanAdapter_;
            private readonly Node startNode_;
            private readonly Node endNode_;
            private readonly bool directedSearch_;

            public PathEnumerator(TelriVanAdapter telrivanAdapter, Node startNode, Node endNode, bool directed) {
                telrivanAdapter_ = telrivanAdapter;
                startNode_ = startNode;
                endNode_ = endNode;
                directedSearch_ = directed;
            }
            public IEnumerator<Path> GetEnumerator() {
                // A new cursor is made on every call, so the same enumerator can be enumerated
                // again and the search restarts each time.
                return new ConvertingEnum(Algorithms.Paths.FindAllPathsCursor(telrivanAdapter_.TelriVan, startNode_, endNode_, directedSearch_), telrivanAdapter_, startNode_, endNode_);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }
            /// <summary>
            /// Adapts an ICursor to IEnumerator. After ToFirst the cursor already sits on the first
            /// item, but an IEnumerator must start before the first item, and moved_ bridges that
            /// difference.
            /// </summary>
            private class ConvertingEnum : IEnumerator<Path> {
                private ICursor cursor_;
                private readonly TelriVanAdapter telrivanAdapter_;
                private readonly Node startNode_;
                private readonly Node endNode_;
                private bool moved_;
                public ConvertingEnum(ICursor cursor, TelriVanAdapter telrivanAdapter_, Node startNode, Node endNode) {
                    this.telrivanAdapter_ = telrivanAdapter_;
                    this.startNode_ = startNode;
                    this.endNode_ = endNode;
                    this.cursor_ = cursor;
                    Reset();
                }

                public void Dispose() {
                    this.cursor_ = null;
                }

                /// <summary>
                /// Trace for two paths: the first call only checks Ok and returns true, the second
                /// advances and returns true, and the third advances past the end and returns
                /// false.
                /// </summary>
                public bool MoveNext() {
                    if (moved_) {
                        cursor_.Next();
                    }
                    moved_ = true;
                    return cursor_.Ok;
                }

                public void Reset() {
                    cursor_.ToFirst();
                    moved_ = false;
                }

                public Path Current {
                    // Each read converts the current EdgeList again, so repeated reads of Current
                    // return separate Path objects.
                    get { return ConvertPath(telrivanAdapter_, (EdgeList)cursor_.Current, telrivanAdapter_.GetOriginalNode(startNode_), telrivanAdapter_.GetOriginalNode(endNode_)); }
                }

                object System.Collections.IEnumerator.Current {
                    get { return Current; }
                }
            }
        }
        /// <summary>
        /// Returns null for a missing or empty edge list. Otherwise Distance is the edge count, so
        /// every edge counts 1; a path of three edges has Distance 3.
        /// </summary>
        internal static Path ConvertPath(TelriVanAdapter telrivanAdapter_, EdgeList edgeList_, INode startNode_, INode endNode_) {
            if (edgeList_ != null && !edgeList_.IsEmpty()) {
                var edgeCollection = telrivanAdapter_.CreateEdgeEnumerable(edgeList_);
                // The node sequence is built from the converted edges together with the original
                // start node.
                var nodes = new Nodes(edgeCollection, startNode_);
                return new Path(edgeList_.Count, ResultItemCollection<IEdge>.Create(edgeCollection), ResultItemCollection<INode>.Create(nodes), startNode_, endNode_);
            }
            return null;
        }

        public sealed class Result {
            [NotNull]
            private readonly Dictionary<KeyValuePair<INode, INode>, IEnumerable<Path>> pathsTable_;

            internal Result(Dictionary<KeyValuePair<INode, INode>, IEnumerable<Path>> allPathsTable_) {
                this.pathsTable_ = allPathsTable_;
            }

            private ResultItemCollection<Path> allPaths_;
            [NotNull]
            public ResultItemCollection<Path> Paths {
                get {
                    return allPaths_;
                }
                internal set { allPaths_ = value; }
            }

            [NotNull]
            public ResultItemCollection<Path> GetAllPathsBetween([NotNull] INode start, [NotNull] INode end) {
                IEnumerable<Path> result;
                if(!pathsTable_.TryGetValue(new KeyValuePair<INode, INode>(start, end), out result)) {
                    return ResultItemCollection<Path>.Empty;
                }
                return ResultItemCollection<Path>.Create(result);
            }

            [CanBeNull]
            public Path GetPathBetween([NotNull] INode start, [NotNull] INode end) {
                IEnumerable<Path> result;
                if(!pathsTable_.TryGetValue(new KeyValuePair<INode, INode>(start, end), out result)) {
                    return null;
                }
                return result.FirstOrDefault();
            }

            public bool HasPathBetween([NotNull] INode start, [NotNull] INode end) {
                IEnumerable<Path> result;
                // Any stops after the first path, so this check runs the search only until it
                // finds one path.
                return pathsTable_.TryGetValue(new KeyValuePair<INode, INode>(start, end), out result) && result.Any();
            }
        }
    }
}
