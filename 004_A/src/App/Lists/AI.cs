/*
 * NodeList is a NodeSequence of Az nodes that can be built empty, from an array, from one item,
 * from a NodeSource, or from a Yo cursor with an optional TraversalOrder. Its typed accessors cast
 * base members to Az, and it hands out NodeCursor instances bound to itself. Enumeration wraps M()
 * in jG.ListEnumerator.
 */
using System.Collections.Generic;

namespace App.Lists{
    public class NodeList : NodeSequence, IEnumerable<Az>{
        public NodeList(){ }
        public NodeList(Az[] items){
            // Items go to m one by one in array order, so a null array throws at items.Length.
            for (int i = 0; i < items.Length; ++i) { m(items[i]); }
        }
        public NodeList(Yo e) : base((CursorBase)e) { }
        public NodeList(Yo e, TraversalOrder order) : base((CursorBase)e, order) { }
        public NodeList(NodeSource source) : base(source) { }
        public NodeList(Az item) { m(item); }

        /// <summary>
        /// Copying creates a cursor over e and passes it to the Yo constructor, which casts it to
        /// CursorBase.
        /// </summary>
        public NodeList(NodeList e):this(e.CreateCursor()){}

        public virtual Yo CreateCursor() { return new NodeCursor(this); }

        public virtual Az GetFirstNode() { return (Az)N; }
        public virtual Az GetLastNode() { return (Az)F; }
        public virtual Az GetSecondNode() { return (Az)F(); }
        public virtual Az[] ToNodeArray() { return (Az[])R(new Az[m]); }
        public IEnumerator<Az> GetEnumerator() {
            return new jG.ListEnumerator<Az>(M());
        }

        internal sealed class NodeCursor : NodeSequence.SequenceBase, Yo{
            public Az Edge { get { return (Az)P; } }
            public void StepForward() { v(); if (!r) x(); }
            public void StepBack() { q(); if (!r) O(); }
            /// <summary>
            /// The owning list is stored in U after the base constructor runs.
            /// </summary>
            internal NodeCursor(NodeList a) : base(a) { U = a; }
        }
    }

    internal sealed class Placeholder : NodeSequence{
        public Placeholder() { }
    }

    public class NodeUtilities : Ic{
        internal sealed class IndexedNode : NodeCollection{
            /// <summary>
            /// The int given here is kept in U and returned unchanged by GetIndex.
            /// </summary>
            internal IndexedNode(int a) { U = a; }
            internal int GetIndex(){ return U; }
        }
    }
}
