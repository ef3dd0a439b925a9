/*
 * Holds one path as its ordered edges, its ordered nodes, its start and end nodes, and its total
 * distance. The two static helpers rebuild such sequences backwards from a map that gives each
 * node its incoming edge. From the given node they follow edges to the opposite node until they
 * reach a node whose entry is null, then reverse the lists so they read from the root to the given
 * node.
 */
using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Analysis;
using zaldaNia.Graph;
using zaldaNia.Utils;

namespace zaldaNia.Analysis {
    public sealed class Path {
        private ResultItemCollection<IEdge> path_;
        private ResultItemCollection<INode> nodes_;
        private double distance_;
        private INode startNode_;
        private INode endNode_;
        /// <summary>
        /// The constructor is internal, so only code in this assembly builds paths; every property
        /// except Distance has a private setter and is fixed after construction.
        /// </summary>
        internal Path(double distance, [NotNull] ResultItemCollection<IEdge> edges, [NotNull] ResultItemCollection<INode> nodes, [NotNull] INode start, [NotNull] INode end) {
            Distance = distance;
            Edges = edges;
            Nodes = nodes;
            Start = start;
            End = end;
        }

        /// <summary>
        /// The edges forming the path in the correct order.
        /// </summary>
        [NotNull]
        public ResultItemCollection<IEdge> Edges {
            get { return path_; }
            private set { path_ = value; }
        }

        /// <summary>
        /// The nodes forming the path in the correct order.
        /// </summary>
        [NotNull]
        public ResultItemCollection<INode> Nodes {
            get { return nodes_; }
            private set { nodes_ = value; }
        }

        /// <summary>
        /// The total distance along the path.
        /// </summary>
        public double Distance {
            get { return distance_; }
            internal set { distance_ = value; }
        }
        [NotNull]
        public INode Start {
            get { return startNode_; }
            private set { startNode_ = value; }
        }
        [NotNull]
        public INode End {
            get { return endNode_; }
            private set { endNode_ = value; }
        }

        /// <summary>
        /// Example: suppose the map sends C to e2 (B–C), B to e1 (A–B) and A to null. Then
        /// CollectEdges(C) gathers [e2, e1] and returns [e1, e2]. A node whose entry is null gives
        /// an empty list.
        /// </summary>
        internal static IList<IEdge> CollectEdges(INode node, IMapper<INode, IEdge> incomingEdges) {
            var ret = new List<IEdge>();
            var currentNode = node;
            var currentEdge = incomingEdges[currentNode];
            while (currentEdge != null) {
                ret.Add(currentEdge);
                // The cast assumes the opposite end of every edge in the map is a node.
                currentNode = (INode)currentEdge.Opposite(currentNode);
                currentEdge = incomingEdges[currentNode];
            }
            ret.Reverse();
            return ret;
        }
        /// <summary>
        /// With the same map, CollectNodes(C) gathers [C, B, A] and returns [A, B, C]; the given
        /// node is always included, so the result has one more item than CollectEdges returns.
        /// </summary>
        internal static IList<INode> CollectNodes(INode node, IMapper<INode, IEdge> incomingEdges) {
            var ret = new List<INode>();
            var currentNode = node;
            var currentEdge = incomingEdges[currentNode];
            ret.Add(node);
            while (currentEdge != null) {
                currentNode = (INode)currentEdge.Opposite(currentNode);
                ret.Add(currentNode);
                currentEdge = incomingEdges[currentNode];
            }
            ret.Reverse();
            return ret;
        }

    }
}
