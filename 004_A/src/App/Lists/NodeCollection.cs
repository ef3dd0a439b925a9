/*
 * Wraps NodeSequence as a typed collection of Node that can be built empty, from a cursor
 * (optionally with a TraversalOrder), a NodeSource, an array, a single node or another collection.
 * Accessors cast the untyped base results to Node, and NodeCursor walks the collection, wrapping
 * around at either end.
 */
namespace App.Lists {
    using System.Collections;
    using System.Collections.Generic;

    public class NodeCollection : NodeSequence, IEnumerable<Node> {
        public NodeCollection() {}

        /// <summary>
        /// The cursor is cast to CursorBase, so an INodeCursor of any other type throws
        /// InvalidCastException.
        /// </summary>
        public NodeCollection(INodeCursor enumerator) : base((CursorBase)enumerator) {}

        public NodeCollection(INodeCursor enumerator, TraversalOrder comparator) : base((CursorBase)enumerator, comparator) {}

        public NodeCollection(NodeSource a) : base(a) {}

        /// <summary>
        /// Adds elements in array order; a null array throws NullReferenceException at a.Length.
        /// </summary>
        public NodeCollection(Node[] a) {
            int i = 0;
            for (;;) {
                if (i >= a.Length) break;
                Add(a[i]);
                ++i;
            }
        }

        public NodeCollection(Node a) {
            Add(a);
        }

        /// <summary>
        /// Copies by passing a new cursor over the source to the cursor constructor.
        /// </summary>
        public NodeCollection(NodeCollection a) : this(a.CreateCursor()) {}

        public virtual INodeCursor CreateCursor() {
            return new NodeCursor(this);
        }

        public virtual Node Head() {
            return (Node)First;
        }

        public virtual Node Tail() {
            return ((Node)LastItem);
        }

        public virtual Node Last() {
            return (Node)Pop();
        }

        public virtual Node[] ToArray() {
            return (Node[])ToArray(new Node[Count]);
        }

        public IEnumerator<Node> GetEnumerator() {
            return new ListEnumerator<Node>(Items());
        }

        internal sealed class NodeCursor : NodeSequence.SequenceBase, INodeCursor {
            public Node Node { get { return (Node)Current; } }
            /// <summary>
            /// If stepping forward leaves the cursor invalid, it restarts at the first node, so
            /// repeated calls cycle.
            /// </summary>
            public void MoveNext() {
                StepNext();
                if (!IsValid) ToFirst();
            }

            /// <summary>
            /// Mirrors MoveNext, restarting at the last node.
            /// </summary>
            public void MovePrevious() {
                StepPrevious();
                if (!IsValid) ToLast();
            }

            internal NodeCursor(NodeCollection a) : base(a) {
                Owner = a;
            }
        }
    }
}
