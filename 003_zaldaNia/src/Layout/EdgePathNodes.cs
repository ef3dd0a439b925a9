/*
 * Lists the nodes along a path of edges. The given start node comes first, and then, for each edge
 * in order, the endpoint reached by crossing that edge from the previous node. The edge sequence
 * is read lazily. Each GetEnumerator call gets its own NodeEnumerator, which keeps its own
 * position.
 */
namespace zaldaNia.Layout
{
    using System.Collections;
    using System.Collections.Generic;

    using zaldaNia.Graph;

    internal class EdgePathNodes : IEnumerable<INode>
    {
        private readonly IEnumerable<IEdge> edges;
        private readonly INode first;

        public EdgePathNodes(IEnumerable<IEdge> edges, INode first)
        {
            this.edges = edges;
            this.first = first;
        }

        #region IEnumerable<INode> Members

        public IEnumerator<INode> GetEnumerator()
        {
            return new NodeEnumerator(edges.GetEnumerator(), first);
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Nested type: NodeEnumerator

        private sealed class NodeEnumerator : IEnumerator<INode>
        {
            private readonly IEnumerator<IEdge> enumerator;
            private readonly INode first;
            private INode node;
            /// <summary>
            /// The first MoveNext returns the start node without reading an edge, so a path of n
            /// edges yields n + 1 nodes, and an empty edge sequence yields only the start node.
            /// </summary>
            private bool beforeStart = true;

            public NodeEnumerator(IEnumerator<IEdge> enumerator, INode first)
            {
                this.enumerator = enumerator;
                this.first = first;
            }

            #region IEnumerator<INode> Members

            public void Dispose()
            {
                enumerator.Dispose();
            }

            public bool MoveNext()
            {
                if (beforeStart)
                {
                    node = first;
                    beforeStart = false;
                    return true;
                }

                bool hasMore = enumerator.MoveNext();
                if (hasMore)
                {
                    INode source = enumerator.Current.GetSourceNode();
                    // Edges may point either way. If the edge's source is the current node (by
                    // reference), the walk moves to its target; otherwise it moves to the source.
                    // Example: from A, edge A->B gives B; then edge C->B gives C, because its
                    // source C is not B.
                    node = ReferenceEquals(source, node) ? enumerator.Current.GetTargetNode() : source;
                }
                return hasMore;
            }

            public void Reset()
            {
                enumerator.Reset();
                // The edge enumerator is rewound and the start node comes back on the next
                // MoveNext. Until then, Current still returns the last node reached.
                beforeStart = true;
            }

            public INode Current
            {
                // Before the first MoveNext this is null, the field's default.
                get { return node; }
            }
            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return Current; }
            }
            #endregion
        }
        #endregion
    }
}
