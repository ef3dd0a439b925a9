using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Utils.Annotations;

/// <summary>
/// This class holds static utility methods for lists and collections.
/// </summary>
internal static class ListUtilities {
    /// <summary>
    /// Searches the given ordered list for the key using the comparator.
    /// </summary>
    /// <param name="ilist">the ordered list</param>
    /// <param name="key">the key to search for</param>
    /// <param name="comparator">the comparator that defines the order</param>
    /// <returns>the index of the key, or <c>-(insertion point + 1)</c> if it was not found</returns>
    public static int BinarySearch(IList<object> ilist, object key, IComparer<object> comparator) {
        int low = 0;
        int high = ilist.Count - 1;

        while (low <= high) {
            // Adding as unsigned and shifting right by one gives the midpoint even when low + high
            // overflows int; for example, low = 3 and high = 8 give mid = 5.
            int mid = (int)((uint)(low + high) >> 1);
            object midVal = ilist[mid];
            int cmp = comparator.Compare(midVal, key);

            if (cmp == 0) {
                return mid;
            }

            // The list must be sorted ascending by the same comparator; otherwise the result is
            // undefined.
            if (cmp > 0) {
                high = mid - 1;
            } else {
                low = mid + 1;
            }
        }

        // If the key is missing, low is its insertion point. For example, with an insertion point
        // of 2 this returns -3, and the caller recovers the insertion point as -(result + 1). An
        // empty list returns -1.
        return -(low + 1);
    }

    /// <summary>
    /// Sorts the specified list into ascending natural order.
    /// </summary>
    /// <param name="list">the list to sort</param>
    public static void Sort(IList<object> list)
    {
        // The list is sorted on a copy and written back element by element, so the list must
        // support the indexer setter.
        object[] array = list.ToArray();
        ArrayUtilities.SortArray(array);
        for (int i = 0; i < array.Length; i++)
            list[i] = array[i];
    }

    /// <summary>
    /// Sorts the specified list according to the order induced by the
    /// specified comparator.
    /// </summary>
    /// <param name="list">the list to sort</param>
    /// <param name="comparator">the comparator used to compare list elements</param>
    public static void SortWithComparer(IList<object> list, IComparer<object> comparator) {
        object[] array = list.ToArray();
        ArrayUtilities.SortArrayWithComparer(array, comparator);
        for (int i = 0; i < array.Length; i++)
            list[i] = array[i];
    }

    /// <summary>
    /// Sorting with a comparer that gives random answers is repeated four times. The result depends
    /// on the sort algorithm and is not guaranteed to be a uniform permutation.
    /// </summary>
    internal static void Shuffle(IList<object> list) {
        // The generator is created without a seed here, so how repeatable the order is depends on
        // LcgRandom.
        IComparer<object> comparator = new ShuffleComparer(new LcgRandom());
        // The same comparator, and so the same random stream, is used across all four passes.
        for (int i = 0; i < 4; i++)
            SortWithComparer(list, comparator);
    }

    /// <summary>
    /// Returns an unmodifiable view of the given collection.
    /// </summary>
    /// <param name="collection">the collection to wrap</param>
    public static ICollection<object> AsUnmodifiableCollection(ICollection<object> collection) {
        if (collection == null) {
            throw new ArgumentNullException();
        }
        return new UnmodifiableCollection(collection);
    }

    /// <summary>
    /// Returns an unmodifiable view of the given list.
    /// </summary>
    /// <param name="list">the list to wrap</param>
    public static IList<object> AsUnmodifiableList(IList<object> list) {
        if (list == null) {
            throw new ArgumentNullException();
        }
        return new UnmodifiableList(list);
    }

    /// <summary>
    /// An empty list.
    /// </summary>
    public static readonly IList<object> EmptyList = new EmptyObjectList();

    /// <summary>
    /// Another empty list.
    /// </summary>
    public static readonly IList<object> SharedEmptyList = new EmptyObjectList();

    private sealed class EmptyObjectList : AbstractList {
        /// <summary>
        /// Returns the element at the given index.
        /// </summary>
        /// <param name="index">the index of the element</param>
        /// <returns>always <c>null</c></returns>
        public override object Get(int index) {
            // This returns null for any index and never throws; callers relying on a range check
            // will not get one.
            return null;
        }

        /// <summary>
        /// Gets the number of elements contained in this collection.
        /// </summary>
        public override int Count {
            get {
                return 0;
            }
        }
    }

    /// <summary>
    /// <see cref="IComparer{T}"/> comparing any two given objects randomly.
    /// </summary>
    private sealed class ShuffleComparer : IComparer<object> {
        readonly LcgRandom random;

        public ShuffleComparer(LcgRandom random) {
            this.random = random;
        }

        public int Compare(object edge1, object edge2) {
            // Each comparison is drawn afresh, so the same pair can compare differently each time,
            // breaking the usual comparer contract.
            int i = this.random.Next(3);
            if (i == 0) {
                return 0;
            }

            if (i == 1) {
                return 1;
            }

            return -1;
        }
    }

    /// <summary>
    /// An unmodifiable collection.
    /// </summary>
    private class UnmodifiableCollection : AbstractCollection {
        readonly ICollection<object> collection;

        internal UnmodifiableCollection(ICollection<object> collection) {
            this.collection = collection;
        }

        public override bool IsEmpty() {
            return CollectionExtensions.IsEmptyCollection(this.collection);
        }

