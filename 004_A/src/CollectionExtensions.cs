using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;

/// <summary>
/// Helper class for collections.
/// </summary>
internal static class CollectionExtensions {
    /// <summary>
    /// Adds an item to the collection
    /// </summary>
    /// <param name="collection">the collection to modify</param>
    /// <param name="item">the item to add</param>
    /// <returns><code>true</code> if the item was added</returns>
    public static bool TryAdd<T>(this ICollection<T> collection, T item) {
        // Success is judged by a change in Count, so a set that ignores a duplicate reports false
        // instead of throwing.
        int size = collection.Count;
        collection.Add(item);
        return size != collection.Count;
    }

    /// <summary>
    /// Adds all items from enumerable to collection.
    /// </summary>
    /// <param name="collection">the collections to modify</param>
    /// <param name="enumerable">the items to add</param>
    /// <returns>true if the collection was modified</returns>
    public static bool TryAddRange<T>(this ICollection<T> collection, IEnumerable<T> enumerable) {
        int size = collection.Count;
        foreach (T gparam in enumerable) {
            collection.Add(gparam);
        }

        // This returns true if at least one item was added, not if all were.
        return size != collection.Count;
    }

    /// <summary>
    /// Removes all items in enumerable from a collection
    /// </summary>
    /// <param name="collection">the collection</param>
    /// <param name="enumerable">the items to remove</param>
    public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> enumerable) {
        foreach (T item in enumerable) {
            collection.Remove(item);
        }
    }

    /// <summary>
    /// Retrieves an iterator for iterating through the objects in the collection.
    /// </summary>
    /// <param name="collection">the collection whose elements we want to iterate through</param>
    /// <seealso cref="IToggleable"/>
    public static IToggleable AsIterator<T>(this ICollection<T> collection) {
        // An AbstractCollection supplies its own iterator; any other collection is wrapped around
        // its enumerator.
        if (collection is AbstractCollection) {
            return (collection as AbstractCollection).GetIterator();
        }
        return new EnumeratorIterator(collection.GetEnumerator());
    }

    /// <summary>
    /// Retrieves an iterator for iterating through the objects in the enumerable.
    /// </summary>
    /// <param name="enumerable">the enumerable whose elements we want to iterate through</param>
    /// <seealso cref="IToggleable"/>
    public static IToggleable AsObjectIterator(this IEnumerable enumerable) {
        if (enumerable is AbstractCollection) {
            return ((AbstractCollection)enumerable).GetIterator();
        }
        return new EnumeratorIterator(enumerable.GetEnumerator());
    }

    /// <summary>
    /// Checks if <code>collection</code> is empty.
    /// </summary>
    /// <returns>Returns <code>true</code> if <code>collection</code> is empty, <code>false</code> otherwise</returns>
    public static bool IsEmptyCollection<T>(this ICollection<T> collection) {
        return collection.Count == 0;
    }

    /// <summary>
    /// Checks if <code>collection</code> is empty.
    /// </summary>
    /// <returns>Returns <code>true</code> if <code>collection</code> is empty, <code>false</code> otherwise</returns>
    public static bool IsEmptyDictionary<T, U>(this IDictionary<T, U> collection) {
        return collection.Count == 0;
    }

    /// <summary>
    /// Checks if <code>enumerable</code> is empty.
    /// </summary>
    /// <returns>Returns <code>true</code> if <code>enumerable</code> is empty, <code>false</code> otherwise</returns>
    public static bool IsEmptyEnumerable(this IEnumerable enumerable) {
        if (enumerable is AbstractCollection) {
            return ((AbstractCollection)enumerable).Count == 0;
        }
        if (enumerable is ICollection) {
            return ((ICollection)enumerable).Count == 0;
        }
        // The enumerator created for this check is never disposed.
        return !enumerable.GetEnumerator().MoveNext();
    }

    /// <summary>
    /// Converts the <see cref="ICollection{T}"/>
    /// into an array.
    /// </summary>
    public static T[] ToArray<T>(this ICollection<T> collection) {
        T[] array = new T[collection.Count];
        // The collection must not change size between sizing the array and filling it, or the copy
        // overruns or leaves default slots.
        ToArray(collection, array, 0);
        return array;
    }

    /// <summary>
    /// Copies the elements of the collection into the given array, or into a new array
    /// of the same element type if the given one is too small.
    /// </summary>
    public static Array CopyToArray<T>(this ICollection<T> collection, Array array) {
        Array result;
        if (array.Length >= collection.Count)
            result = array;
        else {
            // A too-small array only supplies the element type; the original is then left
            // untouched.
            result = Array.CreateInstance(array.GetType().GetElementType(), collection.Count);
        }

        int i = 0;
        IToggleable ii = AsIterator(collection);
        while (ii.IsEnabled()) {
            result.SetValue(ii.GetValue(), i++);
        }

        // When the array has spare room, one null is written just after the last element as a
        // terminator, and later slots keep their old contents. This throws for value-type element
        // arrays.
        if (collection.Count < result.Length) {
            result.SetValue(null, i);
        }
        return result;
    }

    static void ToArray<T>(ICollection<T> collection, T[] result, int index) {
        IToggleable ii = AsIterator(collection);
        while (ii.IsEnabled()) {
            result.SetValue(ii.GetValue(), index++);
        }
    }

    /// <summary>
    /// Inserts all items of the enumerable into the list, starting at the given index.
    /// </summary>
    public static bool InsertRange<T>(this IList<T> list, int index, IEnumerable<T> enumerable) {
        int size = list.Count;
        int i = index;

        foreach (T gparam in enumerable) {
            // Each item goes after the one inserted before it, which keeps the source order.
            list.Insert(i, gparam);
            ++i;
        }

        return size != list.Count;
    }

    /// <summary>
    /// Removes the element with the given index and returns it.
    /// </summary>
    public static object TakeAt<T>(this IList<T> list, int index) {
        T gparam = list[index];
        list.RemoveAt(index);
        return gparam;
    }

    /// <summary>
    /// Copies all entries of <paramref name="propertyList"/> into <paramref name="idictionary"/>.
    /// </summary>
    public static void PutAll<T, U>(this IDictionary<T, U> idictionary, IDictionary<T, U> propertyList) {
        foreach (KeyValuePair<T, U> de in propertyList) {
            // The indexer overwrites entries that already exist instead of throwing on duplicate
            // keys.
            idictionary[de.Key] = de.Value;
        }
    }

    /// <summary>
    /// Removes the entry with the given key and returns its value.
    /// </summary>
    public static U TakeValue<T, U>(this IDictionary<T, U> idictionary, T key) {
        // A missing key throws KeyNotFoundException before anything is removed.
        U result = idictionary[key];
        idictionary.Remove(key);
        return result;
    }

    /// <summary>
    /// Retrieves an iterator over the entries of the dictionary.
    /// </summary>
    public static IToggleable GetEntryIterator<T, U>(this IDictionary<T, U> idictionary) where T : class where U : class {
        if (idictionary is AbstractMap) {
            // An AbstractMap supplies its own entry collection, which is iterated instead of the
            // dictionary enumerator.
            return AsIterator<object>((idictionary as AbstractMap).GetEntries());
        }
        return new DictionaryIterator<T, U>(idictionary.GetEnumerator());
    }

    /// <summary>
    /// Retrieves an iterator over the edge objects of the graph.
    /// </summary>
    public static IToggleable EdgeObjectIterator(this IGraphAdapter graph) {
        return new EnumeratorIterator(graph.EdgeObjects().GetEnumerator());
    }

    /// <summary>
    /// Retrieves an iterator over the node objects of the graph.
    /// </summary>
    public static IToggleable NodeObjectIterator(this IGraphAdapter graph) {
        return new EnumeratorIterator(graph.NodeObjects().GetEnumerator());
    }

    /// <summary>
    /// This adapts an IEnumerator to a has-next/next protocol. isCurrent marks that the last
    /// element was used up, so the next IsEnabled call must advance first.
    /// </summary>
    private sealed class EnumeratorIterator : IToggleable {
        readonly IEnumerator enumerator;
        bool isCurrent;
        bool hasNext;

        internal EnumeratorIterator(IEnumerator enumerator) {
            this.enumerator = enumerator;
            this.isCurrent = true;
            this.hasNext = false;
        }

        /// <summary>
        /// Returns <code>true</code> if there are more elements to be enumerated.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsEnabled() {
            // MoveNext runs at most once per element, so repeated IsEnabled calls without GetValue
            // do not skip elements.
            if (this.isCurrent) {
                this.hasNext = this.enumerator.MoveNext();
                this.isCurrent = false;
            }

            return this.hasNext;
        }

        public object GetValue() {
            if (!IsEnabled()) {
                throw new InvalidOperationException();
            }
            // Marking the element as used up makes the next IsEnabled advance to the following
            // element.
            this.isCurrent = true;
            return this.enumerator.Current;
        }

        public void Toggle() {
            // Removal is never supported through an enumerator.
            throw new InvalidOperationException();
        }
    }

    private sealed class DictionaryIterator<T, U> : IToggleable where T : class where U : class {
        bool isCurrent;
        bool hasNext;
        IEnumerator<KeyValuePair<T, U>> enumerator;

        internal DictionaryIterator(IEnumerator<KeyValuePair<T, U>> enumerator) {
            this.enumerator = enumerator;
            this.isCurrent = true;
            this.hasNext = false;
        }

        /// <summary>
        /// Returns <code>true</code> if there are more elements to be enumerated.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsEnabled() {
            if (this.isCurrent) {
                this.hasNext = this.enumerator.MoveNext();
                this.isCurrent = false;
            }

            return this.hasNext;
        }

        public object GetValue() {
            if (!IsEnabled()) {
                throw new InvalidOperationException();
            }
            this.isCurrent = true;
            // A new entry object is made on each call, and entries compare by key and value rather
            // than by reference.
            return new KeyValueEntry(this.enumerator.Current);
        }

        public void Toggle() {
            throw new InvalidOperationException();
        }

        private sealed class KeyValueEntry : IKeyValuePair {
            readonly KeyValuePair<T, U> entry;

            public KeyValueEntry(KeyValuePair<T, U> entry) {
                this.entry = entry;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public object Key() {
                return this.entry.Key;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public object Value() {
                return this.entry.Value;
            }

            public override int GetHashCode() {
                return this.entry.GetHashCode();
            }

            public override bool Equals(object other) {
                return other is KeyValueEntry && ((KeyValueEntry)other).entry.Equals(this.entry);
            }
        }
    }
}
