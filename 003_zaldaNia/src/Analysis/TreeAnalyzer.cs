using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Utils;

namespace zaldaNia.Analysis
{
    /// <summary>
    /// Provides several methods for analyzing graphs with a tree-structure.
    /// </summary>
    /// <remarks>
    /// Graphs that do not have a tree structure, i.e., graphs where the undirected version contains at
    /// least one cycle, will cause these methods to fail with an <see cref="T:System.InvalidOperationException"/>.
    /// Exceptions are the methods <see cref="M:zaldaNia.Analysis.TreeAnalyzer.GetNearestCommonAncestor(zaldaNia.Graph.INode[])"/>
    /// and <see cref="M:zaldaNia.Analysis.TreeAnalyzer.GetNearestCommonAncestor(System.Collections.Generic.IEnumerable{zaldaNia.Graph.INode})"/>
    /// that operate on separate subtrees of a forest.
    /// </remarks>
    public sealed class TreeAnalyzer
    {
        /// <summary>
        /// Every query re-reads this graph, so answers follow later edits to it and nothing is
        /// cached between calls.
        /// </summary>
        [NotNull]
        private readonly IGraph igraph;

        /// <summary>
        /// Creates a tree analyzer for the graph given by the graph <paramref name="graph"/>.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown if <paramref name="graph"/> <c>null</c>.
        /// </exception>
        public TreeAnalyzer([NotNull] IGraph graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException("graph");
            }
            this.igraph = graph;
        }

        /// <summary>
        /// Finds the closest mutual ancestor of the provided nodes.
        /// </summary>
        /// <param name="nodes">The nodes to find the nearest common ancestor for.</param>
        /// <returns>The nearest common ancestor of the given nodes, or <c>null</c> if nodes are nodes from separate subtrees .</returns>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="nodes"/> contains a node that is not contained in the graph.</exception>
        [CanBeNull]
        public INode GetNearestCommonAncestor([NotNull] params INode[] nodes)
        {
            return GetNearestCommonAncestor((IEnumerable<INode>)nodes);
        }