        public override bool Contains(object item) {
            return this.collection.Contains(item);
        }

        public override void Clear() {
            throw new NotSupportedException("Collection is unmodifiable");
        }

        public override bool Remove(object item) {
            throw new NotSupportedException("Collection is unmodifiable");
        }

        /// <summary>
        /// Removal through the returned iterator is blocked because UnmodifiableIterator throws on
        /// Toggle.
        /// </summary>
        public override IToggleable GetIterator() {
            return new UnmodifiableIterator(this.collection);
        }

        public override int Count {
            get {
                return this.collection.Count;
            }
        }
    }

    /// <summary>
    /// An unmodifiable list.
    /// </summary>
    private class UnmodifiableList : AbstractList {
        readonly IList<object> list;

        internal UnmodifiableList(IList<object> list) {
            this.list = list;
        }

        public override void Clear() {
            throw new NotSupportedException("List is unmodifiable");
        }

        public override object RemoveAt(int index) {
            throw new NotSupportedException("List is unmodifiable");
        }

        public override bool Remove(object item) {
            throw new NotSupportedException("List is unmodifiable");
        }

        public override IToggleable GetIterator() {
            return new UnmodifiableIterator(this.list);
        }

        public override int IndexOf(object item) {
            return this.list.IndexOf(item);
        }

        public override int LastIndexOf(object item) {
            throw new NotSupportedException("Not used in jalsaTro");
        }

        public override object Set(int index, object element) {
            throw new NotSupportedException("List is unmodifiable");
        }

        public override object Get(int index) {
            // Reads pass straight through, so later changes to the wrapped list show through this
            // view.
            return this.list[index];
        }

        public override int Count {
            get {
                return list.Count;
            }
        }
    }

    /// <summary>
    /// An immutable <see cref="IToggleable"/>.
    /// </summary>
    private class UnmodifiableIterator : IToggleable {
        readonly IToggleable collectionIterator;

        internal UnmodifiableIterator(ICollection<object> collection) {
            this.collectionIterator = CollectionExtensions.AsIterator(collection);
        }

        /// <summary>
        /// Returns <code>true</code> if there are more elements to be enumerated.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsEnabled() {
            // The iterator is created once when this object is built, so the wrapper can be walked
            // only a single time.
            return this.collectionIterator.IsEnabled();
        }

        /// <summary>
        /// Advances the enumerator to the next element.
        /// </summary>
        public virtual object GetValue() {
            return this.collectionIterator.GetValue();
        }

        /// <summary>
        /// Removing elements is not supported.
        /// </summary>
        public virtual void Toggle() {
            throw new NotSupportedException("Collection is unmodifiable");
        }
    }

    /// <summary>
    /// A read-only empty list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class EmptyGenericList<T> : IList<T> {
        #region Implementation of ICollection<T>

        public void Add(T item) {
            throw new NotSupportedException("This is an empty collection.");
        }

        /// <summary>
        /// Clear and Remove do nothing on an empty list, while Add, Insert and the setter throw.
        /// </summary>
        public void Clear() {
        }

        public bool Contains(T item) {
            return false;
        }

        public void CopyTo(T[] array, int arrayIndex) {
        }

        public bool Remove(T item) {
            return false;
        }

        public int Count {
            get {
                return 0;
            }
        }

        public bool IsReadOnly {
            get {
                return true;
            }
        }

        #endregion

        #region Implementation of IEnumerable<T>

        public IEnumerator<T> GetEnumerator() {
            // Every empty list shares one enumerator, which is possible because it has no state.
            return EmptyEnumerator<T>.Empty;
        }

        #endregion

        #region Implementation of IEnumerable

        IEnumerator IEnumerable.GetEnumerator() {
            return EmptyEnumerator<T>.Empty;
        }

        #endregion

        #region Implementation of IList<T>

        public int IndexOf(T item) {
            return -1;
        }

        public void Insert(int index, T item) {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index) {
            throw new NotSupportedException();
        }

        public T this[int index] {
            get {
                throw new ArgumentOutOfRangeException("index", index, "This list is always empty.");
            }
            set {
                throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>
        /// A read-only empty list.
        /// </summary>
        public static readonly IList<T> Empty = new EmptyGenericList<T>();
    }

    /// <summary>
    /// A read-only empty collection.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class EmptyEnumerable<T> : IEnumerable<T> {
        #region Implementation of IEnumerable<T>

        public IEnumerator<T> GetEnumerator() {
            return EmptyEnumerator<T>.Empty;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return EmptyEnumerator<T>.Empty;
        }

        #endregion

        /// <summary>
        /// A read-only empty collection.
        /// </summary>
        [NotNull]
        public static readonly IEnumerable<T> Empty = new EmptyEnumerable<T>();
    }

    /// <summary>
    /// A read-only empty iterator.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class EmptyEnumerator<T> : IEnumerator<T> {
        #region Implementation of IEnumerator<T>

        public T Current {
            get {
                throw new InvalidOperationException();
            }
        }

        public void Dispose() {
        }

        public bool MoveNext() {
            return false;
        }

        public void Reset() {
        }

        #endregion

        #region Implementation of IEnumerator

        object IEnumerator.Current {
            get {
                throw new InvalidOperationException();
            }
        }

        #endregion

        /// <summary>
        /// A read-only empty iterator.
        /// </summary>
        [NotNull]
        public static readonly IEnumerator<T> Empty = new EmptyEnumerator<T>();
    }
}
