/*
 * Holds Node items in an EdgeListBase, casting each stored item back to Node when it is read. The
 * constructors fill the list from a cursor, an edge store, an array, a single node or another
 * NodeList. NodeCursor adds Advance and Rewind, which wrap around the ends of the list.
 */
namespace App.Nodes {
    public class NodeList : EdgeListBase
        , System.Collections.Generic.IEnumerable<Node> {
        public NodeList() {
        }

        public NodeList(INodeCursor a) : base((IEdgeSource)a) {
        }

        public NodeList(INodeCursor a, EdgeComparer d) : base((IEdgeSource)a, d) {
        }

        public NodeList(IEdgeStore a) : base(a) {
        }

        public NodeList(Node[] a) {
            int d;
            for (d = 0; d < a.Length; d++) this.Add(a[d]);
        }

        public NodeList(Node a) {
            this.Add(a);
        }

        /// <summary>
        /// Copies another NodeList by chaining to the cursor constructor with a fresh cursor over
        /// the source.
        /// </summary>
        public NodeList(NodeList a) : this(a.CreateCursor()) {
        }

        public virtual INodeCursor CreateCursor() {
            return new NodeCursor(this);
        }

        public virtual Node FirstNode() {
            return (Node)this.First;
        }

        public virtual Node LastNode() {
            return (Node)this.Last;
        }

        public virtual Node PeekNode() {
            return (Node)this.Peek();
        }

        public virtual Node[] ToArray() {
            // Sizes the array to Count so FillArray has one slot per item.
            return (Node[])this.FillArray(new Node[this.Count]);
        }

        public System.Collections.Generic.IEnumerator<Node> GetEnumerator() {
            return new Enumerators.ForwardEnumerator<Node>(this.GetCursor());
        }

        internal sealed class NodeCursor : EdgeListBase.BaseCursor, INodeCursor {
            public Node Node {
                get { return (Node)this.Current; }
            }

            /// <summary>
            /// If a step leaves the cursor invalid, it jumps to the first item, so in three items,
            /// advancing from the third lands on the first.
            /// </summary>
            public void Advance() {
                this.Next();
                if (this.Ok == false) this.ToFirst();
            }

            /// <summary>
            /// Mirrors Advance: stepping back from the first item jumps to the last.
            /// </summary>
            public void Rewind() {
                this.Prev();
                if (this.Ok == false) this.ToLast();
            }

            internal NodeCursor(NodeList a) : base(a) {
                this.List = a;
            }
        }
    }
}
