/*
 * Node and edge collections that expose the shared GraphBase machinery through typed members. Each
 * public accessor calls a base member and casts the result to Node or Edge. The nested cursors
 * wrap a collection and step through it with Advance and Rewind. GetEnumerator adapts the result
 * of M so the collections work with foreach.
 */
using System.Collections;
using System.Collections.Generic;

namespace Graph
{
    public class NodeCollection : GraphBase, IEnumerable<Node>
    {
        #region Constructors        
                
        public NodeCollection() { }

        /// <summary>
        /// The cast needs the cursor object to be a GraphCore at runtime; any other INodeCursor
        /// implementation throws an InvalidCastException here.
        /// </summary>
        public NodeCollection(INodeCursor enumerable) : base((GraphCore)enumerable)
        {
        }

        public NodeCollection(INodeCursor enumerable, TraversalOptions options)
            : base((GraphCore)enumerable, options)
        {
        }

        public NodeCollection(GraphSource source) : base(source)
        {
        }

        public NodeCollection(Node[] array)
        {
            // Elements are handed to j one by one in array order, starting at index 0.
            for (int i = 0; i < array.Length; i++)
            {
                j(array[i]);
            }
        }

        public NodeCollection(Node objectT)
        {
            j(objectT);
        }

        /// <summary>
        /// The copy is made by opening a cursor on the source and passing it to the cursor
        /// constructor, so the same GraphCore cast rule applies.
        /// </summary>
        public NodeCollection(NodeCollection objectT) : this(objectT.CreateCursor())
        {
        }

        #endregion

        #region Methods

        public virtual INodeCursor CreateCursor() { return new NodeCursor(this); }
        public virtual Node FirstNode() { return (Node)I; }
        public virtual Node LastNode() { return (Node)e; }
        public virtual Node CurrentNode() { return (Node)Q(); }
        /// <summary>
        /// A Node array of length w is allocated and passed to S, and the result is cast back to
        /// Node[].
        /// </summary>
        public virtual Node[] ToArray() { return (Node[])S(new Node[w]); }

        #endregion

        #region Inner Types

        internal sealed class NodeCursor : GraphBase.CursorBase, INodeCursor
        {

            public Node Node { get { return (Node)I; } }
            /// <summary>
            /// Q always runs; O runs only if b is false after that call.
            /// </summary>
            public void Advance() { Q(); if (!b) O(); }
            public void Rewind() { A(); if (!b) hJ(); }
            internal NodeCursor(NodeCollection a)
                : base(a)
            { this.n = a; }
        }
      #endregion

        #region Generic Members

        // Generic conversion between an IEnumerable and an IEnumerator<Node>
        public IEnumerator<Node> GetEnumerator()
        {
            // The result of M is wrapped in CI.CursorEnumerator, so enumerating the collection
            // yields typed Node values.
            return new CI.CursorEnumerator<Node>(M());
        }

        #endregion
    }
    /// <summary>
    /// Same pattern as NodeCollection, with Edge in place of Node.
    /// </summary>
    public class EdgeCollection : GraphBase, IEnumerable<Edge>
    {
        public EdgeCollection()
            : base()
        {
        }

        public EdgeCollection(Edge[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                this.j(array[i]);
            }
        }

        public EdgeCollection(IEdgeCursor enumerable) : base((GraphCore)enumerable)
        {
        }

        public EdgeCollection(IEdgeCursor enumerable, TraversalOptions options)
            : base((GraphCore)enumerable, options)
        {
        }

        public EdgeCollection(GraphSource source) : base(source)
        {
        }

        public EdgeCollection(Edge objectT)
        {
            this.j(objectT);
        }

        /// <summary>
        /// Copies through a fresh EdgeCursor, so the source must pass the GraphCore cast in the
        /// cursor constructor.
        /// </summary>
        public EdgeCollection(EdgeCollection objectT)
            : this(objectT.CreateCursor())
        {
        }

        public virtual IEdgeCursor CreateCursor() { return new EdgeCursor(this); }
        public virtual Edge FirstEdge() { return (Edge)I; }
        public virtual Edge LastEdge() { return (Edge)e; }
        public virtual Edge CurrentEdge() { return (Edge)Q(); }
        public virtual Edge[] ToArray() { return (Edge[])S(new Edge[w]); }

        internal sealed class EdgeCursor : GraphBase.CursorBase, IEdgeCursor
        {

            public Edge Edge { get { return (Edge)I; } }
            public void Advance() { Q(); if (!b) O(); }
            public void Rewind() { A(); if (!b) hJ(); }
            internal EdgeCursor(EdgeCollection a)
                : base(a)
            { this.H = a; }
        }


         #region Generic Members

        // Generic conversion between an IEnumerable and an IEnumerator<Edge>
        public IEnumerator<Edge> GetEnumerator()
        {
            return new CI.CursorEnumerator<Edge>(M());
        }

        #endregion
    }
}
