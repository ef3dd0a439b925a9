using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms.Util
{

    /// <summary>
    /// A helper class containing useful cursor manipulation algorithms.
    /// </summary>
    public static class Cursors
    {

        /// <summary>
        /// Convert the items given by the cursor into array of <code>System.Object</code>.
        /// </summary>
        /// <param name="cursor">The source cursor.</param>
        /// <param name="dest">If specified, the cursor items are written into this array, starting at index 0.</param>
        /// <returns>This method returns <code>dest</code>.</returns>
        public static object[] ToArray(ICursor cursor, object[] dest)
        {
            // A null destination is replaced by an array sized from cursor.Size; a caller-supplied
            // array must hold every remaining item or the write throws an index error.
            if (dest == null)
            {
                dest = new object[cursor.Size];
            }
            // Items are copied from the cursor's present position onward, so a cursor already
            // advanced yields fewer items than Size and leaves the tail of the array untouched.
            int ndx = 0;
            while (cursor.Ok)
            {
                dest[ndx] = cursor.Current;
                ++ndx;
                cursor.Next();
            }
            return dest;
        }

        /// <summary>
        /// Create a cursor for the elements given by an <see cref="System.Collections.Generic.ICollection{T}"/>.
        /// </summary>
        /// <param name="c">The collection</param>
        /// <returns>Cursor for the elements given by the collection.</returns>
        public static ICursor CreateCursor<T>(ICollection<T> c)
        {
            return new CollectionCursor<T>(c);
        }

        /// <summary>
        /// Create an edge cursor for a collection.
        /// </summary>
        public static IEdgeCursor CreateEdgeCursor<T>(ICollection<T> c)
        {
            return new CollectionEdgeCursor<T>(c);
        }

        /// <summary>
        /// Create a node cursor for a collection.
        /// </summary>
        public static INodeCursor CreateNodeCursor<T>(ICollection<T> c)
        {
            return new CollectionNodeCursor<T>(c);
        }

        internal static IToggleable CreateForwardIterator(ICursor cursor)
        {
            return new ForwardIterator(cursor);
        }

        internal static IToggleable CreateReverseIterator(ICursor cursor)
        {
            return new ReverseIterator(cursor);
        }

        /// <summary>
        /// A cursor for elements of an <see cref="System.Collections.Generic.ICollection{T}"/>.
        /// </summary>
        /// <remarks>Note that since cursors don't support changing and we can't check this at runtime,
        /// the user is responsible to ensure that no modifications to the underlying collection
        /// occur while the cursor is in use.</remarks>
        private class CollectionCursor<T> : ICursor
        {
            /// <summary>
            /// The collection must not change while the cursor is in use; Size reads its Count
            /// live, while the walk runs over an iterator taken when ToFirst ran.
            /// </summary>
            private readonly ICollection<T> collection;
        
            private IToggleable itrCurrent;
            /// <summary>
            /// The iterator hands out each value only once through GetValue, so the value is cached
            /// here and haveCurrent records whether the cache holds the element under the cursor.
            /// </summary>
            private bool haveCurrent = false;
            private object current;

            public CollectionCursor(ICollection<T> c)
            {
                collection = c;
                ToFirst();
            }

            /// <summary>
            /// Pulling the value on first read moves the iterator past it; the cache keeps repeated
            /// reads of Current on the same element from skipping ahead.
            /// </summary>
            private object GetCurrent()
            {
                if (haveCurrent)
                {
                    return current;
                }
                haveCurrent = true;
            
                return current = itrCurrent.GetValue();
            }

            public virtual object Current
            {
                get
                {
                    return GetCurrent();
                }
            }

            public virtual void Next()
            {
                // The element must be consumed from the iterator before the cache is cleared, or
                // Next would not advance when Current was never read.
                GetCurrent();
                haveCurrent = false;
            }

            public virtual bool Ok
            {
                get
                {
                    // A cached element still counts as valid after the iterator is exhausted, so
                    // the last item stays reachable until Next is called.
                    return haveCurrent || itrCurrent.IsEnabled();
                }
            }

            public virtual void Prev()
            {
                throw new System.NotSupportedException("Not supported (Iterator-backed!)");
            }

            public virtual int Size
            {
                get
                {
                    return collection.Count;
                }
            }

            public virtual void ToFirst()
            {
                // Restarting takes a fresh iterator, since the old one cannot be rewound.
                itrCurrent = CollectionExtensions.AsIterator(collection);
                haveCurrent = false;
            }

            public virtual void ToLast()
            {
                throw new System.NotSupportedException("Not supported (Iterator-backed)!");
            }

            /// <summary>
            /// On an empty collection ToFirst still leaves the cursor invalid, so this does not
            /// loop.
            /// </summary>
            public virtual void CyclicNext()
            {
                Next();
                if (!Ok)
                {
                    ToFirst();
                }
            }

            public virtual void CyclicPrev()
            {
                throw new System.NotSupportedException("Not supported (Iterator-backed!)");
            }
        }

        /// <summary>
        /// A cursor for edges of a collection of <see cref="zaldaNia.Algorithms.Edge"/>s.
        /// </summary>
        private sealed class CollectionEdgeCursor<T> : CollectionCursor<T>, IEdgeCursor
        {
            public CollectionEdgeCursor(ICollection<T> c):base(c)
            { }
            public Edge Edge
            {
                get
                {
                    return (Edge)Current;
                }
            }
        }

        /// <summary>
        /// A cursor for nodes of as collection of <see cref="zaldaNia.Algorithms.Node"/>s.
        /// </summary>
        private sealed class CollectionNodeCursor<T> : CollectionCursor<T>, INodeCursor
        {
            public CollectionNodeCursor(ICollection<T> c):base(c)
            {}

            /// <summary>
            /// The cast only succeeds if the collection actually holds nodes; otherwise it throws
            /// on access.
            /// </summary>
            public Node Node
            {
                get
                {
                    return (Node)Current;
                }
            }
        }

        /// <summary>
        /// An adapter which walks an <see cref="ICursor"/> forward as an <see cref="IToggleable"/>.
        /// </summary>
        private sealed class ForwardIterator : IToggleable
        {

            private readonly ICursor cursor;

            public ForwardIterator(ICursor cursor)
            {
                this.cursor = cursor;
            }

            #region IToggleable Members

            public bool IsEnabled()
            {
                return cursor.Ok;
            }

            /// <summary>
            /// Returns the element under the cursor and then steps forward, giving the
            /// read-then-advance contract an iterator expects.
            /// </summary>
            public object GetValue()
            {
                if (!cursor.Ok)
                {
                    throw new System.InvalidOperationException();
                }
                object result = cursor.Current;
                cursor.Next();
                return result;
            }

            public void Toggle()
            {
                throw new System.NotSupportedException("Removal not supported in Cursors!");
            }

            #endregion
        }

        /// <summary>
        /// An adapter which walks an <see cref="ICursor"/> backward as an <see cref="IToggleable"/>.
        /// </summary>
        private sealed class ReverseIterator : IToggleable
        {

            private readonly ICursor cursor;

            /// <summary>
            /// The wrapped cursor is moved to its last element on construction, so any earlier
            /// position is lost and the cursor is shared with the iterator from then on.
            /// </summary>
            public ReverseIterator(ICursor cursor)
            {
                this.cursor = cursor;
                cursor.ToLast();
            }

            #region IToggleable Members

            public bool IsEnabled()
            {
                return cursor.Ok;
            }

            public object GetValue()
            {
                if (!cursor.Ok)
                {
                    throw new System.InvalidOperationException();
                }
                object result = cursor.Current;
                // Stepping back after the read walks the cursor from last to first.
                cursor.Prev();
                return result;
            }

            public void Toggle()
            {
                throw new System.NotSupportedException("Removal not supported in Cursors!");
            }

            #endregion
        }

        /// <summary>
        /// Creates an <see cref="zaldaNia.Algorithms.ICursor"/> that concatenates its two base cursors.
        /// </summary>
        public static ICursor Concatenate(ICursor c1, ICursor c2)
        {
            return new ConcatenatedCursor(c1, c2);
        }

        /// <summary>
        /// An implementation of a composite <see cref="ICursor"/> which concatenates 
        /// two underlying cursors.
        /// </summary>
        private class ConcatenatedCursor : ICursor
        {
            private readonly ICursor c1;
            private readonly ICursor c2;
            private ICursor currentCursor;

            public ConcatenatedCursor(ICursor c1, ICursor c2)
            {
                this.c1 = c1;
                this.c2 = c2;
                ToFirst();
            }

            #region Cursor Members

            /// <summary>
            /// Both parts are rewound, so that after c1 runs out c2 starts from its first element;
            /// an empty c1 makes c2 current right away.
            /// </summary>
            public virtual void ToFirst()
            {
                c1.ToFirst();
                c2.ToFirst();
                if (c1.Ok)
                {
                    currentCursor = c1;
                }
                else
                {
                    currentCursor = c2;
                }
            }

            /// <summary>
            /// Both parts are moved to their ends so that backward steps from c2 fall through to c1
            /// at its last element; an empty c2 leaves c1 current.
            /// </summary>
            public virtual void ToLast()
            {
                c1.ToLast();
                c2.ToLast();
                if (c2.Ok)
                {
                    currentCursor = c2;
                }
                else
                {
                    currentCursor = c1;
                }
            }

            public virtual void Next()
            {
                currentCursor.Next();
                // The switch happens only once, from c1 to c2; when c2 runs out the concatenation
                // as a whole becomes invalid.
                if (!currentCursor.Ok && currentCursor == c1)
                {
                    // continue with cursor c2
                    currentCursor = c2;
                }
            }

            public virtual void Prev()
            {
                currentCursor.Prev();
                if (!currentCursor.Ok && currentCursor == c2)
                {
                    // continue with cursor c1
                    currentCursor = c1;
                }
            }

            public virtual bool Ok
            {
                get
                {
                    return currentCursor.Ok;
                }
            }

            #endregion

            public virtual void CyclicNext()
            {
                Next();
                if (!Ok)
                {
                    ToFirst();
                }
            }

            public virtual void CyclicPrev()
            {
                Prev();
                if (!Ok)
                {
                    ToLast();
                }
            }

            public virtual object Current
            {
                get
                {
                    return currentCursor.Current;
                }
            }

            /// <summary>
            /// Size adds both parts and does not depend on the present position.
            /// </summary>
            public virtual int Size
            {
                get
                {
                    return c1.Size + c2.Size;
                }
            }
        }
    }
}