        /// <summary>
        /// Finds the closest mutual ancestor of the provided nodes.
        /// </summary>
        /// <param name="nodes">The nodes to find the nearest common ancestor for.</param>
        /// <returns>The nearest common ancestor of the given nodes, or <c>null</c> if nodes are nodes from separate subtrees .</returns>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="nodes"/> contains a node that is not contained in the graph.</exception>
        [CanBeNull]
        public INode GetNearestCommonAncestor([NotNull] IEnumerable<INode> nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }
            // The running answer; null until the first node has been processed, and the same null
            // is returned for an empty input.
            INode nearestCommonAncestor = null;
            // Holds depths along the first node's root path (the first node is 1, its parent 2,
            // and so on); unvisited nodes read as 0, and nodes on the other paths are marked 1
            // once walked.
            var cache = new DictionaryMapper<INode, int>();
            var nodePath = new HashSet<INode>();
            foreach (var node in nodes)
            {
                if (node == null)
                {
                    throw new ArgumentException("Nodes contain a null value", "nodes");
                }
                if (!igraph.Contains(node))
                {
                    throw new ArgumentException("Nodes contain a node not in the graph", "nodes");
                }
                // A node equal to the current answer adds nothing, so it is skipped, which also
                // covers duplicate nodes.
                if (nearestCommonAncestor == node)
                {
                    continue;
                }
                if (nearestCommonAncestor == null)
                {
                    // For the first node only, its whole chain to the root is recorded. Example:
                    // for a path r->a->b starting at b, the depths are b=1, a=2, r=3.
                    var depth = 1;
                    var iNode = node;
                    while (iNode != null)
                    {
                        // Meeting a node twice on one upward walk means the parent chain loops, so
                        // the graph cannot be a tree.
                        if (!nodePath.Add(iNode))
                        {
                            throw new InvalidOperationException("Graph is not a tree");
                        }
                        cache[iNode] = depth++;
                        iNode = GetParent(iNode);

                    }
                    nearestCommonAncestor = node;
                    nodePath.Clear();
                }
                var ancestor = node;
                // Climbs from this node until it reaches a node already in the cache: either one
                // on the first path or one marked by an earlier node's walk.
                while (cache[ancestor] == 0)
                {
                    nodePath.Add(ancestor);
                    // Marking nodes with 1 ranks them no higher than the first node, so a later
                    // walk that stops on them does not move the answer upward.
                    cache[ancestor] = 1; 
                    ancestor = GetParent(ancestor);
                    if (ancestor == null)
                    {
                        // Reaching a root without touching the first node's path means the nodes
                        // lie in different trees, so there is no common ancestor.
                        return null;
                    }
                }
                if (!nodePath.Add(ancestor))
                {
                    throw new InvalidOperationException("Graph is not a tree");
                }
                nodePath.Clear();
                // A meeting point higher on the first path carries a larger depth value; the
                // answer keeps the highest point reached by any node.
                if (cache[ancestor] > cache[nearestCommonAncestor])
                {
                    nearestCommonAncestor = ancestor;
                }
            }
            return nearestCommonAncestor;
        }

        /// <summary>
        /// Gets the root of the graph's spanning tree.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <returns>The root in the underlying spanning tree, or <c>null</c> if the tree is empty.</returns>
        [CanBeNull]
        public INode GetRoot()
        {
            // The tree check runs on every call, so each call costs a pass over the whole graph.
            return GetRootAndAddLeafNodes();
        }

        /// <summary>
        /// Gets the parent of the given node.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <exception cref="T:System.ArgumentNullException">Thrown if <paramref name="node"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="node"/> is not contained in the tree.</exception>
        /// <returns>The parent of the given node in the underlying spanning tree, or <c>null</c> if it is the root of the tree.</returns>
        [CanBeNull]
        public INode GetParent([NotNull] INode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (!igraph.Contains(node))
            {
                throw new ArgumentException("Node is not contained in the graph", "node");
            }
            // Tree status is judged from the in-degree of this node alone; at most one incoming
            // edge is allowed.
            switch (igraph.InDegree(node))
            {
                case 0:
                    return null;
                case 1:
                    var parentNode = igraph.InEdgesAt(node).First().GetSourceNode();
                    // A self-loop as the only incoming edge would make the node its own parent,
                    // and upward walks would then never end.
                    if (node == parentNode || parentNode == null)
                    {
                        throw new InvalidOperationException("Graph is not a tree.");
                    }
                    return parentNode;
                default:
                    throw new InvalidOperationException("Graph is not a tree.");
            }
        }

        /// <summary>
        /// Gets all successor nodes of the given <paramref name="node"/>.
        /// </summary>
        /// <param name="node">A node in the graph.</param>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <exception cref="T:System.ArgumentNullException">Thrown if <paramref name="node"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="node"/> is not contained in the tree.</exception>
        /// <returns>A enumerable containing all successor nodes of the given node; or an empty collection if the node is a leaf.</returns>
        [NotNull]
        public IListEnumerable<INode> GetChildren([NotNull] INode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (!igraph.Contains(node))
            {
                throw new ArgumentException("Node is not contained in the graph", "node");
            }
            // Children are the successors at distance 1, which is the same as the targets of the
            // node's out-edges.
            var neighborhood = new Neighborhood
            {
                TraversalDirection = TraversalDirection.Successor,
                MaximumDistance = 1
            };
            neighborhood.StartNodes.Item = node;
            return neighborhood.Run(igraph).Neighbors;
        }

        /// <summary>
        /// Gets all leaf nodes from the underlying spanning tree that do not have any outgoing edges.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <returns>All leaf nodes of the underlying spanning tree.</returns>
        [NotNull]
        public IListEnumerable<INode> GetLeafNodes()
        {
            List<INode> leafs = new List<INode>();
            // The same tree check and node pass that GetRoot uses also collects the nodes with
            // out-degree 0.
            GetRootAndAddLeafNodes(leafs);
            return new ListEnumerable<INode>(leafs);
        }


        /// <summary>
        /// Returns all nodes in the subtree of the given node.
        /// </summary>
        /// <remarks>The subtree includes the given node.</remarks>
        /// <param name="subtreeRoot">The node whose subtree to return.</param>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <exception cref="T:System.ArgumentNullException">Thrown if <paramref name="subtreeRoot"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="subtreeRoot"/> is not contained in the tree.</exception>
        /// <returns>All nodes in the subtree rooted at the given node.</returns>
        [NotNull]
        public IListEnumerable<INode> GetSubtree([NotNull] INode subtreeRoot)
        {
            if (subtreeRoot == null)
            {
                throw new ArgumentNullException("subtreeRoot");
            }
            if (!igraph.Contains(subtreeRoot))
            {
                throw new ArgumentException("Node is not contained in the graph", "subtreeRoot");
            }
            var subTreeNodes = new HashSet<INode>();
            var nodeQueue = new Queue<INode>();
            nodeQueue.Enqueue(subtreeRoot);
            // A breadth-first walk over out-edges. In a tree each node has one parent, so reaching
            // a node a second time means the graph is not a tree.
            while (nodeQueue.Count > 0)
            {
                var currentNode = nodeQueue.Dequeue();
                if (!subTreeNodes.Add(currentNode))
                {
                    throw new InvalidOperationException("Graph is not a tree.");
                }
                foreach (var outEdge in igraph.OutEdgesAt(currentNode))
                {
                    nodeQueue.Enqueue(outEdge.GetTargetNode());
                }
            }
            return new ListEnumerable<INode>(subTreeNodes);
        }

        /// <summary>
        /// Gets the depth of the given node in relation to the root.
        /// </summary>
        /// <remarks>The given node has zero depth if it is a root node.</remarks>
        /// <exception cref="T:System.InvalidOperationException">Thrown if the graph is not a tree or is a forest.</exception>
        /// <exception cref="T:System.ArgumentNullException">Thrown if <paramref name="node"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentException">Thrown if <paramref name="node"/> is not contained in the tree.</exception>
        /// <returns>Returns the depth for the given node, zero for a root node.</returns>
        public int GetDepth([NotNull] INode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (!igraph.Contains(node))
            {
                throw new ArgumentException("Node is not contained in the graph", "node");
            }
            try
            {
                var ancestors = new HashSet<INode>();
                var depth = 0;
                var currentNode = node;
                while (true)
                {
                    var predecessorNode = GetParent(currentNode);
                    if (predecessorNode == null) return depth;
                    // The upward walk stops with an error when a node repeats, so a cycle of
                    // parents cannot loop forever.
                    if (!ancestors.Add(currentNode))
                    {
                        throw new InvalidOperationException("Graph is not a tree.");
                    }
                    depth++;
                    currentNode = predecessorNode;
                }
            }
            catch (Exception ex)
            {
                // Argument errors raised inside GetParent are also rewrapped here, so callers only
                // ever see InvalidOperationException from this block.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <exception cref="T:System.InvalidOperationException">
        /// Thrown if the graph is not a tree or is a forest.
        /// </exception>
        private INode GetRootAndAddLeafNodes(ICollection<INode> leafNodes = null)
        {
            // The flag passed to IsTree makes this check reject forests, so at most one node with
            // in-degree 0 remains below.
            if (!igraph.GetStructureAnalyzer().IsTree(true))
            {
                throw new InvalidOperationException("Graph is not a tree");
            }
            var iNodes = igraph.Nodes;
            // An empty graph passes the tree check and yields a null root and no leaves.
            if (iNodes.Count == 0)
            {
                return null;
            }
            INode rootNode = null;
            foreach (var node in iNodes)
            {
                var inDegree = igraph.InDegree(node);
                if (inDegree == 0)
                {
                    // There is no break after the root is found, because the loop still has to
                    // collect leaves from the remaining nodes.
                    rootNode = node;
                }
                if (igraph.OutDegree(node) == 0 && leafNodes != null)
                {
                    leafNodes.Add(node);
                }
            }

            return rootNode;
        }
    }
}
