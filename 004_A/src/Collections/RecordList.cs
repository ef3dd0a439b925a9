/*
 * Exposes ListBase as a typed list of Item values, with each accessor casting whatever an
 * inherited member returns to Item. Lists can be built from an array, a single Item, a node
 * source, an edge cursor or another RecordList, and a nested cursor steps in either direction.
 */
namespace Collections {
    public class RecordList: ListBase, System.Collections.Generic.IEnumerable<Item> {
        public RecordList () {

        }
        /// <summary>
        /// Elements go to h in index order, so an empty array adds nothing and a null array throws
        /// at t.Length.
        /// </summary>
        public RecordList (Item[] t) {
            for (int x = 0; x < t.Length; x++)
                h (t[x]);
        }
        public RecordList (IEdgeCursor t) : base ((ICursorBase)t) {

        }
        public RecordList (IEdgeCursor t, CursorMode x) : base ((ICursorBase)t, x) {

        }
        public RecordList (INodeSource t) : base (t) {

        }
        public RecordList (Item t) {
            h (t);
        }
        /// <summary>
        /// Copies through the source's virtual CreateCursor, so a subclass override changes what
        /// this constructor reads.
        /// </summary>
        public RecordList (RecordList t) : this (t.CreateCursor ()) {

        }
        public virtual IEdgeCursor CreateCursor () {
            return new RecordList.ListCursor (this);
        }
        public virtual Item First () {
            return (Item)J;
        }
        public virtual Item Last () {
            return (Item)R;
        }
        public virtual Item PeekItem () {
            return (Item)m ();
        }
        public virtual Item[] ToArray () {
            // The new array is sized from W before X receives it.
            return (Item[])X (new Item[W]);
        }
        public System.Collections.Generic.IEnumerator<Item> GetEnumerator () {
            return new Enumerators.ForwardEnumerator<Item> (H ());
        }

        internal sealed class ListCursor : ListBase.CursorBase, IEdgeCursor {

            public Item Edge {
                get {
                    return (Item)l;
                }
            }
            public void MoveForward () {
                // The second step runs only when W is false after V has run.
                V ();
                if (!W)
                    k ();
            }
            public void MoveBackward () {
                i ();
                if (!W)
                    T ();
            }
            internal ListCursor (RecordList t) : base (t) {
                r = t;
            }
        }
    }
}
